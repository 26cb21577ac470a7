using System;
using System.Runtime.InteropServices;

namespace Slogan.View
{
    /// <summary>
    /// The user32 calls that lay the mask and toast windows over their cast window in screen
    /// pixels.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// A point in pixels, laid out as the native POINT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(System.Windows.Point point)
            {
                X = (int)point.X;
                Y = (int)point.Y;
            }
        }

        [DllImport("user32.dll")]
        public static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
    }
}
