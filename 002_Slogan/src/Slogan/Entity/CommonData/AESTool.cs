using System;
using System.Security.Cryptography;
using System.Text;

namespace CommonData.Entity
{
    /// <summary>
    /// Encryption helpers for values sent to the log service.
    /// </summary>
    public static class AESTool
    {
        /// <summary>
        /// Encrypts text (UTF-8) with an RSA public key given as hex of its DER bytes
        /// (SubjectPublicKeyInfo, or a bare PKCS#1 key), PKCS#1 v1.5 padding; the result is hex.
        /// </summary>
        public static string RSAEncrypt2(string publicKeyHex, string content)
        {
            byte[] key = Convert.FromHexString(publicKeyHex);
            using (RSA rsa = RSA.Create())
            {
                try
                {
                    rsa.ImportSubjectPublicKeyInfo(key, out _);
                }
                catch (CryptographicException)
                {
                    rsa.ImportRSAPublicKey(key, out _);
                }
                byte[] encrypted = rsa.Encrypt(Encoding.UTF8.GetBytes(content), RSAEncryptionPadding.Pkcs1);
                return Convert.ToHexString(encrypted);
            }
        }
    }
}
