/*
 * Wraps the Windows CNG AES provider, through the PInvoke BCrypt bindings, in GCM mode behind the
 * IAesCipher interface. The constructor fixes the tag size, nonce and key for the instance's whole
 * life, checking each against the provider's reported limits. Encrypt returns ciphertext with the
 * tag appended, and Decrypt expects that same layout and returns null instead of throwing when the
 * tag does not verify. Every call on an instance uses the instance's one nonce, and Dispose
 * releases the key and provider handles.
 */
using System;
using System.Linq;
using PInvoke;
using static PInvoke.BCrypt;

namespace App.Utils {
    /// <summary>
    /// Holds native handles; callers must dispose it, as the AesUtil helpers do with using blocks.
    /// </summary>
    class AesGcm : IAesCipher {
        private readonly int m_tagSize;
        private readonly byte[] m_nonce;
        private readonly SafeKeyHandle m_key;
        private readonly SafeAlgorithmHandle m_provider;

        internal override int TagSize => m_tagSize;
        /// <summary>
        /// Returns a copy so callers cannot alter the nonce the instance encrypts with.
        /// </summary>
        internal override byte[] Nonce => ((byte[])m_nonce.Clone());

        private void Destroy() {
            m_key?.Dispose();
            m_provider?.Dispose();
        }

        /// <summary>
        /// A tagSize of 0 selects the provider's largest tag; a null nonce generates a random
        /// GcmNonceSize (12-byte) nonce.
        /// </summary>
        internal AesGcm(byte[] key, int tagSize, byte[] nonce) {
            if (key == null) {
                throw new ArgumentException("Invalid key");
            }

            try {
                // GCM must be set on the provider before the tag and key length properties are
                // queried and the key is created.
                m_provider = BCrypt.BCryptOpenAlgorithmProvider(BCrypt.AlgorithmIdentifiers.BCRYPT_AES_ALGORITHM);
                BCrypt.BCryptSetProperty(
                    m_provider,
                    BCrypt.PropertyNames.BCRYPT_CHAINING_MODE,
                    BCrypt.ChainingModes.Gcm);
                var authTagLengths = BCrypt.BCryptGetProperty<BCrypt.BCRYPT_AUTH_TAG_LENGTHS_STRUCT>(
                    m_provider,
                    BCrypt.PropertyNames.BCRYPT_AUTH_TAG_LENGTH);
                // A nonzero tag size must lie within the provider's minimum and maximum and be a
                // multiple of its increment, else ArgumentException.
                if (tagSize == 0) {
                    m_tagSize = authTagLengths.dwMaxLength;
                } else if (tagSize >= authTagLengths.dwMinLength
                           && tagSize <= authTagLengths.dwMaxLength
                           && tagSize % authTagLengths.dwIncrement == 0) {
                    m_tagSize = tagSize;
                } else {
                    throw new ArgumentException($"Invalid tag size {tagSize}");
                }

                if (nonce == null) {
                    m_nonce = RndUtil.GenRandom(GcmNonceSize);
                } else if (nonce.Length == GcmNonceSize) {
                    // Copied so later changes to the caller's array do not affect this instance.
                    m_nonce = ((byte[])nonce.Clone());
                } else {
                    throw new ArgumentException($"Invalid nonce size {nonce.Length} vs. {GcmNonceSize}");
                }

                var keyLengths = BCrypt.BCryptGetProperty<BCrypt.BCRYPT_KEY_LENGTHS_STRUCT>(
                    m_provider,
                    BCrypt.PropertyNames.BCRYPT_KEY_LENGTHS);
                // Provider limits are in bits, so key bytes are multiplied by 8; a 16-byte key is
                // checked as 128 bits and a 32-byte key as 256.
                var l = key.Length * 8;
                if (l >= keyLengths.MinLength
                    && l <= keyLengths.MaxLength
                    && l % keyLengths.Increment == 0) {
                    m_key = BCrypt.BCryptGenerateSymmetricKey(m_provider, key);
                } else {
                    throw new ArgumentException($"Invalid key size {key.Length} vs. {keyLengths.MinLength}/{keyLengths.MaxLength}/{keyLengths.Increment}");
                }
            } catch (Exception e) {
                // On any failure the handles opened so far are released before the exception is
                // rethrown, so a half-built instance leaves nothing open.
                Logger<AesUtil>.E(e.ToLoggingString());
                Destroy();
                throw;
            }
        }

