/*
 * Sets up and tears down a secondary mirroring window. InitSubWindow registers Messenger handlers
 * and then takes one of two paths. A relayed window runs a background task that connects P2P,
 * derives a resolution string, notifies the native layer and waits for a start-mirror message. Any
 * other window initializes its cast info at once. Afterwards it wires drag-and-drop, hide timers,
 * reporting and position tracking. CloseSubWindow sets isclose, sends a close_mirage_window
 * command for the current display id over the native websocket, and ends the cast; the relay task
 * checks isclose before closing the window itself.
 */
using CefSharp;
using Commonlib;
using log4net;
using Newtonsoft.Json.Linq;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Entity.OS13Message;
using Slogan.Model;
using Slogan.Model.FileTranInfo;
using Slogan.Model.JsonMedol;
using Slogan.View.GlobalArrange;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Management;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Slogan.View
{
    public partial class SubPortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        #region 私有变量

        private static object lockHelper = new object();
        /// <summary>
        /// Static, so this navigation bar state is shared by every instance of the window.
        /// </summary>
        public static Navigationbar_state objState = Navigationbar_state.Shown;
        /// <summary>
        /// Only the four right angles are mapped, so any other angle has no entry.
        /// </summary>
        private static readonly Dictionary<short, Rotation> angleToRotationMap = new Dictionary<short, Rotation>
        {
          { 0, Rotation.Rotate0},
          { 90, Rotation.Rotate90},
          { 180, Rotation.Rotate180},
          { 270, Rotation.Rotate270},
        };

        #endregion

        private void InitSubWindow()
        {
            EndMessageCount = 0;

            sdlhandle = VideoCtrl1.Handle;
            RegisterReBackMessage();
            DataReportHelper.ReportN001(appName);

            //注册消息
            Messenger.Default.Register<AppInfoUpdateMessage>(this, AppInfoUpdateAct);
            Messenger.Default.Register<VirtualNavigationMessage>(this, ShowVirtualNavigationMessage);
            Messenger.Default.Register<FilePreviewMessage>(this, "DragPhone", FilePreviewDialog);
            Messenger.Default.Register<Entity.newUIMessage.PhoneAppInfoMessage>(this, PhoneAppInfo);
            Messenger.Default.Register<ShowErrorInfoMessage4Cast>(this, ShowErrorInfoMsg);

            Messenger.Default.Register<AllDropStateMessage>(this, ChangeDropState);
            Messenger.Default.Register<AllDropStateMessageSameThread>(this, ChangeDropSameThreadState);
            Messenger.Default.Register<OSUnlockMessage>(this, OSUnlockMessageAct);
            Messenger.Default.Register<ShowSafeMaskMessage>(this, ShowSafeMaskAct);
            Messenger.Default.Register<HideSafeMaskMessage>(this, HideSafeMaskAct);
            Messenger.Default.Register<InputMethodStatusMessage>(this, InputMethodAct);
            Messenger.Default.Register<ChangeDialogDragMessage>(this, ChangeDragStatusAct);

            Messenger.Default.Register<CloseSubDiplayIdWindow>(this, CloseDisplayid);
            Messenger.Default.Register<MinCloseSubWindow>(this, MinCloseSub);
            // Start-mirror and P2P conflict messages are handled only by relay windows.
            if (IsRelay)
            {
                Messenger.Default.Register<StartMirrorMessage>(this, ReceivedStartMirrorMessage);
                Messenger.Default.Register<P2PConfictConfirmMsg>(this, ShowP2PConfictConfirmWin);
            }

            StopdispatcherT();
            StartEndMessage = false;

            if (IsRelay)
            {
                // The relay setup runs off the UI thread. Each close from here goes through
                // Dispatcher.Invoke because a WPF window must be closed on the thread that owns
                // it.
                Task.Run(() => {
                    try
                    {
                        subReqEvent29CastParam.p2pStartTime = DateTime.Now;


                        // When a P2P link is already up, the start time is cleared, so no
                        // negotiation span is timed from this point.
                        if (ConstDefine.IsP2P_Connect)
                        {
                            subReqEvent29CastParam.p2pStartTime = null;
                        }
                        int ret = LoadDll.GetInstance().StartConnectP2P(true);
                        // A result of -1 is logged as a P2P wait timeout. The failure is reported,
                        // and unless the window is already closing, a StartRelayFail dialog is
                        // requested and the window is closed.
                        if (ret == -1)
                        {
                            ReportCastFailByP2pTimeout();
                            DataReportHelper.ReportS006(2, AppName);
                            log.Info($"wait P2P timeout,OpenRelaySubView return！ConstDefine.CurrentDeviceInfo is{ConstDefine.CurrentDeviceInfo}");
                            if (!isclose)
                            {
                                Task.Run(() => Messenger.Default.Send(new ShowDialogMsg(("StartRelayFail")), "ShowDialogMsg"));
                                this.Dispatcher.Invoke(new Action(() => this.Close()));
                            }
                            
                            return;
                        }
                        else if (ret == -2)
                        {
                            // A result of -2 reports the same failure, but it closes the window
                            // without a dialog and without checking isclose.
                            ReportCastFailByP2pTimeout();
                            this.Dispatcher.Invoke(new Action(() => this.Close()));
                            return;
                        }

                        // PhoneScreen packs both sizes as width*10000+height. For 10802400 this
                        // gives a width of 1080 and a height of 2400.
                        long width = ConstDefine.PhoneScreen / 10000;
                        long height = ConstDefine.PhoneScreen % 10000;
                        string oriResolution = string.Empty;
                        // For these listed device types the larger side comes first, giving
                        // "2400*1080" for the example above. For all other devices the smaller
                        // side comes first, giving "1080*2400".
                        if (ConstDefine.oafPeerDevType == "PEUM00" || ConstDefine.oafPeerDevType == "PGU110" || ConstDefine.oafPeerDevType == "CPH2439")
                        {
                            oriResolution = width > height ? $"{width}*{height}" : $"{height}*{width}";
                        }
                        else
                        {
                            oriResolution = width < height ? $"{width}*{height}" : $"{height}*{width}";
                        }

                        subReqEvent29CastParam.CalP2pNegoTime();

                        log.Debug("Call Notify_HeySynergy_Relay(), realy resolution = [" + oriResolution + "]");
                        // The resolution string, local device id, port and package name are passed
                        // to the native layer to start the relayed cast.
                        LoadDll.GetInstance().Notify_HeySynergy_Relay(true, ConstDefine.LocalDeviceId, port, PackageName, oriResolution, true);


                        IsWaitStartMirror = true;
                        log.Debug("first relaywindow wait startmirror start!");
                    }
                    catch (Exception ex)
                    {
                        // Any exception during relay setup is logged, and the window is closed
                        // unless closing is already under way.
                        log.Error("relay subwindow start failed: " + ex);
                        if (!isclose)
                        {
                            this.Dispatcher.Invoke(new Action(() => this.Close()));
                        }
                    }
                 });
            }
            else
            {
                // Without relay there is no P2P negotiation, so its time is reported as "0" and
                // the cast info is set up at once.
                subReqEvent29CastParam.p2pNegoTime = "0";
                InitCastInfo();
            }


            // Drops are allowed in these two connection states, except for a relay window when no
            // CaseWindow exists. In other states AllowDrop keeps its current value.
            if (ConstDefine.ConningState == ConnState.SbIntelscreen || ConstDefine.ConningState == ConnState.PhoneScreenThenUSBOrWifi)
            {
                if (IsRelay && ConstDefine.CaseWindow == null)
                {
                    this.AllowDrop = false;
                }
                else
                {
                    this.AllowDrop = true;
                }
            }

            BuildMask();
            txtbox.Text = LANBETECMethod.GetLanguageText("UnLock_Screen");
            TSetting = ConstDefine.ExeCName;
            // Each handler is removed before it is added, so running this setup again never
            // subscribes it twice. A double subscription would handle every drag event twice.
            this.PreviewDragEnter -= PortraitWindow_PreviewDragEnter;
            this.PreviewDragEnter += PortraitWindow_PreviewDragEnter;
            this.DragEnter -= new DragEventHandler(Window_DragEnter);
            this.DragEnter += new DragEventHandler(Window_DragEnter);
            this.DragLeave -= HomeWin_DragLeave;
            this.DragLeave += HomeWin_DragLeave;
            this.DragOver -= new DragEventHandler(Window_DragOver);
            this.DragOver += new DragEventHandler(Window_DragOver);
            this.Drop -= new DragEventHandler(Window_Drop);
            this.Drop += new DragEventHandler(Window_Drop);
            //解决用户的手机进行横竖屏切换后，大的鼠标焦点区域遮罩到别的APP
            if (Top < 0)
            {
                Top = 0;
            }
            ResetHideTimer(false);
            ResetTopHideTimer(false);
            DataReportHelper.ReportH002();
            startTime = DateTime.Now;
            IntView();
            Messenger.Default.Register<UpdateSettingMessage>(this, UpdateSettingAct);
            Messenger.Default.Register<View.DragMask.ShowOtherMaskMessage>(this, ShowDragMaskOtherAct);
            // File contents from the phone are received only on the MaskToken channel.
            Messenger.Default.Register<FilesContentFormPhone>(this, MaskToken, ReadDragFileAct);

            if (Owner != null)
            {
                Owner.Opacity = 1;
            }

            // Moving and resizing share one handler. It is also called once right away, so the
            // initial position is applied without waiting for an event.
            this.LocationChanged += PortraitWindow_LocationChanged;
            this.SizeChanged += PortraitWindow_LocationChanged;
            this.IsVisibleChanged += PortraitWindow_IsVisibleChanged;
            PortraitWindow_LocationChanged(this, new EventArgs());
        }

        private void CloseSubWindow()
        {
            DataReportHelper.ReportH005();
            // isclose is set first so that the relay task's isclose checks skip their own close of
            // the window.
            isclose = true;
            // The command names the display being closed. It is wrapped in a cmd envelope with
            // role pc, category synergy and a timestamp.
            CmdDevData _d = new CmdDevData();
            _d.cmd_body = this.CurrentDisplayId.ToString();
            _d.cmd_type = "close_mirage_window";

            CmdDataJson _dchange = new CmdDataJson();
            _dchange.msg_type = "cmd";
            _dchange.msg_body = _d;
            _dchange.src_role = "pc";
            _dchange.category = "synergy";
            _dchange.timestamp = LANBETECMethod.GetTimeStamp();
            string _jsonstr = JsonHelper.SerializeObject(_dchange);
            log.Info("close_mirage_window" + _jsonstr + "   " + AppName);

            // The serialized JSON and its character count go to the native websocket sender before
            // the cast is torn down.
            LoadDll.GetInstance().WebSocketSendMessage(_jsonstr, _jsonstr.Length, 1);
            IsCloseAnimateWindow = true;
            CloseCast();
        }
    }
}
