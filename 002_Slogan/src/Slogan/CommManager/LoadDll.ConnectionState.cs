/*
 * Handles the native pairing library's connection-state and QR-code callbacks and turns them into
 * shared state in ConstDefine and Global, plus Messenger messages for the UI. The Part5 callback
 * maps an error code and a numeric state (0 to 3) to one action: a connecting notice, storing the
 * peer and starting a connect thread, a reconnect prompt, or a teardown through OnDisconnected.
 * OnDisconnected resets the shared connection fields, aborts that connect thread and picks the
 * reconnect message. Part6 registers the QR result callback, which builds the JSON QR payload or
 * reports an error. CS_API_CancelWebsocketOffer registers StopWebsOffer, which disconnects the
 * peer stored by the Part5 callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Slogan.Entity;
using Slogan.Entity.ConMessage;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.JsonMedol;
using Slogan.Model.JsonMedol;
using Slogan.View;

namespace Slogan.CommManager
{
    public partial class LoadDll : INotifyPropertyChanged
    {
        /// <summary>
        /// Lets the catch blocks in this native callback also catch corrupted-state exceptions such
        /// as access violations, which the .NET Framework would otherwise not deliver to managed
        /// handlers. The method returns false only when the main processing block throws; every
        /// other path returns true.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private bool createCS_API_RegisterPairEventCbs_Part5Callback(oafPeerInfo_t pDevice, String localIp, int preStateEvt, int nowStateEvt, int channeltype,int mccType, int errCode, IntPtr ctx)
        {
            // Sent with the "ShowONetMsg" token, so only recipients registered with that token
            // receive this trace text.
            Messenger.Default.Send<string>(string.Format("Part5Callback preStateEvt[{0}],nowStateEvt[{1}],errCode[{2}]", preStateEvt, nowStateEvt, errCode), "ShowONetMsg");
            log.Info("createCS_API_RegisterPairEventCbs_Part5Callback  之前状态 : " + preStateEvt.ToString() + "当前状态 ： " + nowStateEvt.ToString() + "错误码 ： " + errCode.ToString());
            log.Debug("channel type:" + channeltype.ToString());
            log.Debug("mcc type:" + mccType.ToString());
            log.Debug("p2pChannel type:" + pDevice.channelInfo.p2pChannel.ToString());
            log.Debug("pcApChannel type:" + pDevice.channelInfo.pcApChannel.ToString());
            log.Debug("phoneApChannel type:" + pDevice.channelInfo.phoneApChannel.ToString());
            try
            {
                // Joins the three channels as phone AP, PC AP, then P2P, e.g. 36, 149 and 6 give
                // "36-149-6". If this throws, the empty catch keeps the previous value.
                ConstDefine.Phone_Pc_Channel = string.Format("{0}-{1}-{2}",pDevice.channelInfo.phoneApChannel, pDevice.channelInfo.pcApChannel, pDevice.channelInfo.p2pChannel);
            }
            catch { }
            // Any int casts to the enum. A code with no named member matches none of the checks
            // below and ends in the final BreakReConMessage branch.
            QcodeErrCode_t errorenum = (QcodeErrCode_t)errCode;
            // Rejection, pairing timeout and user-cancelled authentication all end by sending
            // WiFiBlueToolMessage. Only the cancelled case first stops casting, and only when the
            // cast window exists and is visible.
            if (errorenum == QcodeErrCode_t.ERR_REJECTED_BY_USER_NOT_LANBETEC || errorenum.Equals(QcodeErrCode_t.ERR_PAIRING_TIMEOUT_NOT_LANBETEC) || errorenum.Equals(QcodeErrCode_t.ERR_PAIRING_USER_AUTH_CANCELLED_NOT_LANBETEC))
            {
                if ((QcodeErrCode_t)errCode == QcodeErrCode_t.ERR_PAIRING_USER_AUTH_CANCELLED_NOT_LANBETEC)
                {
                    if (ConstDefine.CaseWindow != null)
                    {
                        if (ConstDefine.CaseWindow.IsVisible)
                        {
                            Messenger.Default.Send<StopCastMessage>(new StopCastMessage());
                            log.Info("line 1021:Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());");
                        }
                    }
                }
                Messenger.Default.Send<WiFiBlueToolMessage>(new WiFiBlueToolMessage());
            }
            else if (((QcodeErrCode_t)errCode == QcodeErrCode_t.ERR_EXCHANGE_HEALTHIP_FAIL || (QcodeErrCode_t)errCode == QcodeErrCode_t.ERR_TIMEOUT) 
                && nowStateEvt == 1)
            {
                log.Debug("show error page:" + ((QcodeErrCode_t)errCode).ToString());
                Messenger.Default.Send<ShowErrorWinMessage>(new ShowErrorWinMessage()
                {
                    error_message = "ERR_TIMEOUT"
                });
            }
            else
            {
                // Success and timeout both run the full peer handling. Timeout differs only in
                // that the device name and type are neither kept nor persisted.
                if ((QcodeErrCode_t)errCode == QcodeErrCode_t.ERR_SUCCEED || (QcodeErrCode_t)errCode == QcodeErrCode_t.ERR_TIMEOUT)
                {
                    try
                    {
                        log.Info("createCS_API_RegisterPairEventCbs_Part5Callback");
                        oafDevInfo peerDevice = new oafDevInfo();
                        peerDevice.Btpaired = pDevice.btInfo.paired;
                        // Byte arrays become colon-separated uppercase hex, e.g. {0xA0, 0x1B}
                        // gives "A0:1B".
                        peerDevice.Btmac = BitConverter.ToString(pDevice.btInfo.mac).Replace("-", ":");
                        peerDevice.Blepaired = pDevice.bleInfo.paired;
                        // The BLE address is a numeric field, so its bytes come from
                        // BitConverter.GetBytes in the machine's byte order before formatting.
                        peerDevice.Blemac = BitConverter.ToString(BitConverter.GetBytes(pDevice.bleInfo.addr)).Replace("-", ":");
                        peerDevice.Wifiip = pDevice.wifiInfo.ip.ByteArraytoIp();
                        peerDevice.Wifipaired = pDevice.wifiInfo.paired;
                        peerDevice.Wifimac = BitConverter.ToString(pDevice.wifiInfo.mac).Replace("-", ":");
                        peerDevice.Wifiport = pDevice.wifiInfo.port;
                        // The name's UTF-16 bytes are decoded again as UTF-8. The result is cut at
                        // the first NUL, but only when that NUL is not the first character
                        // (IndexOf > 0).
                        pDevice.oafPeerDevName = Encoding.UTF8.GetString(Encoding.Unicode.GetBytes(pDevice.oafPeerDevName));
                        if (pDevice.oafPeerDevName.IndexOf('\0') > 0)
                        {
                            pDevice.oafPeerDevName = pDevice.oafPeerDevName.Substring(0, pDevice.oafPeerDevName.IndexOf('\0'));
                        }
                        // The name passes through SensitiveService before it is logged.
                        log.Debug("createCS_API_RegisterPairEventCbs_Part5Callback device Name:" + SensitiveService.FilterSensitive(pDevice.oafPeerDevName));
                        if (errorenum == QcodeErrCode_t.ERR_SUCCEED)
                        {
                            peerDevice.oafPeerDevName = pDevice.oafPeerDevName;
                            ConstDefine.oafPeerDevName = pDevice.oafPeerDevName;
                        }
                        else
                        {
                            log.Debug("ErrorCode:" + errCode.ToString() + ",not update device Name");
                        }
                        // The type comes from a native wide-string pointer. A null pointer gives
                        // null, and the type handling is then skipped.
                        string oafpeerDevType = Marshal.PtrToStringUni(pDevice.oafPeerDevType);
                        if (oafpeerDevType != null)
                        {
                            oafpeerDevType = Encoding.UTF8.GetString(Encoding.Unicode.GetBytes(oafpeerDevType));
                            // Unlike the name, the type is cut at the last NUL, so "ab\0cd\0"
                            // keeps "ab\0cd".
                            if (oafpeerDevType.LastIndexOf('\0') != -1)
                            {
                                oafpeerDevType = oafpeerDevType.Substring(0, oafpeerDevType.LastIndexOf('\0'));
                            }
                            // An "Unknown type" value (case-insensitive) is logged but never
                            // overwrites the stored type, so a previously known type survives.
                            if (!"Unknown type".Equals(oafpeerDevType, StringComparison.CurrentCultureIgnoreCase))               
                            {
                                peerDevice.oafPeerDevType = oafpeerDevType;
                                ConstDefine.oafPeerDevType = oafpeerDevType;
                            }
                            log.Debug("createCS_API_RegisterPairEventCbs_Part5Callback device type:" + oafpeerDevType);
                        }

                        // The three MAC strings are passed as extra values to mask, and the device
                        // name is masked too, before the serialized peer is logged.
                        List<string> list = new List<string>() { peerDevice.Btmac, peerDevice.Blemac, peerDevice.Wifimac };
                        log.Debug("createCS_API_RegisterPairEventCbs_Part5Callback" + SensitiveService.FilterSensitive(JsonHelper.SerializeObject(peerDevice), new string[] { peerDevice.oafPeerDevName }).FilterSensitive(true, list.ToArray()));
                        // The local IP is recorded for every state, not only for a completed
                        // connection.
                        Global.Localip = localIp;
                        switch (nowStateEvt)
                        {
                            case 0:
                                // The connecting notices are skipped when OAFPairType is 1.
                                if (ConstDefine.OAFPairType != 1)
                                {
                                    Messenger.Default.Send<ConnectMessage>(new ConnectMessage());
                                    Messenger.Default.Send<ConnectingMessage>(new ConnectingMessage());
                                    log.Info("Messenger.Default.Send<ConnectingMessage>(new ConnectingMessage());");
                                }
                                break;
                            // Only this state stores the peer as the current device.
                            // OnDisconnected and StopWebsOffer later act on these stored fields.
                            case 1:
                                Global.Localip = localIp;
                                ConstDefine.CurrentDeviceInfo = peerDevice;
                                ConstDefine.CurrentpDevice = pDevice;
                                Global.Strpeerip = peerDevice.Wifiip;

                                // Only channel type 1 sets the 5G flag; every other value clears
                                // it.
                                if (channeltype == 1)
                                {
                                    ConstDefine.CurrentOn5G = true;
                                }
                                else
                                {
                                    ConstDefine.CurrentOn5G = false;
                                }
                                ConstDefine.MccType = mccType;

                                // An unpaired Wi-Fi link is announced as a QR-code connection, and
                                // a paired one as automatic.
                                if (peerDevice.Wifipaired == false)
                                {
                                    Messenger.Default.Send<StartAcceptOAFAccessoryMessage>(new StartAcceptOAFAccessoryMessage()
                                    {
                                        ConType = (int)ConectType.QRCODE
                                    });
                                }
                                else
                                {
                                    Messenger.Default.Send<StartAcceptOAFAccessoryMessage>(new StartAcceptOAFAccessoryMessage()
                                    {
                                        ConType = (int)ConectType.AUTO
                                    });
                                }
                                // Name and type are persisted only on success. On timeout the
                                // stored values from an earlier pairing stay.
                                if (errorenum == QcodeErrCode_t.ERR_SUCCEED)
                                {
                                    ConfigDataInfoHelper.UpdateoafPeerDevType(ConstDefine.oafPeerDevType);
                                    ConfigDataInfoHelper.UpdateoafPeerDevName(ConstDefine.oafPeerDevName);
                                }
                                else
                                {
                                    log.Debug("ErrorCode:" + errCode.ToString() + ",not update device Name");
                                }

                                oafDeviceIdInfo_t deviceInf = new oafDeviceIdInfo_t(true);
                                // The device IDs are filled only when the native call returns 0.
                                // Otherwise the report IDs keep their old values.
                                int res = GetDeviceId(ref deviceInf);
                                if (res == 0)
                                {
                                    // Each ID becomes lowercase hex with the dashes removed, e.g.
                                    // bytes 0A-1B give "0a1b".
                                    DataReportHelper.PCID = BitConverter.ToString(deviceInf.localDeviceId).TrimEnd(Convert.ToChar(0)).ToLower().Replace("-", "");
                                    DataReportHelper.PhoneID = BitConverter.ToString(deviceInf.remoteDeviceId).TrimEnd(Convert.ToChar(0)).ToLower().Replace("-", "");
                                }
                                // The wait for phone data runs on its own thread, so this native
                                // callback returns at once. OnDisconnected aborts this thread
                                // through the shared connectThread field.
                                connectThread = new Thread(() =>
                                {
                                    try
                                    {
                                        log.Debug($"createCS_API_RegisterPairEventCbs_Part5Callback ConstDefine.OAFPairType = {ConstDefine.OAFPairType}");
                                        // With pair type 0 or a QR connection, ConnectOkMessage is
                                        // delayed until the phone has reported its API level and
                                        // screen value. These two fields are reset to 0 by
                                        // OnDisconnected.
                                        if (ConstDefine.OAFPairType == 0 || ConstDefine.ConnectByQR)
                                        {  
                                            int apiCount = 0;
                                            // Polls every 100 ms and gives up after the 51st
                                            // sleep, about 5.1 seconds, then continues even if
                                            // ApiLevel is still 0.
                                            while (ConstDefine.ApiLevel <= 0)
                                            {
                                                Thread.Sleep(100);
                                                apiCount++;
                                                if (apiCount > 50)
                                                {
                                                    break;
                                                }
                                            }
                                            // Below API level 1210 the screen wait is capped at
                                            // about 5.1 seconds in the same way. At or above it
                                            // the loop below has no cap and ends only when
                                            // PhoneScreen turns positive or the thread is aborted.
                                            if (ConstDefine.IsApiLevelLowerThanTarget(1210))
                                            {
                                                int timecount = 0;
                                                while (ConstDefine.PhoneScreen <= 0)
                                                {
                                                    Thread.Sleep(100);
                                                    timecount++;
                                                    if (timecount > 50)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                while (ConstDefine.PhoneScreen <= 0)
                                                {
                                                    Thread.Sleep(100);
                                                }
                                            }
                                            // Dispatched to the UI thread, so ConnectOkMessage
                                            // recipients run on the dispatcher.
                                            App.Current.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                log.Debug("createCS_API_RegisterPairEventCbs_Part5Callback ConnectOkMessage");
                                                Messenger.Default.Send<ConnectOkMessage>(new ConnectOkMessage() { LocalAddr = localIp, PeerAddr = peerDevice.Wifiip, ConType = 1 });
                                            }));
                                        }
                                        else
                                        {
                                            // On the other pair types, ConnectOkMessage is sent
                                            // only when mccType is not -1, and it is sent from the
                                            // thread pool without waiting for phone data.
                                            if(mccType != -1)
                                            {
                                                log.Debug("createCS_API_RegisterPairEventCbs_Part5Callback ConnectOkMessage 2");
                                                Task.Run(() => Messenger.Default.Send<ConnectOkMessage>(new ConnectOkMessage() { LocalAddr = localIp, PeerAddr = peerDevice.Wifiip, ConType = 1 }));
                                            }                                                
                                        }
                                    }
                                    catch
                                    {

                                    }
                                })
                                {
                                    // Highest priority so the polling wakes promptly after each
                                    // 100 ms sleep.
                                    Priority = ThreadPriority.Highest
                                };
                                connectThread.Start();
                                break;
                            case 2:
                                // While auto-reconnect is already running, this state changes
                                // nothing. Otherwise BLE support chooses the auto-reconnect flow
                                // over the plain break prompt.
                                if (ConstDefine.AutoReconnecting == false)
                                {
                                    if (ConstDefine.Blesupport)
                                    {
                                        Messenger.Default.Send<AutoReConnectingMessage>(new AutoReConnectingMessage());
                                    }
                                    else
                                    {
                                        Messenger.Default.Send<BreakReConMessage>(new BreakReConMessage());
                                    }
                                }
                                break;
                            case 3:
                                log.Info("createCS_API_RegisterPairEventCbs_Part5Callback  53 ");
                                try
                                {
                                    // A failure report is sent only for pair type 1 when neither
                                    // the BT nor the P2P link is up. The elapsed time comes from
                                    // StartConnectTime.
                                    if (ConstDefine.OAFPairType == 1 && !ConstDefine.IsBT_Connect && !ConstDefine.IsP2P_Connect)
                                    {
                                        // Convert.ToInt64 rounds to the nearest whole second, with
                                        // halves going to the even number, e.g. 12.5 s gives 12
                                        // and 13.5 s gives 14.
                                        long span = Convert.ToInt64((DateTime.Now.Subtract(ConstDefine.StartConnectTime)).TotalSeconds);
                                        DataReportHelper.ReportS002(span, false, false);
                                    }
                                    // The teardown rule is: pair type 0 or QR always disconnects;
                                    // mccType -1 disconnects only without a P2P link; any other
                                    // mccType disconnects only without a BT link.
                                    bool doDisConnect = false;
                                    if (ConstDefine.OAFPairType == 0 || ConstDefine.ConnectByQR)
                                    {
                                        doDisConnect = true;
                                    }
                                    else if(mccType == -1)
                                    {
                                         if(!ConstDefine.IsP2P_Connect)
                                         {
                                            doDisConnect = true;
                                         }                                         
                                    }
                                    else
                                    {
                                        if (!ConstDefine.IsBT_Connect)
                                        {
                                            doDisConnect = true;
                                        }                                       
                                    }
                                    if (doDisConnect)
                                    {
                                        // OnDisconnected sets ConningState to ALERT, so a second
                                        // state-3 callback that enters this lock after the first
                                        // finds ALERT and does not run the teardown twice.
                                        lock (disconnectLocker)
                                        {
                                            if (ConstDefine.ConningState != ConnState.ALERT)
                                            {
                                                OnDisconnected();
                                            }
                                        }
                                    }
                                }
                                catch (Exception ee)
                                {
                                    log.Error(ee);
                                }
                                break;
                        }
                        return true;
                    }
                    catch (Exception ee)
                    {
                        log.Error("createCS_API_RegisterPairEventCbs_Part5Callback ex" + ee.Message);
                        return false;
                    }
                }
                else
                {
                    // Codes other than success or timeout that were not handled above end here.
                    Messenger.Default.Send<BreakReConMessage>(new BreakReConMessage());
                }

            }
            return true;
        }

        /// <summary>
        /// Tears down a connection. It closes file-transfer UI, resets the shared pairing fields,
        /// stops the connect thread, then sends the reconnect message that matches the flags and
        /// the state before teardown. Any exception is logged and swallowed.
        /// </summary>
        private static void OnDisconnected()
        {
            try
            {
                log.Info("enter OnDisiconnetecd event");
                log.Debug("ConstDefine.ConningState" + ConstDefine.ConningState.ToString());
                ConstDefine.AcceptPCControl = true;
                // When autoconnect is set, the cast display is closed, but only if the cast window
                // is visible.
                if (ConstDefine.autoconnect)
                {
                    // Each BeginInvoke only queues its work on the UI thread and returns. The
                    // field resets below do not wait for these UI actions. Each action swallows
                    // its own exceptions so one failure cannot stop the others.
                    App.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            if (ConstDefine.CaseWindow != null)
                            {
                                if (ConstDefine.CaseWindow.IsVisible)
                                {
                                    Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());
                                    log.Debug("line:2789 Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());");
                                }
                            }
                        }
                        catch { }
                    }));
                }
                // Cancels a PC-side transfer by its session code, but only while that transfer
                // window is enabled. The "PC", "Phone" and "DragPhone" tokens route each cancel to
                // a different recipient.
                App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (FiletransWindow.instance != null)
                        {
                            if (FiletransWindow.Instance.IsEnabled)
                            {
                                Messenger.Default.Send<FileCancleMessage>(new FileCancleMessage()
                                {
                                    SessionCode = ConstDefine.SessionCode
                                }, "PC");
                            }
                        }
                    }
                    catch { }
                }));
                App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (FiletransPhoneWindow.instance != null)
                        {
                            if (FiletransPhoneWindow.Instance.IsEnabled)
                            {
                                Messenger.Default.Send<FileCancleMessage>(new FileCancleMessage()
                                {
                                    SessionCode = ConstDefine.PhoneSessionCode
                                }, "Phone");
                            }
                        }
                    }
                    catch { }
                }));
                App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (FiletransDragPhoneWindow.instance != null)
                        {
                            if (FiletransDragPhoneWindow.Instance.IsLoaded)
                            {
                                // DragCancelByUser is set before the cancel is sent, so the drag
                                // recipient sees it as set when it handles the cancel.
                                ConstDefine.DragCancelByUser = true;
                                Messenger.Default.Send<FileCancleMessage>(new FileCancleMessage()
                                {
                                    SessionCode = ConstDefine.PhoneSessionCode
                                }, "DragPhone");
                            }
                        }
                    }
                    catch { }
                }));
                // These fields return to -1 or 0, which is the state before pairing. The connect
                // thread's polling then waits for fresh ApiLevel and PhoneScreen values on the
                // next connection.
                ConstDefine.OAFPairType = -1;
                ConstDefine.FoldDeviceType = -1;
                ConstDefine.FoldMode = -1;
                ConstDefine.AccountPairResultWithPhone = -1;
                ConstDefine.mresAccountPairResult.Reset();
                ConstDefine.PhoneScreen = 0;
                ConstDefine.ApiLevel = 0;
                // The state is captured before it is overwritten with ALERT, because the
                // QR-connection check below depends on the earlier state.
                var stateBeforeAlert = ConstDefine.ConningState;
                ConstDefine.ConningState = ConnState.ALERT;
                ConstDefine.RemoteOnetVersion = 0;
                try
                {
                    if (connectThread != null)
                    {
                        log.Debug("connectThread Abort:");
                        // Ends a connect thread that may still be polling for phone data. Any
                        // exception from Abort or a finished thread is swallowed, and the field is
                        // then cleared.
                        connectThread.Abort();
                        connectThread = null;
                    }
                }
                catch { }
                (System.Windows.Application.Current as App).StopSuspendSleep();
                // autoconnect works as a one-shot flag. It is consumed here, and no reconnect
                // message is sent on that path.
                if (ConstDefine.autoconnect)
                {
                    ConstDefine.autoconnect = false;
                }
                else if (ConstDefine.disconnect)
                {

                    // QcodeConnectionMessage is sent only when the state before teardown was Wi-Fi
                    // P2P, Wi-Fi AP, PC-has-phone or BT HID.
                    if ((stateBeforeAlert == ConnState.WIFI_P2P
                        || stateBeforeAlert == ConnState.WIFI_AP || stateBeforeAlert == ConnState.WIFI_PC_HAS_PHONE)
                         || stateBeforeAlert == ConnState.BT_HID)
                    {
                        Messenger.Default.Send<QcodeConnectionMessage>(new QcodeConnectionMessage());
                        log.Debug(stateBeforeAlert.ToString() + " Messenger.Default.Send<QcodeConnectionMessage>(new QcodeConnectionMessage());");
                    }
                    // Both sub-branches send the same message, chosen by BLE support. The Wi-Fi
                    // case differs only in also reporting E001 and logging the reconnect state.
                    if (Global.ConnedState == ConnState.wifi)
                    {
                        if (!ConstDefine.AutoReconnecting)
                        {
                            log.Debug("!ConstDefine.AutoReconnecting");
                            if (ConstDefine.Blesupport)
                            {
                                Messenger.Default.Send<AutoReConnectingMessage>(new AutoReConnectingMessage());
                            }
                            else
                            {
                                Messenger.Default.Send<BreakReConMessage>(new BreakReConMessage());
                            }
                        }
                        else
                        {
                            log.Debug("断开");
                            if (ConstDefine.Blesupport)
                            {
                                Messenger.Default.Send<AutoReConnectingMessage>(new AutoReConnectingMessage());
                            }
                            else
                            {
                                Messenger.Default.Send<BreakReConMessage>(new BreakReConMessage());
                            }
                        }
                        DataReportHelper.ReportE001();
                        log.Debug(ConstDefine.ConningState.ToString() + "  Messenger.Default.Send<AutoReConnectingMessage>(new AutoReConnectingMessage());");
                    }
                    else
                    {
                        log.Debug("断开 alert");
                        if (ConstDefine.Blesupport)
                        {
                            Messenger.Default.Send<AutoReConnectingMessage>(new AutoReConnectingMessage());
                        }
                        else
                        {
                            Messenger.Default.Send<BreakReConMessage>(new BreakReConMessage());
                        }
                    }
                }

                else
                {
                    // Reached when neither autoconnect nor disconnect is set. It always sends the
                    // break prompt and reports E001.
                    Messenger.Default.Send<BreakReConMessage>(new BreakReConMessage());
                    DataReportHelper.ReportE001();


                }
            }
            catch (Exception ee)
            {
                log.Error("AfterDisConnected error :" + ee.Message);
            }
        }


 
        /// <summary>
        /// Registers the QR-code result callback. The delegate is kept in a field so the garbage
        /// collector cannot collect it while native code holds its pointer. If registration fails,
        /// CS_API_CallQRCode(false) is called on the shared instance, and true is still returned.
        /// Only an exception makes the method return false.
        /// </summary>
        public bool CS_API_RegisterPairEventCbs_Part6()
        {
            try
            {
                if (CS_API_RegisterPairEventCbs_Part6cb == null)
                {
                    CS_API_RegisterPairEventCbs_Part6cb = OnONetQRCodeResultCallback;
                }
                if (!CS_API_RegisterPairEventCbs_Part6CallBackDir(CS_API_RegisterPairEventCbs_Part6cb))
                {
                    GetInstance().CS_API_CallQRCode(false);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_RegisterPairEventCbs_Part6CallBackDir(CS_API_RegisterPairEventCbs_Part6CallBack callBack = null)
        {
            // The export is looked up in the loaded module on every call. If it is missing, false
            // is returned and nothing is registered.
            IntPtr funcaddr = NativeMethods.GetProcAddress(
                hModule, "CS_API_RegisterPairEventCbs_Part6");
            if (funcaddr == IntPtr.Zero)
            {
                return false;
            }
            var funvb = (CS_API_RegisterPairEventCbs_Part6Dele)Marshal.GetDelegateForFunctionPointer(
                funcaddr, typeof(CS_API_RegisterPairEventCbs_Part6Dele));
            try
            {
                // A native return value of 0 means success. A native exception makes the method
                // return false.
                return funvb(callBack) == 0;
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Runs when the native side has produced QR data. On success it builds the QR JSON
        /// payload, stores it in Global.StrQcode and sends it to the UI. Each error code gets its
        /// own message, and every error path returns false.
        /// </summary>
        private bool OnONetQRCodeResultCallback(qrCodeInfo_t pQRCodeInfo, QcodeErrCode_t ErrCode_t, IntPtr ctx)
        {
            // The wait handle is signalled first, so a caller waiting for the QR result wakes on
            // every outcome, including errors.
            mresCallQR?.Set();
            log.Info($"OnONetQRCodeResultCallback isApM[{isApM}] ErrCode_t[{ErrCode_t}]");
            if (ErrCode_t.Equals(QcodeErrCode_t.ERR_SUCCEED))
            {
                // A missing Bluetooth MAC is only logged. The payload is still built with the
                // empty or null value.
                string mac = ConstDefine.GetBlueMac();
                if (string.IsNullOrEmpty(mac))
                {
                    log.Info("BT is unavailable");
                }
                // isApM chooses the AP payload, which also carries the SSID and password, over the
                // P2P payload. Both use the same hex encoding and the same fallback server
                // address.
                if (isApM)
                {
                    QcodeApJson qw = new QcodeApJson();
                    // Device ID, alias, KSC and model ID byte arrays become uppercase hex without
                    // dashes, e.g. {0x0A, 0x1B} gives "0A1B". An empty local IP is replaced by a
                    // fixed fallback address.
                    QcodeApData ap = new QcodeApData() { BtMac = mac, Mac = pQRCodeInfo.mac ,
                        Ssid = pQRCodeInfo.ssid, Pwd = pQRCodeInfo.pwd,
                        ServerIp = string.IsNullOrEmpty(pQRCodeInfo.localIp)?"192.168.137.1": pQRCodeInfo.localIp.ToString(),
                        ServerPort = Port.ToString(),
                        DeviceId = BitConverter.ToString(pQRCodeInfo.deviceId).Replace("-", ""),
                        KscAlias = BitConverter.ToString(pQRCodeInfo.alias).Replace("-", ""),
                        Ksc = BitConverter.ToString(pQRCodeInfo.ksc).Replace("-", ""),
                        Type = "wifiap",
                        Name = SystemInfoes.GetHostName(),
                        ModelId = BitConverter.ToString(pQRCodeInfo.modelid).Replace("-", ""),
                        AdvChannel =Convert.ToInt32( pQRCodeInfo.advChannel),
                        AdvFreq = Convert.ToInt32(pQRCodeInfo.advFreq),
                        lang = LANBETECMethod.GetLanguageText("LANGUAGE_CODE")
                    };
                    Global.Localip = string.IsNullOrEmpty(pQRCodeInfo.localIp) ? "192.168.137.1" : pQRCodeInfo.localIp.ToString();
                    ConstDefine.CurrentKSC = ap.Ksc;
                    qw.HeySynergy = ap;
                    string json = JsonHelper.SerializeObject(qw);
                    // The password is masked in the log along with the MACs, KSC values and host
                    // name.
                    List<string> list = new List<string>() { ap.BtMac, ap.Mac, ap.Ksc, ap.KscAlias, ap.Name, ap.Pwd };
                    log.Debug("WifAp:" + SensitiveService.FilterSensitive(json, true, list.ToArray()));

                    Global.StrQcode = json;
                    Messenger.Default.Send<QcodeConnInfoMessage>(new QcodeConnInfoMessage()
                    {
                        QcodeInfo = json
                    });
                }
                else
                {
                    QcodePtpJson qw = new QcodePtpJson();
                    QcodePtpData ptp = new QcodePtpData()
                    {
                        BtMac = mac,
                        Mac = pQRCodeInfo.mac,
                        ServerIp = string.IsNullOrEmpty(pQRCodeInfo.localIp) ? "192.168.137.1" : pQRCodeInfo.localIp.ToString(),
                        ServerPort = Port.ToString(),
                        DeviceId = BitConverter.ToString(pQRCodeInfo.deviceId).Replace("-", ""),
                        KscAlias = BitConverter.ToString(pQRCodeInfo.alias).Replace("-", ""),
                        Ksc = BitConverter.ToString(pQRCodeInfo.ksc).Replace("-", ""),
                        Type = "wifip2p",
                        Name = SystemInfoes.GetHostName(),
                        ModelId = BitConverter.ToString(pQRCodeInfo.modelid).Replace("-", ""),
                        AdvChannel = Convert.ToInt32(pQRCodeInfo.advChannel),
                        AdvFreq = Convert.ToInt32(pQRCodeInfo.advFreq),
                        lang = LANBETECMethod.GetLanguageText("LANGUAGE_CODE")
                    };
                    Global.Localip = string.IsNullOrEmpty(pQRCodeInfo.localIp) ? "192.168.137.1" : pQRCodeInfo.localIp.ToString();
                    ConstDefine.CurrentKSC = ptp.Ksc;
                    qw.HeySynergy = ptp;
                    string json = JsonHelper.SerializeObject(qw);
                    // There is no password in this payload, so the masked list has one value fewer
                    // than in the AP case.
                    List<string> list = new List<string>() { ptp.BtMac, ptp.Mac, ptp.Ksc, ptp.KscAlias, ptp.Name };
                    log.Debug("P2p:" + SensitiveService.FilterSensitive(json, list.ToArray()));
                    Global.StrQcode = json;
                    Messenger.Default.Send<QcodeConnInfoMessage>(new QcodeConnInfoMessage()
                    {
                        QcodeInfo = json
                    });
                }
                Console.WriteLine(Global.StrQcode);
                // IsLoad is set only on success. Every error branch returns without changing it.
                IsLoad = true;
                return true;
            }
            else if (ErrCode_t.Equals(QcodeErrCode_t.ERR_UNEXPECTED))
            {
                log.Debug("show error:" + ErrCode_t.ToString());
                Messenger.Default.Send<QRCodeLoadFailMessage>(new QRCodeLoadFailMessage());
                return false;
            }
            else if (ErrCode_t.Equals(QcodeErrCode_t.ERR_WIFI_ADAPTER_FAULT))
            {
                log.Debug("OnONetQRCodeResultCallback show error(QcodeErrCode_t.ERR_WIFI_ADAPTER_FAULT):" + ErrCode_t.ToString());
                // The first adapter fault asks for a Wi-Fi restart. Every later fault asks for a
                // computer restart, because wifiErrorTimes is never reset in this callback.
                if(wifiErrorTimes == 0)
                {
                    Messenger.Default.Send<RestartWifiMessage>(new RestartWifiMessage());
                    wifiErrorTimes++;
                }
                else
                {
                    Messenger.Default.Send<RestartComputerMessage>(new RestartComputerMessage());
                }
                return false;
            }
            else if (ErrCode_t.Equals(QcodeErrCode_t.ERR_WIFI_UNAVAILABLE))
            {
                log.Debug("show error:" + ErrCode_t.ToString());
                Messenger.Default.Send<ShowErrorWinMessage>(new ShowErrorWinMessage()
                {
                    error_message = "ERR_WIFI_UNAVAILABLE"
                });
                return false;
            }
            else if (ErrCode_t.Equals(QcodeErrCode_t.ERR_INDUSTRIAL_MODE_INTERRUPT))
            {
                // CallFrom marks this Wi-Fi/Bluetooth prompt as coming from the QR flow, unlike
                // the pairing callback's prompt, which sets no source.
                Messenger.Default.Send<WiFiBlueToolMessage>(new WiFiBlueToolMessage()
                {
                    CallFrom = CallbackType.QrCode
                });
                return false;
            }

            else
            {
                log.Debug("qrcode error,code:" + ErrCode_t.ToString());
                // Any other code sends a null payload with the error name, so the recipient can
                // tell failure from data by QcodeInfo.
                Messenger.Default.Send<QcodeConnInfoMessage>(new QcodeConnInfoMessage()
                {
                    QcodeInfo = null,
                    ErrorCode = ErrCode_t.ToString()
                });
                return false;
            }
        }

        /// <summary>
        /// Registers StopWebsOffer with the native cancel call. The delegate is kept in a field so
        /// it stays alive while native code may call it. Returns false when the export is missing
        /// or the call throws.
        /// </summary>
        public bool CS_API_CancelWebsocketOffer()
        {
            try
            {
                if (callbackStopWebsOffer == null)
                {
                    callbackStopWebsOffer = StopWebsOffer;
                }
                IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_CancelWebsocketOffer");
                if (funcaddr == IntPtr.Zero)
                {
                    log.Debug("CS_API_CancelWebsocketOffer null");
                    return false;
                }
                var funvb = (CS_API_CancelWebsocketOfferDel)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(CS_API_CancelWebsocketOfferDel));
                funvb(callbackStopWebsOffer);
                log.Debug("CS_API_CancelWebsocketOffer start");
                return true;
            }
            catch
            {
                log.Debug("CS_API_CancelWebsocketOffer error");
                return false;
            }
        }

        /// <summary>
        /// Called back by the native side. It disconnects the peer stored by the pairing callback's
        /// state-1 branch. A failure is only logged.
        /// </summary>
        private void StopWebsOffer()
        {
            try
            {
                log.Debug("start StopWebsOffer" + ConstDefine.CurrentpDevice.ToString());
                DisconnectOAFPeer(ConstDefine.CurrentpDevice);
            }
            catch
            {
                log.Debug("start StopWebsOffer error");
            }
        }
    }
}
