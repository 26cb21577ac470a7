/*
 * Abstract store for the own trust-ring key and peer keys, behind a static provider slot.
 */
using App.Storage.Entity;

namespace App.Storage.Dao {
    internal abstract class ITrustRingKeyInfoDao {
        private static ITrustRingKeyInfoDao? s_Provider;

        internal static void SetProvider(ITrustRingKeyInfoDao? provider) {
            s_Provider = provider;
        }

        internal static ITrustRingKeyInfoDao? GetProvider() {
            return s_Provider;
        }

        internal abstract TrustRingKeyInfo? Get(string keyId);
        internal abstract long GetLatestPkVersion();
        /// <summary>
        /// Without a version argument, the peer key is stored with the smallest long value.
        /// </summary>
        internal abstract bool AddPeerKeyInfo(string keyId, string pk, long version = -9223372036854775808L);
        internal abstract void Del(bool includeMyKey);
        internal abstract bool SetMyKeyInfo(TrustRingKeyInfo? info);
        internal abstract TrustRingKeyInfo? GetMyKeyInfo();
    }
}
