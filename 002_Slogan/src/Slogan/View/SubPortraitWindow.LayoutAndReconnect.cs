/*
 * Handles dragging, reconnecting and switching views for one cast window, and builds that window's
 * controls in code. ESC during a drag-out sends a rollback to a window titled "DragWindow" through
 * WM_COPYDATA and then restores the window's topmost and auto-hide state. On reconnect, ShowCast
 * copies the device's Wi-Fi IP into Commonlib.Global.Strpeerip, and a background thread then runs
 * InitCastInfo4Reconnect, which needs that IP to create the native handle and socket. Meanwhile
 * ReconnectGrid swaps between loading, failure, break and return controls over ContentGrid. Those
 * controls, the saved backgrounds, CurrentHandler, StreamIsOK and ReconnectEndMessage are fields
 * shared across these handlers and threads.
 */
using CefSharp;
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Newtonsoft.Json;
using Slogan.CommManager;
using Slogan.Entity;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.View.GlobalArrange;
using Slogan.View.ViewControl;
using System;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using Application = System.Windows.Forms.Application;
using Button = System.Windows.Controls.Button;
using DataFormats = System.Windows.Forms.DataFormats;
using DragEventArgs = System.Windows.Forms.DragEventArgs;
using Rectangle = System.Drawing.Rectangle;
using Timer = System.Timers.Timer;

namespace Slogan.View
{
    /// <summary>
    /// 显示初始界面的窗体
    /// </summary>
    public partial class SubPortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        #region 消除拖拽
        /// <summary>
        /// 消除拖拽
        /// </summary>
        /// <param name="obj"></param>
        private void DragEscCancelAct(DragEnterEscCancelMessage obj)
        {
            // Any failure in sending the rollback is swallowed, so the window restore below still
            // runs. The payload is an XML-serialized MessageArgs, sent with dwData 100, and is
            // skipped when no "DragWindow" is found.
            try
            {
                //将当前拖拽出的版本状态回滚，并切换其状态栏等
                {
                    IntPtr point = FindWindow(null, "DragWindow");
                    if (point != IntPtr.Zero)
                    {
                        MessageArgs info = new MessageArgs();
                        info.arg1 = "002";
                        string xml = Commonlib.XmlHelper.Serialize<MessageArgs>(info);
                        COPYDATASTRUCT cos = new COPYDATASTRUCT();
                        cos.dwData = (IntPtr)100;
                        byte[] sarr = System.Text.Encoding.Default.GetBytes(xml);
                        int len = sarr.Length;
                        // cbData is the XML's byte count in the system default encoding plus one
                        // for a terminating null. A 40-byte string gives cbData 41.
                        cos.cbData = len + 1;
                        cos.lpdata = xml;
                        SendMessage(point, WM_COPYDATA, IntPtr.Zero, ref cos);
                    }
                }
            }
            catch { }
            // Restores the window's own state after the rollback: topmost, auto-hide, the mask
            // window and CloasAndBuild, in that order.
            Topmost = isTopMost;
            this.SetAutoHide();
            maskWindows.Hide();
            this.CloasAndBuild();
        }

        /// <summary>
        /// Same rollback message as DragEscCancelAct, but it first clears both drag flags. It does
        /// not hide maskWindows or call CloasAndBuild.
        /// </summary>
        private void DragOutCancedByESC()
        {
            ConstDefine.IsDrogTransfing = false;
            ConstDefine.IsDrog = false;
            try
            {
                //将当前拖拽出的版本状态回滚，并切换其状态栏等
                {
                    IntPtr point = FindWindow(null, "DragWindow");
                    if (point != IntPtr.Zero)
                    {
                        MessageArgs info = new MessageArgs();
                        info.arg1 = "002";
                        string xml = Commonlib.XmlHelper.Serialize<MessageArgs>(info);
                        COPYDATASTRUCT cos = new COPYDATASTRUCT();
                        cos.dwData = (IntPtr)100;
                        byte[] sarr = System.Text.Encoding.Default.GetBytes(xml);
                        int len = sarr.Length;
                        cos.cbData = len + 1;
                        cos.lpdata = xml;
                        SendMessage(point, WM_COPYDATA, IntPtr.Zero, ref cos);
                    }
                }
            }
            catch { }
            Topmost = isTopMost;
            this.SetAutoHide();
        }
        /// <summary>
        /// Reuses AutoConnectCancelAct with a new message, so this cancel ends on the same break
        /// screen and stops advertising the same way.
        /// </summary>
        private void CancelBleAct(CancelBleConnectMessage obj)
        {
            this.AutoConnectCancelAct(new AutoReConnectCancelMessage());
        }
        #endregion
        /// <summary>
        /// 最小化悬浮收到消息 才去关键
        /// </summary>
        /// <param name="obj"></param>

