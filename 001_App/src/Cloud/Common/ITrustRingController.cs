using App.Cloud.Common;
using App.Cloud.TrustRing;
using App.Utils;
using System.Collections.Generic;

namespace App.Cloud.Common
{
    using TrustRing = List<PullTrustRingResponse.ResponseData.ResponseItem>;

    /// <summary>
    /// The provider is static and is null until SetProvider runs. PullTrustRing may return a null
    /// Ring together with the SoRings string.
    /// </summary>
    abstract class ITrustRingController
    {
        private static ITrustRingController? s_provider;

        abstract internal (string VirId, string AccessToken, long Version) JoinTrustRing(IEcdsa ecdsa);
        abstract internal (TrustRing? Ring, string SoRings) PullTrustRing();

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
