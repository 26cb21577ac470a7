using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace Commonlib
{
    /// <summary>
    /// The UI language and facts about this PC.
    /// </summary>
    public static class SystemInfoes
    {
        [DllImport("kernel32.dll")]
        private static extern ushort GetUserDefaultUILanguage();

        private static string currentLanguageName;

        /// <summary>
        /// The language of the texts and the name of its table: "SimplifiedChinese", "English", or a
        /// culture name such as "zh-TW". Unless set, it follows the user's Windows UI language.
        /// </summary>
        public static string CurrentLanguageName
        {
            get
            {
                if (string.IsNullOrEmpty(currentLanguageName))
                {
                    int code = GetUserDefaultUILanguageCode();
                    currentLanguageName = code == 0x0804 ? "SimplifiedChinese" : code == 0x0409 ? "English" : new CultureInfo(code).Name;
                }
                return currentLanguageName;
            }
            set { currentLanguageName = value; }
        }

        /// <summary>
        /// Only Simplified Chinese has its own pictures and styles; every other language uses the
        /// English ones.
        /// </summary>
        public static string GetCurrentLanguageForPic()
        {
            if (!string.IsNullOrEmpty(CurrentLanguageNameForPic))
            {
                return CurrentLanguageNameForPic;
            }
            return CurrentLanguageName == "SimplifiedChinese" ? "SimplifiedChinese" : "English";
        }

        /// <summary>
        /// The language of the pictures when the client has set it with the language; empty
        /// lets GetCurrentLanguageForPic follow CurrentLanguageName.
        /// </summary>
        public static string CurrentLanguageNameForPic { get; set; }

        /// <summary>
        /// This PC's name, as the phone shows it.
        /// </summary>
        public static string GetHostName()
        {
            return Dns.GetHostName();
        }

        /// <summary>
        /// The LANGID of the user's Windows UI language, e.g. 0x0804 for zh-CN.
        /// </summary>
        public static int GetUserDefaultUILanguageCode()
        {
            return GetUserDefaultUILanguage();
        }

        /// <summary>
        /// The culture name of the user's Windows UI language, e.g. "zh-CN".
        /// </summary>
        public static string GetCurrentLanguage()
        {
            return new CultureInfo(GetUserDefaultUILanguageCode()).Name;
        }

        /// <summary>
        /// True when the PC has a Wi-Fi (802.11) network adapter.
        /// </summary>
        public static bool IsWireless80211Network()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);
        }
    }
}
