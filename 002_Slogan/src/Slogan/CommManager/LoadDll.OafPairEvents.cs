/*
 * Binds exports of the native SDK loaded in hModule and exposes them as instance and static
 * methods of LoadDll. Each wrapper finds an export by name with GetProcAddress, turns it into a
 * delegate with Marshal.GetDelegateForFunctionPointer, calls it, and maps the native result to
 * bool or int. CS_API_ICDF_OAF_Init must succeed first. Its service-started callback sets
 * IsSdkInited, signals mresONetInit and registers the nearby-device callback. The five pair-event
 * registrations pass managed callbacks to native code, and those callbacks turn native events into
 * MvvmLight Messenger messages and update the static connection state in ConstDefine. Two helpers
 * also save new-file thumbnails and query the player duration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms.Integration;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan;
using Slogan.CommManager;
using Slogan.Entity;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Model.JsonMedol;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Windows.Automation;
using System.Windows.Controls;
using log4net;

namespace Slogan.CommManager
{
    public partial class LoadDll : INotifyPropertyChanged
    {
        /// <summary>
        /// 当新文件产生时，处理对应的命令1 2 为视频1个 图片 两个 3 文本 4 文件
        /// </summary>
        /// <param name="NFB"></param>
        private static void DealNewFileCmd(NewFileBody NFB)
        {
            //图片类型的才进行处理
            if ("0".Equals(NFB.type.ToString()) || "1".Equals(NFB.type.ToString()))
            {
                // Any failure in this block ends the method silently with no NewFileMessage sent.
                // This includes a null or malformed base64 thumbnail (Convert.FromBase64String
                // throws) and a folder or file write error.
                try
                {
                    string thumpic = NFB.thumbnail;
                    byte[] arrNetImage = Convert.FromBase64String(thumpic);
                    // The folder sits under the directory named by the TEMP environment variable
                    // and is created on first use below.
                    string newfileJarFileAddrTempPath = Environment.GetEnvironmentVariable("TEMP") + "\\newfileThumb";
                    if (!Directory.Exists(newfileJarFileAddrTempPath))
                    {
                        Directory.CreateDirectory(newfileJarFileAddrTempPath);
                    }
                    // Ticks make each name distinct per call, e.g. ticks 638000000000000000 give
                    // "thumb638000000000000000.jpg" in that folder.
                    string picFilePath = newfileJarFileAddrTempPath + "\\thumb" + DateTime.Now.Ticks.ToString() + ".jpg";
                    try
                    {
                        // Passes the new path to MoveFileEx with no destination and flag 4 before
                        // the file exists; any exception is ignored so the write below still runs.
                        NativeMethods.MoveFileEx(picFilePath, null, 4);
                    }
                    catch
                    {

                    }
                    // FileMode.Create creates or truncates the file. The using block closes the
                    // stream before the message is sent, so receivers find the complete image on
                    // disk.
                    using (FileStream fs = new FileStream(picFilePath, FileMode.Create))
                    {
                        fs.Write(arrNetImage, 0, arrNetImage.Length);
                    }
                    // Receivers get both the thumbnail path and the original NewFileBody, so they
                    // still have every field of the event.
                    Messenger.Default.Send(new NewFileMessage { Filepath = picFilePath, NewFileData = NFB });
                }
                catch
                {

                }
            }
        }


        /// <summary>
        /// 获取播放器时长。
        /// 投屏状态下，应延迟5秒钟再调用获取播放器信息函数。
        /// </summary>
        /// <param name="delay">是否在后台线程等待 5000毫秒后再获取</param>
        [HandleProcessCorruptedStateExceptions]
        private static void StartChangeDuSt(bool delay)
        {
            // With delay the query runs later on a background thread and this method returns at
            // once. Without it the query runs synchronously on the caller's thread.
            if (delay)
            {
                // The thread is kept in changeThread so StopChangeDuSt can abort it. Each delayed
                // call replaces the field with its own new thread.
                changeThread = new Thread(() =>
                {
                    // IsAction makes a new delayed thread exit at once while another one is still
                    // waiting or querying. Repeated calls within the wait therefore lead to a
                    // single duration query.
                    if (!IsAction)
                    {
                        IsAction = true;
                        // This path passes 300 to ffplay_getDuration, while the immediate path
                        // below passes 1500.
                        System.Threading.Thread.Sleep(5000);
                        try
                        {
                            // HandleProcessCorruptedStateExceptions on the method lets these empty
                            // catches also absorb corrupted-state exceptions raised from native
                            // player code.
                            CameraView.Player.ffplay_getDuration(300);
                        }
                        catch
                        {

                        }
                        // Clearing the flag after the query lets the next delayed call start a new
                        // wait.
                        IsAction = false;
                    }
                });
                // A background thread does not keep the process alive if the app exits during the
                // 5000 ms sleep.
                changeThread.IsBackground = true;
                changeThread.Start();
            }
            else
            {
                try
                {
                    // This call blocks the caller until the player returns. Exceptions are
                    // swallowed, so the caller cannot tell success from failure.
                    CameraView.Player.ffplay_getDuration(1500);
                }
                catch
                {

                }
            }

        }

        /// <summary>
        /// 停止获取播放器时长的线程
        /// </summary>
        private static void StopChangeDuSt()
        {
            // changeThread may be null if no delayed query was ever started. Exceptions from Abort
            // are ignored.
            try
            {
                if (changeThread != null)
                {
                    changeThread.Abort();
                }
            }
            catch
            {

            }
            // The flag is cleared here as well because an aborted thread never reaches its own
            // reset. Without this, later delayed calls would all exit immediately.
            IsAction = false;
        }


        /// <summary>
        /// 初始化SDK中的手机信息【20190520】
        /// </summary>
        /// <returns></returns>
        public bool PhoneInfo_InitInfo(int port)
        {
            // The export is looked up on every call rather than cached.
            IntPtr module = Commonlib.NativeMethods.GetProcAddress(hModule, "PhoneInfo_Init");
            if (module == IntPtr.Zero)
            {
                // On a missing export, the Win32 error code and its text go only to the console,
                // and the method reports false.
                int x = Commonlib.NativeMethods.GetLastError();
                string s = Commonlib.NativeMethods.GetSysErrMsg(x);
                Console.WriteLine(s);
                return false;
            }

            PhoneInfo_InitCallBack add = (PhoneInfo_InitCallBack)Marshal.GetDelegateForFunctionPointer(module, typeof(PhoneInfo_InitCallBack));
            try
            {
                // Only a positive native result counts as success; 0, a negative value or an
                // exception give false.
                return add(port) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 二维码
        /// </summary>
        /// <param name="isAp"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public int CS_API_CallQRCode(bool isAp)
        {
            // isApM is stored before the export check, so it changes even when the call cannot be
            // made.
            isApM = isAp;
            IntPtr module = Commonlib.NativeMethods.GetProcAddress(hModule, "CS_API_CallQRCode");
            if (module == IntPtr.Zero)
            {
                log.Info("CS_API_CallQRCode handler is null");
                // Return codes: 0 when the export is missing, -1 when the call throws, otherwise
                // whatever the native function returned.
                return 0;
            }
            // Holding advertiseLocker keeps this sequence exclusive with other code that locks the
            // same object, and IsAdverting is cleared under it.
            lock (advertiseLocker)
            {
                IsAdverting = false;
                try
                {
                    // Resetting before the native call keeps an earlier Set from satisfying the
                    // wait below. The ?. skips both reset and wait when mresCallQR is null.
                    mresCallQR?.Reset();
                    CS_API_CallQRCodeDele add = (CS_API_CallQRCodeDele)Marshal.GetDelegateForFunctionPointer(module, typeof(CS_API_CallQRCodeDele));
                    int result = add(isAp);

                    // Waits up to 3000 ms for mresCallQR to be set by other code. The native
                    // result is returned whether the wait succeeded or timed out.
                    mresCallQR?.Wait(3000);
                    return result;
                }
                catch (Exception e)
                {
                    log.Error("CS_API_CallQRCode error:" + e.ToString());
                    return -1;
                }
            }
        }

        /// <summary>
        /// OAF初始化 CS_API_ICDF_OAF_Init
        /// </summary>
        /// <param name="path"></param>
        /// <param name="appname"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_ICDF_OAF_Init(string path, string appname, string logPath, int enableLog)
        {
            try
            {
                // Each callback delegate is created once and kept in a field. This keeps it
                // reachable while native code holds its function pointer, and repeated init calls
                // pass the same delegates.
                if (oafServiceStartedcb == null)
                {
                    oafServiceStartedcb = new CallbackType_oafServiceStarted(CallbackType_oafServiceStartedMethod);
                }
                if (oafServiceStoppedcb == null)
                {
                    oafServiceStoppedcb = new CallbackType_oafServiceStopped(CallbackType_oafServiceStoppedMethod);
                }
                // Port is taken from ConstDefine.CurrentPort before the native init runs.
                Port = ConstDefine.CurrentPort;
                // When native init fails, the method returns before GetPhoneWriteFile2PC is
                // registered and IsOafInit is left unchanged.
                if (!CS_API_ICDF_OAF_InitCallBackDir(path, appname, oafServiceStartedcb, oafServiceStoppedcb, logPath, enableLog))
                {
                    return false;
                }
                // The files the phone writes to this PC are reported through their own callback.
                GetPhoneWriteFile2PC();
                // IsOafInit is set once the init call reports success.
                ConstDefine.IsOafInit = true;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception turns into false without logging.
                ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// 传递回调路径
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="appname">应用名称</param>
        /// <param name="callBack">回调</param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_ICDF_OAF_InitCallBackDir(string path, string appname, CallbackType_oafServiceStarted StartedcallBack = null, CallbackType_oafServiceStopped StoppedcallBack = null, string logpath = "", int logenabled = 0)
        {
            // Although this method's name mentions the callback dir, it calls the same
            // CS_API_ICDF_OAF_Init export that the wrapper above is named after.
            IntPtr module = Commonlib.NativeMethods.GetProcAddress(hModule, "CS_API_ICDF_OAF_Init");
            if (module == IntPtr.Zero)
            {
                return false;
            }

            CS_API_ICDF_OAF_InitDele add = (CS_API_ICDF_OAF_InitDele)Marshal.GetDelegateForFunctionPointer(module, typeof(CS_API_ICDF_OAF_InitDele));
            try
            {
                // Here 0 means success, unlike the registration exports below where only a
                // positive result succeeds.
                int addResult = add(path, appname, StartedcallBack, StoppedcallBack, logpath, logenabled);
                if (addResult == 0)
                {
                    return true;
                }
                else
                {
                    // A non-zero init result triggers AppExceptionMessage(1), the same message the
                    // started callback sends for a non-zero value.
                    log.Debug("CS_API_ICDF_OAF_InitCallBackDir result:" + addResult.ToString());
                    Messenger.Default.Send(new AppExceptionMessage(1));
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Native code calls this when the OAF service starts; value 0 means success.
        /// </summary>
        public void CallbackType_oafServiceStartedMethod(int value)
        {
            // When OSEnverIsOK is false, the whole callback is ignored: IsSdkInited stays unset
            // and mresONetInit is never signalled, so code waiting on that event is not released
            // by this call.
            if (!ConstDefine.OSEnverIsOK)
            {
                return;
            }
            log.Info("CallbackType_oafServiceStartedMethod");

            if (value != 0)
            {
                log.Debug("CallbackType_oafServiceStartedMethod value:" + value.ToString());
                Messenger.Default.Send(new AppExceptionMessage(1));
            }
            else
            {
                // The text goes out with the "ShowONetMsg" token, so only recipients registered
                // for that token receive it.
                Messenger.Default.Send($"CallbackType_oafServiceStartedMethod:【value -> {value}】", "ShowONetMsg");
                // IsSdkInited is set before mresONetInit is signalled, so any thread released by
                // the event already sees the flag as true.
                IsSdkInited = true;
                mresONetInit.Set();
                RegisterONetNearbyDeviceChanged(); //该语句必须放在OAFSDK初始化完成回调中，否则无法收到设备变更的回调
            }

        }

        private void CallbackType_oafServiceStoppedMethod()
        {
            // A stop only writes a log entry; no state is reset.
            log.Info("CallbackType_oafServiceStoppedMethod" + DateTime.Now.ToString());
        }

        /// <summary>
        /// 注册二维码回调
        /// </summary>
        /// <returns></returns>
        public bool CS_API_RegisterPairEventCbs_Part1()
        {
            try
            {
                // Same pattern as the init callbacks: the field keeps the delegate alive for
                // native callbacks and prevents a second instance on re-registration.
                if (CS_API_RegisterPairEventCbs_Part1cb == null)
                {
                    CS_API_RegisterPairEventCbs_Part1cb = new CS_API_RegisterPairEventCbs_Part1CallBack(createCS_API_RegisterPairEventCbs_Part1Callback);
                }
                // The bool from the native registration is ignored, so this returns true even when
                // the export is missing or native code rejects the callback.
                CS_API_RegisterPairEventCbs_Part1CallBackDir(CS_API_RegisterPairEventCbs_Part1cb);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// 注册二维码回调路径
        /// </summary>
        /// <param name="callBack"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_RegisterPairEventCbs_Part1CallBackDir(CS_API_RegisterPairEventCbs_Part1CallBack callBack = null)
        {
            IntPtr module = Commonlib.NativeMethods.GetProcAddress(hModule, "CS_API_RegisterPairEventCbs_Part1");
            if (module == IntPtr.Zero)
            {
                return false;
            }

            CS_API_RegisterPairEventCbs_Part1Dele add = (CS_API_RegisterPairEventCbs_Part1Dele)Marshal.GetDelegateForFunctionPointer(module, typeof(CS_API_RegisterPairEventCbs_Part1Dele));
            try
            {
                // A positive native result means the callback was accepted.
                return add(callBack) > 0;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 注册二维码回调
        /// </summary>
        /// <param name="adEvt"></param>
        /// <param name="errCode"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private bool createCS_API_RegisterPairEventCbs_Part1Callback(int adEvt, int errCode, IntPtr ctx)
        {

            // The two codes are joined without a separator, e.g. adEvt 1 and errCode 23 log as
            // "...123".
            log.Debug("createCS_API_RegisterPairEventCbs_Part1Callback" + adEvt.ToString() + errCode.ToString());
            // Casting does not check the value, so a code with no named member still reaches the
            // switch and falls into default.
            QcodeErrCode_t er = (QcodeErrCode_t)errCode;
            // Both codes at 0 is the only case that returns true; it sends BreakReConMessage.
            if (errCode == 0 && adEvt == 0)
            {
                Messenger.Default.Send(new BreakReConMessage());

                return true;
            }
            else if (!er.Equals(QcodeErrCode_t.QcodeErrCode_SUCCESS))
            {
                log.Debug("createCS_API_RegisterPairEventCbs_Part1Callback" + errCode.ToString());
                // This branch covers every errCode that differs from QcodeErrCode_SUCCESS, and it
                // always returns false after at most one message.
                switch (er)
                {
                    case QcodeErrCode_t.QcodeErrCode_WiFi_FailToGetClientNum:
                        Messenger.Default.Send(new RestartWifiMessage());
                        break;
                    case QcodeErrCode_t.QcodeErrCode_BlueTooth_NOTSupportBLE:
                        // A missing-BLE error only produces a message when adEvt is 0; with any
                        // other event it is silent.
                        if (adEvt == 0)
                        {
                            Messenger.Default.Send(new BlenotSupportMessage());

                        }
                        break;
                    // Two different error codes lead to the same WiFiBlueToolMessage.
                    case QcodeErrCode_t.QcodeErrCode_UsedByOtherBleOnLocalService:
                        Messenger.Default.Send(new WiFiBlueToolMessage());
                        break;
                    case QcodeErrCode_t.QcodeErrCode_error_ip:
                        Messenger.Default.Send(new WiFiBlueToolMessage());
                        break;
                    // This code is handled silently, without the default connection message.
                    case QcodeErrCode_t.QcodeErrCode_qcodecannotbeConnected:
                        break;
                    default:
                        Messenger.Default.Send(new QcodeConnectionMessage());
                        break;
                }
                return false;
            }
            else if (errCode == 0 && adEvt == -3)
            {
                // Reached only when errCode equals the SUCCESS value; event -3 with errCode 0
                // sends the same message as the IP and BLE-in-use errors.
                Messenger.Default.Send(new WiFiBlueToolMessage());
                return false;
            }
            else
            {
                // Any other combination, such as errCode 0 with an unhandled event, is dropped
                // with false.
                return false;
            }
        }
        /// <summary>
        /// 注册配对回调
        /// </summary>
        /// <returns></returns>
        public bool CS_API_RegisterPairEventCbs_Part2()
        {
            try
            {
                if (CS_API_RegisterPairEventCbs_Part2cb == null)
                {
                    CS_API_RegisterPairEventCbs_Part2cb = new CS_API_RegisterPairEventCbs_Part2CallBack(createCS_API_RegisterPairEventCbs_Part2Callback);
                }
                // As with Part1, the native registration result is discarded.
                CS_API_RegisterPairEventCbs_Part2CallBackDir(CS_API_RegisterPairEventCbs_Part2cb);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_RegisterPairEventCbs_Part2CallBackDir(CS_API_RegisterPairEventCbs_Part2CallBack callBack = null)
        {
            IntPtr module = Commonlib.NativeMethods.GetProcAddress(hModule, "CS_API_RegisterPairEventCbs_Part2");
            if (module == IntPtr.Zero)
            {
                return false;
            }

            CS_API_RegisterPairEventCbs_Part2Dele add = (CS_API_RegisterPairEventCbs_Part2Dele)Marshal.GetDelegateForFunctionPointer(module, typeof(CS_API_RegisterPairEventCbs_Part2Dele));
            try
            {
                // A positive native result means the callback was accepted.
                return add(callBack) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 手机配对 第二阶段(匹配通道)
        /// </summary>
        /// <param name="pDeviceptr"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private bool createCS_API_RegisterPairEventCbs_Part2Callback(IntPtr pDeviceptr, IntPtr ctx)
        {
            log.Info("createCS_API_RegisterPairEventCbs_Part2Callback");
            // The device record is marshalled on the native callback thread before the work thread
            // starts, and the lambda captures only this managed value.
            oafPeerInfo_t pDevice = Marshal.PtrToStructure<oafPeerInfo_t>(pDeviceptr);
            // The work runs on a new background thread, so the native caller gets true immediately
            // and never waits for pairing decisions or config writes.
            Thread threadForPull = new Thread(() =>
            {
                try
                {
                    // OAFPairType is later read by the Part4 callback: a value of 1 there triggers
                    // ConnectMessage.
                    ConstDefine.OAFPairType = pDevice.verStatus;
                    log.Debug("pDevice.verStatus 0 is P2P,1 is BT current value is " + pDevice.verStatus.ToString());
                    // A Bluetooth pairing in progress clears ConnectByQR before the accept logic
                    // runs.
                    if (ConstDefine.ConningState == ConnState.BtConnecting)
                    {
                        log.Debug("bt paired.reset ConnectByQR to false!");
                        ConstDefine.ConnectByQR = false;
                    }

                    // Reinterprets the UTF-16 code units of the name as UTF-8 bytes: a char 0x4241
                    // becomes bytes 41 42 and decodes to "AB".
                    pDevice.oafPeerDevName = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Unicode.GetBytes(pDevice.oafPeerDevName));
                    // Text is cut at the first '\0'. A name that starts with '\0' (index 0) is not
                    // cut.
                    if (pDevice.oafPeerDevName.IndexOf('\0') > 0)
                    {
                        pDevice.oafPeerDevName = pDevice.oafPeerDevName.Substring(0, pDevice.oafPeerDevName.IndexOf('\0'));
                    }
                    oafDevInfo info = new oafDevInfo();
                    info.Btpaired = pDevice.btInfo.paired;
                    // MAC bytes become colon-separated hex, e.g. bytes 0A 1B 2C become "0A:1B:2C".
                    info.Btmac = BitConverter.ToString(pDevice.btInfo.mac).Replace("-", ":");
                    info.Blepaired = pDevice.bleInfo.paired;
                    // The BLE address is an integer, so its bytes come out in machine order,
                    // lowest byte first on little-endian hardware.
                    info.Blemac = BitConverter.ToString(BitConverter.GetBytes(pDevice.bleInfo.addr)).Replace("-", ":");
                    info.Wifiip = CommonMethodEx.ByteArraytoIp(pDevice.wifiInfo.ip);
                    info.Wifipaired = pDevice.wifiInfo.paired;
                    info.Wifimac = BitConverter.ToString(pDevice.wifiInfo.mac).Replace("-", ":");
                    info.Wifiport = pDevice.wifiInfo.port;

                    info.oafPeerDevName = pDevice.oafPeerDevName;
                    // The device type is read as a UTF-16 string from the pointer, re-decoded the
                    // same way, and then cut at the last '\0' rather than the first.
                    string utf8 = Marshal.PtrToStringUni(pDevice.oafPeerDevType);

                    info.oafPeerDevType = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Unicode.GetBytes(utf8));
                    if (!string.IsNullOrEmpty(info.oafPeerDevType))
                    {
                        if (!(info.oafPeerDevType.LastIndexOf('\0') == -1))
                        {
                            info.oafPeerDevType = info.oafPeerDevType.Substring(0, info.oafPeerDevType.LastIndexOf('\0'));
                        }
                        // The ConstDefine type and name are only overwritten when non-empty. An
                        // empty value keeps the previous device's value, which is then saved to
                        // config below.
                        ConstDefine.oafPeerDevType = info.oafPeerDevType;
                    }
                    if (!string.IsNullOrEmpty(info.oafPeerDevName))
                    {
                        ConstDefine.oafPeerDevName = pDevice.oafPeerDevName;
                    }
                    log.Debug("device type:" + ConstDefine.oafPeerDevType);
                    ConfigDataInfoHelper.UpdateoafPeerDevName(ConstDefine.oafPeerDevName);
                    ConfigDataInfoHelper.UpdateoafPeerDevType(ConstDefine.oafPeerDevType);

                    // After a broken connection, with nothing currently connecting, the request is
                    // accepted automatically. The second argument is 2 when verStatus is 1 and 1
                    // otherwise, e.g. verStatus 0 gives AcceptOAFPair(pDevice, 1).
                    if (ConstDefine.ConningState == ConnState.Unconnected && Global.ConnedState == ConnState.Break_connected)
                    {
                        ConstDefine.AutoReconnectStart = true;
                        GetInstance().AcceptOAFPair(pDevice, pDevice.verStatus == 1 ? 2 : 1);
                    }
                    else
                    {
                        //非弹框模式下，若配对请求者即为打开时记住的设备，则直接同意连接
                        if (!ConfigDataInfoHelper.IsRemeber() &&
                            ConstDefine.ConningState != ConnState.Oaf_Connected && ConstDefine.ConningState != ConnState.Conning)
                        {
                            // The UI is asked to confirm through PhoneSureConMessage, which
                            // carries the device record and the stored display name.
                            Messenger.Default.Send(new PhoneSureConMessage() { OafPeerInfo = pDevice, PDevice = ConstDefine.oafPeerDevName });
                        }
                        else if (ConstDefine.ConningState != ConnState.Conning)
                        {
                            // Reached when the config check passes or the link is already
                            // Oaf_Connected. It auto-accepts unless a connection is in progress;
                            // while Conning the request is dropped.
                            ConstDefine.AutoReconnectStart = true;
                            GetInstance().AcceptOAFPair(pDevice, pDevice.verStatus == 1 ? 2 : 1);
                        }
                    }

                    // disconnect is set after every branch, including when the request was
                    // dropped, but not after an exception.
                    ConstDefine.disconnect = true;
                }
                catch (Exception ex)
                {

                }

            });
            threadForPull.IsBackground = true; //设置为后台线程，随着主线程退出而退出 
            threadForPull.Start();
            // The return value does not depend on the thread's outcome.
            return true;
        }

        /// <summary>
        /// 注册配对2回调路径
        /// </summary>
        public bool CS_API_RegisterPairEventCbs_Part3()
        {
            try
            {
                if (CS_API_RegisterPairEventCbs_Part3cb == null)
                {
                    CS_API_RegisterPairEventCbs_Part3cb = new CS_API_RegisterPairEventCbs_Part3CallBack(createCS_API_RegisterPairEventCbs_Part3Callback);
                }
                // The native registration result is discarded, as in the other registrations.
                CS_API_RegisterPairEventCbs_Part3CallBackDir(CS_API_RegisterPairEventCbs_Part3cb);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_RegisterPairEventCbs_Part3CallBackDir(CS_API_RegisterPairEventCbs_Part3CallBack callBack = null)
        {
            IntPtr module = Commonlib.NativeMethods.GetProcAddress(hModule, "CS_API_RegisterPairEventCbs_Part3");
            if (module == IntPtr.Zero)
            {
                return false;
            }

            CS_API_RegisterPairEventCbs_Part3Dele add = (CS_API_RegisterPairEventCbs_Part3Dele)Marshal.GetDelegateForFunctionPointer(module, typeof(CS_API_RegisterPairEventCbs_Part3Dele));
            try
            {
                // A positive native result means the callback was accepted.
                return add(callBack) > 0;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// 未知设备配对
        /// </summary>
        /// <param name="pDevice"></param>
        /// <param name="authInfo"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private bool createCS_API_RegisterPairEventCbs_Part3Callback(oafPeerInfo_t pDevice, string authInfo, IntPtr ctx)
        {
            try
            {
                // This callback only builds and logs the device info; no connection state changes
                // and no message is sent.
                oafDevInfo info = new oafDevInfo();
                info.Btpaired = pDevice.btInfo.paired;
                info.Btmac = BitConverter.ToString(pDevice.btInfo.mac).Replace("-", ":");
                info.Blepaired = pDevice.bleInfo.paired;
                info.Blemac = BitConverter.ToString(BitConverter.GetBytes(pDevice.bleInfo.addr)).Replace("-", ":");
                info.Wifiip = CommonMethodEx.ByteArraytoIp(pDevice.wifiInfo.ip);
                info.Wifipaired = pDevice.wifiInfo.paired;
                info.Wifimac = BitConverter.ToString(pDevice.wifiInfo.mac).Replace("-", ":");
                info.Wifiport = pDevice.wifiInfo.port;
                info.oafPeerDevName = pDevice.oafPeerDevName;
                // authInfo is never logged: a non-empty value appears as "***", a null or empty
                // one as nothing.
                log.Debug("createCS_API_RegisterPairEventCbs_Part3Callback" + JsonHelper.SerializeObject(info) + "authInfo" + (string.IsNullOrEmpty(authInfo) ? "" : "***"));
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// 手机配对
        /// </summary>
        /// <returns></returns>
        public bool CS_API_RegisterPairEventCbs_Part4()
        {
            try
            {
                if (CS_API_RegisterPairEventCbs_Part4cb == null)
                {
                    CS_API_RegisterPairEventCbs_Part4cb = new CS_API_RegisterPairEventCbs_Part4CallBack(createCS_API_RegisterPairEventCbs_Part4Callback);
                }
                // The native registration result is discarded, as in the other registrations.
                CS_API_RegisterPairEventCbs_Part4CallBackDir(CS_API_RegisterPairEventCbs_Part4cb);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_RegisterPairEventCbs_Part4CallBackDir(CS_API_RegisterPairEventCbs_Part4CallBack callBack = null)
        {
            IntPtr module = Commonlib.NativeMethods.GetProcAddress(hModule, "CS_API_RegisterPairEventCbs_Part4");
            if (module == IntPtr.Zero)
            {
                return false;
            }

            CS_API_RegisterPairEventCbs_Part4Dele add = (CS_API_RegisterPairEventCbs_Part4Dele)Marshal.GetDelegateForFunctionPointer(module, typeof(CS_API_RegisterPairEventCbs_Part4Dele));
            try
            {
                // A positive native result means the callback was accepted.
                return add(callBack) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Native code reports the channel result here; it always returns true, whatever errCode
        /// is.
        /// </summary>
        private bool createCS_API_RegisterPairEventCbs_Part4Callback(oafPeerInfo_t pDevice, int errCode, IntPtr ctx)
        {
            log.Info("createCS_API_RegisterPairEventCbs_Part4Callback");
            // 获取UDP P2P通道结果
            oafDevInfo info = new oafDevInfo();
            info.Btpaired = pDevice.btInfo.paired;
            info.Btmac = BitConverter.ToString(pDevice.btInfo.mac).Replace("-", ":");
            info.Blepaired = pDevice.bleInfo.paired;
            info.Blemac = BitConverter.ToString(BitConverter.GetBytes(pDevice.bleInfo.addr)).Replace("-", ":");
            // The BLE MAC is reported before errCode is checked, so failures are reported too.
            DataReportHelper.ReportA002(info.Blemac);
            info.Wifiip = CommonMethodEx.ByteArraytoIp(pDevice.wifiInfo.ip);
            info.Wifipaired = pDevice.wifiInfo.paired;
            info.Wifimac = BitConverter.ToString(pDevice.wifiInfo.mac).Replace("-", ":");
            info.Wifiport = pDevice.wifiInfo.port;
            // Same UTF-16-to-UTF-8 reinterpretation and first-'\0' cut as in the Part2 callback.
            pDevice.oafPeerDevName = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Unicode.GetBytes(pDevice.oafPeerDevName));
            if (pDevice.oafPeerDevName.IndexOf('\0') > 0)
            {
                pDevice.oafPeerDevName = pDevice.oafPeerDevName.Substring(0, pDevice.oafPeerDevName.IndexOf('\0'));
            }
            info.oafPeerDevName = pDevice.oafPeerDevName;
            List<string> re = new List<string>() { info.Btmac, info.Blemac, info.Wifimac };
            // The log line has the device name and then the three MAC strings masked by
            // SensitiveService before it is written.
            log.Debug("createCS_API_RegisterPairEventCbs_Part4Callback" + SensitiveService.FilterSensitive(SensitiveService.FilterSensitive(JsonHelper.SerializeObject(info), new string[] { info.oafPeerDevName }), re.ToArray()));

            QcodeErrCode_t er = (QcodeErrCode_t)errCode;
            if (!er.Equals(QcodeErrCode_t.QcodeErrCode_SUCCESS))
            {
                log.Debug("createCS_API_RegisterPairEventCbs_Part4Callback" + errCode.ToString());
                //要求确认主动取消连接状态下终止弹窗提示
                if (!ConstDefine.CancelConnectUnknowDevice)
                {
                    // While CancelConnectUnknowDevice is false, every error except the three
                    // listed shows QcodeConnectionMessage. When it is true, the prompt is skipped
                    // and the flag is cleared, so it affects only one failed result.
                    switch (er)
                    {
                        case QcodeErrCode_t.QcodeErrCode_qcodecannotbeConnected:
                        case QcodeErrCode_t.QcodeErrCode_WiFi_FailToGetClientNum:
                        case QcodeErrCode_t.QcodeErrCode_error_ip:
                            break;
                        default:
                            Messenger.Default.Send(new QcodeConnectionMessage());
                            break;
                    }
                }
                else
                {
                    ConstDefine.CancelConnectUnknowDevice = false;
                }

                //应该只要握手步骤失败,投屏界面需要处理【20190706】
                if (ConstDefine.CaseWindow != null)
                {
                    if (!ConstDefine.AutoReconnecting)
                    {
                        if (ConstDefine.CaseWindow.IsVisible)
                        {
                            Messenger.Default.Send(new CloseCastDisMessages());
                            log.Debug("line:2538 Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());");
                        }
                    }
                }
            }
            else if (errCode == 0)
            {

                // On success the device is kept as both the converted oafDevInfo and the raw
                // oafPeerInfo_t for later use by other code.
                ConstDefine.CurrentDeviceInfo = info;
                ConstDefine.CurrentpDevice = pDevice;
                log.Debug("createCS_API_RegisterPairEventCbs_Part4Callback ip " + ConstDefine.CurrentDeviceInfo.Wifiip);
            
                // OAFPairType was set from verStatus in the Part2 callback. A value of 1 sends
                // ConnectMessage unless the state is already Connected.
                if (ConstDefine.OAFPairType == 1 && ConstDefine.ConningState != ConnState.Connected)
                {
                    Messenger.Default.Send(new ConnectMessage());
                }
                /*直连通过二维码发现设备时任然遗留二维码定时器执行，现执行连接成功操作后停止二维码广播定时器*/
                //关闭二维码广播
                if (ConstDefine.IsOafCon)
                {
                    // StopOAFAdvertise runs on its own background thread so the native callback is
                    // not blocked while advertising stops.
                    Thread thread = new Thread(() =>
                    {
                        GetInstance().StopOAFAdvertise(true, 0);
                    });
                    thread.IsBackground = true;
                    thread.Start();
                }

            }
            return true;
        }

        /// <summary>
        /// 蓝牙状态
        /// </summary>
        public bool CS_API_RegisterPairEventCbs_Part5()
        {
            try
            {
                if (CS_API_RegisterPairEventCbs_Part5cb == null)
                {
                    CS_API_RegisterPairEventCbs_Part5cb = new CS_API_RegisterPairEventCbs_Part5CallBack(createCS_API_RegisterPairEventCbs_Part5Callback);
                }
                // The native registration result is discarded, so this returns true unless an
                // exception is thrown.
                CS_API_RegisterPairEventCbs_Part5CallBackDir(CS_API_RegisterPairEventCbs_Part5cb);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_RegisterPairEventCbs_Part5CallBackDir(CS_API_RegisterPairEventCbs_Part5CallBack callBack = null)
        {
            IntPtr module = Commonlib.NativeMethods.GetProcAddress(hModule, "CS_API_RegisterPairEventCbs_Part5");
            if (module == IntPtr.Zero)
            {
                return false;
            }

            CS_API_RegisterPairEventCbs_Part5Dele add = (CS_API_RegisterPairEventCbs_Part5Dele)Marshal.GetDelegateForFunctionPointer(module, typeof(CS_API_RegisterPairEventCbs_Part5Dele));
            try
            {
                // A positive native result means the callback was accepted.
                return add(callBack) > 0;
            }
            catch
            {
                return false;
            }
        }

    }
}
