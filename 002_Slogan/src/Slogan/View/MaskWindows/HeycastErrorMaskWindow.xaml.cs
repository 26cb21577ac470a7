/*
 * Shows a disconnection mask window over a region of another window, with localized text, a
 * background image and a button that closes the mask and broadcasts a ReConnectMessage. The main
 * constructor takes one element for the left edge and width and another for the top edge and
 * height. It attaches to their host window and shows the mask at once, or when that window becomes
 * visible. OnSizeLocationChanged recomputes placement when the host moves, the target resizes or a
 * ResetSubSizeMessage arrives. Messenger registrations are made on Loaded and removed on Unloaded,
 * and a CloseHeycastErrorMaskMessage closes the mask.
 */
using Google.Protobuf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Slogan.View.MaskWindows
{
    /// <summary>
    /// 断开连接界面
    /// </summary>
    public partial class HeycastErrorMaskWindow : Window
    {
        /// <summary>
        /// Supplies the mask's left edge and width; _heightTarget supplies its top edge and height.
        /// </summary>
        private FrameworkElement _placementTarget;
        private FrameworkElement _heightTarget;
        /// <summary>
        /// Scale factor applied to the screen coordinates when Left and Top are set.
        /// </summary>
        public double dpi = Commonlib.LANBETECMethod.GetSystemDPI();
        /// <summary>
        /// Only loads the localized texts; it attaches to no host window and does no positioning.
        /// </summary>
        public HeycastErrorMaskWindow()
        {
            InitializeComponent();
            Safetxtbox.Text = Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_0046");
            ConnectionFail08.Content = Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_0047");
        }
        public int CurrentDisplayId { get; set; }
        /// <summary>
        /// 遮罩界面
        /// </summary>
        /// <param name="placementTarget">定位参考元素</param>
        public HeycastErrorMaskWindow(FrameworkElement placementTarget, FrameworkElement heightTarget,int displayId=-1)
        {
            InitializeComponent();
            CurrentDisplayId = displayId;
            this.Loaded += SafeScreenMaskWindow_Loaded;
            this.Unloaded += SafeScreenMaskWindow_Unloaded;
            this.Closing += SafeScreenMaskWindow_Closing;
            this._placementTarget = placementTarget;
            this._heightTarget = heightTarget;
            // placementTarget must already sit in a Window, since GetWindow would otherwise return
            // null and the subscription below would throw. The host's moves and the target's
            // resizes both feed the same repositioning handler.
            Window window = Window.GetWindow(placementTarget);
            window.LocationChanged += Owner_LocationChanged;
            _placementTarget.SizeChanged += Owner_LocationChanged;
            // A visible host becomes Owner and the mask is positioned and shown now; otherwise
            // owning, positioning and Show wait until the host turns visible.
            if (window.IsVisible)
            {
                this.Owner = window;
                OnSizeLocationChanged();
                this.Show();
            }
            else
            {
                window.IsVisibleChanged += Owner_IsVisibleChanged;
            }
            SizeChanged += SafeScreenMaskWindow_SizeChanged;
        }
        /// <summary>
        /// Stays subscribed until Closing detaches it, so each time the host becomes visible again
        /// the mask is re-owned, repositioned and shown.
        /// </summary>
        private void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var w = sender as Window;
                if (w.IsVisible)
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
        /// Keeps the background panel 1.5 times the window in each dimension, e.g. a 400×300 mask
        /// gives a 600×450 SafeBG.
        /// </summary>
        private void SafeScreenMaskWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SafeBG.Width = this.Width * 1.5;
            SafeBG.Height = this.Height * 1.5;
        }
        private void SafeScreenMaskWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Handlers are detached before Owner is cleared, because Owner is the only
                // reference kept to the host window; any throw here, such as from a null Owner, is
                // swallowed.
                Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
                this.Owner.LocationChanged -= Owner_LocationChanged;
                _placementTarget.SizeChanged -= Owner_LocationChanged;
                this.Owner = null;
            }
            catch
            {

            }
        }
        #region 界面定位
        /// <summary>
        /// Positions in WPF units are taken relative to the owner, converted to device pixels by
        /// the owner's composition transform, then passed through Win32.ClientToScreen with the
        /// owner's handle. The X of the placement target and the Y of the height target form the
        /// top-left corner. Width and height come from the two targets separately. Any failure
        /// leaves the mask where it was.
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
                Win32.ClientToScreen(source.Handle, ref p);
                Win32.POINT pHeight = new Win32.POINT(pointHeight);
                Win32.ClientToScreen(source.Handle, ref pHeight);
                // Left and Top get the screen point times dpi, then MoveWindow sets the native
                // window directly to the unscaled device-pixel point and size.
                this.Left = p.X * dpi;
                this.Top = pHeight.Y * dpi;
                Win32.POINT s = new Win32.POINT(size);
                Win32.MoveWindow((PresentationSource.FromVisual(this) as HwndSource).Handle, Convert.ToInt32(p.X), Convert.ToInt32(pHeight.Y), s.X, s.Y, true);
            }
            catch
            {

            }
        }
        private void SafeScreenMaskWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }
        #endregion

        /// <summary>
        /// The texts are reapplied here because the main constructor does not set them.
        /// </summary>
        private void SafeScreenMaskWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<CloseHeycastErrorMaskMessage>(this, ClosMaskAct);
            ShowSafeBG();
            Safetxtbox.Text = Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_0046");
            ConnectionFail08.Content = Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_0047");
            Messenger.Default.Register<Entity.Message.ResetSubSizeMessage>(this, ResetSubSizeMessageAct);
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
        /// BeginInvoke queues the close on this window's dispatcher, so the message can come from
        /// any thread and the sender does not wait for the close.
        /// </summary>
        private void ClosMaskAct(CloseHeycastErrorMaskMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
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

        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            OnSizeLocationChanged();
        }
        /// <summary>
        /// 显示遮罩
        /// </summary>
        private void ShowSafeBG()
        {
            try
            {
                SafeBG.Width = this.Width * 1.5;
                SafeBG.Height = this.Height * 1.5;
                // A non-empty PhoneBgPath is loaded as the background. If building that image
                // throws, the bundled defaultwall image is used instead, which is also used when
                // the path is empty.
                if (!string.IsNullOrEmpty(ConstDefine.PhoneBgPath))
                {
                    try
                    {
                        BitmapImage bi3 = new BitmapImage(new Uri(ConstDefine.PhoneBgPath));
                        SafeBG.Background = new ImageBrush(bi3) { Stretch = Stretch.Fill };
                    }
                    catch
                    {
                        BitmapImage bi3 = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/defaultwall.png"));
                        SafeBG.Background = new ImageBrush(bi3) { Stretch = Stretch.Fill };
                    }
                }
                else
                {
                    try
                    {
                        BitmapImage bi3 = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/defaultwall.png"));
                        SafeBG.Background = new ImageBrush(bi3) { Stretch = Stretch.Fill };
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
        /// Closes the mask first, then broadcasts ReConnectMessage for whatever handles
        /// reconnection.
        /// </summary>
        private void Connection_Click(object sender, RoutedEventArgs e)
        {
            Close();
            Messenger.Default.Send<Entity.ConMessage.ReConnectMessage>(new Entity.ConMessage.ReConnectMessage());


        }



        }
    /// <summary>
    /// These message types have no members and serve only as signals through Messenger; this window
    /// registers only for the close message.
    /// </summary>
    public class ShowHeycastErrorMaskMessage { }
    public class CloseHeycastErrorMaskMessage { }

}
