using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Office365Checker
{
    /// <summary>
    /// Verschlüsselung der Lizenz- (.lic), Sperr- (.o3c), Zugriffs- (.o3s) und Exportdateien (.tra).
    /// AES with a key derived from the passphrase; salt and IV travel at the front of the base64 text.
    /// </summary>
    public static class Encrypt
    {
        private const int SaltSize = 16;
        private const int Iterations = 100000;

        public static string EncryptString(string plainText, string key)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Rfc2898DeriveBytes.Pbkdf2(key, salt, Iterations, HashAlgorithmName.SHA256, 32);
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
                using (var ms = new MemoryStream())
                {
                    ms.Write(salt);
                    ms.Write(aes.IV);
                    ms.Write(cipher);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// A wrong key or a damaged text gives "" instead of an exception, so the callers see the
        /// missing marker in field 0 and report a wrong password.
        /// </summary>
        public static string DecryptString(string cipherText, string key)
        {
            try
            {
                byte[] data = Convert.FromBase64String(cipherText);
                byte[] salt = data.AsSpan(0, SaltSize).ToArray();
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Rfc2898DeriveBytes.Pbkdf2(key, salt, Iterations, HashAlgorithmName.SHA256, 32);
                    byte[] iv = data.AsSpan(SaltSize, 16).ToArray();
                    return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(SaltSize + 16).ToArray(), iv));
                }
            }
            catch
            {
                return "";
            }
        }

        public static string Hash(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLower();
        }
    }
}
