/*
 * Binds the ApiIntegration section to one configuration object, deciphers its client secret, then
 * adds an API element for each BaseUris entry before registering it as a singleton.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Profile.Core.Encryption;

namespace Profile.Core.ApiIntegration.Configuration
{
    public static class ServiceExtensions
    {
        public static IServiceCollection AddApiIntegration(this IServiceCollection services,
            IConfiguration rootConfig)
        {
            var apiConfigSection = rootConfig.GetSection("ApiIntegration");
            var configuration = apiConfigSection.Get<ApiIntegrationConfiguration>();

            // Deciphered before registration, so every consumer of the singleton reads the plain
            // secret.
            configuration.ClientSecret = configuration.ClientSecret.AesDecipher();

            var baseUriConfigs = rootConfig.GetSection("ApiIntegration:BaseUris").Get<List<APiIntegrationBaseUriConfiguration>>();
            foreach (var baseUri in baseUriConfigs)
            {
                configuration.AddApi(new ApiConfigurationElement(){
                    Name = baseUri.Name,
                    Scope = baseUri.Scope,
                    BaseAddress = new Uri(baseUri.Uri).ToString(),
                });
            }

            services.AddSingleton<IApiIntegrationConfiguration>(configuration);
            return services;
        }
    }
}
