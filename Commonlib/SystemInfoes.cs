using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Commonlib
{
    /// <summary>
    /// The UI language and facts about this PC.
    /// </summary>
    public static class SystemInfoes
    {
        [DllImport("kernel32.dll")]
        private static extern ushort GetUserDefaultUILanguage();

        [DllImport("kernel32.dll")]
        private static extern int GetUserDefaultLCID();

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string path, uint fileAttributes, ref SHFILEINFO info, uint size, uint flags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr icon);

        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0;
        private const uint SHGFI_SMALLICON = 0x1;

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
            set
            {
                currentLanguageName = value;
                // The next lookup loads the table of the new language.
                LanguageMethod.CurrentLanPath = "";
            }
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
    
        /// <summary>
        /// The LCID of the user's regional format, e.g. 0x0804 for zh-CN.
        /// </summary>
        public static int GetUserDefaultLocalCode()
        {
            return GetUserDefaultLCID();
        }

        /// <summary>
        /// The PC's model as its firmware names it ("" when it names none).
        /// </summary>
        public static string PCMODEL
        {
            get
            {
                object model = Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemProductName", "");
                return model == null ? "" : model.ToString();
            }
        }

        /// <summary>
        /// The icon Explorer shows for the file, large (32 px) or small (16 px); null when it has
        /// none.
        /// </summary>
        public static Icon GetFileIcon(string path, bool large)
        {
            SHFILEINFO info = new SHFILEINFO();
            SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | (large ? SHGFI_LARGEICON : SHGFI_SMALLICON));
            if (info.hIcon == IntPtr.Zero)
            {
                return null;
            }
            Icon icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
