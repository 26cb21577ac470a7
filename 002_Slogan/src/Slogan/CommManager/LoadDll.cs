/*
 * Bridges the app to the native library HeySynergyFun.dll and to other native exports that are
 * looked up at runtime with GetProcAddress on hModule. It covers clipboard, notification,
 * file-transfer, account, log and pairing functions. Each native function that takes a callback is
 * handed a delegate kept in a field, so native code can keep calling back into managed code. File
 * data pulled from the phone arrives in chunks through CS_API_ReadFileV3Methond, which writes it
 * into ConstDefine.CurrentFile.TargetStream and reports progress with Messenger messages under the
 * "DragPhone" token. Most state is shared through ConstDefine statics: the current file, the drag
 * counters, DragFailed and DragCancelByUser. ReadFileV3Info must start a transfer before its
 * callback runs, and SendStartDragFile and SendEndDragFile send JSON commands over the web socket.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.newUIMessage;
using Slogan.View;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Slogan.CommManager
{
    public partial class LoadDll : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only once by InitAccountInfo, then handed to native code. It is static, so the
        /// delegate stays referenced for the life of the process and native code can still call it.
        /// </summary>
        public static TokenInvalidCallBack TokenInvalidFuc;
        private SendIMECallBack sendIMECallbackAct;

        /// <summary>
        /// Starts a read of a phone file described by the FInfo bytes. Native code later calls the
        /// callback once per data chunk, and CS_API_ReadFileV3Methond is the handler used here.
        /// </summary>
        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CS_API_ReadFile_V3(byte[] FInfo, long size, uint connType, CS_API_ReadFileV3CallBack callback);

        /// <summary>
        /// Created on the first ReadFileV3Info call and reused after that, so native code always
        /// holds the same delegate instance.
        /// </summary>
        private static CS_API_ReadFileV3CallBack ReadFileV3cb;
        private static CS_API_RegisterPairEventCbs_Part7CallBack CS_API_RegisterPairEventCbs_Part7cb;

        /// <summary>
        /// Instance delegate fields whose types match the callbacks passed to native functions,
        /// such as cutcb for CS_API_PhoneClipToPC_V2 and sendcutcb for CS_API_copyToClip_V2.
        /// </summary>
        private RevAudioDataDel RevAudioData_Handle;
        private InitPlayerCallbeackDel InitPlayerCallBack;
        private ClosePlayerCallbeackDel ClosePlayerCallBack;
        private CutBoardCallBack cutcb;
        private SendCutBoardCallBack sendcutcb;
        private CutBoardCallBack2 cutcb2;
        private onDfmFileOpCallBack onDfmFileOpcb;
        private onDfmCallBack onDfmcb;
        private RevInfoFromPhone_CallBack RevInfoFromPhone_Handle;

        private const string funDllName = "HeySynergyFun.dll";

        #region OPPO功能

        /// <summary>
        /// The clipboard entry points below use Unicode marshalling. Each passes a callback that
        /// native code invokes later, so the delegate passed in must stay referenced until native
        /// code is done with it.
        /// </summary>
        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int CS_API_PhoneClipToPC_V2(CutBoardCallBack callback);

        /// <summary>
        /// b holds the clipboard content and size is its length. The two are passed separately
        /// because native code receives a bare pointer.
        /// </summary>
        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int CS_API_copyToClip_V2(byte[] b, int size, uint connType, SendCutBoardCallBack callback);

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int CS_API_getClipData_V3(uint connType, CutBoardCallBack2 callback);

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CS_API_CancleAllClipboard();

        #endregion OPPO功能

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CS_API_ICDF_Info_DisConnect();

        /// <summary>
        /// Delegates given to CS_API_GetONetDetailLANInfo and CS_API_EnableConnectionHolding are
        /// kept in the static fields that follow each import.
        /// </summary>
        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CS_API_GetONetDetailLANInfo(onONetGetDetailLANInfoCallback_Del cb);

        private static onONetGetDetailLANInfoCallback_Del onONetGetDetailLANInfoCallback_Handle;

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CS_API_EnableConnectionHolding(bool isHold, onPantaSetConnHoldingCallback_Del cb);

        private static onPantaSetConnHoldingCallback_Del onPantaSetConnHoldingCallback_Handle;

        /// <summary>
        /// Link error codes with negative values, -26 and -27, told apart only by their names.
        /// </summary>
        public const int LINK_ERROR_REMOTE_THIRD_PART_P2P_USED = -26;

        public const int LINK_ERROR_REMOTE_INTERNAL_P2P_USED = -27;

        #region ICDF功能进程回调

        /// <summary>
        /// Static callback fields for the ICDF notification functions below. Each is a separate
        /// field so every registered delegate stays referenced independently.
        /// </summary>
        private static UpdateRankingCallBack updatacb;

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int CS_API_icdfUpdateRankingMap_V2(UpdateRankingCallBack callback);

        private static AddNotificationCallBack addcb;

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int CS_API_icdfAddNotification_V2(uint connType, AddNotificationCallBack callback);

        private static DeleteNotificationCallBack delcb;

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int CS_API_icdfDeleteNotification_V2(uint connType, DeleteNotificationCallBack callback);

        private static ErrorNotificationCallBack errorcb;
        private static ConnectStatusCallBack conStatus;

        /// <summary>
        /// The functions that pass a byte[] with an explicit int size use Ansi marshalling. The
        /// array reaches native code as a pointer, so size must not exceed the array length.
        /// </summary>
        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CS_API_icdfConsumerDelete_V2(uint connType, byte[] pdata, int size);

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int CS_API_icdfConsumerDeleteAll(uint connType);

        private static ConsumerDeleteKeyCallBack conDelcb;

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CS_API_icdfNotificationClicked_V2(uint connType, byte[] by, int size);

        private static NotificationClickedCallBack NotiClickcb;

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CS_API_icdfActionClicked_V2(byte[] by, int size, uint connType, ActionClickedCallBack callback);

        private static ActionClickedCallBack ActionClickcb;

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CS_API_icdfReplyMessage_V2(uint connType, byte[] by, int size);

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int CS_API_CancleAllNotify();

        #endregion ICDF功能进程回调

        /// <summary>
        /// Delegate fields whose types begin with P appear to hold function pointers. They are
        /// converted the same way as the GetProcAddress lookups in the methods below.
        /// </summary>
        private PBtsdk_StartBluetooth Btsdk_StartBluetooth;
        private PBtsdk_StopBluetooth Btsdk_StopBluetooth;
        private POAF_CreateQRInfo DOAF_CreateQRInfo;
        private static phoneInfoCallBack phoneInfocb;
        private PhoneInfo_InitCallBack PhoneInfo_Initcb;
        private CS_API_Register_OAF_Connect_StateCallBack CSAPIROAFCS;
        public static DateTime? lastCheckTime;


        /// <summary>
        /// Windows power-broadcast message number and PBT_* event codes, as delivered with
        /// WM_POWERBROADCAST for suspend, resume and power-status changes.
        /// </summary>
        public const int WM_POWERBROADCAST = 0x0218;

        public const Int32 PBT_APMPOWERSTATUSCHANGE = 0xA;

        public const Int32 PBT_APMRESUMEAUTOMATIC = 0x12;

        public const Int32 PBT_APMRESUMESUSPEND = 0x7;

        public const Int32 PBT_APMSUSPEND = 0x4;

        public const Int32 PBT_POWERSETTINGCHANGE = 0x8013;

        /// <summary>
        /// DEVICE_NOTIFY_CALLBACK tells PowerRegisterSuspendResumeNotification that the recipient
        /// is a DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS callback structure rather than a window handle.
        /// </summary>
        public const Int32 DEVICE_NOTIFY_CALLBACK = 2;


        /// <summary>
        /// On success, registrationHandle receives the handle that must later be passed to
        /// PowerUnregisterSuspendResumeNotification.
        /// </summary>
        [DllImport("Powrprof.dll", SetLastError = true)]
        public static extern UInt32 PowerRegisterSuspendResumeNotification(UInt32 flags, ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS receipient, ref IntPtr registrationHandle);

        [DllImport("Powrprof.dll", SetLastError = true)]

        public static extern UInt32 PowerUnregisterSuspendResumeNotification(IntPtr RegistrationHandle);

        /// <summary>
        /// FindWindow and SendMessage with a COPYDATASTRUCT lParam form the usual WM_COPYDATA
        /// pattern, which passes a block of data to another window located by class or title.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]

        private static extern IntPtr FindWindow(string lpWindowClass, string lpWindowName);


        [DllImport("User32.dll")]

        private static extern bool SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Message codes grouped by direction: 3001–3003 for playing a file on the PC, 2001–2003
        /// for sending to the phone, and 1001–1006 for sending previews and files to the PC.
        /// </summary>
        public const Int32 PLAY_FILE_ON_PC = 3001;

        public const Int32 PLAY_FILE_ON_PC_CANCLE = 3002;

        public const Int32 PLAY_FILE_ON_PC_DONE = 3003;

        /// <summary>
        /// Unlike the Ansi file imports, this one takes a destination path string marshalled as
        /// Unicode.
        /// </summary>
        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int CS_API_WriteFile_V2(byte[] FInfo, int size, string path, uint connType, CS_API_WriteFileCallBack callback);

        public const Int32 SEND_FILE_TO_PHONE = 2001;

        public const Int32 SEND_FILE_TO_PHONE_CANCLE = 2002;

        public const Int32 SEND_FILE_TO_PHONE_DONE = 2003;

        public const Int32 SEND_FILE_PREVIEW_TO_PC = 1001;

        public const Int32 SEND_FILE_PREVIEW_TO_PC_DONE = 1002;

        public const Int32 SEND_FILE_PREVIEW_TO_PC_FAIL = 1003;

        public const Int32 SEND_FILE_TO_PC = 1004;

        public const Int32 SEND_FILE_TO_PC_CANCLE = 1005;

        public const Int32 SEND_FILE_TO_PC_DONE = 1006;

        /// <summary>
        /// Static thread references shared by every LoadDll instance.
        /// </summary>
        private static Thread changeThread;
        private static CallbackType_oafServiceStarted oafServiceStartedcb;

        private static CallbackType_oafServiceStopped oafServiceStoppedcb;
        /// <summary>
        /// Callback delegates for the pairing-event registration parts. Part7 is registered by
        /// CS_API_RegisterPairEventCbs_Part7 below.
        /// </summary>
        private static CS_API_RegisterPairEventCbs_Part1CallBack CS_API_RegisterPairEventCbs_Part1cb;
        private static CS_API_RegisterPairEventCbs_Part2CallBack CS_API_RegisterPairEventCbs_Part2cb;
        private static CS_API_RegisterPairEventCbs_Part3CallBack CS_API_RegisterPairEventCbs_Part3cb;
        private static CS_API_RegisterPairEventCbs_Part4CallBack CS_API_RegisterPairEventCbs_Part4cb;
        private static CS_API_RegisterPairEventCbs_Part5CallBack CS_API_RegisterPairEventCbs_Part5cb;
        private static Thread connectThread;
        private static CS_API_RegisterPairEventCbs_Part6CallBack CS_API_RegisterPairEventCbs_Part6cb;

        private CallbackStopWebsOffer callbackStopWebsOffer;
        private static CallbackType_onAccessoryConnected AccessoryConnectedcb;
        private static CallbackType_onAccessoryDisconnected AccessoryDisconnectedcb;
        private static CallbackType_startAcceptConnected startAcceptConnectedcb;

        private static CallbackType_startAcceptDisconnected startAcceptDisconnectedcb;

        #region  会议文件互传服务回调

        /// <summary>
        /// Static fields holding the file-service callbacks. Keeping them static stops the
        /// delegates from being collected while native code still holds their pointers.
        /// </summary>
        private static CS_API_RegisterConnectReportCallBack CSAPIRCRCS;

        private static CS_API_WriteFileCallBack WriteFilecb;

        private static CS_API_CreateFileCallBack CS_API_CreateFilecb;

        private static CS_API_ReadFileCallBack ReadFilecb;

        private static CS_API_DeleteFileCallBack DeleteFilecb;

        private static CS_API_OpenFileCallBack OpenFilecb;

        private static CS_API_GetPhoneWriteFile2PCCallBack GetPhoneWriteFile2PCcb;
        private PhoneControl_GetWSInfoCallBack PhoneControl_GetWSInfocb;
        private PhoneInfo_EndCallBack PhoneInfo_Endcb;
        private CallbackType_MD callbackType_MD;

        /// <summary>
        /// CreateFile, ReadFile, DeleteFile and OpenFile V2 share one shape: file-info bytes, a
        /// long size, a connection type and a completion callback.
        /// </summary>
        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CS_API_CreateFile_V2(byte[] FInfo, long size, uint connType, CS_API_CreateFileCallBack callback);

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CS_API_ReadFile_V2(byte[] FInfo, long size, uint connType, CS_API_ReadFileCallBack callback);

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CS_API_DeleteFile_V2(byte[] FInfo, long size, uint connType, CS_API_DeleteFileCallBack callback);

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CS_API_OpenFile_V2(byte[] FInfo, long size, uint connType, CS_API_OpenFileCallBack callback);

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CS_API_ICDF_File_DisConnect();

        [DllImport("HeySynergyFun.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CS_API_GetPhoneWriteFile2PC(CS_API_GetPhoneWriteFile2PCCallBack callback);

        #endregion  会议文件互传服务回调

        /// <summary>
        /// Registers the token-invalid callback the first time it is called. ret becomes false only
        /// when an exception is caught here; the boolean returned by TokenInvalidRegisterCallback
        /// does not change it.
        /// </summary>
        public bool InitAccountInfo()
        {
            bool ret = true;
            try
            {
                log.Info("InitAccountInfo start");
                // The null check makes registration happen once per process. Once TokenInvalidFuc
                // is set, later calls skip straight to returning true.
                if (TokenInvalidFuc == null)
                {
                    TokenInvalidFuc = ConstDefine.TokenInvalidCallBack;
                    TokenInvalidRegisterCallback(TokenInvalidFuc);
                }
            }
            catch (Exception ex)
            {
                log.Error("InitAccountInfo error:" + ex.Message);
                ret = false;
            }
            return ret;
        }

        public void LoadClientSdkCPP()
        {
            // The base directory normally ends with a separator, so for C:\App\ the path becomes
            // C:\App\service\ClientSdkCPP.dll.
            string curDir = Thread.GetDomain().BaseDirectory;
            string path = curDir + "service\\ClientSdkCPP.dll";
            NativeMethods.LoadLibrary(path);
        }

        /// <summary>
        /// access_token	账户session	string
        /// sso_id	        账户Key	    string
        /// domain	        服务环境	string
        /// length
        /// out return
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void GetUserInfo(byte[] accessToken, byte[] ssoId, byte[] domain, IntPtr useinfo, ref int length)
        {
            try
            {
                // Resolves the export at runtime instead of through DllImport. If the export is
                // absent the method returns without calling anything or touching useinfo.
                IntPtr pDllAddress = NativeMethods.GetProcAddress(hModule, "AccountProxy_LoginAndGetUserInfo");
                if (pDllAddress == IntPtr.Zero)
                    return;

                // Turns the raw export address into a callable delegate. The delegate type must
                // match the native signature exactly, or the call corrupts the stack.
                AccountProxy_LoginAndGetUserInfoAct accountProxy_LoginAndGetUserInfoAct = (AccountProxy_LoginAndGetUserInfoAct)Marshal.GetDelegateForFunctionPointer(pDllAddress, typeof(AccountProxy_LoginAndGetUserInfoAct));
                // useinfo is a caller-owned buffer. length is passed by reference, so the native
                // function can read it and change it.
                int retv = accountProxy_LoginAndGetUserInfoAct(accessToken, ssoId, domain, useinfo, ref length);
            }
            catch (Exception ex)
            {
                // The [HandleProcessCorruptedStateExceptions] attribute lets this catch also
                // receive access violations raised inside the native call. They are only logged.
                log.Info("DSF执行错误2:" + ex.Message);
            }
        }

        //退出登录
        public void LogOut()
        {
            try
            {
                // Both a missing export and any exception from the logout call end the method
                // silently, so callers get no signal of failure.
                IntPtr pDllAddress = NativeMethods.GetProcAddress(hModule, "AccountProxy_Logout");
                if (pDllAddress == IntPtr.Zero)
                    return;

                AccountProxy_LogoutAct accountProxy_LogoutAct = (AccountProxy_LogoutAct)Marshal.GetDelegateForFunctionPointer(pDllAddress, typeof(AccountProxy_LogoutAct));
                try
                {
                    accountProxy_LogoutAct();
                }
                catch
                {
                    return;
                }
            }
            catch
            { }
        }

        [HandleProcessCorruptedStateExceptions]
        public bool TokenInvalidRegisterCallback(TokenInvalidCallBack callBack = null)
        {
            try
            {
                log.Debug("TokenInvalidRegisterCallback start");
                // Returns true only when the export exists and the call returns without throwing.
                // The default null callback is passed through to native code as is.
                IntPtr pDllAddress = NativeMethods.GetProcAddress(hModule, "AccountProxy_RegisterCallback");
                if (pDllAddress == IntPtr.Zero)
                {
                    // The error code and its message are fetched right after the failed lookup,
                    // before any other call can overwrite the thread's last error.
                    int err = NativeMethods.GetLastError();
                    string t_err = NativeMethods.GetSysErrMsg(err);
                    return false;
                }

                AccountProxy_RegisterCallbackAct accountProxy_RegisterCallbackAct = (AccountProxy_RegisterCallbackAct)Marshal.GetDelegateForFunctionPointer(pDllAddress, typeof(AccountProxy_RegisterCallbackAct));
                try
                {
                    accountProxy_RegisterCallbackAct(callBack);
                    log.Debug("TokenInvalidRegisterCallback completed");
                    return true;
                }
                catch (Exception ex)
                {
                    log.Error("TokenInvalidRegisterCallback error:" + ex.ToString());
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void RegisterSaveLog(CallbackType_SaveLog callback)
        {
            // Shared by RegisterCallBack4Log and UnRegisterCallBack4Log. Passing null is how
            // UnRegisterCallBack4Log clears the native log hook.
            IntPtr pDllAddress = NativeMethods.GetProcAddress(hModule, "CS_API_Register_SaveLog");
            if (pDllAddress == IntPtr.Zero)
            {
                return;
            }

            var registerSaveLog = (RegisterSaveLogDel)Marshal.GetDelegateForFunctionPointer(pDllAddress, typeof(RegisterSaveLogDel));
            try
            {
                registerSaveLog(callback);
            }
            catch
            {
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public void RegisterCallBack4Log()
        {
            // The lambda is stored in the logCallBack field before registration, so the delegate
            // stays referenced while native code can still call it.
            logCallBack = (msg, level) =>
            {
                try
                {
                    // Filters twice: first masking the phone names in ConstDefine.PhoneNames, then
                    // masking the host name, before adding the prefix.
                    string ss = "LOG FROM C PLUS:" + SensitiveService.FilterSensitive(SensitiveService.FilterSensitive(msg, true, ConstDefine.PhoneNames.ToArray()), Commonlib.SystemInfoes.GetHostName());
                    // Native levels map as 1 to Info and 2 to Error; any other value, such as 0 or
                    // 3, goes to Debug.
                    if (1 == level)
                    {
                        log.Info(ss);
                    }
                    else if (2 == level)
                    {
                        log.Error(ss);
                    }
                    else {
                        log.Debug(ss);
                    }
                }
                catch
                {
                }
            };
            // Exceptions inside the lambda are swallowed too, so a bad log line never propagates
            // back into native code.
            try
            {
                RegisterSaveLog(logCallBack);
            }
            catch
            {
            }
        }

        public void UnRegisterCallBack4Log()
        {
            try
            {
                log.Debug("UnRegisterCallBack4Log");
                RegisterSaveLog(null);
            }
            catch
            {
            }
        }

        public void ReadFileV3Info(byte[] FInfo, long size)
        {
            // Clears the failure flag before a new transfer, since the callback sets it only on a
            // stream write error.
            ConstDefine.DragFailed = false;
            if (ReadFileV3cb == null)
            {
                ReadFileV3cb = CS_API_ReadFileV3Methond;
            }
            // Uses PriorityChannel as the connection type. Data then arrives asynchronously
            // through CS_API_ReadFileV3Methond.
            CS_API_ReadFile_V3(FInfo, size, PriorityChannel, ReadFileV3cb);
        }

        /// <summary>
        /// Handles one chunk from native code and returns 0 to continue. It returns -1 on a bad
        /// chunk size, on a write failure, or when ConstDefine.DragCancelByUser is set after the
        /// chunk is handled.
        /// </summary>
        private Int32 CS_API_ReadFileV3Methond(IntPtr data, Int32 size)
        {
            int ret;
            try
            {
                // A size of 0 or -1 is treated as failure. The action result is set to 1223, the
                // same code used for user cancel below.
                if (size == -1 || size == 0)
                {
                    log.Debug("CS_API_ReadFileV3Methond error size:" + size);
                    if (ConstDefine.CurrentFile != null && ConstDefine.CurrentFile.CurrentActionReulst != null)
                    {
                        ConstDefine.CurrentFile.CurrentActionReulst.ActionCode = 1223;
                    }
                    // The fail message is sent from a new thread after one second, so this
                    // callback returns -1 to native code at once instead of waiting.
                    Thread cThread = new Thread(() =>
                    {
                        Thread.Sleep(1000);
                        Messenger.Default.Send(new FileFailMessage(), "DragPhone");
                    });
                    cThread.Start();
                    ret = -1;
                    return ret;
                }
                else
                {
                    // Copies exactly size bytes out of native memory. The pointer is only valid
                    // during this call, so the data must be copied before returning.
                    byte[] srcBytes = new byte[size];
                    Marshal.Copy(data, srcBytes, 0, size);
                    if (ConstDefine.CurrentFile != null && ConstDefine.CurrentFile.TargetStream != null)
                    {
                        long currentRealWrite = 0;
                        try
                        {
                            // Writes no more than the bytes still missing. For example, with
                            // fileSize 10000, currentSize 9000 and a 4096-byte chunk, it writes
                            // 1000. The result never exceeds the chunk length, so Convert.ToInt32
                            // cannot overflow.
                            currentRealWrite = Math.Min(ConstDefine.CurrentFile.fileSize - ConstDefine.CurrentFile.currentSize, srcBytes.Length);
                            ConstDefine.CurrentFile.TargetStream.Write(srcBytes, 0, Convert.ToInt32(currentRealWrite));
                        }
                        catch (Exception writeEx)
                        {
                            // A write error sets DragFailed, sends the fail message at once and
                            // returns -1, skipping the cancel check at the end.
                            log.Error("CS_API_ReadFileV3Methond write error:" + writeEx.ToString());
                            ConstDefine.DragFailed = true;
                            Messenger.Default.Send(new FileFailMessage(), "DragPhone");
                            return -1;
                        }
                        // Advances by the bytes actually written, not the chunk length, so
                        // currentSize never passes fileSize.
                        ConstDefine.CurrentFile.currentSize = ConstDefine.CurrentFile.currentSize + currentRealWrite;
                        GetPhoneWriteFileMessage getPhoneWriteFileMessage = new GetPhoneWriteFileMessage();
                        getPhoneWriteFileMessage.FileData = new Slogan.CommManager.JsonMedol.FileData();
                        getPhoneWriteFileMessage.FileData.Length = ConstDefine.CurrentFile.fileSize;
                        getPhoneWriteFileMessage.ReceiveLen = ConstDefine.CurrentFile.currentSize;
                        getPhoneWriteFileMessage.FileData.Info = ConstDefine.CurrentFile.fileName;
                        getPhoneWriteFileMessage.IsDragFromPhone = true;
                        // The last chunk is the one that brings currentSize up to fileSize.
                        if (ConstDefine.CurrentFile.currentSize >= ConstDefine.CurrentFile.fileSize)
                        {
                            getPhoneWriteFileMessage.IsDone = true;
                        }
                        if (getPhoneWriteFileMessage.IsDone)
                        {
                            // A batch is complete when done plus zero-size files equals the total.
                            // For example, with total 3 and one zero-size file, the second
                            // completed file triggers it.
                            ConstDefine.DragDoneNum++;
                            log.Info("Done:" + ConstDefine.DragDoneNum + ";total:" + ConstDefine.DragTotalNum + "(zero size:" + ConstDefine.DragZeroNum + ")");
                            if (ConstDefine.DragDoneNum + ConstDefine.DragZeroNum == ConstDefine.DragTotalNum)
                            {
                                log.Info("All Done");
                            }
                            // When no drag-progress receiver is registered, the final message goes
                            // out one second later on a background thread. Otherwise it is sent at
                            // once.
                            if (!ConstDefine.DragFileProcessMessageReged)
                            {
                                try
                                {
                                    if (ConstDefine.DragDoneNum+ConstDefine.DragZeroNum == ConstDefine.DragTotalNum)
                                    {
                                        log.Info("Done,close with event delay!");
                                        // The callback runs on a native thread, so the window is
                                        // cleared through the WPF dispatcher, which owns the UI
                                        // objects.
                                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            FiletransDragPhoneWindow.Instance.ClearDtata();
                                        }));
                                        // The counters are reset right after the clear is queued,
                                        // so the next batch counts from zero. The queued
                                        // ClearDtata may run after this reset.
                                        ConstDefine.DragTotalNum = 0;
                                        ConstDefine.DragDoneNum = 0;
                                        ConstDefine.DragZeroNum = 0;
                                    }                                   
                                }
                                catch { }
                                // The closure captures the finished message, so the delayed send
                                // still reports this file's final sizes.
                                Thread cThread = new Thread(() =>
                                {
                                    //如果用户有操作关闭。
                                    Thread.Sleep(1000);
                                    log.Info("drag file end.... delay send");
                                    Messenger.Default.Send(getPhoneWriteFileMessage, "DragPhone");
                                });
                                cThread.IsBackground = true;
                                cThread.Start();
                            }
                            else
                            {
                                try
                                {
                                    if (ConstDefine.DragDoneNum + ConstDefine.DragZeroNum == ConstDefine.DragTotalNum)
                                    {
                                        log.Info("Done,close with event!");
                                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            FiletransDragPhoneWindow.Instance.ClearDtata();
                                        }));
                                        ConstDefine.DragTotalNum = 0;
                                        ConstDefine.DragDoneNum = 0;
                                        ConstDefine.DragZeroNum = 0;
                                    }                                  
                                }
                                catch { }
                                log.Info("drag file end....Send message");
                                Messenger.Default.Send(getPhoneWriteFileMessage, "DragPhone");
                            }
                        }
                        else
                        {
                            // An intermediate chunk sends a progress message at once, with
                            // ReceiveLen as the running total.
                            log.Debug("CS_API_ReadFileV3Methond:"+ConstDefine.CurrentFile.currentSize);
                            Messenger.Default.Send(getPhoneWriteFileMessage, "DragPhone");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Other exceptions are only logged, and the method falls through to the cancel
                // check, returning 0 unless the user cancelled.
                log.Error("CS_API_ReadFileV3Methond" + ex.ToString());
            }
            // The cancel flag is checked after the chunk is written. A chunk that arrives after
            // cancellation is still stored before -1 is returned.
            if (ConstDefine.DragCancelByUser)
            {
                if (ConstDefine.CurrentFile != null && ConstDefine.CurrentFile.CurrentActionReulst != null)
                {
                    ConstDefine.CurrentFile.CurrentActionReulst.ActionCode = 1223;
                }

                ret = -1;
            }
            else
            {
                ret = 0;
            }
            return ret;
        }

        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_RegisterPairEventCbs_Part7()
        {
            try
            {
                // The handler is stored in a static field only once, so every registration passes
                // the same long-lived delegate.
                if (CS_API_RegisterPairEventCbs_Part7cb == null)
                {
                    CS_API_RegisterPairEventCbs_Part7cb = createCS_API_RegisterPairEventCbs_Part7Callback;
                }
                // Returns true whenever no exception is thrown here, whatever boolean
                // CS_API_RegisterPairEventCbs_Part7CallBackDir reports.
                CS_API_RegisterPairEventCbs_Part7CallBackDir(CS_API_RegisterPairEventCbs_Part7cb);
                return true;
            }
            catch (Exception)
            {
                log.Debug("part7 start Exception");
                return false;
            }
        }

        private bool createCS_API_RegisterPairEventCbs_Part7Callback(Commonlib.CancelBleEvt cancelResult, Commonlib.QcodeErrCode_t ErrCode_t)
        {
            // Runs from native code when a BLE connection cancel completes. It always returns
            // true.
            log.Debug("CancelBleConn callback： resu:" + cancelResult + "; code:" + ErrCode_t);
            // The message is only sent when ConstDefine.CancelBleType is 0. Other values just log
            // the result.
            if (ConstDefine.CancelBleType == 0)
            {
                log.Info("send CancelBleConnectMessage");
                Messenger.Default.Send(new CancelBleConnectMessage());
            }
            return true;
        }

        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_RegisterPairEventCbs_Part7CallBackDir(CS_API_RegisterPairEventCbs_Part7CallBack callBack = null)
        {
            IntPtr pDllAddress = NativeMethods.GetProcAddress(hModule, "CS_API_RegisterPairEventCbs_Part7");
            if (pDllAddress == IntPtr.Zero)
            {
                log.Debug("part7 start intPtr null");
                return false;
            }

            CS_API_RegisterPairEventCbs_Part7Dele cS_OAF_RegisterCallback = (CS_API_RegisterPairEventCbs_Part7Dele)Marshal.GetDelegateForFunctionPointer(pDllAddress, typeof(CS_API_RegisterPairEventCbs_Part7Dele));
            try
            {               
                // Success here means the native registration returned 0.
                return cS_OAF_RegisterCallback(callBack) == 0;
            }
            catch
            {
                log.Debug("part7 start run ex");
                return false;
            }
        }

       
        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_CancelBleConn()
        {
            IntPtr pDllAddress = NativeMethods.GetProcAddress(hModule, "CS_API_CancelBleConn");
            if (pDllAddress == IntPtr.Zero) return false;

            try
            {
                log.Debug("request CS_API_CancelBleConn");
                var cS_API_CancelBleConn = (CS_API_CancelBleConn_DELE)Marshal.GetDelegateForFunctionPointer(pDllAddress, typeof(CS_API_CancelBleConn_DELE));
                // Unlike the Part7 registration, this export counts as successful only when it
                // returns a value greater than 0.
                return cS_API_CancelBleConn() > 0;
            }
            catch
            {

                return false;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_ICDF_Input_DisConnect()
        {
            return true;
        }


        public void SendEndDragFile()
        {
            try
            {
                
                // Builds a command with cmd_type "enddragfile" and an empty body, wrapped in an
                // envelope marked as a cmd from the pc role in the synergy category.
                var cmddev = new Slogan.CommManager.JsonMedol.CmdDevData()
                {
                    cmd_type = "enddragfile",
                    cmd_body = ""
                };
                var cmdj = new Slogan.CommManager.JsonMedol.CmdDataJson()
                {
                    msg_type = "cmd",
                    msg_body = cmddev,
                    src_role = "pc",
                    category = "synergy",
                    timestamp = LANBETECMethod.GetTimeStamp()
                };

                // The serialized JSON string's character count is passed as the length, along with
                // 1 as the third argument to WebSocketSendMessage.
                var body = JsonHelper.SerializeObject(cmdj);
                log.Debug("SendEndDragFile:" + body);
                GetInstance().WebSocketSendMessage(body, body.Length, 1);
            }
            catch
            {

            }
        }

        public void SendStartDragFile()
        {
            try
            {

                // Same envelope as SendEndDragFile but with cmd_type "startdragfile". Any failure
                // is swallowed, so the caller cannot tell whether the command was sent.
                var cmddev = new Slogan.CommManager.JsonMedol.CmdDevData()
                {
                    cmd_type = "startdragfile",
                    cmd_body = ""
                };
                var cmdj = new Slogan.CommManager.JsonMedol.CmdDataJson()
                {
                    msg_type = "cmd",
                    msg_body = cmddev,
                    src_role = "pc",
                    category = "synergy",
                    timestamp = LANBETECMethod.GetTimeStamp()
                };

                var body = JsonHelper.SerializeObject(cmdj);
                log.Debug("SendStartDragFile:" + body);
                GetInstance().WebSocketSendMessage(body, body.Length, 1);
            }
            catch
            {

            }

        }
    }
}
