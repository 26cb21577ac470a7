/*
 * Convenience layer over IAesCipher for one-shot AES-GCM with the default tag size. EncryptGcm
 * either frames its output as a 4-byte big-endian length, the random nonce and the ciphertext with
 * tag, or, when the caller supplies the nonce, returns only ciphertext with tag. The two
 * DecryptGcm overloads read those two forms back, turning every failure into null.
 */
using System;
using System.Linq;

namespace App.Utils {
    internal class AesUtil {
        /// <summary>
        /// Reads a 4-byte big-endian signed length, so bytes 00 00 00 2A give 42; any other size
        /// gives -1. On little-endian hosts the passed array is reversed in place.
        /// </summary>
        private static int DecodeLength(byte[] data) {
            if (data == null || data.Length != 4) {
                Logger<AesUtil>.E("Invalid parameter");
                return -1;
            }
            // BitConverter reads in host order, so the big-endian bytes are flipped first.
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(data);
            }
            return BitConverter.ToInt32(data, 0);
        }

        /// <summary>
        /// Uses the default (largest) tag size; a null nonce makes the cipher generate one.
        /// </summary>
        internal static byte[] EncryptGcm(byte[] key, byte[] data, byte[] nonce = null) {
            using (var aes = IAesCipher.CreateGcm(key, nonce)) {
                var d = aes.Encrypt(data);
                // A generated nonce must travel with the data, so it is framed in; with a caller
                // nonce only ciphertext and tag return and the caller keeps the nonce.
                if (nonce == null) {
                    var iv = aes.Nonce;
                    // Length counts nonce plus ciphertext and tag: 10 data bytes with a 16-byte
                    // tag give 26, plus a 12-byte nonce gives 38, so 42 bytes are returned.
                    var nLen = BitConverter.GetBytes(iv.Length + d.Length);
                    if (BitConverter.IsLittleEndian) {
                        Array.Reverse(nLen);
                    }
                    return ArrayUtil.Combine(nLen, iv, d);
                }
                return d;
            }
        }

        /// <summary>
        /// Reads the framed form from EncryptGcm with a generated nonce; bytes beyond the stated
        /// length are ignored.
        /// </summary>
        internal static byte[] DecryptGcm(byte[] key, byte[] data) {
            var messageLength = DecodeLength(data.Take(4).ToArray());
            // The stated length must exceed the 12-byte nonce and fit within the data after the
            // 4-byte prefix.
            if (messageLength <= IAesCipher.GcmNonceSize || data.Length < messageLength + 4) {
                Logger<AesUtil>.E("Invalid parameter");
                return null;
            }
            // Bad keys or nonces throw from the cipher constructor; they are logged and mapped to
            // null like a failed tag check.
            try {
                using (var aes = IAesCipher.CreateGcm(
                           key,
                           data.Skip(4).Take(IAesCipher.GcmNonceSize).ToArray())) {
                    return aes.Decrypt(
                        data.Skip(4).Skip(IAesCipher.GcmNonceSize).Take(messageLength - IAesCipher.GcmNonceSize).ToArray());
                }
            } catch (Exception e) {
                Logger<AesUtil>.E(e.ToLoggingString());
                return null;
            }
        }

        /// <summary>
        /// For the unframed form, where the caller holds the nonce; a nonce that is not 12 bytes
        /// throws inside and returns null.
        /// </summary>
        internal static byte[] DecryptGcm(byte[] key, byte[] iv, byte[] data) {
            try {
                using (var aes = IAesCipher.CreateGcm(key, iv)) {
                    return aes.Decrypt(data);
                }
            } catch (Exception e) {
                Logger<AesUtil>.E(e.ToLoggingString());
                return null;
            }
        }
    }
}
