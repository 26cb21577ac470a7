/*
 * Shows a mouse-transparent window with a file's icon that follows the cursor during a drag from a
 * NewHomeWindow or a PortraitWindow. The constructor picks the source window by isHome and
 * positions the window once. Loaded then applies the transparent style, loads the icon for
 * filePath and starts a 10 ms timer. Each tick re-centres the window on the cursor using the
 * source window's coordinates, and releasing the left button over the window closes it and stops
 * the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Security.Cryptography;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Drawing;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager.JsonMedol;

using Slogan.View;


namespace Slogan.View
{
    /// <summary>
    /// Interaction logic for DragWindows.xaml
    /// </summary>
    public partial class DragWindows : GlobalBaseWindow
    {

        private System.Windows.Threading.DispatcherTimer _timer = null;

        /// <summary>
        /// Set only when isHome is true; otherwise pw is set and this stays null.
        /// </summary>
        private NewHomeWindow mv;

        private PortraitWindow pw;
        /// <summary>
        /// Must be set before the window loads, because the icon is read from this path in the
        /// Loaded handler.
        /// </summary>
        public string filePath;

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern void SetWindowLong(IntPtr handle, int oldStyle, uint newStyle);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out System.Drawing.Point lpPoint);


        private bool IsHome = true;

        /// <summary>
        /// ta is cast to the type that isHome selects, so passing the other window type throws
        /// InvalidCastException.
        /// </summary>
        public DragWindows(object ta,bool isHome)
        {
            InitializeComponent();
            IsHome = isHome;
            if (isHome)
            {
                mv = (NewHomeWindow)ta;
            }
            else
            {
                 pw = (PortraitWindow)ta;
            }

            // Positions the window before it is first shown, so it appears at the cursor instead
            // of its default location.
            SetCurrentWindow();
            this.Loaded += DragWindows_Loaded;
            Closed += DragWindows_Closed;
        }

        private void DragWindows_Closed(object sender, EventArgs e)
        {
            try
            {
                _timer.Stop();
            }
            catch
            {

            }
        }

        private void DragWindows_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr thePtr = new WindowInteropHelper(this).Handle;
            // Replaces the extended style with WS_EX_TRANSPARENT | WS_EX_LAYERED (GWL_EXSTYLE is
            // -20), so clicks pass through except where the window handles them itself.
            SetWindowLong(thePtr, -20, 0x00000020 | 0x00080000);

            _timer = new System.Windows.Threading.DispatcherTimer();

            _timer.Interval = TimeSpan.FromMilliseconds(10);
            _timer.Tick += _timer_Tick;
            _timer.Start();
            // If no icon is found for filePath, the image Source is set to null and the window
            // shows no image.
            DragImage.Source = ToIcon2ImageSource(Commonlib.SystemInfoes.GetFileIcon(filePath, true));
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            try
            {
                SetCurrentWindow();
            }
            catch
            {
                // The first failed update stops the timer, so the window stays where it last was
                // instead of failing every 10 ms.
                try
                {
                    _timer.Stop();
                }
                catch
                {

                }
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("Window_MouseLeftButtonDown");
        }

        private void SetCurrentWindow()
        {
            if (IsHome)
            {
                // This only checks that NewHomeWindow.Instance exists. The position itself is
                // computed from mv, the window passed to the constructor.
                if (NewHomeWindow.Instance != null)
                {

                    System.Drawing.Point cursor;
                    GetCursorPos(out cursor);
                    System.Windows.Point p = mv.PointFromScreen(new System.Windows.Point(cursor.X, cursor.Y));
                    double pL = p.X + mv.Left;
                    double pT = p.Y + mv.Top;
                    if (Left != pL || Top != pT)
                    {
                        Left = pL - Width / 2;
                        Top = pT - Height / 2;
                    }
                }
            }
            else
            {
                
                // As in the home branch, CaseWindow only decides whether to update. The
                // coordinates come from pw.
                if (ConstDefine.CaseWindow != null)
                {
                    System.Drawing.Point cursor;
                    GetCursorPos(out cursor);

                    // Cursor to source-window coordinates and back by adding the window's offset.
                    // The window is then centred, so its Left is the cursor X minus half its
                    // Width.
                    System.Windows.Point p = pw.PointFromScreen(new System.Windows.Point(cursor.X, cursor.Y));
                    double pL = p.X + pw.Left;
                    double pT = p.Y + pw.Top;
                    if (Left != pL || Top != pT)
                    {
                        Left = pL - Width / 2;
                        Top = pT - Height / 2;
                    }
                    
                }
            }
        }

        /// <summary>
        /// A null icon gives a null source. Int32Rect.Empty converts the whole icon at its own
        /// size.
        /// </summary>
        public static System.Windows.Media.ImageSource ToIcon2ImageSource(System.Drawing.Icon icon)
        {
            if (icon == null)
                return null;
            ImageSource img = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            return img;
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("Window_MouseLeftButtonUp");
            Close();
            // The timer is disabled here as well as in the Closed handler, so no tick runs after
            // the mouse-up.
            _timer.IsEnabled = false;
        }
    }
}
