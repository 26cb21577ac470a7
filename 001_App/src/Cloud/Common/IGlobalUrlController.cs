/*
 * Static holder for the per-region URL configuration updater; GetProvider yields null before
 * SetProvider has run.
 */
namespace App.Cloud.Common
{
    abstract class IGlobalUrlController
    {
        private static IGlobalUrlController? s_provider;

        abstract internal void UpdateConfig(string region);

        internal static IGlobalUrlController? GetProvider()
        {
            return s_provider;
        }

        internal static void SetProvider(IGlobalUrlController provider)
        {
            s_provider = provider;
        }
    }
}
