using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace SetUp.Models
{
    /// <summary>
    /// The client's part of the setup checks (the installer's part is linked from 003).
    /// </summary>
    public partial class SetupVerCheckHelper
    {
        /// <summary>
        /// True when Windows is at least 10.0.18362 (version 1903), the oldest build the
        /// connection to the phone runs on.
        /// </summary>
        public static bool CheckOsOk()
        {
            return Environment.OSVersion.Version >= new Version(10, 0, 18362);
        }

        /// <summary>
        /// True when the PC's Wi-Fi link that is up runs below 100 Mbit/s, too slow for a smooth
        /// mirror; false without a Wi-Fi link.
        /// </summary>
        public static bool CheckWifiSpeedIsLow()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(p => p.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && p.OperationalStatus == OperationalStatus.Up)
                .Any(p => p.Speed > 0 && p.Speed < 100000000L);
        }
    }
}
