/*
 * Static helpers shared by the version 0100 negotiation. One helper checks the login token in the
 * background, with a lock-free flag that keeps only one check running at a time. Another queues
 * trust-ring updates. A third resolves and verifies a peer's trust-ring public key, using the live
 * account when logged in or the cached account and certificate offline.
 */
namespace App.Service.Negotiate.V0100 {
    using App.Cloud.Common;
    using App.Storage.Dao;
    using App.Storage.Entity;
    using App.Utils;
    using App.WorkerFlow;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;

    internal class Negotiator {
        /// <summary>
        /// 0 when idle, 1 while a token check is queued or running. It is changed only through
        /// Interlocked.
        /// </summary>
        private static int s_userAuthInProgress;

        internal static void CheckNorrotorSessionId(string sessionId) {
            if (!AccountUtil.IsLoggedIn()) {
                Logger<Negotiator>.D($"Skipped Norrotor login session verification in offline mode");
                return;
            }

            // Atomically moves the flag from 0 to 1. A caller that finds it already 1 skips the
            // check, so concurrent sessions do not start duplicate checks.
            if (Interlocked.CompareExchange(ref s_userAuthInProgress, 1, 0) != 0) {
                Logger<Negotiator>.D($"Skipped Norrotor login session verification when already doing in another thread");
                return;
            }

            ThreadPool.QueueUserWorkItem(state => {
                try {
                    bool loggedIn = IAccountController.GetProvider().AuthAccessToken(AccountUtil.AccessToken);
                    if (!loggedIn) {
                        // An invalid token clears the local account, so later IsLoggedIn calls
                        // take the offline paths.
                        AccountUtil.Clear();
                    }
                    Logger<Negotiator>.D($"On session {sessionId}, Norrotor login is valid: {loggedIn}");
                } catch (System.Exception e) {
                    Logger<Negotiator>.E($"On session {sessionId}, Norrotor login verification failed: {e.ToLoggingString()}");
                } finally {
                    // Runs even after an exception, so a failed check never leaves the flag stuck
                    // at 1.
                    Interlocked.CompareExchange(ref s_userAuthInProgress, 0, 1);
                }
            });
        }

        /// <summary>
        /// Fire-and-forget; the caller does not wait for the update or see its result.
        /// </summary>
        internal static void UpdateTrustRingForKeyId(string keyId, long version) {
            ThreadPool.QueueUserWorkItem(state => { new TrustRingWorker().UpdateTrustRingForKeyId(keyId, version); });
        }

        /// <summary>
        /// Returns false for an empty id, key or signature, or a key that cannot be imported.
        /// Logged in, the signature is checked against the server key for the account origin.
        /// Offline, it is checked against the cached certificate. The signed fields are the key id,
        /// the key re-encoded in RFC 5480 form, the version as text, and the owner hash. With
        /// neither a login nor a cache, the result is false.
        /// </summary>
        private static bool VerifyTrustRingPublicKey(string keyId, string key, long version, string signature) {
            if (string.IsNullOrEmpty(keyId) || string.IsNullOrEmpty(key) || string.IsNullOrEmpty(signature)) {
                return false;
            }

            using (IEcdsa ecdsa = IEcdsa.Import("secp256r1", key.FromBase64())) {
                if (ecdsa == null) {
                    return false;
                }

                if (AccountUtil.IsLoggedIn()) {
                    return EcUtil.VerifyWithServerPublicKey(signature, AccountUtil.Origin, new Dictionary<string, string> {
                        { "keyId", keyId },
                        { "pk", ecdsa.EncodeRfc5480PublicKey().ToBase64() },
                        { "version", $"{version}" },
                        { "ownerId", AccountUtil.EncodeIdHash(null, "") }
                    });
                }

                AccountCache cache = IAccountCacheDao.GetProvider().Load();
                if (cache != null) {
                    return EcUtil.VerifyWithServerPublicKey(signature, Encoding.UTF8.GetBytes(cache.CertForVerification), new Dictionary<string, string> {
                        { "keyId", keyId },
                        { "pk", ecdsa.EncodeRfc5480PublicKey().ToBase64() },
                        { "version", $"{version}" },
                        { "ownerId", AccountUtil.EncodeIdHash(null, cache.SsoId) }
                    });
                }

                return false;
            }
        }

        /// <summary>
        /// Reads the text before the first underscore as a DeviceType number. For example, "3_x"
        /// gives value 3 only if 3 is defined in DeviceType, otherwise Unknown.
        /// </summary>
        private static DeviceType GetDeviceType(string keyId) {
            if (string.IsNullOrEmpty(keyId)) {
                return DeviceType.Unknown;
            }
            string[] parts = keyId.Split('_');
            if (parts.Length != 0 && int.TryParse(parts[0], out int value) && typeof(DeviceType).HasValue(value)) {
                return (DeviceType)value;
            }
            return DeviceType.Unknown;
        }

        /// <summary>
        /// Common devices always have their supplied key verified. For other devices, a version
        /// newer than the local latest is verified, so with a local latest of 5, version 7 is
        /// verified. A version of 5 or less ignores the supplied key and returns the locally stored
        /// key for the id, or null.
        /// </summary>
        internal static string GetPeerTrustRingPk(string id, string pk, long version, string signature) {
            if (GetDeviceType(id) == DeviceType.Common) {
                return VerifyTrustRingPublicKey(id, pk, version, signature) ? pk : null;
            }
            return version > ITrustRingKeyInfoDao.GetProvider().GetLatestPkVersion() ? VerifyTrustRingPublicKey(id, pk, version, signature) ? pk : null : ITrustRingKeyInfoDao.GetProvider().Get(id)?.PublicKey;
        }
    }
}
