/*
 * Static slot for the certificate-upgrade controller; it stays null until SetProvider is called,
 * and each call replaces the previous provider.
 */
using System.Threading.Tasks;

namespace App.Cloud.Common
{
    abstract class ICertController
    {
        private static ICertController? s_provider;

        abstract internal Task<bool> UpgradeCertificateAsync(string region);

        internal static void SetProvider(ICertController provider)
        {
            s_provider = provider;
        }

        internal static ICertController? GetProvider()
        {
            return s_provider;
        }
    }
}
