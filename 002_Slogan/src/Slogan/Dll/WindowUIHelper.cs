using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Slogan.Dll
{
    /// <summary>
    /// Clips a window to a rectangle with rounded corners (the mirroring windows, whose size follows
    /// the phone's screen). With the corners turned off the clip stays square.
    /// </summary>
    public static class WindowUIHelper
    {
        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateRoundRectRgn(int left, int top, int right, int bottom, int widthEllipse, int heightEllipse);

        [DllImport("user32.dll")]
        private static extern int SetWindowRgn(IntPtr window, IntPtr region, bool redraw);

        /// <summary>
        /// Set from ConstDefine.IsEnabledWindowCorner.
        /// </summary>
        public static bool IsEnabledSetFormRoundRect { get; set; } = true;

        /// <summary>
        /// Width and height in device pixels; radius 0 gives square corners. The window owns the
        /// region once it is set.
        /// </summary>
        public static void SetFormRoundRectRgn(Window window, int radius, int width, int height)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero)
            {
                return;
            }
            int corner = IsEnabledSetFormRoundRect ? radius : 0;
            SetWindowRgn(handle, CreateRoundRectRgn(0, 0, width + 1, height + 1, corner, corner), true);
        }
    }
}
