/*
 * Wraps functions exported by a natively loaded module: each call looks up an export by name with
 * GetProcAddress, turns it into a delegate and passes in managed callbacks that the module invokes
 * later. Starting and stopping advertising share advertiseLocker and two flags, isAdvertiseNow for
 * pairType 4 and IsAdverting for lower pair types, which the start and stop callbacks then
 * overwrite. Stopping waits on mresStopOnetAdv until the stop callback sets it, and starting needs
 * mresONetInit to be set by SDK initialisation first. Callbacks report state to the UI through
 * MVVM Light Messenger messages and ConstDefine globals. A timer re-runs senseless advertising
 * when the account token expires, and image, file and port helpers sit alongside.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Newtonsoft.Json;
using Slogan.Dll;
using Slogan.Entity;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Entity.OS13Message;
using Slogan.Model;
using Slogan.Model.JsonMedol;
using Slogan.Model.Notice;

namespace Slogan.CommManager
{
    public partial class LoadDll
    {
        /// <summary>
        /// Serializes the protobuf reply and hands the raw bytes to the native reply function on
        /// PriorityChannel. Returns true once that call returns; any exception from serializing or
        /// from the native call is logged and gives false.
        /// </summary>
        public bool ReadReplyMessage(ReplyMsg replyMsg)
        {

            try
            {
                // CalculateSize gives the exact encoded length, so the CodedOutputStream over this
                // fixed array has exactly the room WriteTo needs.
                byte[] msgByte = new byte[replyMsg.CalculateSize()];
                using (var output = new Google.Protobuf.CodedOutputStream(msgByte))
                {
                    replyMsg.WriteTo(output);
                }
                int size = msgByte.Length;
                log.Debug("ReadReplyMessage:replyMsg =" + replyMsg + " byte[] = " + msgByte + " size = " + size);
                CS_API_icdfReplyMessage_V2(PriorityChannel, msgByte, size);
                return true;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("ReadReplyMessage error:{0}", ex));
                return false;
            }
        }

        /// <summary>
        /// Decodes encoded image bytes into a frozen WPF BitmapImage. An empty array, a null array
        /// (its Length throws inside the try) or undecodable data all give null instead of an
        /// exception.
        /// </summary>
        public static BitmapImage ByteArrayToBitmapImage(byte[] byteArray)
        {
            BitmapImage bmp = null;
            try
            {
                if (byteArray.Length != 0)
                {
                    bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.StreamSource = new MemoryStream(byteArray);
                    bmp.EndInit();
                    // Freezing makes the image read-only, so it can be passed from a worker thread
                    // to the UI thread.
                    bmp.Freeze();
                }
            }
            catch (Exception)
            {
                bmp = null;
            }
            return bmp;
        }

        /// <summary>
        /// Recovers the bytes only from images built over a stream, such as those from
        /// ByteArrayToBitmapImage. A missing or empty StreamSource, or any exception, gives null.
        /// </summary>
        public static byte[] BitmapImageToByteArray(BitmapImage bmp)
        {
            byte[] bytes = null;
            try
            {
                var uri = bmp.UriSource;
                var stream = bmp.StreamSource;
                if (stream != null && stream.Length > 0)
                {
                    // The stream is rewound first because decoding can leave its position at the
                    // end, and a read from there would return no bytes.
                    stream.Position = 0;
                    using (var br = new BinaryReader(stream))
                    {
                        bytes = br.ReadBytes((int)stream.Length);
                    }
                }
            }
            catch
            {
            }
            return bytes;
        }

        /// <summary>
        /// Reads the whole file into a buffer sized to its length. FileShare.ReadWrite lets it open
        /// a file that another process still has open for writing. Errors such as a missing file
        /// are not caught and reach the caller.
        /// </summary>
        public static byte[] image2Bytes(string path)
        {
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            long fileLength = fileStream.Length;
            byte[] buffer = new byte[fileLength];
            fileStream.Read(buffer, 0, buffer.Length);
            fileStream.Close();
            return buffer;
        }

        /**
           * 判断端口是否被占用
           *
           * @param port
           * @return true 被占用   false 没有被占用
           */
        public bool IsPortUsed(int port)
        {
            // Only active TCP listeners count as "used". UDP sockets and outgoing TCP connections
            // on the same port are not checked.
            bool isUsed = false;

            IPGlobalProperties iproperty = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] ipEndpoints = iproperty.GetActiveTcpListeners();

            foreach (IPEndPoint ipEndpoint in ipEndpoints)
            {
                if (ipEndpoint.Port == port)
                {
                    isUsed = true;
                    break;
                }
            }
            return isUsed;
        }

        /// <summary>
        /// 找出可用端口
        /// </summary>
        /// <returns></returns>
        public int GetCanUsedPort()
        {
            // 8080 is the fallback when every entry in ConstDefine.DefinePorts is already
            // listening, or the list is empty. The fallback is returned without being checked
            // itself.
            int port = 8080;
            // Entries are tried in list order and the first free one wins. For example, with
            // DefinePorts {a, b, c}, a busy and b free, b is used and c is never tested.
            foreach (var item in ConstDefine.DefinePorts)
            {
                if (IsPortUsed(item))
                {
                    log.Info("Try Use port [failed,inuse]:" + item.ToString());
                    continue;
                }
                port = item;
                break;
            }
            log.Info("Use port Success:" + port.ToString());
            // The chosen port is also published globally, so other code can read it through
            // ConstDefine.CurrentPort.
            ConstDefine.CurrentPort = port;
            return port;
        }

        /// <summary>
        /// Tracks advertising started with pairType 4. Lower pair types use IsAdverting instead,
        /// and CS_API_ONet_StopAdvertise checks whichever flag matches the pairType it is given.
        /// </summary>
        public bool isAdvertiseNow
        {
            get; private set;
        }
        /// <summary>
        /// The callback delegates are stored in properties so they stay referenced, and are not
        /// garbage collected, while the native side holds their function pointers.
        /// </summary>
        public OnAdvertis_Del OnOnetAdvertis_Handle
        {
            get; private set;
        }
        public OnONetPair_Del OnONetPair_Handle
        {
            get; private set;
        }
        public bool IsSdkInited { get; private set; }

        /// <summary>
        /// Starts native advertising and returns the native result code, or an ERR_FAILD or
        /// ERR_NETWORK_DISCONNECT code when it stops before the native call. The whole body runs
        /// under advertiseLocker, so it cannot overlap with CS_API_ONet_StopAdvertise.
        /// </summary>
        public UInt32 CS_API_ONet_StartAdvertise(int proType, int pairType, string localDevName, string domain, string ssoId, int timeOut = 1800, bool isAccountLogin = true, OnetSenselessSwitch switchState = OnetSenselessSwitch.ON)
        {
            lock (advertiseLocker)
            {
                // pairType 4 skips the stop-before-start and QR-state checks and only marks
                // isAdvertiseNow. It is cleared again below if senseless mode is not allowed.
                if (pairType == 4)
                {
                    //手机互动不再判断是否正在广播
                    isAdvertiseNow = true;
                }
                else
                {
                    // Any advertising already running for a lower pair type is stopped first. The
                    // stop call takes the same lock again, which works because C# lock is
                    // re-entrant on the same thread.
                    if (GetInstance().isAdvertiseNow)
                    {
                        GetInstance().CS_API_ONet_StopAdvertise(proType: 0, pairType: ConstDefine.PairType, localDevName: ConstDefine.SessionId, false);
                    }
                    // While the QR-code flow is connecting or has dropped, advertising is refused
                    // and IsAdverting is cleared.
                    if (ConstDefine.ConningState == Commonlib.ConnState.HiQRDisconnect || ConstDefine.ConningState == Commonlib.ConnState.HiQRConnecting)
                    {
                        log.Info("current is on QrCode,cancel advertise!");
                        IsAdverting = false;
                        return (uint)Qcode_desc_t.ERR_FAILD;
                    }
                    IsAdverting = true;
                }
                if (pairType == 4 && !ConstDefine.CanSenseless)
                {
                    isAdvertiseNow = false;
                    log.Info("Can not Senseless,cancel advertise!");
                    return (uint)Qcode_desc_t.ERR_FAILD;
                }
                ConstDefine.ConnectByQR = false;
                // A missing export resets both flags, so a later stop call sees nothing to stop.
                var ptrDll = NativeMethods.GetProcAddress(hModule, "CS_API_ONet_StartAdvertise");
                if (ptrDll == IntPtr.Zero)
                {
                    isAdvertiseNow = false;
                    IsAdverting = false;
                    return (uint)Qcode_desc_t.ERR_NETWORK_DISCONNECT;
                }
                ONet_Advertise_Del startAdztmentProc = Marshal.GetDelegateForFunctionPointer(ptrDll, typeof(ONet_Advertise_Del)) as ONet_Advertise_Del;
                // Handlers are created only once and then reused, so every call hands native code
                // the same delegate instances.
                if (OnOnetAdvertis_Handle == null)
                {
                    OnOnetAdvertis_Handle = OnStartAdvertis;
                }
                if (OnONetPair_Handle == null)
                {
                    OnONetPair_Handle = OnONetPair;
                }
                if (OnONetNotifyRemoteAccountStatus_Handle == null)
                {
                    OnONetNotifyRemoteAccountStatus_Handle = OnONetNotifyRemoteAccountStatus;
                }
                // Waits up to 3 seconds for SDK initialisation to signal mresONetInit. If it is
                // still unset afterwards, the method fails at the end without calling native code.
                if (!mresONetInit.IsSet)
                {
                    mresONetInit.Wait(3000);
                }
                if (mresONetInit.IsSet)
                {
                    var txt = $"CS_API_ONet_StartAdvertise:[pairType -> {pairType}][isAccountLogin -> {isAccountLogin}][switchState -> {switchState}][localDevName -> {localDevName}]";
                    Messenger.Default.Send(txt, "ShowONetMsg");
                    log.Info(txt);
                    try
                    {
                        // If the OAF advertise stop happened less than 2 seconds ago, the thread
                        // sleeps for the elapsed interval. For example, a stop 500 ms ago gives a
                        // 500 ms sleep.
                        var interval = DateTime.Now - stopOAFAdvTime;
                        if (interval < TimeSpan.FromSeconds(2))
                        {
                            log.Info("wait stopoafadvertise " + interval.TotalMilliseconds);
                            Thread.Sleep((int)interval.TotalMilliseconds);
                        }
                    }
                    catch { }
                    // PairType is stored before the native call because OnStartAdvertis reads it
                    // to decide which flag to update.
                    ConstDefine.PairType = pairType;
                    RegisterONetNearbyDeviceChanged();
                    // The native function gets all three handlers. The handler slot passed as null
                    // is left without a callback.
                    var ret = startAdztmentProc(domain, ssoId, proType, pairType, localDevName, OnOnetAdvertis_Handle,
                    OnONetPair_Handle, null, OnONetNotifyRemoteAccountStatus_Handle, timeOut, isAccountLogin, (int)switchState);
                    log.Info(string.Format("CS_API_ONet_StartAdvertise return->{0}", ret));
                    return ret;
                }
                // Reached only when initialisation never signalled within the wait.
                isAdvertiseNow = false;
                IsAdverting = false;
                log.Error("CS_API_ONet_StartAdvertise failed ,Please invoke CS_API_ONet_InitSdk first");
                return (uint)Qcode_desc_t.ERR_FAILD;
            }
        }

        /// <summary>
        /// Stores the latest native error code in LastOnetErrorCode. The two "P2P already used"
        /// codes also release the "Wait_P2P_MaterialFlow" wait in WaitManager, passing false and
        /// the code, so whoever is blocked there learns the P2P link is unavailable.
        /// </summary>
        private void OnONetErrorCodeNotify(IntPtr ctx, short result)
        {
            log.Info($"OnONetErrorCodeNotify:[result -> {result}]");
            LastOnetErrorCode = result;
            if (result == LINK_ERROR_REMOTE_THIRD_PART_P2P_USED || result == LINK_ERROR_REMOTE_INTERNAL_P2P_USED)
            {
                WaitManager.Instance.SetSignal("Wait_P2P_MaterialFlow", false, result);
            }
        }

        /// <summary>
        /// Handles the remote side's account state. A remote logout, or no local login, is treated
        /// as NOTLOGIN; otherwise the reported accountType is stored and the view switches only for
        /// SAMEACCOUNT.
        /// </summary>
        private void OnONetNotifyRemoteAccountStatus(IntPtr ptr, byte isLogout, ushort accountType)
        {
            Messenger.Default.Send($"OnONetNotifyRemoteAccountStatus:[isLogout -> {isLogout}][accountType ->{accountType}]", "ShowONetMsg");
            log.Info($"OnONetNotifyRemoteAccountStatus:[isLogout -> {isLogout}][accountType ->{accountType}]");
            if (isLogout == 1 || !ConstDefine.IsUserLogin)
            {
                Messenger.Default.Send(false, "SwitchViewByAccountStateAfterConnected");
                ConstDefine.AccountPairResultWithPhone = (int)RemoteAccountResult_t.NOTLOGIN;
                // mresAccountPairResult is set in both branches so that a thread waiting for the
                // account pairing result always wakes, whatever the outcome.
                ConstDefine.mresAccountPairResult.Set();
                // On logout, relay-related windows, messages and the AppRelay notice are closed,
                // because relay depends on a logged-in remote account.
                Messenger.Default.Send(new MinCloseSubWindow
                {
                    OnlyRelay = true,
                    CloseRelay = true
                });
                Messenger.Default.Send(new RemoteAccountStatusChangeMessage
                {
                    IsSame = false
                });
                Messenger.Default.Send(new AppRelayRev(), "RevAppRelayMsg");
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>($"Notice_{Commonlib.MsgType.AppRelay.ToString()}", "CloseNoticeMsg");
            }
            else
            {
                var show = accountType == (int)RemoteAccountResult_t.SAMEACCOUNT;
                Messenger.Default.Send(show, "SwitchViewByAccountStateAfterConnected");
                ConstDefine.AccountPairResultWithPhone = accountType;
                ConstDefine.mresAccountPairResult.Set();
                Messenger.Default.Send(new RemoteAccountStatusChangeMessage
                {
                    IsSame = show
                });
            }
        }

        /// <summary>
        /// Result 0 means advertising started. ConstDefine.PairType, set just before the native
        /// start call, selects which flag receives the outcome.
        /// </summary>
        private void OnStartAdvertis(IntPtr ptr, byte result)
        {
            log.Info(string.Format("OnStartAdvertis result->{0}", result));
            Messenger.Default.Send($"OnStartAdvertis:[result -> {result}]", "ShowONetMsg");
            if (ConstDefine.PairType == 4)
            {
                isAdvertiseNow = result == 0;
            }
            else
            {
                IsAdverting = result == 0;
            }
        }

        /// <summary>
        /// Only acts when ConstDefine.PairType is below 4; pair results for other types are logged
        /// and shown only.
        /// </summary>
        private void OnONetPair(IntPtr ptr, Int32 errCode)
        {
            log.Info(string.Format("OnONetPair result->{0}", errCode));
            Messenger.Default.Send($"OnONetPair:[result -> {errCode}]", "ShowONetMsg");
            if (ConstDefine.PairType < 4)
            {
                var errorCode = (QcodeErrCode_t)errCode;
                if (errorCode != QcodeErrCode_t.FORM_HI_APP_SUC)
                {
                    // CancelConnectUnknowDevice is consumed here: a single failure after a user
                    // cancel resets the flag and suppresses the QcodeConnectionMessage error
                    // prompt.
                    if (ConstDefine.CancelConnectUnknowDevice)
                    {
                        ConstDefine.CancelConnectUnknowDevice = false;
                    }
                    else if (errorCode == QcodeErrCode_t.FORM_HI_APP_IP_CONFLICT || errorCode == QcodeErrCode_t.FORM_HI_APP_AUTH_FAIL ||
                        errorCode == QcodeErrCode_t.FORM_HI_APP_ACCOUNT_INVAILD)
                    {
                        Messenger.Default.Send(new QcodeConnectionMessage());
                    }
                    // The cast window is closed on failure only when it exists, is visible and no
                    // auto-reconnect is in progress.
                    if (ConstDefine.CaseWindow != null)
                    {
                        if (!ConstDefine.AutoReconnecting)
                        {
                            if (ConstDefine.CaseWindow.IsVisible)
                            {
                                Messenger.Default.Send(new CloseCastDisMessages());
                            }
                        }
                    }
                }
                else if (errCode == (int)Qcode_desc_t.QRCODE_OK)
                {
                    if (ConstDefine.ConningState != ConnState.Connecting)
                    {
                        Messenger.Default.Send(new ConnectMessage());
                    }
                    // Stopping runs on a task because CS_API_ONet_StopAdvertise takes
                    // advertiseLocker and can wait up to 3 seconds for its own callback. Doing
                    // that here would block the native callback thread.
                    System.Threading.Tasks.Task.Run(() => GetInstance().CS_API_ONet_StopAdvertise(proType: 0, pairType: ConstDefine.PairType, localDevName: Commonlib.SystemInfoes.GetHostName()));

                }
            }
        }

        /// <summary>
        /// Handles channel state events from native code. Some error codes show a dialog and return
        /// early. Otherwise the peer name and type are updated and the work branches on
        /// nowStateEvt: INIT reports connecting, WIFI_INIT records addresses and starts accessory
        /// and connect-ok threads, HEART_TIMEOUT starts a reconnect, and CONN_BREAK may disconnect.
        /// </summary>
        private void OnONetChannelConn(IntPtr ctx, ONetDetailConnInfo_t info)
        {
            log.Info($"OnONetChannelConn PairType:{ConstDefine.PairType} OAFPairType:{ConstDefine.OAFPairType} info:{Commonlib.JsonHelper.SerializeObject(info)}");
            var nowStateEvt = info.nowStateEvt;
            var mccType = info.mccType;
            var channelType = info.channelType;
            var preStateEvt = info.preStateEvt;
            string localIp = null;
            var errorCode = (QcodeErrCode_t)info.errCode;
            // IP conflict, account-bind failure and invalid account show the WiFi/Bluetooth prompt
            // and end handling here.
            if (errorCode.Equals(QcodeErrCode_t.FORM_HI_APP_IP_CONFLICT) ||
              errorCode.Equals(QcodeErrCode_t.FORM_HI_APP_BIND_ACCOUNT_FAIL) ||
              errorCode.Equals(QcodeErrCode_t.FROM_HI_APP_ACCOUNT_INVALID))
            { //提示弹窗
                Messenger.Default.Send(new WiFiBlueToolMessage());
                log.Info("OnONetChannelConn end");
                return;
            }
            else if ((errorCode.Equals(QcodeErrCode_t.FORM_HI_APP_AUTH_FAIL) || errorCode.Equals(QcodeErrCode_t.FORM_HI_APP_ACCOUNT_INVAILD)) && nowStateEvt == OnetChannelState.WIFI_INIT)
            {
                log.Info("show error page:" + errorCode.ToString());
                Messenger.Default.Send(new ShowErrorWinMessage() { error_message = "ERR_TIMEOUT" });
                log.Info("OnONetChannelConn end");
                return;
            }
            // Only success and AUTH_FAIL (outside WIFI_INIT) get past this point. Every other code
            // requests a break-reconnect.
            if (!(errorCode.Equals(QcodeErrCode_t.FORM_HI_APP_SUC) || errorCode.Equals(QcodeErrCode_t.FORM_HI_APP_AUTH_FAIL)))
            {
                Messenger.Default.Send(new BreakReConMessage());
                log.Info("OnONetChannelConn end");
                return;
            }
            // The peer name is refreshed for QR connections or when the event is not a
            // Bluetooth-type (mccType not -1) OAF pairing.
            if (!(info.mccType != -1 && ConstDefine.OAFPairType != 0) || ConstDefine.ConnectByQR)
            {
                if (info.oafPeerDevName != IntPtr.Zero)
                {
                    // The native name is read byte by byte up to its NUL terminator and decoded as
                    // UTF-8. PtrToStringAnsi would use the system ANSI code page and garble
                    // non-ASCII names.
                    List<byte> dev_name = new List<byte>();
                    int num = -1;
                    while (true)
                    {
                        num++;
                        byte onech = Marshal.ReadByte(info.oafPeerDevName, num);
                        if (onech == 0)
                        {
                            break;
                        }
                        dev_name.Add(onech);
                    }
                    ConstDefine.oafPeerDevName = Encoding.UTF8.GetString(dev_name.ToArray());
                    Messenger.Default.Send(new ChangeONetPeerDeviceNameMessage() { DeviceName = ConstDefine.oafPeerDevName });
                }
            }
            var str = Marshal.PtrToStringAnsi(info.oafPeerDevType);
            // An empty or null type string keeps the previously stored peer type.
            if (!string.IsNullOrEmpty(str))
            {
                ConstDefine.oafPeerDevType = str;
            }

            // dev_info copies the current global name and type. It is filled in further only for
            // WiFi-paired WIFI_INIT events.
            oafDevInfo dev_info = new oafDevInfo
            {
                oafPeerDevName = ConstDefine.oafPeerDevName,
                oafPeerDevType = ConstDefine.oafPeerDevType
            };

            try
            {
                switch (nowStateEvt)
                {

                    case OnetChannelState.INIT:
                        //WIFI advertise mode
                        if (ConstDefine.PairType < (int)CommEngineMode.APPRELAY && ConstDefine.OAFPairType <= (int)PairType_t.ONET_PAIR_INIT)
                        {
                            Messenger.Default.Send(new ConnectMessage());
                            Messenger.Default.Send(new ConnectingMessage());
                            log.Info("OnONetChannelConn Send ConnectingMessage");
                        }
                        break;
                    case OnetChannelState.WIFI_INIT:
                        if (info.isWifiPaired == 1)//5G Vs 2.4G 情况
                        {
                            dev_info.Wifipaired = true;
                            if (info.ip != IntPtr.Zero)
                            {
                                byte[] ips = BitConverter.GetBytes(Marshal.ReadInt32(info.ip));
                                Global.Strpeerip = $"{ips[0]}.{ips[1]}.{ips[2]}.{ips[3]}";
                                dev_info.Wifiip = Global.Strpeerip;
                            }
                            try
                            {
                                // Records the phone AP, PC AP and P2P channels as "a-b-c"; a
                                // failure only leaves the previous value.
                                ConstDefine.Phone_Pc_Channel = String.Format("{0}-{1}-{2}", info.phoneApChannel, info.pcApChannel, info.p2pChannel);
                            }
                            catch
                            {
                            }

                            localIp = Marshal.PtrToStringAnsi(info.localIp);
                            Global.Localip = localIp;

                            ConstDefine.CurrentDeviceInfo = dev_info;
                            Global.Strpeerip = dev_info.Wifiip;
                            // channelType 1 marks the link as 5G; any other value clears the flag.
                            if (channelType == 1)
                            {
                                ConstDefine.CurrentOn5G = true;
                            }
                            else
                            {
                                ConstDefine.CurrentOn5G = false;
                            }
                            ConstDefine.MccType = mccType;
                        }

                        // Chooses an accessory start on a separate above-normal thread so the
                        // callback returns quickly. Not WiFi-paired and no Bluetooth connection
                        // uses mode 2; otherwise mode 1 is started unless P2P is already
                        // connected.
                        new Thread(() =>
                        {
                            if (info.isWifiPaired == 0 && !ConstDefine.IsBT_Connect)
                            {
                                CS_API_ONet_StartAccessory(2, 1, localIp);
                            }
                            else
                            {
                                // With remote ONet version above 2 on a non-QR OAF pairing,
                                // connection-ok is reported directly on this path.
                                if (ConstDefine.RemoteOnetVersion > 2 && ConstDefine.OAFPairType != 0 && !ConstDefine.ConnectByQR)
                                {
                                    log.Info("new onet version , send ok on channel");
                                    System.Threading.Tasks.Task.Run(() => Messenger.Default.Send(new ConnectOkMessage() { ConType = 1 }));
                                }
                                if (!ConstDefine.IsP2P_Connect)
                                {
                                    CS_API_ONet_StartAccessory(1, 1, localIp);
                                }
                            }
                        })
                        { Priority = ThreadPriority.AboveNormal }.Start();//不区分5g/双频连接双Ma

                        // AUTH_FAIL also reaches here, so persisting the peer name and type is
                        // limited to real success.
                        if (errorCode != QcodeErrCode_t.FORM_HI_APP_SUC)
                        {
                            log.Info($"ErrorCode:{errorCode},not update device Name");
                        }
                        else
                        {
                            ConfigDataInfoHelper.UpdateoafPeerDevType(ConstDefine.oafPeerDevType);
                            ConfigDataInfoHelper.UpdateoafPeerDevName(ConstDefine.oafPeerDevName);
                        }

                        // Device ids are formatted as lowercase hex without separators. Bytes
                        // {0xAB, 0x01} give "AB-01", then "ab01".
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            oafDeviceIdInfo_t deviceId = new oafDeviceIdInfo_t(true);
                            var ret = GetDeviceId(ref deviceId);
                            if (ret == 0)
                            {
                                DataReportHelper.PCID = BitConverter.ToString(deviceId.localDeviceId).TrimEnd(new char[] { '\0' }).ToLower().Replace("-", "");
                                DataReportHelper.PhoneID = BitConverter.ToString(deviceId.remoteDeviceId).TrimEnd(new char[] { '\0' }).ToLower().Replace("-", "");
                            }
                        });

                        // For QR or initial-pair WiFi connections, this thread waits for the phone
                        // to report its API level and screen before posting ConnectOkMessage on
                        // the UI dispatcher.
                        connectThread = new Thread(() =>
                        {
                            try
                            {
                                if (ConstDefine.PairType < (int)CommEngineMode.APPRELAY && (ConstDefine.OAFPairType == (int)PairType_t.ONET_PAIR_INIT || ConstDefine.ConnectByQR))
                                {
                                    int i = 0;
                                    // The API-level wait gives up after 51 sleeps of 100 ms, about
                                    // 5.1 seconds.
                                    while (ConstDefine.ApiLevel <= 0)
                                    {
                                        System.Threading.Thread.Sleep(100);
                                        i++;
                                        if (i > 50)
                                        {
                                            break;
                                        }
                                    }
                                    // Below API level 1210 the screen wait is bounded the same
                                    // way. Otherwise it waits until PhoneScreen becomes positive,
                                    // with no limit.
                                    if (ConstDefine.IsApiLevelLowerThanTarget(1210))
                                    {
                                        int j = 0;
                                        while (ConstDefine.PhoneScreen <= 0)
                                        {
                                            System.Threading.Thread.Sleep(100);
                                            j++;
                                            if (j > 50)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        while (ConstDefine.PhoneScreen <= 0)
                                        {
                                            System.Threading.Thread.Sleep(100);
                                        }
                                    }
                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        log.Info("OnONetChannelConn ConnectOkMessage");
                                        // PeerAddr comes from ConstDefine.CurrentDeviceInfo, which
                                        // this callback refreshes only for WiFi-paired events.
                                        // Otherwise it still holds the earlier value.
                                        Messenger.Default.Send(new ConnectOkMessage() { LocalAddr = localIp, PeerAddr = ConstDefine.CurrentDeviceInfo.Wifiip, ConType = 1 });
                                    }));
                                }
                            }
                            catch
                            {
                            }
                        })
                        { Priority = ThreadPriority.Highest };

                        connectThread.Start();
                        break;
                    case OnetChannelState.HEART_TIMEOUT:
                        // During an auto-reconnect a heartbeat timeout is ignored. With BLE
                        // support a reconnect starts; otherwise the link is treated as broken.
                        if (!ConstDefine.AutoReconnecting)
                        {
                            if (ConstDefine.Blesupport)
                            {
                                Messenger.Default.Send(new AutoReConnectingMessage());
                            }
                            else
                            {
                                Messenger.Default.Send(new BreakReConMessage());
                            }
                        }
                        break;
                    case OnetChannelState.CONN_BREAK:
                        var isNeedInvoke = false;
                        try
                        {
                            //QRCode Connect ignore mode
                            if (ConstDefine.OAFPairType == (int)PairType_t.ONET_PAIR_INIT || ConstDefine.ConnectByQR)
                            {
                                isNeedInvoke = true;
                            }
                            //WiFi Connect
                            else if (mccType == -1)
                            {
                                if (!ConstDefine.IsP2P_Connect)
                                {
                                    isNeedInvoke = true;
                                }
                            }
                            //BT Connect
                            else
                            {
                                if (!ConstDefine.IsBT_Connect)
                                {
                                    isNeedInvoke = true;
                                }
                            }
                            if (isNeedInvoke)
                            {
                                // The lock plus the state check ensure OnDisconnected runs once,
                                // even when several break events arrive together.
                                lock (disconnectLocker)
                                {
                                    if (ConstDefine.ConningState != ConnState.CONN_BREAK)
                                    {
                                        OnDisconnected();
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error("OnONetChannelConn error:" + ex.Message);
                // An exception in the state switch returns here, so the closing log lines are
                // skipped for that event.
                return;
            }
            // The peer device name is passed to the sensitive-data filter so it is masked in the
            // log.
            log.Info("OnONetChannelConn oafDevInfo:" + SensitiveService.FilterSensitive(Commonlib.JsonHelper.SerializeObject(dev_info),dev_info.oafPeerDevName));
            log.Info("OnONetChannelConn end");
        }

        public OnAdvertis_Del OnStopAdvertis_Handle
        {
            get; private set;
        }
        public OnONetPair_Del OnStopONetPair_Handle
        {
            get; private set;
        }
        /// <summary>
        /// Stops advertising and blocks for up to 3 seconds for OnStopAdvertis. It returns early
        /// when the flag for this pairType shows nothing running; a pairType above 4 skips that
        /// check. It holds advertiseLocker throughout, including any delayTime sleep.
        /// </summary>
        public void CS_API_ONet_StopAdvertise(int proType, int pairType, string localDevName, bool needSenseless = false, int delayTime = 0)
        {
            log.Info(string.Format("CS_API_ONet_StopAdvertise:proType=>{0},pairType->{1},localDevName->{2}", proType, pairType, localDevName));
            lock (advertiseLocker)
            {
                if (pairType == 4)
                {
                    //发送方才判断isAdvertiseNow
                    if (!isAdvertiseNow)
                    {
                        log.Info($"CS_API_ONet_StopAdvertise:isAdvertiseNow=>{isAdvertiseNow}");
                        return;
                    }
                }
                else if (pairType < 4)
                {
                    if (!IsAdverting)
                    {
                        log.Info($"CS_API_ONet_StopAdvertise:IsAdverting=>{IsAdverting}");
                        return;
                    }
                }
                if (delayTime > 0)
                {
                    Thread.Sleep(delayTime);
                }
                var ptrDll = NativeMethods.GetProcAddress(hModule, "CS_API_ONet_StopAdvertise");
                if (ptrDll == IntPtr.Zero)
                {
                    log.Info($"CS_API_ONet_StopAdvertise:intPtr is null");
                    return;
                }

                // The delegate is created by the generic overload here. It is equivalent to the
                // cast form used in the start method.
                ONet_StopAdvertise_Del stopAdVtise = Marshal.GetDelegateForFunctionPointer<ONet_StopAdvertise_Del>(ptrDll);

                if (OnStopAdvertis_Handle == null)
                {
                    OnStopAdvertis_Handle = OnStopAdvertis;
                }
                if (OnStopONetPair_Handle == null)
                {
                    OnStopONetPair_Handle = OnStopONetPair;
                }
                if (OnONetChannelConn_Handle == null)
                {
                    OnONetChannelConn_Handle = OnONetChannelConn;
                }
                if (OnONetNotifyRemoteAccountStatus_Handle == null)
                {
                    OnONetNotifyRemoteAccountStatus_Handle = OnONetNotifyRemoteAccountStatus;
                }
                // The event is reset before the native call, so only a callback for this stop
                // request can release the wait below.
                mresStopOnetAdv.Reset();
                stopAdVtise(proType, pairType, localDevName, OnStopAdvertis_Handle,
    OnStopONetPair_Handle, null, OnONetNotifyRemoteAccountStatus_Handle);
                // A false result means the callback never arrived within 3 seconds. The method
                // logs this and carries on, and the flags keep their old values.
                var result = mresStopOnetAdv.Wait(3000);
                log.Info($"CS_API_ONet_StopAdvertise end, wait callback result {result}");

                // `&` on two bools gives the same result as `&&`. The senseless restart is queued
                // for lower pair types only, and it waits 4 seconds after the stop before
                // starting.
                if (pairType < 4 & needSenseless == true)
                {
                    System.Threading.Tasks.Task.Run((() =>
                    {
                        System.Threading.Thread.Sleep(4000);
                        log.Debug("CS_API_StopOAFAdvertise restart senseless advertise!");
                        GetInstance().StartSenselessAdvertise();
                    }));
                }
            }
        }
        /// <summary>
        /// Signals the waiting stop call and clears both advertising flags whatever result is
        /// reported.
        /// </summary>
        private void OnStopAdvertis(IntPtr ptr, byte result)
        {
            mresStopOnetAdv.Set();
            log.Info($"OnStopAdvertis:[result -> {result}]");
            isAdvertiseNow = false;
            IsAdverting = false;
        }
        private void OnStopONetPair(IntPtr ptr, Int32 result)
        {
            log.Info($"OnStopONetPair:[result -> {result}]");
            Messenger.Default.Send($"OnStopONetPair:[ptr -> {ptr}][result -> {result}]", "ShowONetMsg");
        }

        /// <summary>
        /// Runs only when senseless mode is allowed and Bluetooth is on. With a logged-in session
        /// it advertises under the session id, arms the token timer and pushes the account token to
        /// native code. Without one it advertises under the host name and stops the timer.
        /// Advertising then uses Bluetooth, the MP pair type and timeout -1.
        /// </summary>
        public void StartSenselessAdvertise()
        {
            if (ConstDefine.CanSenseless && BTHelper.IsBtOn())
            {
                bool isAccountLogin = false;
                string localDevName = Commonlib.SystemInfoes.GetHostName();
                var switch_state = OnetSenselessSwitch.OFF;
                if (ConfigDataInfoHelper.GetIsAutoConnect())
                {
                    switch_state = OnetSenselessSwitch.ON;
                }
                if (ConstDefine.IsUserLogin && !string.IsNullOrEmpty(ConstDefine.SessionId))
                {
                    isAccountLogin = true;

                    // If TokenExpires is null the lifted subtraction gives null, and every
                    // comparison with null is false, so no refresh is tried and the timer is left
                    // unchanged.
                    TimeSpan? dueTime = ConstDefine.TokenExpires - DateTime.Now;
                    if (dueTime < TimeSpan.Zero)
                    {
                        // After a successful refresh dueTime is recomputed from the new expiry. A
                        // failed refresh leaves it negative, which StartAccountTimer turns into 30
                        // minutes.
                        if (!ConstDefine.RefershConnectToken())
                        {
                            log.Info($"RefershConnectToken return false,now[{DateTime.Now}] TokenExpires[{ConstDefine.TokenExpires}]");
                        }
                        else
                        {
                            dueTime = ConstDefine.TokenExpires - DateTime.Now;
                        }
                    }
                    localDevName = ConstDefine.SessionId;
                    StartAccountTimer(dueTime);

                    GetInstance().CS_API_ONet_setONetAccountToken(ConstDefine.SessionId, ConstDefine.domain, ConstDefine.ssoId);
                }
                else
                {
                    StopAccountTimer();
                }
                GetInstance().CS_API_ONet_StartAdvertise(
                    proType: (int)OnetProtType.PROT_BLUETOOTH, pairType: (int)PairType_t.ONET_PAIR_MP, localDevName: localDevName, domain: ConstDefine.domain, ssoId: ConstDefine.ssoId, timeOut: -1, isAccountLogin: isAccountLogin,
                    switchState: switch_state);
            }
        }

        /// <summary>
        /// Arms the timer to fire once when the token expires; Timeout.InfiniteTimeSpan as the
        /// period means it does not repeat. A negative span becomes 30 minutes, and null leaves the
        /// timer unchanged.
        /// </summary>
        private void StartAccountTimer(TimeSpan? invalidTime)
        {
            try
            {
                log.Info($"StartAccountTimer dueTime is {invalidTime}");
                if (invalidTime < TimeSpan.Zero)
                {
                    log.Info("token has expired, set timer to 30 min.");
                    invalidTime = new TimeSpan(0, 30, 0);
                }
                if (invalidTime.HasValue && !accountTimer.Change(invalidTime.Value, Timeout.InfiniteTimeSpan))
                {
                    log.Error("StartAccountTimer error");
                }
            }
            catch (Exception ex)
            {
                log.Error($"StartAccountTimer error:{ex}");
            }
        }

        private void StopAccountTimer()
        {
            // Change(-1, -1) disables both the due time and the period, so no tick is pending.
            if (!accountTimer.Change(-1, -1))
            {
                log.Error("StartAccountTimer error");
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when the token timer fires. A successful refresh starts
        /// senseless advertising again, which re-arms the timer for the new expiry, so refreshes go
        /// on for as long as the user stays logged in.
        /// </summary>
        private static void AccountTimerCallback(object state)
        {
            log.Info("AccountTimerCallback tick");
            if (ConstDefine.IsUserLogin && ConstDefine.CanSenseless)
            {
                if (ConstDefine.RefershConnectToken())
                {
                    GetInstance().StartSenselessAdvertise();
                }
                else
                {
                    log.Info("RefershConnectToken return false,cancel readvertise");
                }
            }
        }


        public OnPair_Del OnPair_Handle
        {
            get; private set;
        }
        /// <summary>
        /// Starts native pairing and returns the native result, or -1 when the export cannot be
        /// found.
        /// </summary>
        public int CS_API_ONet_StartPair(int proType, int pairType)
        {
            var ptrDll = NativeMethods.GetProcAddress(hModule, "CS_API_ONet_StartPair");
            if (ptrDll == IntPtr.Zero)
            {
                return -1;
            }
            ONet_StartPair_Del startpairProc = Marshal.GetDelegateForFunctionPointer(ptrDll, typeof(ONet_StartPair_Del)) as ONet_StartPair_Del;
            if (OnPair_Handle == null)
            {
                OnPair_Handle = OnPair;
            }
            var ret = startpairProc(proType, pairType, OnPair_Handle);
            return ret;
        }

        /// <summary>
        /// Pair results are ignored. The handler exists so that a stable delegate can be handed to
        /// native code.
        /// </summary>
        private void OnPair(IntPtr ptr, byte result)
        {

        }

        public OnChannelConn_Del OnChannelConn_Handle
        {
            get; private set;
        }
    }
}
