using App.Cloud.Common;
using App.Cloud.TrustRing;
using App.Utils;
using System.Collections.Generic;

namespace App.Cloud.Common
{
    using TrustRing = List<PullTrustRingResponse.ResponseData.ResponseItem>;

    /// <summary>
    /// The provider is static and is null until SetProvider runs. PullTrustRing may return a null
    /// Ring together with a null Version.
    /// </summary>
    abstract class ITrustRingController
    {
        private static ITrustRingController? s_provider;

        abstract internal (string Signature, string KeyId, long Version) JoinTrustRing(IEcdsa ecdsa);
        abstract internal (TrustRing? Ring, string Version) PullTrustRing();

        internal static void SetProvider(ITrustRingController provider)
        {
            s_provider = provider;
        }

        internal static ITrustRingController? GetProvider()
        {
            return s_provider;
        }
    }
}
