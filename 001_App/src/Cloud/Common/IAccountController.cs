/*
 * Holds one process-wide account controller in a static slot; GetProvider returns null until
 * SetProvider runs, and each later call replaces it.
 */
using App.Service.Pipe.Protocol;

namespace App.Cloud.Common
{
    abstract class IAccountController
    {
        private static IAccountController? s_provider;

        abstract internal bool AuthAccessToken(string accessToken);
        abstract internal UserInfo GetUserInfo(string accessToken, string domain);

        internal static void SetProvider(IAccountController provider)
        {
            s_provider = provider;
        }

        internal static IAccountController? GetProvider()
        {
            return s_provider;
        }
    }
}