        #region 隐藏投屏最小化
        private void HideCastAct(HideCastMessage obj)
        {
            this.HideCastWindow();
        }

        private void HideCastWindow()
        {
            // Minimizing alone would leave a taskbar button; turning ShowInTaskbar off removes it
            // as well.
            this.WindowState = System.Windows.WindowState.Minimized;
            this.ShowInTaskbar = false;
        }
        #endregion
        #region 加载结束

        private void ConnectOkM17EndAct(ConnectOKEndM17Message obj)
        {
            // StreamIsOK is set before the thread starts, so readers see the stream as ready at
            // once.
            StreamIsOK = true;
            Thread t1 = new Thread(() =>
            {
                // Relay sessions switch back with no delay; all others wait one second first.
                if (!IsRelay)
                {
                    // 5.8 修改成 重连成功后，临时延迟 1秒后切到 投屏界面
                    System.Threading.Thread.Sleep(1000);
                }
                // BeginInvoke does not wait, so the loop below may start before ShowCatAgain has
                // run. Left-- moves the window by one pixel.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowCatAgain();
                    this.Left--;
                }), null);
                // Calls HeyCast_Mulit_WindowMoved 20 times, 20 ms apart, so the move is reported
                // for about 400 ms plus call time. An exception is logged for that pass only, and
                // the loop goes on.
                for (int i = 0; i < 20; i++)
                {
                    try
                    {
                        CurrentObj.HeyCast_Mulit_WindowMoved();
                        Thread.Sleep(20);
                    }
                    catch (Exception ex)
                    {
                        log.Error("ConnectOkM17EndAct.HeyCast_Mulit_WindowMoved.Err:" + ex.Message);
                    }
                }
            });
            t1.IsBackground = true;
            t1.Start();
        }

        #endregion

        #region 重连加载
        private void ConnectOkM17Act(ConnectOKStartM7Message obj)
        {
            // Invoke runs synchronously on the UI thread. The session is torn down unless
            // KeepConnectFirst is set, then the loading control goes into the reconnect layer.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (connectSuccess == null) { connectSuccess = new NewConnectionUserCtrl(); }
                ShowReconnect(obj.KeepConnectFirst);
                ReconnectGrid.Children.Clear();
                ReconnectGrid.Children.Add(connectSuccess);
            }));
        }

        private void InitCastInfo4Reconnect()
        {

            // A call that arrives while lockReInist is set does nothing at all, not even opening
            // the socket.
            if (!lockReInist)
            {
                lockReInist = true;
                try
                {
                // Each callback delegate is created once and kept in its field, so later
                // reconnects reuse the same instances.
                if (mulitSizeCB == null)
                {
                    mulitSizeCB = new CommSynergy.MulitGetSizeCallBack(SizeCallback);
                }
                if (mulitRotaCB == null)
                {
                    mulitRotaCB = new CommSynergy.MulitGetRotationCallBack(RotationCallback);
                }
                if (uibcDataCB == null)
                {
                    uibcDataCB = new CommSynergy.UIBCDataCallBack(UIBCDataCallback);

                }
                if (hcb == null)
                {
                    hcb = new CommSynergy.heyCastInitCallBack(HeyCastInitMethond);

                }
                log.Debug("M1-M7Log:握手之前");
                // Init runs only with a peer IP; ShowCast leaves it empty when the device has no
                // Wi-Fi IP, and then no handle is made.
                if (!String.IsNullOrEmpty(Commonlib.Global.Strpeerip))
                {
                    CurrentHandler = CommSynergy.MulitHeyCast_Mulit_Init(Commonlib.Global.Strpeerip, port, hcb, mulitSizeCB, mulitRotaCB, uibcDataCB);
                    try
                    {
                        CurrentObj.CurrentHandler = CurrentHandler;
                    }
                    catch { }
                }
                else
                {
                    log.Debug("IP is null");
                }
                }
                finally
                {
                    // The flag is cleared in finally, so an exception thrown during init does not
                    // block every later reconnect.
                    lockReInist = false;
                }
                try
                {
                    // The socket opens only when init returned a non-zero handle and the IP is
                    // still set. Any exception here is ignored.
                    if (CurrentHandler != IntPtr.Zero && !String.IsNullOrEmpty(Commonlib.Global.Strpeerip))
                        CommSynergy.HeyCast_Mulit_InitSocket(CurrentHandler, Commonlib.Global.Strpeerip, port);
                }
                catch { }
            }
        }
        private void ShowCast()
        {
            // Both the global state and ConstDefine's copy are set to RESUMING before the IP
            // lookup. They stay RESUMING even if the lookup throws.
            Commonlib.Global.ConnedState = Commonlib.ConnState.RESUMING;
            ConstDefine.ConningState = Commonlib.ConnState.RESUMING;
            try
            {
                // An exception here, for example from a null CurrentDeviceInfo, is logged and
                // leaves Strpeerip as it was.
                string nowIp = ConstDefine.CurrentDeviceInfo.Wifiip;
                {
                    if (String.IsNullOrEmpty(nowIp))
                    {
                        Commonlib.Global.Strpeerip = "";
                        log.Debug("IP is null");
                    }
                    else
                    {
                        Commonlib.Global.Strpeerip = nowIp;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }
        }

        //停止上次连接
        private void StopReconndispatcherT()
        {
            // Aborts any earlier reconnect thread so that two never run InitCastInfo4Reconnect at
            // once. An exception from Abort is ignored.
            if (ReconndispatcherT != null)
            {
                try { 
                    ReconndispatcherT.Abort();
                }
                catch { }
            }
        }

        private void AutoReconnOKAct(Slogan.Entity.ConMessage.ConnectOkMessage obj)
        {
            ShowCast();
            // The flag is cleared before the new thread starts. Another handler can then set it
            // during the 500 ms wait to cancel this attempt.
            ReconnectEndMessage = false;
            StopReconndispatcherT();
            ReconndispatcherT = new Thread(new ThreadStart(() =>
            {
                try
                {
                    // The wait is skipped only when IsRealmePhone and
                    // IsApiLevelLowerThanTarget(1200) are both true. If ReconnectEndMessage gets
                    // set during the wait, the thread resets it and returns without init.
                    if (!ConstDefine.IsRealmePhone || !ConstDefine.IsApiLevelLowerThanTarget(1200))
                    {
                        Thread.Sleep(500);
                        if (ReconnectEndMessage)
                        {
                            ReconnectEndMessage = false;
                            log.Debug("reconnect start mirro have been back!!");
                            return;
                        }
                    }
                    InitCastInfo4Reconnect();
                }
                catch { }
            }));
            ReconndispatcherT.IsBackground = true;
            ReconndispatcherT.Start();
            // The loading control is queued on the UI thread. AutoReconnecting is cleared right
            // away, before the background init has finished.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (connectSuccess == null) { connectSuccess = new NewConnectionUserCtrl(); }
                ReconnectGrid.Children.Clear();
                ReconnectGrid.Children.Add(connectSuccess);
            }), null);
            ConstDefine.AutoReconnecting = false;
        }

        private void ShowLoading()
        {
            // Touches controls directly, so it has to be called on the UI thread.
            if (connectSuccess == null) { connectSuccess = new NewConnectionUserCtrl(); }
            ReconnectGrid.Children.Clear();
            ReconnectGrid.Children.Add(connectSuccess);
            ReconnectGrid.Visibility = Visibility.Visible;
            ContentGrid.Visibility = Visibility.Hidden;
        }

        public string _sid = "";
        private void ShowReconnectFailAct(AutoReConnectTimeoutMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The fail control is created on first use and then reused, as are the loading and
                // break controls.
                if (reconnectFail == null) { reconnectFail = new ConnectionFailUserCtrl(); }
                ReconnectGrid.Children.Clear();
                ReconnectGrid.Children.Add(reconnectFail);
            }), null);
        }

        private void ShowStartBroUIAct(AutoReStartShowBroMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Unlike the other overlay controls, a new ConnectionReturnUserCtrl is built on
                // every call.
                startReconnect = new ConnectionReturnUserCtrl();
                ReconnectGrid.Children.Clear();
                ReconnectGrid.Children.Add(startReconnect);
            }), null);
        }

        #endregion
        #region 消息处理
        private void AutoConnectCancelAct(AutoReConnectCancelMessage obj)
        {
            // StopOAFAdvertise runs on a background thread so this handler does not block its
            // caller.
            Thread t1 = new Thread(new ThreadStart(()=> {
                LoadDll.GetInstance().StopOAFAdvertise(true, 0);
            }));
            t1.IsBackground = true;
            t1.Start();
            // A rotated video (VideoRotation 1) is reset to 0, and the virtual navigation is shown
            // again with the saved state and without keeping its position.
            if (VideoRotation == 1)
            {
                VideoRotation = 0;
                VirtualNavigationMessage info = new VirtualNavigationMessage();
                info.Bar_state = ConstDefine.objXNState;
                info.NotKeepPosition = true;
                this.ShowVirtualNavigationMessage(info);
            }
            #region 显示标准ui提示
            // The break control replaces whatever the reconnect layer showed.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (connectAutoBreak == null) { connectAutoBreak = new ConnectionBreakUserCtrl(); }
                ReconnectGrid.Children.Clear();
                ReconnectGrid.Children.Add(connectAutoBreak);
            }), null);

            #endregion
        }
        private void SetSwitchLoadingBG()
        {
            //现将各自的背景色变为黑色 ，loading出现后在返回，避免返出投屏画面
            this.UpdateLayout();
            {
                // Each background is saved only if nothing is saved yet, so repeated calls keep
                // the first brush. A null background is saved as black, so the restore always has
                // a brush to put back.
                if (oldWfBg == null)
                {
                    if (wfhtp.Background == null)
                    {
                        oldWfBg = new SolidColorBrush(System.Windows.Media.Colors.Black);
                    }
                    else
                    {
                        oldWfBg = wfhtp.Background;
                    }

                }
                if (contentOldBg == null)
                {
                    if (ContentGrid.Background == null)
                    {
                        contentOldBg = new SolidColorBrush(System.Windows.Media.Colors.Black);
                    }
                    else
                    {
                        contentOldBg = ContentGrid.Background;
                    }
                }

                if (maincontentBg == null)
                {
                    if (GridMain.Background == null)
                    {
                        maincontentBg = new SolidColorBrush(System.Windows.Media.Colors.Black);
                    }
                    else
                    {
                        maincontentBg = GridMain.Background;
                    }
                }
                   
                // FindResource throws if "globalBackground" cannot be found. SPGrid's own old
                // background is not saved; ResetSwitchLoadingBG gives it GridMain's.
                ContentGrid.Background = this.FindResource("globalBackground") as System.Windows.Media.Brush;
                wfhtp.Background = this.FindResource("globalBackground") as System.Windows.Media.Brush;
                GridMain.Background = this.FindResource("globalBackground") as System.Windows.Media.Brush;
                SPGrid.Background = this.FindResource("globalBackground") as System.Windows.Media.Brush;
            }
            this.UpdateLayout();
        }  
        private void ShowSwitchLoading()
        {
            // The loading layer is made visible before the video host and content are hidden, so
            // the video never shows through the gap.
            if (connectSuccess == null) { connectSuccess = new NewConnectionUserCtrl(); }
            ReconnectGrid.Children.Clear();
            ReconnectGrid.Children.Add(connectSuccess);
            this.UpdateLayout();
            //loading层先出来
            ReconnectGrid.Visibility = Visibility.Visible;
            
            // This sleep blocks the calling thread for 50 ms between showing the overlay and
            // hiding the content.
            Thread.Sleep(50);

            wfhtp.Visibility = Visibility.Hidden;
            ContentGrid.Visibility = Visibility.Hidden;
        }

        private void ResetSwitchLoadingBG()
        {
            // Each brush is restored only if one was saved, then the field is nulled so the next
            // SetSwitchLoadingBG saves fresh values.
            if (oldWfBg != null)
            {
                wfhtp.Background = oldWfBg;
            }
            oldWfBg = null;
            if (contentOldBg != null)
            {
                ContentGrid.Background = contentOldBg;
            }
            contentOldBg = null;
            if (maincontentBg != null)
            {
                GridMain.Background = maincontentBg;
                // SPGrid receives GridMain's saved brush, because its own was never stored.
                SPGrid.Background = maincontentBg;
            }
            maincontentBg = null;
            this.UpdateLayout();
        }

        private void ShowSwitchCatAgain()
        {
            // Reverses ShowSwitchLoading: backgrounds come back before the overlay is hidden and
            // the content and video host are shown again.
            ResetSwitchLoadingBG();
            this.UpdateLayout();
            ReconnectGrid.Visibility = Visibility.Hidden;
            
            ContentGrid.Visibility = Visibility.Visible;
            wfhtp.Visibility = Visibility.Visible;
            SetInputFocus();
        }

        /// <summary>
        /// 方法表示连接成功后 ，重新回到投屏界面
        /// </summary>
        private void ShowCatAgain()
        {
            // Unlike ShowSwitchCatAgain, this leaves backgrounds and wfhtp visibility as they are.
            ReconnectGrid.Visibility = Visibility.Hidden;
          
            ContentGrid.Visibility = Visibility.Visible;
            SetInputFocus();
        }

        /// <summary>
        /// 有可能拖动窗口时断线未断开对方线程
        /// </summary>
        /// <param name="keepconnect"></param>
        private void ShowReconnect(bool keepconnect = false)
        {
            // Unless keepconnect is set, the retry thread stops and playback is shut down on a
            // background thread. Mode 1 plus closing UIBC is used only when relaying with this as
            // the only window and no CaseWindow; every other case uses mode 0. CurrentHandler is
            // then zeroed.
            StreamIsOK = false;
            if(!keepconnect)
            {
                StopRetryConnectThread();
                //关闭显示与退出异步
                Thread t2 = new Thread(new ThreadStart(() =>
                {
                    if (IsRelay && ConstDefine.subPortraitWindowslist.Count == 1 && ConstDefine.CaseWindow == null)
                    {//多端转投
                        CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(1);
                        CurrentObj.HeyCast_Mulit_CloseUibc();
                    }
                    else
                    {
                        CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(0);
                    }
                    CurrentObj.MulitHeyCast_Close_Mulit();
                    CurrentHandler = IntPtr.Zero;
                    try
                    {
                        CurrentObj.CurrentHandler = IntPtr.Zero;
                    }
                    catch { }
                }));
                t2.IsBackground = true;
                t2.Start();
            }
            // The play flags and overlay change at once, without waiting for the teardown thread.
            isplay = false;
            CurrentObj.IsPlaying = false;
            ReconnectGrid.Visibility = Visibility.Visible;
            ContentGrid.Visibility = Visibility.Hidden;
        }

        #region 方案二
        /// <summary>
        /// 设置窗口位置并显示
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        public void SetLocation(double left,double top)
        {
            // Runs through the dispatcher so any thread can call it. maxLeft and maxTop record the
            // position that is applied.
            this.Dispatcher.BeginInvoke(new Action(() => {
                maxLeft = left;
                this.Left = left;
                maxTop = top;
                this.Top = top;
                this.Show();
            }), null);
        }
        #endregion
        #endregion

        #region 界面布局
        /// <summary>
        /// 创建窗体界面元素并挂接事件
        /// </summary>
        public void InitializeComponent()
        {
            WinScreen = this;

            GridMain = new Grid();
            SPGrid = new Grid();
            ContentMenuGrid = new Grid();

            //投屏内容区
            ContentGrid = new Grid();
            ContentGrid.MouseLeftButtonDown += ContentGrid_MouseLeftButtonDown;
            ContentGrid.MouseLeftButtonUp += ContentGrid_MouseLeftButtonUp;
            ContentGrid.MouseRightButtonDown += ContentGrid_MouseRightButtonDown;
            ContentGrid.MouseWheel += ContentGrid_MouseWheel;
            ContentGrid.MouseMove += ContentGrid_MouseMove;
            ContentGrid.MouseEnter += ContentGrid_MouseEnter;
            ContentGrid.MouseLeave += ContentGrid_MouseLeave;

            PhoneInput = new TextBox();
            PhoneInput.PreviewKeyDown += PhoneInput2_PreviewKeyDown;
            PhoneInput.PreviewKeyUp += PhoneInput_PreviewKeyUp;
            PhoneInput.PreviewTextInput += PhoneInput2_PreviewTextInput;
            ContentGrid.Children.Add(PhoneInput);

            InputPopup = new PopupEx();
            TBRoot = new Grid();
            InputLabel = new TextBlock();
            TBRoot.Children.Add(InputLabel);
            InputPopup.Child = TBRoot;
            ContentGrid.Children.Add(InputPopup);

            wfhtp = new WindowsFormsHost();
            VideoCtrl1 = new System.Windows.Forms.PictureBox();
            VideoCtrl1.MouseDown += VideoCtrl1_MouseDown;
            VideoCtrl1.MouseUp += VideoCtrl1_MouseUp;
            VideoCtrl1.MouseWheel += VideoCtrl1_MouseWheel;
            VideoCtrl1.MouseMove += VideoCtrl1_MouseMove;
            VideoCtrl1.MouseLeave += VideoCtrl1_MouseLeave;
            VideoCtrl1.MouseEnter += VideoCtrl1_MouseEnter;
            wfhtp.Child = VideoCtrl1;
            ContentGrid.Children.Add(wfhtp);
            ContentMenuGrid.Children.Add(ContentGrid);

            //右侧导航菜单
            RightMenu = new WindowsFormsHost();
            RightMenu.MouseEnter += RightMenu_MouseEnter;
            RightMenu.MouseMove += RightMenu_MouseMove;
            RightMenu.MouseLeave += RightMenu_MouseLea;
            RightMenuIn = new ElementHost();
            HpBottmGrid = new Grid();
            HpBottmGrid.MouseEnter += RightMenu_MouseEnter;
            HpBottmGrid.MouseMove += RightMenu_MouseMove;
            HpBottmGrid.MouseLeave += RightMenu_MouseLea;
            HpImCastNaBack = new System.Windows.Controls.Image();
            AddColumn(HpBottmGrid, CreateNaviGrid(HpImCastNaBack, ImCastNaBack_MouseLeftButtonDown, ImCastNaBack_MouseLeftButtonUp, Grid_MouseEnter_H, Grid_MouseLeave_H), GridLength.Auto);
            HpImCastNaMain = new System.Windows.Controls.Image();
            AddColumn(HpBottmGrid, CreateNaviGrid(HpImCastNaMain, ImCastNaMain_MouseLeftButtonDown, ImCastNaMain_MouseLeftButtonUp, Grid_MouseEnter_H, Grid_MouseLeave_H), GridLength.Auto);
            HpImCastNaApp = new System.Windows.Controls.Image();
            AddColumn(HpBottmGrid, CreateNaviGrid(HpImCastNaApp, ImCastNaApp_MouseLeftButtonDown, ImCastNaApp_MouseLeftButtonUp, Grid_MouseEnter_H, Grid_MouseLeave_H), GridLength.Auto);
            RightMenuIn.Child = HpBottmGrid;
            RightMenu.Child = RightMenuIn;
            ContentMenuGrid.Children.Add(RightMenu);

            //顶部菜单
            TopMenu = new WindowsFormsHost();
            TopMenu.MouseEnter += TopMenu_MouseEnter;
            TopMenu.MouseMove += TopMenu_MouseMove;
            TopMenu.MouseLeave += TopMenu_MouseLea;
            TopMenuIn = new ElementHost();
            TopMenuInTopGrid = new Grid();
            TopMenuInTopGrid.MouseEnter += TopMenu_MouseEnter;
            TopMenuInTopGrid.MouseLeave += TopMenu_MouseLea;
            TopMenuInTopGrid.MouseMove += TopMenu_MouseMove;
            TopMenuInImKeep = new System.Windows.Controls.Image();
            AddColumn(TopMenuInTopGrid, TopMenuInImKeep, GridLength.Auto);
            TopMenuInTxtAppName = new TextBlock();
            AddColumn(TopMenuInTopGrid, TopMenuInTxtAppName, new GridLength(1, GridUnitType.Star));
            TopMenuInMinWin = new Grid();
            TopMenuInImMin = new System.Windows.Controls.Image();
            // The title-bar images start as their mouse-leave handlers set them, so that they have a size and take the mouse.
            TopMenuInImMin.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastMin.png"));
            TopMenuInMinWin.Children.Add(TopMenuInImMin);
            HookMinWin(TopMenuInMinWin);
            AddColumn(TopMenuInTopGrid, TopMenuInMinWin, GridLength.Auto);
            TopMenuInMaxWin = new Grid();
            TopMenuInImmax = new System.Windows.Controls.Image();
            TopMenuInImmax.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastMax.png"));
            TopMenuInMaxWin.Children.Add(TopMenuInImmax);
            HookMaxWin(TopMenuInMaxWin);
            AddColumn(TopMenuInTopGrid, TopMenuInMaxWin, GridLength.Auto);
            TopMenuInGrColse = new Grid();
            TopMenuInImColse = new System.Windows.Controls.Image();
            TopMenuInImColse.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastColse.png"));
            TopMenuInGrColse.Children.Add(TopMenuInImColse);
            HookCloseWin(TopMenuInGrColse);
            AddColumn(TopMenuInTopGrid, TopMenuInGrColse, GridLength.Auto);
            TopMenuIn.Child = TopMenuInTopGrid;
            TopMenu.Child = TopMenuIn;
            ContentMenuGrid.Children.Add(TopMenu);
            SPGrid.Children.Add(ContentMenuGrid);

            BackgroundBG = new Grid();
            txtbox = new TextBlock();
            BackgroundBG.Children.Add(txtbox);
            SPGrid.Children.Add(BackgroundBG);

            //标题栏
            TopGrid = new Grid();
            TopGrid.VerticalAlignment = VerticalAlignment.Top;
            TopGrid.MouseEnter += TopGrid_MouseEnter;
            TopGrid.MouseLeave += TopGrid_MouseLeave;
            TopGrid.MouseMove += TopGrid_MouseMove;
            ImKeep = new System.Windows.Controls.Image();
            AddColumn(TopGrid, ImKeep, GridLength.Auto);
            TxtAppName = new TextBlock();
            AddColumn(TopGrid, TxtAppName, new GridLength(1, GridUnitType.Star));
            MinWin = new Grid();
            ImMin = new System.Windows.Controls.Image();
            ImMin.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastMin.png"));
            MinWin.Children.Add(ImMin);
            HookMinWin(MinWin);
            AddColumn(TopGrid, MinWin, GridLength.Auto);
            MaxWin = new Grid();
            Immax = new System.Windows.Controls.Image();
            Immax.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastMax.png"));
            MaxWin.Children.Add(Immax);
            HookMaxWin(MaxWin);
            AddColumn(TopGrid, MaxWin, GridLength.Auto);
            GrColse = new Grid();
            ImColse = new System.Windows.Controls.Image();
            ImColse.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastColse.png"));
            GrColse.Children.Add(ImColse);
            HookCloseWin(GrColse);
            AddColumn(TopGrid, GrColse, GridLength.Auto);
            SPGrid.Children.Add(TopGrid);

            //底部导航栏
            BottomGrid = new Grid();
            BottomGrid.VerticalAlignment = VerticalAlignment.Bottom;
            BottomGrid.MouseMove += BottomGrid_MouseMove;
            ImCastNaApp = new System.Windows.Controls.Image();
            AddColumn(BottomGrid, CreateNaviGrid(ImCastNaApp, ImCastNaApp_MouseLeftButtonDown, ImCastNaApp_MouseLeftButtonUp, Grid_MouseEnter, Grid_MouseLeave), new GridLength(1, GridUnitType.Star));
            ImCastNaMain = new System.Windows.Controls.Image();
            AddColumn(BottomGrid, CreateNaviGrid(ImCastNaMain, ImCastNaMain_MouseLeftButtonDown, ImCastNaMain_MouseLeftButtonUp, Grid_MouseEnter, Grid_MouseLeave), new GridLength(1, GridUnitType.Star));
            ImCastNaBack = new System.Windows.Controls.Image();
            AddColumn(BottomGrid, CreateNaviGrid(ImCastNaBack, ImCastNaBack_MouseLeftButtonDown, ImCastNaBack_MouseLeftButtonUp, Grid_MouseEnter, Grid_MouseLeave), new GridLength(1, GridUnitType.Star));
            SPGrid.Children.Add(BottomGrid);

            BottomGridMask = new Grid();
            BottomGridMask.VerticalAlignment = VerticalAlignment.Bottom;
            SPGrid.Children.Add(BottomGridMask);
            GridMain.Children.Add(SPGrid);

            ReconnectGrid = new Grid();
            GridMain.Children.Add(ReconnectGrid);
            DragFile = new System.Windows.Controls.Image();
            GridMain.Children.Add(DragFile);
            MaskGrid = new Grid();
            GridMain.Children.Add(MaskGrid);

            this.Content = GridMain;

            // The window's own events: life cycle, keys to the phone, double-click on the title
            // bar and dragging the window.
            Loaded += PortraitWindow_Loaded;
            Unloaded += PortraitWindow_Unloaded;
            Activated += PortraitWindow_Activated;
            Deactivated += PortraitWindow_Deactivated;
            StateChanged += PortraitWindow_StateChanged;
            Closing += PortraitWindow_Closing;
            Closed += PortraitWindow_Closed;
            KeyDown += WinScreen_KeyDown;
            KeyUp += WinScreen_KeyUp;
            MouseDoubleClick += WinScreen_MouseDoubleClick;
            MouseMove += Window_MouseMove;
        }

        private Grid CreateNaviGrid(System.Windows.Controls.Image icon, System.Windows.Input.MouseButtonEventHandler down, System.Windows.Input.MouseButtonEventHandler up, System.Windows.Input.MouseEventHandler enter, System.Windows.Input.MouseEventHandler leave)
        {
            // Transparent, as the mouse-leave handler sets it, so that the cell takes the mouse from the start.
            Grid grid = new Grid() { Background = System.Windows.Media.Brushes.Transparent };
            // Handlers attach to the grid, not the image, so the whole transparent cell responds
            // to the mouse.
            grid.Children.Add(icon);
            grid.MouseLeftButtonDown += down;
            grid.MouseLeftButtonUp += up;
            grid.MouseEnter += enter;
            grid.MouseLeave += leave;
            return grid;
        }

        private void AddColumn(Grid parent, UIElement child, GridLength width)
        {
            // Each call adds a column and places the child in it, so call order fixes
            // left-to-right order. A third call puts its child in column 2.
            parent.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
            Grid.SetColumn(child, parent.ColumnDefinitions.Count - 1);
            parent.Children.Add(child);
        }

        /// <summary>
        /// Title bar and top menu buttons are wired through these hooks, so both copies share the
        /// same handlers, and all three buttons share Grid_MouseMove.
        /// </summary>
        private void HookMinWin(Grid grid)
        {
            grid.MouseLeftButtonDown += ImMin_MouseLeftButtonDown;
            grid.MouseLeftButtonUp += Grid_MouseLeftButtonUp_1;
            grid.MouseEnter += Grid_MouseEnter2;
            grid.MouseLeave += Grid_MouseLeave2;
            grid.MouseMove += Grid_MouseMove;
        }

        private void HookMaxWin(Grid grid)
        {
            grid.MouseLeftButtonDown += Immax_MouseLeftButtonDown;
            grid.MouseLeftButtonUp += Grid_MouseLeftButtonUp_2;
            grid.MouseEnter += Grid_MouseEnter3;
            grid.MouseLeave += Grid_MouseLeave3;
            grid.MouseMove += Grid_MouseMove;
        }

        private void HookCloseWin(Grid grid)
        {
            grid.MouseLeftButtonDown += ImColse_MouseLeftButtonDown;
            grid.MouseLeftButtonUp += Grid_MouseLeftButtonUp_3;
            grid.MouseEnter += Grid_MouseEnter4;
            grid.MouseLeave += Grid_MouseLeave4;
            grid.MouseMove += Grid_MouseMove;
        }
        #endregion
    }
}
