/*
 * Shows a toast over a given element of another window, with a message line and a clickable second
 * line, and realigns it whenever the owner moves or the element resizes. If the owner is still
 * hidden, showing and the optional auto-close wait until it becomes visible. Once loaded, the
 * toast listens for messenger broadcasts that close it or redo its placement. Every close path
 * goes through CloseWin, whose lock and isClosed flag let the auto-close task, the messenger and
 * the close button race without closing the window twice.
 */
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.Message;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Slogan.View
{
    public partial class ShowDisplayLagMsgWin : BaseWindow
    {
        public double dpi = Commonlib.LANBETECMethod.GetSystemDPI();
        private FrameworkElement _placementTarget;
        /// <summary>
        /// Set once the window has closed; it ends the auto-close loop and turns later CloseWin
        /// calls into no-ops.
        /// </summary>
        private bool isClosed = false;
        /// <summary>
        /// Serializes access to isClosed between the background auto-close task and UI-thread
        /// callers.
        /// </summary>
        private readonly object closeLocker = new object();
        /// <summary>
        /// Keeps the autoClose argument for the deferred path only, where Owner_IsVisibleChanged
        /// reads it later.
        /// </summary>
        private bool _autoClose = true;

        public ShowDisplayLagMsgWin()
        {
            InitializeComponent();
            dpi = Commonlib.LANBETECMethod.GetSystemDPI();
        }

        public ShowDisplayLagMsgWin(FrameworkElement placementTarget, string msg1, string msg2, bool autoClose= true, double toastContentMaxHeight=40)
        {
            InitializeComponent();
            ToastContent.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(400);
            ToastContent.MaxHeight = toastContentMaxHeight;
            txt_Remained.FontWeight = FontWeight.FromOpenTypeWeight(525);
            this.Loaded += ShowDisplayLagMsgWin_Loaded;
            this.Unloaded += ShowToastWindow_Unloaded;
            this.Closing += ShowDisplayLagMsgWin_Closing;
            _placementTarget = placementTarget;
            // The owner's LocationChanged and the target's SizeChanged both route to the same
            // re-placement handler.
            Window owner = Window.GetWindow(placementTarget);

            owner.LocationChanged += Owner_LocationChanged;
            _placementTarget.SizeChanged += Owner_LocationChanged;
            ShowContent(msg1, msg2);
            // WPF rejects an Owner that has never been shown, so a hidden owner defers Owner,
            // placement, Show and auto-close to Owner_IsVisibleChanged.
            if (owner.IsVisible)
            {
                this.Owner = owner;
                OnSizeLocationChanged();
                this.Show();
                if (autoClose)
                {
                    AutoCloseStart();
                }
            }
            else
            {
                _autoClose = autoClose;
                owner.IsVisibleChanged += Owner_IsVisibleChanged;
            }
        }

        private void ShowToastWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }

        private void ShowDisplayLagMsgWin_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // Registrations begin only once the window has loaded, and the Unloaded handler drops
            // them all again.
            Messenger.Default.Register<CloseToastMessage>(this, CloseToastAct);
            Messenger.Default.Register<UpdateTransWindowMessage>(this, UpdateUIAgainAct);
        }
        private void UpdateUIAgainAct(UpdateTransWindowMessage obj)
        {
            OnSizeLocationChanged();
        }
        private void CloseToastAct(CloseToastMessage obj)
        {
            CloseWin();
        }
        private void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                Window _Owner = sender as Window;
                // The event fires for both transitions, but only the change to visible acts; the
                // handler then detaches itself so the toast is shown once.
                if (_Owner.IsVisible)
                {
                    _Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
                    this.Owner = _Owner;
                    OnSizeLocationChanged();
                    this.Show();

                    if (_autoClose)
                        AutoCloseStart();
                }
            }
            catch
            {
            }
        }
        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            OnSizeLocationChanged();
        }

        private void AutoCloseStart()
        {
            // Runs off the UI thread: it waits 5 seconds, then closes unless the pointer is over
            // the toast, rechecking every second. For example, if the pointer hovers from second 5
            // to 7.5, the toast closes at about second 8. IsMouseOver is read through
            // Dispatcher.Invoke because WPF properties belong to the UI thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(5000);
                while (!isClosed)
                {
                    if (this.Dispatcher.Invoke(() => this.IsMouseOver))
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    else
                        CloseWin();
                }
            });
        }
        /// <summary>
        /// Width follows the target, and the inner border is capped at 338 unless the target is
        /// tall and narrow. A 300x600 target gives 0.5, which is not above 0.5625, so the cap
        /// becomes 300. A 400x600 target (0.67), or any target wider than it is tall, keeps 338.
        /// </summary>
        private void OnSizeLocationChanged()
        {
            try
            {
                Point pStart = _placementTarget.TranslatePoint(new Point(), Owner);
                Point pEnd = new Point(_placementTarget.ActualWidth, _placementTarget.ActualHeight);
                this.Width = _placementTarget.ActualWidth;
                if (_placementTarget.ActualWidth > _placementTarget.ActualHeight)
                {
                    RootBorder.MaxWidth = 338;
                }
                else
                {
                    if (_placementTarget.ActualWidth / _placementTarget.ActualHeight > 0.5625)
                    {
                        RootBorder.MaxWidth = 338;
                    }
                    else
                    {
                        RootBorder.MaxWidth = _placementTarget.ActualWidth;
                    }
                }
                // TransformToDevice turns both points into device pixels, and ClientToScreen then
                // turns the corner into screen pixels for the native move.
                HwndSource source = (HwndSource)PresentationSource.FromVisual(Owner);
                var _transform = source.CompositionTarget;
                pStart = _transform.TransformToDevice.Transform(pStart);
                pEnd = _transform.TransformToDevice.Transform(pEnd);
                Win32.POINT loc = new Win32.POINT(pStart);

                Win32.ClientToScreen(source.Handle, ref loc);
                Left = loc.X * dpi;
                Top = loc.Y * dpi;

                Win32.POINT size = new Win32.POINT(pEnd);

                // The toast's own HWND exists only after Show, so the first placement before Show
                // sets only Width, Left and Top.
                if (PresentationSource.FromVisual(this) != null)
                    Win32.MoveWindow(((HwndSource)PresentationSource.FromVisual(this)).Handle, Convert.ToInt32(loc.X), Convert.ToInt32(loc.Y), size.X, size.Y, true);

            }
            catch
            {

            }
        }
        /// <summary>
        /// Detaches every handler added to the owner and target, so they no longer call into the
        /// closed toast, then releases the owner reference.
        /// </summary>
        private void ShowDisplayLagMsgWin_Closing(object sender, CancelEventArgs e)
        {
            Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
            Owner.LocationChanged -= Owner_LocationChanged;
            _placementTarget.SizeChanged -= Owner_LocationChanged;
            Owner = null;
        }

        /// <summary>
        ///立即升级
        /// </summary>
        private void txt_Remained_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Stores the quality setting, broadcasts the setting change to registered listeners,
            // and then closes the toast.
            ConfigDataInfoHelper.UpdateQuality(0);
            SettingWindow setWin = new SettingWindow();
            setWin.ChangeCombox_ZL.SelectedIndex = 0;
            Messenger.Default.Send(new UpdateSettingMessage()
            {
                ChangeType = 2,
                ChangeIntValue = 1,
                IsNeedShowNewTips = true
            });
            CloseWin();
        }

        #region 关闭按钮
        /// <summary>
        /// Hovering swaps the close icon to the themed Pro_BarS image; leaving restores Pro_Bar and
        /// clears the tag set on press.
        /// </summary>
        private void Grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ImColse.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/Pro_BarS.png"));
        }
        private void Grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ImColse.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/Pro_Bar.png"));
            SetDownEventTag(sender, false);
        }
        private void ImColse_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }
        /// <summary>
        /// Closes through CloseWin, so this does nothing if the timer has already closed the
        /// window.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CloseWin();
        }
        #endregion
        private void ShowContent(string msg1, string msg2)
        {
            ToastContent.Text = msg1;
            txt_Remained.Text = msg2;
        }
        /// <summary>
        /// Callable from any thread. Dispatcher.Invoke runs Close on the UI thread and blocks until
        /// it returns, and isClosed is set inside the lock afterwards, so a second caller skips.
        /// Exceptions are swallowed.
        /// </summary>
        private void CloseWin()
        {
            try
            {
                lock (closeLocker)
                {
                    if (!isClosed)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            this.Close();
                        });
                        isClosed = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
