using System;
using System.Security.Cryptography;
using System.Text;

namespace WelneNia
{
    /// <summary>
    /// Encrypts the JSON payload handed to the platform's web pages as ?data=. AES-256-CBC with
    /// the key and IV from the settings, Base64 text out.
    /// </summary>
    public static class Crypto
    {
        public static string AES_ENCRYPT_FOR_PAYMENT(string json)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(Properties.Settings.Default.Payment_Key);
                aes.IV = Encoding.UTF8.GetBytes(Properties.Settings.Default.Payment_IV);
                byte[] plain = Encoding.UTF8.GetBytes(json);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }
    }
}

namespace WelneNia.Crypt
{
    public static class Crypto
    {
        public static string AES_ENCRYPT_FOR_PAYMENT(string json)
        {
            return WelneNia.Crypto.AES_ENCRYPT_FOR_PAYMENT(json);
        }
    }
}
