/*
 * Nullable binding shape for the whole integration section; Apply turns it into an
 * ApiIntegrationConfiguration.
 */
namespace Profile.Core.ApiIntegration.Configuration
{
    public class ApiIntegrationConfigurationElement
    {
        public string? TokenEndpoint { get; set; }
        public string? ClientId { get; set; }
        public string? ClientSecret { get; set; }
        public List<ApiConfigurationElement>? Apis { get; set; }
    }
}
