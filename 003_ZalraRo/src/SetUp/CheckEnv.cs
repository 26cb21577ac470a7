using System;

namespace SetUp
{
    public static class CheckEnv
    {
        /// <summary>
        /// True on Windows 10 and later (Windows 11 reports 10 too).
        /// </summary>
        public static bool IsWin10Later()
        {
            return Environment.OSVersion.Version.Major >= 10;
        }
    }
}
