/*
 * Bridges the WPF app and the native PCOVM.dll for nearby file sharing: a single instance
 * registers managed callbacks with the library, then starts it. A send runs in this order:
 * startConnectBleDev stores the chosen BLE address, StartSendFile (or SetSendFile) stores the file
 * selection, and StartSendFile asks the library to connect. The library answers through
 * WebSocketCallBackAsync, which starts a WebSocket file server or, for a receive, a WebSocket
 * client. The static OvmConstant.bTransfering flag admits one transfer at a time, and
 * ClosePCOVMConnect clears it. Library events such as BLE discovery, status and P2P conflicts are
 * forwarded to the receiver set by registerIOShareSendFileCallback.
 */
using log4net.Config;
using ovmWebSocketService;
using Slogan.View;
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using Slogan.View.View_OS13._1;
using OShare;
using OShare_WPF;
using System.Security.Policy;

namespace OShare_WPF
{
    /// <summary>
    /// Deriving from LogUtils makes its static d/v/i/w/e helpers callable unqualified here and in
    /// nested types; the constructor also passes this instance to OShareContentUserCtrl as a
    /// callback.
    /// </summary>
    class OShareServerManager : OShare.LogUtils , IOShareSendFileCallback3
    {
        private const string TAG = "OShareServerManager";
        public const int p2pStatus_None = 0;
        public const int p2pStatus_Scan = 1;
        public const int p2pStatus_Other = 2;
        /// <summary>
        /// dllAppType_Main is the app type getInstance passes to initOVMSdk.
        /// </summary>
        public const int dllAppType_Main = 1;
        public const int dllAppType_Ovm = 2;

        /// <summary>
        /// Logs through the inherited static d and joins the four values with no separators, so
        /// blemac "AA" and name "Pen" log as "onReceiveBleDevInfo:AAPen..." with LogUtils' OShare_
        /// prefix in front.
        /// </summary>
        public struct IOvmServerCallback
        {
            private const string TAG = "IOvmServerCallback";

            public void onReceiveBleDevInfo(string blemac, string devicename, string companyid, string deviceid)
            {
                d(TAG, "onReceiveBleDevInfo:" + blemac + devicename + companyid + deviceid);
            }
        };

        /// <summary>
        /// Single shared instance, created on the first getInstance call.
        /// </summary>
        private static OShareServerManager mInstance;

        /// <summary>
        /// UI-side receiver for forwarded events; every forwarding method and RefuseP2pSend
        /// dereference it, so registerIOShareSendFileCallback must run before the library raises
        /// events.
        /// </summary>
        private IOShareSendFileCallback mIOShareSendFileCallback;
        /// <summary>
        /// Each delegate handed to PCOVM.dll is kept in an instance field so it stays reachable; if
        /// the garbage collector reclaimed one while native code still held its function pointer,
        /// the next callback through it would fail.
        /// </summary>
        private DllcallBack mycall;
        private DllCommonCallback mycommoncallback;
        private WsEventCallback wsCallback;
        private IReceiveBleDevInfoCallback mIReceiveBleDevInfoCallback;
        private ITaskInfoCallback mITaskInfoCallback;
        private IGattWriteJsonCallback mIGattWriteJsonCallback;
        private SendP2pConflictCallback mSendP2pConflictCallback;
        /// <summary>
        /// BLE address recorded by startConnectBleDev and passed to the library by StartSendFile;
        /// it is null until a device is chosen.
        /// </summary>
        private string selectBleMac;
        /// <summary>
        /// Current file selection, set by StartSendFile or SetSendFile; a type-0 task dereferences
        /// it, so one of them must run first.
        /// </summary>
        SendFileClass sendFilesInfo;
        public static log4net.ILog log = log4net.LogManager.GetLogger(typeof(OShareServerManager));

