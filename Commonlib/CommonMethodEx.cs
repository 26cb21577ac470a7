using System;
using System.Text;

namespace Commonlib
{
    public static class CommonMethodEx
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC, as text (the form of a cookie's expires).
        /// </summary>
        public static string DataTimeToUnix(this DateTime time)
        {
            return new DateTimeOffset(time).ToUnixTimeSeconds().ToString();
        }

        /// <summary>
        /// The local time of a Unix time in seconds.
        /// </summary>
        public static DateTime UnixToDataTime(long seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
        }
    
        /// <summary>
        /// The dotted text of an IPv4 address held in its first four bytes ("" for fewer).
        /// </summary>
        public static string ByteArraytoIp(this byte[] ip)
        {
            if (ip == null || ip.Length < 4)
            {
                return "";
            }
            return string.Format("{0}.{1}.{2}.{3}", ip[0], ip[1], ip[2], ip[3]);
        }

        /// <summary>
        /// The UTF-8 text of a buffer filled by native code, up to its first zero byte.
        /// </summary>
        public static string ConvertCharArrayToString(byte[] data)
        {
            if (data == null)
            {
                return "";
            }
            int length = Array.IndexOf(data, (byte)0);
            return Encoding.UTF8.GetString(data, 0, length < 0 ? data.Length : length);
        }

        /// <summary>
        /// The UTF-8 bytes of the text, as the native calls take it.
        /// </summary>
        public static byte[] ConvertStrToByte(string text)
        {
            return Encoding.UTF8.GetBytes(text ?? "");
        }
    }
}
