/*
 * Maps the placeholder strings "_", "{}" and "[]" to the empty string; any other string, such as
 * "id=5", comes back unchanged.
 */
namespace Profile.Core.ApiIntegration
{
    public static class QueryParameterExtensions
    {
        public static string ToQueryParameter(this string source)
        {
            return source == "_" || source == "{}" || source == "[]" ? "" : source;
        }
    }
}