        /// <summary>
        /// Cdecl delegates whose string arguments are marshaled as ANSI text; each shape must match
        /// what PCOVM.dll calls, or the arguments are read wrongly.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void DllcallBack(string message);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void DllCommonCallback(string eventname, int state, int errorcode, string info);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void WsEventCallback(int FileTaskActionType, string Protolcontent);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void IReceiveBleDevInfoCallback(string blemac, string devicename, string companyid, string deviceType, string deviceid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void ITaskInfoCallback(string taskinfojson);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void IGattWriteJsonCallback(string writejson);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void SendP2pConflictCallback();
        /// <summary>
        /// Registers seven handlers with PCOVM.dll and hands itself to OShareContentUserCtrl;
        /// getInstance calls initOVMSdk only after this constructor returns, so the handlers are in
        /// place when the SDK starts.
        /// </summary>
        public OShareServerManager()
        {
            mycall = OnDllMessage;
            registerLogCallback(mycall);
            mIReceiveBleDevInfoCallback = onReceiveBleDevInfo;
            mycommoncallback = OnCommonCallback;
            registerCommonCallback(mycommoncallback);
            wsCallback = WebSocketCallBackAsync;
            setWsEventCallback(wsCallback);
            registerReceiveBleDevInfoCallback(mIReceiveBleDevInfoCallback);
            mITaskInfoCallback = onMessageTaskInfo;
            registerTaskInfoCallback(mITaskInfoCallback);
            mIGattWriteJsonCallback = onMessageWriteJson;
            registerGattWriteJsonCallback(mIGattWriteJsonCallback);
            mSendP2pConflictCallback = onSendP2PConflictCallback;
            registerSendP2pConflictCallback(mSendP2pConflictCallback);
            Slogan.View.View_OS13._1.OShareContentUserCtrl.registerCallback(this);
        }

