/*
 * Tests that the configuration builder and the configuration element produce the settings the
 * integration uses. AddApi keeps APIs in the order added, joins their scopes with a space, and
 * reports Name, BaseAddress or Scope as the parameter name when that argument is null. Apply
 * copies the credentials and APIs, deciphering the secret only when told to. Encipher is also used
 * by ServiceExtensionsTests to produce secrets in the form AesDecipher reads.
 */
using System.Security.Cryptography;
using System.Text;
using Profile.Core.ApiIntegration.Configuration;
using Profile.Core.Encryption;

namespace Profile.Core.ApiIntegration.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// One random key per test run, used for every value enciphered in that run.
        /// </summary>
        private static readonly byte[] Key = RandomNumberGenerator.GetBytes(32);

        /// <summary>
        /// Sets the test key in the environment and enciphers as the README's openssl command does.
        /// </summary>
        internal static string Encipher(string plainText)
        {
            // Putting the key in the environment first lets any later AesDecipher in the same
            // process read the matching key; this environment variable is process-wide state
            // shared across tests.
            Environment.SetEnvironmentVariable(AesEncryptionExtensions.KeyVariable, Convert.ToBase64String(Key));
            using var aes = Aes.Create();
            aes.Key = Key;
            var iv = RandomNumberGenerator.GetBytes(16);
            // The IV goes first because AesDecipher takes the first 16 bytes as the IV and the
            // rest as cipher bytes.
            return Convert.ToBase64String(iv.Concat(aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv)).ToArray());
        }

        [Fact]
        public void BuilderAddApi_KeepsEveryApiAndJoinsScopes()
        {
            var builder = new ApiIntegrationConfigurationBuilder();
            builder.AddApi("notes", "http://notes/", "a");
            builder.AddApi("users", "http://users/", "b");

            Assert.Equal(new[] { "notes", "users" }, builder.Configuration.Apis.Select(a => a.Name));
            Assert.Equal(new[] { "http://notes/", "http://users/" }, builder.Configuration.Apis.Select(a => a.Uri));
            Assert.Equal("a b", builder.Configuration.Scopes);
            Assert.Equal("Name", Assert.Throws<ArgumentNullException>(() => builder.AddApi(null!, "http://x/", "c")).ParamName);
            Assert.Equal("BaseAddress", Assert.Throws<ArgumentNullException>(() => builder.AddApi("x", null!, "c")).ParamName);
            Assert.Equal("Scope", Assert.Throws<ArgumentNullException>(() => builder.AddApi("x", "http://x/", null!)).ParamName);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Apply_CarriesSecretAndApis(bool useCipher)
        {
            var element = new ApiIntegrationConfigurationElement
            {
                TokenEndpoint = "http://auth/connect/token",
                ClientId = "client",
                ClientSecret = useCipher ? Encipher("secret") : "secret",
                Apis = new() { new ApiConfigurationElement { Name = "notes", BaseAddress = "http://notes/", Scope = "a" } }
            };

            // The flag tells Apply whether ClientSecret is cipher text; either way, the plain
            // secret "secret" must come out.
            var configuration = element.Apply(useCipher);

            Assert.Equal("secret", configuration.ClientSecret);
            Assert.Equal("client", configuration.ClientId);
            Assert.Equal("http://auth/connect/token", configuration.TokenEndpoint);
            Assert.Equal("http://notes/", Assert.Single(configuration.Apis).Uri);
            Assert.Equal("a", configuration.Scopes);
        }
    }
}
