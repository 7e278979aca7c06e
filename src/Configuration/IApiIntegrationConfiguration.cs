/*
 * Contract for the configuration that is registered as a singleton. Scopes and Apis have no
 * setters and change only through AddApi.
 */
namespace Profile.Core.ApiIntegration.Configuration
{
    public interface IApiIntegrationConfiguration
    {
        string TokenEndpoint { get; set; }
        string ClientId { get; set; }
        string ClientSecret { get; set; }
        int TimeoutSeconds { get; set; }
        string Scopes { get; }
        List<ApiConfiguration> Apis { get; }
        void AddApi(ApiConfigurationElement api);
    }
}
