/*
 * Collects the token-endpoint credentials and the list of APIs, and builds one space-separated
 * scope string as APIs are added. The timeout defaults to 10 seconds.
 */
namespace Profile.Core.ApiIntegration.Configuration
{
    public class ApiIntegrationConfiguration : IApiIntegrationConfiguration
    {
        public string TokenEndpoint { get; set; } = string.Empty;
        public string ClientId { get; set; } = string.Empty;
        public string ClientSecret { get; set; } = string.Empty;
        public int TimeoutSeconds { get; set; } = 10;
        private readonly List<ApiConfiguration> _apis = new();
        public string Scopes => _scopes;
        public List<ApiConfiguration> Apis => _apis;
        private string _scopes = string.Empty;

        public void AddApi(ApiConfigurationElement api)
        {
            Guard.AgainstNull(api, nameof(api));
            Guard.AgainstNull(api.BaseAddress, nameof(api.BaseAddress));
            Guard.AgainstNull(api.Name, nameof(api.Name));
            Guard.AgainstNull(api.Scope, nameof(api.Scope));
            _apis.Add(new ApiConfiguration(api.Name, api.BaseAddress));
            // Example: adding the scopes "orders.read" and then "users.write" yields "orders.read
            // users.write". A duplicate scope is appended again, and a blank first scope is
            // replaced by the next one added.
            if (string.IsNullOrWhiteSpace(_scopes))
            {
                _scopes = api.Scope;
                return;
            }

            _scopes = $"{_scopes} {api.Scope}";
        }
    }
}
