using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace Slogan.Dll
{
    /// <summary>
    /// The client's part of the Wi-Fi helper (the installer's part, ExistWifi, is linked from 003):
    /// whether Wi-Fi and Wi-Fi Direct are up, and switching the Wi-Fi adapters on or off.
    /// </summary>
    public static partial class WifiHelper
    {
        /// <summary>
        /// True when a Wi-Fi adapter is up.
        /// </summary>
        public static bool WifiIsOn()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                && n.OperationalStatus == OperationalStatus.Up);
        }

        /// <summary>
        /// True when the Wi-Fi Direct virtual adapter that a direct link to the phone runs on exists.
        /// </summary>
        public static bool WifiDirectIsCreated()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.Description.IndexOf("Wi-Fi Direct", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Enables (on) or disables every wireless network adapter (WMI Win32_NetworkAdapter, type
        /// 9 = wireless); needs administrator rights. Failures leave the adapters as they are.
        /// </summary>
        public static void ChangeStatus(bool on)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter WHERE AdapterTypeID = 9"))
            {
                foreach (ManagementObject adapter in searcher.Get())
                {
                    using (adapter)
                    {
                        adapter.InvokeMethod(on ? "Enable" : "Disable", null);
                    }
                }
            }
        }
    }
}
