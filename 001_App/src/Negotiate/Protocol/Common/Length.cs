/*
 * Fixed sizes in bytes for salts, private keys, public keys and AES keys, plus an AES key length
 * in bits.
 */
namespace App.Negotiate.Protocol.Common {
    class Length {
        public static readonly int SaltLen = 32;
        public static readonly int PriKeyLen = 32;
        public static readonly int PubKeyLen = 64;
        public static readonly int AesKeyLen = 16;
        public static readonly int AesKeyBitLen = 256;
    }
}
