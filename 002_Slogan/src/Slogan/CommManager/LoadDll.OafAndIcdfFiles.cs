using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity.ConMessage;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Model.FileTranInfo;
using Slogan.Model.JsonMedol;
using Slogan.View;

namespace Slogan.CommManager
{
    /// <summary>
    /// The singleton and shared state of LoadDll, the older OAF connection calls (advertise,
    /// pair, accessory) and the ICDF file service calls (create/write a file on the phone, cancel,
    /// the PC's store path, a file the phone writes to the PC). Each reaches the export of its
    /// name in HeySynergyFun.dll the way the other parts do.
    /// </summary>
    public partial class LoadDll
    {
        protected static ILog log = LogManager.GetLogger(typeof(LoadDll));

        /// <summary>
        /// The message that carries a COPYDATASTRUCT to another window.
        /// </summary>
        public const int WM_COPYDATA = 0x004A;

        private static LoadDll instanceObj = null;
        private static readonly object LockObj = new object();

        /// <summary>
        /// Serializes the handling of the phone's disconnect commands.
        /// </summary>
        private static readonly object DisconnectObj = new object();

        private static readonly object ClosePhoneCallWinLocker = new object();
        private static bool isClosePhoneCallWin_ing = false;

        /// <summary>
        /// The last cursor-position command, so a repeated one is not sent on again.
        /// </summary>
        private static CmdDevData preUpdataPositionCmdMsg = null;

        /// <summary>
        /// Set while the ffplay duration change runs (StartChangeDuSt).
        /// </summary>
        private static bool IsAction = false;

        /// <summary>
        /// Set while one phone clipboard text is handled; a text arriving meanwhile is dropped.
        /// </summary>
        private bool CutStatus = false;

        /// <summary>
        /// Set after the first phone clipboard text has been shown; later ones only show the tip.
        /// </summary>
        private bool isSyncCut = false;

        /// <summary>
        /// The last error code ONet reported (OnONetErrorCodeNotify), read by StartConnectP2P.
        /// </summary>
        private int LastOnetErrorCode = 0;

        private bool isGetRankingList = false;

        /// <summary>
        /// Counts QR code failures for a faulty Wi-Fi adapter: the first asks to restart Wi-Fi, the
        /// next ones to restart the computer.
        /// </summary>
        private int wifiErrorTimes = 0;

        /// <summary>
        /// True once the pairing QR code information has arrived.
        /// </summary>
        public bool IsLoad
        {
            get { return isLoad; }
            set { isLoad = value; }
        }

        #region OAF

