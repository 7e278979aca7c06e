/*
 * Tests both ways of registering the integration: from code through a builder callback, and from
 * an IConfiguration section named ApiIntegration. The code path is checked on the registered
 * configuration and on the "apiIntegration" client-credentials client. The configuration path is
 * checked on the deciphered secret, the timeout, the APIs and the joined scopes, and on an invalid
 * URI failing during registration.
 */
using Duende.AccessTokenManagement;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Profile.Core.ApiIntegration.Configuration;

namespace Profile.Core.ApiIntegration.Tests
{
    public class ServiceExtensionsTests
    {
        [Fact]
        public void FromCode_RegistersConfigurationAndTokenClient()
        {
            var services = new ServiceCollection();
            ServiceExtensions.AddApiIntegration(services, builder =>
            {
                builder.SetCredentials("http://auth/connect/token", "client", "secret");
                builder.AddApi("notes", "http://notes/", "a");
                builder.AddApi("users", "http://users/", "b");
            }, configuration => configuration.ClientId = "changed");
            using var provider = services.BuildServiceProvider();

            var configuration = provider.GetRequiredService<IApiIntegrationConfiguration>();
            var client = provider.GetRequiredService<IOptionsMonitor<ClientCredentialsClient>>().Get("apiIntegration");

            Assert.Equal(new[] { "notes", "users" }, configuration.Apis.Select(a => a.Name));
            Assert.Equal("http://auth/connect/token", client.TokenEndpoint);
            Assert.Equal("changed", client.ClientId);
            Assert.Equal("secret", client.ClientSecret);
            // The token scope is the APIs' scopes joined by a space, so "a" and "b" give "a b".
            Assert.Equal("a b", client.Scope);
        }

        /// <summary>
        /// Each API sits under BaseUris with an index and is read as a list; the secret is
        /// enciphered with the shared test key, so registration has to decipher it.
        /// </summary>
        private static IServiceCollection FromConfiguration(string notesUri) =>
            Configuration.ServiceExtensions.AddApiIntegration(new ServiceCollection(), new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string?>
                {
                    ["ApiIntegration:TokenEndpoint"] = "http://auth/connect/token",
                    ["ApiIntegration:ClientId"] = "client",
                    ["ApiIntegration:ClientSecret"] = ConfigurationTests.Encipher("secret"),
                    ["ApiIntegration:TimeoutSeconds"] = "30",
                    ["ApiIntegration:BaseUris:0:Name"] = "notes",
                    ["ApiIntegration:BaseUris:0:Uri"] = notesUri,
                    ["ApiIntegration:BaseUris:0:Scope"] = "a",
                    ["ApiIntegration:BaseUris:1:Name"] = "users",
                    ["ApiIntegration:BaseUris:1:Uri"] = "http://users/",
                    ["ApiIntegration:BaseUris:1:Scope"] = "b",
                }).Build());

        [Fact]
        public void FromConfiguration_DeciphersSecretAndAddsEveryBaseUri()
        {
            using var provider = FromConfiguration("http://notes/").BuildServiceProvider();

            var configuration = provider.GetRequiredService<IApiIntegrationConfiguration>();

            Assert.Equal("secret", configuration.ClientSecret);
            Assert.Equal("client", configuration.ClientId);
            Assert.Equal(30, configuration.TimeoutSeconds);
            Assert.Equal(new[] { "http://notes/", "http://users/" }, configuration.Apis.Select(a => a.Uri));
            Assert.Equal("a b", configuration.Scopes);
            // An invalid URI throws inside AddApiIntegration itself, before any service provider
            // is built.
            Assert.Throws<UriFormatException>(() => FromConfiguration("not a uri"));
        }
    }
}
