/*
 * Wraps a native library that LoadDatSafeDll loads into hModule, and exposes its exports as
 * managed methods. Most methods look up an export by name, turn it into a delegate with
 * Marshal.GetDelegateForFunctionPointer, call it, and reduce the int result to a bool, with a
 * missing export or a thrown exception giving false. Native callbacks are kept in fields and relay
 * connection and QR state through the MvvmLight Messenger and ConstDefine.ConningState. Other
 * methods publish JSON status messages through CS_API_ONet_Publish, and start or stop Bluetooth
 * through a vendor library loaded per call, falling back to the radio helper. LoadDatSafeDll must
 * succeed before any hModule-based call can find its export.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.ExceptionServices;
using Slogan.Dll;
using Google.Protobuf;
using System.IO.Pipes;
using log4net;

using Slogan.Entity.ConMessage;
using Slogan.Model.Notice;
using System.Windows;
using CefSharp.Wpf;
using CefSharp;
using Slogan.Entity;
using GalaSoft.MvvmLight.Messaging;
using NAudio.Wave.SampleProviders;
using NAudio.Wave;
using System.Management;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Dynamic;
using Commonlib;

namespace Slogan.CommManager
{
    public partial class LoadDll : System.ComponentModel.INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property; with no subscribers nothing happens.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private CallbackType_SaveLog logCallBack = null;
        /// <summary>
        /// Holds the delegate handed to the native OAF_Init export, so it stays reachable by the
        /// garbage collector for as long as native code may call it; a delegate kept only in a
        /// local could be collected while native code still holds its pointer.
        /// </summary>
        private SetPCConnStateCallBack pcConnStateCallBack = null;

        /// <summary>
        /// Players keyed by a long id; the finalizer disposes each one and empties the dictionary.
        /// </summary>
        private Dictionary<long, IAudioPlayer> PlayList = null;
        private int receiveIndex = 0;

        private bool isUseLAN = false;
        private bool lanIsBusy = false;

        private List<IcdfNotification> notifyList = new List<IcdfNotification>();
        private Thread actionNotifyThread = null;
        private ManualResetEventSlim mresONetInit = new ManualResetEventSlim(false);
        private object advertiseLocker = new object();
        private ManualResetEventSlim mresStopOnetAdv = new ManualResetEventSlim(false);
        /// <summary>
        /// Built with only a callback, so the timer has an infinite due time and period and never
        /// fires until Change is called on it.
        /// </summary>
        private System.Threading.Timer accountTimer = new System.Threading.Timer(new TimerCallback(AccountTimerCallback));
        private ManualResetEventSlim mresD2D = new ManualResetEventSlim();
        private ManualResetEventSlim mresTopic = new ManualResetEventSlim();
        private int _p2pRefCnt = 0;
        /// <summary>
        /// Due time and period of -1 mean the timer is created disabled; it fires only after Change
        /// sets a real due time.
        /// </summary>
        private System.Threading.Timer timerStopP2p = new System.Threading.Timer(new TimerCallback(StopP2P), null, -1, -1);
        private object p2pRefLocker = new object();
        private object p2pLocker = new object();
        private ManagementEventWatcher btEventWatcher = null;
        private object disconnectLocker = new object();
        private bool isBusinessInited = false;
        private readonly object businessInitedLocker = new object();
        /// <summary>
        /// Module handle from LoadDatSafeDll; it stays IntPtr.Zero until a load succeeds, and most
        /// export lookups in this class search it.
        /// </summary>
        public IntPtr hModule = IntPtr.Zero;
        private int ErrorCode = 0;
        private object startBtLocker = new object();
        private IntPtr wclBlueSoleilDll = IntPtr.Zero;
        private bool isApM = true;
        private ManualResetEventSlim mresCallQR = new ManualResetEventSlim(false);
        private int Port = 0;
        private bool isLoad = true;
        public bool IsAdverting = false;
        private DateTime stopOAFAdvTime = DateTime.MinValue;
        private long BufferLength = 0L;
        private int count = 0;
        private int currentProcess = 0;

        public LoadDll()
        {
        }

        /// <summary>
        /// Disposes every player still in PlayList. An exception from one Dispose leaves the loop
        /// at that point, so later players are not disposed, but Clear still runs afterwards.
        /// </summary>
        ~LoadDll()
        {
            if (PlayList != null)
            {
                try
                {
                    foreach (long key in PlayList.Keys)
                    {
                        PlayList[key].Dispose();
                    }
                }
                catch
                {
                }
                PlayList.Clear();
            }
        }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test, made while holding LockObj, makes sure only one LoadDll is built when
        /// two threads pass the outer test together.
        /// </summary>
        public static LoadDll GetInstance()
        {
            if (instanceObj == null)
            {
                lock (LockObj)
                {
                    if (instanceObj == null)
                    {
                        instanceObj = new LoadDll();
                    }
                }
            }
            return instanceObj;
        }

        /// <summary>
        /// Wraps the state in a single key/value message with Key "MaterialFlow", serializes it to
        /// JSON and publishes it on "MaterialFlowTopic". Errors are logged and not rethrown, so
        /// callers never see a failure.
        /// </summary>
        public void Notify_MaterialFlowState(string state)
        {
            try
            {
                DataBusMessage message = new DataBusMessage() { Key = "MaterialFlow", Value = state };
                string json = JsonHelper.SerializeObject(message);
                CS_API_ONet_Publish(ConstDefine.AppId, 0, "MaterialFlowTopic", 0, json);
            }
            catch (Exception ex)
            {
                log.Error("Notify_MaterialFlowState:" + ex.Message);
            }
        }

        /// <summary>
        /// Publishes a list of two key/value messages, so the JSON is an array: the clipboard task
        /// type followed by an "Init" status. Failures are logged only.
        /// </summary>
        private void NotifyPhoneInitIcdf()
        {
            try
            {
                List<DataBusMessage> messages = new List<DataBusMessage>();
                messages.Add(new DataBusMessage() { Key = "TaskType", Value = "ACROSS_DEVICE_CLIPBOARD" });
                messages.Add(new DataBusMessage() { Key = "IcdfStatus", Value = "Init" });
                string json = JsonHelper.SerializeObject(messages);
                CS_API_ONet_Publish(ConstDefine.AppId, 0, "Zenridor_HeySynergy_PadConnect_CastMaterial", 0, json);
            }
            catch (Exception ex)
            {
                log.Error("NotifyPhoneInitIcdf:" + ex.Message);
            }
        }

        /// <summary>
        /// Publishes only while a Bluetooth or P2P connection flag is set; otherwise the call does
        /// nothing. The publish runs on the thread pool, so the caller returns at once and any
        /// error is only logged. The byte is sent as decimal text, so a state of 1 becomes Value
        /// "1".
        /// </summary>
        public void NotifyPcSwitchState(string key, byte state)
        {
            if (ConstDefine.IsBT_Connect || ConstDefine.IsP2P_Connect)
            {
                Task.Run(new Action(() =>
                {
                    try
                    {
                        string json = JsonHelper.SerializeObject(new DataBusMessage() { Key = key, Value = $"{state}" });
                        CS_API_ONet_Publish(ConstDefine.AppId, 0, "Zenridor_LinkerConnect ", 0, json);
                    }
                    catch (Exception ex)
                    {
                        log.Error("NotifyPcSwitchState.Err:" + ex.Message);
                    }
                }));
            }
        }

        /// <summary>
        /// Resolves the export on every call and returns -1 when it is missing; otherwise the
        /// native return value is passed back unchanged.
        /// </summary>
        public int CS_API_ReportEventTrack(byte[] content, string url)
        {
            IntPtr funcAddr = NativeMethods.GetProcAddress(hModule, "CS_API_ReportEventTrack");
            if (funcAddr == IntPtr.Zero)
            {
                return -1;
            }
            UpLoad_Del func = (UpLoad_Del)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(UpLoad_Del));
            return func(content, url);
        }

        /// <summary>
        /// Same lookup and call as CS_API_ReportEventTrack with the same delegate type, but it
        /// targets the upload export; -1 still means the export was not found.
        /// </summary>
        public int CS_API_UploadEventTrack(byte[] content, string url)
        {
            IntPtr funcAddr = NativeMethods.GetProcAddress(hModule, "CS_API_UploadEventTrack");
            if (funcAddr == IntPtr.Zero)
            {
                return -1;
            }
            UpLoad_Del func = (UpLoad_Del)Marshal.GetDelegateForFunctionPointer(funcAddr, typeof(UpLoad_Del));
            return func(content, url);
        }

        #region 获取大小
        /// <summary>
        /// Returns true whenever getSizeCallBackDir does not throw; the bool that method returns is
        /// not used, so a missing export still yields true here.
        /// </summary>
        public bool GetSize(GetSizeCallBack getsize)
        {
            try
            {
                getSizeCallBackDir(getsize);
                return true;
            }
            catch (Exception ex)
            {
                string Ex = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets the catch below see corrupted-state
        /// exceptions such as access violations raised inside native code, which the runtime would
        /// otherwise let end the process. A positive native result counts as success; a missing
        /// export prints the system message for the last error to the console.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool getSizeCallBackDir(GetSizeCallBack callBack = null)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "HeyCast_OnGetVideoSize");
            if (funcaddr == IntPtr.Zero)
            {
                int errcode = NativeMethods.GetLastError();
                string errmsg = NativeMethods.GetSysErrMsg(errcode);
                Console.WriteLine(errmsg);
                return false;
            }
            GetSizeDele func = (GetSizeDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(GetSizeDele));
            try
            {
                return func(callBack) > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion


        #region 获取方向
        /// <summary>
        /// Mirrors GetSize: true means only that getRotationCallBackDir did not throw, whatever it
        /// returned.
        /// </summary>
        public bool GetRotation(GetRotationCallBack getRotation)
        {
            try
            {
                getRotationCallBackDir(getRotation);
                return true;
            }
            catch (Exception ex)
            {
                string Ex = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Same pattern as getSizeCallBackDir, for the rotation export: a positive native result is
        /// true, and a missing export or a native exception gives false.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool getRotationCallBackDir(GetRotationCallBack callBack = null)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "HeyCast_OnGetRotation");
            if (funcaddr == IntPtr.Zero)
            {
                int errcode = NativeMethods.GetLastError();
                string errmsg = NativeMethods.GetSysErrMsg(errcode);
                Console.WriteLine(errmsg);
                return false;
            }
            GetRotationDele func = (GetRotationDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(GetRotationDele));
            try
            {
                return func(callBack) > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region 发送输入法按键
        /// <summary>
        /// Returns true as soon as the worker thread starts, so true does not mean the text reached
        /// the native side. The callback delegate is created once and cached in sendIMECallbackAct,
        /// which keeps the same instance referenced across calls while native code may invoke it.
        /// </summary>
        public bool SendInputStr(string inputStr)
        {
            try
            {
                if (null == sendIMECallbackAct)
                {
                    sendIMECallbackAct = sendIMECallback;
                }


                // A background thread does not keep the process alive, so input still queued at
                // shutdown may be dropped.
                Thread workread = new Thread((obj) =>
                {
                    string data = Convert.ToString(obj);
                    log.Debug($"IME:{data}");
                    InputData msg = new InputData();
                    // The text is encoded as UTF-8 into the protobuf Data field.
                    msg.Data = ByteString.CopyFromUtf8(data);
                    // CalculateSize gives the exact serialized length, so the stream fills the
                    // buffer completely and buffer.Length is the byte count the native side
                    // receives.
                    byte[] buffer = new byte[msg.CalculateSize()];
                    using (CodedOutputStream outputStream = new CodedOutputStream(buffer))
                    {
                        msg.WriteTo(outputStream);

                    }
                    sendIMEStr(buffer, buffer.Length, sendIMECallbackAct);
                })
                {
                    IsBackground = true
                };
                workread.Start(inputStr);
                return true;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                return false;
            }


        }
        /// <summary>
        /// Native callback that copies size bytes out of native memory into a managed array before
        /// converting them to text. A bad pointer or a negative size throws, and the exception is
        /// caught and printed to the console.
        /// </summary>
        private void sendIMECallback(IntPtr pdata, int size)
        {
            try
            {
                byte[] nn = new byte[size];
                Marshal.Copy(pdata, nn, 0, size);
                string d = CommonMethodEx.ConvertCharArrayToString(nn);
                Console.WriteLine("sendIMECallback 回调成功：" + d);
            }
            catch (Exception ex)
            {
                Console.WriteLine("sendIMECallback 回调失败：" + ex.ToString());
            }
        }
        /// <summary>
        /// Passes the serialized protobuf bytes and their length to the native phone-input export;
        /// a positive result counts as success.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool sendIMEStr(byte[] data, int size, SendIMECallBack callBack = null)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_icdfPhoneInput");
            if (funcaddr == IntPtr.Zero)
            {
                int errcode = NativeMethods.GetLastError();
                string errmsg = NativeMethods.GetSysErrMsg(errcode);
                log.Debug("no handler;" + errmsg);
                return false;
            }
            SendIMEDele func = (SendIMEDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(SendIMEDele));
            try
            {
                return func(data, size, callBack) > 0;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Builds the DLL path from the application base directory, which ends with a directory
        /// separator, so plain concatenation gives a full path. On failure hModule stays
        /// IntPtr.Zero, and the Win32 error text goes to the console and the log.
        /// </summary>
        public bool LoadDatSafeDll()
        {
            string dllPath = Thread.GetDomain().BaseDirectory + funDllName;
            hModule = NativeMethods.LoadLibraryEx(dllPath, IntPtr.Zero, 8u);
            if (hModule == IntPtr.Zero)
            {
                int errcode = Marshal.GetLastWin32Error();
                string errmsg = NativeMethods.GetSysErrMsg(errcode);
                Console.WriteLine(errmsg);
                log.Debug("Load dll " + dllPath + " error:" + errmsg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Always returns true. hModule keeps its value after FreeLibrary; only a later successful
        /// LoadDatSafeDll replaces it.
        /// </summary>
        public bool FreeDll()
        {
            if (hModule != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(hModule);
            }
            return true;
        }

        /// <summary>
        /// Checks only that each listed file exists in the base directory, not that it can be
        /// loaded. The first missing file stops the loop and gives false.
        /// </summary>
        private bool checkDependLib()
        {
            string baseDir = Thread.GetDomain().BaseDirectory;
            string[] dependLibs = new string[]
            {
                funDllName,
                "libuvDll.dll",
                "mfc140ud.dll",
                "msvcp140_1.dll",
                "msvcp140d.dll",
                "pantaConnSDKDll.dll",
                "ucrtbased.dll",
                "vcruntime140_1d.dll",
                "vcruntime140d.dll"
            };
            foreach (string lib in dependLibs)
            {
                if (!checkDependLibOne(string.Format("{0}{1}", baseDir, lib)))
                {
                    return false;
                }
            }
            return true;
        }

        private bool checkDependLibOne(string strDll)
        {
            return File.Exists(strDll);
        }

        /// <summary>
        /// Builds a new callback delegate on each call and keeps it in pcConnStateCallBack,
        /// replacing any earlier one, before registering it with the native side.
        /// </summary>
        public void ExePCConnState(ConnState CS)
        {
            pcConnStateCallBack = new SetPCConnStateCallBack(CreatePCConnStateCallback);
            SetPCConnState(CS, pcConnStateCallBack);
        }

        /// <summary>
        /// Despite its name, this looks up the "OAF_Init" export and passes it the state and the
        /// callback. A positive result is success; a missing export gives false without logging.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool SetPCConnState(ConnState cs, SetPCConnStateCallBack callBack = null)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "OAF_Init");
            if (funcaddr == IntPtr.Zero)
            {
                return false;
            }
            SetPCConnStateDele func = (SetPCConnStateDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(SetPCConnStateDele));
            try
            {
                return func(cs, callBack) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// For Connecting, sends an empty QcodeConnectionMessage. For any other state, ptr is read
        /// as an ANSI string and sent as QcodeInfo; an IntPtr.Zero pointer makes PtrToStringAnsi
        /// return null, so QcodeInfo is then null.
        /// </summary>
        private static void CreatePCConnStateCallback(ConnState CS, IntPtr ptr)
        {
            if (CS == ConnState.Connecting)
            {
                Messenger.Default.Send<QcodeConnectionMessage>(new QcodeConnectionMessage());
            }
            else
            {
                string qcodeInfo = Marshal.PtrToStringAnsi(ptr);
                Messenger.Default.Send<QcodeConnectionMessage>(new QcodeConnectionMessage() { QcodeInfo = qcodeInfo });
            }
        }

        /// <summary>
        /// Returns true even when IntWebsocketServer reports false, because that method catches its
        /// own exceptions and its bool result is not checked.
        /// </summary>
        public bool Initdll()
        {
            try
            {
                Console.WriteLine("Initdll");
                IntWebsocketServer();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Ends phone-info handling before uninitializing the ICDF client. An exception from the
        /// first call skips the second, and the method returns false.
        /// </summary>
        public bool Disabledll()
        {
            try
            {
                CommSynergy.PhoneInfo_End();
                CommSynergy.ICDF_CLIENT_UNINIT();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return false;
            }
        }

        public void Btsdk_StartBluetoothMonth()
        {
        }

        /// <summary>
        /// Returns null when the export is missing. Callers cast the result and call it with
        /// ?.Invoke, so a missing export turns the call into a no-op.
        /// </summary>
        public static Delegate GetProcAddress(IntPtr hModule, string Name, Type T)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddressWin(hModule, Name);
            if (funcaddr == IntPtr.Zero)
            {
                return null;
            }
            return Marshal.GetDelegateForFunctionPointer(funcaddr, T);
        }

        /// <summary>
        /// Runs under startBtLocker, so concurrent starts are serialized. It tries bssdk.dll and
        /// then btfunc.dll. With either library it calls that library's start export; with neither
        /// it switches the radio on through BTHelper. The library is loaded and freed on each call.
        /// </summary>
        public void StartBluetooth()
        {
            lock (startBtLocker)
            {
                IntPtr btModule = NativeMethods.LoadLibrary("bssdk.dll");
                if (btModule == IntPtr.Zero)
                {
                    Console.WriteLine(NativeMethods.GetSysErrMsg(Marshal.GetLastWin32Error()));
                    btModule = NativeMethods.LoadLibrary("btfunc.dll");
                }
                if (btModule == IntPtr.Zero)
                {
                    Console.WriteLine(NativeMethods.GetSysErrMsg(Marshal.GetLastWin32Error()));
                }
                try
                {
                    if (btModule != IntPtr.Zero)
                    {
                        Btsdk_StartBluetooth = (PBtsdk_StartBluetooth)GetProcAddress(btModule, "Btsdk_StartBluetooth", typeof(PBtsdk_StartBluetooth));
                        Btsdk_StartBluetooth?.Invoke();
                    }
                    else
                    {
                        // Up to 30 attempts with a 200 ms sleep each, so the fallback waits at
                        // most about 30 × 200 = 6000 ms for the radio to report on before giving
                        // up without an error.
                        int retry = 30;
                        while (!BTHelper.IsBtOn() && retry > 0)
                        {
                            retry--;
                            BTHelper.ChangeRadioState(true);
                            Thread.Sleep(200);
                        }
                    }
                }
                finally
                {
                    // Freed in finally, so the library is released even if the start export
                    // throws.
                    if (btModule != IntPtr.Zero)
                    {
                        NativeMethods.FreeLibrary(btModule);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same library fallback as StartBluetooth but without the lock or retries: with
        /// no library, a single ChangeRadioState(false) call is made.
        /// </summary>
        public void StopBluetooth()
        {
            IntPtr btModule = NativeMethods.LoadLibrary("bssdk.dll");
            if (btModule == IntPtr.Zero)
            {
                Console.WriteLine(NativeMethods.GetSysErrMsg(Marshal.GetLastWin32Error()));
                btModule = NativeMethods.LoadLibrary("btfunc.dll");
            }
            if (btModule == IntPtr.Zero)
            {
                Console.WriteLine(NativeMethods.GetSysErrMsg(Marshal.GetLastWin32Error()));
            }
            try
            {
                if (btModule != IntPtr.Zero)
                {
                    Btsdk_StopBluetooth = (PBtsdk_StopBluetooth)GetProcAddress(btModule, "Btsdk_StopBluetooth", typeof(PBtsdk_StopBluetooth));
                    Btsdk_StopBluetooth?.Invoke();
                }
                else
                {
                    BTHelper.ChangeRadioState(false);
                }
            }
            finally
            {
                if (btModule != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(btModule);
                }
            }
        }

        /// <summary>
        /// Only resolves the export into DOAF_CreateQRInfo, which is null when the export is
        /// missing; nothing is called here.
        /// </summary>
        public void CreateQcode()
        {
            DOAF_CreateQRInfo = (POAF_CreateQRInfo)GetProcAddress(hModule, "OAF_CreateQRInfo", typeof(POAF_CreateQRInfo));
        }

        /// <summary>
        /// The xmlPath and ip arguments are not forwarded; CommSynergy always receives two empty
        /// arrays.
        /// </summary>
        private int ICDF_SERVER_INIT(byte[] xmlPath, byte[] ip)
        {
            return CommSynergy.ICDF_SERVER_INIT(new byte[0], new byte[0]);
        }

        /// <summary>
        /// Initializes the native ICDF/OAF side with the config file path, the host name and the
        /// log settings. Any exception is logged and returns false.
        /// </summary>
        public bool IntWebsocketServer()
        {
            try
            {
                string xmlPath = AppDomain.CurrentDomain.BaseDirectory + "accessoryservices.xml";
                // Backslashes become forward slashes, so a path such as
                // C:\app\accessoryservices.xml is passed on as C:/app/accessoryservices.xml.
                xmlPath = xmlPath.Replace("\\", "/");
                string hostName = SystemInfoes.GetHostName();
                // The host name is logged only after SensitiveService.FilterSensitive.
                log.Debug("hostname:" + SensitiveService.FilterSensitive(hostName));
                log.Debug("CS_API_ICDF_OAF_Init arg , path:" + xmlPath + ";hostname:" + SensitiveService.FilterSensitive(hostName));
                CS_API_ICDF_OAF_Init(xmlPath, hostName, ConstDefine.LogPath, ConstDefine.LogEnabled);
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("IntWebsocketServer exception:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Only checks that the export exists and returns true if it does; the QR info is not
        /// created here.
        /// </summary>
        public bool OAF_CreateQRInfo()
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "OAF_CreateQRInfo");
            if (funcaddr == IntPtr.Zero)
            {
                int errcode = NativeMethods.GetLastError();
                string errmsg = NativeMethods.GetSysErrMsg(errcode);
                Console.WriteLine("CS_API_Register_OAF_Connect_StateInfo(CS_API_Register_OAF_Connect_StateCallBack" + errmsg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The length sent is that of the byte array from ConvertStrToByte, and the type argument
        /// is always 1. Unlike most wrappers here, success is a native result of exactly 0.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool WebSocketSendMessage(string message, int messageLen, int messageType)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_WebSocketSendMessage");
            if (funcaddr == IntPtr.Zero)
            {
                int errcode = NativeMethods.GetLastError();
                string errmsg = NativeMethods.GetSysErrMsg(errcode);
                Console.WriteLine("CS_API_Register_OAF_Connect_StateInfo(CS_API_Register_OAF_Connect_StateCallBack" + errmsg);
                return false;
            }
            CS_API_WebSocketSendMessageDele func = (CS_API_WebSocketSendMessageDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(CS_API_WebSocketSendMessageDele));
            try
            {
                byte[] data = CommonMethodEx.ConvertStrToByte(message);
                return func(data, data.Length, 1) == 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A positive native result means the server stopped; a missing export or a native
        /// exception gives false.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool StopWebSocket()
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_StopWebSocket");
            if (funcaddr == IntPtr.Zero)
            {
                int errcode = NativeMethods.GetLastError();
                string errmsg = NativeMethods.GetSysErrMsg(errcode);
                Console.WriteLine(errmsg);
                return false;
            }
            CS_API_StopWebSocket func = (CS_API_StopWebSocket)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(CS_API_StopWebSocket));
            try
            {
                return func() > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The native return value is ignored: true means only that the call returned without an
        /// exception, and false means the export was missing or the call threw.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_StartWebSocket(int port, byte[] kd, int o, int l)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_StartWebSocket");
            if (funcaddr == IntPtr.Zero)
            {
                int errcode = NativeMethods.GetLastError();
                string errmsg = NativeMethods.GetSysErrMsg(errcode);
                log.Error("CS_API_StartWebSocket error;msg=" + errmsg);
                return false;
            }
            CS_API_StartWebSocketCallBack func = (CS_API_StartWebSocketCallBack)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(CS_API_StartWebSocketCallBack));
            try
            {
                func(port, kd, o, l);
                log.Info("CS_API_StartWebSocket OK");
                return true;
            }
            catch
            {
                log.Info("CS_API_StartWebSocket crash");
                return false;
            }
        }

        /// <summary>
        /// Keeps the delegate in CSAPIROAFCS so it stays reachable while native code holds it, then
        /// registers it. The method returns false whatever the registration returned.
        /// </summary>
        public bool CS_API_Register_OAF_Connect_StateInfoAPI()
        {
            CSAPIROAFCS = new CS_API_Register_OAF_Connect_StateCallBack(CS_API_Register_OAF_Connect_StateMethond);
            CS_API_Register_OAF_Connect_StateInfo(CSAPIROAFCS);
            return false;
        }

        /// <summary>
        /// A positive native result is success; a missing export prints the system message for the
        /// last error to the console and returns false.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_Register_OAF_Connect_StateInfo(CS_API_Register_OAF_Connect_StateCallBack callBack = null)
        {
            IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_Register_OAF_Connect_State");
            if (funcaddr == IntPtr.Zero)
            {
                int errcode = NativeMethods.GetLastError();
                string errmsg = NativeMethods.GetSysErrMsg(errcode);
                Console.WriteLine("CS_API_Register_OAF_Connect_StateInfo(CS_API_Register_OAF_Connect_StateCallBack" + errmsg);
                return false;
            }
            CS_API_Register_OAF_Connect_StateInfoDele func = (CS_API_Register_OAF_Connect_StateInfoDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(CS_API_Register_OAF_Connect_StateInfoDele));
            try
            {
                return func(callBack) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Native connection-state callback. Each pointer is read as an ANSI string, the values are
        /// logged joined with no separator, and the peer IP is stored in Global.Strpeerip.
        /// </summary>
        private static void CS_API_Register_OAF_Connect_StateMethond(IntPtr localip, IntPtr peerName, IntPtr peerip, IntPtr peerMac, IntPtr preState, IntPtr curState, IntPtr errCode)
        {
            string strLocalIp = Marshal.PtrToStringAnsi(localip);
            string strPeerName = Marshal.PtrToStringAnsi(peerName);
            string strPeerIp = Marshal.PtrToStringAnsi(peerip);
            string strPeerMac = Marshal.PtrToStringAnsi(peerMac);
            string strPreState = Marshal.PtrToStringAnsi(preState);
            string strCurState = Marshal.PtrToStringAnsi(curState);
            string strErrCode = Marshal.PtrToStringAnsi(errCode);
            log.Info("CS_API_Register_OAF_Connect_StateMethond" + strLocalIp + strPeerName + strPeerIp + strPeerMac + strPreState + strCurState + strErrCode);
            Global.Strpeerip = strPeerIp;
            ConnState newState;
            // Matching is exact and case-sensitive, so "Connected" or any unlisted value falls to
            // default and maps to Disconnected.
            switch (strCurState)
            {
                case "connecting":
                    newState = ConnState.Connecting;
                    break;
                case "connected":
                    newState = ConnState.Connected;
                    break;
                case "disconnecting":
                    newState = ConnState.Disconnecting;
                    break;
                case "disconnected":
                case "unknown":
                default:
                    newState = ConnState.Disconnected;
                    break;
            }
            // The message must be sent before ConningState is updated, because it carries the old
            // state as ConnedState next to the new one. Example: with ConningState at Connecting
            // and curState "connected", the message holds Connecting and Connected, and
            // ConningState then becomes Connected. Swapping the two lines would send the same
            // state twice.
            Messenger.Default.Send<ConnectingChangeMessage>(new ConnectingChangeMessage() { ConnedState = ConstDefine.ConningState, ConningState = newState });
            ConstDefine.ConningState = newState;
        }

        /// <summary>
        /// Keeps the callback in phoneInfocb so it stays referenced while native code may call it,
        /// then registers it.
        /// </summary>
        public void phoneInfoInfodll()
        {
            phoneInfocb = new phoneInfoCallBack(phoneInfoMethond);
            phoneInfoInfo(phoneInfocb);
        }

        /// <summary>
        /// Returns true once the native registration call returns; its result is not checked. The
        /// outer catch also covers failures in the lookup or marshalling, so every error path gives
        /// false.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool phoneInfoInfo(phoneInfoCallBack callBack = null)
        {
            try
            {
                IntPtr funcaddr = NativeMethods.GetProcAddress(hModule, "CS_API_RegisterPhoneInfoCallBack");
                if (funcaddr == IntPtr.Zero)
                {
                    return false;
                }
                phoneInfoInfoDele func = (phoneInfoInfoDele)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(phoneInfoInfoDele));
                try
                {
                    func(callBack);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
