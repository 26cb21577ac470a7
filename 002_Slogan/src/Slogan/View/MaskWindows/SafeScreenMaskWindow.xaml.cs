/*
 * A mask window that covers a chosen element of an owner window and shows a background image,
 * localized tips and, for mirror casts, a back button. The main constructor registers Messenger
 * handlers and hooks the owner's move and the target's size events. It shows the mask at once if
 * the owner is visible, or waits until the owner becomes visible. OnSizeLocationChanged converts
 * the targets' positions to screen pixels and moves the window over them. A
 * CloseSafeScreenMaskWindowMessage matching its display or parent closes it, and Closing and
 * Unloaded undo the subscriptions.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Entity.Message;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Slogan.View.MaskWindows
{
    /// <summary>
    /// SafeScreenMaskWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SafeScreenMaskWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Scale factor from LANBETECMethod, read once per instance; it multiplies Left and Top,
        /// the design bar's maximum width and its offset limit.
        /// </summary>
        public double dpi = LANBETECMethod.GetSystemDPI();


        ///使窗口前置
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern int SetForegroundWindow(IntPtr handler);

        protected ILog log = LogManager.GetLogger(typeof(SafeScreenMaskWindow));
        /// <summary>
        /// Only loads the XAML: no message registration, owner or positioning happens here.
        /// </summary>
        public SafeScreenMaskWindow()
        {
            InitializeComponent();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Defaults to -1 from the main constructor; the Loaded handler treats values below 10000
        /// as mirror casts.
        /// </summary>
        public int CurrentDisplayId { get; set; }
        /// <summary>
        /// Used together with display 0 to match close messages.
        /// </summary>
        public int ParentHashCode { get; set; }

        /// <summary>
        /// placementTarget supplies the mask's left edge and width, and heightTarget supplies its
        /// top edge and height; placementTarget must belong to a window, because its window's
        /// events are hooked at once.
        /// </summary>
        public SafeScreenMaskWindow(FrameworkElement placementTarget, FrameworkElement heightTarget, int parentHash,int displayId = -1)
        {
            InitializeComponent();
            // Both registrations are tied to this instance and are removed together in the
            // Unloaded handler.
            Messenger.Default.Register<Slogan.Entity.Message.ResetSubSizeMessage>(this, new Action<Slogan.Entity.Message.ResetSubSizeMessage>(ResetSubSizeMessageAct));
            Messenger.Default.Register<CloseSafeScreenMaskWindowMessage>(this, new Action<CloseSafeScreenMaskWindowMessage>(ClosMaskAct));
 
            this.CurrentDisplayId = displayId;
            this.ParentHashCode = parentHash;
            this.Loaded += SafeScreenMaskWindow_Loaded;
            this.Unloaded += SafeScreenMaskWindow_Unloaded;
            this.Closing += SafeScreenMaskWindow_Closing;
            this._placementTarget = placementTarget;
            this._heightTarget = heightTarget;

            var owner = Window.GetWindow(placementTarget);
            owner.LocationChanged += Owner_LocationChanged;
            // Size changes of the placement target reuse the location handler, so moving the owner
            // and resizing the target both re-run OnSizeLocationChanged.
            this._placementTarget.SizeChanged += Owner_LocationChanged;

            log.Debug("show safe mask:" + displayId.ToString());
            if (owner.IsVisible)
            {
                // Owner must be set before OnSizeLocationChanged, which translates points relative
                // to it.
                this.Owner = owner;
                this.OnSizeLocationChanged();
                if (owner.Topmost)
                {
                    // Brings the owner to the foreground before the mask is shown above it.
                    SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(owner).Handle);

                    if (owner.Owner is EffectOwnerWindow ownerWindow)
                    {
                        // Flipping Topmost and setting it back leaves the value unchanged but
                        // makes WPF apply that z-order setting to the EffectOwnerWindow again.
                        var isTopMost = ownerWindow.Topmost;
                        ownerWindow.Topmost = !isTopMost;
                        ownerWindow.Topmost = isTopMost;
                    }
                       
                }

                this.Show();

            }
            else
                owner.IsVisibleChanged += Owner_IsVisibleChanged;

            this.SizeChanged += SafeScreenMaskWindow_SizeChanged;

        }

        private void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var window = sender as Window;
                // Only the change to visible acts; hiding the owner again does not close the mask,
                // and exceptions from Show are ignored.
                if(window.IsVisible)
                {
                    this.Owner = window;
                    this.OnSizeLocationChanged();
                    try
                    {
                        this.Show();
                    }
                    catch { }
                }
            }
            catch { }
        }

        private void SafeScreenMaskWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The background is 1.5 times the window size, so it overflows in both directions.
            this.SafeBG.Width = this.Width * 1.5;
            this.SafeBG.Height = this.Height * 1.5;
        }

        private void SafeScreenMaskWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Removing a handler that was never added has no effect, so this removal covers
                // both constructor paths.
                Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
                Owner.LocationChanged -= Owner_LocationChanged;
                this._placementTarget.SizeChanged -= Owner_LocationChanged;
                this.Owner = null;
            }
            catch { }
        }

        private void OnSizeLocationChanged()
        {
            try
            {
                // Top-left corners of both targets in owner client coordinates (DIPs); point3
                // holds the size, taking the width from one target and the height from the other.
                System.Windows.Point point = this._placementTarget.TranslatePoint(new System.Windows.Point(), this.Owner);
                System.Windows.Point point2 = this._heightTarget.TranslatePoint(new System.Windows.Point(), this.Owner);
                System.Windows.Point point3 = new System.Windows.Point(this._placementTarget.ActualWidth, this._heightTarget.ActualHeight);
                this.Width = this._placementTarget.ActualWidth;
                this.Height = this._heightTarget.ActualHeight;
                System.Windows.Interop.HwndSource hwndSource = (System.Windows.Interop.HwndSource)System.Windows.PresentationSource.FromVisual(this.Owner);
                System.Windows.Media.CompositionTarget compositionTarget = hwndSource.CompositionTarget;
                // TransformToDevice turns DIPs into device pixels, and ClientToScreen then offsets
                // them by the owner's client origin on screen.
                point = compositionTarget.TransformToDevice.Transform(point);
                point2 = compositionTarget.TransformToDevice.Transform(point2);
                point3 = compositionTarget.TransformToDevice.Transform(point3);

                Win32.POINT pOINT = new Win32.POINT(point);
                Win32.ClientToScreen(hwndSource.Handle, ref pOINT);
                Win32.POINT pOINT2 = new Win32.POINT(point2);
                Win32.ClientToScreen(hwndSource.Handle, ref pOINT2);
                // Left and Top are set from the pixel values times dpi, then MoveWindow places the
                // native window at the pixel position and size directly.
                this.Left = pOINT.X * dpi;
                this.Top = pOINT2.Y * dpi;
                Win32.POINT pOINT3 = new Win32.POINT(point3);
                IntPtr handle = ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(this)).Handle;
                // Any exception here leaves the mask at its previous place.
                Win32.MoveWindow(handle, Convert.ToInt32(pOINT.X), Convert.ToInt32(pOINT2.Y), pOINT3.X, pOINT3.Y, true);
            }
            catch { }
        }

        private void SafeScreenMaskWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes every Messenger registration of this recipient, including both registrations
            // made in the constructor.
            Messenger.Default.Unregister(this);
        }

        private void SafeScreenMaskWindow_Loaded(object sender, RoutedEventArgs e)
        {
            vbOS140Design.MaxWidth = 400 * dpi;

          // Example: the default -1 and any id below 10000 count as mirror cast and keep the back
          // button; 10000 or more hides it.
          var isMirrorCast = this.CurrentDisplayId < 10000;
            log.Debug($"[UI], {nameof(CurrentDisplayId)} = [{CurrentDisplayId}], {nameof(isMirrorCast)} = [{isMirrorCast}]");
            this.Tip1 = LANBETECMethod.GetLanguageText("OS140_0001");
            this.Tip2 = LANBETECMethod.GetLanguageText("OS140_0002");
            this.BtnBackText = LANBETECMethod.GetLanguageText("BACK_TEXT_TIP");
            if (!isMirrorCast)
            {
                this.btnBack.Visibility = Visibility.Collapsed;
            }

            ShowSafeBG();
            // If the design bar lies more than 150×dpi below the top, a negative top margin of
            // that amount pulls it up.
            var currentDesignBarOffset = VisualTreeHelper.GetOffset(this.vbOS140Design);
            var maxOffset = 150 * dpi;
            if (currentDesignBarOffset.Y > maxOffset)
            {
                this.vbOS140Design.Margin = new Thickness(0, -maxOffset, 0, 0);
            }
        }

        private void ResetSubSizeMessageAct(ResetSubSizeMessage obj)
        {
            try
            {
                this.OnSizeLocationChanged();
            }
            catch
            {
            }
        }

        private void ClosMaskAct(CloseSafeScreenMaskWindowMessage obj)
		{
			log.Debug("close safe mask:" + obj.DisplayId.ToString());
			// Matches on display id or, for a mask created with display 0, on the parent hash;
			// message fields left unset are -1.
			if(obj.DisplayId == this.CurrentDisplayId || (this.CurrentDisplayId==0 && obj.ParentHash==this.ParentHashCode))
			{
				// Invoke runs Close on the window's UI thread, since Messenger calls handlers on
				// the sender's thread.
				this.Dispatcher.Invoke(()=> {
					try
					{
						this.Close();
					}
					catch
					{ }
				});
			}
		}
        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            this.OnSizeLocationChanged();
        }

        private void ShowSafeBG()
        {
            try
            {
   
                this.SafeBG.Width = this.Width * 1.5;
                this.SafeBG.Height = this.Height * 1.5;
                // A configured image is tried first; if loading it throws, the packaged default
                // wallpaper is used instead; with no path, the default is loaded directly.
                if (!string.IsNullOrEmpty(ConstDefine.PhoneBgPath))
                {
                    try
                    {
                        var bmp = new BitmapImage(new Uri(ConstDefine.PhoneBgPath));
                        SafeBG.Background = new ImageBrush(bmp)
                        {
                            Stretch = Stretch.Fill
                        };
                    }
                    catch
                    {
                        var bmp = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/defaultwall.png"));
                        SafeBG.Background = new ImageBrush(bmp)
                        {
                            Stretch = Stretch.Fill
                        };
                    }
                }
                else
                {
                    try
                    {
                        var bmp = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/defaultwall.png"));
                        SafeBG.Background = new ImageBrush(bmp)
                        {
                            Stretch = Stretch.Fill
                        };
                    }
                    catch
                    { }
                }

            }
            catch { }
        }

		private void BtnBack_Click(object sender, RoutedEventArgs e)
		{
			// Only broadcasts the message; the handling is left to whoever registered for it.
			var message = new PhoneControlByBackButtonClickMessage();
			log.Debug($"btnBack clicked, send {nameof(PhoneControlByBackButtonClickMessage)}, MsgID: [{message.MsgID}]");
			Messenger.Default.Send(message);
		}

		private string tip1;

        /// <summary>
        /// The tips and the button text raise PropertyChanged, so XAML bindings refresh after the
        /// Loaded handler fills them.
        /// </summary>
        public string Tip1
        {
            get { return tip1; }
            set
            {
                tip1 = value;
                OnPropertyChanged("Tip1");
            }
        }

        private string tip2;
        public string Tip2
        {
            get { return tip2; }
            set
            {
                tip2 = value;
                OnPropertyChanged("Tip2");
            }
        }

        private string btnBackText;
        public string BtnBackText
        {
            get => btnBackText;
            set
            {
                btnBackText = value;
                OnPropertyChanged();
            }
        }

        private FrameworkElement _placementTarget;
        private FrameworkElement _heightTarget;
    }

    public class CloseSafeScreenMaskWindowMessage
    {
        /// <summary>
        /// Both fields default to -1, so a sender sets only the key it wants to match on.
        /// </summary>
        private int displayId = -1;

        private int parentHash = -1;
        public int DisplayId
        {
            get => displayId;
            set => displayId = value;
        }

        public int ParentHash
        {
            get => parentHash;
            set => parentHash = value;
        }
    }
    /// <summary>
    /// Carries no data; the message type alone is the signal.
    /// </summary>
    public class ShowSafeScreenMaskWindowMessage
    {
    }
}