        /// <summary>
        /// Advertises this PC for the phone to find (type 1 search, 2 reconnect) for timeOut ms
        /// (-1 without end).
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int StartOAFAdvertise(int type, int timeOut, string localDevName, int nameLength)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_StartOAFAdvertise");
            if (funcaddr == IntPtr.Zero)
            {
                log.Info("CS_API_StartOAFAdvertise handler is null");
                return -1;
            }
            var func = (CS_API_StartOAFAdvertiseDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(CS_API_StartOAFAdvertiseDele));
            try
            {
                lock (advertiseLocker)
                {
                    int ret = func(type, timeOut, localDevName, nameLength);
                    IsAdverting = ret == 0;
                    log.Info($"CS_API_StartOAFAdvertise:[type -> {type}][timeOut -> {timeOut}] return->{ret}");
                    return ret;
                }
            }
            catch (Exception ex)
            {
                log.Error("CS_API_StartOAFAdvertise error:" + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Stops advertising after delayTime ms; unexpected tells the library the stop was not
        /// asked for by the user (sleep, a connection made elsewhere). StartAdvertise waits until
        /// two seconds after this before advertising again.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int StopOAFAdvertise(bool unexpected, int delayTime = 0)
        {
            if (delayTime > 0)
            {
                Thread.Sleep(delayTime);
            }
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_StopOAFAdvertise");
            if (funcaddr == IntPtr.Zero)
            {
                log.Info("CS_API_StopOAFAdvertise handler is null");
                return -1;
            }
            var func = (CS_API_StopOAFAdvertiseDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(CS_API_StopOAFAdvertiseDele));
            try
            {
                lock (advertiseLocker)
                {
                    int ret = func(unexpected);
                    stopOAFAdvTime = DateTime.Now;
                    IsAdverting = false;
                    log.Info($"CS_API_StopOAFAdvertise:[unexpected -> {unexpected}] return->{ret}");
                    return ret;
                }
            }
            catch (Exception ex)
            {
                log.Error("CS_API_StopOAFAdvertise error:" + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Accepts the pairing request of pDevice on pairType (1 Wi-Fi, 2 Bluetooth).
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int AcceptOAFPair(oafPeerInfo_t pDevice, int pairType)
        {
            return CallOAFPeer("CS_API_AcceptOAFPair", pDevice, pairType);
        }

        /// <summary>
        /// Refuses the pairing request of pDevice with the given reason.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int RejectOAFPair(oafPeerInfo_t pDevice, int reason)
        {
            return CallOAFPeer("CS_API_RejectOAFPair", pDevice, reason);
        }

        private int CallOAFPeer(string funcName, oafPeerInfo_t pDevice, int value)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, funcName);
            if (funcaddr == IntPtr.Zero)
            {
                log.Info(funcName + " handler is null");
                return -1;
            }
            var func = (OAFPeerDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(OAFPeerDele));
            try
            {
                int ret = func(ref pDevice, value);
                log.Info($"{funcName}:[value -> {value}] return->{ret}");
                return ret;
            }
            catch (Exception ex)
            {
                log.Error(funcName + " error:" + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Ends the connection to pDevice.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int DisconnectOAFPeer(oafPeerInfo_t pDevice)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_DisconnectOAFPeer");
            if (funcaddr == IntPtr.Zero)
            {
                log.Info("CS_API_DisconnectOAFPeer handler is null");
                return -1;
            }
            var func = (CS_API_DisconnectOAFPeerDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(CS_API_DisconnectOAFPeerDele));
            try
            {
                int ret = func(ref pDevice);
                log.Info("CS_API_DisconnectOAFPeer return->" + ret);
                return ret;
            }
            catch (Exception ex)
            {
                log.Error("CS_API_DisconnectOAFPeer error:" + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Waits for the phone's accessory link on localIp (conType: ConectType).
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int startAcceptAccessory(string localIp, int conType)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_StartAcceptOAFAccessory");
            if (funcaddr == IntPtr.Zero)
            {
                log.Info("CS_API_StartAcceptOAFAccessory handler is null");
                return -1;
            }
            if (startAcceptConnectedcb == null)
            {
                startAcceptConnectedcb = StartAcceptConnectedMethod;
            }
            if (startAcceptDisconnectedcb == null)
            {
                startAcceptDisconnectedcb = StartAcceptDisconnectedMethod;
            }
            if (AccessoryConnectedcb == null)
            {
                AccessoryConnectedcb = AccessoryConnectedMethod;
            }
            if (AccessoryDisconnectedcb == null)
            {
                AccessoryDisconnectedcb = AccessoryDisconnectedMethod;
            }
            var func = (CS_API_StartAcceptOAFAccessoryDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(CS_API_StartAcceptOAFAccessoryDele));
            try
            {
                Messenger.Default.Send($"CS_API_StartAcceptOAFAccessory:[conType -> {conType}]", "ShowONetMsg");
                int ret = func(localIp, conType, startAcceptConnectedcb, startAcceptDisconnectedcb, AccessoryConnectedcb, AccessoryDisconnectedcb);
                log.Info($"CS_API_StartAcceptOAFAccessory:[conType -> {conType}] return->{ret}");
                return ret;
            }
            catch (Exception ex)
            {
                log.Error("CS_API_StartAcceptOAFAccessory error:" + ex.Message);
                return -1;
            }
        }

        private static void StartAcceptConnectedMethod(int value)
        {
            log.Info($"StartAcceptConnected:[value -> {value}]");
            Messenger.Default.Send($"StartAcceptConnected:[value -> {value}]", "ShowONetMsg");
        }

        private static void StartAcceptDisconnectedMethod(int value)
        {
            log.Info($"StartAcceptDisconnected:[value -> {value}]");
            Messenger.Default.Send($"StartAcceptDisconnected:[value -> {value}]", "ShowONetMsg");
        }

        private static void AccessoryConnectedMethod(int value)
        {
            log.Info($"onAccessoryConnected:[value -> {value}]");
            Messenger.Default.Send($"onAccessoryConnected:[value -> {value}]", "ShowONetMsg");
        }

        private static void AccessoryDisconnectedMethod(int value)
        {
            log.Info($"onAccessoryDisconnected:[value -> {value}]");
            Messenger.Default.Send($"onAccessoryDisconnected:[value -> {value}]", "ShowONetMsg");
        }

        /// <summary>
        /// Stops waiting for (and drops) the accessory link on localIp.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int StopAcceptOAFAccessory(string localIp, int conType)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_StopAcceptOAFAccessory");
            if (funcaddr == IntPtr.Zero)
            {
                log.Info("CS_API_StopAcceptOAFAccessory handler is null");
                return -1;
            }
            var func = (CS_API_StopAcceptOAFAccessoryDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(CS_API_StopAcceptOAFAccessoryDele));
            try
            {
                int ret = func(localIp, conType);
                log.Info($"CS_API_StopAcceptOAFAccessory:[conType -> {conType}] return->{ret}");
                return ret;
            }
            catch (Exception ex)
            {
                log.Error("CS_API_StopAcceptOAFAccessory error:" + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Ends the ICDF/OAF service that CS_API_ICDF_OAF_Init started.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_ICDF_OAF_UnInit()
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_ICDF_OAF_UnInit");
            if (funcaddr == IntPtr.Zero)
            {
                return false;
            }
            var func = (NoArgDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(NoArgDele));
            try
            {
                int ret = func();
                ConstDefine.IsOafInit = false;
                log.Info("CS_API_ICDF_OAF_UnInit return->" + ret);
                return ret == 0;
            }
            catch (Exception ex)
            {
                log.Error("CS_API_ICDF_OAF_UnInit error:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Registers the callback that receives the stream information before a cast's handshake.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_GetMDCallbackInfo()
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_GetMDCallbackInfo");
            if (funcaddr == IntPtr.Zero)
            {
                log.Info("CS_API_GetMDCallbackInfo handler is null");
                return false;
            }
            if (callbackType_MD == null)
            {
                callbackType_MD = MDCallbackMethod;
            }
            var func = (CallbackType_MDDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(CallbackType_MDDele));
            try
            {
                return func(callbackType_MD) == 0;
            }
            catch (Exception ex)
            {
                log.Error("CS_API_GetMDCallbackInfo error:" + ex.Message);
                return false;
            }
        }

        private void MDCallbackMethod(IntPtr data, int size)
        {
            try
            {
                if (data == IntPtr.Zero || size <= 0)
                {
                    return;
                }
                byte[] buffer = new byte[size];
                Marshal.Copy(data, buffer, 0, size);
                log.Info("MDCallbackInfo:" + System.Text.Encoding.UTF8.GetString(buffer).TrimEnd('\0'));
            }
            catch (Exception ex)
            {
                log.Error("MDCallbackInfo error:" + ex.Message);
            }
        }

        #endregion

        #region ICDF 文件

        /// <summary>
        /// Asks the phone to create the file described by fInfo (a serialized FileInfo); the
        /// result comes back as a FileCreateMessage to the open transfer window.
        /// </summary>
        public bool CreateFileInfo(byte[] fInfo, long size)
        {
            try
            {
                if (CS_API_CreateFilecb == null)
                {
                    CS_API_CreateFilecb = CS_API_CreateFileMethond;
                }
                int ret = CS_API_CreateFile_V2(fInfo, size, PriorityChannel, CS_API_CreateFilecb);
                log.Debug("CS_API_CreateFile_V2 return->" + ret);
                return ret == 0;
            }
            catch (Exception ex)
            {
                log.Error("CreateFileInfo error:" + ex.Message);
                return false;
            }
        }

        private void CS_API_CreateFileMethond(FileTran.FileResultRedef result)
        {
            log.Debug($"CS_API_CreateFileMethond:[status -> {result.status}][info -> {result.info}]");
            SendToFileTransWindows(new FileCreateMessage()
            {
                Fr = new FileResult() { Status = result.status, File = result.file }
            });
        }

        /// <summary>
        /// Sends the file that fInfo describes (created on the phone before) from the PC path;
        /// the progress comes back as FiletransMessage to the open transfer window.
        /// </summary>
        public bool WriteFileInfo(byte[] fInfo, int size, string path)
        {
            try
            {
                if (WriteFilecb == null)
                {
                    WriteFilecb = CS_API_WriteFileMethond;
                }
                int ret = CS_API_WriteFile_V2(fInfo, size, path, PriorityChannel, WriteFilecb);
                log.Debug("CS_API_WriteFile_V2 return->" + ret);
                return ret == 0;
            }
            catch (Exception ex)
            {
                log.Error("WriteFileInfo error:" + ex.Message);
                return false;
            }
        }

        private void CS_API_WriteFileMethond(FileTran.FileStatusRedef status)
        {
            SendToFileTransWindows(new FiletransMessage()
            {
                FileStatus = new FileStatus() { Status = status.status, Length = status.length },
                IsPhonetoPC = false
            });
        }

        /// <summary>
        /// Hands the library the callback through which it reports the files the phone writes to
        /// this PC; the delegate is kept for the session like the other transfer callbacks.
        /// </summary>
        public bool GetPhoneWriteFile2PC()
        {
            try
            {
                if (GetPhoneWriteFile2PCcb == null)
                {
                    GetPhoneWriteFile2PCcb = CS_API_GetPhoneWriteFile2PCMethond;
                }
                int ret = CS_API_GetPhoneWriteFile2PC(GetPhoneWriteFile2PCcb);
                log.Debug("CS_API_GetPhoneWriteFile2PC return->" + ret);
                return ret == 0;
            }
            catch (Exception ex)
            {
                log.Error("GetPhoneWriteFile2PC error:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A report of a file the phone writes to this PC: info describes the file (its FileData:
        /// name, size, phone Uri, flag) and length is the number of its bytes in this report,
        /// counted in the receive state until the phone transfer window, at the end of the file,
        /// starts it again (ResetReceiveLength). The report goes to that window.
        /// </summary>
        private void CS_API_GetPhoneWriteFile2PCMethond(FileTran.FileDataRedef data)
        {
            try
            {
                BufferLength += data.length;
                Messenger.Default.Send(new GetPhoneWriteFileMessage()
                {
                    FileData = JsonHelper.DeserializeJsonToObject<FileData>(data.info),
                    ReceiveLen = BufferLength,
                    IsPhonetoPC = true
                }, FiletransPhoneWindow.PhoneToekn);
            }
            catch (Exception ex)
            {
                log.Error("CS_API_GetPhoneWriteFile2PCMethond error:" + ex.Message);
            }
        }

        /// <summary>
        /// Prepares the receiving of the file the phone asked the PC to open: the receive state
        /// starts again.
        /// </summary>
        public void InitFileTransFlag()
        {
            ResetReceiveLength();
        }

        /// <summary>
        /// Starts the count of bytes received from the phone again at 0 (after a file is done or
        /// failed).
        /// </summary>
        public void ResetReceiveLength()
        {
            BufferLength = 0;
            receiveIndex = 0;
            count = 0;
            currentProcess = 0;
        }

        /// <summary>
        /// Tells the library the folder (UTF-8 bytes) that files from the phone are stored in.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_PC_Store_Path(byte[] path, int size)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_PC_Store_Path");
            if (funcaddr == IntPtr.Zero)
            {
                int errcode = NativeMethods.GetLastError();
                log.Debug("CS_API_PC_Store_Path:" + NativeMethods.GetSysErrMsg(errcode));
                return false;
            }
            var func = (ByteBufferDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(ByteBufferDele));
            try
            {
                return func(path, size) == 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Cancels the file being sent to the phone.
        /// </summary>
        public bool ICDF_WriteFile_Cancle()
        {
            return CallNoArgExport("ICDF_WriteFile_Cancle");
        }

        /// <summary>
        /// Cancels the file being read from the phone.
        /// </summary>
        public bool ICDF_ReadFile_Cancle()
        {
            return CallNoArgExport("ICDF_ReadFile_Cancle");
        }

        /// <summary>
        /// Cancels the file the phone (as provider) is sending.
        /// </summary>
        public bool ICDF_ReadFile_Cancle4Provider()
        {
            return CallNoArgExport("ICDF_ReadFile_Cancle4Provider");
        }

        [HandleProcessCorruptedStateExceptions]
        private bool CallNoArgExport(string funcName)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, funcName);
            if (funcaddr == IntPtr.Zero)
            {
                log.Debug(funcName + " handler is null");
                return false;
            }
            var func = (NoArgDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(NoArgDele));
            try
            {
                int ret = func();
                log.Info(funcName + " return->" + ret);
                return ret == 0;
            }
            catch (Exception ex)
            {
                log.Error(funcName + " error:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Hands a file transfer result to each open transfer window on its token, the way
        /// OnDisconnected hands on the cancel.
        /// </summary>
        private static void SendToFileTransWindows<T>(T message)
        {
            if (FiletransWindow.instance != null)
            {
                Messenger.Default.Send(message, FiletransWindow.PC2PhoneToekn);
            }
            if (FiletransPhoneWindow.instance != null)
            {
                Messenger.Default.Send(message, FiletransPhoneWindow.PhoneToekn);
            }
            if (FiletransDragPhoneWindow.instance != null)
            {
                Messenger.Default.Send(message, FiletransDragPhoneWindow.PhoneToekn);
            }
        }

        #endregion
    }
}
