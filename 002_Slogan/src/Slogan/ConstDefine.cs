/*
 * Holds the application's process-wide state as static members, along with the helpers that read
 * or change it: account login and token renewal, connection and call state, device and PC
 * capability checks, region-based service addresses, and small image, window and audio utilities.
 * Most fields are plain globals set elsewhere. A few properties log their changes or pass them on,
 * such as ConningState broadcasting a drop-state message and oafPeerDevName recording each phone
 * name. Login runs through GetUserInfo, which asks the native library for the account, stores it
 * in CurrentUser and posts UI messages; RefershConnectToken and TokenInvalidCallBack renew
 * SessionId and rewrite the encrypted cookie file. Calls are tracked in a locked list through
 * UpdateCallStack and GetCurrentCall.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Dll;
using Slogan.Entity.Message;
using Slogan.Model;
using Slogan.Model.JsonMedol;
using Slogan.Model.Notice;
using SetUp.Models;
using Slogan.View;
using Slogan.View.ViewControl;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Slogan
{
    //本app的所有全局变量
    public class ConstDefine
    {
	    /// <summary>
	    /// One logger shared by every static member; the property setters below use it to trace old
	    /// and new values.
	    /// </summary>
	    protected static ILog log = LogManager.GetLogger(typeof(ConstDefine));
	    
	    /// <summary>
	    /// Token used by renewAccessToken and Logout; a successful renewal replaces it with the
	    /// returned access token, and GetUserInfo overwrites it with its sessionId argument.
	    /// </summary>
	    public static string SessionId { get; set; } = string.Empty;

	    /// <summary>
	    /// GetUserInfo replaces this with CurrentUser.SsoId when that is non-empty, and
	    /// TokenInvalidCallBack passes it to the next GetUserInfo.
	    /// </summary>
	    public static string ssoId { get; set; } = string.Empty;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static DateTime? _tokenExpires;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static DateTime? _firstLoginDateTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static DateTime? _expiresDateTime;

        /// <summary>
        /// Set to 29 minutes after each successful renewal. RefershConnectToken renews once this is
        /// less than five minutes away; while it is null no renewal is attempted.
        /// </summary>
        public static DateTime? TokenExpires
        {
            get { return _tokenExpires; }
            set { _tokenExpires = value; }
        }

        public static DateTime? FirstLoginDateTime
        {
            get { return _firstLoginDateTime; }
            set { _firstLoginDateTime = value; }
        }

        public static DateTime? ExpiresDateTime
        {
            get { return _expiresDateTime; }
            set { _expiresDateTime = value; }
        }

        /// <summary>
        /// Default domain that TokenInvalidCallBack passes to GetUserInfo after renewing the token.
        /// </summary>
        public static string domain { get; set; } = "auth.service.example";

        private static bool isHardDecode = false;

        private static bool _isEnabledWindowCorner = true;

        /// <summary>
        /// The setter logs and stores only when the value differs, so assigning the current value
        /// again is silent.
        /// </summary>
        public static bool IsHardDecode
        {
            get { return isHardDecode; }
            set
            {
                if (isHardDecode != value)
                {
                    log.Debug(string.Format("{0}:[{1}]->[{2}]", "IsHardDecode", IsHardDecode, value));
                    isHardDecode = value;
                }
            }
        }

        /// <summary>
        /// The setter logs and stores even when the value is unchanged, then copies it into
        /// WindowUIHelper.IsEnabledSetFormRoundRect and
        /// SetCornerForWindowAttribute.IsGlobalEnabledCorner so all three stay equal. Setting
        /// either helper directly would leave this property out of step.
        /// </summary>
        public static bool IsEnabledWindowCorner
        {
            get { return _isEnabledWindowCorner; }
            set
            {
                log.Debug(string.Format("[UI], {0} changed, {1} -> {2}, set {3}.{4}, set {5}.{6}", "IsEnabledWindowCorner", _isEnabledWindowCorner, value, "WindowUIHelper", "IsEnabledSetFormRoundRect", "SetCornerForWindowAttribute", "IsGlobalEnabledCorner"));
                _isEnabledWindowCorner = value;
                WindowUIHelper.IsEnabledSetFormRoundRect = value;
                SetCornerForWindowAttribute.IsGlobalEnabledCorner = value;
            }
        }

        /// <summary>
        /// These three constants feed request signing in renewAccessToken and Logout: appKey goes
        /// into the query and the signed string, accessKey into a header, and accessSecret only
        /// into the hashed string.
        /// </summary>
        public const string appKey = "<APP_KEY>";

        public const string accessKey = "<ACCESS_KEY>";

        public const string accessSecret = "<ACCESS_SECRET>";

        private static string _Vision;

        /// <summary>
        /// While _Vision is null or empty, the getter reads DisplayVersion from the local-machine
        /// uninstall key whose name is built from ExeName, so changing ExeName changes where the
        /// version is looked up. The value is sent as the version header of the renew and logout
        /// requests.
        /// </summary>
        public static string Vision
        {
            get
            {
                if (string.IsNullOrEmpty(_Vision))
                {
                    RegDomain regDomain = RegDomain.LocalMachine;
                    string subKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + ExeName + "\\";
                    Register register = new Register();
                    register.SubKey = subKey;
                    register.Domain = regDomain;
                    return register.ReadRegeditKey("DisplayVersion").ToString();
                }
                return _Vision;
            }
        }

        public static bool IsNewUIBC;

        public static int PairType = 4;//默认设置为4

        /// <summary>
        /// Read from the "VerArea" app setting, or 0 when it is missing or empty. short.Parse
        /// throws on non-numeric text, and because this is a static initializer, that failure
        /// appears as a TypeInitializationException on the first use of ConstDefine.
        /// RefershConnectToken renews only when this is 0.
        /// </summary>
        public static short VerArea = string.IsNullOrEmpty(ConfigurationManager.AppSettings["VerArea"]) ? (short)0 : short.Parse(ConfigurationManager.AppSettings["VerArea"]);

        /// <summary>
        /// The areas that VerArea names: 0 is the version with the account login, 1 the one without
        /// the browser login.
        /// </summary>
        public enum AREA_TYPE
        {
            EU = 2
        }

        /// <summary>
        /// The "INSTANCE" application setting (0 when unset): 1 lists the mirroring windows in the
        /// taskbar.
        /// </summary>
        public static int INSTANCE = string.IsNullOrEmpty(ConfigurationManager.AppSettings["INSTANCE"]) ? 0 : int.Parse(ConfigurationManager.AppSettings["INSTANCE"]);

        /// <summary>
        /// Message token of the native bridge's diagnostic texts (shown by the test panel).
        /// </summary>
        public const string ShowONetMsg = "ShowONetMsg";

        /// <summary>
        /// The name the drag logs give the saved window position.
        /// </summary>
        public const string VarNameDragOldLeft = "DragOldLeft";

        /// <summary>
        /// Set while a file preview sent from the cast window is being opened.
        /// </summary>
        public static bool isOperationCastcasePhoneSend;

        /// <summary>
        /// The title of a mirroring window that shows no single app: the phone's name.
        /// </summary>
        public static string AppName => oafPeerDevName;

        /// <summary>
        /// True when the phone's brand (Global.PhoneModel, from its brand info) is realme.
        /// </summary>
        public static bool IsRealmePhone => "realme".Equals(Commonlib.Global.PhoneModel, StringComparison.OrdinalIgnoreCase);

        public static bool ConnectByQR = false;//当前是否通过二维码连接

        public static DateTime? lastCheckTime;

        public static DateTime? lastMessageTime;

        public static DateTime StartConnectTime = DateTime.Now;//开始点对点连接的时间

        public static List<DisplayInfo> DisplayIds;

		public static NotifyLevel CurrentLevel;
        
		public static bool DragFailed;

		public static Commonlib.Navigationbar_state objXNState;
  
		public static DragFileInfo CurrentFile;

        public static CAppInfo CurrentAppInfo;

        public static bool IsCanDrog;

        public static string paths;
        /// <summary>
        /// Replaced or partly updated by GetUserInfo; IsUserLogin requires it to be non-null and
        /// Valid.
        /// </summary>
        public static CurrentUserInfo CurrentUser { get; set; }

        public static oafDevInfo CurrentDeviceInfo;

        public static oafPeerInfo_t CurrentpDevice;

        public static int CurrentOafType;

        public static int TypeBeforeLogout = 0;

        /// <summary>
        /// False when no user is stored or the stored user is marked invalid; RefershConnectToken
        /// then skips renewal.
        /// </summary>
        public static bool IsUserLogin => CurrentUser != null && CurrentUser.Valid;
        
        // 检查app更新的域名 
        public static string UpdateDomain { get; set; }
        /// <summary>
        /// Filled together with UpdateDomain by GetUpdateUrlNew and GetQrNew. When it comes from
        /// the region lookup it ends in "?param={0}", a format string with a single placeholder.
        /// </summary>
        public static string QrNewUrl { get; set; }

        public static bool DontWait { get; set; }

        
        /// <summary>
        /// Backing field of ConningState. Writing it directly skips both the log line and the
        /// drop-state broadcast.
        /// </summary>
        private static ConnState conningState;

        /// <summary>
        /// Flags for AnimateWindow. SetAnimateWindow passes raw sums of them, e.g. 262154 =
        /// AW_SLIDE + AW_VER_NEGATIVE + AW_HOR_NEGATIVE (262144 + 8 + 2).
        /// </summary>
        private const int AW_HOR_POSITIVE = 1;

        private const int AW_HOR_NEGATIVE = 2;

        private const int AW_VER_POSITIVE = 4;

        private const int AW_VER_NEGATIVE = 8;

        private const int AW_CENTER = 16;

        private const int AW_HIDE = 65536;

        private const int AW_ACTIVATE = 131072;

        private const int AW_SLIDE = 262144;

        private const int AW_BLEND = 524288;

        /// <summary>
        /// CheckIsMultiWindow returns false while this is 1; the default 2 lets the API level
        /// decide.
        /// </summary>
        public static int MulityScreenType { get; set; } = 2;

        public static int CustomerPort { get; set; }

        /// <summary>
        /// -1 until the first assignment through OAFPairType, which logs every change.
        /// </summary>
        private static int _oafPairType = -1;

        public static int AppId { get; set; }

        public static readonly int RelayVDResolution = 11521728;

        public static int TestVDResolution;

        public static int TestWinSize;

        public static PhoneCallHelper PhoneCallHelper = new PhoneCallHelper();

        /// <summary>
        /// IsLowerMachine treats 1 and 2 as low-end, so with the default 2 it returns true for any
        /// device type; Only720Machine checks 1.
        /// </summary>
        public static int DeviceCodecType { get; set; } = 2;

        public static PhoneState oldRingState = PhoneState.DEFAULT;

        public static string ClientVersion = "";

        public static int PhoneCallingType;

        public static bool isSwitchUsingPhone;

        public static bool isSwitchBtnToast;

        public static string Call_App_Name = string.Empty;

        public static int audio_mode;

        public static bool isHangup;

        public static bool isIgnore;

        public static bool isEndPhone;

        public static string Phone_Model = "";

        public static string Phone_Pc_Channel = "";

        public static bool ReciveFileFormPhone;

        public static bool SendFileToPhone;

        public static bool DragFileFromPhone;

        public static bool IsSupportDFM;

        public static string strShareDir = "storage/emulated/0/DfmDemo/tt.docx";

        public static bool UseNewInput;

        public static bool AutoReconnectStart;

        public static bool DisconnectFromPC;

        public static List<SubPortraitWindow> subPortraitWindowslist = new List<SubPortraitWindow>();

        /// <summary>
        /// Initialized before the static constructor body runs, because field initializers run
        /// first; that is what lets the constructor add its two ports.
        /// </summary>
        public static List<PortDefineClass> PortList = new List<PortDefineClass>();

        public static string SessionCode = "";

        public static string PlaySessionCode = "";

        public static string PhoneSessionCode = "";

        /// <summary>
        /// Read as a packed number whose last four decimal digits are the client level, e.g. 21310
        /// gives 1310. 0 means unknown, and IsApiLevelLowerThanTarget then reports lower.
        /// </summary>
        public static long ApiLevel = 0L;

        /// <summary>
        /// Every distinct non-empty name assigned through oafPeerDevName, in first-seen order. The
        /// private setter fixes the list instance, but callers can still change its contents.
        /// </summary>
        public static List<string> PhoneNames { get; private set; } = new List<string>();


        /// <summary>
        /// The setter stores the value, then offers it to AddPhoneName; null or empty names are
        /// stored but not recorded.
        /// </summary>
        public static string oafPeerDevName
        {
            get { return _oafPeerDevName; }
            set
            {
                _oafPeerDevName = value;
                AddPhoneName(value);
            }
        }

        /// <summary>
        /// Public backing field: assigning it directly bypasses PhoneNames.
        /// </summary>
        public static string _oafPeerDevName = null;

        public static string oafPeerDevType = null;

        public static string filenum = "";

        public static bool autoconnect = false;

        public static bool disconnect = true;

        public static bool IsOafCon = true;

        public static bool AutoTryReconnect;
        
        public static bool GetCastError;

        public static bool GetCastErrorCode3;

        public static DateTime? LastNoticeNetBadTime;

        public static bool IsNewCast;

        public static WinShowSize screenstate = WinShowSize.UN;

        public static object SafeMaskLockObject = new object();

        public static bool LockOs;

        public static int CurrentChangeType = -1;

        public static byte[] ENP = new byte[20];

        public static bool DisabledMUcast = false;

        public static bool IsSplitScreenNow = false;

        public static string POP_WINDOW_TAG_DISCONNECT = "disconnect";

        private static bool _isDrog;

        public static bool IsDrogFromNewFile;

        public static bool IsDrogTransfing;

        public static bool IsAp;

        public static bool OpenFile;

        public static string OpenFilePhonePath = string.Empty;

        public static bool IsOafInit;

        public static string Dirname = null;

        /// <summary>
        /// Vision builds its uninstall registry key from this name.
        /// </summary>
        public static string ExeName = "PC Connect";

        /// <summary>
        /// Resolved once, when the type initializes, from the language text table.
        /// </summary>
        public static string ExeCName = LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT");

        public static string DriverData = "20181001";

        public static PortraitWindow CaseWindow;

        public static bool AcceptPCControl = true;

        public static bool DragFileProcessMessageReged;

        public static bool IsBradaviaPC;

        public static bool IsBradaviaPhone;

        public static int CancelBleType;

        public static int[] DefinePorts = new int[4] { 8080, 39888, 49888, 59888 };

        public static int CurrentPort = 8080;

        public static bool CancelConnectUnknowDevice;

        public static bool IsCanNewWin = true;

        public static bool IsCloseDone;

        public static bool ModeDialog;

        public static string CurrentKSC = string.Empty;

        public static bool CurrentOn5G;

        public static int MccType;

        public static bool IsOnLauncher;

        public static bool IsHighOpen;

        public static int DEFAULT_RECEIVE_FILE = -999;

     
        public static bool IsFocusedWindow;

        
        public static bool ReceiveHeartBit;

        public static int DisplayCount;

        public static bool IsCheckFileShown;

        public static bool NotifyFocused;

        public static long NotifyTicker ;

        public static bool MainnotPlayer;



        public static string RemoteDeviceId { get; set; }

        public static string LocalDeviceId { get; set; }


        public static string LogPath = "";

        public static int LogEnabled;

        public static bool IsP2P_Connect { get; set; }

        public static bool IsBT_Connect { get; set; }

        public static bool IsLAN_Connect { get; set; }

        public static bool IsLAN_Channel_Connect { get; set; }

        public static bool Blesupport = true;

        /// <summary>
        /// These screen metrics are captured once when the type initializes and stay unchanged
        /// after a display or DPI change until ResetScreenInfo reads them again.
        /// </summary>
        public static double maxHeight = SystemParameters.PrimaryScreenHeight;

        public static double maxWidth = SystemParameters.PrimaryScreenWidth;

        public static double W = SystemParameters.WorkArea.Width;

        public static double H = SystemParameters.WorkArea.Height;

        public static double VW = SystemParameters.VirtualScreenWidth;

        public static double VH = SystemParameters.VirtualScreenHeight;

        public static double VL = SystemParameters.VirtualScreenLeft;

        public static double VT = SystemParameters.VirtualScreenTop;

        public static double dpixishu = LANBETECMethod.GetSystemDPI();

        public static long PhoneScreen;

        public static int VideoRotation;

        public static string PhoneBgPath = "";
        
        public static bool FullPlayer;
        
        public static Dictionary<int, bool> FullPlayDic = new Dictionary<int, bool>();

        public static List<string> ShellSendFileList = new List<string>();       

        public static int DragTotalNum;

        public static int DragDoneNum;

        public static int DragZeroNum;

        public static bool OSEnverIsOK = true;

        public static bool IsOSSleep;

        public static bool IsHomeDrop = false;

        private static bool _DragCancelByUser = false;

        /// <summary>
        /// Setting true also writes "cancel" to the console; setting false does not.
        /// </summary>
        public static bool DragCancelByUser
        {
            get
            {
                return _DragCancelByUser;
            }
            set
            {
                if (value)
                {
                    Console.WriteLine("cancel");
                }
                _DragCancelByUser = value;
            }
        }

        public static bool ReceiveCancelByUser = false;

        public static bool AutoReconnecting = false;
        
        public static screen_state ScreenState = screen_state.SN_SCREEN_STATE_FULL;

        public static bool IsSafeMask;

        public static object ExplorerLock = new object();

        public static int FileNum;

        /// <summary>
        /// Runs once, after every static field initializer above, so PortList already exists. It
        /// registers two free ports and queries the network card type through WifiDriverHelper.
        /// </summary>
        static ConstDefine()
        {
            PortList.Add(new PortDefineClass { Port = 7237, InUsed = false });
            PortList.Add(new PortDefineClass { Port = 7238, InUsed = false });
            WifiDriverHelper.GetNetworkCardType();
        }

        /// <summary>
        /// Returns the first port in list order that is not InUsed, so 7237 comes before 7238, and
        /// returns null when both are in use. It does not mark the port; until a caller sets
        /// InUsed, repeated calls return the same entry.
        /// </summary>
        public static PortDefineClass GetCanUsedPort()
        {
            foreach (PortDefineClass port in PortList)
            {
                if (!port.InUsed)
                {
                    return port;
                }
            }
            return null;
        }

        /// <summary>
        /// Re-reads every screen and DPI value captured at type initialization; call it after the
        /// display layout changes.
        /// </summary>
        public static void ResetScreenInfo()
        {
            maxHeight = SystemParameters.PrimaryScreenHeight;
            maxWidth = SystemParameters.PrimaryScreenWidth;
            W = SystemParameters.WorkArea.Width;
            H = SystemParameters.WorkArea.Height;
            VW = SystemParameters.VirtualScreenWidth;
            VH = SystemParameters.VirtualScreenHeight;
            VL = SystemParameters.VirtualScreenLeft;
            VT = SystemParameters.VirtualScreenTop;
            dpixishu = LANBETECMethod.GetSystemDPI();
        }

        /// <summary>
        /// Returns false for null or empty names and for names already present
        /// (List&lt;string&gt;.Contains compares with default, case-sensitive string equality), and
        /// true only when the name is appended.
        /// </summary>
        public static bool AddPhoneName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            else if (PhoneNames.Contains(name))
            {
                return false;
            }
            else
            {
                PhoneNames.Add(name);
                return true;
            }
        }

        /// <summary>
        /// Clearing IsDrog also clears IsDrogFromNewFile; setting it true leaves that flag as it
        /// was.
        /// </summary>
        public static bool IsDrog
        {
            get
            {
                return _isDrog;
            }
            set
            {
                _isDrog = value;
                if (!value)
                {
                    IsDrogFromNewFile = false;
                }
            }
        }

        //网页登陆接口
        public static void GetUserInfo(string sessionId, string _ssoId, string domain, int type = 1)
        {
            // Asks the native library for the account at most twice, merges the result into
            // CurrentUser, starts an avatar download or a local save when needed, and posts
            // UpdateUserInfo. The sessionId argument becomes SessionId even if the lookup fails.
            // With type 1 the message is always sent; with other types it is sent only for an
            // invalid user or a change of user.
            log.Info("GetUserInfo方法参数信息ssoId:" + _ssoId + ";domain:" + domain);
            SessionId = sessionId;
            CurrentUserInfo userInfo = null;
            bool isReload = true;
            int count = 0;
            // The loop ends early once AccountName is non-empty. count is raised in finally, so
            // every continue and every exception still uses up one of the two attempts.
            while ((userInfo == null || string.IsNullOrEmpty(userInfo.AccountName)) && count < 2)
            {
                IntPtr pIn = IntPtr.Zero;
                try
                {
                    int readLen = 0;
                    //分配内存的大小
                    pIn = Marshal.AllocHGlobal(4096);
                    byte[] sessionid = null;
                    byte[] ssoid = null;
                    byte[] domain2 = null;
                    if (sessionId != null)
                    {
                        // Each argument is passed as UTF-8 bytes with a trailing zero so the
                        // native side receives a terminated string; a null argument stays a null
                        // array.
                        sessionid = Encoding.UTF8.GetBytes(sessionId + "\0");
                    }

                    if (_ssoId != null)
                    {
                        ssoid = Encoding.UTF8.GetBytes(_ssoId + "\0");
                    }

                    if (domain != null)
                    {
                        domain2 = Encoding.UTF8.GetBytes(domain + "\0");
                    }
                    //调用获取账号信息的接口
                    LoadDll.GetInstance().GetUserInfo(sessionid, ssoid, domain2, pIn, ref readLen);
                    
                    // A zero length leaves userInfo as it was (null on the first attempt), so the
                    // loop tries again.
                    if (readLen != 0)
                    {
                        byte[] pBack = new byte[readLen];
                        Marshal.Copy(pIn, pBack, 0, readLen);
                        string userinfoString = Encoding.UTF8.GetString(pBack);
                        // Dispatcher.Invoke blocks until the UI thread has deserialized the reply,
                        // so userInfo is set before the next check; this needs a running
                        // Application.Current.
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            userInfo = JsonHelper.DeserializeJsonToObject<CurrentUserInfo>(userinfoString);
                        });
                        
                        if (string.IsNullOrEmpty(userInfo?.AccountName))
                        {
                            continue;
                        }
                    }
                    continue;
                }
                catch (Exception exception)
                {
                    // The failure is only logged; finally still frees the buffer and counts the
                    // attempt.
                    log.Info("DSF执行错误:" + exception.Message);
                }
                finally
                {
                    //释放内存
                    if (pIn != IntPtr.Zero)
                        Marshal.FreeHGlobal(pIn);
                    count++;
                }
            }

            //空userinfo表示获取账号信息失败
            if (userInfo != null)
            {
                //账号是否登录 true表示登录
                DataReportHelper.ReportS001(userInfo.Valid);
                // The serialized info is logged with the user name and the account name masked.
                log.Debug("CheckUserLoginState.GetUserInfo:" + SensitiveService.FilterSensitive(SensitiveService.FilterSensitive(JsonHelper.SerializeObject(userInfo), new[] { userInfo.UserName }), new[] { userInfo.AccountName }));

                // The info replaces CurrentUser when it is invalid, carries a user name or no user is
                // stored yet. A valid reply with no user name otherwise only updates Valid and
                // ErrorMsg of the stored user.
                if (!userInfo.Valid || !string.IsNullOrEmpty(userInfo.UserName) || CurrentUser == null)
                {
                    // A download starts when the reply has an avatar URL and either no user is
                    // stored, the URL differs from the stored one, or the stored local head file
                    // is missing.
                    if (!string.IsNullOrEmpty(userInfo.Avatar) && ((CurrentUser == null || !userInfo.Avatar.Equals(CurrentUser.Avatar)) || !File.Exists(CurrentUser.HeadLocalPath)))
                    {
                        // The query string is cut off before taking the file name, e.g. a URL
                        // ending in "face.png?x=1" is saved as face.png inside the HeadLocalPath
                        // directory.
                        string downloadPath = userInfo.Avatar.Split(new[] { '?' })[0];
                        string name = Path.GetFileName(downloadPath);
                        string savePath = Path.Combine(HeadLocalPath, name);
                        userInfo.HeadLocalPath = savePath;
                        // The download runs in the background, so HeadLocalPath already points at
                        // savePath before the file exists; the message sent afterwards tells the
                        // UI which source to show.
                        Task.Run(() =>
                        {
                            bool isExits = CurrentUser != null && File.Exists(CurrentUser.HeadLocalPath);
                            //下载头像
                            LanbetecUpdate.HttpRequestCommonF.DownloadPicture(userInfo.Avatar, savePath);
                            //发送更新用户头像的消息
                            if (isExits)//之前是登上的，只发本地url
                            {
                                Messenger.Default.Send<string>(userInfo.HeadLocalPath, "UpdateUserHead");
                            }
                            else//之前是未登上的，网络url，UI已可换
                            {
                                Messenger.Default.Send<string>(userInfo.Avatar, "UpdateUserHead");
                            }
                        });                        
                    }
                    // When no new download was started, the previous local head path is carried
                    // over to the new info.
                    if (string.IsNullOrEmpty(userInfo.HeadLocalPath) && CurrentUser != null)
                    {
                        userInfo.HeadLocalPath = CurrentUser.HeadLocalPath;
                    }
                    // A non-null user name that differs from the stored one counts as a switch of
                    // user: isReload becomes false and the info is written to UserInfoPath in the
                    // background, unless FileHelper reports that file as occupied.
                    if (CurrentUser != null && userInfo.UserName != null && !userInfo.UserName.Equals(CurrentUser.UserName))
                    {
                        isReload = false;
                        //将账号信息存到本地
                        Task mthread = new Task(delegate
                        {
                            if (!FileHelper.IsOccupied(UserInfoPath))
                            {
                                string jsonStr = JsonHelper.SerializeObject1(userInfo);
                                File.WriteAllText(UserInfoPath, jsonStr);
                            }
                        });
                        mthread.Start();
                    }
                    CurrentUser = userInfo;
                }
                else
                {
                    // A valid reply without a user name refreshes only validity and error text,
                    // keeping the stored name, avatar and paths.
                    CurrentUser.Valid = userInfo.Valid;
                    CurrentUser.ErrorMsg = userInfo.ErrorMsg;
                }
                //防止账号登录风控重连, 之后用当前最新shioid向domain请求账号信息
                if (!string.IsNullOrEmpty(CurrentUser.SsoId))
                {
                    ssoId = CurrentUser.SsoId;
                }
                //刷新UI
                if (type == 1)
                {
                    // With type 1 the UI is always refreshed; otherwise a valid refresh for the
                    // same user sends nothing.
                    Messenger.Default.Send<CurrentUserInfo>(CurrentUser, "UpdateUserInfo");
                }
                else
                {
                    if (!CurrentUser.Valid || !isReload)
                    {
                        Messenger.Default.Send<CurrentUserInfo>(CurrentUser, "UpdateUserInfo");
                    }
                }
            }
            else
            {
                // Both attempts failed to produce any info: CurrentUser is left unchanged and a
                // failed login is reported.
                log.Info("DSF获取账号信息失败");
                DataReportHelper.ReportS001(false);
            }
        }

        /// <summary>
        /// Renews the session token; on code "200" it stores the new token, rewrites the cookie
        /// file and refreshes the user info, and on any other code it deletes the saved account
        /// files. The attribute lets the catch block also receive corrupted-state exceptions, which
        /// .NET Framework otherwise does not pass to catch; a reply missing code or data throws and
        /// is only logged.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static void TokenInvalidCallBack()
        {
            try
            {
                log.Info("TokenInvalidCallBack：start do");
                string res = renewAccessToken(SessionId);
                JObject jo = (JObject)JsonConvert.DeserializeObject(res);
                if (jo["code"].ToString().Equals("200"))
                {
                    SessionId = jo["data"]["accessToken"].ToString();
                    // Expiry is set 29 minutes from now locally, not taken from the reply.
                    TokenExpires = DateTime.Now.AddMinutes(29);

                    // Without a cookie file the method returns here, so the new token stays in
                    // memory and no user-info refresh is started.
                    if (!File.Exists(CookiePath))
                    {
                        return;
                    }

                    // Opened with wide sharing so the read succeeds while other code holds the
                    // file open.
                    FileStream fileStream = new FileStream(ConstDefine.CookiePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Write | FileShare.Delete);
                    StreamReader streamReader = new StreamReader(fileStream, Encoding.Default);
                    string str = streamReader.ReadToEnd();
                    streamReader.Close();
                    fileStream.Close();

                    // The cookie file is decrypted with the IV stored by ConfigDataInfoHelper.
                    // Re-encryption produces a new IV, which is saved before the file is written;
                    // file and saved IV must stay paired for the next AesDecrypt.
                    string s = EncryptionMethod.AesDecrypt(str, EncryptionMethod.cookieKey, ConfigDataInfoHelper.GetCookieIV());
                    var cookieList = JsonHelper.DeserializeJsonToList<CookieData>(s);
                    // Find returns null when no "pcconnectkey" cookie exists; the next line then
                    // throws, and the catch only logs, leaving the new token in memory and the
                    // file unchanged.
                    var cookie = cookieList.Find(x => x.name.Equals("pcconnectkey"));
                    cookie.value = SessionId;
                    // Stored as Unix time through DataTimeToUnix.
                    cookie.expires = CommonMethodEx.DataTimeToUnix(TokenExpires.Value);
                    string jsonStr = JsonHelper.SerializeObject1(cookieList);
                    string ivString = string.Empty;
                    string dataString = EncryptionMethod.AesEncrypt(jsonStr, EncryptionMethod.cookieKey, ref ivString);
                    ConfigDataInfoHelper.SaveCookieIV(ivString);
                    File.WriteAllText(CookiePath, dataString);

                    // Reloads the account with the new token without blocking the caller.
                    Task.Run(() =>
                    {
                        GetUserInfo(SessionId, ssoId, domain);
                    });
                }
                else
                {
                    // Any code other than "200" deletes the cookie, user-info and first-login
                    // files; CurrentUser in memory is not touched here.
                    DeleteAccountInfo();
                }
            }
            catch (Exception e)
            {
                log.Error("Token失效回调错误：" + e.Message);
            }
        }

        //刷新token
        public static string renewAccessToken(string token)
        {
            // The timestamp is DateTime.Now minus the epoch shifted into local time, in whole
            // milliseconds. The same string goes into the timestamp header and the signed text, so
            // both must come from this one value.
            System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)); // 当地时区
            string timestamp = ((long)(DateTime.Now - startTime).TotalMilliseconds).ToString();
            var str = "appKey=" + appKey + "&token=" + token;
            // The signed text joins the query, the method "get", the path, the timestamp and
            // accessSecret with "&", then lowercases all of it before hashing with SHA-256; e.g.
            // appKey "K" and token "T" begin "appkey=k&token=t&get&/v2/account/renew&".
            var strEncrypt = str + "&get&/v2/account/renew&" + timestamp + "&" + accessSecret;
            strEncrypt = strEncrypt.ToLower();
            var sign = EncryptionMethod.SHA256EncryptString(strEncrypt);
            //renew接口直接拼公网的
            string url = ConfigurationManager.AppSettings["WebSdk_Renew"];
            var header = new Dictionary<string, string>();
            header.Add("version", ConstDefine.Vision);
            header.Add("accessKey", accessKey);
            header.Add("timestamp", timestamp);
            header.Add("sign", sign);

            var paraDic = new Dictionary<string, string>();
            paraDic.Add("token", token);
            paraDic.Add("appKey", appKey);
            // Returns the raw response text; callers parse "code" and "data.accessToken" from it.
            return LanbetecUpdate.HttpRequestCommonF.HttpRequestGet(url, paraDic, header);
        }

        //退出登录,携带token
        public static void Logout(string token)
        {
            // Signs the request the same way as renewAccessToken but with the logout path and the
            // WebSdk_LogoutV2 address; the response is discarded, so success or failure is not
            // reported.
            System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)); // 当地时区
            string timestamp = ((long)(DateTime.Now - startTime).TotalMilliseconds).ToString();
            var str = "appKey=" + appKey + "&token=" + token;
            var strEncrypt = str + "&get&/v2/account/logout&" + timestamp + "&" + accessSecret;
            strEncrypt = strEncrypt.ToLower();
            var sign = EncryptionMethod.SHA256EncryptString(strEncrypt);
            string url = ConfigurationManager.AppSettings["WebSdk_LogoutV2"];
            var header = new Dictionary<string, string>();
            header.Add("version", ConstDefine.Vision);
            header.Add("accessKey", accessKey);
            header.Add("timestamp", timestamp);
            header.Add("sign", sign);

            var paraDic = new Dictionary<string, string>();
            paraDic.Add("token", token);
            paraDic.Add("appKey", appKey);
            LanbetecUpdate.HttpRequestCommonF.HttpRequestGet(url, paraDic, header);
        }

        //刷新pcconnect的token
        public static bool RefershConnectToken()
        {
            try
            {
                // Outside VerArea 0 or without a valid user, nothing is renewed and the method
                // returns true without going to the network.
                if (VerArea == 0 && IsUserLogin)//官方版，且已登录
                {
                    DateTime nowTime = DateTime.Now;
                    // Renews once expiry is under five minutes away or already passed, e.g. expiry
                    // 10:03 checked at 10:00 gives 10:03 < 10:05, so it renews; a null expiry
                    // skips renewal.
                    if (TokenExpires != null && TokenExpires < nowTime.AddMinutes(5))
                    {
                        // Offline: returns false and leaves the token untouched.
                        if (GetInternetConStatus.GetIsNetWork())
                        {
                            string res = renewAccessToken(SessionId);
                            JObject jo = (JObject)JsonConvert.DeserializeObject(res);
                            if (jo["code"].ToString().Equals("200"))
                            {
                                SessionId = jo["data"]["accessToken"].ToString();
                                TokenExpires = nowTime.AddMinutes(29);
                                //更新cookie文件
                                if (!File.Exists(CookiePath))
                                {
                                    ConstDefine.log.Error(string.Format("{0}:{1} is not exists !", DateTime.Now, CookiePath));
                                    // The token was already renewed in memory, so a missing cookie
                                    // file is logged yet still reported as success.
                                    return true;
                                }

                                FileStream fileStream = new FileStream(ConstDefine.CookiePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Write | FileShare.Delete);
                                StreamReader streamReader = new StreamReader(fileStream, Encoding.Default);
                                string str = streamReader.ReadToEnd();
                                streamReader.Close();
                                fileStream.Close();
                                string s = EncryptionMethod.AesDecrypt(str, EncryptionMethod.cookieKey, ConfigDataInfoHelper.GetCookieIV());
                                var cookieList = JsonHelper.DeserializeJsonToList<CookieData>(s);
                                var cookie = cookieList.Find(x => x.name.Equals("pcconnectkey"));
                                cookie.value = SessionId;
                                cookie.expires = CommonMethodEx.DataTimeToUnix((DateTime)TokenExpires);
                                string jsonStr = JsonHelper.SerializeObject1(cookieList);
                                string ivString = string.Empty;
                                string dataString = EncryptionMethod.AesEncrypt(jsonStr, EncryptionMethod.cookieKey, ref ivString);
                                ConfigDataInfoHelper.SaveCookieIV(ivString);
                                File.WriteAllText(CookiePath, dataString);
                                ConstDefine.log.Info("refresh token Ok !");
                            }
                            else
                            {
                                ConstDefine.log.Info("refresh token error,code = " + jo["code"].ToString());
                                // A non-200 reply returns false; unlike TokenInvalidCallBack, the
                                // saved account files are kept.
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions fall through to the final return true, so true does not prove a
                // renewal happened.
                ConstDefine.log.Error(" refresh token  error：" + ex.Message);
            }
            return true;
        }

        //本地的用户数据
        public static string CookiePath => ConfigDataInfoHelper.UserDataPath() + "\\owork.ini";

        /// <summary>
        /// These paths are recomputed on every read from ConfigDataInfoHelper.UserDataPath;
        /// DeleteAccountInfo removes the three files.
        /// </summary>
        public static string UserInfoPath => ConfigDataInfoHelper.UserDataPath() + "\\UserInfo.ini";

        public static string FirstLoginTimePath => ConfigDataInfoHelper.UserDataPath() + "\\FirstLoginTime.ini";

        //头像存储路径
        public static string HeadLocalPath
        {
            get
            {
                // Creates the directory on every read if it is missing, so callers can write into
                // the returned path at once.
                string path = ConfigDataInfoHelper.UserDataPath() + "\\HeadLocalPath";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        /// <summary>
        /// Uses the registry value DataFileName when the key exists and the value is present and
        /// non-empty; otherwise it uses a fixed subfolder of the Personal folder. This is separate
        /// from ConfigDataInfoHelper.UserDataPath, which the cookie and user-info paths use.
        /// </summary>
        public static string GetUserDataPath()
        {            
            string path = string.Empty;            
            Register register = new Commonlib.Register("SOFTWARE\\PC Connect\\", RegDomain.CurrentLocalMachine);
            if (register.IsSubKeyExist())
            {
                object dataFileName = register.ReadRegeditKey("DataFileName");
                if (dataFileName != null)
                {
                    path = dataFileName.ToString();
                }
            }
            if (string.IsNullOrEmpty(path))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal)+ "\\PC Connect";
            }
            return path;
        }

		public static string GetOSharePath()
		{
			// Returns the OShare subfolder path without creating it.
			return Path.Combine(GetUserDataPath(), "OShare");
		}

		//删除账号信息
		public static void DeleteAccountInfo()
        {
           // Deletes only the files that exist; SessionId and CurrentUser in memory are left as
           // they are.
           if (File.Exists(CookiePath))
            {
                File.Delete(CookiePath);
            }

            if (File.Exists(UserInfoPath))
            {
                File.Delete(UserInfoPath);
            }

            if (File.Exists(FirstLoginTimePath))
            {
                File.Delete(FirstLoginTimePath);
            }
        }

        public static bool CompareImage(string Path, string targePath)
        {
            return true;
        }

        /// <summary>
        /// Re-encodes the image as JPEG whatever its source format, so the Base64 text is always
        /// JPEG data; Image.FromFile throws on a missing or unreadable file.
        /// </summary>
        public static string GetImageBase64String(string imagePath)
        {
            string base64 = string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                using (Image image = Image.FromFile(imagePath))
                {
                    image.Save(ms, ImageFormat.Jpeg);
                    base64 = Convert.ToBase64String(ms.ToArray());
                }
            }
            return base64;
        }

        /// <summary>
        /// Returns null for an empty array, and also for a null array or undecodable bytes, since
        /// those exceptions are caught. Freeze makes the image usable from threads other than the
        /// one that created it.
        /// </summary>
        public static BitmapImage ByteArrayToBitmapImage(byte[] byteArray)
        {
            BitmapImage bitmapImage = null;
            try
            {
                if (byteArray.Length != 0)
                {
                    bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = new MemoryStream(byteArray);
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();
                }
            }
            catch (Exception)
            {
                bitmapImage = null;
            }
            return bitmapImage;
        }

		/// <summary>
		/// Every assignment, changed or not, is logged and broadcasts AllDropStateMessage: AllDrop
		/// is true only for CONNECTED and VERIFIED and false for every other state.
		/// </summary>
		public static Commonlib.ConnState ConningState
		{
			get
			{
				return conningState;
			}
			set
			{
				log.Debug(string.Format("ConningState changed {0}->{1}", conningState, value));
				// The switch tests the newly assigned value, so the message always matches the
				// stored state.
				switch (conningState = value)
				{
					case Commonlib.ConnState.PCRWCS_CONNECTED:
					case Commonlib.ConnState.PCRWCS_VERIFIED:
						Messenger.Default.Send<AllDropStateMessage>(new AllDropStateMessage
						{
							AllDrop = true
						});
						break;
					default:
						Messenger.Default.Send<AllDropStateMessage>(new AllDropStateMessage
						{
							AllDrop = false
						});
						break;
				}
			}
		}
        
        /// <summary>
        /// Maps a few device type codes in oafPeerDevType to shared image names. Any other code,
        /// null included, falls to default and gives "default_" followed by the current language
        /// suffix from SystemInfoes.
        /// </summary>
        public static string GetPhoneImageNameByType()
        {
            string strPhoneType = "Find X2";
            switch (oafPeerDevType)
            {
                case "PDET10":
                    strPhoneType = "Find X2";
                    break;
                case "PDEM10":
                    strPhoneType = "Find X2";
                    break;
                case "PDEM30":
                    strPhoneType = "Find X2P";
                    break;
                case "PEEM00":
                    strPhoneType = "Find X3";
                    break;
                case "PEDM00":
                    strPhoneType = "Find X3";
                    break;
                case "PEDT00":
                    strPhoneType = "Find X3";
                    break;
                case "CPH2173":
                    strPhoneType = "Find X3";
                    break;
                case "PEUM00":
                    strPhoneType = "Find XN";
                    break;
                case "PGU110":
                    strPhoneType = "Find XN";
                    break;
                default:
                    strPhoneType = "default_" + SystemInfoes.GetCurrentLanguageForPic();
                    break;
            }
            return strPhoneType;
        }

        /// <summary>
        /// Null or empty gives false. Every listed code also carries the prefix that the last test
        /// checks, so the result is true exactly for type codes starting with "RMX".
        /// </summary>
        public static bool CheckIsBradaviaPhone(string phoneType)
        {
            bool isBradaviaPhone = false;

            if (string.IsNullOrEmpty(phoneType))
            {
                isBradaviaPhone = false;
            }
            else if ("RMX3360".Equals(phoneType) || "RMX3361".Equals(phoneType) || "RMX3363".Equals(phoneType) ||
                "RMX2202".Equals(phoneType) || "RMX3366".Equals(phoneType)
                || phoneType.StartsWith("RMX"))
            {
                isBradaviaPhone = true;
            }

            return isBradaviaPhone;
        }


        /// <summary>
        /// Compares only the last four digits of ApiLevel with targetApiL. For example, ApiLevel
        /// 21310 with target 1300 gives client level 1310, which is not lower, so the result is
        /// false; ApiLevel 0 or any negative value always gives true.
        /// </summary>
        public static bool IsApiLevelLowerThanTarget(int targetApiL = 1200)
        {
            bool res = true;
            if (ConstDefine.ApiLevel > 0)
            {
                long mainfold = ConstDefine.ApiLevel / 10000L;
                long clientfold = ConstDefine.ApiLevel % 10000L;

                if (clientfold < targetApiL)
                {
                    res = true;
                }
                else
                {
                    res = false;
                }
            }
            return res;
        }

        /// <summary>
        /// 判断是否是OS131
        /// </summary>
        public static bool IsOS131
        {
            get
            {
                // Over P2P this needs client level 1310 or more; over Bluetooth it is always true;
                // any other connection gives false whatever ApiLevel holds.
                if (ConstDefine.IsP2P_Connect)
                {
                    return !ConstDefine.IsApiLevelLowerThanTarget(1310);
                }
                else if (ConstDefine.IsBT_Connect)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

		/// <summary>
		/// DisabledMUcast or MulityScreenType 1 turn multi-window off. Otherwise a client level of
		/// 1210 or more enables it, e.g. ApiLevel 21215 gives 1215, which passes; the "U121"
		/// setting "1" enables it at any level.
		/// </summary>
		public static bool CheckIsMultiWindow()
		{
			if (DisabledMUcast)
			{
				return false;
			}
			if (MulityScreenType == 1)
			{
				return false;
			}
			return ApiLevel % 10000L >= 1210L || ConfigurationManager.AppSettings["U121"] == "1";
		}

        /// <summary>
        /// The drive is taken from the first character of dir, e.g. "D:\\x" checks drive D, and the
        /// free space must be strictly greater than targetSize. Any failure, such as an empty dir
        /// or a path that is not a drive letter, returns true.
        /// </summary>
        public static bool IsSpaceEnough(long targetSize, string dir)
        {
            try
            {
                DriveInfo dir2 = new DriveInfo(dir.Substring(0, 1));
                if (dir2.AvailableFreeSpace > targetSize)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Cache of the two-letter location tag. The URL helpers below read it but never fill it,
        /// so they use language-text fallbacks unless GetBradaviaPCLoaction has already run
        /// successfully.
        /// </summary>
        public static string BradaviaPCLoactionTag = "";

        /// <summary>
        /// Returns the cached tag when present; otherwise it reads the first OEM string of each WMI
        /// computer-system object and keeps the two characters at index 7 and 8. Any failure, such
        /// as a missing array or a string shorter than nine characters, is swallowed and leaves the
        /// tag empty, so the next call queries again.
        /// </summary>
        public static string GetBradaviaPCLoaction()
        {
            if (!string.IsNullOrEmpty(BradaviaPCLoactionTag))
            {
                return BradaviaPCLoactionTag;
            }

            try
            {
                using (var searcher = new ManagementObjectSearcher("select * from win32_computersystem"))
                {
                    var information = searcher.Get();
                    foreach (var item in information)
                    {
                        var oemStringArray = (string[])item["oemstringarray"];
                        var defaultLcationTag = oemStringArray[0];
                        BradaviaPCLoactionTag = defaultLcationTag.Substring(7, 2);
                    }
                    searcher.Dispose();
                }
            }
            catch
            {
            }
            return BradaviaPCLoactionTag;
        }

        /// <summary>
        /// An empty tag gives the language-specific help page. Otherwise the uppercased tag chooses
        /// a branch: "IN", the group PH, ID, TH and MY, or the default.
        /// </summary>
        public static string GetUrlByLoactionR()
        {
            if (string.IsNullOrEmpty(BradaviaPCLoactionTag))
            {
                return LANBETECMethod.GetLanguageText("HELP_HOME_PAGE");
            }
            string url;
            switch (BradaviaPCLoactionTag.ToUpper())
            {
                case "IN":
                    url = "https://support.example";
                    break;
                case "PH":
                case "ID":
                case "TH":
                case "MY":
                    url = "https://support.example";
                    break;
                default:
                    url = "https://support.example";
                    break;
            }
            return url;
        }

        /// <summary>
        /// Asks the locator service for the region and saves it to the registry when non-empty; if
        /// the lookup returns null or no region, the last saved region is returned instead.
        /// </summary>
        public static string GetRegion()
        {
            LanbetecUpdate.DomainDefine defaultDomain = LanbetecUpdate.UpdateCheckHelper.GetUrlByRegion("https://locator.example/v2/region");
            if (defaultDomain != null && !string.IsNullOrEmpty(defaultDomain.region))
            {
                ConfigDataInfoHelper.SaveRegionFromReg(defaultDomain.region);
            }
            else
            {
                defaultDomain = new LanbetecUpdate.DomainDefine();
                defaultDomain.region = ConfigDataInfoHelper.GetRegionFromReg();
            }
            return defaultDomain.region;
        }

        /// <summary>
        /// Used by GetUpdateUrlNew and GetQrNew; GetRegion passes the same address as its own
        /// literal, so changing this field does not affect GetRegion.
        /// </summary>
        public static string regionReqUrl = "https://locator.example/v2/region";

        /// <summary>
        /// Fills UpdateDomain and QrNewUrl together the first time either is needed; once
        /// UpdateDomain is set it is returned with no network or registry access.
        /// </summary>
        public static string GetUpdateUrlNew()
        {
            if (string.IsNullOrEmpty(UpdateDomain))
            {
                LanbetecUpdate.DomainDefine defaultDomain = LanbetecUpdate.UpdateCheckHelper.GetUrlByRegion(regionReqUrl);
                if (defaultDomain != null)
                {
                    // For example, a region domain D gives "D/v2/queryPackage", and a QR URL Q
                    // gives "Q?param={0}"; both are saved to the registry for later offline
                    // starts.
                    UpdateDomain = defaultDomain.regionDomain + "/v2/queryPackage";
                    ConfigDataInfoHelper.SaveDomainFromReg(UpdateDomain);

                    QrNewUrl = defaultDomain.qrCodeUrl + "?param={0}";
                    ConfigDataInfoHelper.SaveQRURLFromReg(QrNewUrl);

                    return UpdateDomain;
                }
                else
                {
                    // If the lookup fails, the saved registry values are used first, then the
                    // location-based settings from GetUpdateUrlByLoactionR and
                    // GetQRH5UrlByLoactionR.
                    string regionDoamin = ConfigDataInfoHelper.GetDomainFromReg();
                    if (!string.IsNullOrEmpty(regionDoamin))
                    {
                        UpdateDomain = regionDoamin;
                    }
                    else
                    {
                        UpdateDomain = GetUpdateUrlByLoactionR();
                    }

                    // 二维码生成域名
                    string qrNewUrl = ConfigDataInfoHelper.GetQRURLFromReg();
                    if (!string.IsNullOrEmpty(qrNewUrl))
                    {
                        QrNewUrl = qrNewUrl;
                    }
                    else
                    {
                        QrNewUrl = GetQRH5UrlByLoactionR();
                    }
                    return UpdateDomain;
                }
            }
            return UpdateDomain;
        }

        /// <summary>
        /// Same lookup and fallbacks as GetUpdateUrlNew, but the decision depends on whether
        /// QrNewUrl is empty and QrNewUrl is returned; either method may fill both values.
        /// </summary>
        public static string GetQrNew()
        {
            if (string.IsNullOrEmpty(QrNewUrl))
            {
                LanbetecUpdate.DomainDefine defaultDomain = LanbetecUpdate.UpdateCheckHelper.GetUrlByRegion(regionReqUrl);
                if (defaultDomain != null)
                {
                    UpdateDomain = defaultDomain.regionDomain + "/v2/queryPackage";
                    ConfigDataInfoHelper.SaveDomainFromReg(UpdateDomain);

                    QrNewUrl = defaultDomain.qrCodeUrl + "?param={0}";
                    ConfigDataInfoHelper.SaveQRURLFromReg(QrNewUrl);
                    return QrNewUrl;
                }
                else
                {
                    string regionDoamin = ConfigDataInfoHelper.GetDomainFromReg();
                    if (!string.IsNullOrEmpty(regionDoamin))
                    {
                        UpdateDomain = regionDoamin;
                    }
                    else
                    {
                        UpdateDomain = GetUpdateUrlByLoactionR();
                    }

                    // 二维码生成域名
                    string qrNewUrl = ConfigDataInfoHelper.GetQRURLFromReg();
                    if (!string.IsNullOrEmpty(qrNewUrl))
                    {
                        QrNewUrl = qrNewUrl;
                    }
                    else
                    {
                        QrNewUrl = GetQRH5UrlByLoactionR();
                    }
                    return QrNewUrl;
                }
            }
            return QrNewUrl;
        }

        /// <summary>
        /// Without a tag, the language text "UPDATE_INFO_URL" is used; otherwise the tag chooses
        /// between the ServerDominUrl_Fori_in, ServerDominUrl_Fori and ServerDominUrl settings, and
        /// a missing setting gives null.
        /// </summary>
        public static string GetUpdateUrlByLoactionR()
        {
            if (string.IsNullOrEmpty(BradaviaPCLoactionTag))
            {
                return LANBETECMethod.GetLanguageText("UPDATE_INFO_URL");
            }
            string empty;
            switch (BradaviaPCLoactionTag.ToUpper())
            {
                case "IN":
                    empty = ConfigurationManager.AppSettings["ServerDominUrl_Fori_in"];
                    break;
                case "PH":
                case "ID":
                case "TH":
                case "MY":
                    empty = ConfigurationManager.AppSettings["ServerDominUrl_Fori"];
                    break;
                default:
                    empty = ConfigurationManager.AppSettings["ServerDominUrl"];
                    break;
            }
            return empty;
        }

        /// <summary>
        /// Any non-empty tag uses the "QRH5URL" app setting; without one, the language text of the
        /// same name is used.
        /// </summary>
        public static string GetQRH5UrlByLoactionR()
        {
            if (string.IsNullOrEmpty(BradaviaPCLoactionTag))
            {
                return LANBETECMethod.GetLanguageText("QRH5URL");
            }
            return ConfigurationManager.AppSettings["QRH5URL"];
        }

        /// <summary>
        /// Chooses a metrics address by the uppercased tag, using the same three branches as
        /// GetUrlByLoactionR; without a tag, the language text "REPORT_URL" is used.
        /// </summary>
        public static string GetReportURLByLoactionR()
        {
            if (string.IsNullOrEmpty(BradaviaPCLoactionTag))
            {
                return LANBETECMethod.GetLanguageText("REPORT_URL");
            }
            string url;
            switch (BradaviaPCLoactionTag.ToUpper())
            {
                case "IN":
                    url = "https://metrics-b.example/stat/event";
                    break;
                case "PH":
                case "ID":
                case "TH":
                case "MY":
                    url = "https://metrics-c.example/stat/event";
                    break;
                default:
                    url = "https://metrics-a.example/stat/event";
                    break;
            }
            return url;
        }

        /// <summary>
        /// True for the listed device type codes, or whenever DeviceCodecType is 1 or 2, which
        /// includes its default value.
        /// </summary>
        public static bool IsLowerMachine()
        {
            return oafPeerDevType == "PFCM00" || oafPeerDevType == "CPH2293" || oafPeerDevType == "PFDM00" || oafPeerDevType == "PFJM10" || oafPeerDevType == "CPH2371" || oafPeerDevType == "PEPM00" || oafPeerDevType == "CPH2249" || oafPeerDevType == "PEQM00" || oafPeerDevType == "CPH2371" || oafPeerDevType == "PGKM10" || oafPeerDevType == "CPH2411" || oafPeerDevType == "PFZM10" || oafPeerDevType == "CPH2357" || oafPeerDevType == "PGJM10" || oafPeerDevType == "PGAM10" || oafPeerDevType == "PGBM10" || oafPeerDevType == "CPH2359" || oafPeerDevType == "RMX3560" || oafPeerDevType == "RMX3562" || DeviceCodecType == 2 || DeviceCodecType == 1;
        }

        /// <summary>
        /// True for one device code or DeviceCodecType 1; every case here also makes IsLowerMachine
        /// true.
        /// </summary>
        public static bool Only720Machine()
        {
            return oafPeerDevType == "CPH2371" || DeviceCodecType == 1;
        }

        /// <summary>
        /// True for the listed device codes or when FoldDeviceType is 0; its default of -1 does not
        /// count.
        /// </summary>
        public static bool IsHighMachine()
        {
            return oafPeerDevType == "PEUM00" || oafPeerDevType == "PGU110" || oafPeerDevType == "CPH2439" || oafPeerDevType == "PHN110" || oafPeerDevType == "CPH2499" || FoldDeviceType == 0;
        }

        /// <summary>
        /// Null until IsLowerPC first runs; after that it holds the answer for the rest of the
        /// process.
        /// </summary>
        private static bool? IsLowerPCResult = null;

        public static bool IsLowerPC()
        {
            if (IsLowerPCResult != null)
            {
                return (bool)IsLowerPCResult;
            }

            try
            {
                // The cache is set to false before querying, so if WMI throws, later calls return
                // the cached false without querying again.
                IsLowerPCResult = false;
                int cpuCoreCount = 0;
                ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
                foreach (ManagementObject mo in mos.Get())
                {
                    // The count is assigned, not added, so it holds the value of the last
                    // processor object WMI returns.
                    cpuCoreCount = Convert.ToInt32(mo.Properties["NumberOfLogicalProcessors"].Value);
                }
                long physicalMemory = GetPhisicalMemory();
                // Fewer than 4 logical processors or less than 8 whole GB marks the PC as low-end,
                // e.g. 8 threads with 7 GB gives true, and 4 threads with 16 GB gives false.
                if (cpuCoreCount < 4 || physicalMemory < 8)
                {
                    IsLowerPCResult = true;
                }

                return (bool)IsLowerPCResult;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds up the Capacity of every memory module WMI reports, skipping null values, and
        /// returns whole gigabytes. If any value fails to convert it returns 0, which IsLowerPC
        /// counts as low-end.
        /// </summary>
        private static long GetPhisicalMemory()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher();
            searcher.Query = new SelectQuery("Win32_PhysicalMemory", "", new string[] { "Capacity" });
            ManagementObjectCollection collection = searcher.Get();
            ManagementObjectCollection.ManagementObjectEnumerator em = collection.GetEnumerator();
            long capacity = 0;
            while (em.MoveNext())
            {
                ManagementBaseObject baseObj = em.Current;
                if (baseObj.Properties["Capacity"].Value != null)
                {
                    try
                    {
                        capacity += Convert.ToInt64(baseObj.Properties["Capacity"].Value);
                    }
                    catch
                    {
                        return 0L;
                    }
                }
            }
            // Shifting by 30 divides by 1,073,741,824 and drops the remainder, e.g. 8,589,934,592
            // bytes gives 8.
            return capacity >> 30;
        }

        /// <summary>
        /// For a missing file it returns a new, empty, unfrozen BitmapImage rather than null.
        /// </summary>
        public static BitmapImage GetBitmapImage(string imagePath)
        {
            BitmapImage bitmapImage = new BitmapImage();
            if (System.IO.File.Exists(imagePath))
            {
                bitmapImage.BeginInit();
                //*** 重点： ****
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;

                //*** 重点： 文件转换成 MemoryStream   （using 作用可以让文件在使用后不会锁定文件，以释放给其他操作）
                using (System.IO.Stream ms = new System.IO.MemoryStream((System.IO.File.ReadAllBytes(imagePath))))
                {
                    //*** 重点： 将MemoryStream 赋给 bitmapImage  不会锁定原图片文件
                    bitmapImage.StreamSource = ms;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();
                }
            }

            return bitmapImage;
        }

        /// <summary>
        /// Win32 AnimateWindow takes the window handle, the duration in milliseconds and the AW_
        /// flags.
        /// </summary>
        [DllImport("user32")]
        private static extern bool AnimateWindow(IntPtr hwnd, int dwTime, int dwFlags);

        /// <summary>
        /// num picks the effect: 0 centre, 1 to 4 single directions, 5 to 8 slides made of AW_SLIDE
        /// plus two direction flags, 9 blend, 10 AW_HIDE plus AW_CENTER to hide the window. Any
        /// other num does nothing.
        /// </summary>
        public static void SetAnimateWindow(IntPtr Handle, int mtime = 300, int num = 0)
        {
            Random ran = new Random();
            int index = ran.Next(9);
            switch (num)
            {
                case 0:
                    AnimateWindow(Handle, mtime, 16);
                    break;
                case 1:
                    AnimateWindow(Handle, mtime, 1);
                    break;
                case 2:
                    AnimateWindow(Handle, mtime, 2);
                    break;
                case 3:
                    AnimateWindow(Handle, mtime, 4);
                    break;
                case 4:
                    AnimateWindow(Handle, mtime, 8);
                    break;
                case 5:
                    AnimateWindow(Handle, mtime, 262154);
                    break;
                case 6:
                    AnimateWindow(Handle, mtime, 262149);
                    break;
                case 7:
                    AnimateWindow(Handle, mtime, 262153);
                    break;
                case 8:
                    AnimateWindow(Handle, mtime, 262150);
                    break;
                case 9:
                    AnimateWindow(Handle, mtime, 524288);
                    break;
                case 10:
                    AnimateWindow(Handle, mtime, 65552);
                    break;
            }
        }

        public static int Count_ReportQ001
        {
            get;
            set;
        } = 0;

        public static int Count_ReportQ003
        {
            get;
            set;
        } = 0;

        /// <summary>
        /// Resets both report counters to zero together.
        /// </summary>
        public static void ResetReportCount()
        {
            Count_ReportQ001 = 0;
            Count_ReportQ003 = 0;
        }


        public static string SHARE_MEM_NAME = "E793B8B4-FFDA-4A2A-AC2F-C6547991B885-MEM";

        public static string HASCONTENTEVENT_NAME = "E793B8B4-FFDA-4A2A-AC2F-C6547991B885-EVENT";

        /// <summary>
        /// Starts one minute before the type initializes.
        /// </summary>
        public static DateTime Last_Interrupt_Time { get; set; } = DateTime.Now.AddMinutes(-1);

        //t_audiopalyer是否支持
        public static Dictionary<string, bool> MicsStatus = new Dictionary<string, bool>();

        /// <summary>
        /// Keyed by device name like MicsStatus; SupportPlayer reads it.
        /// </summary>
        public static Dictionary<string, bool> PlayerStatus = new Dictionary<string, bool>();

        /// <summary>
        /// True when at least one microphone entry is true; an empty dictionary gives false.
        /// </summary>
        public static bool SupportMic
        {
            get
            {
                if (MicsStatus.Count == 0)
                {
                    return false;
                }
                else
                {
                    foreach (var key in MicsStatus.Keys)
                    {
                        if (MicsStatus[key])
                        {
                            return true;
                        }
                    }
                    return false;
                }

            }

        }

        /// <summary>
        /// Same rule as SupportMic, applied to PlayerStatus.
        /// </summary>
        public static bool SupportPlayer
        {
            get
            {
                if (PlayerStatus.Count == 0)
                {
                    return false;
                }
                else
                {
                    foreach (var key in PlayerStatus.Keys)
                    {
                        if (PlayerStatus[key])
                        {
                            return true;
                        }
                    }
                    return false;
                }

            }


        }

        /// <summary>
        /// Sends "1" only when the privacy prompt is set to ask again and cross-terminal calls are
        /// supported; the second assignment replaces the first.
        /// </summary>
        public static void NotifyIsNeedPhoneCallPrivacy()
        {
            try
            {
                string statusString = ConfigDataInfoHelper.IsPhoneCallPrivacyAskAgain() ? "1" : "0";
                // IsSupportCrossTerminalCall is set only by SendPhoneVersion, so a call made
                // before it has run always sends "0".
                statusString = ConfigDataInfoHelper.IsPhoneCallPrivacyAskAgain() && IsSupportCrossTerminalCall ? "1" : "0";
                SendCommand("synergy_need_privacy_toast", statusString, "NotifyIsNeedPhoneCallPrivacy");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Written by SendPhoneVersion and read by NotifyIsNeedPhoneCallPrivacy.
        /// </summary>
        public static bool IsSupportCrossTerminalCall { get; private set; }


        /// <summary>
        /// "2" means client level 1300 or more. With "IsBradaviaOnly" set to "1", this PC must also
        /// be flagged as Bradavia.
        /// </summary>
        public static void SendPhoneVersion()
        {
            // For example, ApiLevel 21300 gives client level 1300, which is not lower than 1300,
            // so the body is "2"; ApiLevel 0 always gives "1". Any exception is swallowed and
            // nothing is sent.
            try
            {
                string stringBody = IsApiLevelLowerThanTarget(1300) ? "1" : "2";
                if (ConfigurationManager.AppSettings["IsBradaviaOnly"] == "1")
                {
                    stringBody = IsApiLevelLowerThanTarget(1300) || !IsBradaviaPC ? "1" : "2";
                }

                IsSupportCrossTerminalCall = "2".Equals(stringBody);
                if (!IsSupportCrossTerminalCall)
                {
                    // When unsupported, the native device switch is set to 0 before the phone is
                    // told.
                    LoadDll.GetInstance().CS_API_SetDeviceSwitch(0);
                }
                SendCommand("synergy_os_config", stringBody, "SendPhoneVersion");

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Joins the friendly names of all active playback endpoints with no separator, and
        /// disposes each device after reading it; any failure returns whatever was collected so
        /// far, possibly an empty string.
        /// </summary>
        public static string GetSoundCardType()
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                using (MMDeviceEnumerator enumerator = new MMDeviceEnumerator())
                {
                    MMDeviceCollection meds = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
                    foreach (MMDevice md in meds)
                    {
                        string v = md.FriendlyName;
                        sb.Append(v);
                        using (md) { }
                    }
                }
            }
            catch (Exception)
            {

            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns at once and sends on the thread pool, so two quick calls may go out in either
        /// order. An empty command is dropped, and any exception is swallowed without a log. caller
        /// is filled with the calling member's name for the debug line.
        /// </summary>
        public static void SendCommand(string command, string body = "", [CallerMemberName] string caller = "")
        {
            Task.Run(() =>
            {
                try
                {
                    if (string.IsNullOrEmpty(command))
                    {
                        return;
                    }

                    CmdDevData cmdDevApp = new CmdDevData()
                    {
                        cmd_body = body,
                        cmd_type = command
                    };

                    CmdDataJson cmddata = new CmdDataJson()
                    {
                        msg_type = "cmd",
                        msg_body = cmdDevApp,
                        src_role = "pc",
                        category = "synergy",
                        timestamp = LANBETECMethod.GetTimeStamp()
                    };

                    string msginfo = JsonHelper.SerializeObject(cmddata);
                    log.Debug(caller + ":" + msginfo);
                    // Sent as an app-to-app transparent message through the native bridge, with
                    // msginfo.Length as the length argument.
                    LoadDll.GetInstance().WebSocketSendMessage(msginfo, msginfo.Length, (byte)TRANSPARENT_MSG_TYPE.TRANSPARENT_MSG_APP_TO_APP);
                }
                catch (Exception)
                {

                }
            });
        }

        /// <summary>
        /// 初始化DFM
        /// </summary>
        public static int InitDfm(string path)
        {
            // Blocks the calling thread until the native DFM init finishes. IsSupportDFM is
            // cleared first and set only when the result is 0, so it stays false during init and
            // after any failure.
            IsSupportDFM = false;
            var task = LoadDll.GetInstance().HeyCast_Mulit_InitDfm(path);
            task.Wait();
            int result = task.Result;
            if (result == 0)
            {
                IsSupportDFM = true;
            }
            return result;
        }


        /// <summary>
        /// 电话堆栈
        /// </summary>
        private static List<PhoneCallMessageV2> CallStack = new List<PhoneCallMessageV2>();

        /// <summary>
        /// Guards every read and write of CallStack; all the call methods below take this lock.
        /// </summary>
        private static object LockCallStackObj = new object();

        /// <summary>
        /// 得到堆栈中的保存电话数目
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentCallSum()
        {
            // Count of calls still tracked, taken under the lock.
            lock (LockCallStackObj)
            {
                return CallStack.Count();
            }
        }

        /// <summary>
        /// 清除所有未取消的电话
        /// </summary>
        public static void ClearCall()
        {
            // Empties the call list under the lock.
            lock (LockCallStackObj)
            {
                CallStack.Clear();
            }
        }

        /// <summary>
        /// 得到正常活跃的电话
        /// </summary>
        public static PhoneCallMessageV2 GetCurrentCall()
        {
            // Returns the first ACTIVE call. Without one, it returns the only call, or the second
            // of two. With none, or with three or more and none active, it returns null.
            lock (LockCallStackObj)
            {
                foreach (var callElement in CallStack)
                {
                    if (callElement.callState == PhoneCallState.ACTIVE)
                    {
                        return callElement;
                    }
                }
                //如果没有，则返回list中唯一的一个
                if (CallStack.Count == 1) return CallStack[0];
                if (CallStack.Count == 2) return CallStack[1];//挂起源：1，2,挂起目标：2
            }
            return null;
        }

        /// <summary>
        /// 更新堆栈
        /// </summary>
        public static void UpdateCallStack(PhoneCallMessageV2 obj)
        {
            // Matching uses PhoneCallMessageV2's own Equals through Remove, Contains and IndexOf.
            // Disconnecting, disconnected and idle states remove the call, and clear isIgnore when
            // other calls remain; any other state inserts or replaces the call and then puts every
            // call with a different number on hold.
            lock (LockCallStackObj)
            {
                if (obj.callState == PhoneCallState.DISCONNECTED || obj.callState == PhoneCallState.DISCONNECTING || obj.callState == PhoneCallState.IDLE)
                {
                    CallStack.Remove(obj);
                    if (CallStack.Count > 0)
                        isIgnore = false;
                }
                else
                {
                    if (CallStack.Contains(obj))
                    {
                        var index = CallStack.IndexOf(obj);
                        // A stored creation year before 2000, such as the default DateTime, is
                        // treated as unset and replaced by now; otherwise the first-seen time is
                        // kept.
                        if (CallStack[index].creatTime.Year < 2000)
                            obj.creatTime = DateTime.Now;
                        else
                            obj.creatTime = CallStack[index].creatTime;

						// Photo and direction come from the stored entry, so later updates cannot
						// change them.
						obj.PhotoImage = CallStack[index].PhotoImage;
						obj.isComming = CallStack[index].isComming;

						CallStack[index] = obj;
                    }
                    else
                    {
                        // A call first seen as CONNECTING is treated as outgoing; a call first
                        // seen in any other state as incoming.
                        if (obj.callState == PhoneCallState.CONNECTING)
                        {
                            obj.isComming = false;
                        }
                        else
                            obj.isComming = true;
                        CallStack.Add(obj);
                    }

                    // Holds all but the updated call, e.g. with calls A and B, updating B to
                    // ACTIVE marks A as ONHOLD.
                    for (var i = 0; i < CallStack.Count; i++)
                    {
                        if (CallStack[i].number != obj.number)
                        {
                            CallStack[i].callState = PhoneCallState.ONHOLD;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the matching call if present; unlike UpdateCallStack it leaves isIgnore alone.
        /// </summary>
        public static void RemoveTarget(PhoneCallMessageV2 obj)
        {
            lock (LockCallStackObj)
            {
                if (CallStack.Contains(obj))
                {
                    CallStack.Remove(obj);
                }
            }
        }


        /// <summary>
        /// 电话阻塞后清除全部电话
        /// </summary>
        public static void ClearAllStack()
        {
            // Empties the call list under the lock, the same effect as ClearCall.
            lock (LockCallStackObj)
            {
                CallStack.Clear();
            }
        }

        public static bool IsCleanIcdfNow { get; set; }

        /// <summary>
        /// dfm路径
        /// </summary>       
        public static string DfmPath = "";

        /// <summary>
        /// 剪贴板相关
        /// </summary>       
        public static string LastRevCutboardMsg { get; set; }

        public static bool IsClipBoardInit { get; set; }

        public static bool IsNotifyPhoneInitIcdf { get; set; }

        //定义网卡类型 主要用于区分中文或者英文 以及各种控制方式中区分英文设备
        public static string NetworkCardType { get; set; }

        public static Commonlib.AppActivity CurrentAppActivity = Commonlib.AppActivity.UNKNOW;

        public static Dictionary<int, Commonlib.AppActivity> ViewTypeDic = new Dictionary<int, Commonlib.AppActivity>();

        public static bool OShareIsReceiving { get; set; } = false;

        public static bool OShareIsSending { get; set; } = false;

        /// <summary>
        /// Every assignment is logged with old and new values, even when unchanged.
        /// </summary>
        public static int OAFPairType
        {
            get { return _oafPairType; }
            set
            {
                log.Debug(string.Format("OAFPairType Changed Old->[{0}] New->[{1}]", _oafPairType, value));
                _oafPairType = value;
            }
        }

        /// <summary>
        /// True only when the PC is awake and unlocked, the native layer is not advertising, there
        /// is no Bluetooth or P2P link, no cast window is open and ConningState is none of
        /// CONNECTED, CONNECTING, PAIRING, PAIRED or DISCONNECTING.
        /// </summary>
        public static bool CanSenseless =>
                                        !IsOSSleep &&
                                        !LoadDll.GetInstance().IsAdverting &&
                                        ConningState != Commonlib.ConnState.PCRWCS_CONNECTED &&
                                        ConningState != Commonlib.ConnState.PCRWCS_CONNECTING &&
                                        ConningState != Commonlib.ConnState.PCRWCS_PAIRING &&
                                        ConningState != Commonlib.ConnState.PCRWCS_PAIRED &&
                                        ConningState != Commonlib.ConnState.PCRWCS_DISCONNECTING &&
                                        !IsBT_Connect &&
                                        !IsP2P_Connect &&
                                        !LockOs &&
                                        CaseWindow == null;

        /// <summary>
        /// Every assignment is logged; the value is -1 until the first result arrives.
        /// </summary>
        public static int AccountPairResultWithPhone
        {
            get { return _accountPairResultWithPhone; }
            set
            {
                log.Debug(string.Format("{0} changed, ({1})->({2})", "AccountPairResultWithPhone", _accountPairResultWithPhone, value));
                _accountPairResultWithPhone = value;
            }
        }
        private static int _accountPairResultWithPhone = -1;

        /// <summary>
        /// Starts unset; waiters block until code elsewhere calls Set.
        /// </summary>
        public static ManualResetEventSlim mresAccountPairResult = new ManualResetEventSlim(false);

        public static readonly List<string> CreatingRelayWins = new List<string>();

        public static bool IsReceivedStartMirror = false;

        public static DateTime lastSubOnRelayTime = DateTime.MinValue;

        public static AppRelayRev lastSubOnRelay = null;

        public static NewHomeWindow NewHomeWin;

        /// <summary>
        /// Turns Bluetooth on through the native layer if BTHelper reports it off, then reads the
        /// primary radio's address. Returns an empty string when there is no radio or when anything
        /// throws.
        /// </summary>
        public static string GetBlueMac()
        {
            string mac = "";
            try
            {
                if (!BTHelper.IsBtOn())
                {
                    LoadDll.GetInstance().StartBluetooth();
                }

                InTheHand.Net.Bluetooth.BluetoothRadio blueTooth
                  = InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio;
                if (blueTooth == null)
                {
                    return mac;
                }
                InTheHand.Net.Bluetooth.RadioMode mode = blueTooth.Mode;
                mac = string.Format("{0:C}", blueTooth.LocalAddress);
            }
            catch
            {
            }

            return mac;
        }

        /// <summary>
        /// 折叠屏机型设备类型
        /// </summary>
        public static int FoldDeviceType = -1;

        //折叠屏模式 
        public static int FoldMode = -1;



        public static byte RemoteOnetVersion = 0;



        public static short logUploadAbility = (short)Slogan.Model.logUploadAbility.DEVICE_SUPPORT_LOG_UPLOAD;

		//定义连接的局域网的SSID
		public static LoadDll.ONetDetailLANInfo_t LANInfo = null;
    }
}
