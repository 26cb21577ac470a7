/*
 * Shows a clipboard-sync banner. The static entry point builds the window on the UI thread, and
 * the constructor fills in localized text and subscribes to the broadcast close message. The
 * Loaded handler either closes the window at once, when the base class refuses it, or announces
 * it, records it as the current notice in ConstDefine and starts a worker loop that closes it
 * after a 5-second pass without pointer focus. Mouse handlers let the user drag the banner
 * sideways to dismiss it or tap it to close, and isFouse is the flag shared between those handlers
 * and the timeout loop.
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
    /// PopCutboardWindow.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class PopCutboardWindow : BaseWindow
    {
        /// <summary>
        /// Backing field for the bound title text; the property setter raises change notification
        /// through the base class so XAML bindings refresh.
        /// </summary>
        private string _fileResultName = "";
        private CutboardMessage _fileResult = null;

        /// <summary>
        /// Set true by pointer movement over the grid and false on mouse leave; the worker loop
        /// reads it after each 5-second sleep and closes the banner only while it is false.
        /// </summary>
        public bool isFouse = false;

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
        /// Stays null until Loaded runs, so a CloseFileTranPop message arriving earlier is ignored.
        /// </summary>
        PopCutboardWindow self = null;
        public PopCutboardWindow(CutboardMessage cm)
        {
            try
            {
                InitializeComponent();

                this.ThisLevel = NotifyLevel.NORMAL;
                
                // InitVew runs before the Loaded, Unloaded and Closed handlers are attached; the
                // parameterless constructor below attaches none of them.
                InitVew();
                this.Loaded += new RoutedEventHandler(NotificationWindow_Loaded);
                this.Unloaded += PopCutboardWindow_Unloaded;
                this.Closed += new EventHandler(NotifyWindow_Closed);
            }
            catch
            {

            }
        }

        private void PopCutboardWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes every Messenger registration this window made (close message, new-notice
            // announcement and the CloseNoticeMsg token), so a closed banner stops reacting to
            // broadcasts.
            Messenger.Default.Unregister(this);
        }

        public PopCutboardWindow()
        {
            InitializeComponent();
            this.ThisLevel = NotifyLevel.NORMAL;
        }

        /// <summary>
        /// Receiver of CutboardMessage (LoadDll, when the phone's clipboard reaches the PC): shows this banner.
        /// </summary>
        public static void ShowCutboardPop(CutboardMessage cm)
        {
            // Invoke runs the construction synchronously on the application's UI thread, where WPF
            // windows must be created even when the message arrives on another thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    new PopCutboardWindow(cm).Show();
                }
                catch (Exception ex)
                {
                    log.Error("PopCutboardWindow.ShowCutboardPop:" + ex.Message);
                }
            }));
        }

        #region InitVew
        private void InitVew()
        {
            try
            {
                fileResultName = LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT");
                FileName.Text = LANBETECMethod.GetLanguageText("AsyncCutboard_Success");
                MessageText.Text = LANBETECMethod.GetLanguageText("AsyncCutboard_Success2");
                // Every window subscribed to CloseFileTranPop receives this broadcast, not only
                // the one whose button or drag sent it.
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
                    // The action that actually closes the window is handed to NoticeManager rather
                    // than called here.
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

        #region NotificationWindow_Loaded➕️
        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // If the base class rejects this notice, the window is closed right after loading,
            // with CloseDirect set first.
            if (!CanbeShowThisNotify())
            {
                CloseDirect = true;
                Close();
            }
            else
            {
                // Announces the new notice before subscribing to that announcement, so other open
                // notices receive it but this window misses its own.
                Messenger.Default.Send<NewNotifyWillShowMessage>(new NewNotifyWillShowMessage());
                Messenger.Default.Register<NewNotifyWillShowMessage>(this, WillShowNewMessageAct);
                //关闭通知框
                Messenger.Default.Register<string>(this, "CloseNoticeMsg", CloseWindow);

                // Records this window's level and a tick timestamp in shared static fields,
                // marking it as the most recent notice.
                ConstDefine.CurrentLevel = this.ThisLevel;
                this.CurrentTicker = DateTime.Now.Ticks;
                ConstDefine.NotifyTicker = this.CurrentTicker;

                // ORing WS_EX_TOOLWINDOW into the existing extended styles keeps the others and
                // hides the banner from the taskbar and Alt+Tab; the handle is only available once
                // the window has loaded.
                var hwnd = new WindowInteropHelper(this).Handle;
                SetWindowLong(hwnd, GWL_EXSTYLE,
                 GetWindowLong(hwnd, GWL_EXSTYLE) | WS_EX_TOOLWINDOW);

                try
                {
                    self = this;
                    if (self != null)
                    {
                        NoticeManager.Instance.DirectShowNotice(this, null);
                        bool showPop = true;
                        // If the window is closed some other way, this ends the loop after its
                        // current 5-second sleep.
                        this.Closed += (s, args) => showPop = false;
                        // Example: a banner never hovered is closed at the first check, about 5 s
                        // after loading; if the pointer moved over it and stays, the check repeats
                        // every 5 s until a mouse leave clears isFouse.
                        Task.Run(() =>
                        {
                            while (showPop)
                            {
                                Thread.Sleep(5000);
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
                // Stores the pointer position minus the current translation so the banner follows
                // the pointer without jumping; e.g. pointer at 300 with X already 40 gives
                // startPosition.X 260.
                Point relativePos = e.GetPosition(this.Parent as UIElement);
                TranslateTransform transform = (panel.RenderTransform as TranslateTransform);
                startPosition.X = relativePos.X - transform.X;

                // Capture keeps move and up events coming to this panel even if the pointer leaves
                // it mid-drag.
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

                    // A release less than 200 from the start in either direction snaps back to 0.
                    // An unmoved press (X exactly 0) counts as a tap and broadcasts the close
                    // message, and 200 or more closes directly. E.g. press at 300 and release at
                    // 450 gives 150, which snaps back; release at 550 gives 250, which closes.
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
                // Any movement over the grid marks the banner as focused, holding off the timeout
                // loop.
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
            isFouse = false;//鼠标离开通知弹框
            // With isFouse cleared, the next 5-second pass of the timeout loop closes the banner;
            // the close icon is hidden as well.
            ImageCLoseUp.Visibility = Visibility.Hidden;
            ConstDefine.NotifyFocused = false;
            base.StopCounter();
        }
        #endregion

        #region CutboardNotify_MouseEnter鼠标进入 倒计时
        private void CutboardNotify_MouseEnter(object sender, MouseEventArgs e)
        {
            // Sets the shared focus flag and starts the base countdown; isFouse itself is set only
            // by MouseMove.
            ConstDefine.NotifyFocused = true;
            base.StartCounter();
        }
        #endregion

        #region 关闭通知弹框➕️
        private void CloseWindow(string key)
        {
            try
            {
                // Acts only on the "Notice_All" and "Notice_ClipBoardFirst" keys sent with the
                // CloseNoticeMsg token.
                if (key != "Notice_All" && key != "Notice_ClipBoardFirst") return;
                // Runs the close on this window's dispatcher, as the string message may come from
                // any thread.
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
                log.Debug("PopCutboardWindow.CloseWindow.Err:" + ex.Message);
            }
        }
        #endregion


        #region Win32 窗口样式
        /// <summary>
        /// Index of the extended window style for GetWindowLong and SetWindowLong.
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
