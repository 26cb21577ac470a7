// Stand-in for the PInvoke.BCrypt package (not served): the CNG AES-GCM calls of Utils/AesGcm.cs, done by System.Security.Cryptography.AesGcm.
using System;

namespace PInvoke
{
    public struct NTSTATUS
    {
        public enum Code : uint
        {
            STATUS_SUCCESS = 0,
            STATUS_INVALID_PARAMETER = 0xC000000D,
            STATUS_AUTH_TAG_MISMATCH = 0xC000A002,
        }

        public Code Value;

        public static implicit operator NTSTATUS(Code value) => new NTSTATUS { Value = value };
        public static bool operator ==(NTSTATUS a, NTSTATUS b) => a.Value == b.Value;
        public static bool operator !=(NTSTATUS a, NTSTATUS b) => a.Value != b.Value;
        public override bool Equals(object obj) => obj is NTSTATUS other && other.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
    }

    public static unsafe class BCrypt
    {
        public static class AlgorithmIdentifiers
        {
            public const string BCRYPT_AES_ALGORITHM = "AES";
        }

        public static class PropertyNames
        {
            public const string BCRYPT_CHAINING_MODE = "ChainingMode";
            public const string BCRYPT_AUTH_TAG_LENGTH = "AuthTagLength";
            public const string BCRYPT_KEY_LENGTHS = "KeyLengths";
        }

        public static class ChainingModes
        {
            public const string Gcm = "ChainingModeGCM";
        }

        [Flags]
        public enum BCryptEncryptFlags
        {
            None = 0,
        }

        /// <summary>Lengths in bytes.</summary>
        public struct BCRYPT_AUTH_TAG_LENGTHS_STRUCT
        {
            public int dwMinLength;
            public int dwMaxLength;
            public int dwIncrement;
        }

        /// <summary>Lengths in bits.</summary>
        public struct BCRYPT_KEY_LENGTHS_STRUCT
        {
            public int MinLength;
            public int MaxLength;
            public int Increment;
        }

        public struct BCRYPT_AUTHENTICATED_CIPHER_MODE_INFO
        {
            public byte* pbNonce;
            public int cbNonce;
            public byte* pbAuthData;
            public int cbAuthData;
            public byte* pbTag;
            public int cbTag;

            public static BCRYPT_AUTHENTICATED_CIPHER_MODE_INFO Create() => new BCRYPT_AUTHENTICATED_CIPHER_MODE_INFO();
        }

        public sealed class SafeAlgorithmHandle : IDisposable
        {
            internal string ChainingMode;

            /// <summary>
            /// The empty Dispose releases nothing, whereas the library's handle closes its CNG
            /// algorithm provider.
            /// </summary>
            public void Dispose() { }
        }

        public sealed class SafeKeyHandle : IDisposable
        {
            internal byte[] Key;
            internal string ChainingMode;

            /// <summary>
            /// Dispose zeroes and drops the stub's own copy of the key bytes, where the library's
            /// handle destroys a CNG key object.
            /// </summary>
            public void Dispose()
            {
                if (Key != null)
                {
                    Array.Clear(Key);
                    Key = null;
                }
            }
        }

        public static SafeAlgorithmHandle BCryptOpenAlgorithmProvider(string algorithm)
        {
            // Only AES opens in this stub and any other name throws NotSupportedException, while
            // CNG opens any algorithm it provides.
            if (algorithm != AlgorithmIdentifiers.BCRYPT_AES_ALGORITHM)
            {
                throw new NotSupportedException(algorithm);
            }
            return new SafeAlgorithmHandle();
        }

        public static void BCryptSetProperty(SafeAlgorithmHandle algorithm, string property, string value)
        {
            // Only the GCM chaining mode is accepted; CNG also takes other chaining modes and
            // other properties.
            if (property != PropertyNames.BCRYPT_CHAINING_MODE || value != ChainingModes.Gcm)
            {
                throw new NotSupportedException($"{property}={value}");
            }
            algorithm.ChainingMode = value;
        }

