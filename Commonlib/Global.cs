using System.Linq;
using System.Net.NetworkInformation;

namespace Commonlib
{
    /// <summary>
    /// State of the current connection that the client's parts share.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// IP address of the connected phone.
        /// </summary>
        public static string Strpeerip = "";

        /// <summary>
        /// IP address of this PC on the link to the phone.
        /// </summary>
        public static string Localip = "";

        public static ConnState ConnedState = ConnState.NotConnect;

        /// <summary>
        /// Whether the clipboard is shared with the phone.
        /// </summary>
        public static bool CutBoardState = false;

        /// <summary>
        /// Whether the phone's information is kept for the next connection.
        /// </summary>
        public static bool IsSavaPhoneInfo = false;

        /// <summary>
        /// Content of the QR code shown for pairing.
        /// </summary>
        public static string StrQcode = "";

        public static string PhoneName = "";

        public static string PhoneModel = "";

        /// <summary>
        /// The phone's battery information as it sent it.
        /// </summary>
        public static string Powerinfo = "";

        /// <summary>
        /// Set when a phone notification has been counted.
        /// </summary>
        public static bool MessageCountTrue = false;

        /// <summary>
        /// MAC address of this PC's first active, non-loopback network adapter (hex digits, no
        /// separators), or "" when there is none.
        /// </summary>
        public static string MacCode
        {
            get
            {
                NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                return nic == null ? "" : nic.GetPhysicalAddress().ToString();
            }
        }
    }
}
