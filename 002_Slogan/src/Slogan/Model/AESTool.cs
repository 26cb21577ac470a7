using System;
using System.Security.Cryptography;
using System.Text;

namespace Slogan.Model
{
    /// <summary>
    /// Encryption for the values sent to the log service.
    /// </summary>
    public static class AESTool
    {
        /// <summary>
        /// Encrypts the UTF-8 bytes of content with the RSA public key given as the hex of its DER
        /// SubjectPublicKeyInfo (PKCS#1 v1.5 padding); returns the cipher text in Base64.
        /// </summary>
        public static string RSAEncrypt2(string publicKeyHex, string content)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(Convert.FromHexString(publicKeyHex), out _);
                byte[] cipher = rsa.Encrypt(Encoding.UTF8.GetBytes(content), RSAEncryptionPadding.Pkcs1);
                return Convert.ToBase64String(cipher);
            }
        }
    }
}
