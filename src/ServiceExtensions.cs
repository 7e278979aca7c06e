/*
 * Builds the integration configuration through a callback and registers that same instance as a
 * singleton. It then sets up a Duende client-credentials token client named "apiIntegration" from
 * the configured endpoint, id, secret and joined scopes, backed by an in-memory distributed cache.
 */
using Duende.AccessTokenManagement;
using Microsoft.Extensions.DependencyInjection;
using Profile.Core.ApiIntegration.Configuration;
using Profile.Core.Encryption;

namespace Profile.Core.ApiIntegration
{
    public static class ServiceExtensions
    {
        public static IServiceCollection AddApiIntegration(this IServiceCollection services, Action<ApiIntegrationConfigurationBuilder> configure, Action<IApiIntegrationConfiguration> configuration = null)
        {
            var builder = new ApiIntegrationConfigurationBuilder();
            configure(builder);
            var config = builder.Configuration;

            services.AddSingleton<IApiIntegrationConfiguration>(config);

            services.AddDistributedMemoryCache();

            services.AddClientCredentialsTokenManagement().AddClient("apiIntegration", client =>
            {
                client.TokenEndpoint = config.TokenEndpoint;
                client.ClientId = config.ClientId;
                client.ClientSecret = config.ClientSecret; 
                client.Scope = config.Scopes;
            });

            // This callback runs after registration on the same instance, so its changes are seen
            // by the singleton. The token client sees them too, because its options delegate reads
            // the configuration only when those options are first built.
            configuration?.Invoke(config);

            return services;
        }
    }
}
