/*
 * Static holder for the timestamp source; GetProvider yields null until SetProvider registers one.
 */
namespace App.Cloud.Common
{
    abstract class ITimestampController
    {
        private static ITimestampController? s_provider;

        abstract internal long GetTimestamp();

        internal static ITimestampController? GetProvider()
        {
            return s_provider;
        }

        internal static void SetProvider(ITimestampController provider)
        {
            s_provider = provider;
        }
    }
}
