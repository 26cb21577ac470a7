using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace Slogan.Entity.INterface
{
    /// <summary>
    /// Takes a picture of a window (the cast window before its close animation).
    /// </summary>
    public static class WindowCaptureHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern bool PrintWindow(IntPtr hWnd, IntPtr hdcBlt, uint nFlags);

        /// <summary>PW_RENDERFULLCONTENT: also draws content rendered by DirectX (the video).</summary>
        private const uint PW_RENDERFULLCONTENT = 2;

        /// <summary>
        /// The window as it is on the screen, or null when it has no size.
        /// </summary>
        public static Bitmap GetShotCutImage(IntPtr hWnd)
        {
            RECT rect;
            if (!GetWindowRect(hWnd, out rect) || rect.Right <= rect.Left || rect.Bottom <= rect.Top)
            {
                return null;
            }
            Bitmap bitmap = new Bitmap(rect.Right - rect.Left, rect.Bottom - rect.Top, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                IntPtr hdc = graphics.GetHdc();
                try
                {
                    PrintWindow(hWnd, hdc, PW_RENDERFULLCONTENT);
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
    /// Turns a GDI+ bitmap into an image WPF can show.
    /// </summary>
    public static class BitmapConveter
    {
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
