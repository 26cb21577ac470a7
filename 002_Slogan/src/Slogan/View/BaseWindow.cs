/*
 * Provides a shared base for the app's WPF windows: it picks the text direction from language text
 * and a font resource when constructed, and implements property-change notification for bindings.
 * When the window loads, it subscribes to hit-test messages on the default Messenger and stores
 * its native handle. Each hit-test message either makes the window click-through by swapping its
 * extended style or restores the saved style, and then calls an overridable drag-mask hook. For
 * notification windows it decides whether a notification may show, using the shared ConstDefine
 * level and focus flags. It also runs a background countdown that closes the window with an
 * animation, and it resets those shared flags when the window closes.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Entity.Message;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using Commonlib;

namespace Slogan.View
{
    public class BaseWindow : Slogan.GlobalBaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// One logger is shared by every window derived from this class.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(BaseWindow));

        /// <summary>
        /// Reference screen size for SetWidthHeight; a design value is scaled by the work area's
        /// ratio to these numbers.
        /// </summary>
        public static double DefaultScreeenWidth = 1920.0;
        public static double DefaultScreeenHeight = 1040.0;
        public int CurrentDisplayIdIndex;
        public int CurrentDisplayId;
        /// <summary>
        /// Stays NONE unless a subclass assigns it, and with NONE CanbeShowThisNotify returns
        /// false.
        /// </summary>
        protected NotifyLevel ThisLevel = NotifyLevel.NONE;
        /// <summary>
        /// Compared with ConstDefine.NotifyTicker in NotifyWindow_Closed to tell whether another
        /// notification has taken over.
        /// </summary>
        protected long CurrentTicker = 0;
        /// <summary>
        /// Zero until BaseWindow_Loaded stores the real handle; IsActived compares against it.
        /// </summary>
        private nint windowHandle;

        private string _flowDirection;
        private System.Windows.FlowDirection _direction;
        private short _verArea = Slogan.ConstDefine.VerArea;
        protected Thread OnWindowCounter;
        /// <summary>
        /// Holds the extended style saved before the window was made click-through; 0 means nothing
        /// is saved.
        /// </summary>
        private uint windowStyle = 0;
        protected bool CloseDirect = false;
        /// <summary>
        /// Seconds left on the StartCounter countdown; code can change it while the thread runs to
        /// shorten or lengthen the wait.
        /// </summary>
        protected int TimeOut = 30;
        [DllImport("user32.dll")]
        private static extern nint GetForegroundWindow();
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern uint GetWindowLong(System.IntPtr hWnd, int nlndex);
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern void SetWindowLong(System.IntPtr handle, int oldStyle, uint newStyle);
        public BaseWindow()
        {
            string currentDirStr = Commonlib.LANBETECMethod.GetLanguageText("FlowDirection");
            // Enum.TryParse accepts enum names and numeric strings; empty or unparsable text falls
            // back to LeftToRight.
            if (!string.IsNullOrEmpty(currentDirStr) && Enum.TryParse(currentDirStr, out System.Windows.FlowDirection currentDir))
            {
                this.FlowDirectionCurrent = currentDir;
                // Sets both the bindable FlowDirectionCurrent and the window's own FlowDirection
                // so they start out equal.
                this.FlowDirection = currentDir;
            }
            else
            {
                this.FlowDirectionCurrent = System.Windows.FlowDirection.LeftToRight;
                this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }

            try
            {
                // TryFindResource gives null instead of throwing when the key is missing, and "as"
                // gives null when the resource is not a FontFamily.
                System.Windows.Media.FontFamily LT = this.TryFindResource("LTHJ") as System.Windows.Media.FontFamily;
                this.FontFamily = LT;
            }
            catch { }
            // Subscribing to messages and reading the handle have to wait for Loaded, because the
            // native window only exists from that point.
            this.Loaded += new System.Windows.RoutedEventHandler(BaseWindow_Loaded);
            this.Unloaded += new System.Windows.RoutedEventHandler(BaseWindow_Unloaded);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public string FflowDirectionStr
        {
            get { return _flowDirection; }
            set
            {
                _flowDirection = value;
                NotifyPropertyChanged("FflowDirectionStr");
            }
        }

        public System.Windows.FlowDirection FlowDirectionCurrent
        {
            get { return _direction; }
            set
            {
                _direction = value;
                NotifyPropertyChanged("FlowDirectionCurrent");
            }
        }

        public short VerArea
        {
            get
            {
                return _verArea;
            }
            set
            {
                _verArea = value;
                NotifyPropertyChanged("VerArea");
            }

        }

        /// <summary>
        /// True only when the operating system's foreground window is this window's stored handle.
        /// </summary>
        public bool IsActived
        {
            get
            {
                return GetForegroundWindow() == windowHandle;
            }
        }

        /// <summary>
        /// 激活
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        /// <summary>
        /// 失去焦点
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
        }

        private void BaseWindow_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// For IsHitEvent true, restores the saved extended style and turns hit testing on.
        /// Otherwise it saves the current style once and applies the click-through value listed in
        /// the comment below. Each branch ends by calling the matching drag-mask hook, and any
        /// exception is swallowed.
        /// </summary>
        private void ChangeIsHitEvventAct(ChangeHitEventStatusMessage obj)
        {
            try
            {
                IntPtr hwnd = new WindowInteropHelper(this).Handle;
                if (obj.IsHitEvent)
                {
                    //WS_EX_TRANSPARENT   = 0x00000020 ,
                    //WS_EX_TOOLWINDOW    = 0x00000080 ,
                    //WS_EX_LAYERED       = 0x00080000 ,
                    //            0x80000 +  0x80 + 0x20
                    //                = 524448
                    //这是恢复时的值
                    if (windowStyle != 0)
                    {
                        SetWindowLong(hwnd, -20, windowStyle);
                        // Clearing the saved value lets the next disable message save a fresh
                        // style.
                        windowStyle = 0;
                    }
                    this.IsHitTestVisible = obj.IsHitEvent;
                    HideDragMask(obj.IsFromSelf, obj.CurDisplayID, obj.ExecuteFlag);
                }
                else
                {
                    this.IsHitTestVisible = obj.IsHitEvent;
                    // Saving only when nothing is saved keeps repeated disable messages from
                    // overwriting the original style with the click-through one.
                    if (windowStyle == 0)
                    {
                        windowStyle = GetWindowLong(hwnd, -20);
                        SetWindowLong(hwnd, -20, 524448);
                    }
                    ShowDragMask(obj.IsFromSelf, obj.CurDisplayID, obj.ExecuteFlag);
                }
            }
            catch { }

        }
        /// <summary>
        /// Hook that subclasses override; the base versions do nothing.
        /// </summary>
        protected virtual void ShowDragMask(bool needSetmaskFr, int curDisplayID, string tag)
        { }
        protected virtual void HideDragMask(bool needSetmaskFr, int curDisplayID, string tag)
        { }
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 初始化 消息监听 和 消息发送
            Messenger.Default.Register<ChangeHitEventStatusMessage>(
               this, (action) => ChangeIsHitEvventAct(action));

            windowHandle = new WindowInteropHelper(this).Handle;
        }

        /// <summary>
        /// Scales design sizes to the work area and fixes the element at that size by setting min
        /// and max equal. Example: a 1280x1040 work area gives min(0.667, 1.0) = 0.667, so a
        /// 900x600 design becomes 600x400.
        /// </summary>
        protected double SetWidthHeight(FrameworkElement element, double defaultW, double defaultH)
        {
            double maxW = SystemParameters.WorkArea.Width;
            double maxH = SystemParameters.WorkArea.Height;
            double ratio = Math.Min(maxW / DefaultScreeenWidth, maxH / DefaultScreeenHeight);
            element.Height = defaultH * ratio;
            element.Width = defaultW * ratio;
            element.MaxHeight = element.Height;
            element.MaxWidth = element.Width;
            element.MinHeight = element.Height;
            element.MinWidth = element.Width;
            return (double)ratio;
        }
        /// <summary>
        /// Objects that are not FrameworkElements are ignored.
        /// </summary>
        protected void SetDownEventTag(object uic, bool isDown)
        {
            if (uic is FrameworkElement)
            {
                AttachedMouseDownEvent4Element.SetIsMouseDown(uic as FrameworkElement, isDown);
            }
        }
        /// <summary>
        /// Returns false for anything that is not a FrameworkElement.
        /// </summary>
        protected bool IsDownKey(object uic)
        {
            if (uic is FrameworkElement)
            {
                return AttachedMouseDownEvent4Element.GetIsMouseDown(uic as FrameworkElement);
            }
            return false;
        }
        /// <summary>
        /// A PHONECALL window always shows. NORMAL and NEWFILE are held back while a call is the
        /// current level or while a notification has focus. Any other level, NONE included, returns
        /// false.
        /// </summary>
        protected bool CanbeShowThisNotify()
        {
            switch (this.ThisLevel)
            {
                case NotifyLevel.PHONECALL:
                    {
                        // 自己是电话，一定展示
                        return true;
                    }
                case NotifyLevel.NORMAL:
                case NotifyLevel.NEWFILE:
                    {
                        // 提示消息   有电话，就不展示了。
                        // 如果处于激活状态。那么也不需要展示
                        if (Slogan.ConstDefine.CurrentLevel == NotifyLevel.PHONECALL)
                        {
                            // 有电话 提示消息干扰到电话，就不提示消息
                            return false;
                        }
                        else if (ConstDefine.NotifyFocused)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                default:
                    break;
            }
            return false;
        }
        /// <summary>
        /// Closes this window with the animation centred on its middle, and NotifyStoryEnd runs
        /// when the animation finishes.
        /// </summary>
        protected void WillShowNewMessageAct(NewNotifyWillShowMessage obj)
        {
            try
            {
                AnimationWindowEx.CloseNotifyWindowWithAnimation(
                    this, (double)this.ActualWidth / 2, (double)this.ActualHeight / 2,
                    new EventHandler(NotifyStoryEnd));
            }
            catch { }
        }

        protected virtual void NotifyStoryEnd(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// A window closed with CloseDirect set leaves NotifyFocused as it is.
        /// </summary>
        protected void NotifyWindow_Closed(object sender, EventArgs e)
        {
            if (!this.CloseDirect)
                Slogan.ConstDefine.NotifyFocused = false;
            // 判断是否需要更改 当前的消息等级
            if (ConstDefine.CurrentLevel == NotifyLevel.PHONECALL)
            {
                // 有电话正在展示
                // 情况属于电话没有展示，其他消息忽略后，就会有这种情况
            }
            else
            {
                // The level returns to NONE only if the shared ticker still equals this window's
                // value, so a newer notification keeps its level.
                if (ConstDefine.NotifyTicker == CurrentTicker)
                {
                    // 说明自己结束后，真没有其他消息了
                    Slogan.ConstDefine.CurrentLevel = NotifyLevel.NONE;
                }
            }
        }
        /// <summary>
        /// Resets the countdown to 30 and stops any earlier counter first, so only one counter
        /// thread belongs to the window. The thread ticks once per second until TimeOut reaches 0,
        /// waits 0.5 s more, clears NotifyFocused and calls CalcDwonForClose; with the default
        /// value this takes about 30.5 s.
        /// </summary>
        protected void StartCounter()
        {
            TimeOut = 30;
            StopCounter();
            OnWindowCounter = new Thread(() =>
            {
                try
                {
                    while (TimeOut > 0)
                    {
                        Thread.Sleep(1000);
                        TimeOut--;
                    }
                    Thread.Sleep(500);
                    Slogan.ConstDefine.NotifyFocused = false;
                    this.CalcDwonForClose();
                }
                catch { }
            });
            // As a background thread it does not keep the process running on exit.
            OnWindowCounter.IsBackground = true;
            OnWindowCounter.Start();
        }

        /// <summary>
        /// Called from the counter thread, so the animation is queued to the window's Dispatcher
        /// instead of touching the UI directly.
        /// </summary>
        protected virtual void CalcDwonForClose()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                AnimationWindowEx.CloseNotifyWindowWithAnimation(
                    this, (double)this.ActualWidth / 2, (double)this.ActualHeight / 2,
                    new EventHandler(NotifyStoryEnd));
            }));
        }
        /// <summary>
        /// Errors from aborting the counter thread are swallowed; with no counter started, this
        /// does nothing.
        /// </summary>
        protected void StopCounter()
        {
            if (OnWindowCounter != null)
            {
                try
                {
                    OnWindowCounter.Abort();
                }
                catch { }
            }
        }

        /// <summary>
        /// Screen.FromHandle gives the monitor that holds the window, and Bounds is that monitor's
        /// full area including the taskbar, not this window's own rectangle.
        /// </summary>
        protected Rectangle GetCurrentWindowRect()
        {
            var windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(this);
            var currentHwnd = windowInteropHelper.Handle;
            var screen = System.Windows.Forms.Screen.FromHandle(currentHwnd);
            return screen.Bounds;
        }
    }


    /// <summary>
    /// Attached boolean flag, default false, that records a mouse-down state on any element without
    /// subclassing it.
    /// </summary>
    public class AttachedMouseDownEvent4Element
    {
        public static readonly DependencyProperty IsMouseDownProperty =
            DependencyProperty.RegisterAttached("IsMouseDown", typeof(bool), typeof(AttachedMouseDownEvent4Element), new FrameworkPropertyMetadata(false));
        public static bool GetIsMouseDown(DependencyObject obj)
        {
            try
            {
                // Any failure, such as a null object, returns false.
                return (bool)obj.GetValue(IsMouseDownProperty);
            }
            catch
            {
                return false;
            }
        }
        public static void SetIsMouseDown(DependencyObject obj, bool value)
        {
            // Null objects are skipped and SetValue errors are swallowed.
            if (obj != null)
            {
                try
                {
                    obj.SetValue(IsMouseDownProperty, value);
                }
                catch { }
            }
        }
    }
}
