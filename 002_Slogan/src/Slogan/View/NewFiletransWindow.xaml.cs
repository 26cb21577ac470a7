/*
 * A floating progress overlay for a file transfer that sits exactly over a placement element
 * inside its owner window and shows a title, file names, a file count and a progress bar. It is
 * driven through the MVVM Light Messenger: the constructor sends a close-other message so any
 * earlier overlay closes, and Loaded then registers handlers, the transfer ones keyed by the
 * Filetran token. Progress, file, fail and close messages update the bindings and the owner's
 * progress. Every close path unhooks the owner events, clears Owner and calls Close, and Unloaded
 * resets the shared file count and unregisters.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Slogan.View
{
    public partial class NewFiletransWindow : BaseWindow
    {
        /// <summary>
        /// Element whose on-screen rectangle this window copies; its SizeChanged and the owner's
        /// LocationChanged both re-run the positioning.
        /// </summary>
        private FrameworkElement _placementTarget;

        private string tile;

        private string filenames;

        private string filetran;

        public bool _AutoClose;

        private Thread AutoClostThread;

        public string ContentText { get; set; }

        /// <summary>
        /// Bound title text; the setter raises a change notification so the view refreshes.
        /// </summary>
        public string Tile
        {
            get
            {
                return tile;
            }
            set
            {
                tile = value;
                NotifyPropertyChanged("Tile");
            }
        }

        public string Filenames
        {
            get
            {
                return filenames;
            }
            set
            {
                filenames = value;
                NotifyPropertyChanged("Filenames");
            }
        }

        /// <summary>
        /// Bound file-count text, copied from the global ConstDefine.filenum whenever a file
        /// message arrives.
        /// </summary>
        public string Filenums
        {
            get
            {
                return filenums;
            }
            set
            {
                filenums = value;
                NotifyPropertyChanged("Filenums");
            }
        }

        public string Filetran { get => filetran; set => filetran = value; }
        /// <summary>
        /// Scale factor applied to Left and Top during positioning.
        /// </summary>
        public double dpi = LANBETECMethod.GetSystemDPI();
        private string filenums = "";
        private int NumData = 1;
        /// <summary>
        /// Set only by the fail handler; CloseFailedViewAct closes the window only while this is
        /// true.
        /// </summary>
        private bool IsFailed = false;

        public NewFiletransWindow(FrameworkElement placementTarget, string tile, string whichone, bool AutoClose = true)
        {
            InitializeComponent();
            // Sent before this instance registers (registration waits for Loaded), so only
            // previously opened overlays receive it and close.
            Messenger.Default.Send(new NewFiletransCloseOtherMessage());
            Tile = tile + "...";
            Filetran = whichone;
            _AutoClose = AutoClose;
            _placementTarget = placementTarget;
            // Window.GetWindow must find a window for placementTarget, because owner is
            // dereferenced at once below.
            var owner = Window.GetWindow(placementTarget);
            Loaded += NewFiletransWindow_Loaded;
            Unloaded += NewFiletransWindow_Unloaded;
            owner.LocationChanged += Owner_LocationChanged;
            _placementTarget.SizeChanged += Owner_LocationChanged;
            // A window can only be positioned and shown over a visible owner; otherwise showing is
            // deferred to Owner_IsVisibleChanged.
            if (owner.IsVisible)
            {
                Owner = owner;
                OnSizeLocationChanged();
                Show();
                if (AutoClose)
                {
                    AutoCloseStart();
                }
            }
            else
            {
                owner.IsVisibleChanged += Owner_IsVisibleChanged;
            }
        }


        /// <summary>
        /// Deferred show path: once the owner becomes visible it adopts it, positions itself,
        /// shows, and starts the auto-close timer if requested; exceptions are swallowed.
        /// </summary>
        private void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                Window window = sender as Window;
                if ((sender as Window).IsVisible)
                {
                    Owner = window;
                    OnSizeLocationChanged();
                    Show();
                    if (_AutoClose)
                    {
                        AutoCloseStart();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Cleanup for every close path: clears the global count, sends the re-enable pair (true,
        /// true) that undoes the (false, false) sent on Loaded, and drops all Messenger
        /// registrations.
        /// </summary>
        private void NewFiletransWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            ConstDefine.filenum = "";
            Messenger.Default.Send(new Slogan.Entity.newUIMessage.DisableFranMessage { Isable = true, IsBable = true });
            Messenger.Default.Unregister(this);
        }

        private void NewFiletransWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The four transfer messages are registered with the Filetran token, so only senders
            // using the same token reach this window; the others are untokened.
            Messenger.Default.Register<NewFiletransProMessage>(this, Filetran, NewFiletransProMethod);
            Messenger.Default.Register<NewFiletransFileMessage>(this, Filetran, NewFiletransFileMethod);
            Messenger.Default.Register<NewFiletransFailMessage>(this, Filetran, NewFiletransFailMethod);
            Messenger.Default.Register<NewFiletransCloseMessage>(this, Filetran, NewFiletransCloseMethod);
            Messenger.Default.Register<NewFiletransCloseOtherMessage>(this, NewFiletransCloseOtherMethod);
            Messenger.Default.Register<UpdateTransWindowMessage>(this, UpdateUIAgainAct);
            Messenger.Default.Send(new Slogan.Entity.newUIMessage.DisableFranMessage { Isable = false, IsBable = false });
            Messenger.Default.Register<CloseFailedProcessViewMessage>(this, CloseFailedViewAct);
            Messenger.Default.Register<ResetSubSizeMessage>(this, ResetSubSizeMessageAct);
            Messenger.Default.Register<RetopmostSetFialMessage>(this, ResettopMostAct);
        }

        /// <summary>
        /// Stops the owner's progress, detaches the three event handlers so they stop repositioning
        /// a closed window, then closes. If Owner is not a PortraitWindow, the first call throws
        /// and the rest is skipped by the catch.
        /// </summary>
        private void NewFiletransCloseOtherMethod(NewFiletransCloseOtherMessage obj)
        {
            try
            {
                (Owner as PortraitWindow).StopProcess();
                Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
                Owner.LocationChanged -= Owner_LocationChanged;
                _placementTarget.SizeChanged -= Owner_LocationChanged;
                Owner = null;
                Close();
            }
            catch { }
        }
        /// <summary>
        /// Posted through the Dispatcher so the native handle is read and SetForegroundWindow runs
        /// on the UI thread whatever thread sent the message.
        /// </summary>
        private void ResettopMostAct(RetopmostSetFialMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() => {
                try
                {
                    IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                    SetForegroundWindow(handle);
                }
                catch { }
            }));
        }
        private void ResetSubSizeMessageAct(ResetSubSizeMessage obj)
        {
            try
            {

                OnSizeLocationChanged();
            }
            catch { }
        }

        private void UpdateUIAgainAct(UpdateTransWindowMessage obj)
        {
            OnSizeLocationChanged();
        }

        public void NewFiletransCloseMethod(NewFiletransCloseMessage obj)
        {
            try
            {
                (Owner as PortraitWindow).StopProcess();
                Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
                Owner.LocationChanged -= Owner_LocationChanged;
                _placementTarget.SizeChanged -= Owner_LocationChanged;
                Owner = null;
                Close();
            }
            catch { }
        }
        /// <summary>
        /// Marks the transfer as failed: swaps the title for the localized failure text, turns the
        /// fail border red, broadcasts AllDrop = true, stops the owner's progress and brings this
        /// window to the front. The window stays open until a close message arrives.
        /// </summary>
        public void NewFiletransFailMethod(NewFiletransFailMessage obj)
        {
            IsFailed = true;
            Tile = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
            borfail.Background = new SolidColorBrush(Color.FromRgb(236, 62, 80));
            Messenger.Default.Send(new Slogan.Entity.Message.AllDropStateMessage { AllDrop = true });
            try
            {
                (Owner as PortraitWindow).StopProcess();
            }
            catch { }
            try
            {
                IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                SetForegroundWindow(handle);
            }
            catch { }
        }

        #region 顶部红色取消按钮


        private void Owner_LocationChanged(object sender, System.EventArgs e)
        {
            OnSizeLocationChanged();
        }


        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName+ "images/Pro_BarS.png"));
        }
        private void ImColse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Pro_Bar.png"));
            SetDownEventTag(sender, false);
        }
        /// <summary>
        /// Takes the file names from the message but the count from the shared ConstDefine.filenum;
        /// when that is empty the count element's MaxWidth is fixed at 200.
        /// </summary>
        public void NewFiletransFileMethod(NewFiletransFileMessage obj)
        {
            Filenames = obj.Filenames;
            Filenums = ConstDefine.filenum;
            if (Filenums == "")
            {
                filenum.MaxWidth = 200;
            }
        }
        /// <summary>
        /// The bar receives the raw progress value while the owner receives the same value divided
        /// by 100.
        /// </summary>
        public void NewFiletransProMethod(NewFiletransProMessage obj)
        {
            NumData = obj.FileNum;
            jlld.Value = obj.Provalue;
            try
            {
                (Owner as PortraitWindow).SetProcess(obj.Provalue / 100);
            }
            catch { }
        }
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetForegroundWindow(IntPtr handler);
        
        #endregion

        /// <summary>
        /// 自动关闭
        /// </summary>
        private void AutoCloseStart()
        {
            // The timer runs on its own thread so the UI is not blocked during the 5000 ms wait,
            // and the close is marshalled back through the Dispatcher because window members may
            // only be touched on the UI thread.
            AutoClostThread = new Thread(() =>
            {
                Thread.Sleep(5000);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // If another path already closed the window, Owner is null here and the
                    // resulting exception is swallowed by the catch.
                    try
                    {
                        Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
                        Owner.LocationChanged -= Owner_LocationChanged;
                        _placementTarget.SizeChanged -= Owner_LocationChanged;
                        Owner = null;
                        Close();
                    }
                    catch { }
                }));
            });
            // A background thread does not keep the process alive if the application exits before
            // the timer fires.
            AutoClostThread.IsBackground = true;
            AutoClostThread.Start();
        }


        #region 设定自身在ui上的位置
        /// <summary>
        /// 设定自身在ui上的位置
        /// </summary>
        private void OnSizeLocationChanged()
        {
            try
            {
                // The target's top-left corner in the owner's coordinate space; picSize holds the
                // target's width and height for the native resize below.
                Point relativePoint = _placementTarget.TranslatePoint(new Point(), Owner);
                Point picSize = new Point(_placementTarget.ActualWidth, _placementTarget.ActualHeight);
                Width = _placementTarget.ActualWidth;
                // The bar limit is 338 for landscape targets and for portrait ones whose
                // width/height ratio exceeds 0.5625, otherwise the target width. Example: 400x600
                // gives 0.667, so 338; 300x600 gives 0.5, so 300.
                if (_placementTarget.ActualWidth > _placementTarget.ActualHeight)
                {
                    jld.MaxWidth = 338;
                }
                else
                {
                    if ((_placementTarget.ActualWidth / _placementTarget.ActualHeight) > 0.5625)
                    {
                        jld.MaxWidth = 338;
                    }
                    else
                    {
                        jld.MaxWidth = _placementTarget.ActualWidth;
                    }
                }
                // WPF units are converted to device pixels with the owner's composition transform,
                // then ClientToScreen turns the client-relative point into screen coordinates.
                HwndSource hwndSource = (HwndSource)HwndSource.FromVisual(Owner);
                CompositionTarget compositionTarget = hwndSource.CompositionTarget;
                relativePoint = compositionTarget.TransformToDevice.Transform(relativePoint);
                picSize = compositionTarget.TransformToDevice.Transform(picSize);
                Win32.POINT Point1 = new Win32.POINT(relativePoint);
                Win32.ClientToScreen(hwndSource.Handle, ref Point1);
                this.Left = Point1.X * dpi;
                this.Top = Point1.Y * dpi;
                Win32.POINT Point2 = new Win32.POINT(picSize);
                // MoveWindow then sets the native position and size in device pixels so the
                // overlay matches the target exactly; any failure, such as a missing handle before
                // Show, leaves the window where it was.
                Win32.MoveWindow(((HwndSource)System.Windows.PresentationSource.FromVisual(this)).Handle, Convert.ToInt32(Point1.X), Convert.ToInt32(Point1.Y), Point2.X, Point2.Y, true);
            }
            catch { }
        }
        #endregion

        private void jld_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }
        /// <summary>
        /// 点击X取消全部传输文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The cancel message is sent before closing, so listeners hear about the cancellation
            // while this window is still registered.
            Messenger.Default.Send(new NewFiletransCanalMessage());
            NewFiletransCloseMethod(new NewFiletransCloseMessage());
        }
        /// <summary>
        /// Closes the window only after a failure, first sending the same cancel message as the
        /// close button.
        /// </summary>
        private void CloseFailedViewAct(CloseFailedProcessViewMessage obj)
        {
            if (IsFailed)
            {
                Messenger.Default.Send(new NewFiletransCanalMessage());
                NewFiletransCloseMethod(new NewFiletransCloseMessage());
            }
        }
    }
    public class UpdateTransWindowMessage
    {
    }
}
