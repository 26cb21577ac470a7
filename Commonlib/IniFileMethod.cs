using System.Runtime.InteropServices;
using System.Text;

namespace Commonlib
{
    /// <summary>
    /// Values of the client's INI files (section, key = value).
    /// </summary>
    public static class IniFileMethod
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder value, int size, string filePath);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern bool WritePrivateProfileString(string section, string key, string value, string filePath);

        /// <summary>
        /// The value of key in section, or defaultValue when the file, the section or the key is
        /// missing.
        /// </summary>
        public static string INIGetStringValue(string filePath, string section, string key, string defaultValue)
        {
            StringBuilder value = new StringBuilder(1024);
            GetPrivateProfileString(section, key, defaultValue, value, value.Capacity, filePath);
            return value.ToString();
        }

        /// <summary>
        /// Writes key = value in section; the file and the section are created if missing.
        /// </summary>
        public static bool INIWriteValue(string filePath, string section, string key, string value)
        {
            return WritePrivateProfileString(section, key, value, filePath);
        }
    }
}
