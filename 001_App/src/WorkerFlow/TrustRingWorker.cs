using System;
using App.Cloud.Common;
using App.Storage.Dao;
using App.Storage.Entity;
using App.Utils;

namespace App.WorkerFlow
{
    /// <summary>
    /// Joins this device's signing key to the account's trust ring and keeps the local copy of
    /// the ring's peer keys. Keys are stored in the DSF (X || Y) form that the negotiators import.
    /// </summary>
    internal class TrustRingWorker : BaseWorker
    {
        public void RunWorker()
        {
            var (signature, keyId, version) = ITrustRingController.GetProvider()!.JoinTrustRing(IEcdsa.MySigner);
            if (keyId == null)
            {
                Logger<TrustRingWorker>.E("Failed to join the trust ring");
                return;
            }
            ITrustRingKeyInfoDao.GetProvider()!.SetMyKeyInfo(new TrustRingKeyInfo
            {
                KeyId = keyId,
                PublicKey = IEcdsa.MySigner.EncodeDsfPublicKey().ToBase64(),
                PublicKeyVersion = version,
                PublicKeySignature = signature,
            });
            Logger<TrustRingWorker>.D($"Joined the trust ring: keyId={keyId}, version={version}");
            PullTrustRing();
        }

        /// <summary>
        /// Pulls the ring again when a peer shows a newer key version or a key id not known here.
        /// </summary>
        internal void UpdateTrustRingForKeyId(string keyId, long version)
        {
            try
            {
                var dao = ITrustRingKeyInfoDao.GetProvider()!;
                if (version > dao.GetLatestPkVersion() || dao.Get(keyId) == null)
                {
                    PullTrustRing();
                }
            }
            catch (Exception e)
            {
                Logger<TrustRingWorker>.E($"Trust ring update failed: {e.ToLoggingString()}");
            }
        }

        /// <summary>
        /// Replaces the stored peer keys with the pulled list; this device's own entry stays as
        /// joined, with the server's signature.
        /// </summary>
        private static void PullTrustRing()
        {
            var (ring, version) = ITrustRingController.GetProvider()!.PullTrustRing();
            if (ring == null || !long.TryParse(version, out long ringVersion))
            {
                Logger<TrustRingWorker>.E("Failed to pull the trust ring");
                return;
            }
            var dao = ITrustRingKeyInfoDao.GetProvider()!;
            string? myKeyId = dao.GetMyKeyInfo()?.KeyId;
            dao.Del(false);
            foreach (var item in ring)
            {
                if (item.KeyId == myKeyId || item.PublicKey?.FromBase64() is not byte[] rfc5480Key)
                {
                    continue;
                }
                using var key = IEcdsa.Import(rfc5480Key);
                if (key != null)
                {
                    dao.AddPeerKeyInfo(item.KeyId, key.EncodeDsfPublicKey().ToBase64(), ringVersion);
                }
            }
            Logger<TrustRingWorker>.D($"Trust ring pulled: {ring.Count} keys, version={ringVersion}");
        }
    }
}
