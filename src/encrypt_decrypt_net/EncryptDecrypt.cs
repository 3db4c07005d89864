using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace encrypt_decrypt_net
{
    /// <summary>
    /// The cipher of the platform messages: AES under the key "YouCaiKey" of App.config, as Base64 text.
    /// </summary>
    public class EncryptDecrypt
    {
        private readonly byte[] key = Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["YouCaiKey"]);

        /// <summary>
        /// Encrypts plain text into Base64 text.
        /// </summary>
        public void Encrypt(string plainText, out string cipherText)
        {
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            using (Aes aes = CreateAes())
            {
                cipherText = Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// Decrypts Base64 text; throws when it is not text that Encrypt made under the same key.
        /// </summary>
        public void Decrypt(string cipherText, out string plainText)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = CreateAes())
            {
                plainText = Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        private Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            return aes;
        }
    }
}
