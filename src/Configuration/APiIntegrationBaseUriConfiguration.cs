/*
 * Shape of one BaseUris configuration entry, with the URI kept as raw text.
 */
namespace Profile.Core.ApiIntegration.Configuration
{
    public class APiIntegrationBaseUriConfiguration
    {
        public string Name { get; set; }
        public string Uri { get; set; }
        public string Scope { get; set; }
    }
}
