/*
 * Holds per-environment sets of API paths, the single ApiConfig the rest of the code reads, and a
 * per-region base URL lookup. Only the product path set is wired into s_Config. Every other set is
 * the product set with one leading segment added; for example, /timestamp becomes /dsf/timestamp.
 * All sets share the same certificate-upgrade path.
 */
using App.Storage.Dao;
using App.Utils;

namespace App.Cloud.Common
{
    class SolvonoConfig
    {
        private static readonly ApiPath s_Dev = new()
        {
            JoinTrustRing = "/dsf/publicKey/accessToken",
            PullTrustRing = "/dsf/keyList/accessToken",
            UpgradeCert = "/crypto/cert/upgrade",
            AuthAccessToken = "/dsf/auth/accessToken",
            GetUserInfo = "/dsf/userInfo",
            GetTimestamp = "/dsf/timestamp"
        };

        private static readonly ApiPath s_ForeignTest = new()
        {
            JoinTrustRing = "/foreign/publicKey/accessToken",
            PullTrustRing = "/foreign/keyList/accessToken",
            UpgradeCert = "/crypto/cert/upgrade",
            AuthAccessToken = "/foreign/auth/accessToken",
            GetUserInfo = "/foreign/userInfo",
            GetTimestamp = "/foreign/timestamp"
        };

        private static readonly ApiPath s_DomesticTest = new()
        {
            JoinTrustRing = "/domestic/publicKey/accessToken",
            PullTrustRing = "/domestic/keyList/accessToken",
            UpgradeCert = "/crypto/cert/upgrade",
            AuthAccessToken = "/domestic/auth/accessToken",
            GetUserInfo = "/domestic/userInfo",
            GetTimestamp = "/domestic/timestamp"
        };

        private static readonly ApiPath s_ProductGray = new()
        {
            JoinTrustRing = "/gray/publicKey/accessToken",
            PullTrustRing = "/gray/keyList/accessToken",
            UpgradeCert = "/crypto/cert/upgrade",
            AuthAccessToken = "/gray/auth/accessToken",
            GetUserInfo = "/gray/userInfo",
            GetTimestamp = "/gray/timestamp"
        };

        private static readonly ApiPath s_Product = new()
        {
            JoinTrustRing = "/publicKey/accessToken",
            PullTrustRing = "/keyList/accessToken",
            UpgradeCert = "/crypto/cert/upgrade",
            AuthAccessToken = "/auth/accessToken",
            GetUserInfo = "/userInfo",
            GetTimestamp = "/timestamp"
        };

        /// <summary>
        /// GetApiConfig hands out this one instance, and its properties are settable, so a change
        /// made through any caller is seen by all.
        /// </summary>
        private static readonly ApiConfig s_Config = new()
        {
            Path = s_Product,
            BizString = "crypto-dsf"
        };

        internal class ApiPath
        {
            public string? JoinTrustRing { get; set; }
            public string? PullTrustRing { get; set; }
            public string? UpgradeCert { get; set; }
            public string? AuthAccessToken { get; set; }
            public string? GetUserInfo { get; set; }
            public string? GetTimestamp { get; set; }
        }

        internal class ApiConfig
        {
            public ApiPath? Path { get; set; }         // API path
            public string? BizString { get; set; }      // eg. crypto-dsf
        }

        internal static ApiConfig GetApiConfig() { return s_Config; }

        /// <summary>
        /// Returns the newest stored URL for the region; a null or empty result is logged but still
        /// returned, so callers must check it before building a request.
        /// </summary>
        internal static string GetBaseUrl(string region)
        {
            string url = IGlobalUrlDao.GetProvider().GetLatestUrl(region);
            if (string.IsNullOrEmpty(url))
            {
                Logger<SolvonoConfig>.E($"No URL for region {region}");
            }
            return url;
        }
    }
}
