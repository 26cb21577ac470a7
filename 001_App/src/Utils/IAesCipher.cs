/*
 * Abstract AES cipher with tag, nonce, encrypt and decrypt members, and factories that build the
 * GCM implementation; a tag size of 0 means the provider's largest tag and a null nonce means a
 * random one.
 */
using System;

namespace App.Utils {
    abstract class IAesCipher
    : IDisposable
    {
        private static readonly int s_gcmNonceSize = 12;
        private static readonly int s_cbcNonceSize = 16;

        abstract internal int TagSize { get; }
        abstract internal byte[] Nonce { get; }
        abstract internal byte[] Decrypt(byte[] message, byte[] aad = null);
        abstract internal byte[] Encrypt(byte[] message, byte[] aad = null);

        internal static int GcmNonceSize => s_gcmNonceSize;
        internal static int CbcNonceSize => s_cbcNonceSize;

        internal static IAesCipher CreateGcm(byte[] key, int tagSize, byte[] nonce) {
            return new AesGcm(key, tagSize, nonce);
        }
    
        /// <summary>
        /// Same as the three-argument factory with tagSize 0.
        /// </summary>
        internal static IAesCipher CreateGcm(byte[] key, byte[] nonce) {
            return new AesGcm(key, 0, nonce);
        }
    
        internal static IAesCipher CreateGcm(byte[] key) {
            return new AesGcm(key, 0, null);
        }

        public abstract void Dispose();
    }
}
