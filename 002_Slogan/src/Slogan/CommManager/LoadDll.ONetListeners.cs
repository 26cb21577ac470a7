/*
 * Binds exported functions of the native library held in hModule, turning each export looked up
 * with GetProcAddress into a managed delegate, and hands that library managed callbacks for device
 * IDs, pairing, connection status, account status and peer-name changes. Callback delegates are
 * created once, kept in properties so the native side keeps a live target, and passed in by
 * RegisterONetNearbyDeviceChanged, which must run before any of those events can arrive. The
 * callbacks decode native strings through the library's own string-length export, then update the
 * shared static state in ConstDefine and Global, persist names through ConfigDataInfoHelper, and
 * broadcast Messenger messages. The connection-status handler drives the main flow: a link coming
 * up ends advertising and starts one-time business setup through InitBusiness, while losing both
 * links resets session state and restarts advertising.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Dll;
using Slogan.Entity;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Entity.OS13Message;
using Slogan.Model.JsonMedol;
using Slogan.View.View_OS140;
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Slogan.CommManager
{
    public partial class LoadDll
    {
        #region 成员函数
        #region 连接回调

        // <summary>
        /// 当手机端s110连接成功
        /// </summary>
        /// <param name="ptr"></param>
        private void OnOnetBuildP2PConn(IntPtr ptr, byte result)
        {
            // Only logs and forwards a text line on the ShowONetMsg token. The IP shown is
            // whatever Global.Strpeerip holds at that moment; the status handler clears it to null
            // whenever the Wi-Fi link drops.
            log.Info(string.Format($"OnOnetBuildP2PConn:result->[{ result}]"));
            Messenger.Default.Send(string.Format($"OnOnetBuildP2PConn:Success[ptr ->{ptr:X2}][result ->{result:X2}][Ip -> {Global.Strpeerip}]"), ConstDefine.ShowONetMsg);
        }
        #endregion
        #endregion

        #region ONetDeviceID回调
        /// <summary>
        /// Holding the delegate in a property keeps it referenced for as long as this instance
        /// lives, so the function pointer given to the native side keeps a live target after the
        /// call returns.
        /// </summary>
        public OnOnetDeviceId_Del OnOnetDeviceId_Handle { get; private set; }
        /// <summary>
        /// Looks up the export on every call. It returns -1 if the export is missing and otherwise
        /// the native result. The ID itself is delivered through OnOnetDeviceId, not through this
        /// return value.
        /// </summary>
        public int CS_API_ONet_GetDeviceID(int deviceType)
        {
            log.Info(string.Format($"CS_API_ONet_GetDeviceID begincall with:{deviceType}"));
            string funcName = "CS_API_ONet_GetDeviceID";
            IntPtr pAddressFindClipFileFromUrl = NativeMethods.GetProcAddress(hModule, funcName);
            // A missing export comes back as IntPtr.Zero; the method then returns -1 without
            // invoking anything.
            if (pAddressFindClipFileFromUrl == IntPtr.Zero)
            {
                return -1;
            }
            var OnEvent = (ONet_GetDeviceID_Del)Marshal.GetDelegateForFunctionPointer(
                pAddressFindClipFileFromUrl, typeof(ONet_GetDeviceID_Del));

            // The delegate is built only on the first call, so repeated calls hand the native side
            // the same callback object instead of a new one each time.
            if (OnOnetDeviceId_Handle == null)
            {
                OnOnetDeviceId_Handle = new OnOnetDeviceId_Del(OnOnetDeviceId);
            }
            log.Info(string.Format($"CS_API_ONet_GetDeviceID call with:{deviceType}"));
            return OnEvent.Invoke(deviceType, OnOnetDeviceId_Handle);
        }

        /// <summary>
        /// Sorts the ID by deviceType: 1 stores the remote ID in lowercase, and any other value
        /// stores the local ID unchanged. For example, InitBusiness passes 0, so its result lands
        /// in ConstDefine.LocalDeviceId.
        /// </summary>
        private void OnOnetDeviceId(IntPtr ctx, uint deviceType, IntPtr deviceIdPtr)
        {
            try
            {
                // If the length export is missing, GetStrLen returns -1 and allocating a byte
                // array of that size throws OverflowException. The catch below then logs it and
                // leaves both stored IDs as they were.
                int byteLength = GetStrLen(deviceIdPtr);
                Byte[] byteBuffer = new Byte[byteLength];
                Marshal.Copy(deviceIdPtr, byteBuffer, 0, byteLength);
                if (deviceType == 1)
                {
                    // Only the remote ID is lowercased, so later comparisons against
                    // RemoteDeviceId see lowercase text while LocalDeviceId keeps the native
                    // casing.
                    ConstDefine.RemoteDeviceId = Encoding.Default.GetString(byteBuffer).ToLower();
                    log.Info($"OnOnetDeviceId RemoteDeviceId:{ConstDefine.RemoteDeviceId} devicetype:{deviceType}");
                }
                else
                {
                    ConstDefine.LocalDeviceId = Encoding.Default.GetString(byteBuffer);
                    log.Info($"OnOnetDeviceId:LocalDeviceId:{ConstDefine.LocalDeviceId} devicetype:{deviceType}");
                }
            }
            catch (Exception ex)
            {
                log.Error($"OnOnetDeviceId exception:{ex.Message}");
            }
        }
        /// <summary>
        /// Returns the byte count reported by the native length export, cast to int, or -1 when
        /// that export cannot be found. Callers use the value directly as the copy length for
        /// Marshal.Copy.
        /// </summary>
        public int GetStrLen(IntPtr ptr)
        {
            string funcName = "CS_API_ONet_STRLEN";
            IntPtr pAddressFindClipFileFromUrl = NativeMethods.GetProcAddress(hModule, funcName);
            if (pAddressFindClipFileFromUrl == IntPtr.Zero)
            {
                return -1;
            }
            var OnEvent = (ONet_STRLEN_Del)Marshal.GetDelegateForFunctionPointer(
                pAddressFindClipFileFromUrl, typeof(ONet_STRLEN_Del));

            return (int)OnEvent.Invoke(ptr);
        }
        #endregion

        #region ONET注册监听
        /// <summary>
        /// These instance properties hold callbacks bound to this object. They are filled lazily by
        /// RegisterONetNearbyDeviceChanged and, for the account-status one, also by
        /// CS_API_ONet_setONetAccountToken.
        /// </summary>
        public OnONetQRCodeResult_Del OnONetQRCodeResult_Handle { get; private set; }//扫码回调
        public OnONetChannelConn_Del OnONetChannelConn_Handle { get; private set; }//获取信道回调
        public onONetRegisterNearbyDeviceChanged_Del onONetRegisterNearbyDeviceChanged_Handle { get; private set; }//连接回调
        public onONetAccessoryStatusChanged_Del onONetAccessoryStatusChanged_Handle { get; private set; }//连接状态回调

        public OnONetNotifyRemoteAccountStatus_Del OnONetNotifyRemoteAccountStatus_Handle { get; private set; }
        public OnONetErrorCodeNotify_Del OnONetErrorCodeNotify_Handle { get; private set; }


        /// <summary>
        /// These four properties are static, so every LoadDll instance shares them. Each delegate
        /// is built from an instance method, so it stays bound to whichever instance created it
        /// first.
        /// </summary>
        public static OnONetPairRequest_Del OnONetPairRequest_Handle { get; private set; }
        public static OnONetCancelBleStatus_Del OnONetCancelBleStatus_Handle { get; private set; }

        public static onONetDetailLANInfoNotify_Del onONetDetailLANInfoNotify_Handle { get; private set; }
        public static onPeerDeviceNameChanged_Del onPeerDeviceNameChanged_Handle { get; private set; }//deviceName changed

        /// <summary>
        /// Fills in any missing callback delegate, then registers all ten of them with a single
        /// native call whose first argument is 0, and returns that call's result. It returns -1
        /// when the export is missing or when anything throws; the exception is logged rather than
        /// rethrown.
        /// </summary>
        public int RegisterONetNearbyDeviceChanged()
        {
            try
            {
                IntPtr o = NativeMethods.GetProcAddress(hModule, "CS_API_ONet_RegisterONetNearbyDeviceChanged");
                if (o == IntPtr.Zero)
                {
                    log.Error("CS_API_ONet_RegisterONetNearbyDeviceChanged is zero");
                    return -1;
                }

                // The generic overload yields the typed delegate directly, with no cast needed.
                RegisterONetNearbyDeviceChanged_Del func = Marshal.GetDelegateForFunctionPointer<RegisterONetNearbyDeviceChanged_Del>(o);

                // Each null check lets the method be called again without replacing delegates the
                // native side may still hold.
                if (onONetRegisterNearbyDeviceChanged_Handle == null)
                {
                    onONetRegisterNearbyDeviceChanged_Handle = new onONetRegisterNearbyDeviceChanged_Del(OnONetRegisterNearbyDeviceChanged);
                }

                if (onONetAccessoryStatusChanged_Handle == null)
                {
                    onONetAccessoryStatusChanged_Handle = new onONetAccessoryStatusChanged_Del(onONetAccessoryStatusChanged);
                }

                if (OnONetNotifyRemoteAccountStatus_Handle == null)
                {
                    OnONetNotifyRemoteAccountStatus_Handle = new OnONetNotifyRemoteAccountStatus_Del(OnONetNotifyRemoteAccountStatus);
                }

                if (OnONetErrorCodeNotify_Handle == null)
                {
                    OnONetErrorCodeNotify_Handle = new OnONetErrorCodeNotify_Del(OnONetErrorCodeNotify);
                }

                if (OnONetPairRequest_Handle == null)
                {
                    OnONetPairRequest_Handle = new OnONetPairRequest_Del(OnONetPairRequest);
                }

                if (OnONetChannelConn_Handle == null)
                {
                    OnONetChannelConn_Handle = new OnONetChannelConn_Del(OnONetChannelConn);
                }

                if (OnONetQRCodeResult_Handle == null)
                {
                    OnONetQRCodeResult_Handle = new OnONetQRCodeResult_Del(OnONetQRCodeResult);
                }

                if (OnONetCancelBleStatus_Handle == null)
                {
                    OnONetCancelBleStatus_Handle = new OnONetCancelBleStatus_Del(OnONetCancelBleStatus);
                }
                if (onONetDetailLANInfoNotify_Handle == null)
                {
                    onONetDetailLANInfoNotify_Handle = new onONetDetailLANInfoNotify_Del(onONetDetailLANInfoNotify);
                }
                if (onPeerDeviceNameChanged_Handle == null)
                {
                    onPeerDeviceNameChanged_Handle = new onPeerDeviceNameChanged_Del(onPeerDeviceNameChanged);
                }

                // Arguments are matched by position to the native parameter list, so reordering
                // them would send each event to a different handler.
                int resut = func(0, onONetRegisterNearbyDeviceChanged_Handle, onONetAccessoryStatusChanged_Handle,
                    OnONetNotifyRemoteAccountStatus_Handle,
                    OnONetErrorCodeNotify_Handle, OnONetPairRequest_Handle,
                    OnONetChannelConn_Handle, OnONetQRCodeResult_Handle,
                    OnONetCancelBleStatus_Handle, 
                    onONetDetailLANInfoNotify_Handle,
                    onPeerDeviceNameChanged_Handle);

                return resut;
            }
            catch (Exception Ex)
            {
                log.Error("RegisterONetNearbyDeviceChanged:" + Ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// Moves all work to the thread pool so the native callback returns at once. The name is
        /// decoded as UTF-8, stored in ConstDefine.oafPeerDevName, pushed to the UI, and saved as
        /// both the peer name and the last device name.
        /// </summary>
        private void onPeerDeviceNameChanged(IntPtr ptr, IntPtr namePtr)
        {
            Task.Run(new Action(() => {
                try
                {
                    // The copy runs after the callback has returned, so it relies on namePtr still
                    // pointing at the name bytes when the task executes.
                    int len = GetStrLen(namePtr);
                    byte[] str = new byte[len];
                    Marshal.Copy(namePtr, str, 0, len);
                    string data = Encoding.UTF8.GetString(str);
                    log.Info($"onPeerDeviceNameChanged=>{SensitiveService.FilterSensitive(data)}");
                    ConstDefine.oafPeerDevName = data;
                    // Dispatcher.Invoke is synchronous, so the UI-thread message handlers finish
                    // before the name is written to configuration below.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        Messenger.Default.Send(new ChangeONetPeerDeviceNameMessage()
                        {
                            DeviceName = ConstDefine.oafPeerDevName,
                        });
                    });
                    ConfigDataInfoHelper.UpdateoafPeerDevName(ConstDefine.oafPeerDevName);
                    ConfigDataInfoHelper.UpdateLastDevName(ConstDefine.oafPeerDevName);

                }
                catch (Exception ex)
                {
                    log.Error($"onPeerDeviceNameChanged.Err=>{ex.Message}");
                }
            }));
        }

        /// <summary>
        /// Only a CancelBleType of 0 leads to CancelBleConnectMessage; any other value only logs
        /// the event and the error code.
        /// </summary>
        private void OnONetCancelBleStatus(IntPtr ctx, CancelBleEvt cancelEvt, QcodeErrCode_t errCode)
        {
            log.Info($"OnONetCancelBleStatus callback： cancelEvt:{cancelEvt.ToString()}; errCode:{errCode.ToString()}");

            if (ConstDefine.CancelBleType == 0)
            {
                Messenger.Default.Send(new CancelBleConnectMessage());
            }
        }

        /// <summary>
        /// Builds a copy of qrInfo purely for logging: mac and ksc pass through
        /// SensitiveService.FilterSensitive, and pwd is set to null. The untouched qrInfo still
        /// goes to OnONetQRCodeResultCallback together with errCode cast to QcodeErrCode_t.
        /// </summary>
        private void OnONetQRCodeResult(IntPtr ctx, qrCodeInfo_t qrInfo, int errCode)
        {
            qrCodeInfo_t copy_qrinfo = new qrCodeInfo_t()
            {
                advChannel = qrInfo.advChannel,
                advFreq = qrInfo.advFreq,
                alias = qrInfo.alias,
                ssid = qrInfo.ssid,
                deviceId = qrInfo.deviceId,
                ksc =null,
                localIp = qrInfo.localIp,
                mac = SensitiveService.FilterSensitive(qrInfo.mac),
                modelid = qrInfo.modelid,
                pwd = null
            };

            // If ksc cannot be decoded (for example, when it is null and GetString throws), the
            // warning is logged, the copy's ksc stays null, and the callback still runs.
            try
            {
                var kscStr = Encoding.UTF8.GetString(qrInfo.ksc);
                var kscFiltedStr = SensitiveService.FilterSensitive(kscStr);
                var kscBytes = Encoding.UTF8.GetBytes(kscFiltedStr);
                copy_qrinfo.ksc = kscBytes;
            }
            catch (Exception ex)
            {
                log.Warn($"OnONetQRCodeResult() error, exception:", ex);
            }

            log.Info($"OnONetQRCodeResult: {JsonHelper.SerializeObject(copy_qrinfo)}");
            OnONetQRCodeResultCallback(qrInfo, (QcodeErrCode_t)errCode, ctx);
        }

        /// <summary>
        /// Logs the raw peer info, then does all decoding and deciding on a background thread so
        /// the native callback is not held up. Any exception is logged on that thread.
        /// </summary>
        private void OnONetPairRequest(IntPtr ptr, oafPeerInfo_t pDevice)
        {
            log.Info($"OnONetPairRequest: {JsonHelper.SerializeObject(pDevice)}");
            Thread onetReqTask = new Thread(new ThreadStart(new Action(() =>
            {
                try
                {
                    ConstDefine.OAFPairType = pDevice.verStatus;
                    log.Info($"pDevice.verStatus 0 is P2P,1 is BT current value is {pDevice.verStatus.ToString()}");
                    // Once Bluetooth pairing has been reached, the QR flag is cleared. This
                    // affects later checks such as the ConnectSuccessMessage and Wi-Fi-OK
                    // conditions in onONetAccessoryStatusChanged.
                    if (ConstDefine.ConningState == ConnState.BT_PAIRED)
                    {
                        log.Info($"bt paired.reset ConnectByQR to false!");
                        ConstDefine.ConnectByQR = false;
                    }

                    // Takes each UTF-16 code unit's two little-endian bytes and reads them as
                    // UTF-8. For example, the char U+4241 gives bytes 0x41 0x42, which read back
                    // as "AB". The result is then cut at the first NUL. Because the test is
                    // IndexOf > 0, a NUL at index 0 leaves the string untouched.
                    pDevice.oafPeerDevName = Encoding.UTF8.GetString(
                        Encoding.Unicode.GetBytes(pDevice.oafPeerDevName));
                    if (pDevice.oafPeerDevName.IndexOf('\0') > 0)
                    {
                        pDevice.oafPeerDevName = pDevice.oafPeerDevName.Substring(0, pDevice.oafPeerDevName.IndexOf('\0'));
                    }

                    oafDevInfo dev = new oafDevInfo();
                    dev.Btpaired = pDevice.btInfo.paired;
                    // BitConverter.ToString gives dash-separated hex such as "0A-1B-2C"; the
                    // dashes become colons.
                    dev.Btmac = BitConverter.ToString(pDevice.btInfo.mac).Replace("-", ":");
                    dev.Blepaired = pDevice.bleInfo.paired;
                    // addr is a number, so GetBytes emits its bytes in machine byte order (lowest
                    // byte first on little-endian hosts). The string's length follows the size of
                    // addr's type.
                    dev.Blemac = BitConverter.ToString(BitConverter.GetBytes(pDevice.bleInfo.addr)).Replace("-", ":");
                    dev.Wifiip = CommonMethodEx.ByteArraytoIp(pDevice.wifiInfo.ip);
                    dev.Wifipaired = pDevice.wifiInfo.paired;
                    dev.Wifimac = BitConverter.ToString(pDevice.wifiInfo.mac).Replace("-", ":");
                    dev.Wifiport = pDevice.wifiInfo.port;
                    dev.oafPeerDevName = pDevice.oafPeerDevName;
                    // Reads the type as UTF-16 up to its terminator and applies the same byte
                    // reinterpretation as the name. If the pointer is IntPtr.Zero, PtrToStringUni
                    // yields null, GetBytes throws, and the catch ends the handler.
                    string devType = Marshal.PtrToStringUni(pDevice.oafPeerDevType);
                    dev.oafPeerDevType = Encoding.UTF8.GetString(Encoding.Unicode.GetBytes(devType));

                    if (!string.IsNullOrEmpty(dev.oafPeerDevType))
                    {
                        // Unlike the name, this cuts at the last NUL, so any NULs before it stay
                        // in the stored type.
                        if (dev.oafPeerDevType.LastIndexOf('\0') != -1)
                        {
                            dev.oafPeerDevType = dev.oafPeerDevType.Substring(0, dev.oafPeerDevType.LastIndexOf('\0'));
                        }
                        ConstDefine.oafPeerDevType = dev.oafPeerDevType;
                    }

                    // dev and pDevice hold the same name string here. An empty name keeps the
                    // previous ConstDefine value, which is then saved again below.
                    if(!string.IsNullOrEmpty(dev.oafPeerDevName))
                    {
                        ConstDefine.oafPeerDevName = pDevice.oafPeerDevName;
                    }

                    log.Info($"device type:{ConstDefine.oafPeerDevType}");
                    ConfigDataInfoHelper.UpdateoafPeerDevName(ConstDefine.oafPeerDevName);
                    ConfigDataInfoHelper.UpdateoafPeerDevType(ConstDefine.oafPeerDevType);

                    // For PairType 4, this thread blocks inside Dispatcher.Invoke until the modal
                    // ConnectionWindow closes, and no pairing decision is made in this method.
                    if (ConstDefine.PairType == 4)//S140
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            ConnectionWindow page = new ConnectionWindow();
                            page.ShowDialog();
                        });
                    }
                    else
                    {
                        // Pairing decision: a disconnected state with a remembered device accepts
                        // automatically. Otherwise, when no device is remembered and no response
                        // or auto-reconnect is under way, the user is asked via
                        // PhoneSureConMessage. In the remaining cases the request is accepted
                        // unless an auto-reconnect is already running.
                        if (ConstDefine.ConningState == ConnState.CONN_DISCONNECTED && Global.ConnedState == ConnState.BT_CONN_REMEBER_DEVICE)
                        {
                            ConstDefine.AutoReconnectStart = true;
                            GetInstance().CS_API_ONet_AcceptONetPair();
                        }
                        else if (!ConfigDataInfoHelper.IsRemeber() && ConstDefine.ConningState != ConnState.BT_RESPONSE
                              && ConstDefine.ConningState != ConnState.BT_CONN_AUTO_RECONNECT)
                        {
                            Messenger.Default.Send(new PhoneSureConMessage()
                            {
                                OafPeerInfo = pDevice,
                                PDevice = ConstDefine.oafPeerDevName
                            });
                        }
                        else
                        {
                            if (ConstDefine.ConningState != ConnState.BT_CONN_AUTO_RECONNECT)
                            {
                                ConstDefine.AutoReconnectStart = true;
                                GetInstance().CS_API_ONet_AcceptONetPair();
                            }
                        }
                        // Set after whichever of the three branches ran, for every PairType other
                        // than 4.
                        ConstDefine.disconnect = true;
                    }
                }
                catch (Exception ex)
                {
                    log.Error($"OnONetPairRequest :{ex}");
                }
            })));
            onetReqTask.IsBackground = true;
            onetReqTask.Start();
        }
        /// <summary>
        /// 当监听到设备改变
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="result"></param>
        public void OnONetRegisterNearbyDeviceChanged(IntPtr ctx, short result)
        {
            // Only logs and displays the result; the value is not interpreted or stored.
            log.Info(string.Format($"OnONetRegisterNearbyDeviceChanged:[result -> {result}]"));
            //显示信息到屏幕
            Messenger.Default.Send(string.Format($"onONetRegisterNearbyDeviceChanged [result -> {result}]"), ConstDefine.ShowONetMsg);
        }

        /// <summary>
        /// 当手机端连接状态改变
        /// isWifiConnected	是否wifi连接成功，1表示连接成功，0表示没有连接
        /// isBTConnected	是否BT连接成功，1表示连接成功，0表示没有连接
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="info"></param>
        public void onONetAccessoryStatusChanged(IntPtr ctx, ConnectionFlagInfo_t info)
        {
            // Only a value of 1 counts as connected when the ConstDefine flags are set. The
            // teardown and ICDF checks further down test for 0 directly, so a value other than 0
            // or 1 is treated as neither connected nor disconnected by those checks.
            byte isWifiConnected = info.isWifiConnected;
            byte isBTConnected = info.isBTConnected;
            byte isLANConnected = info.isLANConnected;
            Messenger.Default.Send(string.Format($"onONetAccessoryStatusChanged [isWifiConnected -> {isWifiConnected}][isBTConnected -> {isBTConnected}][isLANConnected -> {isLANConnected}]"), ConstDefine.ShowONetMsg);
            log.Info(string.Format($"onONetAccessoryStatusChanged [isWifiConnected -> {isWifiConnected}][isBTConnected -> {isBTConnected}][isLANConnected -> {isLANConnected}]"));

            // Snapshots the previous flags before overwriting them; every later decision compares
            // old and new states to find rising and falling edges.
            bool lastIsP2P_Connect = ConstDefine.IsP2P_Connect;
            bool lastIsBT_Connect = ConstDefine.IsBT_Connect;
            bool lastIsLAN_Connect = ConstDefine.IsLAN_Connect;
            ConstDefine.IsP2P_Connect = isWifiConnected == 1;
            ConstDefine.IsBT_Connect = isBTConnected == 1;
            ConstDefine.IsLAN_Connect = isLANConnected == 1;

            //ONet_IsAccessoryConnected with LAN ENUM
            if (lastIsLAN_Connect && !ConstDefine.IsLAN_Connect)
            {
                // A LAN link going down produces a synthetic LAN-info notification with false and
                // zero pointers, before the repeat check below can return.
                log.Debug("LAN accessory disconnected ,invoke ONetDetailLANInfoNotify callback.");
                onONetDetailLANInfoNotify(IntPtr.Zero, false, IntPtr.Zero);
            }
            // Changes that touch only the LAN flag stop here. For example, a change from Wi-Fi 1,
            // BT 1, LAN 0 to Wi-Fi 1, BT 1, LAN 1 returns without doing anything else.
            if (lastIsP2P_Connect == ConstDefine.IsP2P_Connect&&
                lastIsBT_Connect == ConstDefine.IsBT_Connect)
            {
                log.Info("onONetAccessoryStatusChanged repeat!return!");
                return;
            }

            // A P2P link releases anything waiting on "Wait_P2P_MaterialFlow"; losing it clears
            // the stored peer IP.
            if (ConstDefine.IsP2P_Connect)
            {
                WaitManager.Instance.SetSignal("Wait_P2P_MaterialFlow", true);
            }
            else
            {
                Global.Strpeerip = null;
            }

            // Raised whenever BT is down, even if Wi-Fi is still connected.
            if (!ConstDefine.IsBT_Connect)
            {
                WaitManager.Instance.SetSignal("Wait_BT_Disconnect", true);
            }

            // Handles the case where BT is up and P2P is not. If P2P was also down before, this is
            // a fresh BT connection: names are saved, device IDs are fetched and ConnectOkMessage
            // may be sent. If P2P was up before (a drop from P2P to BT), only a debug line is
            // written.
            if (ConstDefine.IsBT_Connect && !ConstDefine.IsP2P_Connect)
            {
                if (!lastIsP2P_Connect)
                {
                    new Thread(new ThreadStart(() =>
                   {
                       //check oafPeerDevName
                       if (!string.IsNullOrEmpty(ConstDefine.oafPeerDevName))
                       {
                           ConfigDataInfoHelper.UpdateoafPeerDevName(ConstDefine.oafPeerDevName);
                           ConfigDataInfoHelper.UpdateoafPeerDevType(ConstDefine.oafPeerDevType);
                           ConfigDataInfoHelper.UpdateLastDevName(ConstDefine.oafPeerDevName);
                           ConfigDataInfoHelper.UpdateLastDevType(ConstDefine.oafPeerDevType);
                           oafDeviceIdInfo_t oafDeviceIdInfo = new oafDeviceIdInfo_t(true);
                           var result = GetDeviceId(ref oafDeviceIdInfo);
                           if (result == (int)ErrCode.OAFERR_OK)//0x00
                           {
                               // Turns each ID into lowercase hex with no separators. For example,
                               // bytes {0x0A, 0xFF, 0x00} become "0aff00", so trailing zero bytes
                               // show up as "00".
                               DataReportHelper.PCID = BitConverter.ToString(oafDeviceIdInfo.localDeviceId).TrimEnd((char)0).ToLower().Replace("-", "");
                               DataReportHelper.PhoneID = BitConverter.ToString(oafDeviceIdInfo.remoteDeviceId).TrimEnd((char)0).ToLower().Replace("-", "");
                           }

                           ConstDefine.Phone_Model = ConstDefine.oafPeerDevType;
                       }
                       // -1 is the value OAFPairType is reset to when both links drop, so a BT
                       // connection with no pair request since then still reports success.
                       if (ConstDefine.OAFPairType == (int)OAFPairType_t.OAF_BT_OK || ConstDefine.OAFPairType == -1)
                       {
                           Messenger.Default.Send(new ConnectOkMessage()
                           {
                               ConType = (int)ConnectChannel.OAF_BT_OK
                           });
                       }
                   }))
                    {
                        IsBackground = true
                    }.Start();
                    // secs is the elapsed time rounded to whole seconds; for example, 12.6 s
                    // becomes 13. A logged-out user reports at once with a false pairing result. A
                    // logged-in user waits up to 5 s on a pool task, then reports success only if
                    // the event was set and AccountPairResultWithPhone is 0.
                    if (ConstDefine.OAFPairType == (int)OAFPairType_t.OAF_BT_OK)
                    {
                        //初次连接蓝牙时发送连接数据统计消息
                        DateTime now = DateTime.Now;
                        Int64 secs = Convert.ToInt64(now.Subtract(ConstDefine.StartConnectTime).TotalSeconds);

                        if (!ConstDefine.IsUserLogin)
                        {
                            DataReportHelper.ReportS002(secs, false, true);
                        }
                        else
                        {
                            Task.Run(() =>
                            {
                                bool isWaitCompleted = ConstDefine.mresAccountPairResult.Wait(5 * 1000);
                                if (!isWaitCompleted)
                                {
                                    log.Info("wait mresAccountPairResult timeout!");
                                    DataReportHelper.ReportS002(secs, false, true);
                                }
                                else
                                {
                                    DataReportHelper.ReportS002(secs, ConstDefine.AccountPairResultWithPhone == 0, true);
                                }
                            });
                        }
                    }
                }
                else
                {
                    log.Debug($"lastIsP2P_Connect->{lastIsP2P_Connect},not first connect");
                }
            }
            //蓝牙、wifi断开发送消息
            if (isWifiConnected == 0 && isBTConnected == 0)
            {
                ConstDefine.AccountPairResultWithPhone = -1;
                ConstDefine.IsNewUIBC = false;
                ConstDefine.OAFPairType = -1;
                ConstDefine.FoldDeviceType = -1;
                ConstDefine.FoldMode = -1;
                ConstDefine.CurrentDeviceInfo = null;
                ConstDefine.PhoneScreen = 0;
                ConstDefine.ApiLevel = 0;
                ConstDefine.mresAccountPairResult.Reset();
                mresD2D.Reset();
                mresTopic.Reset();
                //直接关闭所有子窗口
                Task.Run(() =>
                {
                    // Sub-window closing is fired without waiting. ShowTip is false when the
                    // disconnect came from the PC side.
                    Task.Run(() => Messenger.Default.Send(new MinCloseSubWindow() { CloseRelay = true, ShowTip = !ConstDefine.DisconnectFromPC }));
                    //断开连接或者连接失败，关闭所有消息窗口
                    NoticeManager.Instance.CloseAllNotice();

                    // disconnectLocker serializes OnDisconnected across overlapping teardowns, and
                    // the call is skipped while the state is BT_CONN_REMEBER_DEVICE.
                    lock (disconnectLocker)
                    {
                        if (ConstDefine.ConningState != ConnState.BT_CONN_REMEBER_DEVICE)
                        {
                            OnDisconnected();
                        }
                    }

                    // In airplane mode, advertising waits for
                    // RadioStateHelper_AirplaneModeChanged. That handler removes itself only once
                    // auto-connect conditions are met.
                    if (RadioStateHelper.IsAirplaneMode())
                    {
                        RadioStateHelper.AirplaneModeChanged += RadioStateHelper_AirplaneModeChanged;
                        RadioStateHelper.StartAirplaneModeWatcher();
                    }

                    // With Bluetooth on, advertising restarts after a 1 s delay. Otherwise both
                    // advertising flags are cleared so later checks see no advertising in
                    // progress.
                    if (BTHelper.IsBtOn())
                    {
                        Task.Run(() =>
                        {
                            Thread.Sleep(1000);
                            StartSenselessAdvertise();
                        });
                    }
                    else
                    {
                        IsAdverting = false;
                        isAdvertiseNow = false;
                    }
                });
            }
            else if (ConstDefine.OAFPairType != (int)OAFPairType_t.OAF_NO_PAIR)
            {
                //蓝牙连接成功，初始化后面功能
                new Thread(new ThreadStart(new Action(() =>
                {
                    // Runs on every status change that passes the repeat check while paired.
                    // Advertising is stopped each time, but InitBusiness does its work only on the
                    // first call.
                    CS_API_ONet_StopAdvertise(0, ConstDefine.PairType, ConstDefine.SessionId, false, 0);
                    //初始化后续功能
                    InitBusiness();
                })))
                { Priority = ThreadPriority.AboveNormal }.Start();

                // ConnectSuccessMessage is sent only when both links were down before and the
                // connection was not started by QR code.
                if (!lastIsP2P_Connect && ! lastIsBT_Connect && !ConstDefine.ConnectByQR)
                {
                    Task.Run(() =>
                    {
                        Messenger.Default.Send(new ConnectSuccessMessage());
                    });
                }
            }

            #region
            //wifi ok，
            if (!lastIsP2P_Connect && ConstDefine.IsP2P_Connect && ConstDefine.OAFPairType != (int)OAFPairType_t.OAF_NO_PAIR && !ConstDefine.ConnectByQR && ConstDefine.RemoteOnetVersion < 3)
            {
                // Sent only on a P2P rising edge, when paired, not connected by QR, and when
                // RemoteOnetVersion is below 3.
                new Thread(new ThreadStart(() => Messenger.Default.Send(new ConnectOkMessage()
                {
                    ConType = (int)ConnectChannel.OAF_WIFI_OK
                })))
                { Priority = ThreadPriority.AboveNormal }.Start();
            }

            // Equivalent to (!lastIsBT_Connect && IsBT_Connect) || (!lastIsP2P_Connect &&
            // IsP2P_Connect), a rising edge on either link. For example, BT going from 0 to 1
            // while P2P stays 0 yields true.
            bool IsTrayIconConnEnabled = !(lastIsBT_Connect || !ConstDefine.IsBT_Connect) || (!lastIsP2P_Connect && ConstDefine.IsP2P_Connect);

            if (IsTrayIconConnEnabled)
            {
                // The flag is cleared here and set inside the task, so the clipboard registration
                // message is sent at most once per rising edge, and never when IsOS131 is true.
                ConstDefine.IsClipBoardInit = false;
                Task.Run(() =>
                {
                    // 新UI模块显示
                    Messenger.Default.Send(new OAFConnectOKMessage() { IsNeedRegNotification = true });
                    if (!ConstDefine.IsOS131 && !ConstDefine.IsClipBoardInit)
                    {
                        ConstDefine.IsClipBoardInit = true;
                        Messenger.Default.Send(new OAFConnectOKMessage() { IsNeedRegClipBoard = true });
                    }
                });
            }
            #endregion

            // The ICDF cache is cleared in three cases: both links down, P2P coming up, or P2P
            // going down. For example, BT staying at 1 while Wi-Fi goes from 1 to 0 takes the
            // third branch.
            if (isWifiConnected == 0 && isBTConnected == 0)
            {
                Task.Run(() => CleanICDF());
            }
            else if (!lastIsP2P_Connect && isWifiConnected == 1)
            {
                //bt-p2p，清理icdf缓存
                Task.Run(() => CleanICDF());
            }
            else if (lastIsP2P_Connect && isWifiConnected == 0)
            {
                //p2p-bt，清理icdf缓存
                Task.Run(() => CleanICDF());
            }

        }

        /// <summary>
        /// Watches WMI for newly created Win32_PnPEntity instances, with WMI polling every 2
        /// seconds ("Within 2"). The watcher and its handler are created once, but Start is called
        /// on every invocation. Errors are logged, not thrown.
        /// </summary>
        private void StartBluetoothMonitor()
        {
            try
            {
                if (btEventWatcher == null)
                {
                    System.Management.EventQuery btEventQuery = new System.Management.EventQuery(@"Select * From __InstanceCreationEvent Within 2 Where TargetInstance ISA 'Win32_PnPEntity'");
                    btEventWatcher = new System.Management.ManagementEventWatcher(btEventQuery);
                    btEventWatcher.EventArrived += BT_Devices_Watcher_EventArrived;
                }

                if (btEventWatcher != null)
                {
                    btEventWatcher.Start();
                }

                log.Info("BluetoothMonitor Started.");
            }
            catch (Exception ex)
            {
                log.Error("StartBluetoothMonitor error :" + ex.ToString());
            }
        }

        /// <summary>
        /// Each event carries the new device under TargetInstance. Only devices whose Service is
        /// exactly "BthEnum" (case-sensitive) trigger an advertising restart.
        /// </summary>
        private void BT_Devices_Watcher_EventArrived(object sender, System.Management.EventArrivedEventArgs e)
        {
            try
            {
                foreach (System.Management.PropertyData pd in e.NewEvent.Properties)
                {
                    System.Management.ManagementBaseObject mbo = pd.Value as System.Management.ManagementBaseObject;

                    if (mbo != null)
                    {
                        var serviceNameProp = mbo.Properties["Service"];

                        if (serviceNameProp != null)
                        {
                            var serviceName = serviceNameProp.Value?.ToString();
                            log.Info($"onet BT_Devices_Watcher_EventArrived :Service is {serviceName}");

                            if (serviceName == "BthEnum")//蓝牙设备插拔
                            {
                                // While already advertising, advertising is stopped first and this
                                // event thread sleeps 3 s before starting again. Nothing happens
                                // if Bluetooth is off or CanSenseless is false.
                                if (BTHelper.IsBtOn() && ConstDefine.CanSenseless)
                                {
                                    //重启下蓝牙广播 保证新设备可连
                                    if (GetInstance().isAdvertiseNow)
                                    {
                                        CS_API_ONet_StopAdvertise(0, ConstDefine.PairType, ConstDefine.SessionId, false, 0);
                                        Thread.Sleep(3000);
                                    }
                                    StartSenselessAdvertise();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Acts only when airplane mode has ended, a user is logged in, and auto-connect is
        /// enabled. It then unsubscribes itself and restarts Bluetooth, Wi-Fi and advertising. In
        /// any other case it stays subscribed for the next change.
        /// </summary>
        private void RadioStateHelper_AirplaneModeChanged(bool isAirplaneMode)
        {
            log.Info($"RadioStateHelper_AirplaneModeChanged->{isAirplaneMode}");
            if (!isAirplaneMode && ConstDefine.IsUserLogin && ConfigDataInfoHelper.GetIsAutoConnect())
            {
                RadioStateHelper.AirplaneModeChanged -= RadioStateHelper_AirplaneModeChanged;
                GetInstance().StartBluetooth();
                WifiHelper.ChangeStatus(true);
                StartSenselessAdvertise();
            }
        }

        #region 桥接

        private void InitBusiness()
        {
            // The flag is checked and set inside the lock, so concurrent status-change threads
            // start the setup only once; nothing here resets it.
            lock (businessInitedLocker)
            {
                if (isBusinessInited)
                {
                    return;
                }
                isBusinessInited = true;
            }
            
            // Requests the local device ID with type 0 (handled by the else branch of
            // OnOnetDeviceId), then registers the app under the host name, on an
            // above-normal-priority thread.
            Thread deviceIdTask = new Thread(new ThreadStart(new Action(() =>
            {
                //另起线程获取ID
                log.Info("TaskRun ... begin CS_API_ONet_GetDeviceID with Local ");

                CS_API_ONet_GetDeviceID(0);
                int errCode = CS_API_ONet_RegisterApp(SystemInfoes.GetHostName(), 0, 0);
            })))
            { Priority = ThreadPriority.AboveNormal };
            deviceIdTask.Start();
        }

        #endregion
        #endregion

        #region 账号设置
        public onONetSetAccountToken_Del onONetSetAccountToken_Handle { get; private set; }
        /// <summary>
        /// Lazily creates both callbacks, logs a masked token, and waits up to 10 s for
        /// mresONetInit. The native call follows whether that wait was signalled or timed out, and
        /// the method returns -1 only when the export is missing.
        /// </summary>
        public int CS_API_ONet_setONetAccountToken(string accountToken, string domain, string ssoId)
        {
            
            log.Info("enter CS_API_ONet_setONetAccountToken");
            string funcName = "CS_API_ONet_AccountToken";
            IntPtr pAddressFindClipFileFromUrl = NativeMethods.GetProcAddress(hModule, funcName);
            if (pAddressFindClipFileFromUrl == IntPtr.Zero)
            {
                return -1;
            }
            var OnEvent = (ONet_AccountToken_Del)Marshal.GetDelegateForFunctionPointer(
                pAddressFindClipFileFromUrl, typeof(ONet_AccountToken_Del));

            if (onONetSetAccountToken_Handle == null)
            {
                onONetSetAccountToken_Handle = new onONetSetAccountToken_Del(onONetSetAccountToken);
            }
            // This is the same property RegisterONetNearbyDeviceChanged fills, so whichever runs
            // first creates the delegate and both native registrations receive that same object.
            if (OnONetNotifyRemoteAccountStatus_Handle == null)
            {
                OnONetNotifyRemoteAccountStatus_Handle = new OnONetNotifyRemoteAccountStatus_Del(OnONetNotifyRemoteAccountStatus);
            }
            //显示信息到屏幕
            Messenger.Default.Send(string.Format($"CS_API_ONet_setONetAccountToken:[sessionId -> {(string.IsNullOrEmpty(accountToken) ? string.Empty : "***")}]"), ConstDefine.ShowONetMsg);
            // A non-empty token is logged as "***" and an empty one as empty text; domain and
            // ssoId are not logged.
            log.Info(string.Format($"CS_API_ONet_setONetAccountToken:[sessionId -> {(string.IsNullOrEmpty(accountToken) ? string.Empty : "***")}]"));
            mresONetInit.Wait(10 * 1000);
            return OnEvent.Invoke(accountToken, domain, ssoId, onONetSetAccountToken_Handle, OnONetNotifyRemoteAccountStatus_Handle);
        }
        /// <summary>
        /// Only logs the result and shows it on the ShowONetMsg channel; no state is changed.
        /// </summary>
        public void onONetSetAccountToken(IntPtr ctx, short result)
        {
          
            log.Info(string.Format($"onONetSetAccountToken [result -> {result}]"));
            //显示信息到屏幕
            Messenger.Default.Send(string.Format($"onONetSetAccountToken [result -> {result}]"), ConstDefine.ShowONetMsg);
        }
        #endregion

        #region 观察者登录状态通知
        public onNotifyONetAccountLoginStatus_Del onNotifyONetAccountLoginStatus_Handle { get; private set; }

        /// <summary>
        /// Returns -1 if the export is missing; otherwise it returns the native result after the
        /// readiness wait.
        /// </summary>
        public int CS_API_ONet_NotifyONetAccountLoginStatus(int isLoginStatus)
        {
            string funcName = "CS_API_ONet_NotifyONetAccountLoginStatus";
            IntPtr pAddressFindClipFileFromUrl = NativeMethods.GetProcAddress(hModule, funcName);
            if (pAddressFindClipFileFromUrl == IntPtr.Zero)
            {
                return -1;
            }
            var OnEvent = (ONet_NotifyONetAccountLoginStatus_Del)Marshal.GetDelegateForFunctionPointer(
                pAddressFindClipFileFromUrl, typeof(ONet_NotifyONetAccountLoginStatus_Del));

            if (onNotifyONetAccountLoginStatus_Handle == null)
            {
                onNotifyONetAccountLoginStatus_Handle = new onNotifyONetAccountLoginStatus_Del(onNotifyONetAccountLoginStatus);
            }
            log.Info(string.Format($"CS_API_ONet_NotifyONetAccountLoginStatus:[iLoginStatus -> {isLoginStatus}]"));
            // The caller can be blocked for up to 100 s, ten times the wait used for the
            // account-token call, and the native call proceeds even on timeout.
            mresONetInit.Wait(100 * 1000);
            return OnEvent.Invoke(isLoginStatus, onNotifyONetAccountLoginStatus_Handle);
        }

        #endregion

    }
}
