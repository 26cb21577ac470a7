/*
 * Checks EncryptionMethod's AES helpers, whose ref argument receives the IV chosen during
 * encryption, which must be passed back in to decrypt, and its SHA-256 hex output.
 */
using System;
using System.Security.Cryptography;
using Xunit;

namespace Commonlib.Tests
{
    /// <summary>
    /// The stored cookie data: encrypted with a fresh IV that is saved beside it, read back with it.
    /// </summary>
    public class CookieCryptoTests
    {
        [Fact]
        public void CookieReadsBackWithTheIvSavedAtWriting()
        {
            string iv = "";
            string stored = EncryptionMethod.AesEncrypt("[{\"name\":\"pcconnectkey\"}]", EncryptionMethod.cookieKey, ref iv);

            // The empty string passed in is replaced, so the IV is produced by the call rather
            // than read from the argument.
            Assert.NotEqual("", iv);
            Assert.Equal("[{\"name\":\"pcconnectkey\"}]", EncryptionMethod.AesDecrypt(stored, EncryptionMethod.cookieKey, iv));
        }

        [Fact]
        public void CookieWrittenAgainDoesNotReadWithTheOldIv()
        {
            string oldIv = "", newIv = "";
            EncryptionMethod.AesEncrypt("first", EncryptionMethod.cookieKey, ref oldIv);
            string stored = EncryptionMethod.AesEncrypt("second", EncryptionMethod.cookieKey, ref newIv);

            Assert.NotEqual(oldIv, newIv);
            string read;
            // With the wrong IV, AES may fail on padding and throw, or yield different text;
            // either way the stored text does not read back.
            try
            {
                read = EncryptionMethod.AesDecrypt(stored, EncryptionMethod.cookieKey, oldIv);
            }
            catch (CryptographicException)
            {
                read = null;
            }
            Assert.NotEqual("second", read);
        }

        [Fact]
        public void RequestSignatureIsLowercaseSha256Hex()
        {
            // 64 lowercase hex digits, one pair for each of the digest's 32 bytes.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", EncryptionMethod.SHA256EncryptString("abc"));
        }
    }
}
