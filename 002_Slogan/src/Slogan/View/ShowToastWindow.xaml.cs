/*
 * Shows a one-line toast over a given element of another window and realigns it as the owner moves
 * or the element resizes, deferring the show until a hidden owner becomes visible. With auto-close
 * on, a background thread closes the toast after 3 seconds. With auto-close off, the toast
 * survives loading only if the cursor lies inside the owner minus the header, footer and
 * right-hand margins. A CloseToastMessage broadcast closes it as well. Each close path detaches
 * the owner and target handlers, clears Owner and stops the timer thread before calling Close.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Entity.Message;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Slogan.View
{
    public partial class ShowToastWindow : BaseWindow
    {
        private FrameworkElement _placementTarget;
        /// <summary>
        /// Copied into ToastContent by ShowContent.
        /// </summary>
        public string ContentText { get; set; }
        public bool _AutoClose;
        /// <summary>
        /// _Header, _Footer and _RightFooter shrink the owner area that MouseOnParent accepts,
        /// measured in owner coordinates.
        /// </summary>
        public Double _Header;
        public Double _Footer;
        public Double _RightFooter;
        public double dpi = Commonlib.LANBETECMethod.GetSystemDPI();
        /// <summary>
        /// Gives the cursor position in screen pixels, which MouseOnParent converts into owner
        /// coordinates.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool GetCursorPos(out System.Drawing.Point lpPoint);

        Thread AutoClostThread;
        /// <summary>
        /// A per-instance GUID set by the parameterized constructor, so log lines for receiving and
        /// for running a close can be tied to one window. It stays empty with the parameterless
        /// constructor.
        /// </summary>
        private string flag = string.Empty;
        protected ILog log = LogManager.GetLogger(typeof(ShowToastWindow));

        public ShowToastWindow()
        {
            InitializeComponent();

            dpi = Commonlib.LANBETECMethod.GetSystemDPI();
        }

        private void ShowToastWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }

        private void ShowToastWindow_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // 设置为分层窗口，Alt-Tab窗口中不显示本窗口，且鼠标可穿透
            SetWindowLong(hwnd, -20, 0x80000u | 0x80u | 0x20u);
            Messenger.Default.Register<CloseToastMessage>(this, CloseToastAct);
            Messenger.Default.Register<UpdateTransWindowMessage>(this, UpdateUIAgainAct);
            // Without auto-close, a toast whose owner area does not contain the cursor closes as
            // soon as it loads, using the same detach sequence as the other close paths.
            if (!_AutoClose)
            {
                if (!MouseOnParent())
                {
                    try
                    {
                        Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
                        Owner.LocationChanged -= Owner_LocationChanged;
                        _placementTarget.SizeChanged -= Owner_LocationChanged;
                        this.Owner = null;
                        StopAutoClose();
                        this.Close();
                    }
                    catch
                    {

                    }
                }
            }
        }
        private void UpdateUIAgainAct(UpdateTransWindowMessage obj)
        {
            OnSizeLocationChanged();
        }
        private void CloseToastAct(CloseToastMessage obj)
        {
            log.Debug("CloseToastAct:收到关闭指令 ==> " + flag);
            // MVVM Light calls handlers on the sender's thread, so the close is queued to this
            // window's dispatcher; the two log lines show receipt and execution for the same flag.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                log.Debug("CloseToastAct:执行关闭指令 ==> " + flag);
                try
                {
                    Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
                    Owner.LocationChanged -= Owner_LocationChanged;
                    _placementTarget.SizeChanged -= Owner_LocationChanged;
                    this.Owner = null;
                    StopAutoClose();
                    this.Close();

                }
                catch
                {

                }
            }));
        }

        public ShowToastWindow(FrameworkElement placementTarget, string content, bool AutoClose = true, Double header = 0, Double footer = 0, Double rightFooter = 0)
        {
            InitializeComponent();
            flag = System.Guid.NewGuid().ToString();
            log.Debug("CloseToastAct:创建新窗口 ==> " + flag);
            this.Loaded += ShowToastWindow_Loaded;
            this.Unloaded += ShowToastWindow_Unloaded;
            // These values are stored before anything can show the window, because the Loaded
            // handler reads _AutoClose and MouseOnParent reads the margins.
            this.ContentText = content;
            this._AutoClose = AutoClose;
            this._Header = header;
            this._Footer = footer;
            this._RightFooter = rightFooter;
            _placementTarget = placementTarget;
            Window owner = Window.GetWindow(placementTarget);

            owner.LocationChanged += Owner_LocationChanged;
            _placementTarget.SizeChanged += Owner_LocationChanged;
            ShowContent();
            // WPF rejects an Owner that has never been shown, so a hidden owner defers Owner,
            // placement, Show and auto-close to Owner_IsVisibleChanged.
            if (owner.IsVisible)
            {
                this.Owner = owner;
                OnSizeLocationChanged();
                this.Show();
                if (AutoClose)
                {
                    AutoCloseStart();
                }
            }
            else
                owner.IsVisibleChanged += Owner_IsVisibleChanged;
        }
        private void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                Window _Owner = sender as Window;
                // Acts only when the owner turns visible; hiding the owner again does nothing
                // here.
                if ((sender as Window).IsVisible)
                {
                    this.Owner = _Owner;
                    OnSizeLocationChanged();
                    this.Show();
                    if (_AutoClose)
                    {
                        AutoCloseStart();
                    }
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
            // A background thread does not keep the process alive. After 3 seconds it queues the
            // close to the dispatcher, because the window must be closed on its own thread.
            AutoClostThread = new Thread(() =>
            {
                Thread.Sleep(3000);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
                        Owner.LocationChanged -= Owner_LocationChanged;
                        _placementTarget.SizeChanged -= Owner_LocationChanged;
                        this.Owner = null;
                        StopAutoClose();
                        this.Close();
                    }
                    catch
                    {

                    }
                }));
            });//新建线程
            AutoClostThread.IsBackground = true;
            AutoClostThread.Start();//启动线程

        }
        /// <summary>
        /// Aborts the timer thread if one was started, so a close that has already happened is not
        /// followed by a second queued close. Any exception from Abort is ignored.
        /// </summary>
        private void StopAutoClose()
        {
            try
            {
                if (AutoClostThread != null)
                {
                    AutoClostThread.Abort();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Width tracks the target, and the border is capped at 338 except for targets whose width
        /// is at most 0.5625 of their height. For example, 270x540 gives 0.5, so the cap becomes
        /// 270.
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
                HwndSource source = (HwndSource)PresentationSource.FromVisual(Owner);
                var _transform = source.CompositionTarget;
                // Both points become device pixels, and ClientToScreen then converts the corner
                // into screen pixels for MoveWindow.
                pStart = _transform.TransformToDevice.Transform(pStart);
                pEnd = _transform.TransformToDevice.Transform(pEnd);
                Win32.POINT loc = new Win32.POINT(pStart);

                Win32.ClientToScreen(source.Handle, ref loc);
                Left = loc.X * dpi;
                Top = loc.Y * dpi;

                Win32.POINT size = new Win32.POINT(pEnd);

                // The toast's HWND exists only after Show, so earlier calls set only Width, Left
                // and Top.
                if (PresentationSource.FromVisual(this) != null)
                    Win32.MoveWindow(((HwndSource)PresentationSource.FromVisual(this)).Handle, Convert.ToInt32(loc.X), Convert.ToInt32(loc.Y), size.X, size.Y, true);

            }
            catch
            {

            }
        }
        private void ShowContent()
        {
            ToastContent.Text = ContentText;
        }

        /// <summary>
        /// Converts the screen cursor into owner coordinates and tests it against the owner bounds
        /// shrunk by the margins, with strict comparisons. With an 800x600 owner, _Header 40,
        /// _Footer 50 and _RightFooter 20, the point (100,300) is inside. The point (100,30) fails
        /// Y &gt; 40, and (790,300) fails X &lt; 780. Any exception, such as a missing Owner,
        /// returns false.
        /// </summary>
        private bool MouseOnParent()
        {
            try
            {
                System.Drawing.Point pos;
                GetCursorPos(out pos);
                Window win = this.Owner;
                Point pt = win.PointFromScreen(new Point(pos.X, pos.Y));
                if (pt.X > 0 && pt.X < ((win.ActualWidth) - _RightFooter) && pt.Y > _Header && pt.Y < (win.ActualHeight-_Footer))
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
