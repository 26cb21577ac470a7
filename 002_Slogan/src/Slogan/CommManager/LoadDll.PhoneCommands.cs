/*
 * Handles text messages that a native library delivers from the connected phone and turns them
 * into application state changes and Messenger broadcasts. phoneInfoMethond copies and decodes the
 * raw buffer. It answers the websocket restart request at once and parses everything else as JSON
 * on a new thread. It then routes "cmd" messages to DealWithMsg_bodycmd and "info" messages to
 * DealWithMsg_bodyinfo. DealWithMsg_bodycmd switches on the command type and reads or writes
 * shared ConstDefine fields, sometimes under DisconnectObj or SafeMaskLockObject. For "reqksc" and
 * "net_check_req" it sends a reply through WebSocketSendMessage. SetOpenMirageWindowState,
 * CloseMirageWindow and ClosePhoneCallWin are helpers that only these command branches call.
 */
using CefSharp;
using Commonlib;

using GalaSoft.MvvmLight.Messaging;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity;
using Slogan.Entity.ConMessage;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Model;
using Slogan.Model.JsonMedol;
using Slogan.Model.Notice;
using Slogan.View;
using Slogan.View.ViewControl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Color = System.Drawing.Color;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace Slogan.CommManager
{  
    public partial class LoadDll : INotifyPropertyChanged
    {
        /// <summary>
        /// Native callback. With this attribute, the .NET Framework lets the outer catch also
        /// handle corrupted-state exceptions such as access violations raised while the unmanaged
        /// pointer is copied.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private static void phoneInfoMethond(IntPtr data,int length)
        {
            try
            {
                // A zero or negative length means there is nothing to copy, and Marshal.Copy would
                // fail on a negative count.
                if (length <= 0) return;
                byte[] buffer = new byte[length];
                System.Runtime.InteropServices.Marshal.Copy(data, buffer, 0, length);
                // The native buffer may be padded with trailing NUL characters, so they are
                // trimmed before the prefix check and JSON parsing.
                string Strdata = System.Text.Encoding.UTF8.GetString(buffer).TrimEnd('\0');
                log.Debug("phoneInfoMethond " + SensitiveService.FilterSensitive(Strdata, true, ConstDefine.PhoneNames.ToArray()));
                // The length guard keeps Substring from throwing on short payloads. The literal is
                // exactly 22 characters, so any message that starts with it triggers a restart and
                // is not parsed as JSON.
                if (Strdata.Length >= 22 && Strdata.Substring(0, 22).Equals("websocket@need@restart"))
                {
                    Messenger.Default.Send(new RestartWebSocketMessage());
                    return;
                }
                
                System.Console.WriteLine("PtrToStringAnsi" + Strdata);
                // Parsing and dispatch run on a new thread, so the native callback returns without
                // waiting for the handlers below.
                Thread getThread = new Thread(() =>
                {
                    try
                    {
                        System.Console.WriteLine("phoneInfoMethond " + Strdata);                        
                        // The payload is first read only as DataJson, to learn msg_type. It is
                        // then deserialized again below into the specific command or info shape.
                        DataJson datajson = Commonlib.JsonHelper.DeserializeJsonToObject<DataJson>(Strdata);
                        if (datajson == null) return;
                        
                        try
                        {
                            // The timestamp is updated for every JSON message that parses, whether
                            // or not its msg_type is recognised.
                            ConstDefine.lastMessageTime = DateTime.Now;
                        }
                        catch { }
                        Slogan.Model.JsonMedol.msg_type enumResult;
                        // Unknown msg_type strings fall through silently. Any exception thrown by
                        // the handlers, including ones from DealWithMsg_bodycmd, ends in the catch
                        // below and is only written to the console.
                        if (Enum.TryParse<msg_type>(datajson.msg_type, out enumResult))
                        {
                            switch (enumResult)
                            {
                                case msg_type.cmd:
                                    CmdDataJson cmddatajson = Commonlib.JsonHelper.DeserializeJsonToObject<CmdDataJson>(Strdata);
                                    DealWithMsg_bodycmd(cmddatajson.msg_body);

                                    // Logged after dispatch, so this line runs only if
                                    // DealWithMsg_bodycmd did not throw.
                                    log.Info("手机发过来的信息：" + cmddatajson.msg_body.cmd_body?.ToString() + ", " + cmddatajson.msg_body.cmd_type);
                                    break;
                                case msg_type.info:
                                    InfoDataJson infodatajson = Commonlib.JsonHelper.DeserializeJsonToObject<InfoDataJson>(Strdata);
                                    DealWithMsg_bodyinfo(infodatajson.msg_body);
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine("Exception:"+ex.ToString());
                        System.Console.WriteLine("phoneInfoMethond " + Strdata);
                        System.Console.WriteLine("Exception:"+ex.Message);
                    }
                });
                getThread.Start();
            }
            catch { }
        }

        /// <summary>
        /// Dispatches one command from the phone by its cmd_type. It returns false for a null
        /// message or a cmd_type that does not parse to the enum. It returns true for any parsed
        /// type, including those with no case or an empty case. Most branches read cmd_body through
        /// ToString(), so a null body throws out of this method unless that branch catches it.
        /// </summary>
        public static bool DealWithMsg_bodycmd(CmdDevData msg)
        {
            if (msg == null) return false;
            log.Debug(JsonHelper.SerializeObject(msg));
            Slogan.Model.JsonMedol.cmd_type enumResult;
            if (Enum.TryParse<cmd_type>(msg.cmd_type, out enumResult))
            {
                switch (enumResult)
                {
                    case cmd_type.file_open:
                        string path1 = msg.cmd_body.ToString();
                        DealWithcmd_body(path1);
                        break;
                    case cmd_type.file_transfer:
                        string path2 = msg.cmd_body.ToString();
                        DealWithcmd_body(path2);
                        break;
                    case cmd_type.hungup_call:
                        break;
                    case cmd_type.synergy_disconnect:

                        // DisconnectObj serialises this branch with synergy_disconnect_bt, so two
                        // disconnect commands never change the connection state at the same time.
                        lock (DisconnectObj)
                        {
                            if (ConstDefine.IsApiLevelLowerThanTarget((int)ONet_Api_Level.ONet_Api_Level_Common_P_OS))
                            {
                                try
                                {
                                    if (LoadDll.connectThread != null)
                                    {
                                        log.Debug("connectThread Abort:");
                                        // A running connection attempt is aborted first, so it
                                        // cannot push the state back to connected after the
                                        // disconnect is processed.
                                        LoadDll.connectThread.Abort();
                                    }
                                }
                                catch { }

                                // The ConnTimeOut check makes repeated disconnect commands no-ops:
                                // only the first one after a connection runs the teardown, because
                                // the next line sets the state to ConnTimeOut.
                                if (ConstDefine.ConningState == Commonlib.ConnState.ConnTimeOut)
                                    break;
                                ConstDefine.autoconnect = true;
                                ConstDefine.ConningState = Commonlib.ConnState.ConnTimeOut;
                                // DisconnectFromPC is set by synergy_disconnect_bt. If it is still
                                // set, the flag is consumed here and no reconnect or disconnect
                                // page is shown.
                                if (ConstDefine.DisconnectFromPC)
                                {
                                    ConstDefine.DisconnectFromPC = false;
                                    log.Debug("ConstDefine.DisconnectFromPC true!");
                                    break;
                                }

                                if (ConstDefine.IsP2P_Connect)
                                {
                                    LoadDll.GetInstance().CS_API_ONet_StopAccessory(1, 0, "0.0.0.0");
                                    log.Debug("CS_API_ONet_StopAccessory stop p2p");
                                }
                                // Short pause after stopping the accessory, before the disconnect
                                // message is broadcast.
                                Thread.Sleep(100);
                                Messenger.Default.Send<DisconnectOAFPeerMessage>(new DisconnectOAFPeerMessage { HomeOafPeerInfo = ConstDefine.CurrentpDevice});
                                log.Info("cmd_type.synergy_disconnect:");
                                Messenger.Default.Send(new InputMethodStatusMessage() { IMEEnabled = false });
                                string str_reboot = msg.cmd_body.ToString();
                                // A body of "1" asks for automatic reconnection. Any other value
                                // shows a disconnect page: if ConstDefine.disconnect is set and
                                // IsRemeber() returns true, the auto-reconnect page for the last
                                // peer is shown, otherwise the break page.
                                if (str_reboot == "1")
                                {
                                    Messenger.Default.Send(new AutoReConnectingMessage());
                                    log.Debug("msg.cmd_body" + str_reboot);
                                }
                                else
                                {
                                    log.Debug("msg.cmd_body" + str_reboot);
                                    if (ConstDefine.disconnect)
                                    {
                                        if (!ConfigDataInfoHelper.IsRemeber())
                                        {
                                            Messenger.Default.Send(new BreakReConMessage());
                                        }
                                        else
                                        {
                                            Messenger.Default.Send(new AutoReConMessage { PDevice = ConstDefine.oafPeerDevName });//设置显示断开连接页面
                                        }
                                    }
                                    else
                                    {
                                        Messenger.Default.Send(new BreakReConMessage());
                                    }
                                }
                            }
                            else
                            {
                                // Dispatcher.CurrentDispatcher is the dispatcher of the calling
                                // thread, so Invoke runs these sends synchronously on that same
                                // thread while the lock is held.
                                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
                                {
                                    Messenger.Default.Send(new MinCloseSubWindow { CloseRelay = true });
                                    Messenger.Default.Send(new CloseCastDisMessages());
                                });
                            }
                        }
                        break;
                    case cmd_type.synergy_disconnect_bt:
                        // Unlike synergy_disconnect, this path always tears down. It sets
                        // DisconnectFromPC so that a later synergy_disconnect stops before showing
                        // any page, and it clears AutoReconnecting.
                        lock (DisconnectObj)
                        {
                            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
                            {
                                ConstDefine.autoconnect = true;
                                ConstDefine.ConningState = Commonlib.ConnState.ConnTimeOut;
                                ConstDefine.DisconnectFromPC = true;
                                ConstDefine.AutoReconnecting = false;
                                Messenger.Default.Send(new MinCloseSubWindow { CloseRelay = true });
                                Messenger.Default.Send(new CloseCastDisMessages());
                            });
                            NoticeManager.Instance.CloseAllNotice();
                            // Stopping all accessories and the follow-up messages run on the
                            // thread pool, so the lock is released without waiting for them.
                            Task.Run(() =>
                            {
                                LoadDll.GetInstance().CS_API_ONet_StopAllOAccessory(0, 1, "0.0.0.0");
                                Messenger.Default.Send(new InputMethodStatusMessage() { IMEEnabled = false });
                                Messenger.Default.Send(new AutoReConnectingMessage());
                            });
                        }
                        break;
                    case cmd_type.screen_off:
                        break;
                    case cmd_type.file_transfer_mode:
                        try
                        {
                            // Only the exact bodies "exit" and "enter" change IsCanDrog. Any other
                            // body leaves it as it was.
                            if (msg.cmd_body.ToString() == "exit")
                            {
                                log.Info("drag receive exit");
                                ConstDefine.IsCanDrog = false;
                            }
                            else if(msg.cmd_body.ToString() == "enter")
                            {
                                log.Info("drag receive enter");
                                ConstDefine.IsCanDrog = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex.ToString());
                        }
                        break;
                    case cmd_type.file_pc_backup:
                        string srcfilePath = msg.cmd_body.ToString();
                        string reason = msg.reason;
                        // An empty source path is ignored. Otherwise the copy runs on a background
                        // thread, and any failure in it is swallowed.
                        if (!string.IsNullOrEmpty(srcfilePath))
                        {
                            Thread thread = new Thread(() =>
                            {
                                try
                                {
                                    // The two branches copy in the same way. The only difference
                                    // is that the "file_manager_removed" reason sends the backup
                                    // message with the "FMR" token, so only recipients registered
                                    // for that token receive it.
                                    if (reason == "file_manager_removed")
                                    {
                                        string fileRootDirectory = ConstDefine.GetUserDataPath();
                                        string fileName = Path.GetFileName(srcfilePath);
                                        string newDestfilePath = GetNewFilePath(fileRootDirectory, fileName);
                                        // The destination path comes from GetNewFilePath under the
                                        // user data folder, and File.Copy is told to overwrite any
                                        // file already at that path.
                                        File.Copy(srcfilePath, newDestfilePath, true);
                                        Messenger.Default.Send(new ShowBackupWindowMessage { FullPath = newDestfilePath }, "FMR");
                                    }
                                    else
                                    {
                                        string fileRootDirectory = ConstDefine.GetUserDataPath();
                                        string fileName = Path.GetFileName(srcfilePath);
                                        string newDestfilePath = GetNewFilePath(fileRootDirectory, fileName);
                                        File.Copy(srcfilePath, newDestfilePath, true);
                                        Messenger.Default.Send(new ShowBackupWindowMessage { FullPath = newDestfilePath});
                                    }
                                }
                                catch { }
                            });
                            thread.IsBackground = true;
                            thread.Start();
                        }
                        break;
                    case cmd_type.viewType:
                        AppActivity type;
                        // If the body does not parse, TryParse leaves type as
                        // default(AppActivity), and that default is still stored as the current
                        // activity.
                        Enum.TryParse<AppActivity>(msg.cmd_body.ToString(), out type);
                        ConstDefine.CurrentAppActivity = type;
                        // A cmd_value of 0 or more is a display id, and the activity is also
                        // recorded per display. A cmd_value of -1 or less updates only the global
                        // value.
                        if (msg.cmd_value > -1)
                        {
                            ConstDefine.ViewTypeDic[msg.cmd_value] = type;
                        }
                        break;
                    case cmd_type.ShowCover:
                        lock (ConstDefine.SafeMaskLockObject)
                        {
                            // The cover is handled unless IsBradaviaPhone is set and
                            // IsApiLevelLowerThanTarget reports true for the safe-mask level. In
                            // that one case the command is ignored.
                            if (!ConstDefine.IsBradaviaPhone || !ConstDefine.IsApiLevelLowerThanTarget((int)ONet_Api_Level.ONet_Api_Level_SafeMask))
                            {
                                if (msg.cmd_body.ToString() == "encodeOfWallpaperBitmap")
                                {
                                    // A non-negative cmd_value shows the mask on that display only
                                    // and leaves IsSafeMask unchanged. Otherwise the global
                                    // IsSafeMask flag is set and the mask goes to every listener.
                                    if (msg.cmd_value > -1)
                                    {
                                        // 多窗
                                        log.Info("show encodeOfWallpaperBitmap with displayid:" + msg.cmd_value);
                                        Messenger.Default.Send(new ShowSafeMaskMessage { DisplayId = msg.cmd_value });
                                    }
                                    else
                                    {
                                        log.Info("show encodeOfWallpaperBitmap");
                                        ConstDefine.IsSafeMask = true;
                                        Messenger.Default.Send(new ShowSafeMaskMessage());
                                    }
                                }
                            }
                        }
                        break;
                    case cmd_type.HideCover:
                        lock (ConstDefine.SafeMaskLockObject)
                        {
                            if (!ConstDefine.IsBradaviaPhone || !ConstDefine.IsApiLevelLowerThanTarget((int)ONet_Api_Level.ONet_Api_Level_SafeMask))
                            {
                                if (msg.cmd_value > -1)
                                {
                                    // Even with a display id, the mask is hidden globally when
                                    // there is no CaseWindow. The per-display hide is used only
                                    // while CaseWindow exists.
                                    if (ConstDefine.CaseWindow == null)
                                    {
                                        ConstDefine.IsSafeMask = false;
                                        Messenger.Default.Send(new HideSafeMaskMessage());
                                    }
                                    else
                                    {
                                        // 多窗
                                        log.Info("hide encodeOfWallpaperBitmap with displayid:" + msg.cmd_value);
                                        Messenger.Default.Send(new HideSafeMaskMessage() { DisplayId = msg.cmd_value});
                                    }
                                }
                                else
                                {
                                    ConstDefine.IsSafeMask = false;
                                    Messenger.Default.Send(new HideSafeMaskMessage());
                                }
                            }
                        }
                        break;
                    case cmd_type.synergy_pc_input_mode_start:
                        DataReportHelper.ReportH016();
                        long starCurPos = 0;
                        // The body packs two coordinates into one number, with X = pos / 10000 and
                        // Y = pos % 10000. For example, 3201540 gives X = 320 and Y = 1540. A body
                        // that does not parse gives 0, so both coordinates are 0.
                        long.TryParse(msg.cmd_body.ToString(), out starCurPos);
                        var stardownMsg = new InputMethodStatusMessage { CurPos = starCurPos, IMEEnabled = true, X = starCurPos / 10000, Y = starCurPos % 10000 , DisplayId = msg.cmd_value};
                        Messenger.Default.Send(stardownMsg);
                        break;
                    case cmd_type.synergy_pc_update_cursor_position:
                        // Drops an update that repeats the previous one for the same display. The
                        // stop, displayID and enable_key_event branches clear
                        // preUpdataPositionCmdMsg, so the next update after any of them is always
                        // forwarded.
                        if (preUpdataPositionCmdMsg != null && msg.cmd_value == preUpdataPositionCmdMsg.cmd_value && msg.cmd_body == preUpdataPositionCmdMsg.cmd_body)
                        {
                            break;
                        }
                        preUpdataPositionCmdMsg = msg;

                        DataReportHelper.ReportH016();
                        long curPos = 0;
                        long.TryParse(msg.cmd_body.ToString(), out curPos);
                        var DownMsg = new InputMethodStatusMessage { CurPos = curPos, IMEEnabled = true, X = curPos / 10000, Y = curPos % 10000 , DisplayId = msg.cmd_value };
                        Messenger.Default.Send(DownMsg);
                        break;
                    case cmd_type.synergy_pc_input_mode_stop:
                        preUpdataPositionCmdMsg = null;
                        Messenger.Default.Send(new InputMethodStatusMessage() { IMEEnabled = false , DisplayId = msg.cmd_value});
                        break;
                    case cmd_type.reqksc:
                        try
                        {
                            CmdDevData cmddata = new CmdDevData();
                            // If no current value is set, a fixed string of zeros is sent in its
                            // place, so the reply body is never empty.
                            cmddata.cmd_body = string.IsNullOrEmpty(ConstDefine.CurrentKSC) ? "00000000000000000000000000000000" : ConstDefine.CurrentKSC;
                            cmddata.cmd_type = "rspksc";
                            CmdDataJson cmddataJson = new CmdDataJson();
                            cmddataJson.msg_type = "cmd";
                            cmddataJson.msg_body = cmddata;
                            cmddataJson.src_role = "pc";
                            cmddataJson.category = "synergy";
                            cmddataJson.timestamp = LANBETECMethod.GetTimeStamp();
                            string pcmsgdata = JsonHelper.SerializeObject(cmddataJson);
                            log.Debug("reqksc");
                            // Replies are wrapped in the same CmdDataJson envelope used for
                            // incoming commands, with src_role "pc" and category "synergy", and
                            // then sent over the websocket.
                            LoadDll.GetInstance().WebSocketSendMessage(pcmsgdata, pcmsgdata.Length, 1);
                            log.Debug("res ksc OK!");
                        }
                        catch
                        {
                            log.Debug("res ksc failed!");
                        }
                        break;
                    case cmd_type.start_mirror_result:
                        string result = msg.cmd_body.ToString();
                        var msgd = new StartMirroEndMessage();
                        // Only the exact body "1" counts as success. Every other value, including
                        // an empty body, reports failure.
                        msgd.StartResult = "1".Equals(result);
                        Messenger.Default.Send(msgd);
                        break;
                    case cmd_type.launcherswitchstatus:
                        if (msg.cmd_body.ToString() == "1")
                        {
                            ConstDefine.IsOnLauncher = true;
                            // Entering the launcher clears the current app, so the source-app tip
                            // is refreshed with no app selected.
                            ConstDefine.CurrentAppInfo = null;
                            Messenger.Default.Send(new TipShowSrcIconMessage { });
                        }
                        else
                        {
                            ConstDefine.IsOnLauncher = false;
                        }
                        break;
                    case cmd_type.show_drag_guide:
                        // Bodies "1" and "2" choose between two localised toasts. Any other body
                        // shows nothing.
                        if (msg.cmd_body.ToString() == "1")
                        {
                            Messenger.Default.Send(new ShowToastMessage { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0037")});
                        }
                        else if (msg.cmd_body.ToString() == "2")
                        {
                            Messenger.Default.Send(new ShowToastMessage { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0038")});
                        }
                        break;
                    case cmd_type.api_level:
                        long lvl = 0;
                        // A body that does not parse sets ApiLevel to 0, and GetLevelMessage is
                        // still sent.
                        long.TryParse(msg.cmd_body.ToString(), out lvl);
                        ConstDefine.ApiLevel = lvl;
                        Messenger.Default.Send(new GetLevelMessage());
                        break;
                    case cmd_type.displayID:
                        try
                        {
                            // A display change resets cursor deduplication, so the next cursor
                            // update is always forwarded.
                            preUpdataPositionCmdMsg = null;
                            DisplayInfo info = JsonHelper.DeserializeJsonToObject<DisplayInfo>(msg.cmd_body.ToString());
                            if (ConstDefine.DisplayIds == null)
                            {
                                ConstDefine.DisplayIds = new List<DisplayInfo>();
                            }
                            // Contains and IndexOf use DisplayInfo's equality. That equality
                            // decides whether an incoming entry replaces an existing one or is
                            // appended. A body that fails to deserialize goes to the empty catch,
                            // and no message is sent.
                            if (ConstDefine.DisplayIds.Contains(info))
                            {
                                int index = ConstDefine.DisplayIds.IndexOf(info);
                                ConstDefine.DisplayIds[index] = info;
                            }
                            else
                            {
                                ConstDefine.DisplayIds.Add(info);
                            }
                            Messenger.Default.Send(new NewDisplayIdComingMessage());
                        }
                        catch
                        { }
                        break;
                    case cmd_type.open_mirage_window_status:
                        try
                        {
                            string status = msg.cmd_body.ToString();
                            SetOpenMirageWindowState(status);
                        }
                        catch (Exception ex)
                        {

                        }
                        break;
                    case cmd_type.stop_mirage_window_done:
                        // Marks the previous mirage window as fully closed and allows a new one,
                        // then tells listeners that a new window may be opened.
                        ConstDefine.IsCanNewWin = true;
                        ConstDefine.IsCloseDone = true;
                        Messenger.Default.Send(new OpenNewWindowMessage());
                        break;
                    case cmd_type.close_mirage_window:
                        log.Info("接收close_mirage_window指令");
                        // Convert.ToInt32 throws on a non-numeric body. This case has no catch, so
                        // the exception leaves DealWithMsg_bodycmd and is caught by the caller.
                        int displayId = Convert.ToInt32(msg.cmd_body);
                        CloseMirageWindow(displayId);
                        break;
                    case cmd_type.send_file_to_pc_error:
                        // The failure message is sent twice, once under each token, so that
                        // listeners registered under either "Phone" or "DragPhone" receive it.
                        Messenger.Default.Send(new FileFailMessage(), "Phone");
                        Messenger.Default.Send(new FileFailMessage(), "DragPhone");

                        Thread thread1 = new Thread(obj =>
                        {
                            //关闭拖拽引导页
                            IntPtr dragMaskHandle = FindWindow(null, "dragmask_" + LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT"));
                            // Acts only when a window with the localised drag-mask title exists.
                            // The serialized PosMessageArgs is passed to that window as a
                            // COPYDATASTRUCT through SendMessage.
                            if (dragMaskHandle != IntPtr.Zero)
                            {
                                PosMessageArgs PosMessage = new PosMessageArgs();
                                PosMessage.arg1 = "F004";
                                PosMessage.arg2 = "";
                                PosMessage.arg3 = "";
                                string strPosMessage = XmlHelper.Serialize(PosMessage);
                                ///拖拽发送数据匿名结构体
                                COPYDATASTRUCT pInfo1;
                                pInfo1.dwData = (IntPtr)100;//LOCK信令100，标识不能被关闭
                                byte[] arr = Encoding.Default.GetBytes(strPosMessage);
                                // The byte count adds one for a terminating NUL. It is measured
                                // with Encoding.Default, the system ANSI encoding, rather than
                                // with the string length.
                                pInfo1.cbData = arr.Length + 1;
                                pInfo1.lpdata = strPosMessage;
                                SendMessage(dragMaskHandle, (int)0x4A, IntPtr.Zero, ref pInfo1);
                            }
                        });
                        thread1.IsBackground = true;
                        thread1.Start();
                        break;
                    case cmd_type.net_check_req:

                        try
                        {
                            ConstDefine.ReceiveHeartBit = true;
                            // The first request only records its time and sends no reply. Each
                            // later request replies with the seconds since the previous one. For
                            // example, requests 5 seconds apart give a body of "5".
                            if (!ConstDefine.lastCheckTime.HasValue)
                            {
                                try
                                {
                                    ConstDefine.lastCheckTime = DateTime.Now;
                                }
                                catch { }
                            }
                            else
                            {
                                DateTime now = DateTime.Now;
                                // If the subtraction throws, the reply falls back to 1 second.
                                double d = 1;
                                try
                                {
                                    d = now.Subtract(ConstDefine.lastCheckTime.Value).TotalSeconds;

                                }
                                catch { }
                                ConstDefine.lastCheckTime = now;
                                try
                                {
                                    CmdDevData cmddata = new CmdDevData();
                                    cmddata.cmd_body = d.ToString();
                                    cmddata.cmd_type = "net_check_res";
                                    CmdDataJson cmddataJson = new CmdDataJson();
                                    cmddataJson.msg_type = "cmd";
                                    cmddataJson.msg_body = cmddata;
                                    cmddataJson.src_role = "pc";
                                    cmddataJson.category = "synergy";
                                    cmddataJson.timestamp = LANBETECMethod.GetTimeStamp();
                                    string pcmsgdata = JsonHelper.SerializeObject(cmddataJson);
                                    log.Debug("net_check_res" + pcmsgdata);
                                    LoadDll.GetInstance().WebSocketSendMessage(pcmsgdata, pcmsgdata.Length, 1);
                                    log.Debug("net_check_res OK!");
                                }
                                catch
                                {
                                    log.Debug("net_check_res failed!");
                                }
                            }
                        }
                        catch { }
                        break;
                    case cmd_type.sendfilecancel:
                        Messenger.Default.Send(new ReceiveNewFileCancelMessage());
                        break;
                    case cmd_type.heycast_error:
                        break;
                    case cmd_type.enable_key_event:
                        ConstDefine.UseNewInput = true;
                        preUpdataPositionCmdMsg = null;
                        break;
                    case cmd_type.synergy_interrupt_ring_phone:
                        // Repeated interrupts within 4000 ms of the last handled one return at
                        // once. For example, an interrupt 2.5 s after the previous one is ignored.
                        // The timestamp is updated only when a call window is actually visible.
                        if ((DateTime.Now - ConstDefine.Last_Interrupt_Time).TotalMilliseconds < 4000) return true;
                        if (MessagePopBoxPhone.self?.Visibility == Visibility.Visible)
                        {
                            ConstDefine.Last_Interrupt_Time = DateTime.Now;
                            ConstDefine.isIgnore = true;
                            ClosePhoneCallWin();
                        }
                        // Both windows are checked on their own, so the ringing and the in-call
                        // windows can both be closed by one command.
                        if (MessagePopBoxPhoneCalling.self?.Visibility == Visibility.Visible)
                        {
                            ConstDefine.isIgnore = true;
                            ConstDefine.Last_Interrupt_Time = DateTime.Now;
                            Messenger.Default.Send(new HideCallingWindowMessage());
                        }
                        break;
                    case cmd_type.codec_info:
                        try
                        {
                            int codec = 0;
                            int.TryParse(msg.cmd_body.ToString(),out codec);
                            // The codec number packs two digits: the units digit is the
                            // multi-screen type and the tens digit is the device codec type. For
                            // example, 27 gives 7 and 2, and 123 gives 3 and 2. A body that does
                            // not parse gives 0 for both.
                            ConstDefine.MulityScreenType = codec % 10;
                            ConstDefine.DeviceCodecType = (codec % 100) / 10;
                        }
                        catch{}
                        break;
                    case cmd_type.split_screen_state:
                        try
                        {
                            // The whole command is also sent as a JSON string under the
                            // "ShowONetMsg" token before it is handled.
                            Messenger.Default.Send(JsonHelper.SerializeObject(msg), "ShowONetMsg");
                            string enable = msg.cmd_body.ToString();                            
                            if ("1" == enable)
                            {
                                ConstDefine.IsSplitScreenNow = true;
                                // Entering split screen forces the new-window state to "0", which
                                // disallows new mirage windows, and clears the current app.
                                SetOpenMirageWindowState("0");
                                ConstDefine.CurrentAppInfo = null;
                                Messenger.Default.Send(new TipShowSrcIconMessage { });
                            }
                            else if ("0" == enable)
                            {
                                ConstDefine.IsSplitScreenNow = false;
                            }
                        }
                        catch(Exception ex)
                        {
                            log.Error("LoadDll.split_screen_state.Err:" + ex.Message);
                        }
                        break;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Allows new mirage windows only when status is "1" and the device is not in fold mode 0
        /// of fold device type 1. For example, status "1" with FoldDeviceType 1 and FoldMode 0
        /// still disallows them. Listeners get the result through CanNewWinMessage.
        /// </summary>
        static void SetOpenMirageWindowState(string status)
        {
            try
            {
                // A null status throws on Equals. The catch logs it, and neither the flag nor the
                // message is sent.
                if (status.Equals("1") && (ConstDefine.FoldDeviceType != 1 || ConstDefine.FoldMode != 0))
                {
                    ConstDefine.IsCanNewWin = true;
                    Messenger.Default.Send(new CanNewWinMessage() { IsCanNewWin = true });
                }
                else
                {
                    ConstDefine.IsCanNewWin = false;
                    Messenger.Default.Send(new CanNewWinMessage() { IsCanNewWin = false });
                }
            }
            catch(Exception ex)
            {
                log.Error("LoadDll.SetOpenMirageWindowState.Err:" + ex.Message);
            }
        }

        //关闭多窗 
        static void CloseMirageWindow(int displayId)
        {
            try
            {
                try
                {
                    // If a relay notice arrived less than a second ago and a portrait sub-window
                    // on this display runs that relay's package, the notice is re-shown on the
                    // thread pool. Its stored copy and time are cleared first, so it is shown only
                    // once.
                    if (ConstDefine.lastSubOnRelayTime.AddSeconds(1) > DateTime.Now && ConstDefine.lastSubOnRelay != null)
                    {
                        if (ConstDefine.subPortraitWindowslist.Where((t) => t.CurrentDisplayId == displayId && t.PackageName == ConstDefine.lastSubOnRelay.Relay_Base_Key_Pkg_Name).Count() > 0)
                        {
                            ConstDefine.lastSubOnRelayTime = DateTime.MinValue;
                            Slogan.Model.Notice.AppRelayRev model = ConstDefine.lastSubOnRelay;
                            ConstDefine.lastSubOnRelay = null;
                            Task.Run(() => Messenger.Default.Send(new ShowNoticeMsg("AppRelay"){ NoticeParam = model}, "ShowNoticeMsg"));
                        }
                    }
                }
                catch
                {

                }
                Messenger.Default.Send(new OpenNewWindowMessage());
                Messenger.Default.Send(new CloseSubDiplayIdWindow { CloseDisplayId = displayId});
                // Closing the display window and marking the close as done happen only if the
                // earlier sends succeed.
                ConstDefine.IsCloseDone = true;
            }
            catch (Exception ex)
            {
                log.Debug("CloseMirageWindow:" + ex.Message);
            }
            // OpenNewWindowMessage is sent again after the try block, so it goes out even when an
            // exception is logged above.
            Messenger.Default.Send(new OpenNewWindowMessage());
        }

        /// <summary>
        /// Sends one close request for the incoming-call window on the thread pool. Calls made
        /// while a request is still being sent return without sending another.
        /// </summary>
        static void ClosePhoneCallWin()
        {
            // The flag is checked both before and after taking the lock, so concurrent callers
            // skip the lock in the common case and still cannot both start a send.
            if (isClosePhoneCallWin_ing) return;
            lock (ClosePhoneCallWinLocker)
            {
                if (isClosePhoneCallWin_ing) return;
                isClosePhoneCallWin_ing = true;
                // The send runs outside the lock. The finally block clears the flag even if Send
                // throws, so later interrupts can close the window again.
                Task.Run(() =>
                {
                    try
                    {
                        try
                        {
                            Messenger.Default.Send(new ClosePhoneCallMsg
                            {
                                Flag = 1,
                                IsNeedDelay = true,
                                CloseReason = (int)PhoneCallCloseReason.反馈消失
                            }, "ClosePhoneCallWin");
                        }
                        catch (Exception ex) { }
                    }
                    finally { isClosePhoneCallWin_ing = false; }
                });
            }

        }
    }

}
