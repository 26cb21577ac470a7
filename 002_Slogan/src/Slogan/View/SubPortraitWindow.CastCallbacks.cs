/*
 * Handles files dragged onto the cast window and the callbacks that drive a screen-cast session.
 * When files are dragged in, a mask overlay is placed over the window and the first file path goes
 * to a separate drag-icon helper: the helper process is started if no "DragWindow" exists,
 * otherwise it is sent WM_COPYDATA messages, and a toast chosen by the phone app in front is
 * shown. Casting starts in InitCastInfo, which passes the init, size, rotation and UIBC delegates
 * to the native init call. The init callback then gets a teardown notice, a stream-arrived notice
 * or the stream URL; the URL starts playback on a foreground thread under ffplayLocker. At the
 * same time CheckConnectTimeout waits about 7.5 seconds for ReceivedStream, and if it is still
 * false it quits the player and calls InitCastInfo4Reconnect, while SizeCallback and
 * RotationCallback update VideoRotation and the sizes that the auto-hide timers and layout read.
 */
namespace Slogan.View
{
    using Commonlib;
    using Slogan.CommManager;
    using Slogan.Entity;
    using Slogan.Entity.Message;
    using Slogan.Entity.Message.Filetrans;
    using Slogan.Entity.newUIMessage;
    using Slogan.Entity.OS13Message;
    using Slogan.View.GlobalArrange;
    using System;
    using System.IO;
    using System.Management;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media.Animation;
    using static Slogan.CommManager.CommSynergy;

    /// <summary>
    /// 需要随着横竖屏改变的UI，可以跟随着Page改变而改变
    /// </summary>
    public partial class SubPortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        #region 界面控制--------------------------------

