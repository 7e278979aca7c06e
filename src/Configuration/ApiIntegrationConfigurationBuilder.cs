/*
 * Builder passed to the AddApiIntegration callback. SetCredentials overwrites the three credential
 * fields on each call. Each AddApi call wraps its arguments in an element and forwards it to the
 * configuration's own AddApi, so scopes accumulate in call order.
 */
namespace Profile.Core.ApiIntegration.Configuration
{
    public class ApiIntegrationConfigurationBuilder
    {
        public ApiIntegrationConfiguration Configuration { get; set; } = new();

        public void SetCredentials(string tokenEndpoint, string clientId, string clientSecret) 
        {
            Configuration.TokenEndpoint = tokenEndpoint;
            Configuration.ClientId = clientId;
            Configuration.ClientSecret = clientSecret;
        }

        public void AddApi(string name, string baseAddress, string scope)
        {
            Configuration.AddApi(new ApiConfigurationElement
            {
                Name = name,
                Scope = scope,
                BaseAddress = baseAddress
            });
        }
    }
}
