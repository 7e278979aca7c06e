/*
 * Holds one configured API as a name and a base address. Its scope is kept only in the aggregate
 * Scopes string.
 */
namespace Profile.Core.ApiIntegration.Configuration
{
    public class ApiConfiguration
    {
        public string Name { get; set; }
        public string Uri { get; set; }
        public ApiConfiguration(string name, string baseAddress)
        {
            Name = name;
            Uri = baseAddress;
        }
    }
}
