/*
 * Handles the native cast library's callbacks for one portrait window: a text callback that
 * reports teardown, stream arrival or the stream URL, plus the video size, rotation and UIBC data
 * callbacks. InitCastInfo creates the callback delegates and the native handle. The text callback
 * then starts the player on its own thread, and CheckConnectTimeout watches for the stream,
 * tearing the player down and retrying if none arrives in time. SizeCallback and RotationCallback
 * write the shared fields VideoWidth, VideoHeight, widthWin, heightWin and VideoRotation that the
 * player start reads. Flags such as isplay, ReceivedStream and retryTime are shared between these
 * threads, and ffplayLocker surrounds the player start.
 */
using CefSharp;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Newtonsoft.Json.Linq;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Entity.OS13Message;
using SetUp.Models;
using Slogan.View.GlobalArrange;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Configuration;
using System.Diagnostics;
using System.Management;
using System.Media;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Color = System.Drawing.Color;
using static Slogan.CommManager.CommSynergy;
using LoadDll = Slogan.CommManager.LoadDll;

namespace Slogan.View
{
    public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// The decoded text takes one of three paths: a teardown prefix closes the cast, the exact
        /// text "Stream:Coming" marks the stream as live, and any other text is taken as the stream
        /// URL. Work on the window goes through Dispatcher.BeginInvoke, and the player start runs
        /// on a separate thread, so this callback returns without waiting for playback.
        /// </summary>
        public void HeyCastInitMethond(IntPtr data)
        {
            // PtrToStringAnsi returns null for a zero pointer. Such a null fails the first two
            // tests and reaches the URL branch, where Strdata.Contains throws inside the player
            // thread's try block. That catch then clears the playing flags again.
            var Strdata = Marshal.PtrToStringAnsi(data);

            // The prefix test ignores case using the current culture. A teardown code may follow
            // the prefix in the same text.
            if (!String.IsNullOrEmpty(Strdata) && Strdata.StartsWith("stop:Phone Teardown", StringComparison.CurrentCultureIgnoreCase))
            {
                log.Info("receive teardown from phone! close cast!" + Strdata);
                // Code 3, in either spelling, sets the global error flag and asks for the error
                // mask instead of closing the cast display. These sends run on a new thread, and
                // any exception there is ignored.
                if (Strdata.Contains("Teardown:3") || Strdata.Contains("TeardownErrorCode:3"))
                {
                    Thread thread = new Thread(p =>
                    {
                        try
                        {
                            ConstDefine.GetCastErrorCode3 = true;
                            Messenger.Default.Send<MinCloseSubWindow>(new MinCloseSubWindow());
                            Messenger.Default.Send<MaskWindows.ShowHeycastErrorMaskMessage>(new MaskWindows.ShowHeycastErrorMaskMessage());
                        }
                        catch
                        {

                        }

                    });

                    thread.Start();
                }
                else
                {
                    // Any other teardown sets isclose and requests closing of the sub-windows and
                    // the cast display, queued to the UI thread.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        isclose = true;
                        Messenger.Default.Send<MinCloseSubWindow>(new MinCloseSubWindow());
                        Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());
                    }));
                }

                return;
            }
            else if ("Stream:Coming".Equals(Strdata, StringComparison.CurrentCultureIgnoreCase))
            {
                log.Info("收到流");
                // The cast time and the result "0" are filled in before the S016 report is sent.
                subReqEvent29CastParam.CalCastTime();
                subReqEvent29CastParam.result = "0";
                DataReportHelper.ReportS016(subReqEvent29CastParam);
                ReceivedStream = true;
                retryTime = 0;
                restartMirror = 0;
                isplay = true;
                CurrentObj.IsPlaying = true;
                ConstDefine.MainnotPlayer = true;
                Messenger.Default.Send<ConnectOKEndM17Message>(new ConnectOKEndM17Message());
                // The drop-state broadcast is sent only when sub-windows exist, and it runs on the
                // thread pool rather than on this callback.
                if (ConstDefine.subPortraitWindowslist.Count > 0)
                {
                    Task.Run(() => Messenger.Default.Send<AllDropStateMessage>(new AllDropStateMessage { AllDrop = true }));
                }
                // Files are resent only for a non-zero OAF pair type that was not connected by QR
                // code.
                if (ConstDefine.OAFPairType != 0 && !ConstDefine.ConnectByQR) 
                {
                    Task.Run(() => 
                    {
                        Messenger.Default.Send<ResendFileMessage>(new ResendFileMessage());
                    });
                }
                Task.Run(() => Messenger.Default.Send<AllowStartRelayMsg>(new AllowStartRelayMsg { IsAllow = true }));

                // After a 2 second delay, the WMI watcher is registered unless the device is on 5G
                // with MccType at most 0. The null check creates it once and reuses it for later
                // streams. In the WQL query, "Within 2" makes WMI poll every 2 seconds for newly
                // created Win32_PnPEntity instances.
                Task.Run(() => 
                {
                    Thread.Sleep(2000);
                    try
                    {
                        if (!ConstDefine.CurrentOn5G || ConstDefine.MccType > 0) {
                            if (btEventWatcher == null)
                            {
                                log.Debug("register BT_Devices_Watcher_EventArrived start");
                                EventQuery queryOptions = new EventQuery("Select * From __InstanceCreationEvent Within 2 Where TargetInstance ISA 'Win32_PnPEntity'");
                                btEventWatcher = new ManagementEventWatcher(queryOptions);
                                btEventWatcher.EventArrived += BT_Devices_Watcher_EventArrived;
                                btEventWatcher.Start();
                                log.Debug("register BT_Devices_Watcher_EventArrived end");
                            }
                        }
                        // Which notice is shown: on a non-5G, 720-only machine whose 2.4G
                        // power-net setting is not disabled, the poor-network message. Otherwise,
                        // under the same condition as the watcher, the display-lag message. On 5G
                        // with MccType at most 0, a toast is shown only when the WiFi speed check
                        // reports low. Exceptions in this task are ignored.
                        if (!ConstDefine.CurrentOn5G && ConstDefine.Only720Machine() && !ConfigDataInfoHelper.IsDisabledPowerNet24())
                        {
                            Messenger.Default.Send<PoorNetworkMessage>(new PoorNetworkMessage());
                        }
                        else
                        {
                            if (!ConstDefine.CurrentOn5G || ConstDefine.MccType > 0)
                            {
                                Messenger.Default.Send<ShowDisplayLagMsg>(new ShowDisplayLagMsg());
                            }
                            else if (SetupVerCheckHelper.CheckWifiSpeedIsLow())
                            {
                                Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage
                                {
                                    ContentStr = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0024"),
                                });
                            }
                        }
                    }
                    catch
                    {

                    }
                });
            }
            else
            {
                log.Debug("M1-M7Log:握手之后callback");
                // isplay stops a second player from starting while one runs, so a repeated URL
                // callback does nothing. It is set before the thread starts, so that callback
                // already sees it.
                if (!isplay)
                {
                    isplay = true;
                    CurrentObj.IsPlaying = true;
                    t = new Thread(() =>
                    {
                        try
                        {
                            log.Debug("rtp Url:" + Strdata);

                            if (!Strdata.Contains("?"))
                            {
                                Strdata = Strdata + "?dscp=48";
                            }
                            log.Debug("VideoCtrl1.Height thread:" + VideoCtrl1.Height.ToString());
                            SDLInited = true;
                            // use_gamemode is a set of bit flags. The base is 2 when the
                            // appSetting "U265" is "1", and 1 otherwise. Then 8 is ORed in on 5G,
                            // or 4 otherwise. For example, "1" on 5G gives 2|8 = 10, and a missing
                            // key off 5G gives 1|4 = 5.
                            int use_gamemode = System.Configuration.ConfigurationManager.AppSettings["U265"] == "1" ? 2 : 1;
                            log.Debug("ffpaly_start start!!!");
                            log.Debug("ffpaly_start go on!!!");

                            ConstDefine.MainnotPlayer = true;
                            if (ConstDefine.CurrentOn5G)
                            {
                                //5G的固定上这个参数
                                use_gamemode = use_gamemode | 8;
                            }
                            else {
                                use_gamemode = use_gamemode | 4;
                            }
                            // A lower machine adds 10 to the configured quality, so 2 becomes 12.
                            // A 720-only machine then overrides this with 11, because that check
                            // comes last.
                            int quality_mode = ConfigDataInfoHelper.getQuality();
                            bool isLowerMachine = ConstDefine.IsLowerMachine();
                            if (isLowerMachine)
                            {
                                quality_mode = 10 + quality_mode;
                            }
                            if (ConstDefine.Only720Machine())
                            {
                                quality_mode = 11;
                            }
                            // The value is 1 unless "UH" is exactly "0". A missing key reads as
                            // null and also yields 1.
                            int large_buff_support = System.Configuration.ConfigurationManager.AppSettings["UH"] == "0" ? 0 : 1;
                            int is_concurrent_projection = 0;
                            if (ConstDefine.IsHighMachine())
                            {
                                is_concurrent_projection = 1;
                            }
                            int result = 0;
                            // ReceivedStream is cleared before the timeout watcher starts, so its
                            // 6 second check only counts a stream that arrives for this attempt.
                            ReceivedStream = false;
                            CheckConnectTimeout();
                            // The lock is held for as long as the start call runs.
                            // CheckConnectTimeout only tries this lock with a zero timeout, so it
                            // is never held up waiting for it.
                            lock (ffplayLocker)
                            {
                                // With VideoRotation 1, the start call gets heightWin before
                                // widthWin. Otherwise the order is widthWin then heightWin. These
                                // fields are set by SizeCallback and RotationCallback.
                                if (VideoRotation == 1)
                                {
                                    try
                                    {
                                        result = CurrentObj.MulitHeyCast_Mulit_FFPlay_Start(CurrentHandler, sdlhandle, heightWin, widthWin, Strdata.Replace("@", ""), use_gamemode, ConstDefine.LogPath, isLowerMachine ? 1 : 0, quality_mode, large_buff_support, is_concurrent_projection, 0, false);
                                        
                                        ConstDefine.MainnotPlayer = false;
                                        log.Debug("ffpaly_start end!!!");
                                    }
                                    catch (Exception ex) {
                                        log.Info("ffpaly_start end with execption :" + ex.ToString());
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        result = CurrentObj.MulitHeyCast_Mulit_FFPlay_Start(CurrentHandler, sdlhandle, widthWin, heightWin, Strdata.Replace("@", ""), use_gamemode, ConstDefine.LogPath, isLowerMachine ? 1 : 0, quality_mode, large_buff_support, is_concurrent_projection, 0, false); 
                                        ConstDefine.MainnotPlayer = false;
                                        log.Debug("ffpaly_start end!!!");
                                    }
                                    catch (Exception ex) {
                                        log.Info("ffpaly_start end with execption :" + ex.ToString());
                                    }
                                }
                            }

                            // Once the start call returns, with a result or with a caught
                            // exception, the playing flags are cleared so a later URL callback can
                            // start a new player.
                            ConstDefine.MainnotPlayer = false;

                            isplay = false;
                            CurrentObj.IsPlaying = false;
                            // For result -138, the code waits 1.5 seconds and quits the player. It
                            // uses argument 1 and closes UIBC when there are no sub-windows, and
                            // argument 0 otherwise. It then clears both copies of the handle and
                            // reinitialises through InitCastInfo4Reconnect.
                            if (result == -138)
                            {
                                log.Info("Timeout Retry");
                                Thread.Sleep(1500);
                                try
                                {
                                    if (ConstDefine.subPortraitWindowslist.Count == 0)
                                    {
                                        CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(1);
                                        CurrentObj.HeyCast_Mulit_CloseUibc();
                                    }
                                    else
                                    {
                                        CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(0);
                                    }
                                    CurrentHandler = IntPtr.Zero;
                                    CurrentObj.CurrentHandler = IntPtr.Zero;
                                }
                                catch
                                {

                                }
                                InitCastInfo4Reconnect();

                            }

                            log.Debug("ffpaly_start end!!! code:" + result.ToString());
                        }
                        catch
                        {
                            isplay = false;
                            CurrentObj.IsPlaying = false;
                            ConstDefine.MainnotPlayer = false;
                            log.Error("ffpaly_start end with exception!!!");
                        }
                    });
                    // As a foreground thread, it keeps the process alive for as long as the start
                    // call is running.
                    t.IsBackground = false;
                    t.Start();

                    // One second after the player starts, AutoSizeChange is cleared on a
                    // background thread, undoing the true that RotationCallback sets. The
                    // BeginInvoke only creates that thread from the UI thread.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Thread thread = new Thread(new ThreadStart(() =>
                        {
                            Thread.Sleep(1000);
                            AutoSizeChange = false;
                        }));
                        thread.IsBackground = true;
                        thread.Start();
                    }));
                }

            }
        }

        /// <summary>
        /// Any exception from Abort is ignored, and the field keeps its reference to the thread
        /// afterwards.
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
        /// Each call starts a new background watcher, and the field holds only the latest one. The
        /// watcher waits 6 seconds for ReceivedStream and, if it is still false, clears the playing
        /// flags. It then waits 1 more second and checks again, so a stream arriving in that second
        /// still cancels the retry.
        /// </summary>
        private void CheckConnectTimeout()
        {
            retryConnectThread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    Thread.Sleep(6000);
                    if (!ReceivedStream)
                    {
                        isplay = false;
                        CurrentObj.IsPlaying = false;
                        log.Info("Timeout Retry");
                        Thread.Sleep(1000);
                        if (ReceivedStream)
                        {
                            return;
                        }
                        // The teardown only runs while a native handle exists. With a zero handle,
                        // only retryTime advances.
                        if (CurrentHandler != IntPtr.Zero)
                        {
                            try
                            {
                                bool lockTaken = false;
                                // With a zero timeout, TryEnter does not wait. The quit below runs
                                // whether or not the lock was taken, and Exit is called only when
                                // it was.
                                Monitor.TryEnter(ffplayLocker, 0, ref lockTaken);
                                try
                                {
                                    if (ConstDefine.subPortraitWindowslist.Count == 0)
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
                                CurrentHandler = IntPtr.Zero;
                                CurrentObj.CurrentHandler = IntPtr.Zero;

                            }
                            catch
                            {

                            }
                            // Trace from retryTime 0. The first timeout reinitialises and leaves
                            // 1. The second also reinitialises and leaves 2. The third calls
                            // StartSendStartMirro, resets the count to 0, and the increment below
                            // leaves it at 1. restartMirror counts these restarts, and a failed
                            // restart falls back to reinitialising.
                            if (retryTime > 1)
                            {
                                Thread.Sleep(1500);
                                restartMirror++;
                                log.Debug("Retry StartSendStartMirro");
                                bool startRet = StartSendStartMirro(false);
                                retryTime = 0;
                                if (!startRet)
                                {
                                    InitCastInfo4Reconnect();
                                }
                            }
                            else
                            {
                                InitCastInfo4Reconnect();
                            }
                        }
                        retryTime++;
                    }

                }
                catch
                {

                }
            }));
            retryConnectThread.IsBackground = true;
            retryConnectThread.Start();
        }


        /// <summary>
        /// Sets the auto-connect and disconnect state, then sends a "synergy_disconnect" command as
        /// JSON over the WebSocket. The length passed is the string's character count. After a 500
        /// ms pause, it broadcasts the OAF peer disconnect, turns the input method off and starts
        /// auto-reconnecting.
        /// </summary>
        private void RetryTimeoutDisconnect()
        {
            ConstDefine.autoconnect = true;
            ConstDefine.ConningState = Commonlib.ConnState.retryTimeoutDisconnect;
            ConstDefine.DisconnectFromPC = true;

            CmdDevData cmdDevData = new CmdDevData();
            CmdDataJson cmdJson = new CmdDataJson();
            cmdDevData.cmd_body = "";
            cmdDevData.cmd_type = "synergy_disconnect";
            cmdJson.msg_type = "cmd";
            cmdJson.msg_body = cmdDevData;
            cmdJson.src_role = "pc";
            cmdJson.category = "synergy";
            cmdJson.timestamp = LANBETECMethod.GetTimeStamp();
            string strMessage = JsonHelper.SerializeObject(cmdJson);
            LoadDll.GetInstance().WebSocketSendMessage(strMessage, strMessage.Length, 1);

            Thread.Sleep(500);

            Messenger.Default.Send<DisconnectOAFPeerMessage>(new DisconnectOAFPeerMessage { HomeOafPeerInfo = ConstDefine.CurrentpDevice });
            Messenger.Default.Send<InputMethodStatusMessage>(new InputMethodStatusMessage { IMEEnabled = false });
            Messenger.Default.Send<AutoReConnectingMessage>(new AutoReConnectingMessage() { });
        }

        /// <summary>
        /// lockInist is a plain bool that skips a nested call while one is running. It is cleared
        /// before the socket init, so it covers only the handle creation. The fixed local port 7236
        /// is passed both to Init and to InitSocket.
        /// </summary>
        private void InitCastInfo()
        {
            ConstDefine.AutoReconnecting = false;
            if (!lockInist)
            {
                lockInist = true;
                //发送m7
                ushort LPort = 7236;
                LoadDll.GetInstance().CS_API_GetMDCallbackInfo();
                // The delegates are kept in fields rather than locals, so they stay referenced
                // after this method returns.
                hcb = new heyCastInitCallBack(HeyCastInitMethond);
                mulitSizeCB = new MulitGetSizeCallBack(SizeCallback);
                mulitRotaCB = new MulitGetRotationCallBack(RotationCallback);
                uibcDataCB = new UIBCDataCallBack(UIBCDataCallback);

                log.Debug("M1-M7Log:握手之前");

                // The M7 start message goes out before the handle exists, with KeepConnectFirst
                // set.
                Messenger.Default.Send<ConnectOKStartM7Message>(new ConnectOKStartM7Message { KeepConnectFirst = true });

                // With an empty peer IP, no handle is created. The socket init is skipped as well,
                // since it also tests the IP.
                if (!String.IsNullOrEmpty(Commonlib.Global.Strpeerip))
                {
                    CurrentHandler = CommSynergy.MulitHeyCast_Mulit_Init(Commonlib.Global.Strpeerip, LPort, hcb, mulitSizeCB, mulitRotaCB, uibcDataCB);
                    try
                    {
                        // Both copies of the handle must match. The teardown paths clear both
                        // together.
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
                    if (CurrentHandler != IntPtr.Zero && !String.IsNullOrEmpty(Commonlib.Global.Strpeerip))
                        CommSynergy.HeyCast_Mulit_InitSocket(CurrentHandler, Commonlib.Global.Strpeerip, LPort);
                }
                catch
                {

                }
            }
        }


        /// <summary>
        /// The native bytes are copied before use. Data of five or more bytes is compared on its
        /// first five bytes with NewUibcTag. Data of exactly three bytes is compared with
        /// NewCastTag. Lengths 1, 2 and 4 are ignored.
        /// </summary>
        private void UIBCDataCallback(int length, IntPtr data)
        {

            if (length <= 0)
                return;
            byte[] b = new byte[length];
            Marshal.Copy(data, b, 0, length);

            log.Debug("UIBC DATA:");
            log.Debug(b);
            if (length >= 5)
            {
                bool result = true;
                for (int i = 0; i < 5; i++)
                {
                    if (CommSynergy.NewUibcTag[i] != b[i])
                    {
                        result = false;
                        break;
                    }
                }
                if (result)
                {
                    // The flags are only ever set true here, and nothing in this method clears
                    // them.
                    ConstDefine.IsNewUIBC = true;
                    CurrentObj.SendNewUIBCPhoneControl();
                }
            }
            else if (length == 3)
            {
                bool result = true;
                for (int i = 0; i < 3; i++)
                {
                    if (CommSynergy.NewCastTag[i] != b[i])
                    {
                        result = false;
                        break;
                    }
                }
                if (result)
                {
                    ConstDefine.IsNewCast = true;
                    log.Debug("New Cast R");
                }

            }

        }

        /// <summary>
        /// Shows one of two localized texts as a toast. NEWSTRING_0034 is the default, and
        /// OS121NEWSTRING_0023 is used when isNeedShowNewTips is true.
        /// </summary>
        private void SwitchSuccessTip(bool isNeedShowNewTips = false)
        {
            string text = LANBETECMethod.GetLanguageText("NEWSTRING_0034");
            if (isNeedShowNewTips) {
                text = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0023");

            }
            Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage
            {
                ContentStr = text
            });
        }
        /// <summary>
        /// A rotation of 255 is ignored. When IsResetQuality is set, the callback consumes it,
        /// clears it and returns, so exactly one rotation is skipped. With new cast, nRet is kept
        /// as rotationtype.
        /// </summary>
        private void RotationCallback(int nRet, byte bRotation)
        {
            try
            {
                log.Debug("tag k----RotationCallback");
                if (bRotation == 255)
                {
                    return;
                }
                if (IsResetQuality)
                {
                    log.Debug($"{nameof(RotationCallback)}(), {nameof(IsResetQuality)} = [{IsResetQuality}], return");
                    IsResetQuality = false;
                    return;
                }
                if (ConstDefine.IsNewCast)
                {
                    rotationtype = nRet;
                }
                // Compares the short side over the long side with 0.5625. Above that ratio, the
                // rotation is forced to 0, and the stored dimensions are swapped when the reported
                // rotation does not match their orientation. For example, 1920x1200 gives 0.625,
                // so with rotation 1 it becomes 1200 wide by 1920 high. 1920x1080 gives exactly
                // 0.5625 and passes through unchanged.
                if (VideoWidth > VideoHeight)
                {
                    if (((double)VideoHeight / (double)VideoWidth) > 0.5625)
                    {
                        if (bRotation == 1)
                        {
                            var t = VideoHeight;
                            VideoHeight = VideoWidth;
                            VideoWidth = t;
                        }
                        bRotation = 0;
                    }
                }
                else
                {
                    if (((double)VideoWidth / (double)VideoHeight) > 0.5625)
                    {
                        if (bRotation == 0)
                        {
                            var t = VideoHeight;
                            VideoHeight = VideoWidth;
                            VideoWidth = t;
                        }

                        bRotation = 0;
                    }
                }

                // StopChangeOwner and StopAutoHide come before the rotation broadcast.
                // AutoSizeChange is set last, and the player-start thread clears it one second
                // after starting.
                StopChangeOwner = true;
                StopAutoHide();
                Messenger.Default.Send<GetRotationMessage>(new GetRotationMessage { rotation = bRotation });
                VideoRotation = bRotation;
                log.Debug("VideoRotation:" + VideoRotation.ToString());
                int aa = 0;
                aa = nRet;
                log.Debug("横竖屏状态回调成功");
                AutoSizeChange = true;
            }
            catch (Exception ex)
            {
                log.Error("横竖屏状态回调失败：" + ex.ToString());
            }
        }

        /// <summary>
        /// Stores the reported size, then derives the window size and VideoRotation. When the short
        /// side over the long side is above 0.5625, the size is kept with rotation 0, and the
        /// resize window is shown. Otherwise the resize window is closed, and a landscape size is
        /// swapped to portrait with rotation 1.
        /// </summary>
        private void SizeCallback(int nRet, int nWidth, int nHeight)
        {
            try
            {
                log.Info($"SizeCallback;nWidth=>{nWidth} nHeight=>{nHeight}");
                VideoWidth = nWidth;
                VideoHeight = nHeight;
                int aa = 0;
                aa = nRet;
                // Example for the landscape case: 2400x1080 gives 0.45, so the else branch sets
                // rotation 1, VideoWidth 1080 and VideoHeight 2400. screenVedioHeight is then
                // computed from the unswapped nHeight/nWidth ratio.
                if (VideoWidth > VideoHeight)
                {
                    if (((double)VideoHeight / (double)VideoWidth) > 0.5625)
                    {
                        widthWin = VideoWidth;
                        heightWin = VideoHeight;
                        VideoRotation = 0;
                        screenVedioHeight = H * s;
                        screenVedioWidth = screenVedioHeight * widthWin / heightWin;
                        ConstDefine.IsHighOpen = true;

                        // Dispatcher.Invoke is synchronous, so this callback waits until the UI
                        // thread has shown the resize window. The window is created once and
                        // reused while the field is non-null.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (resizeW == null)
                            {
                                resizeW = new ResizeWindow();
                                resizeW.Owner = this;
                            }
                            try
                            {
                                if (resizeW != null)
                                {
                                    resizeW.Show();
                                }
                            }
                            catch { }
                        }));
                    }
                    else
                    {
                        ConstDefine.IsHighOpen = false;
                        VideoRotation = 1;
                        screenVedioWidth = W * h;
                        screenVedioHeight = screenVedioWidth * nHeight / nWidth;
                        int t = VideoWidth;
                        VideoWidth = VideoHeight;
                        VideoHeight = t;
                        widthWin = VideoWidth;
                        heightWin = VideoHeight;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (resizeW != null)
                            {
                                try
                                {
                                    resizeW.Close();
                                    resizeW = null;
                                }
                                catch { }
                            }
                        }));
                    }


                }
                else
                {
                    if (((double)VideoWidth / (double)VideoHeight) > 0.5625)
                    {
                        ConstDefine.IsHighOpen = true;
                        widthWin = VideoWidth;
                        heightWin = VideoHeight;
                        VideoRotation = 0;
                        screenVedioHeight = H * s;
                        screenVedioWidth = screenVedioHeight * widthWin / heightWin;

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (resizeW == null)
                            {
                                resizeW = new ResizeWindow();
                                resizeW.Owner = this;
                            }
                            try
                            {
                                if (resizeW != null)
                                {
                                    resizeW.Show();
                                }
                            }
                            catch { }
                        }));

                    }
                    else
                    {
                        ConstDefine.IsHighOpen = false;
                        widthWin = VideoWidth;
                        heightWin = VideoHeight;
                        // For a narrow portrait video with new cast, an nRet other than -1 is
                        // stored as rotationtype. 1 or 3 gives rotation 1, and anything else gives
                        // 0. When nRet is -1, VideoRotation keeps its previous value. Without new
                        // cast, the rotation is always 0.
                        if (ConstDefine.IsNewCast)
                        {
                            if (nRet != -1)
                            {
                                rotationtype = nRet;
                                if (nRet == 1 || nRet == 3) 
                                {
                                    VideoRotation = 1;
                                }
                                else 
                                {
                                    VideoRotation = 0;
                                }

                            }
                        }
                        else
                        {
                            VideoRotation = 0;
                        }
                        screenVedioHeight = H * s;
                        screenVedioWidth = screenVedioHeight * widthWin / heightWin;

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (resizeW != null)
                            {
                                try
                                {
                                    resizeW.Close();
                                    resizeW = null;
                                }
                                catch { }
                            }
                        }));
                    }
                }
                // The virtual navigation bar message is sent only on the first size callback. The
                // flag is then cleared either way.
                if (FirstSizeCB)
                {
                    ShowVirtualNavigationMessageThread(new VirtualNavigationMessage { Bar_state = ConstDefine.objXNState, NotKeepPosition = false }); ;
                }
                FirstSizeCB = false;
            }
            catch (Exception ex)
            {
                log.Error("视频尺寸回调失败：" + ex.ToString());
            }

        }
        /// <summary>
        /// 显示设置改变后校正窗口位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Only a negative Top is corrected. A window lying past the other edges of the work
            // area is left where it is.
            if (Top < 0)
            {
                Top = 0;
            }
            SetWidthHeight(this, widthWin, 833);
        }
        /// <summary>
        /// 返回一个比值，该比值为当前屏幕分辨率与默认分辨率之间的比值
        /// </summary>
        /// <param name="element">窗体</param>
        /// <param name="defaultW">设计时的宽</param>
        /// <param name="defaultH">设计时的高</param>
        /// <returns></returns>
        protected double SetWidthHeight(FrameworkElement element, double defaultW, double defaultH)
        {
            //获取窗体所在屏幕的宽高
            double sytemParameterWidth = SystemParameters.WorkArea.Width;//屏幕工作区域宽
            double sytemParameterHeight = SystemParameters.WorkArea.Height;//屏幕工作区的高度
            // The smaller of the two ratios is returned, so a layout scaled by it fits both ways.
            // For example, with a width ratio of 0.8 and a height ratio of 0.9, the result is 0.8.
            double s = Math.Min(sytemParameterWidth / BaseWindow.DefaultScreeenWidth, sytemParameterHeight / BaseWindow.DefaultScreeenHeight);//计算宽高的最小比值
            return s;//返回比值
        }

        /// <summary>
        /// GridMain is animated from its current size to the size in the message. The sizes are
        /// applied and the elements made visible only in the completion callback, after the
        /// animation ends.
        /// </summary>
        private void DoubleAnimMessageAct(DoubleAnimMessage obj) {
            AnimationWindowEx.ChangeWidthHeight(GridMain.Width,obj.Width,GridMain.Height,obj.Height,GridMain,(s,e) => {
                // WinScreen is given the animation's target width and height, so it ends at the
                // same size GridMain animated to. VB takes its size from the message.
                SetTheSize(obj.VBW1, obj.VBH1, 1145, 833, obj.Width, obj.Height, obj.Width, obj.Height);
                wfhtp.Visibility = Visibility.Visible;
                ContentGrid.Visibility = Visibility.Visible;
                VB.Visibility = Visibility.Visible;
                SPGrid.Visibility = Visibility.Visible;
                GridMain.Visibility = Visibility.Visible;
                WinScreen.Visibility = Visibility.Visible;
            });
        }
        /// <summary>
        /// Only VB and WinScreen receive sizes here.
        /// </summary>
        private void SetTheSize(double VBW,double VBH,double SPGW ,double SPGH ,double GMainW ,double GMainH ,double WinSW ,double WinSH) {
            VB.Width = VBW;
            VB.Height = VBH;
            WinScreen.Width = WinSW;
            WinScreen.Height = WinSH;
        }

        public void BeginDoubleAnimMessageAct(BeginDoubleAnimMessage obj)
        {
        }
    }
}
