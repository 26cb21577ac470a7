/*
 * Keeps a window's proportions when the user resizes it by dragging its frame. A native message
 * hook sees each WM_SIZING rectangle, records which dimension moved and shows a visible border. A
 * DispatcherTimer then polls until the drag ends. At that point it fits the other dimension to the
 * MaxWidth:MaxHeight ratio, publishes the result as a SizeChangedMessage and restores the faint
 * border. The flags and the timer are shared between the hook and the tick handler.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace Slogan.View
{
    /// <summary>
    /// ResizeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ResizeWindow : Window
    {
        /// <summary>
        /// Held so the hook added in OnSourceInitialized can be removed again on Unloaded.
        /// </summary>
        private HwndSource hwndSource;
        private const int WM_SIZING = 532;
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("ResizeWindow");

        DispatcherTimer _timer;
        /// <summary>
        /// Set on every WM_SIZING, so after a drag these hold only what the last message reported.
        /// </summary>
        bool  widthChnaged = false;
        bool  heigthChanged = false;

        [DllImport("User32.dll")]
        public static extern void SetWindowLong(IntPtr handle, int oldStyle, uint newStyle);

        [DllImport("User32.dll")]
        public static extern uint GetWindowLong(IntPtr handle, int oldStyle);

        [DllImport("user32.dll")]
        static extern short GetAsyncKeyState(int nVirtKey);

        public ResizeWindow()
        {
            InitializeComponent();
            Loaded += ResizeWindow_Loaded;
            Unloaded += ResizeWindow_Unloaded;
        }

        /// <summary>
        /// The window handle exists only from this point, so the hook is attached here rather than
        /// in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var wih = new WindowInteropHelper(this);
            this.hwndSource = HwndSource.FromHwnd(wih.Handle);
            this.hwndSource.AddHook(new HwndSourceHook(Hook));
        }

        private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_SIZING:
                    try
                    {
                        // For WM_SIZING, lParam points to the proposed window rectangle, read
                        // through the Rect struct below.
                        var msg0 = (Rect)Marshal.PtrToStructure(lParam, typeof(Rect));
                        OnSizing(msg0);
                    }
                    catch(Exception ex) {
                        log.Warn("process WM_SIZING error",ex);
                    }                    
                    break;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Sequential layout makes the four ints match the native rectangle so that PtrToStructure
        /// can read it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct Rect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        private void OnSizing(Rect rect)
        {
            var width = rect.right - rect.left;
            var height = rect.bottom - rect.top;
            
            widthChnaged = width != Width;
            heigthChanged = height != Height;

            // Only one timer runs per drag, because later WM_SIZING messages only refresh the
            // flags.
            if (_timer == null)
            {
                _timer = new DispatcherTimer();
                // 60 / 3.6 gives about 16.7 ms between polls.
                _timer.Interval = TimeSpan.FromMilliseconds(60.0 / 3.6);
                _timer.Tick += _timer_Tick;
                _timer.Start();
            }

            SetBoldBorder();
        }

        private void ResizeWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            this.hwndSource.RemoveHook(new System.Windows.Interop.HwndSourceHook(Hook));
        }

        private void ResizeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            const int GWL_EXSTYLE = -20;
            // Takes the current extended style and ORs one more bit into it, so the flags already
            // set are kept.
            SetWindowLong(hwnd, GWL_EXSTYLE, GetWindowLong(hwnd, GWL_EXSTYLE) | 0x00000080u);
        }

        private void SetBoldBorder()
        {
            RootGrid.BorderThickness = new Thickness(2);
            RootGrid.BorderBrush = new SolidColorBrush(Color.FromArgb(254, 255, 255, 255));
        }

        private void ReSetBoldBorder()
        {
            RootGrid.BorderThickness = new Thickness(5);
            RootGrid.BorderBrush = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            short state = GetAsyncKeyState(1);
            // Zero means key 1 is not down, which the code treats as the end of the drag.
            if (state == 0)
            {
                _timer.Stop();
                // Clearing the field lets the next WM_SIZING start a new timer.
                _timer = null;

                double targetHeight = this.Height;
                double targetWidth = this.Width;
                if (!widthChnaged)
                {
                    // The width is derived from the height using the max-size ratio, e.g. MaxWidth
                    // 800, MaxHeight 600, height 300 gives width 400.
                    targetWidth = this.MaxWidth / this.MaxHeight * targetHeight;
                }

                if (!heigthChanged)
                {
                    // If neither side changed, this gives back the current height: 600/800 × 400 =
                    // 300.
                    targetHeight = this.MaxHeight / this.MaxWidth * targetWidth;
                }                

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.SizeChangedMessage() { NewHeight = targetHeight, NewWidth = targetWidth });
                log.Debug($"sended {nameof(Entity.Message.SizeChangedMessage)}, {nameof(Entity.Message.SizeChangedMessage.NewWidth)}={targetWidth}, {nameof(Entity.Message.SizeChangedMessage.NewHeight)}={targetHeight}");
                ReSetBoldBorder();
            }
        }
    }
}
