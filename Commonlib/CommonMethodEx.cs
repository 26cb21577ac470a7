using System;

namespace Commonlib
{
    public static class CommonMethodEx
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC, as text (the form of a cookie's expires).
        /// </summary>
        public static string DataTimeToUnix(DateTime time)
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
    }
}