        public static T BCryptGetProperty<T>(SafeAlgorithmHandle algorithm, string property) where T : struct
        {
            object value = property switch
            {
                PropertyNames.BCRYPT_AUTH_TAG_LENGTH => new BCRYPT_AUTH_TAG_LENGTHS_STRUCT
                {
                    dwMinLength = System.Security.Cryptography.AesGcm.TagByteSizes.MinSize,
                    dwMaxLength = System.Security.Cryptography.AesGcm.TagByteSizes.MaxSize,
                    dwIncrement = System.Security.Cryptography.AesGcm.TagByteSizes.SkipSize,
                },
                PropertyNames.BCRYPT_KEY_LENGTHS => new BCRYPT_KEY_LENGTHS_STRUCT { MinLength = 128, MaxLength = 256, Increment = 64 },
                _ => throw new NotSupportedException(property),
            };
            return (T)value;
        }

        public static SafeKeyHandle BCryptGenerateSymmetricKey(SafeAlgorithmHandle algorithm, byte[] key)
        {
            return new SafeKeyHandle { Key = (byte[])key.Clone(), ChainingMode = algorithm.ChainingMode };
        }

        public static NTSTATUS BCryptEncrypt(SafeKeyHandle key, byte* pbInput, int cbInput, void* pPaddingInfo, byte* pbIV, int cbIV,
            byte* pbOutput, int cbOutput, out int pcbResult, BCryptEncryptFlags dwFlags)
        {
            pcbResult = 0;
            // With a null pbOutput, CNG reports the needed size in pcbResult, whereas this stub
            // returns STATUS_INVALID_PARAMETER whenever cbOutput is below cbInput. It also never
            // reads pbIV, cbIV or dwFlags.
            if (key?.Key == null || pPaddingInfo == null || cbOutput < cbInput)
            {
                return NTSTATUS.Code.STATUS_INVALID_PARAMETER;
            }
            var info = (BCRYPT_AUTHENTICATED_CIPHER_MODE_INFO*)pPaddingInfo;
            using var gcm = new System.Security.Cryptography.AesGcm(key.Key, info->cbTag);
            gcm.Encrypt(new ReadOnlySpan<byte>(info->pbNonce, info->cbNonce), new ReadOnlySpan<byte>(pbInput, cbInput),
                new Span<byte>(pbOutput, cbInput), new Span<byte>(info->pbTag, info->cbTag),
                new ReadOnlySpan<byte>(info->pbAuthData, info->cbAuthData));
            pcbResult = cbInput;
            return NTSTATUS.Code.STATUS_SUCCESS;
        }

        public static NTSTATUS BCryptDecrypt(SafeKeyHandle key, byte* pbInput, int cbInput, void* pPaddingInfo, byte* pbIV, int cbIV,
            byte* pbOutput, int cbOutput, out int pcbResult, BCryptEncryptFlags dwFlags)
        {
            pcbResult = 0;
            if (key?.Key == null || pPaddingInfo == null || cbOutput < cbInput)
            {
                return NTSTATUS.Code.STATUS_INVALID_PARAMETER;
            }
            var info = (BCRYPT_AUTHENTICATED_CIPHER_MODE_INFO*)pPaddingInfo;
            try
            {
                using var gcm = new System.Security.Cryptography.AesGcm(key.Key, info->cbTag);
                gcm.Decrypt(new ReadOnlySpan<byte>(info->pbNonce, info->cbNonce), new ReadOnlySpan<byte>(pbInput, cbInput),
                    new ReadOnlySpan<byte>(info->pbTag, info->cbTag), new Span<byte>(pbOutput, cbInput),
                    new ReadOnlySpan<byte>(info->pbAuthData, info->cbAuthData));
            }
            catch (System.Security.Cryptography.AuthenticationTagMismatchException)
            {
                return NTSTATUS.Code.STATUS_AUTH_TAG_MISMATCH;
            }
            pcbResult = cbInput;
            return NTSTATUS.Code.STATUS_SUCCESS;
        }
    }
}
