/*
 * Shows a mask window over a region of a host window. It displays a supplied content element with
 * a given brush and opacity, tagged with a MaskType, a display id and a parent hash. The
 * constructor registers its Messenger handlers at once and attaches to the host's moves and the
 * placement target's resizes. It then shows the mask now, bringing a topmost host forward first,
 * or waits until the host becomes visible. OnSizeLocationChanged sizes and places the mask from
 * two target elements in screen pixels. A display or parent match closes the mask at once, a
 * MaskType match fades the content out first, and ResetSubSizeMessage refits it.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;

namespace Slogan.View.MaskWindows
{
    public partial class PhoneCallMaskWindow : Window,INotifyPropertyChanged
    {
        private FrameworkElement regionContent;
        private MaskType maskType;
        private FrameworkElement _placementTarget;
        private FrameworkElement _heightTarget;

        /// <summary>
        /// RegionContent, MaskBackground and MaskOpacity raise PropertyChanged through Notify on
        /// every set, so bindings see the values the constructor assigns.
        /// </summary>
        public FrameworkElement RegionContent
        {
            get { return regionContent; }
            set { regionContent = value; Notify(); }
        }
        private Brush maskBackground;
        public Brush MaskBackground
        {
            get { return maskBackground; }
            set { maskBackground = value; Notify(); }
        }

        private double maskOpacity;
        public double MaskOpacity
        {
            get { return maskOpacity; }
            set { maskOpacity = value; Notify(); }
        }
        /// <summary>
        /// Called only with the host window's handle, and only when the host is topmost.
        /// </summary>
        [DllImport(@"user32.dll", SetLastError=true)]
        internal static extern int SetForegroundWindow(IntPtr handler);
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Logs the display id when a mask is shown and whenever a close message arrives.
        /// </summary>
        protected log4net.ILog log = log4net.LogManager.GetLogger(typeof(PhoneCallMaskWindow));
        public double dpi = Commonlib.LANBETECMethod.GetSystemDPI();
        /// <summary>
        /// Registers no messages and attaches to no host window.
        /// </summary>
        public PhoneCallMaskWindow()
        {
            InitializeComponent();
        }
        public int CurrentDisplayId { get; set; }
        public int ParentHashCode { get; set; }
        public PhoneCallMaskWindow(FrameworkElement content, Brush brush, double opacity, MaskType maskType, FrameworkElement placementTarget, FrameworkElement heightTarget, int parentHash, int displayId = -1)
        {
            InitializeComponent();
            // Registration happens here rather than on Loaded, so the mask answers close and
            // resize messages even before it is shown. The MaskType message arrives only when it
            // is sent with the "CloseMaskWin" token.
            Messenger.Default.Register<Entity.Message.ResetSubSizeMessage>(this, ResetSubSizeMessageAct);
            Messenger.Default.Register<CloseSafeScreenMaskWindowMessage>(this, ClosMaskAct);
            Messenger.Default.Register<MaskType>(this, "CloseMaskWin", CloseMaskWin);
            this.RegionContent = content;
            this.MaskBackground = brush;
            this.MaskOpacity = opacity;
            this.maskType = maskType;
            CurrentDisplayId = displayId;
            ParentHashCode = parentHash;
            this.Loaded += SafeScreenMaskWindow_Loaded;
            this.Unloaded += SafeScreenMaskWindow_Unloaded;
            this.Closing += SafeScreenMaskWindow_Closing;
            this._placementTarget = placementTarget;
            this._heightTarget = heightTarget;
            // placementTarget must already sit in a Window, since GetWindow would otherwise return
            // null and the subscription below would throw.
            Window window = Window.GetWindow(placementTarget);
            window.LocationChanged += Owner_LocationChanged;
            _placementTarget.SizeChanged += Owner_LocationChanged;
            log.Debug("show phonecall mask:"+displayId.ToString());
            if (window.IsVisible)
            {
                this.Owner = window;
                OnSizeLocationChanged();
                // For a topmost host, its handle goes to SetForegroundWindow. If the host's own
                // owner is an EffectOwnerWindow, that window's Topmost is flipped and then set
                // back, so it ends with its old value after two changes.
                if (window.Topmost)
                {
                    SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(window).Handle);
                    var ow = window.Owner as EffectOwnerWindow;
                    if (ow != null)
                    {
                        var old=ow.Topmost;
                        ow.Topmost = !old;
                        ow.Topmost = old;
                    }
                }
                this.Show();
            }
            else
            {
                window.IsVisibleChanged += Owner_IsVisibleChanged;                
            }
            SizeChanged += SafeScreenMaskWindow_SizeChanged;
        }

        /// <summary>
        /// Once subscribed, each time the host becomes visible the mask is owned by it, refitted
        /// and shown; unlike the constructor path, no foreground or Topmost step is taken.
        /// </summary>
        private void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var w = sender as Window;
                if (w!=null&&w.IsVisible)
                {
                    this.Owner = w;
                    OnSizeLocationChanged();
                    try
                    {
                        Show();
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Keeps bd_Effect at 1.5 times the window size, e.g. 400×300 gives 600×450; ShowMask
        /// applies the same rule on Loaded.
        /// </summary>
        private void SafeScreenMaskWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            bd_Effect.Width = this.Width * 1.5;
            bd_Effect.Height = this.Height * 1.5;
        }
        /// <summary>
        /// Detaches every handler and clears Owner and DataContext. A throw partway, such as from a
        /// null Owner, skips the rest, but the Messenger unregistration after the try still runs.
        /// </summary>
        private void SafeScreenMaskWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                this.Loaded -= SafeScreenMaskWindow_Loaded;
                this.Unloaded -= SafeScreenMaskWindow_Unloaded;
                Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
                this.Owner.LocationChanged -= Owner_LocationChanged;
                _placementTarget.SizeChanged -= Owner_LocationChanged;
                this.SizeChanged -= SafeScreenMaskWindow_SizeChanged;
                this.Closing -= SafeScreenMaskWindow_Closing;
                this.Owner = null;
                this.DataContext = null;
            }
            catch
            {

            }
            Messenger.Default.Unregister(this);
        }
        /// <summary>
        /// Unloading also removes every Messenger registration for this window.
        /// </summary>
        private void SafeScreenMaskWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }

        private void SafeScreenMaskWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ShowMask();
        }
        private void ResetSubSizeMessageAct(Entity.Message.ResetSubSizeMessage obj)
        {
            try
            {
                OnSizeLocationChanged();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Closes this mask when the message's DisplayId equals CurrentDisplayId, or when this mask
        /// has display 0 and the parent hashes match. For example, a mask with display 0 and parent
        /// hash 42 closes on DisplayId 3 with ParentHash 42. Invoke runs the close synchronously on
        /// the dispatcher.
        /// </summary>
        private void ClosMaskAct(CloseSafeScreenMaskWindowMessage obj)
        {
            log.Debug("close phonecall mask:" + obj.DisplayId.ToString());
            if (obj.DisplayId == CurrentDisplayId||(CurrentDisplayId==0&&obj.ParentHash==ParentHashCode))
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        this.Close();
                    }
                    catch
                    {

                    }
                }));
            }
        }
        /// <summary>
        /// Matches this mask's type or MaskType.All, then fades RegionContent from opacity 1 to 0
        /// over 150 ms and closes only when the animation completes. If starting the animation
        /// throws, for example with no RegionContent, the window stays open.
        /// </summary>
        private void CloseMaskWin(MaskType maskType)
        {
            if (this.maskType == maskType || maskType == MaskType.All)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        var animation = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(150));
                        animation.Completed += (a, b) =>
                        {
                            this.Close();
                        };
                        RegionContent.BeginAnimation(OpacityProperty, animation);
                    }
                    catch
                    {

                    }
                }));
            }
        }
        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            OnSizeLocationChanged();
        }

        /// <summary>
        /// 显示遮罩
        /// </summary>
        private void ShowMask()
        {
            try
            {
                bd_Effect.Width = this.Width * 1.5;
                bd_Effect.Height = this.Height * 1.5;
            }
            catch
            {

            }
        }
        #region 界面定位
        /// <summary>
        /// Positions in WPF units are taken relative to the owner, turned into device pixels by the
        /// owner's composition transform, then passed through Win32.ClientToScreen with the owner's
        /// handle. The left edge and width come from _placementTarget, and the top edge and height
        /// from _heightTarget. Any failure leaves the current placement unchanged.
        /// </summary>
        private void OnSizeLocationChanged()
        {
            try
            {
                Point point = _placementTarget.TranslatePoint(new Point(0, 0), this.Owner);
                Point pointHeight = _heightTarget.TranslatePoint(new Point(0, 0), this.Owner);
                Point size = new Point(_placementTarget.ActualWidth, _heightTarget.ActualHeight);
                this.Width = _placementTarget.ActualWidth;
                this.Height = _heightTarget.ActualHeight;
                HwndSource source = (HwndSource)HwndSource.FromVisual(this.Owner);
                CompositionTarget ct = source.CompositionTarget;
                point = ct.TransformToDevice.Transform(point);
                pointHeight = ct.TransformToDevice.Transform(pointHeight);
                size = ct.TransformToDevice.Transform(size);
                Win32.POINT p = new Win32.POINT(point);
                Win32.ClientToScreen(source.Handle, ref p);//左上
                Win32.POINT pHeight = new Win32.POINT(pointHeight);
                Win32.ClientToScreen(source.Handle, ref pHeight); //左上
                // Left and Top receive the screen point times dpi, then MoveWindow sets the native
                // window directly to the device-pixel point and transformed size.
                this.Left = p.X * dpi;
                this.Top = pHeight.Y * dpi;
                Win32.POINT s = new Win32.POINT(size);
                Win32.MoveWindow((PresentationSource.FromVisual(this) as HwndSource).Handle, Convert.ToInt32(p.X), Convert.ToInt32(pHeight.Y), s.X, s.Y, true);
            }
            catch
            {

            }
        }
        #endregion
        /// <summary>
        /// CallerMemberName fills propName with the calling property's name, so the setters call
        /// Notify() with no argument.
        /// </summary>
        private void Notify([System.Runtime.CompilerServices.CallerMemberName]string propName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