        /// <summary>
        /// The message must be ciphertext followed by the tag; one no longer than the tag has no
        /// ciphertext and yields null.
        /// </summary>
        internal override unsafe byte[] Decrypt(byte[] message, byte[] aad = null) {
            if (message == null || message.Length <= m_tagSize) {
                return null;
            }
            // For a 30-byte message with a 16-byte tag, the last 16 bytes are the tag and 14 bytes
            // of plaintext come out.
            var data = new byte[message.Length - TagSize];
            fixed (byte* outputPtr = data) {
                fixed (byte* encPtr = message) {
                    fixed (byte* noncePtr = m_nonce) {
                        // A null aad pins to a null pointer, and its length is passed as 0 below.
                        fixed (byte* authDataPtr = aad) {
                            var info = BCrypt.BCRYPT_AUTHENTICATED_CIPHER_MODE_INFO.Create();
                            info.pbNonce = noncePtr;
                            info.cbNonce = m_nonce.Length;
                            // The tag is read in place from the end of the message rather than
                            // copied out.
                            info.pbTag = encPtr + message.Length - m_tagSize;
                            info.cbTag = m_tagSize;
                            info.pbAuthData = authDataPtr;
                            info.cbAuthData = aad != null ? aad.Length : 0;
                            var retVal = BCrypt.BCryptDecrypt(
                                m_key,
                                encPtr,
                                message.Length - m_tagSize,
                                &info,
                                null,
                                0,
                                outputPtr,
                                data.Length,
                                out var cbOutput,
                                BCrypt.BCryptEncryptFlags.None);
                            // Both a tag mismatch and any other failure give null, so callers
                            // cannot tell tampering from other errors.
                            if (retVal == NTSTATUS.Code.STATUS_AUTH_TAG_MISMATCH) {
                                return null;
                            }
                            if (retVal != NTSTATUS.Code.STATUS_SUCCESS) {
                                return null;
                            }
                            // Trims the buffer if the provider reports fewer plaintext bytes than
                            // the ciphertext length.
                            if (cbOutput < data.Length) {
                                return data.Take(cbOutput).ToArray();
                            }
                            return data;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Output is ciphertext immediately followed by the tag, so a 10-byte message with a
        /// 16-byte tag returns 26 bytes.
        /// </summary>
        internal override unsafe byte[] Encrypt(byte[] message, byte[] aad = null) {
            var output = new byte[message.Length + m_tagSize];
            fixed (byte* outputPtr = output) {
                fixed (byte* encPtr = message) {
                    fixed (byte* noncePtr = m_nonce) {
                        fixed (byte* authDataPtr = aad) {
                            var info = BCrypt.BCRYPT_AUTHENTICATED_CIPHER_MODE_INFO.Create();
                            info.pbNonce = noncePtr;
                            info.cbNonce = m_nonce.Length;
                            // The provider writes the tag straight into the output just after the
                            // ciphertext, so no separate copy is needed.
                            info.pbTag = outputPtr + message.Length;
                            info.cbTag = m_tagSize;
                            info.pbAuthData = authDataPtr;
                            info.cbAuthData = aad != null ? aad.Length : 0;
                            var retVal = BCrypt.BCryptEncrypt(
                                m_key,
                                encPtr,
                                message.Length,
                                &info,
                                null,
                                0,
                                outputPtr,
                                message.Length,
                                out var len,
                                BCrypt.BCryptEncryptFlags.None);
                            if (retVal != NTSTATUS.Code.STATUS_SUCCESS) {
                                return null;
                            }
                            if (len + TagSize < output.Length) {
                                return output.Take(len).ToArray();
                            }
                        }
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Releases the key handle before the provider it was created from.
        /// </summary>
        public override void Dispose() {
            Destroy();
        }
    }
}
