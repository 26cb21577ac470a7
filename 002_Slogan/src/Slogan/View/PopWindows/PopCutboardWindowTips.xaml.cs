/*
 * Shows a clipboard tip banner whose lifecycle matches the clipboard-sync banner. One localized
 * text is set in the constructor, and Loaded either closes the window at once or announces it,
 * records it as the current notice and starts a worker loop that closes it after a 5-second pass
 * without pointer focus. It also closes on the broadcast CloseFileTranPop message and on the
 * CloseNoticeMsg keys "Notice_All" and "Notice_ClipBoard". Dragging sideways by 200 or more closes
 * it, shorter drags snap back, and Unloaded drops all its Messenger subscriptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Slogan.Entity.Message;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Commonlib;
using System.Threading.Tasks;
using System.Threading;
namespace Slogan.View.PopWindows
{
    /// <summary>
    /// PopCutboardWindowTips.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class PopCutboardWindowTips : BaseWindow
    {
        private string _fileResultName = "";
        private CutboardMessage _fileResult = null;

        /// <summary>
        /// Shared between the UI handlers and the timeout loop: MouseMove sets it, mouse leave
        /// clears it, and the loop reads it after each 5-second sleep.
        /// </summary>
        public bool isFouse = false;

        /// <summary>
        /// Title text property that notifies bindings through the base class on every set.
        /// </summary>
        public string fileResultName
        {
            get { return _fileResultName; }
            set { _fileResultName = value; base.NotifyPropertyChanged("fileResultName"); }
        }

        public CutboardMessage fileResult
        {
            get { return _fileResult; }
            set { _fileResult = value; base.NotifyPropertyChanged("fileResult"); }
        }
        //定义静态的日志对象
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(FileTransferPop));
        /// <summary>
        /// Assigned only in the Loaded handler; until then CloseFileTranPop does nothing.
        /// </summary>
        PopCutboardWindowTips self = null;
        public PopCutboardWindowTips(CutboardMessageTips cm)
        {
            try
            {
                InitializeComponent();

                this.ThisLevel = NotifyLevel.NORMAL;
                
                // Handlers are attached after InitVew; the parameterless constructor below
                // attaches none of them and leaves ThisLevel unset.
                InitVew();
                this.Loaded += new RoutedEventHandler(NotificationWindow_Loaded);
                this.Unloaded += PopCutboardWindowTips_Unloaded;
                this.Closed += new EventHandler(NotifyWindow_Closed);
            }
            catch
            {

            }
        }

        private void PopCutboardWindowTips_Unloaded(object sender, RoutedEventArgs e)
        {
            // One Unregister call removes every subscription this window holds, so messages sent
            // after unloading no longer reach it.
            Messenger.Default.Unregister(this);
        }

        public PopCutboardWindowTips()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Receiver of CutboardMessageTips (LoadDll, when the phone's clipboard reaches the PC): shows this banner.
        /// </summary>
        public static void ShowCutboardTipsPop(CutboardMessageTips cm)
        {
            // Synchronous Invoke on the application dispatcher creates the window on the UI
            // thread, and Show has returned before this method does.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    new PopCutboardWindowTips(cm).Show();
                }
                catch (Exception ex)
                {
                    log.Error("PopCutboardWindowTips.ShowCutboardTipsPop:" + ex.Message);
                }
            }));
        }

        #region InitVew
        private void InitVew()
        {
            try
            {
                TisContent.Text = LANBETECMethod.GetLanguageText("NEWSTRING_0012");
                // The close message is broadcast, so every subscribed banner handles it.
                Messenger.Default.Register<CloseFileTranPop>(this, CloseFileTranPop);
            }
            catch
            {
            }
        }
        #endregion

        #region CloseFileTranPop
        private void CloseFileTranPop(CloseFileTranPop obj)
        {
            try
            {
                if (self != null)
                {
                    // NoticeManager is given the action that closes the window instead of closing
                    // it here.
                    NoticeManager.Instance.DirectCloseNotice(this, new Action(() =>
                    {
                        self.Close();
                    }));
                }
            }
            catch
            {

            }
        }
        #endregion

        #region 关闭通知弹框➕️
        private void CloseWindow(string key)
        {
            try
            {
                // The key selects which notices close; this one answers "Notice_All" and
                // "Notice_ClipBoard".
                if (key != "Notice_All" && key != "Notice_ClipBoard") return;
                // Marshals to the window's own thread, as the message can be sent from another
                // thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    NoticeManager.Instance.DirectCloseNotice(this, new Action(() =>
                    {
                        this.Close();
                    }));
                }));
            }
            catch (Exception ex)
            {
                log.Debug("PopCutboardWindowTips.CloseWindow.Err:" + ex.Message);
            }
        }
        #endregion

        #region NotificationWindow_Loaded➕️
        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A notice the base class refuses is closed as soon as it loads, with CloseDirect set
            // beforehand.
            if (!CanbeShowThisNotify())
            {
                CloseDirect = true;
                Close();
            }
            else
            {
                // Sending before registering means other open notices hear about this one while
                // this window misses its own announcement.
                Messenger.Default.Send<NewNotifyWillShowMessage>(new NewNotifyWillShowMessage());
                Messenger.Default.Register<NewNotifyWillShowMessage>(this, WillShowNewMessageAct);
                //关闭通知框
                Messenger.Default.Register<string>(this, "CloseNoticeMsg", CloseWindow);

                // Shared static state: the current level and a tick timestamp identify this window
                // as the latest notice.
                ConstDefine.CurrentLevel = this.ThisLevel;
                this.CurrentTicker = DateTime.Now.Ticks;
                ConstDefine.NotifyTicker = this.CurrentTicker;

                var hwnd = new WindowInteropHelper(this).Handle;
                // ORing the current extended style with WS_EX_TOOLWINDOW adds the tool-window bit
                // without clearing others, keeping the banner off the taskbar and Alt+Tab.
                SetWindowLong(hwnd, GWL_EXSTYLE,
                 GetWindowLong(hwnd, GWL_EXSTYLE) | WS_EX_TOOLWINDOW);

                try
                {
                    self = this;
                    if (self != null)
                    {
                        NoticeManager.Instance.DirectShowNotice(this, null);
                        bool showPop = true;
                        // If the window closes first, this clears the flag so the worker loop
                        // stops after its current sleep.
                        this.Closed += (closedSender, closedArgs) => showPop = false;
                        // Worker-thread countdown: each pass sleeps 5 s, then, if the pointer is
                        // not over the banner, asks NoticeManager to close it and ends the loop;
                        // while it is focused, the loop waits another 5 s.
                        Task.Run(() =>
                        {
                            while (showPop)
                            {
                                Thread.Sleep(5000);
                                //如果鼠标没有聚焦在通知框上,通知框才消失
                                if (!isFouse)
                                {
                                    NoticeManager.Instance.DirectCloseNotice(this, new Action(() =>
                                    {
                                        self.Close();
                                    }));
                                    showPop = false;
                                }
                            }
                        });
                    }
                    else
                    {
                        log.Info("剪贴板横幅通知self is null");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("剪贴板横幅通知时：" + ex.ToString());
                }
            }
        }
        #endregion

        protected override void NotifyStoryEnd(object sender, EventArgs e)
        {
            Close();
        }


        #region 移动事件
        private void grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //鼠标左键按下标识为true
                isGragging = true;

                UIElement panel = sender as UIElement;
                // Keeps the pointer-to-translation offset; e.g. pointer at 120 with translation 0
                // gives 120, so later moves set X to the distance dragged.
                Point relativePos = e.GetPosition(this.Parent as UIElement);
                TranslateTransform transform = (panel.RenderTransform as TranslateTransform);
                startPosition.X = relativePos.X - transform.X;

                // Capturing the mouse keeps the drag events on this panel when the pointer leaves
                // it.
                panel.CaptureMouse();
            }
            catch
            {
            }
        }

        private void grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                UIElement panel = sender as UIElement;
                if (isGragging == true && panel != null)
                {
                    Point relativePos = e.GetPosition(this.Parent as UIElement);
                    TranslateTransform transform = (panel.RenderTransform as TranslateTransform);
                    transform.X = relativePos.X - startPosition.X;

                    // X between 0 and 200 or between -200 and 0 snaps back; X exactly 0 means the
                    // press did not move and is a tap that broadcasts the close message; a
                    // magnitude of 200 or more closes the window. E.g. press at 120 and release at
                    // -100 gives -220, which closes.
                    if (transform.X < 200 && transform.X > 0)
                    {
                        transform.X = 0;
                    }
                    else if (transform.X < 0 && transform.X > -200)
                    {
                        transform.X = 0;
                    }
                    else if (transform.X == 0)
                    {
                        Messenger.Default.Send<CloseFileTranPop>(new CloseFileTranPop());
                    }
                    else
                    {
                        Close();
                    }
                }
                isGragging = false;
                // Releases the capture taken on press so other elements receive mouse input again.
                panel.ReleaseMouseCapture();
            }
            catch
            {
            }
        }
        private void grid_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Moving over the grid marks the banner as focused so the timeout loop leaves it
                // open.
                isFouse = true;
                UIElement panel = sender as UIElement;
                if (isGragging == true && panel != null)
                {
                    Point relativePos = e.GetPosition(this.Parent as UIElement);
                    TranslateTransform transform = (panel.RenderTransform as TranslateTransform);
                    transform.X = relativePos.X - startPosition.X;
                }
            }
            catch
            {
            }
        }
        //滑到右边消失
        private bool isGragging = false;//mouse left button has press
        private Point startPosition = new Point();
        #endregion

        #region FileClose_Click
        private void FileClose_Click(object sender, MouseButtonEventArgs e)
        {
            Messenger.Default.Send<CloseFileTranPop>(new CloseFileTranPop());
        }
        #endregion

        #region 鼠标离开
        private void WinMouse_leave(object sender, MouseEventArgs e)
        {
            // Clearing the flag lets the next pass of the timeout loop close the banner; no close
            // icon is hidden here.
            isFouse = false;//鼠标离开通知弹框
            ConstDefine.NotifyFocused = false;
            base.StopCounter();
        }
        #endregion

        #region CutboardNotify_MouseEnter鼠标进入 倒计时
        private void CutboardNotifyS_MouseEnter(object sender, MouseEventArgs e)
        {
            // Sets the shared focus flag and starts the base class countdown; isFouse is set only
            // by MouseMove.
            ConstDefine.NotifyFocused = true;
            base.StartCounter();
        }
        #endregion


        #region Win32 窗口样式
        /// <summary>
        /// GetWindowLong and SetWindowLong index for the extended window style.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        private const uint WS_EX_TOOLWINDOW = 0x80;

        [DllImport("User32.dll", EntryPoint = "SetWindowLong")]
        public static extern void SetWindowLong(IntPtr handle, int oldStyle, uint newStyle);
        
        [DllImport("User32.dll", EntryPoint = "GetWindowLong")]
        public static extern uint GetWindowLong(IntPtr handle, int oldStyle);
        #endregion
    }
}