        /// <summary>
        /// Entry points of PCOVM.dll; those declared without a CharSet marshal their string
        /// arguments as ANSI, the C# default.
        /// </summary>
        [DllImport("PCOVM.dll", ExactSpelling = false, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void registerReceiveBleDevInfoCallback(IReceiveBleDevInfoCallback pfun);

        [DllImport("PCOVM.dll", ExactSpelling = false, SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int registerLogCallback(DllcallBack pfun);

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void initOVMSdk(string filePath, int maxLogSize, int appType);

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void uninitOVMSdk(int appType);

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void notifyWebsocketStatusBegin();

        [DllImport("PCOVM.dll", CharSet = CharSet.Unicode, ExactSpelling = false, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int registerCommonCallback(DllCommonCallback pfun);

        [DllImport("PCOVM.dll", CharSet = CharSet.Unicode, ExactSpelling = false, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int setWsEventCallback(WsEventCallback wsCallback);

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void registerTaskInfoCallback(ITaskInfoCallback pfun);

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void registerSendP2pConflictCallback(SendP2pConflictCallback pfun);

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void initWifiDirectAndWriteToRemote();

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void acceptSendConflictContinue();

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void rejectSendConflictContinue();

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void stopWiFiDirect();

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void registerGattWriteJsonCallback(IGattWriteJsonCallback pfun);

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setSendFileCachePath(string thumbnailPath, string zipPath);

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void startWindowsBleScan();

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void stopWindowsBleScan();

        [DllImport("PCOVM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void onConnectBleDev(string blemac);

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setRemoteDeviceStatus(int p2pStatus, string sRemoteId);

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int checkNeedCloseWifi();

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void startAdvertise();

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void stopAdvertise();

        [DllImport("PCOVM.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setDeviceId(string local, string remote);

        /// <summary>
        /// Creates the instance and starts the SDK on the first call only; later calls return the
        /// same object without initialising again.
        /// </summary>
        public static OShareServerManager getInstance()
        {
            if (mInstance == null)
            {
                mInstance = new OShareServerManager();
                // 50 * 1024 * 1024 = 52,428,800 is passed as maxLogSize, with app type 1 (main),
                // and the SDK log file goes under c:\Logs.
                initOVMSdk("c:\\Logs\\ovmSdkLog.txt", 50 * 1024 * 1024, dllAppType_Main);
                log.Info("initOVMSdk..." + dllAppType_Main);
            }

            return mInstance;
        }

        /// <summary>
        /// Tells the library to reject the pending P2P send conflict before informing the UI
        /// receiver, so the UI is notified only after the rejection has been issued.
        /// </summary>
        public void RefuseP2pSend()
        {
            log.Info("  rejectSendConflictContinue");
            rejectSendConflictContinue();

            mIOShareSendFileCallback.onRefuseP2Psend();
        }

        /// <summary>
        /// Forwards library status events unchanged on the thread the library calls from; unlike
        /// onSendP2PConflictCallback, no dispatcher is used.
        /// </summary>
        private void OnCommonCallback(string commonEvent, int status, int errcode, string simpleContent)
        {
            mIOShareSendFileCallback.OnOvmCommon(commonEvent, status, errcode, simpleContent);
        }

        #region protoFromServer ws
        /// <summary>
        /// Handles a task pushed by the library: the content is made of '~'-separated fields, and
        /// FileTaskActionType picks the action. Type 0 (send) expects clientName~port~taskId, e.g.
        /// "PC1~8080~t42" configures the WebSocket file server and starts it on port 8080 for task
        /// t42. Type 2 (receive) reads the address from field 1 and the port from field 2, and
        /// types 1 and 3 start nothing.
        /// </summary>
        public void WebSocketCallBackAsync(int FileTaskActionType, string Protolcontent)
        {
            // One transfer at a time: the flag is set before parsing and stays set whatever the
            // action type or field count, until ClosePCOVMConnect clears it, and calls in between
            // return here.
            if (OvmConstant.bTransfering == true)
            {
                log.Debug("bTransfering=true now, exit");
                return;
            }

            OvmConstant.bTransfering = true;
            log.Debug("set bTransfering=true");

            // Content with no '~' gives a single field, so the length check below skips every
            // action while the flag stays set.
            string[] sp = Protolcontent.Split(Convert.ToChar("~"));
            log.Debug("开始启动文件传输服务.  WebSocketCallBack:Protolcontent: " + Protolcontent);

            if ((sp != null) && (sp.Length > 1))
            {
                if (FileTaskActionType == 0)    //缓存文件
                {
                    string clientName = sp[0];
                    WebSocketServer.getInstance().setPCName(clientName);
                    // Type 0 needs a numeric field 1 and a field 2 to exist, or int.Parse or the
                    // index throws.
                    int port = int.Parse(sp[1]);
                    string taskId = sp[2];
                    WebSocketServer.getInstance().setTaskId(taskId);

                    // The count and size come from the selection stored earlier, not from the
                    // message, so sendFilesInfo must be non-null here.
                    int num = sendFilesInfo.filesNum;
                    WebSocketServer.getInstance().setFileNums(num);
                    long totalSize = sendFilesInfo.totalSize;
                    WebSocketServer.getInstance().setFileSize(totalSize);

                    // The zip name is the current Unix time in seconds: cachePath C:\cache at time
                    // 1000 gives C:\cache\1000.zip.
                    string zipfilePath = sendFilesInfo.cachePath + "\\" + new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds().ToString() + ".zip";
                    WebSocketServer.getInstance().setZipPath(zipfilePath);

                    // Empty entries are skipped, so "a||b|" yields the list [a, b]. filesNum and
                    // totalSize above are passed on as given and are not recounted from this list.
                    string filePath = sendFilesInfo.filePaths;  //path1|path2|path3...
                    string[] filePathSplit = filePath.Split('|');
                    ArrayList list = new ArrayList();
                    log.Debug("filePath start:" + filePath);
                    for (int j = 0; j < filePathSplit.Length; j++)
                    {
                        log.Debug("WebSocketCallBack:filePathSplit data: " + filePathSplit[j]);
                        if (String.IsNullOrEmpty(filePathSplit[j]))
                            continue;
                        list.Add(filePathSplit[j]);
                    }
                    WebSocketServer.getInstance().setSendArrayList(list);

                    log.Debug("start File Service (Web Socket) ...");
                    WebSocketServer.getInstance().startServerAsync(port, taskId);

                }
                else if (FileTaskActionType == 1)   //开始发送
                {
                }
                else if (FileTaskActionType == 2)   //mac
                {
                    // Receive: field 1 is the sender's address and field 2 its port, which must be
                    // numeric; field 0 is not read.
                    string ipaddress = sp[1];
                    int port = int.Parse(sp[2]);
                    // Received files are saved to this directory, or to a receiver folder in the
                    // user profile when its drive is missing; the folder is created on first use.
                    string DestinationDir = "D:\\receiver"; //覆盖保存到路径
                    if (!Directory.Exists(Path.GetPathRoot(DestinationDir)))
                        DestinationDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "receiver");
                    if (!Directory.Exists(DestinationDir))
                    {
                        Directory.CreateDirectory(DestinationDir); //新建文件目录
                        log.Debug("CreateDirectory:" + DestinationDir);
                    }

                    HttpDownloadManager.getInstance().setSaveFilePath(DestinationDir);
                    // StartReceiverServer is async and not awaited, so this callback returns while
                    // the client connects, and any exception stays in the discarded task.
                    StartReceiverServer(ipaddress, port);

                }
                else if (FileTaskActionType == 3)
                {
                    log.Error("stop receive");
                }
            }
        }

        /// <summary>
        /// Same flag guard, parsing and actions as WebSocketCallBackAsync, except that the content
        /// and action type are read at run time from the dynamic object's content and actionType
        /// members.
        /// </summary>
        private void startSendService(dynamic oj)
        {
            if (OvmConstant.bTransfering == true)
            {
                log.Debug("bTransfering=true now, exit");
                return;
            }

            OvmConstant.bTransfering = true;
            log.Debug("set bTransfering=true");

            string Protolcontent = oj?.content;
            int FileTaskActionType = oj?.actionType;

            string[] sp = Protolcontent.Split(Convert.ToChar("~"));
            log.Debug("开始启动文件传输服务.  WebSocketCallBack:Protolcontent: " + Protolcontent);

            if ((sp != null) && (sp.Length > 1))
            {
                if (FileTaskActionType == 0)    //缓存文件
                {
                    string clientName = sp[0];
                    WebSocketServer.getInstance().setPCName(clientName);
                    int port = int.Parse(sp[1]);
                    string taskId = sp[2];
                    WebSocketServer.getInstance().setTaskId(taskId);

                    int num = sendFilesInfo.filesNum;
                    WebSocketServer.getInstance().setFileNums(num);
                    long totalSize = sendFilesInfo.totalSize;
                    WebSocketServer.getInstance().setFileSize(totalSize);

                    string zipfilePath = sendFilesInfo.cachePath + "\\" + new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds().ToString() + ".zip";
                    WebSocketServer.getInstance().setZipPath(zipfilePath);

                    string filePath = sendFilesInfo.filePaths;  //path1|path2|path3...
                    string[] filePathSplit = filePath.Split('|');
                    ArrayList list = new ArrayList();
                    log.Debug("filePath start:" + filePath);
                    for (int j = 0; j < filePathSplit.Length; j++)
                    {
                        log.Debug("WebSocketCallBack:filePathSplit data: " + filePathSplit[j]);
                        if (String.IsNullOrEmpty(filePathSplit[j]))
                            continue;
                        list.Add(filePathSplit[j]);
                    }
                    WebSocketServer.getInstance().setSendArrayList(list);

                    log.Debug("start File Service (Web Socket) ...");
                    WebSocketServer.getInstance().startServerAsync(port, taskId);

                }
                else if (FileTaskActionType == 1)   //开始发送
                {
                }
                else if (FileTaskActionType == 2)   //mac
                {
                    string ipaddress = sp[1];
                    int port = int.Parse(sp[2]);
                    // Same receive-folder choice as in WebSocketCallBackAsync: D:\receiver when
                    // drive D exists, otherwise a receiver folder in the user profile.
                    string DestinationDir = "D:\\receiver"; //覆盖保存到路径
                    if (!Directory.Exists(Path.GetPathRoot(DestinationDir)))
                        DestinationDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "receiver");
                    if (!Directory.Exists(DestinationDir))
                    {
                        Directory.CreateDirectory(DestinationDir); //新建文件目录
                        log.Debug("CreateDirectory:" + DestinationDir);
                    }

                    HttpDownloadManager.getInstance().setSaveFilePath(DestinationDir);
                    StartReceiverServer(ipaddress, port);

                }
                else if (FileTaskActionType == 3)
                {
                    log.Error("stop receive");
                }
            }
        }


        /// <summary>
        /// Connects the WebSocket client to the sender at ip:port; neither caller awaits the
        /// returned task.
        /// </summary>
        private async Task StartReceiverServer(string ip, int port)
        {
            log.Debug("start receive Server ip=" + ip + ";port=" + port);
            await WebSocketClient.getInstance().startServerAsync(ip, port);
        }

        #endregion
        /// <summary>
        /// A later call replaces the previous receiver; there is only one at a time.
        /// </summary>
        public void registerIOShareSendFileCallback(IOShareSendFileCallback callback)
        {
            mIOShareSendFileCallback = callback;
        }

        /// <summary>
        /// Only records the address; the BLE connection starts later in StartSendFile, so this must
        /// be called before it.
        /// </summary>
        public void startConnectBleDev(string blemac)
        {
            log.Debug("startConnectBleDev!");
            selectBleMac = blemac;

        }

        /// <summary>
        /// Stores the selection before asking the library to connect, because the library's later
        /// type-0 callback reads it; passes null if startConnectBleDev was never called.
        /// </summary>
        public void StartSendFile(SendFileClass sf)
        {
            sendFilesInfo = sf;
            onConnectBleDev(selectBleMac);
        }

        /// <summary>
        /// Ends a transfer by clearing the flag so that the next library task is accepted. It stops
        /// WiFi Direct only when checkNeedCloseWifi returns 1; any other value is just logged.
        /// </summary>
        public static void ClosePCOVMConnect()
        {
            log.Debug("enter ClosePCOVMConnect");
            OvmConstant.bTransfering = false;
            int ret = checkNeedCloseWifi();
            if (ret == 1)
            {
                stopWiFiDirect();
                log.Info("stopWiFiDirect");
            }
            else
            {
                log.Debug("don't need close wifidirect;ret = " + ret);
            }
        }

        /// <summary>
        /// Target of the library's log callback; its body is empty, so those messages are dropped.
        /// </summary>
        public static void OnDllMessage(string message)
        {

        }

        /// <summary>
        /// Forwards each discovered BLE device, with all five values unchanged, to the UI receiver
        /// on the library's calling thread.
        /// </summary>
        public void onReceiveBleDevInfo(string blemac, string devicename, string companyid, string deviceType, string deviceid)
        {
            mIOShareSendFileCallback.onReceiveBleDevInfo(blemac, devicename, companyid, deviceType, deviceid);
        }

        /// <summary>
        /// Task info and GATT write JSON are only logged; nothing else acts on them.
        /// </summary>
        public void onMessageTaskInfo(string taskinfojson)
        {
            log.Debug("onMessageTaskInfo" + taskinfojson);
        }

        public void onMessageWriteJson(string writejson)
        {
            log.Debug("onMessageWriteJson" + writejson);
        }

        /// <summary>
        /// Dispatcher.Invoke runs the UI handler on the WPF UI thread and is synchronous, so the
        /// library's calling thread waits until the handler returns.
        /// </summary>
        public void onSendP2PConflictCallback()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                mIOShareSendFileCallback.onSendP2PConflictCallback();
            });
        }

        /// <summary>
        /// Explicit IOShareSendFileCallback3 member; it only stores the selection and, unlike
        /// StartSendFile, starts no BLE connection.
        /// </summary>
        void IOShareSendFileCallback3.SetSendFile(SendFileClass sf)
        {
            sendFilesInfo = sf;
        }
    }

    /// <summary>
    /// File selection for one send, read by the type-0 branch when the library starts a send task.
    /// </summary>
    public class SendFileClass
    {
        /// <summary>
        /// Paths joined by '|', which no file name holds, such as "a|b".
        /// </summary>
        public string filePaths { get; set; }   //平铺的文件列表
        /// <summary>
        /// Directory for the generated zip; a backslash and the file name are appended to it.
        /// </summary>
        public string cachePath { get; set; }   //缓存文件生成路径
        public long totalSize { get; set; }     //文件总大小
        public int filesNum { get; set; }       //文件总数
    }
}
