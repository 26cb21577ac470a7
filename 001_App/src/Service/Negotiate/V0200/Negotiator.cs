/*
 * Static helpers used by the V0200 server. Session id checks and trust ring lookups and updates
 * are forwarded unchanged to V0100, while the encrypted confirmation timestamp and the cache alias
 * for stored session keys are computed here. EncryptTimestamp and VerifyTimestamp must stay
 * symmetrical in nonce derivation, byte order and offset arithmetic.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using App.Pipe.Protocol;
using App.Storage.Dao;
using App.Utils;

namespace App.Service.Negotiate.V0200
{
    internal class Negotiator
    {
        internal static void CheckNorrotorSessionId(string sessionId)
        {
            V0100.Negotiator.CheckNorrotorSessionId(sessionId);
        }

        internal static string GetPeerTrustRingPk(string id, string pk, long version, string signature)
        {
            return V0100.Negotiator.GetPeerTrustRingPk(id, pk, version, signature);
        }

        internal static void UpdateTrustRingForKeyId(string keyId, long version)
        {
            V0100.Negotiator.UpdateTrustRingForKeyId(keyId, version);
        }

        /// <summary>
        /// Encrypts sessionTimestamp plus hourOffset hours as an 8-byte big-endian value with
        /// AES-GCM. The nonce is the first GcmNonceSize bytes of SHA-256 over SaltC + SaltS. For
        /// example, offset 1 adds 3,600,000, so a timestamp of 1,000 becomes 3,601,000. A null or
        /// empty key yields an empty string.
        /// </summary>
        internal static string EncryptTimestamp(byte[] key, string saltC, string saltS, long sessionTimestamp, int hourOffset)
        {
            if (null == key || key.Length == 0)
            {
                return string.Empty;
            }
            var timeBytes = BitConverter.GetBytes(sessionTimestamp + (long)new TimeSpan(hourOffset, 0, 0).TotalMilliseconds);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(timeBytes);
            }
            using var sha256 = SHA256.Create();
            var nonce = sha256.ComputeHash(Encoding.UTF8.GetBytes(saltC + saltS)).Take(IAesCipher.GcmNonceSize).ToArray();
            return AesUtil.EncryptGcm(key, timeBytes, nonce).ToBase64();
        }

        /// <summary>
        /// Tied to the account: the signed-in SsoId, or offline the cached one.
        /// </summary>
        internal static string DeriveSessionKeyAlias(string keyId)
        {
            return keyId + "_" + AccountUtil.EncodeIdHash(null, AccountUtil.IsLoggedIn() ? "" : IAccountCacheDao.GetProvider()?.Load()?.SsoId ?? "");
        }

        /// <summary>
        /// Reverses EncryptTimestamp: null inputs or failed decryption return false. Otherwise the
        /// plaintext is put back into native byte order and compared byte for byte with the
        /// expected sum.
        /// </summary>
        internal static bool VerifyTimestamp(byte[] encryptedTimestamp, byte[] key, string saltC, string saltS, long sessionTimestamp, int hourOffset)
        {
            if (null == encryptedTimestamp || null == key || key.Length == 0)
            {
                return false;
            }
            using var sha256 = SHA256.Create();
            var nonce = sha256.ComputeHash(Encoding.UTF8.GetBytes(saltC + saltS)).Take(IAesCipher.GcmNonceSize).ToArray();
            if (AesUtil.DecryptGcm(key, nonce, encryptedTimestamp).Take(out var bytes) is null)
            {
                return false;
            }
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return BitConverter.GetBytes(sessionTimestamp + (long)new TimeSpan(hourOffset, 0, 0).TotalMilliseconds).SequenceEqual(bytes);
        }
    }
}
