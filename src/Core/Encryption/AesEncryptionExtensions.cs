using System.Security.Cryptography;
using System.Text;

namespace Profile.Core.Encryption
{
    /// <summary>
    /// AES-256-CBC with PKCS7 padding. The cipher text is base64 of the 16-byte IV followed by the
    /// cipher bytes; the 32-byte key is read, as base64, from the environment variable
    /// PROFILE_CORE_AES_KEY.
    /// </summary>
    public static class AesEncryptionExtensions
    {
        public const string KeyVariable = "PROFILE_CORE_AES_KEY";

        public static string AesDecipher(this string cipherText)
        {
            var key = Environment.GetEnvironmentVariable(KeyVariable)
                ?? throw new InvalidOperationException($"{KeyVariable} is not set.");
            var data = Convert.FromBase64String(cipherText);
            using var aes = Aes.Create();
            aes.Key = Convert.FromBase64String(key);
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
        }
    }
}
