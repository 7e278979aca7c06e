/*
 * Copies a bound section into a new configuration and, when useCipher is set, deciphers the client
 * secret with AES. TimeoutSeconds is not copied and keeps its default of 10.
 */
using Profile.Core.Encryption;

namespace Profile.Core.ApiIntegration.Configuration
{
    public static class ConfigurationExtension
    {
        public static ApiIntegrationConfiguration Apply(this ApiIntegrationConfigurationElement config, bool useCipher)
        {
            var configuration = new ApiIntegrationConfiguration
            {
                TokenEndpoint = config.TokenEndpoint,
                ClientId = config.ClientId,
                ClientSecret = useCipher ? AesEncryptionExtensions.AesDecipher(config.ClientSecret) : config.ClientSecret
            };

            // Apis must be non-null, since a foreach over null throws. Each entry goes through
            // AddApi, so the scopes join in list order.
            foreach (var api in config.Apis)
                configuration.AddApi(api);

            return configuration;
        }
    }
}
