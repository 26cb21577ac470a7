namespace Slogan.Dll
{
    public static partial class WifiHelper
    {
        /// <summary>
        /// True when the PC has a Wi-Fi adapter.
        /// </summary>
        public static bool ExistWifi()
        {
            return Commonlib.SystemInfoes.IsWireless80211Network();
        }
    }
}
