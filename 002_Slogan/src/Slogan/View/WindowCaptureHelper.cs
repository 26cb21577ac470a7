using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace Slogan.View
{
    /// <summary>
    /// Takes a picture of a window by its handle, as AnimationForPortraitWindow shows it during
    /// the open and close animations.
    /// </summary>
    public static class WindowCaptureHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);

        [DllImport("user32.dll")]
        private static extern bool PrintWindow(IntPtr hwnd, IntPtr hdcBlt, uint nFlags);

        /// <summary>
        /// The whole window at the size GetWindowRect reports, or null when it cannot be drawn.
        /// </summary>
        public static Bitmap GetShotCutImage(IntPtr hWnd)
        {
            RECT rect = new RECT();
            if (!GetWindowRect(hWnd, ref rect) || rect.right <= rect.left || rect.bottom <= rect.top)
            {
                return null;
            }
            Bitmap bitmap = new Bitmap(rect.right - rect.left, rect.bottom - rect.top, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                IntPtr hdc = graphics.GetHdc();
                try
                {
                    PrintWindow(hWnd, hdc, 0);
                }
                finally
                {
                    graphics.ReleaseHdc(hdc);
                }
            }
            return bitmap;
        }
    }

    /// <summary>
    /// Turns a GDI+ bitmap into a WPF image.
    /// </summary>
    public static class BitmapConveter
    {
        /// <summary>
        /// A frozen copy of the bitmap (null for null), usable on any thread.
        /// </summary>
        public static BitmapImage ConvertToBitmapImage(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
