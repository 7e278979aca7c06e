/*
 * Throws ArgumentNullException carrying the given parameter name when the value is null.
 */
namespace Profile.Core
{
    public static class Guard
    {
        public static void AgainstNull(object? value, string name)
        {
            if (value is null)
                throw new ArgumentNullException(name);
        }
    }
}
