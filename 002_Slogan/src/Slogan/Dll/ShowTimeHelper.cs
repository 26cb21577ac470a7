/*
 * Converts between DateTime and millisecond Unix timestamps, and turns a timestamp into localized
 * text saying how long ago it was.
 */
using Commonlib;
using System;

namespace Slogan.Dll
{
    public class ShowTimeHelper
    {
        /// <summary>
        /// 系统时间转时间戳long
        /// </summary>
        public static long ConvertDateTimeToLong(DateTime dt)
        {
            // Midnight UTC of 1970-01-01; a local dt is converted to UTC first, so it yields
            // milliseconds since the Unix epoch.
            DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan toNow = dt.ToUniversalTime().Subtract(dtStart);
            long timeStamp = toNow.Ticks;
            // Dropping the last four decimal digits divides ticks by 10,000, turning 100-ns ticks
            // into milliseconds: 10000000 ticks (one second) becomes 1000.
            timeStamp = long.Parse(timeStamp.ToString().Substring(0, timeStamp.ToString().Length - 4));
            return timeStamp;
        }
        /// <summary>
        /// 历史时间文本显示函数。
        /// </summary>
        public static string getPageWhen(long lon)
        {
            // Any exception is caught and its message returned as the display text.
            try
            {
                DateTime dt = ConvertLongToDateTime(lon);
                TimeSpan SpanTime = DateTime.Now.Subtract(dt);
                string timer;
                // Buckets run largest first; 400 days gives TotalDays/365 about 1.1, then integer
                // Days/365 is 1, so the singular year text gets 1; 730 days or more picks the
                // plural key.
                if (SpanTime.TotalDays / 365 > 1)
                {
                    if (SpanTime.Days / 365 > 1)
                    {
                        timer = string.Format(LANBETECMethod.GetLanguageText("Message_TimeYears"), (SpanTime.Days / 365).ToString());
                    }
                    else
                    {
                        timer = string.Format(LANBETECMethod.GetLanguageText("Message_TimeYear"), (SpanTime.Days / 365).ToString());
                    }
                }
                else if (SpanTime.TotalDays > 1)
                {
                    if (SpanTime.Days > 1)
                    {
                        timer = string.Format(LANBETECMethod.GetLanguageText("Message_TimeDays"), SpanTime.Days.ToString());
                    }
                    else
                    {
                        timer = string.Format(LANBETECMethod.GetLanguageText("Message_TimeDay"), SpanTime.Days.ToString());
                    }
                }
                else if (SpanTime.TotalHours > 1)
                {
                    // Hours and Minutes are span components, not totals, which suffices because
                    // earlier branches already took spans over a day or an hour.
                    timer = string.Format(LANBETECMethod.GetLanguageText("Message_TimeHour"), SpanTime.Hours.ToString());
                }
                else if (SpanTime.TotalMinutes > 1)
                {
                    timer = string.Format(LANBETECMethod.GetLanguageText("Message_TimeMinutes"), SpanTime.Minutes.ToString());
                }
                else
                {
                    // Spans of a minute or less, and future timestamps giving a negative span,
                    // land here.
                    timer = LANBETECMethod.GetLanguageText("Message_TimeNow");
                }
                return timer;
            }
            catch (Exception ee)
            {
                return ee.Message.ToString();
            }


        }

        /// <summary>
        /// 时间戳long转系统时间。。
        /// </summary>
        public static DateTime ConvertLongToDateTime(long d)
        {
            DateTime dateTimeStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Appending four zeros multiplies milliseconds by 10,000 into ticks: 1000 becomes
            // 10000000, one second past the epoch, then shown in local time.
            long lTime = long.Parse(d + "0000");
            TimeSpan toNow = new TimeSpan(lTime);
            DateTime targetDt = dateTimeStart.Add(toNow).ToLocalTime();
            return targetDt;
        }

    }

}
