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
            byte[] salt = new byte[SaltSize];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(key, salt);
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher;
                using (ICryptoTransform enc = aes.CreateEncryptor()) cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                using (var ms = new MemoryStream())
                {
                    ms.Write(salt, 0, salt.Length);
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    ms.Write(cipher, 0, cipher.Length);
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
                byte[] salt = new byte[SaltSize];
                Array.Copy(data, salt, SaltSize);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = DeriveKey(key, salt);
                    byte[] iv = new byte[16];
                    Array.Copy(data, SaltSize, iv, 0, 16);
                    using (ICryptoTransform dec = aes.CreateDecryptor(aes.Key, iv))
                        return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, SaltSize + 16, data.Length - SaltSize - 16));
                }
            }
            catch
            {
                return "";
            }
        }

        private static byte[] DeriveKey(string key, byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(key, salt, Iterations, HashAlgorithmName.SHA256))
                return pbkdf2.GetBytes(32);
        }

        public static string Hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
        }
    }
}
