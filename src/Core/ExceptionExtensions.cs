namespace Profile.Core
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The messages of the exception and of each inner exception, outermost first.
        /// </summary>
        public static string ToFlatException(this Exception exception)
        {
            var messages = new List<string>();
            for (var current = exception; current is not null; current = current.InnerException)
                messages.Add(current.Message);
            return string.Join(" ", messages);
        }
    }
}
