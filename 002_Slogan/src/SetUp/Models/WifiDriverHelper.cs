using System;
using Slogan;

namespace SetUp.Models
{
    /// <summary>
    /// The client's part of the installer's Wi-Fi driver checks.
    /// </summary>
    public partial class WifiDriverHelper
    {
        /// <summary>
        /// Keeps the names of the PC's wireless adapters in ConstDefine.NetworkCardType (comma
        /// separated, "" when there is none or the query fails), for the usage reports.
        /// </summary>
        public static void GetNetworkCardType()
        {
            try
            {
                ConstDefine.NetworkCardType = string.Join(",", GetWifiDevicesList());
            }
            catch (Exception)
            {
                ConstDefine.NetworkCardType = "";
            }
        }
    }
}
