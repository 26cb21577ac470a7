using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Commonlib
{
    /// <summary>
    /// AES of the data the client stores for the signed-in user (cookie file, user info) and
    /// the SHA-256 signature of its web requests.
    /// </summary>
    public static class EncryptionMethod
    {
        /// <summary>
        /// The key of the stored cookie data: 32 hex digits derived from this Windows user on this
        /// PC, so that another user or PC cannot read the file. It is also handed to the helper
        /// processes that read the same file.
        /// </summary>
        public static readonly string cookieKey = DeriveKey();

        private static string DeriveKey()
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "\\" + Environment.UserName));
                return BitConverter.ToString(hash, 0, 16).Replace("-", "");
            }
        }

        /// <summary>
        /// AES-CBC of plain (UTF-8) under key (its UTF-8 bytes, 16, 24 or 32 of them) with a new
        /// random IV, which is returned in iv (Base64). Returns the Base64 cipher text.
        /// </summary>
        public static string AesEncrypt(string plain, string key, ref string iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.GenerateIV();
                iv = Convert.ToBase64String(aes.IV);
                byte[] data = Encoding.UTF8.GetBytes(plain);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
                }
            }
        }

        /// <summary>
        /// Reverses AesEncrypt with the IV it returned.
        /// </summary>
        public static string AesDecrypt(string cipher, string key, string iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = Convert.FromBase64String(iv);
                byte[] data = Convert.FromBase64String(cipher.Trim());
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
                }
            }
        }

        /// <summary>
        /// SHA-256 of the UTF-8 text, as lowercase hex.
        /// </summary>
        public static string SHA256EncryptString(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
