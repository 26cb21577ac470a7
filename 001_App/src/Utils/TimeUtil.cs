/*
 * Gives a millisecond clock. Once Calibrate stores a server timestamp, Current adds the
 * GetTickCount64 ticks elapsed since that call to it; before any calibration Current returns local
 * UTC Unix milliseconds.
 */
using System;
using PInvoke;

namespace App.Utils
{
    internal class TimeUtil
    {
        private static long s_serverTimestamp = -1, s_localTimestamp;

        internal static void Calibrate(long serverTimestamp)
        {
            s_serverTimestamp = serverTimestamp;
            s_localTimestamp = (long)Kernel32.GetTickCount64();
        }

        internal static long Current()
        {
            // For example, calibrating with 1000 when the tick count is 500 makes Current return
            // 1300 when the tick count reaches 800.
            if (s_serverTimestamp > -1)
                return (long)Kernel32.GetTickCount64() - s_localTimestamp + s_serverTimestamp;
            else
                return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
