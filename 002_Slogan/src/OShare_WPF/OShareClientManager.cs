/*
 * Provides one shared manager that links a native file-sharing library to managed code.
 * Constructing it registers two managed delegates with the native library. One forwards native log
 * text to LogUtils. The other is invoked when the native side reports a P2P conflict. The conflict
 * is relayed to the most recently registered IOShareReceiveFileCallback, or dropped if none is
 * set. The other imports let callers start or stop advertising, join a group by MAC string, and
 * accept or reject a conflict.
 */
using OShare;
using System.Runtime.InteropServices;

namespace OShare_WPF
{
    public class OShareClientManager
    {
        private const string TAG = "OShareClientManager";

        /// <summary>
        /// Created on the first getInstance call and returned by every later one.
        /// </summary>
        private static OShareClientManager mInstance;

        private IOShareReceiveFileCallback mIOShareReceiveFileCallback;

        /// <summary>
        /// Delegates are kept in fields so they stay reachable as long as this manager does; the
        /// native side holds only a function pointer, which would dangle if the delegate were
        /// collected.
        /// </summary>
        private DllcallBack mycall;

        private IReceiveFileP2PConfilctCallback mIReceiveFileP2PConfilctCallback;

        // C#与Native C++交互操作库请参考MSDN说明：
        // https://docs.microsoft.com/zh-cn/dotnet/standard/native-interop/ 
        // https://docs.microsoft.com/en-us/dotnet/standard/native-interop/type-marshaling#default-marshaling-for-strings

        ///////////////////////////////////////////////////////
        //////重要的DLL交互函数

        //注册日志回调函数
        [DllImport("PCOVM.dll", EntryPoint = "registerLogCallback", CharSet = CharSet.Unicode,
            SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int registerLogCallback([MarshalAs(UnmanagedType.FunctionPtr)] DllcallBack pfun);

        [DllImport("PCOVM.dll", EntryPoint = "acceptRecvConflictContinue",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void acceptRecvConflictContinue();

        [DllImport("PCOVM.dll", EntryPoint = "rejectRecvConflictContinue",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void rejectRecvConflictContinue();

        [DllImport("PCOVM.dll", EntryPoint = "registerRecvFileP2PConflictCallback",
            CallingConvention = CallingConvention.Cdecl)]
        //C# 主动调用C++函数，先注入C#实现的回调函数
        //只有在C#主动调用的函数需要进行Marshal封送支持，
        //如果是C++反向调用，那么不需要进行反向的Marshal封送支持
        public static extern void registerRecvP2PConfilctCallback([MarshalAs(UnmanagedType.FunctionPtr)]
            IReceiveFileP2PConfilctCallback callback);

        [DllImport("PCOVM.dll", EntryPoint = "startAdvertise", CallingConvention = CallingConvention.Cdecl)]
        public static extern void startAdvertise();

        [DllImport("PCOVM.dll", EntryPoint = "stopAdvertise", CallingConvention = CallingConvention.Cdecl)]
        public static extern void stopAdvertise();

        [DllImport("PCOVM.dll", EntryPoint = "joinP2pGroup", CallingConvention = CallingConvention.Cdecl)]
        public static extern void joinP2pGroup(string p2pMac);

        /// <summary>
        /// Each construction registers both callbacks with the native library; going through
        /// getInstance keeps this to a single registration for the shared instance.
        /// </summary>
        public OShareClientManager()
        {
            mycall = new DllcallBack(OnDllMessage);
            registerLogCallback(mycall);

            mIReceiveFileP2PConfilctCallback = new IReceiveFileP2PConfilctCallback(onRecvP2PConflict);
            ovmWebSocketService.OvmConstant.logCommon.Debug("registerRecvP2PConfilctCallback");
            registerRecvP2PConfilctCallback(mIReceiveFileP2PConfilctCallback);
        }

        /// <summary>
        /// Only one receiver is kept: a later call replaces the earlier one, and passing null stops
        /// conflict relaying.
        /// </summary>
        public void registerIOShareReceFileCallback(IOShareReceiveFileCallback callback)
        {
            mIOShareReceiveFileCallback = callback;
        }

        /// <summary>
        /// Lazy creation: the first call builds the manager and performs the native registrations.
        /// </summary>
        public static OShareClientManager getInstance()
        {
            if (mInstance == null)
            {
                mInstance = new OShareClientManager();
            }
            return mInstance;
        }

        /// <summary>
        /// Zero means success, and each failure has its own negative value.
        /// </summary>
        public enum ErrCode_t
        {
            ERR_SUCCESSED = 0, // 方法调用成功
            ERRO_ADVERTISE_FAILED = -1, // 创建群组失败
            ERRO_P2P_JOIN_FAILED = -2, // 加入群组失败
            ERRO_WEBSOCKET_CONNECT_FAILED = -3, // 连接服务器失败
            ERRO_FILE_DOWNLOAD__FAILED = -4 // 文件下载失败
        };

        //注册要调用的C#函数，C#主动调用C++函数时候封送
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        //[template * pfun]必须是指针函数
        public delegate void DllcallBack(string message);

        /// <summary>
        /// Static so the delegate needs no instance; the native const char* arrives as a managed
        /// string marshalled with the delegate's ANSI setting.
        /// </summary>
        public static void OnDllMessage(string message) // 注意message参数 (C/C++端 const char*)
        {
            LogUtils.d("OShare_dll", message);
        }

        /// <summary>
        /// All fields are private and the struct has no constructor or setters. Its only managed
        /// output is ToString, which joins the six fields as comma-separated "name: value" pairs.
        /// </summary>
        public struct FileInfo
        {
            private int taskId;
            private string fileName;
            private long size;
            private string tumbnailPath;
            private string senderName;
            private string fileType;

            public override string ToString()
            {
                return "taskId: " + this.taskId + ", fileName: " + this.fileName
                    + ", size: " + this.size + ", tumbnailPath: " + this.tumbnailPath
                    + ", senderName: " + this.senderName + ", fileType: " + this.fileType;
            }
        }

        //注册p2p组队冲突回调
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void IReceiveFileP2PConfilctCallback(string deviceName, string deviceId);

        //回调函数接口：收到对方冲突，选择操作
        public void onRecvP2PConflict(string deviceName, string deviceId)
        {
            // A conflict reported before any receiver is registered is ignored. This path then
            // calls neither acceptRecvConflictContinue nor rejectRecvConflictContinue.
            if (mIOShareReceiveFileCallback != null)
            {
                mIOShareReceiveFileCallback.onRecvP2PConflict(deviceName, deviceId);
            }
        }
    };
}