        private void PortraitWindow_PreviewDragEnter(object sender, DragEventArgs e)
        {
            log.Debug("PortraitWindow_PreviewDragEnter");
            // An internal drag is under way (IsDrog) and did not start from a new file, so this
            // enter event is not handled as an outside file drop.
            if(ConstDefine.IsDrog && !(ConstDefine.IsDrogFromNewFile))
            {
                return;
            }

            // The paths are read here only to screen out files under the temp folder; a cast of
            // missing data gives null, which the ?? below turns into an empty loop.
            string[] file = ((string[])e.Data.GetData(DataFormats.FileDrop));


            string tempSaveDirectory = Path.Combine(Path.GetTempPath(), "TempDirectory");
            foreach (string f in file ?? new string[0])
            {
                // Substring match, so any path at or below %TEMP%\TempDirectory stops the whole
                // drag before anything is shown or sent.
                if (f.Contains(tempSaveDirectory))
                {
                    return;
                }
            }
            // Drops are only taken while the cast connection is CONNECTED or CONNECTING; every
            // other state returns with nothing changed.
            if (ConstDefine.ConningState != ConnState.CONNECTED && ConstDefine.ConningState != ConnState.CONNECTING)
            {
                return;
            }

            // Clear Topmost on the three file-transfer windows so they do not stay above this one;
            // any failure reaching their Instance is swallowed and the drag goes on.
            try
            {
                FiletransWindow.Instance.Topmost = false;
                FiletransPhoneWindow.Instance.Topmost = false;
                FiletransDragPhoneWindow.Instance.Topmost = false;

            }
            catch
            {

            }

            // Stop auto-hiding and reset it so the bars stay put during the drag, and save the
            // current Topmost value in isTopMost before clearing it.
            StopAutoHide();
            ResetHide();
            isTopMost = this.Topmost;
            this.Topmost = false;
            SetTopForDrag();
            //获取第一个disPlay，然后拿到对应的handle，执行下setfroground
            if (maskWindows.Visibility != Visibility.Visible)
            {
                //获取对应屏幕对应window，执行set操作
                var hand = new WindowInteropHelper(this).Handle;
                // Bring this window to the foreground by its Win32 handle, but only while the mask
                // overlay is not already visible.
                SetForegroundWindow(hand);
            }
            // Only file-drop data is handled; any other format gets DragDropEffects.None and is
            // marked handled in the else branch.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Note that you can have more than one file.
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                e.Effects = DragDropEffects.Link;
                if (files != null)
                {
                    // Report the drag, then the file count with the first file's extension, or
                    // "unknowtype" when the array is empty.
                    DataReportHelper.ReportI001();
                    if (files.Length > 0)
                    {
                        DataReportHelper.ReportI002(files.Length, System.IO.Path.GetExtension(files[0]));
                    }
                    else
                    {
                        DataReportHelper.ReportI002(files.Length, "unknowtype");
                    }
                    // Cover this window exactly with the mask, one pixel taller, and make it
                    // ignore hit testing so the drop still lands on this window.
                    maskWindows.Top = this.Top;
                    maskWindows.Left = this.Left;
                    maskWindows.Width = ActualWidth;
                    maskWindows.Height = ActualHeight + 1;
                    maskWindows.IsHitTestVisible = false;
                    // The first ChangeTop argument is the window height minus wfhtp, minus
                    // BottomGrid when visible, minus one; e.g. heights 800, 40 and 60 give
                    // ChangeTop(699, 60), or ChangeTop(759, 0) with the bottom grid hidden.
                    if (BottomGrid.Visibility == Visibility.Visible)
                    {
                        maskWindows.ChangeTop(this.ActualHeight - wfhtp.ActualHeight - BottomGrid.ActualHeight - 1, BottomGrid.ActualHeight);
                    }
                    else
                    {
                        maskWindows.ChangeTop(this.ActualHeight - wfhtp.ActualHeight - 1, 0);
                    }
                    maskWindows.Show();
                    //非自动投屏，显示悬浮窗口，获取IconSource的content
                    string startpath = System.Threading.Thread.GetDomain().BaseDirectory + "\\DragIconWindow.exe";
                    // FindWindow matches the title exactly; a zero handle means no such window
                    // exists right now.
                    IntPtr winHandle = FindWindow(null, "DragWindow");

                    // When RealLeaved is set and the helper window exists, an extra "002" message
                    // with the raw first path and the send-to-phone text goes out before the "001"
                    // message below.
                    if (this.RealLeaved)
                    {
                        try
                        {
                            if (winHandle != IntPtr.Zero)
                            {
                                MessageArgs agrs = new MessageArgs();
                                agrs.arg1 = "002";
                                agrs.arg2 = files[0];
                                agrs.arg3 = LANBETECMethod.GetLanguageText("FILE_TRANS_SEND_PHONE");
                                string strMsg = XmlHelper.Serialize<MessageArgs>(agrs);

                                COPYDATASTRUCT mystr = new COPYDATASTRUCT();
                                mystr.dwData = (IntPtr)(100); //用来传递自定义的大于0的32位数字
                                                              //将msg转换为ASCII码byte数组
                                byte[] sarr = System.Text.Encoding.Default.GetBytes(strMsg);
                                int len = sarr.Length;
                                // cbData is the byte count of the serialized string in the system
                                // default code page plus one for a terminating null, e.g. a
                                // 120-byte string gives 121.
                                mystr.cbData = len + 1; //用来传递由Msg变量来的字符串数据，因此长度也需要传递
                                mystr.lpdata = strMsg; //指向字符串数据的指针
                                // SendMessage waits until the target window has processed
                                // WM_COPYDATA; any exception here is ignored and the drag
                                // continues.
                                SendMessage(winHandle, /*WM_COPYDATA*/0x004A, IntPtr.Zero, ref mystr);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    // With no helper window, the helper is started with two quoted command-line
                    // arguments: the first file path and the send-to-phone text; only the first
                    // file of a multi-file drag is passed.
                    if (winHandle == IntPtr.Zero)
                    {
                        Commonlib.ExecCommand.RunTargetAppDebug(startpath, "\"" + files[0] + "\" \"" + Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_SEND_PHONE") + "\"");
                    }
                    else
                    {
                        // Message "001" carries the first path as Base64 of its UTF-8 bytes;
                        // Base64 output is plain ASCII, so it passes unchanged through the
                        // default-code-page conversion below.
                        MessageArgs agrs = new MessageArgs();
                        agrs.arg1 = "001";
                        agrs.arg2 = Convert.ToBase64String(Encoding.UTF8.GetBytes(files[0]));
                        agrs.arg3 = LANBETECMethod.GetLanguageText("NEWSTRING_0018");
                        // Find the phone app in front: for a positive CurrentDisplayId look it up
                        // in ViewTypeDic, staying NoVALUE if absent; otherwise use the global
                        // CurrentAppActivity.
                        AppActivity currentEnumActivity = AppActivity.NoVALUE;
                        if (CurrentDisplayId > 0)
                        {
                            if (ConstDefine.ViewTypeDic.ContainsKey(CurrentDisplayId))
                            {
                                currentEnumActivity = ConstDefine.ViewTypeDic[CurrentDisplayId];
                            }
                        }
                        else
                        {
                            currentEnumActivity = ConstDefine.CurrentAppActivity;
                        }

                        // QQ and WeChat get toasts that stay until closed (AutoClose false);
                        // NoVALUE and every other app get the generic toast with its default
                        // closing.
                        switch (currentEnumActivity)
                        {
                            case AppActivity.APP_QQ:
                                this.ShowToastAct(new ShowToastMessage
                                {
                                    ContentStr = LANBETECMethod.GetLanguageText("New_FILE_TRANS_SEND_PHONE_QQ"),
                                    AutoClose = false
                                });
                                break;
                            case AppActivity.APP_WECHAT:
                                this.ShowToastAct(new ShowToastMessage
                                {
                                    ContentStr = LANBETECMethod.GetLanguageText("New_FILE_TRANS_SEND_PHONE_WEICHAT"),
                                    AutoClose = false
                                });
                                break;
                            case AppActivity.NoVALUE:
                            default:
                                this.ShowToastAct(new ShowToastMessage
                                {
                                    ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0018")
                                });
                                break;
                        }

                        // The toast is shown before the "001" message is sent; the payload is
                        // packed the same way as the "002" message above.
                        string strMsg = XmlHelper.Serialize<MessageArgs>(agrs);

                        COPYDATASTRUCT mystr = new COPYDATASTRUCT();
                        mystr.dwData = (IntPtr)(100); //用来传递自定义的大于0的32位数字
                                                      //将msg转换为ASCII码byte数组
                        byte[] sarr = System.Text.Encoding.Default.GetBytes(strMsg);
                        int len = sarr.Length;
                        mystr.cbData = len + 1; //用来传递由Msg变量来的字符串数据，因此长度也需要传递
                        mystr.lpdata = strMsg; //指向字符串数据的指针
                        SendMessage(winHandle, /*WM_COPYDATA*/0x004A, IntPtr.Zero, ref mystr);
                    }


                    // Clearing RealLeaved here means the extra "002" message is sent only on the
                    // first drag enter after RealLeaved is set elsewhere.
                    this.RealLeaved = false;
                    try
                    {
                        // Raise a synthetic left-button-down on window so its MouseLeftButtonDown
                        // handlers run as if pressed; any failure is ignored.
                        MouseButtonEventArgs dragDownEvent = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
                        dragDownEvent.RoutedEvent = MouseLeftButtonDownEvent;
                        window.RaiseEvent(dragDownEvent);
                    }
                    catch
                    {

                    }
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }
        // 定时器 自动隐藏
        private void ResetHideTimer(bool isStop = false)
        {
            // Always stops, disposes and nulls the current bottom-bar timer first; with isStop
            // false a new WinForms timer is made that calls HideBar after 2 seconds and again
            // every 2 seconds until reset or stopped.
            try
            {
                try
                {
                    if (timerBar != null)
                    {
                        timerBar.Stop();
                        timerBar.Dispose();
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    timerBar = null;
                }
                if (!isStop)
                {
                    if (timerBar == null)
                    {
                        timerBar = new System.Windows.Forms.Timer();
                    }
                    timerBar.Interval = 2000;
                    // Removing before adding leaves exactly one HideBar subscription on the timer.
                    timerBar.Tick -= new EventHandler(HideBar);
                    timerBar.Tick += new EventHandler(HideBar);
                    timerBar.Start();
                }
            }
            catch
            {

            }
        }
        // 定时器 自动隐藏
        private void ResetTopHideTimer(bool isStop = false)
        {
            // Same reset pattern as ResetHideTimer, but for timerTopBar, which calls HideTopBar
            // every 2 seconds.
            try
            {
                try
                {
                    if (timerTopBar != null)
                    {
                        timerTopBar.Stop();
                        timerTopBar.Dispose();
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    timerTopBar = null;
                }
                if (!isStop)
                {
                    if (timerTopBar == null)
                    {
                        timerTopBar = new System.Windows.Forms.Timer();
                    }
                    timerTopBar.Interval = 2000;
                    timerTopBar.Tick -= new EventHandler(HideTopBar);
                    timerTopBar.Tick += new EventHandler(HideTopBar);
                    timerTopBar.Start();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// A System.Windows.Forms.Timer raises Tick on the UI thread that created it, so this
        /// handler can touch controls directly; it hides only in landscape (VideoRotation 1) while
        /// maximised.
        /// </summary>
        public void HideBar(object sender, EventArgs e)
        {
            if (VideoRotation == 1)
            {
                lock (lockUIObj)
                {
                    // The rotation and maximised state are checked again under lockUIObj, so the
                    // state read while holding the lock decides whether to hide the bottom bar,
                    // right menu and cursor.
                    if (VideoRotation == 1 && isMax)
                    {
                        try
                        {
                            HpBottmGrid.Visibility = Visibility.Hidden;
                            this.Cursor = System.Windows.Input.Cursors.None;
                            RightMenu.Visibility = Visibility.Hidden;
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same checks as HideBar, but hides only TopMenu and the cursor.
        /// </summary>
        public void HideTopBar(object sender, EventArgs e)
        {
            if (VideoRotation == 1)
            {
                lock (lockUIObj)
                {
                    if (VideoRotation == 1 && isMax)
                    {
                        try
                        {
                            TopMenu.Visibility = Visibility.Hidden;
                            this.Cursor = System.Windows.Input.Cursors.None;
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scales each margin side by dpi and rounds with Convert.ToInt32, which rounds halves to
        /// even; e.g. Left 10 at dpi 1.25 is 12.5, stored as 12. The image itself is not changed.
        /// </summary>
        public Thickness MarginChange(Image ctr, double dpi)
        {
            return new Thickness(Convert.ToInt32(ctr.Margin.Left * dpi)
        , Convert.ToInt32(ctr.Margin.Top * dpi)
        , Convert.ToInt32(ctr.Margin.Right * dpi)
        , Convert.ToInt32(ctr.Margin.Bottom * dpi));
        }

        /// <summary>
        /// Unlike MarginChange, this changes the passed image in place and returns the same
        /// instance; e.g. width 30 at dpi 1.5 becomes 45.
        /// </summary>
        public Image WHChange(Image ctr, double dpi)
        {
            ctr.Width = Convert.ToInt32(ctr.Width * dpi);
            ctr.Height = Convert.ToInt32(ctr.Height * dpi);
            return ctr;
        }
        #endregion
        #region 投屏回调------------------

        /// <summary>
        /// 特定机型特殊处理，基于2268*2440的分辨率打开投屏
        /// </summary>
        /// <returns></returns>
        private (int width, int height)? GetOpenSizeIfSnowEagle()
        {
            // Only these two peer device type codes get the fixed 2268x2440 size; any other value,
            // including null, gives null.
            if (ConstDefine.oafPeerDevType == "PHN110" || ConstDefine.oafPeerDevType == "CPH2499")
            {
                return (2268, 2440);
            }
            else
                return null;
        }

        /// <summary>
        /// 初始化投屏回调 收到M1握手消息后第一次调用回调
        /// </summary>
        /// <param name="data"></param>
        [HandleProcessCorruptedStateExceptions]
        public void HeyCastInitMethond(System.IntPtr data)
        {
            // Native code passes an ANSI string. A "stop:Phone Teardown" prefix closes the cast,
            // an exact "Stream:Coming" marks that frames arrived, and anything else is taken as
            // the stream URL.
            string Strdata = Marshal.PtrToStringAnsi(data);
            if (!string.IsNullOrEmpty(Strdata) && Strdata.StartsWith("stop:Phone Teardown", StringComparison.CurrentCultureIgnoreCase))
            {
                log.Debug("receive teardown from phone! close cast!");
                // Closing is queued on the UI thread with BeginInvoke, so this callback returns
                // without waiting; isclose is set before CloseCast runs.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.isclose = true;
                    this.CloseCast();
                }));
                return;
            }

            if ("Stream:Coming".Equals(Strdata, StringComparison.CurrentCultureIgnoreCase))
            {
                log.Info("收到流");
                // Record and report the cast time with result "0", then set the playing flags;
                // setting ReceivedStream makes the timeout watcher skip its retry.
                this.subReqEvent29CastParam.CalCastTime();
                this.subReqEvent29CastParam.result = "0";
                DataReportHelper.ReportS016(subReqEvent29CastParam);

                ReceivedStream = true;
                isplay = true;
                this.CurrentObj.IsPlaying = true;
                ConstDefine.MainnotPlayer = true;
                ConnectOkM17EndAct(new ConnectOKEndM17Message());
                // For a relay cast, mirroring is allowed once video shows; the message goes out on
                // a pool thread so this callback does not wait for receivers.
                if (IsRelay)
                {
                    Task.Run(() =>
                    {
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new AllowStartMirrorMsg() { IsAllow = true }); // 投屏视频显示了，可以开始镜像了
                    });
                }
                return;
            }


            log.Debug("M1-M7Log:握手之后callback");
            // isplay stops a second URL callback from starting another player while one runs; the
            // player thread clears it when its start call returns.
            if (!isplay)
            {
                isplay = true;
                this.CurrentObj.IsPlaying = true;
                // The player runs on a foreground thread (IsBackground false), which keeps the
                // process alive until the start call returns; the thread is kept in t.
                t = new Thread(() =>
                {
                    try
                    {
                        log.Debug("rtp Url:" + Strdata);//发现线上的包末端加上了@这个字符
                        // A URL with no '?' gets "?dscp=48" appended; one that already has a query
                        // string is left as is.
                        if (!Strdata.Contains("?"))
                        {
                            Strdata += "?dscp=48";
                        }
                        log.Debug("VideoCtrl1.Height thread:" + VideoCtrl1.Height);
                        SDLInited = true;
                        // flag starts at 1, or 2 when appSetting U265 is "1". Bit 3 (value 8) is
                        // then set on 5G, or bit 2 (value 4) otherwise; e.g. U265 "1" on 5G gives
                        // 2|8 = 10, and the default off 5G gives 1|4 = 5.
                        int flag = 1;
                        if (System.Configuration.ConfigurationManager.AppSettings["U265"] == "1")
                        {
                            flag = 2;
                        }
                        log.Debug("ffpaly_start start!!!");
                        log.Debug("ffpaly_start go on!!!");
                        ConstDefine.MainnotPlayer = true;
                        //如果是5G网络，就发送协商标志
                        if (ConstDefine.CurrentOn5G)
                        {
                            flag |= (1 << 3); //客户端首次投屏置位 5G标志
                        }
                        else
                        {
                            flag |= (1 << 2); //客户端首次投屏置位  802.11*

                        }
                        // wHD ends as 1 by default, 11 for lower or 720-only machines, 960 for
                        // high machines and 976 for the two special devices, each later rule
                        // overriding the earlier ones.
                        int wHD = 1;//0:表示android  1:表示HD
                        var isLowerMachine = ConstDefine.IsLowerMachine();
                        if (isLowerMachine)
                        {
                            wHD = 11; //小于1080P机型
                        }

                        //1.3分支需求 小于720的机型
                        if (ConstDefine.Only720Machine())
                        {
                            wHD = 11;
                        }


                        // bufferFlag is 0 only when appSetting UH is exactly "0"; a missing key
                        // reads as null and gives 1.
                        int bufferFlag = System.Configuration.ConfigurationManager.AppSettings["UH"] == "0" ? 0 : 1;
                        int highMachine = 0;
                        int heightWindows = 0;
                        if (ConstDefine.IsHighMachine())
                        {
                            highMachine = 1;
                            wHD = 960;
                            heightWindows = 896;
                        }

                        // Its presence sets heightWindows to 1050 and wHD to 976, overriding the
                        // high-machine values.
                        var specialSizeIfSnowEagle = GetOpenSizeIfSnowEagle();
                        if (specialSizeIfSnowEagle.HasValue)
                        {
                            //（2268*2440） 打开投屏
                            heightWindows = 1050;
                            wHD = 976;
                        }


                        //标志用于检测是否调用投屏回调
                        int ret = 0;
                        // ReceivedStream is reset before the timeout watcher starts, so only a
                        // stream or size callback arriving from now on prevents the retry.
                        ReceivedStream = false;
                        this.CheckConnectTimeout();
                        // ffplayLocker is held for the whole start call; the quit in
                        // CheckConnectTimeout only tries this lock and does not wait for it.
                        lock (ffplayLocker)
                        {
                            // In landscape the window height and width are passed in swapped
                            // order; every '@' is removed from the URL in both branches.
                            if (VideoRotation == 1)
                            {
                                try
                                {
                                    ret = this.CurrentObj.MulitHeyCast_Mulit_FFPlay_Start(CurrentHandler, sdlhandle, heightWin, widthWin, Strdata.Replace("@", ""), flag, ConstDefine.LogPath, isLowerMachine ? 1 : 0, wHD, bufferFlag,highMachine,heightWindows,IsRelay);
                                    //没有主动黑屏情况下，代表首包过来了
                                    ConstDefine.MainnotPlayer = false;
                                    log.Debug("ffpaly_start end!!!");
                                }
                                catch (Exception ex)
                                {
                                    log.Error("ffpaly_start end with execption:" + ex.ToString());
                                }
                            }
                            else
                            {
                                try
                                {
                                    ret = this.CurrentObj.MulitHeyCast_Mulit_FFPlay_Start(CurrentHandler, sdlhandle, widthWin, heightWin, Strdata.Replace("@", ""), flag, ConstDefine.LogPath, isLowerMachine ? 1 : 0, wHD, bufferFlag, highMachine, heightWindows, IsRelay);
                                    //没有主动黑屏情况下，代表首包过来了
                                    ConstDefine.MainnotPlayer = false;
                                    log.Debug("ffpaly_start end!!!");
                                }
                                catch (Exception)
                                {
                                    log.Info("ffpaly_start end with execption");
                                }
                            }
                        }
                        // Once the start call returns, normally or by exception, the playing flags
                        // are cleared so a later URL callback can start a new player.
                        isplay = false;
                        if (this.CurrentObj != null)
                        {
                            this.CurrentObj.IsPlaying = false;
                        }
                        ConstDefine.MainnotPlayer = false;
                        log.Debug("ffpaly_start end!!!");
                    }
                    catch
                    {
                        isplay = false;
                        if (this.CurrentObj != null)
                        {
                            this.CurrentObj.IsPlaying = false;
                        }
                        ConstDefine.MainnotPlayer = false;
                        log.Debug("ffpaly_start end with exception!!!");
                    }

                })
                {
                    IsBackground = false
                };
                t.Start();


                // Queued on the UI thread: a background thread waits one second, then clears
                // AutoSizeChange, which RotationCallback sets to true.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Thread t = new Thread(() =>
                    {
                        Thread.Sleep(1000);
                        AutoSizeChange = false;
                    })
                    {
                        IsBackground = true
                    };
                    t.Start();
                }));

            }
        }


        /// <summary>
        /// Aborts the timeout watcher if one exists; exceptions from Abort are ignored and the
        /// field keeps its reference.
        /// </summary>
        private void StopRetryConnectThread()
        {
            if (retryConnectThread != null)
            {
                try
                {
                    retryConnectThread.Abort();
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// 检测建连超时
        /// </summary>
        private void CheckConnectTimeout()
        {
            // Each call replaces retryConnectThread with a new background thread. It checks
            // ReceivedStream after 6 seconds and again 1.5 seconds later, and quits and reconnects
            // only if both checks find no stream and a native handle exists.
            retryConnectThread = new Thread(() =>
            {
                try
                {
                    Thread.Sleep(6 * 1000);
                    //主主路径有设置后会删除window操作，此处会报错
                    if (!ReceivedStream)
                    {
                        // The first check failed: mark as not playing, then give a late stream 1.5
                        // more seconds before acting.
                        isplay = false;
                        this.CurrentObj.IsPlaying = false;
                        log.Info($"Timeout Retry on:{port}");
                        Thread.Sleep(1500);
                        //有case投屏窗口，不发送quit
                        if (ReceivedStream)
                        {
                            return;
                        }
                        if (CurrentHandler != IntPtr.Zero)
                        {
                            try
                            {
                                bool lockTaken = false;
                                // A timeout of 0 means no waiting for the player start that holds
                                // ffplayLocker; the quit runs whether or not the lock was taken,
                                // and Exit is called only when it was.
                                Monitor.TryEnter(ffplayLocker, 0, ref lockTaken);
                                try
                                {
                                    // A relay cast that is the only portrait window, with no case
                                    // window, quits with argument 1 and also closes UIBC; every
                                    // other case quits with 0.
                                    if (IsRelay && ConstDefine.subPortraitWindowslist.Count == 1 && ConstDefine.CaseWindow == null)
                                    {
                                        CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(1);
                                        CurrentObj.HeyCast_Mulit_CloseUibc();
                                    }
                                    else
                                    {
                                        CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(0);
                                    }
                                }
                                finally
                                {
                                    if (lockTaken)
                                    {
                                        Monitor.Exit(ffplayLocker);
                                    }
                                }
                                //因为此时没有回收句柄，这个步骤主要是为了启动重连机制，然后避免回调函数的重入，将该句柄设置为空
                                CurrentHandler = IntPtr.Zero;
                                //这句代码是在InitCastInfo4Reconnect中向C#中赋值操作
                                CurrentObj.CurrentHandler = IntPtr.Zero;
                            }
                            catch
                            {
                            }
                            // After clearing the handles, wait another 1.5 seconds, about 9
                            // seconds after start in total, then enter the reconnect path.
                            Thread.Sleep(1500);
                            InitCastInfo4Reconnect();
                        }
                    }
                }
                catch
                {

                }
            })
            {
                IsBackground = true
            };
            retryConnectThread.Start();
        }


        /// <summary>
        /// 锁定投屏窗口初始化操作
        /// </summary>
        private void InitCastInfo()
        {
            // Clear the auto-reconnect flag, then set up only when lockInist is not set; lockInist
            // stays set during the native init call and is cleared right after.
            ConstDefine.AutoReconnecting = false;
            if (!lockInist)
            {
                lockInist = true;
                // The delegates are kept in fields so they stay referenced while native code holds
                // the callbacks; a delegate held only in a local could be garbage collected.
                hcb = new heyCastInitCallBack(HeyCastInitMethond);
                mulitSizeCB = new MulitGetSizeCallBack(SizeCallback);
                mulitRotaCB = new MulitGetRotationCallBack(RotationCallback);
                uibcDataCB = new UIBCDataCallBack(UIBCDataCallback);
                log.Debug("M1-M7Log:握手之前");
                ConnectOkM17Act(new ConnectOKStartM7Message
                {
                    KeepConnectFirst = true
                });
                if (!string.IsNullOrEmpty(Commonlib.Global.Strpeerip))
                {
                    // Init needs the peer IP from Global.Strpeerip and port; with no IP,
                    // CurrentHandler keeps its old value and only a log line is written.
                    CurrentHandler = MulitHeyCast_Mulit_Init(Commonlib.Global.Strpeerip, port, hcb, mulitSizeCB, mulitRotaCB, uibcDataCB);
                    try
                    {
                        CurrentObj.CurrentHandler = CurrentHandler;
                    }
                    catch
                    {

                    }
                }
                else
                {
                    log.Debug("IP is null");
                }
                lockInist = false;
                try
                {
                    // The socket is opened only when init returned a non-zero handle and the IP is
                    // still set.
                    if (CurrentHandler != IntPtr.Zero && !string.IsNullOrEmpty(Commonlib.Global.Strpeerip))
                        HeyCast_Mulit_InitSocket(CurrentHandler, Commonlib.Global.Strpeerip, port);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// 满屏且握手成功数据后展示切换成功提示，这里无需关注横竖屏展示不一样窗口显示，始终只有一个窗口显示
        /// </summary>
        private void SwitchSuccessTip()
        {
            // Shows the switch-success text as a toast with default closing.
            var text1 = LANBETECMethod.GetLanguageText("NEWSTRING_0034");
            this.ShowToastAct(new ShowToastMessage
            {
                ContentStr = text1
            });
        }

        /// <summary>
        /// 横竖屏回调
        /// </summary>
        /// <param name="nRet"></param>
        /// <param name="bRotation"></param>
        private void RotationCallback(int nRet, byte bRotation)
        {
            try
            {
                // A rotation of 255 is ignored entirely and leaves all state unchanged.
                if (bRotation == byte.MaxValue)
                {
                    return;
                }
                // In new-cast mode the raw nRet is stored as rotationtype; high machines always
                // use rotation 0, whatever value came in.
                if (ConstDefine.IsNewCast)
                {
                    rotationtype = nRet;
                }
                if (ConstDefine.IsHighMachine())
                {
                    bRotation = 0;
                }

                // The rotation message is shown before VideoRotation is stored; AutoSizeChange
                // then turns true until the one-second clear queued in HeyCastInitMethond runs.
                ShowGetRotationMessage(new GetRotationMessage
                {
                    rotation = bRotation
                });
                VideoRotation = bRotation;
                log.Debug($"VideoRotation:{VideoRotation}");

                log.Debug("横竖屏状态回调成功");
                AutoSizeChange = true;
            }
            catch (Exception ex)
            {
                log.Error("横竖屏状态回调失败：" + ex.ToString());
            }
        }

        /// <summary>
        /// 视频尺寸回调
        /// </summary>
        /// <param name="nRet"></param>
        /// <param name="nWidth"></param>
        /// <param name="nHeight"></param>
        private void SizeCallback(int nRet, int nWidth, int nHeight)
        {
            try
            {
                log.Info(string.Format("SizeCallback;nWidth=>{0} nHeight=>{1}", nWidth, nHeight));
                // Any size callback counts as stream arrival for the timeout watcher, just like
                // "Stream:Coming".
                ReceivedStream = true;
                VideoWidth = nWidth;
                VideoHeight = nHeight;

                #region 投屏界面尺寸改变逻辑 Start

                // Wider than tall: a height/width ratio above 0.5625 (9/16) is upright with
                // rotation 0, e.g. 1920x1200 gives 0.625; 1920x1080 is exactly 0.5625, not above
                // it, so it gets rotation 1.
                if (VideoWidth > VideoHeight)
                {
                    if ((double)VideoHeight / (double)VideoWidth > 0.5625)
                    {
                        if (!IsRelay)
                        {
                            // IsHighOpen is set only for non-relay casts, in both upright
                            // branches.
                            ConstDefine.IsHighOpen = true;
                        }
                        widthWin = VideoWidth;
                        heightWin = VideoHeight;
                        VideoRotation = 0;

                        screenVedioHeight = H * s;
                        // The display height is H times s, and the width is that height times
                        // heightWin/widthWin, e.g. 1920x1200 gives height times 0.625.
                        ScreenVedioWidth = screenVedioHeight * heightWin / widthWin;
                    }
                    else
                    {
                        VideoRotation = 1;

                        // widthWin and heightWin are not updated in this branch, so the height
                        // follows the frame's own ratio.
                        ScreenVedioWidth = W * h;
                        // For a 1920x1080 frame this gives ScreenVedioWidth times 1080/1920 as the
                        // height.
                        screenVedioHeight = ScreenVedioWidth * nHeight / nWidth;

                        //这里的宽高互换是为了让视频流对应的宽高和设备客户端提供的宽高一致。
                        int tempWidth = VideoWidth;
                        VideoWidth = VideoHeight;
                        VideoHeight = tempWidth;
                    }
                }
                else
                {
                    // Taller than wide, or square: a width/height ratio above 0.5625 is upright
                    // with rotation 0, e.g. 1200x1920 gives 0.625 and a square gives 1.
                    if ((double)VideoWidth / (double)VideoHeight > 0.5625)
                    {
                        if (!IsRelay)
                        {
                            ConstDefine.IsHighOpen = true;
                        }

                        widthWin = VideoWidth;
                        heightWin = VideoHeight;
                        VideoRotation = 0;

                        screenVedioHeight = H * s;
                        ScreenVedioWidth = screenVedioHeight * widthWin / heightWin;
                    }
                    else
                    {
                        // In new-cast mode nRet decides: LandscapeRight270 or LandscapeLeft90
                        // gives rotation 1, any other value 0; outside new-cast mode rotation is
                        // 0.
                        if (ConstDefine.IsNewCast)
                        {
                            rotationtype = nRet;

                            if (nRet == (int)ASpectRatioTypeEnum.LandscapeRight270 || nRet == (int)ASpectRatioTypeEnum.LandscapeLeft90)
                            {
                                VideoRotation = 1;
                            }
                            else
                            {
                                VideoRotation = 0;
                            }
                        }
                        else
                        {
                            VideoRotation = 0;
                        }

                        screenVedioHeight = H * s;
                        // widthWin and heightWin are not updated in this branch, so the width uses
                        // the ratio they hold from an earlier callback.
                        ScreenVedioWidth = screenVedioHeight * widthWin / heightWin;
                    }
                }

                // Every size callback that gets this far asks for the virtual navigation bar to be
                // visible and keeps no fixed position.
                ShowVirtualNavigationMessage(new VirtualNavigationMessage
                {
                    Bar_state = Navigationbar_state.VISIBLE,
                    NotKeepPosition = false
                });

                //今次头一次获取视频尺寸，做下标记
                FirstSizeCB = false;
                #endregion 投屏界面尺寸改变逻辑 End
            }
            catch (Exception ex)
            {
                log.Error("视频尺寸回调失败：" + ex.ToString());
            }
        }

        /// <summary>
        /// 注册处理了分辨率改变后尺寸问题
        /// </summary>
        private void DisplaySettingsChanged(object sender, EventArgs e)
        {
            // After a display change, a window above the work area's top edge is moved down to 0.
            if (Top < 0)
            {
                Top = 0;
            }
            SetWidthHeight(this, widthWin, 833);
        }

        /// <summary>
        /// Returns the smaller of the work area's width and height scales against BaseWindow's
        /// default screen size; e.g. a 1920x1040 work area against defaults of 1920x1080 gives
        /// min(1.0, 0.963) = 0.963.
        /// </summary>
        protected double SetWidthHeight(FrameworkElement element, double defaultW, double defaultH)
        {
            //获取WPF屏幕分辨率，实际分辨率除以该分辨率即等于缩放比例
            double screenWidth = SystemParameters.WorkArea.Width;
            double screenHeight = SystemParameters.WorkArea.Height;

            //获取缩放比例
            double scalex = screenWidth / BaseWindow.DefaultScreeenWidth;
            double scaley = screenHeight / BaseWindow.DefaultScreeenHeight;
            //取最小值
            double Zoommin = Math.Min(scalex, scaley);

            return Zoommin;
        }
        #endregion
    }
}
