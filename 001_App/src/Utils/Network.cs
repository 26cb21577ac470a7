using System;

namespace App.Utils {
    class
    NetworkUtil {
        /// <summary>
        /// COM object created once per process; IsConnected reads its internet-connectivity flag.
        /// </summary>
        private static readonly NETWORKLIST.INetworkListManager s_network = !OperatingSystem.IsWindows() ? null :
            (NETWORKLIST.INetworkListManager)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B")));

        /// <summary>
        /// Off Windows: whether any network interface other than loopback is up.
        /// </summary>
        internal static bool IsConnected() {
            return s_network?.IsConnectedToInternet ?? System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
