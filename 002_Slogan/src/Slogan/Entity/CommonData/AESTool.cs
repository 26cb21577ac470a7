using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;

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
            byte[] key = Hex.Decode(publicKeyHex);
            RsaKeyParameters publicKey;
            try
            {
                publicKey = (RsaKeyParameters)PublicKeyFactory.CreateKey(key);
            }
            catch (Exception)
            {
                RsaPublicKeyStructure bare = RsaPublicKeyStructure.GetInstance(Asn1Object.FromByteArray(key));
                publicKey = new RsaKeyParameters(false, bare.Modulus, bare.PublicExponent);
            }
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportParameters(DotNetUtilities.ToRSAParameters(publicKey));
                byte[] encrypted = rsa.Encrypt(Encoding.UTF8.GetBytes(content), RSAEncryptionPadding.Pkcs1);
                return BitConverter.ToString(encrypted).Replace("-", "");
            }
        }
    }
}
