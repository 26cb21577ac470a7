/*
 * Part of LoadDll that links the PC side to the phone through a native library and its
 * publish/subscribe topics. Native exports are looked up by name in hModule and called through
 * delegates, and their callbacks are logged and forwarded as text to the "ShowONetMsg" Messenger
 * token. DealSubscribeMsg routes incoming topic payloads to two handlers. Those handlers parse
 * DataBusMessage key/value JSON and then update static ConstDefine flags, set WaitManager signals,
 * or raise UI notices over the MvvmLight Messenger. The Notify_* and Res* methods work the other
 * way: they build key/value lists, serialize them and send them back through CS_API_ONet_Publish,
 * mostly off the calling thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Model;
using Slogan.Model.Notice;
using Slogan.View;

namespace Slogan.CommManager
{
    public partial class LoadDll : INotifyPropertyChanged
    {
        /// <summary>
        /// Native callback for the account login status. It only logs the result code and echoes
        /// the same text to any "ShowONetMsg" listener, so it does nothing else with the value.
        /// </summary>
        public void onNotifyONetAccountLoginStatus(IntPtr ctx, short result)
        {
            log.Info(string.Format("onNotifyONetAccountLoginStatus [result -> {0}]", result));
            Messenger.Default.Send(string.Format("onNotifyONetAccountLoginStatus [result -> {0}]", result), "ShowONetMsg");
        }

        /// <summary>
        /// Holds the managed callback handed to native code. Keeping it in a property keeps the
        /// delegate reachable for the garbage collector while the native side may still call it.
        /// Later calls reuse it instead of creating a new one.
        /// </summary>
        public onONetAcceptPair_Del onONetAcceptPair_Handle { get; private set; }
        /// <summary>
        /// Returns -1 when the export cannot be found in hModule. Otherwise it returns whatever the
        /// native function returns, and the outcome arrives later through onONetAcceptPairCallback.
        /// </summary>
        public int CS_API_ONet_AcceptONetPair()
        {
            IntPtr pFunc = NativeMethods.GetProcAddress(hModule, "CS_API_AcceptONetPair");
            if (pFunc == IntPtr.Zero )
            {
                return -1;
            }

            // The delegate type must match the native signature exactly, or the call corrupts the
            // stack or arguments.
            var acceptONetPair = (ONet_AcceptONetPair_Del)Marshal.GetDelegateForFunctionPointer(pFunc, typeof(ONet_AcceptONetPair_Del));
            if (null == onONetAcceptPair_Handle)
            {
                onONetAcceptPair_Handle = new onONetAcceptPair_Del(onONetAcceptPairCallback);
            }
            // The first argument, 0, is passed as the native context value, and the cached
            // callback handle follows it.
            return acceptONetPair(0, onONetAcceptPair_Handle);
        }
        /// <summary>
        /// Only logs the native result and forwards it as text to "ShowONetMsg"; no state changes
        /// here.
        /// </summary>
        public void onONetAcceptPairCallback(IntPtr ctx, int result)
        {
            log.Info(string.Format("onONetAcceptPairCallback [result -> {0}]", result));
            Messenger.Default.Send(string.Format("onONetAcceptPairCallback [result -> {0}]", result), "ShowONetMsg");
        }

        /// <summary>
        /// Cached for the same reason as the accept handle, so native code never calls into a
        /// collected delegate.
        /// </summary>
        public onONetRejectPair_Del onONetRejectPair_Handle { get; private set; }
        /// <summary>
        /// Same shape as the accept call: -1 when the export is missing in hModule, otherwise the
        /// native return value. The result is reported later through onONetRejectPairCallback.
        /// </summary>
        public int CS_API_ONet_RejectONetPair()
        {
            IntPtr pFunc = NativeMethods.GetProcAddress(hModule, "CS_API_RejectONetPair");
            if (pFunc == IntPtr.Zero)
            {
                return -1;
            }

            var rejectONetPair = (ONet_RejectONetPair_Del)Marshal.GetDelegateForFunctionPointer(pFunc, typeof(ONet_RejectONetPair_Del));
            if (null == onONetRejectPair_Handle)
            {
                onONetRejectPair_Handle = new onONetRejectPair_Del(onONetRejectPairCallback);
            }
            return rejectONetPair(0, onONetRejectPair_Handle);
        }
        /// <summary>
        /// Logs the native result and echoes it to "ShowONetMsg"; the text uses "onONetRejectPair"
        /// rather than the method name.
        /// </summary>
        public void onONetRejectPairCallback(IntPtr ctx, int result)
        {
            log.Info(string.Format("onONetRejectPair [result -> {0}]", result));
            Messenger.Default.Send(string.Format("onONetRejectPair [result -> {0}]", result), "ShowONetMsg");
        }

        /// <summary>
        /// 清理ICDF状态回调
        /// </summary>
        public CallbackType_CleanICDFNotify_Del CallbackType_CleanICDFNotify_Handle { get; set; }
        /// <summary>
        /// 清理ICDF状态
        /// </summary>
        /// <returns></returns>
        [Obsolete("14.0改为上层直接清理Icdf，不再需要底层通知icdf清理状态")]
        public int CS_API_NotifyICDFClean()
        {
            // -1 means the export was not found. No callback is registered in that case, so
            // ConstDefine.IsCleanIcdfNow stays unchanged.
            IntPtr pFunc = NativeMethods.GetProcAddress(hModule, "CS_API_NotifyICDFClean");
            if (pFunc == IntPtr.Zero)
            {
                return -1;
            }

            var sendMsgDel = (CS_API_NotifyICDFClean_Del)Marshal.GetDelegateForFunctionPointer(pFunc, typeof(CS_API_NotifyICDFClean_Del));
            if (null == CallbackType_CleanICDFNotify_Handle)
            {
                // Assigned only when unset, so a handle set from outside through the public setter
                // takes precedence over CleanICDFNotify.
                CallbackType_CleanICDFNotify_Handle = CleanICDFNotify;
            }
            return sendMsgDel(CallbackType_CleanICDFNotify_Handle);
        }
        /// <summary>
        /// 清理ICDF状态回调
        /// </summary>
        /// <param name="type">是否正在执行清理icdf操作</param>
        private void CleanICDFNotify(int type)
        {
            //0：正在执行清理
            //非0：未执行清理
            log.Info(string.Format("CleanICDFNotify => {0}", type));
            // Maps the native code to a flag: 0 gives true, and any other value, such as 1 or -1,
            // gives false.
            ConstDefine.IsCleanIcdfNow = type == 0;
            if (!ConstDefine.IsCleanIcdfNow)
            {
                // Once cleaning is reported as not running, all three named ICDF waits are
                // signalled true together, for notify, material and clip.
                WaitManager.Instance.SetSignal("Wait_IcdfClean_Notify", true);
                WaitManager.Instance.SetSignal("Wait_IcdfClean_Material", true);
                WaitManager.Instance.SetSignal("Wait_IcdfClean_Clip", true);
            }
        }

        /// <summary>
        /// 接收订阅主题消息
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="topicTag"></param>
        /// <param name="msg"></param>
        private void DealSubscribeMsg(string topic, int topicTag, string msg)
        {
            // Catches exceptions from the synchronous part of both handlers, such as bad JSON or
            // Base64, so one bad message cannot break the subscription path. Work started with
            // Task.Run inside the handlers has its own try/catch.
            try
            {
                // Topics other than the two listed are ignored without logging. The topicTag
                // argument does not affect routing.
                switch (topic)
                {
                    case "Zenridor_PcConnect":
                        Deal_Zenridor_PcConnect(msg);
                        break;
                    case "Zenridor_HeySynergy_PCConnect_Relay":
                        Deal_HeySynergy_AppRelay(msg);
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error("DealSubscribeMsg:"+ex.Message);
            }
        }

        /// <summary>
        /// 接收订阅Oplus_PcConnect主题消息
        /// </summary>
        /// <param name="msgString"></param>
        private void Deal_Zenridor_PcConnect(string msgString)
        {
            // The payload is a single DataBusMessage whose Value may itself be JSON, which some
            // cases deserialize again. A null result ends processing without logging.
            DataBusMessage msg = JsonHelper.DeserializeJsonToObject<DataBusMessage>(msgString);
            if (null == msg)
            {
                return;
            }
            switch (msg.Key)
            {
                case "ScreenRecordAuthorize":
                    string tempValue = msg.Value;
                    // Value table used only for the log text. For example "0" logs "allow", and an
                    // unknown value like "5" logs an empty string.
                    var valueToInfo = new Dictionary<string, string>()
                    {
                        { "0", "allow" },
                        { "1", "cancel" },
                        { "2", "pop dialog" }
                    };
                    string info = string.Empty;
                    if (valueToInfo.ContainsKey(tempValue))
                    {
                        info = valueToInfo[tempValue];
                    }
                    PhoneCastRequestMessage requestMessage = null;
                    // Only "2" asks for the dialog. Every other value, including "0", "1" and
                    // unknown values, sends PhoneCastRequestMessage(false).
                    if (tempValue == "2")
                    {
                        requestMessage = new PhoneCastRequestMessage(true);
                    }
                    else
                    {
                        requestMessage = new PhoneCastRequestMessage(false);
                    }
                    log.Info($"received {msg.Key}, value = {tempValue}, valueToInfo = {info}, send PhoneCastRequestMessage, MsgID:{requestMessage?.MessageID}");
                    Messenger.Default.Send<PhoneCastRequestMessage>(requestMessage);
                    break;
                case "VerificationCode":

                    log.Info("Deal_Zenridor_PcConnect.Rev:" + msgString);
                    // The check runs after the raw message is logged, so ignored codes still
                    // appear in the log.
                    if (DataContainer.IsNonDisturb)
                    {
                        log.Info("Deal_Zenridor_PcConnect.VerificationCode:未开启通知同步开关,忽略消息");
                        return;
                    }

                    // The code payload is nested JSON inside Value. If it does not deserialize,
                    // nothing is shown and nothing is logged.
                    MsgCheckCode noticeParam = JsonHelper.DeserializeJsonToObject<MsgCheckCode>(msg.Value);
                    if (null != noticeParam)
                    {
                        Messenger.Default.Send<ShowNoticeMsg>(new ShowNoticeMsg("RevCheckCode") { NoticeParam = noticeParam }, "ShowNoticeMsg");
                    }
                    break;
                case "MaterialFlow":
                    // Value carries nested JSON describing the file. Only name, URI, size and type
                    // are logged, not the whole payload.
                    MaterialCirculation matNoticeParam = JsonHelper.DeserializeJsonToObject<MaterialCirculation>(msg.Value);

                    log.Info(string.Format("Deal_Zenridor_PcConnect.Rev:{0}",
                        JsonHelper.SerializeObject(new
                        {
                            msg.Key,
                            matNoticeParam.FileName,
                            matNoticeParam.FileUri,
                            matNoticeParam.FileSize,
                            matNoticeParam.Type
                        })));
                    // Reported before the photo-circulation setting check, so the report happens
                    // even when the notice is then suppressed.
                    DataReportHelper.ReportS014();
                    if (!ConfigDataInfoHelper.GetIsPhotoCircul())
                    {
                        log.Info("Deal_Zenridor_PcConnect.MaterialFlow:未开启拍照流转,忽略消息");
                        return;
                    }
                    Messenger.Default.Send<ShowNoticeMsg>(new ShowNoticeMsg("MaterialCirculation") { NoticeParam = matNoticeParam }, "ShowNoticeMsg");
                    break;
                case "MaterialFlow_InitIcdf":
                    //收到手机端初始化完毕通知
                    log.Info("Deal_Zenridor_PcConnect.Rev:" + msgString);
                    // The phone reports that its side has finished initializing. This sets the
                    // wait that the material-flow path can block on.
                    WaitManager.Instance.SetSignal("Wait_IcdfState_MaterialFlow", true);
                    break;
                case "IcdfStatus":

                    log.Info("Deal_Zenridor_PcConnect.Rev:" + msgString);
                    //收到通知后得做初始化的事，且得回复
                    Task.Run(() =>
                    {
                        try
                        {
                            if ("IcdfStatus".Equals(msg.Key) && "Init".Equals(msg.Value))
                            {
                                // The flag makes clipboard listener registration happen once per
                                // process. The "Ready" reply below is still published on every
                                // "Init".
                                if (!ConstDefine.IsClipBoardInit)
                                {
                                    ConstDefine.IsClipBoardInit = true;
                                    //注册剪切板监听
                                    Messenger.Default.Send(new Slogan.Entity.OAFConnectOKMessage()
                                    {
                                        IsNeedRegClipBoard = true
                                    });
                                }
                                // The reply is a JSON array of key/value pairs: the task type
                                // first, then IcdfStatus "Ready".
                                List<DataBusMessage> jsonMsg = new List<DataBusMessage>();
                                jsonMsg.Add(new DataBusMessage()
                                {
                                    Key = "TaskType",
                                    Value = "ACROSS_DEVICE_CLIPBOARD"
                                });
                                jsonMsg.Add(new DataBusMessage()
                                {
                                    Key = "IcdfStatus",
                                    Value = "Ready"
                                });
                                string jsonString = JsonHelper.SerializeObject(jsonMsg);
                                CS_API_ONet_Publish(ConstDefine.AppId, 0, "Zenridor_HeySynergy_PadConnect_CastMaterial",
                                    0, jsonString);
                            }
                            //剪贴板对端初始化结束
                            else if ("IcdfStatus".Equals(msg.Key) && "Ready".Equals(msg.Value))
                            {
                                // The phone answered that its clipboard side is ready. Values
                                // other than "Init" and "Ready" are ignored.
                                ConstDefine.IsNotifyPhoneInitIcdf = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("Notify_Zenridor_CastMaterial:" + ex.Message);
                        }
                    });
                    break;
                case "WifiAndApStatus":
                    log.Info("Deal_Zenridor_PcConnect.Rev:" + msgString);
                    // Value is nested JSON. Values are tested with "is bool", so a status given as
                    // a string like "true" counts as failure.
                    Dictionary<string, Object> dictResult = JsonHelper.DeserializeJsonToObject<Dictionary<string, Object>>(msg.Value);
                    // Success needs both conditions: WifiStatus true and APStatus false. For
                    // example, Wi-Fi on with hotspot on takes the else branch.
                    if (dictResult != null && dictResult.ContainsKey("WifiStatus")
                        && dictResult["WifiStatus"] is bool
                        && (bool)dictResult["WifiStatus"]
                        && dictResult.ContainsKey("APStatus")
                        && dictResult["APStatus"] is bool
                        && !(bool)dictResult["APStatus"])
                    {
                        WaitManager.Instance.SetSignal("Wait_CheckWifiState_MaterialFlow", true);
                    }
                    else
                    {
                        // On failure, sub windows close with CloseRelay = true, cast displays
                        // close, and the material-flow wait is signalled false rather than left
                        // pending.
                        Messenger.Default.Send(new MinCloseSubWindow()
                        {
                            CloseRelay = true
                        });
                        Messenger.Default.Send(new CloseCastDisMessages());
                        WaitManager.Instance.SetSignal("Wait_CheckWifiState_MaterialFlow", false);
                        // The WLAN notice is shown only when ConstDefine.IsP2P_Connect is false,
                        // and it is sent from a pool thread.
                        if (!ConstDefine.IsP2P_Connect)
                        {
                            Task.Run(() =>
                            {
                                Messenger.Default.Send<ShowNoticeMsg>(new ShowNoticeMsg("PhoneKaiWLAN"), "ShowNoticeMsg");
                            });
                        }
                    }

                    // Resolution is read whether or not the Wi-Fi check passed. "ScreenResolution"
                    // wins over "APResolution" when both are present.
                    string resolutionsKey = null;
                    if (dictResult != null)
                    {
                        if (dictResult.ContainsKey("ScreenResolution"))
                        {
                            resolutionsKey = "ScreenResolution";
                        }
                        else if (dictResult.ContainsKey("APResolution"))
                        {
                            resolutionsKey = "APResolution";
                        }
                    }
                    if (!string.IsNullOrEmpty(resolutionsKey))
                    {
                        //分辨率：长、短
                        var screenResolutionString = dictResult[resolutionsKey] as string;
                        // Expects two integers separated by "*". Values without "*" leave
                        // ConstDefine untouched.
                        if (!string.IsNullOrEmpty(screenResolutionString) && screenResolutionString.Contains("*"))
                        {
                            string[] resolution = screenResolutionString.Split('*');
                            // Packs both numbers into one long. For "1080*2400" this gives
                            // 1080*10000 + 2400 = 10802400. The packing only splits back correctly
                            // while the second number is below 10000.
                            long phoneScreenValue = Convert.ToInt32(resolution[0]) * 10000 + Convert.ToInt32(resolution[1]);
                            //竖屏
                            if (phoneScreenValue / 10000 > phoneScreenValue % 10000)
                            {
                                // With "2400*1080" the packed value 24001080 splits into 2400 and
                                // 1080, and 2400 > 1080 sets rotation 1. "1080*2400" gives 1080
                                // versus 2400 and sets rotation 0.
                                ConstDefine.VideoRotation = 1;
                            }
                            else//横屏
                            {
                                ConstDefine.VideoRotation = 0;
                            }
                            // The packed value is stored as it is; readers must split it with
                            // /10000 and %10000.
                            ConstDefine.PhoneScreen = phoneScreenValue;
                        }
                    }
                    break;
                case "Notice_AppRelay":
                    log.Info("Deal_Zenridor_PcConnect.Rev:" + msgString);
                    //手机端关闭接力时 pc端需要关闭转圈弹窗
                    if ("0" == msg.Value)
                    {
                        Messenger.Default.Send<ShowNoticeMsg>(new ShowNoticeMsg("AppRelay") { NoticeParam = new AppRelayRev() }, "ShowNoticeMsg");
                    }
                    break;
                case "Notice_ClipBoard":
                    log.Info("Deal_Zenridor_PcConnect.Rev:" + msgString);
                    //手机端关闭同步时 pc端需要关闭转圈弹窗
                    if ("0" == msg.Value)
                    {
                        // Both the normal and the first-time clipboard notices are closed, because
                        // either may be the one on screen.
                        Messenger.Default.Send<string>("Notice_ClipBoard", "CloseNoticeMsg");
                        Messenger.Default.Send<string>("Notice_ClipBoardFirst", "CloseNoticeMsg");
                    }
                    break;
                case "Notice_CrossDevice":
                    log.Info("Deal_Zenridor_PcConnect.Rev:" + msgString);
                    //手机端关闭验证码或接力消息时 pc端需要关闭转圈弹窗
                    if ("0" == msg.Value)
                    {
                        // Closes both the verification-code notice and the ICDF notification
                        // notice.
                        Messenger.Default.Send<string>("Notice_Verification", "CloseNoticeMsg");
                        Messenger.Default.Send<string>("Notice_IcdfNotification", "CloseNoticeMsg");
                    }
                    break;
                case "Notice_MaterialFlow":
                    log.Info("Deal_Zenridor_PcConnect.Rev:" + msgString);
                    //手机端关闭拍照流转 pc端需要关闭转圈弹窗
                    if ("0" == msg.Value)
                    {
                        Messenger.Default.Send<string>("Notice_MaterialFlow", "CloseNoticeMsg");
                    }
                    break;
                case "QueryPcVersion":
                    //手机通知pcversion
                    log.Info("Deal_Zenridor_PcConnect.Rev:" + msgString);
                    // The version reply is published on a pool thread to "PcOneSpaceTopic", a
                    // different topic from the one the query arrived on.
                    Task.Run(() =>
                    {
                        try
                        {
                            DataBusMessage pcVersionMsg = new DataBusMessage();
                            pcVersionMsg.Key = "ResPcVersion";
                            pcVersionMsg.Value = "1";//兼容旧版
                            string jsonString = JsonHelper.SerializeObject(pcVersionMsg);

                            CS_API_ONet_Publish(ConstDefine.AppId, 0, "PcOneSpaceTopic",
                                0, jsonString);
                        }
                        catch (Exception ex)
                        {
                            log.Error("Deal_Zenridor_PcConnect.QueryPcVersion:" + ex.Message);
                        }
                    });
                    break;
                case "OneSpacePcStartMirror":
                    Task.Run(() =>
                    {
                        try
                        {
                            log.Info("Deal_Zenridor_PcConnect.Rev:" + msgString);
                            // Value must be numeric. Text like "abc" throws inside the task and is
                            // only logged.
                            int commandType = Convert.ToInt32(msg.Value);
                            if (1 == commandType)
                            {
                                // 1 starts mirroring through the "StartMirror_131" token. 2 closes
                                // sub windows with CloseRelay = false and closes cast displays.
                                // Other numbers do nothing.
                                Messenger.Default.Send<object>("OneSpacePcStartMirror", "StartMirror_131");
                            }
                            else if (2 == commandType)
                            {
                                Messenger.Default.Send(new MinCloseSubWindow()
                                {
                                    CloseRelay = false
                                });
                                Messenger.Default.Send(new CloseCastDisMessages());
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("Deal_Zenridor_PcConnect.OneSpacePcStartMirror:" + ex.Message);
                        }
                    });
                    break;
                case "OneSpacePcStopRelay":
                    Task.Run(() =>
                    {
                        try
                        {
                            log.Info("Deal_Zenridor_PcConnect.Rev:" + msgString);
                            // The numeric close type is passed straight to CloseMirageWindow; a
                            // non-numeric value is logged as an error instead.
                            int closeType = Convert.ToInt32(msg.Value);
                            CloseMirageWindow(closeType);
                        }
                        catch (Exception ex)
                        {
                            log.Error("Deal_Zenridor_PcConnect.OneSpacePcStopRelay:" + ex.Message);
                        }
                    });
                    break;
                default:
                    break;
            }
        }
       /// <summary>
       /// Publishes the P2P occupancy state as one key/value object, not a list, to
       /// "PcOneSpaceTopic". It returns before the publish runs.
       /// </summary>
       public void ResP2pOccupyStatus(int state)
        {
            Task.Run(() =>
            {
                try
                {
                    DataBusMessage pcVersionMsg = new DataBusMessage();
                    pcVersionMsg.Key = "ResP2pOccupyStatus";
                    pcVersionMsg.Value = state.ToString();
                    string jsonString = JsonHelper.SerializeObject(pcVersionMsg);

                    CS_API_ONet_Publish(ConstDefine.AppId, 0, "PcOneSpaceTopic",
                        0, jsonString);
                }
                catch (Exception ex)
                {
                    log.Error("ResP2pOccupyStatus:" + ex.Message);
                }
            });
        }
        /// <summary>
        /// Same pattern as ResP2pOccupyStatus, with key "ResScreenOperationStatus". For example
        /// state 3 is sent as Value "3".
        /// </summary>
        public void ResScreenOperationStatus(int state)
        {
            Task.Run(() =>
            {
                try
                {
                    DataBusMessage pcVersionMsg = new DataBusMessage();
                    pcVersionMsg.Key = "ResScreenOperationStatus";
                    pcVersionMsg.Value = state.ToString();
                    string jsonString = JsonHelper.SerializeObject(pcVersionMsg);

                    CS_API_ONet_Publish(ConstDefine.AppId, 0, "PcOneSpaceTopic",
                        0, jsonString);
                }
                catch (Exception ex)
                {
                    log.Error("ResScreenOperationStatus:" + ex.Message);
                }
            });
        }

        /// <summary>
        /// Runs synchronously on the caller's thread and publishes to "MaterialFlowTopic" through
        /// GetInstance() rather than this instance. In this file, the "WifiAndApStatus" case is
        /// what sets the Wait_CheckWifiState_MaterialFlow signal.
        /// </summary>
        public void NotifyPhoneCheckWifi()
        {
            try
            {
                DataBusMessage checkWifiMsg = new DataBusMessage();
                checkWifiMsg.Key = "MaterialFlow";
                checkWifiMsg.Value = "CheckWifiAndApStatus";
                string jsonString = JsonHelper.SerializeObject(checkWifiMsg);
                GetInstance().CS_API_ONet_Publish(ConstDefine.AppId, 0, "MaterialFlowTopic",
                    0, jsonString);
            }
            catch (Exception ex)
            {
                log.Error("NotifyPhoneCheckWifi:" + ex.Message);
            }
        }

        /// <summary>
        /// 接收订阅Oplus_HeySynergy_PCConnect_Relay主题消息
        /// </summary>
        /// <param name="msgString"></param>
        private void Deal_HeySynergy_AppRelay(string msgString)
        {
            // The payload is Base64. After decoding, a fixed 7-byte header is followed by UTF-8
            // JSON, which is a list of DataBusMessage pairs.
            byte[] newArray = Convert.FromBase64String(msgString);
            //前7个字节为消息头，不做解析
            string msg = Encoding.UTF8.GetString(newArray, 7, newArray.Length - 7);
            List<DataBusMessage> msgList = JsonHelper.DeserializeJsonToObject<List<DataBusMessage>>(msg);
            AppRelayRev model = new AppRelayRev();
            // The header bytes are copied into the model unchanged so they stay available with the
            // parsed fields.
            model.MsgHeader = new byte[7];
            Array.Copy(newArray, 0, model.MsgHeader, 0, 7);
            // Find returns the first pair with a matching key, and a missing key leaves the field
            // null. Duplicate keys after the first are ignored.
            model.Relay_Base_Key_AppId = msgList.Find(p => p.Key == "Relay_Base_Key_AppId")?.Value;
            model.Relay_Base_Key_Payload_Type = msgList.Find(p => p.Key == "Relay_Base_Key_Payload_Type")?.Value;
            model.Relay_Base_Key_Pkg_Name = msgList.Find(p => p.Key == "Relay_Base_Key_Pkg_Name")?.Value;
            model.Relay_Base_Key_APP_Name = msgList.Find(p => p.Key == "Relay_Base_Key_APP_Name")?.Value;

            model.Relay_Extend_Key_Icon_Data = msgList.Find(p => p.Key == "Relay_Extend_Key_Icon_Data")?.Value;
            model.Relay_Extend_Key_Icon_Status = msgList.Find(p => p.Key == "Relay_Extend_Key_Icon_Status")?.Value;
            model.Relay_Extend_Key_Relay_Type = msgList.Find(p => p.Key == "Relay_Extend_Key_Relay_Type")?.Value;

            log.Info("Deal_HeySynergy_AppRelay.Rev:" + JsonHelper.SerializeObject(model));

            // Gates are checked in order: the app-relay setting, then login. A message rejected by
            // either is logged with its package and app name.
            if (!ConfigDataInfoHelper.GetIsAppRelay())
            {
                log.Info("Deal_HeySynergy_AppRelay:未开启应用接力,忽略消息=>" + model.Relay_Base_Key_Pkg_Name + "=>" + model.Relay_Base_Key_APP_Name);
                return;
            }
            if (!ConstDefine.IsUserLogin)
            {
                log.Info("Deal_HeySynergy_AppRelay:未登录账号,忽略消息=>" + model.Relay_Base_Key_Pkg_Name + "=>" + model.Relay_Base_Key_APP_Name);
                return;
            }
            // The icon is decoded only when the status is "show" and icon data is present.
            // Otherwise AppLogo stays unset.
            if ("show" == model.Relay_Extend_Key_Icon_Status && !string.IsNullOrEmpty(model.Relay_Extend_Key_Icon_Data))
            {
                model.AppLogo = ConstDefine.ByteArrayToBitmapImage(Convert.FromBase64String(model.Relay_Extend_Key_Icon_Data));
            }
            log.Info("Deal_HeySynergy_AppRelay:" + model.Relay_Base_Key_Pkg_Name + "=>" + model.Relay_Base_Key_APP_Name + "=>" + model.Relay_Extend_Key_Icon_Status);

            // A relay window for this package is already being created, so a second "show" is
            // dropped to avoid opening it twice.
            if ("show" == model.Relay_Extend_Key_Icon_Status
             && ConstDefine.CreatingRelayWins.Contains(model.Relay_Base_Key_Pkg_Name))
            {
                log.Info($"Deal_HeySynergy_AppRelay:应用[{model.Relay_Base_Key_APP_Name}] 包名：{model.Relay_Base_Key_Pkg_Name} 正在打开,忽略消息");
                return;
            }
            // A portrait sub window for this package already exists. The time and model are stored
            // in ConstDefine for later use, and no notice is shown.
            if ("show" == model.Relay_Extend_Key_Icon_Status
                && ConstDefine.subPortraitWindowslist.Where(t => t.PackageName == model.Relay_Base_Key_Pkg_Name).Count() > 0)
            {
                ConstDefine.lastSubOnRelayTime = DateTime.Now;
                ConstDefine.lastSubOnRelay = model;
                log.Info($"Deal_HeySynergy_AppRelay:应用[{model.Relay_Base_Key_APP_Name}] 包名：{model.Relay_Base_Key_Pkg_Name} 已打开,忽略消息");
                return;
            }
            // Reached for any non-"show" status as well as for new packages, so a hide update
            // still reaches the AppRelay notice.
            Messenger.Default.Send<ShowNoticeMsg>(new ShowNoticeMsg("AppRelay") { NoticeParam = model }, "ShowNoticeMsg");
        }

        /// <summary>
        /// 通知手机后台启动场景投流
        /// </summary>
        public void Notify_HeySynergy_Start_Cast()
        {
            // Sends a single TaskType "NO_SENSE_CAST" entry. The call returns before the publish,
            // and any failure is only logged.
            Task.Run(() =>
            {
                try
                {
                    List<DataBusMessage> jsonMsg = new List<DataBusMessage>();
                    //用场景投流（前后台无感迁移）
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "TaskType",
                        Value = "NO_SENSE_CAST"
                    });
                    string jsonString = JsonHelper.SerializeObject(jsonMsg);
                    Messenger.Default.Send<string>("Notify_HeySynergy_Start_Cast:[jsonString -> " + jsonString + "]", "ShowONetMsg");
                    CS_API_ONet_Publish(ConstDefine.AppId, 0, "Zenridor_HeySynergy_PadConnect_CastMaterial",
                        0, jsonString);
                }
                catch (Exception ex)
                {
                    log.Error("Notify_HeySynergy_Start_Cast:" + ex.Message);
                }
            });
        }

        /// <summary>
        /// 通知手机后台启动投屏
        /// </summary>
        public void Notify_HeySynergy_Start_Mirror(bool isConnected, string deviceID,
            int port = 7236, string appPackageName = "", bool isRelay = false)
        {
            // Uses a dedicated thread at AboveNormal priority instead of the pool. As a foreground
            // thread it keeps the process alive until the publish ends.
            Thread thread = new Thread(() =>
            {
                try
                {
                    List<DataBusMessage> jsonMsg = new List<DataBusMessage>();
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "TaskType",
                        Value = "P2P_CONNECT_BY_START_MIRROR"
                    });
                    // P2PStatus carries "Connected" or "DisConnected" spelled exactly this way,
                    // and RelayStatus is "1" or "0".
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "P2PStatus",
                        Value = isConnected ? "Connected" : "DisConnected"
                    });
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "RemoteDvd",
                        Value = deviceID
                    });
                    // The port defaults to 7236 when the caller gives none. WebSocketPort is read
                    // from ConstDefine.CurrentPort when the thread runs, not when the call is
                    // made.
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "CastPort",
                        Value = port.ToString()
                    });
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "SourcePkgName",
                        Value = appPackageName
                    });
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "RelayStatus",
                        Value = isRelay ? "1" : "0"
                    });
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "WebSocketPort",
                        Value = ConstDefine.CurrentPort.ToString()
                    });
                    log.Info("Notify_HeySynergy_Start_Mirror1 deviceid:" + deviceID);
                    string jsonString = JsonHelper.SerializeObject(jsonMsg);
                    log.Info("cwings Notify_HeySynergy_Start_Mirror1 deviceid:" + deviceID);
                    Messenger.Default.Send<string>("Notify_HeySynergy_Start_Mirror:[jsonString -> " + jsonString + "]", "ShowONetMsg");
                    CS_API_ONet_Publish(ConstDefine.AppId, 0, "Zenridor_HeySynergy_PadConnect_CastMaterial",
                        0, jsonString);
                }
                catch (Exception ex)
                {
                    log.Error("Notify_HeySynergy_Start_Mirror:" + ex.Message);
                }
            });
            thread.Priority = ThreadPriority.AboveNormal;
            thread.Start();
        }

        /// <summary>
        /// pc主动接力
        /// </summary>
        public void Notify_HeySynergy_Start_Relay(string pkgName = null)
        {
            // Publishes only TaskType "RELAY_SOURCE_CLICK" on an AboveNormal foreground thread.
            // The pkgName argument is not included in the message.
            Thread thread = new Thread(() =>
            {
                try
                {
                    List<DataBusMessage> jsonMsg = new List<DataBusMessage>();
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "TaskType",
                        Value = "RELAY_SOURCE_CLICK"
                    });
                    string jsonString = JsonHelper.SerializeObject(jsonMsg);
                    Messenger.Default.Send<string>("Notify_HeySynergy_Start_Relay:[jsonString -> " + jsonString + "]", "ShowONetMsg");
                    CS_API_ONet_Publish(ConstDefine.AppId, 0, "Zenridor_HeySynergy_PadConnect_CastMaterial",
                        0, jsonString);
                }
                catch (Exception ex)
                {
                    log.Error("Notify_HeySynergy_Start_Relay:" + ex.Message);
                }
            });
            thread.Priority = ThreadPriority.AboveNormal;
            thread.Start();
        }
        /// <summary>
        /// 手机触发，通知pc后台启动投屏或者接力
        /// isRelay true:接力 ;false:投屏
        /// </summary>
        public void Notify_HeySynergy_Relay(bool isConnected, string deviceID,
            int port, string appPackageName, string resolution = "", bool isRelay = true)
        {
            // Same key order as Notify_HeySynergy_Start_Mirror, but with TaskType
            // "P2P_CONNECT_BY_RELAY" and an extra VDResolution entry. RelayStatus defaults to "1"
            // here.
            Thread thread = new Thread(() =>
            {
                try
                {
                    List<DataBusMessage> jsonMsg = new List<DataBusMessage>();
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "TaskType",
                        Value = "P2P_CONNECT_BY_RELAY"
                    });
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "P2PStatus",
                        Value = isConnected ? "Connected" : "DisConnected"
                    });
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "RemoteDvd",
                        Value = deviceID
                    });
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "CastPort",
                        Value = port.ToString()
                    });
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "SourcePkgName",
                        Value = appPackageName
                    });
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "RelayStatus",
                        Value = isRelay ? "1" : "0"
                    });
                    // An empty resolution is still sent as an empty Value rather than being left
                    // out.
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "VDResolution",
                        Value = resolution
                    });
                    jsonMsg.Add(new DataBusMessage()
                    {
                        Key = "WebSocketPort",
                        Value = ConstDefine.CurrentPort.ToString()
                    });
                    string jsonString = JsonHelper.SerializeObject(jsonMsg);
                    Messenger.Default.Send<string>("Notify_HeySynergy_Relay:[jsonString -> " + jsonString + "]", "ShowONetMsg");
                    CS_API_ONet_Publish(ConstDefine.AppId, 0, "Zenridor_HeySynergy_PadConnect_CastMaterial",
                        0, jsonString);
                    // Logged only after a successful publish. A failure goes to the catch, whose
                    // log tag reads Notify_HeySynergy_Start_Mirror.
                    log.Info("Notify_HeySynergy_Start_Mirror2 deviceid:" + deviceID);
                    log.Info("cwings Notify_HeySynergy_Start_Mirror2 deviceid:" + deviceID);
                }
                catch (Exception ex)
                {
                    log.Error("Notify_HeySynergy_Start_Mirror:" + ex.Message);
                }
            });
            // Priority must be set before Start so it applies from the thread's first step.
            thread.Priority = ThreadPriority.AboveNormal;
            thread.Start();
        }
    }
}
