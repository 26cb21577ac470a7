using System;
using System.Runtime.InteropServices;

namespace Commonlib
{
    public static class LANBETECMethod
    {
        /// <summary>
        /// The text of key in the current language, else in English, or "" when neither table has
        /// the key.
        /// </summary>
        public static string GetLanguageText(string key)
        {
            if (string.IsNullOrEmpty(LanguageMethod.CurrentLanPath))
            {
                LanguageMethod.InitLanguageFile();
            }
            string text;
            if (LanguageMethod.Texts.TryGetValue(key, out text) || LanguageMethod.DefaultTexts.TryGetValue(key, out text))
            {
                return text;
            }
            return "";
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC, as text (the timestamp of the messages to the phone).
        /// </summary>
        public static string GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int index);

        private const int HORZRES = 8;
        private const int LOGPIXELSX = 88;
        private const int DESKTOPHORZRES = 118;

        private static int ScreenCaps(int index)
        {
            IntPtr hdc = GetDC(IntPtr.Zero);
            try
            {
                return GetDeviceCaps(hdc, index);
            }
            finally
            {
                ReleaseDC(IntPtr.Zero, hdc);
            }
        }

        /// <summary>
        /// The display scaling of the screen: its logical DPI over 96 (1.25 at 125 %).
        /// </summary>
        public static double GetSystemDPI()
        {
            return ScreenCaps(LOGPIXELSX) / 96.0;
        }

        /// <summary>
        /// Physical over logical width of the primary screen (1.0 for a DPI-aware process, the
        /// scaling otherwise).
        /// </summary>
        public static double GetScreenScale()
        {
            int logical = ScreenCaps(HORZRES);
            return logical == 0 ? 1.0 : (double)ScreenCaps(DESKTOPHORZRES) / logical;
        }
    }
}
