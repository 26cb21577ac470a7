/*
 * The main window of the app: a left menu of tabs (cast, share, office, settings) and a cast area
 * whose view changes with the phone connection state. Its Loaded handler registers many MVVM Light
 * messages in InitMessage, then checks the saved login and the OS version before CheckView4Show
 * picks the first cast view. Most handlers marshal to the UI thread with Dispatcher and replace
 * CastContent under LockCtrlObj, while StartCast and CloseCastDisalog share lockObject around
 * ConstDefine.CaseWindow. Connection, account and device state lives in the static ConstDefine and
 * Global classes, and the native layer is reached through LoadDll. Login is restored from an
 * AES-encrypted cookie file whose token is renewed when it has expired, and the child process
 * started for the Office tab gets the cookie key and IV on its command line.
 */
using CefSharp.Wpf;
using CommonData.Entity;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Dll;
using Slogan.Entity;
using Slogan.Entity.ConMessage;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Entity.OS13Message;
using Slogan.Model;
using Slogan.Model.Notice;
using SetUp.Models;
using Slogan.View;
using Slogan.View.MaskWindows;
using Slogan.View.NewViewControl;
using Slogan.View.ViewControl;
using Slogan.View.View_OS13._1;
using SetUp.Windows;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Window = System.Windows.Window;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Collections.ObjectModel;

namespace Slogan.View
{
    [SetCornerForWindow("RootBorder", "16", IsEnabledCorner = false)]
    [SetCornerForWindow("MaskBorder", "16", IsEnabledCorner = false)]
    [SetCornerForWindow("leftBorder", "16 0 0 16", IsEnabledCorner = false)]
    public partial class NewHomeWindow : BaseWindow, GlobalArrange.IGlobalArrageWindow
    {

        /// <summary>
        /// Keys that tie each MenuBarItem to a tab. ShowNewHomeTabMessage carries one of these
        /// keys, and SelectedMenu's setter and MenuListBox_SelectionChanged compare against them by
        /// value.
        /// </summary>
        public static readonly string MENU_CAST = "Cast";
        public static readonly string MENU_OSHARE = "OShare";
        public static readonly string MENU_SETTING = "Setting";
        public static readonly string MENU_OFFICE = "Office";

        /// <summary>
        /// Backing list for the left menu. InitView assigns a new collection each time it runs, so
        /// the setter's change notice rebinds the menu as a whole rather than items being edited in
        /// place.
        /// </summary>
        private ObservableCollection<MenuBarItem> menuBarItems;

        public ObservableCollection<MenuBarItem> MenuBarItems
        {
            get { return menuBarItems; }
            set
            {
                menuBarItems = value;
                NotifyPropertyChanged("MenuBarItems");
            }
        }

        private FrameworkElement _tabContent;
        /// <summary>
        /// Content of the non-cast tab area: the cached OShareUserCtrl, or a new SettingWindow each
        /// time the settings tab is chosen.
        /// </summary>
        public FrameworkElement TabContent
        {
            get { return _tabContent; }
            set
            {
                _tabContent = value;
                NotifyPropertyChanged("TabContent");
            }
        }

        private MenuBarItem selectedMenu;
        /// <summary>
        /// The chosen menu item. Its setter also recomputes IsCast: a null selection or the Cast
        /// key gives true, so clearing the selection falls back to the cast area.
        /// </summary>
        public MenuBarItem SelectedMenu
        {
            get { return selectedMenu; }
            set
            {
                selectedMenu = value;
                NotifyPropertyChanged("SelectedMenu");
                IsCast = (value == null || value.Key == MENU_CAST);
            }
        }

        private string _headerImageUrl;
        /// <summary>
        /// Avatar source: a pack, http or https URI, or a local file path (see UpdateHead). Only a
        /// real change does anything. The first image loads directly, and later ones go through a
        /// fade whose completion calls UpdateHead.
        /// </summary>
        public string HeaderImageUrl
        {
            get { return _headerImageUrl; }
            set
            {
                if (_headerImageUrl != value)
                {
                    _headerImageUrl = value;
                    NotifyPropertyChanged("HeaderImageUrl");
                    log.Debug(string.Format("[Animation], {0} changed, call {1}, {2} = {3}", "HeaderImageUrl", Image_UserAvatar.Source == null ? "UpdateHead()" : "UpdateHeadWithAnimation()", "IsUserLogin", ConstDefine.IsUserLogin));
                    // Image_UserAvatar.Source is null until an avatar has loaded, so the first
                    // assignment skips the animation.
                    if (Image_UserAvatar.Source == null)
                    {
                        UpdateHead();
                    }
                    else
                    {
                        UpdateHeadWithAnimation();
                    }
                }
            }
        }

        private string _txtLoginState;
        /// <summary>
        /// Caption under the avatar: the user name for a valid user, otherwise a localized
        /// not-logged-in text set by InitView and UpdateUserInfo.
        /// </summary>
        public string TxtLoginState
        {
            get { return _txtLoginState; }
            set
            {
                _txtLoginState = value;
                NotifyPropertyChanged("TxtLoginState");
            }
        }

        private bool _isLogin { get; set; }
        /// <summary>
        /// UpdateUserInfo sets this true for a valid user and false otherwise. It only reflects the
        /// latest user info; the checks in this window read ConstDefine.IsUserLogin instead.
        /// </summary>
        public bool isLogin
        {
            get
            {
                return _isLogin;
            }
            set
            {
                _isLogin = value;
                NotifyPropertyChanged("isLogin");
            }
        }

        private FrameworkElement userInfoContent;
        /// <summary>
        /// The user info panel. Null means hidden: HideUserInfoPanel, a click outside it and an
        /// invalid account all set it back to null, and the avatar click builds a new UserInfoCtrl
        /// only while it is null.
        /// </summary>
        public FrameworkElement UserInfoContent
        {
            get { return userInfoContent; }
            set
            {
                userInfoContent = value;
                NotifyPropertyChanged("UserInfoContent");
            }
        }

        private FrameworkElement castContent;
        /// <summary>
        /// The view in the cast area. Handlers assign it under LockCtrlObj, and other code tests
        /// its runtime type (for example CastContent is NewConnectionSuccess) to decide what to
        /// switch to, so the type stands for the current connection state.
        /// </summary>
        public FrameworkElement CastContent
        {
            get { return castContent; }
            set
            {
                log.Info("CastContent Changed " + castContent?.GetType().Name + "->" + value?.GetType().Name);
                castContent = value;
                NotifyPropertyChanged("CastContent");
            }
        }

        private bool isCast;
        /// <summary>
        /// Only set through SelectedMenu's setter; true while the cast tab, or no tab, is selected.
        /// </summary>
        public bool IsCast
        {
            get { return isCast; }
            set
            {
                isCast = value;
                NotifyPropertyChanged("IsCast");
            }
        }

        /// <summary>
        /// Account name of the last valid user passed to UpdateUserInfo.
        /// </summary>
        private string _userAccount;

        private bool _userInfoCardIsEnabled;
        /// <summary>
        /// Starts false and turns true once the saved login has been checked: right away when
        /// CheckUserLoginState fails, or in InternalGerUserInfo's finally block after the user info
        /// request.
        /// </summary>
        public bool UserInfoCardIsEnabled
        {
            get { return _userInfoCardIsEnabled; }
            set
            {
                _userInfoCardIsEnabled = value;
                NotifyPropertyChanged("UserInfoCardIsEnabled");
            }
        }

        private event Action CloseWebviewLoginCef;

        /// <summary>
        /// Set true by init; together with Instance it lets other code reach the one home window.
        /// </summary>
        private static bool exist = false;
        public static bool Exist
        {
            get { return exist; }
        }

        /// <summary>
        /// The window most recently constructed; init assigns it.
        /// </summary>
        public static NewHomeWindow Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// A window the home window shows over the cast window; the cast windows close it when
        /// files are dropped on them. None is open unless one is set here.
        /// </summary>
        public Window window;

        /// <summary>
        /// The menu image of the home window's earlier layout, which the phone card hides when it
        /// unloads; this layout's menu is MenuListBox, so the image stands on its own.
        /// </summary>
        public System.Windows.Controls.Image ImMenu { get; } = new System.Windows.Controls.Image();

        /// <summary>
        /// Reports this window to GlobalArrange as a TripleWindow.
        /// </summary>
        GlobalArrange.ArrangeWindowType GlobalArrange.IGlobalArrageWindow.WindowType => GlobalArrange.ArrangeWindowType.TripleWindow;

        protected ILog log;
        private static NewHomeWindow instance = null;

        /// <summary>
        /// Lets UpdateUserInfo start the network watcher only on the first InternetUnavailable
        /// error.
        /// </summary>
        private bool isHaveShowTpm = false;
        /// <summary>
        /// Starts false; when true, InitView hides the Office menu item.
        /// </summary>
        private bool IsAbroad = false;
        /// <summary>
        /// Last visible menu item chosen. Btn_NavGoBack_Click returns to it, and since the Setting
        /// item is collapsed it is never recorded, so Back leaves settings for the tab before.
        /// </summary>
        private MenuBarItem lastSelectMenu;
        /// <summary>
        /// Starts true. OworkDealWith and its callback clear it when they send the user to log in,
        /// and their five-minute timer thread sets it again; starting the process also sets it
        /// again.
        /// </summary>
        private bool isTryToOpenOwork = true;
        /// <summary>
        /// The open login window or null. OpenLoginView creates at most one, under webLocker, and
        /// Web_Closed clears it.
        /// </summary>
        private LoginCef web;
        /// <summary>
        /// Guards the create-if-null of the cached views and the assignment of CastContent, so two
        /// handlers can't interleave a swap.
        /// </summary>
        private object LockCtrlObj = new object();

        NotLogin_NotConnectView_1 _NotLogin_NotConnectView_1;
        Login_NoDeviceView _Login_NoDeviceView;
        /// <summary>
        /// Keeps a second RelayDisconnect message from opening another dialog while one is up;
        /// ShowDialog pumps messages, so a new one can arrive on the UI thread during it.
        /// </summary>
        private bool isRelayDisconnecting = false;
        /// <summary>
        /// True while the phone Wi-Fi notice is loaded, so only one is shown at a time.
        /// </summary>
        private bool isTurnOnPhoneWifiNotified = false;
        /// <summary>
        /// True while RestartWifiAct's thread cycles Bluetooth and Wi-Fi. During that time
        /// WiFiBlueToolDialog does nothing, CheckView4Show shows no old-device alert, and a second
        /// restart is skipped.
        /// </summary>
        private bool isRestaringDeivce = false;

        /// <summary>
        /// Created once on first selection of the share tab and reused.
        /// </summary>
        private OShareUserCtrl oShareUserCtrl;
        private FrameworkElement officeUserCtrl;
        private SettingWindow settingWindow;
        /// <summary>
        /// The running or last started child process of the Office tab, found by name or created by
        /// StartProcess.
        /// </summary>
        public Process OworkProcess;
        /// <summary>
        /// Five-minute timer thread started when the process is wanted but no valid user exists; it
        /// re-allows the attempt and reports T002. Starting the process aborts it.
        /// </summary>
        private Thread oworkThread;
        /// <summary>
        /// Guards creation and reuse of the login window in OpenLoginView.
        /// </summary>
        private object webLocker = new object();

        /// <summary>
        /// Public, so that App's StartupUri can create the main window.
        /// </summary>
        public NewHomeWindow()
        {
            // InitializeComponent must come first: named elements such as txtLogo and the XAML
            // resources that InitView reads exist only after it.
            InitializeComponent();
            init();
            InitView();
        }

        /// <summary>
        /// Makes this window the one NewHomeWindow.Instance returns and joins its Loaded (which
        /// registers the messages and restores the login) and Closing (which only hides it).
        /// </summary>
        private void init()
        {
            // Records this window as Instance, sets Exist, and joins Loaded (which registers the
            // messages and restores the login) and Closing (which only hides the window).
            log = LogManager.GetLogger(typeof(NewHomeWindow));
            instance = this;
            exist = true;
            Loaded += NewHomeWindow_Loaded;
            Closing += NewHomeWindow_Closing;
            InitTray();
        }

        /// <summary>
        /// Reused by ShowAbnoutAct while it is still visible; a closed or never opened one is
        /// replaced.
        /// </summary>
        private AboutWindow about = null;
        /// <summary>
        /// Keeps ExitAppAct's shutdown work to a single run until CancelExitAppAct clears it.
        /// </summary>
        private bool exited = false;
        /// <summary>
        /// Shared by StartCast and CloseCastDisalog so that creating and closing
        /// ConstDefine.CaseWindow don't interleave. It is public, so other code can take the same
        /// lock.
        /// </summary>
        public object lockObject = new object();
        /// <summary>
        /// Cached success views, reused on every connection; only their phone card is replaced each
        /// time.
        /// </summary>
        private NewConnectionSuccess ConnectSuccess = null;
        private ConnectionSuccessWithLogin ConnectionSuccessWithLoginCtrl = null;

        /// <summary>
        /// 是否存在问题
        /// </summary>
        private bool crashException = false;
        /// <summary>
        /// 是否为不良网络
        /// </summary>
        private bool isPoorNetwork = false;

        /// <summary>
        /// Closing is always cancelled: the window is hidden and leaves the taskbar, so the
        /// instance and its message registrations stay alive.
        /// </summary>
        private void NewHomeWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            log.Info("NewHomeWindow_Closing");
            Visibility = Visibility.Hidden;
            ShowInTaskbar = false;
            e.Cancel = true;
        }

        /// <summary>
        /// Startup order: publish the window in ConstDefine, register messages, rebuild the menu,
        /// start the login check, check the OS and pick the cast view, then announce the window and
        /// start the network watcher with CheckLogArea as its callback.
        /// </summary>
        private void NewHomeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            log.Info("NewHomeWindow_Loaded");
            ConstDefine.NewHomeWin = this;
            InitMessage();
            InitView();
            // When VerArea is 1 the saved login is not checked; InitView has already chosen the
            // cast view by calling CheckView4Show.
            if (!VerArea.Equals((short)1))
            {
                Task.Run(() =>
                {
                    var result = CheckUserLoginState();
                    // false means no usable saved login: the user card is enabled at once and
                    // advertising starts without an account. On true, InternalGerUserInfo enables
                    // the card after fetching the user info.
                    if (result is false)
                    {
                        this.Dispatcher.Invoke(() => UserInfoCardIsEnabled = true);
                        LoadDll.GetInstance().StartSenselessAdvertise();
                    }
                });
            }
            // Windows builds below 10.0.18362 get the check-failed view instead of a connection
            // view, and the driver check only runs on supported systems.
            if (!CheckOsOk())
            {
                ShowErrorAct(new ShowErrorWinMessage());
            }
            else
            {
                CheckView4Show();
                CheckWifiDriverVertionIsTooLow(new WifiDriverVertionTooLowMessage());
            }

            Messenger.Default.Send(new NewHomeWindowShownMessage());
            GetInternetConStatus.StartNetWork(CheckLogArea);
        }
        /// <summary>
        /// 查询日志上传是否启用
        /// </summary>
        public void CheckLogArea()
        {
            // Builds a signed request and maps the reply to ConstDefine.logUploadAbility: 1 when
            // the reply's code is "200", 0 for any other code, and 2 when the reply can't be
            // parsed or has no code field.
            Task.Run(() =>
            {
                string PublicKeyHex = "<RSA_PUBLIC_KEY>";
                // The PC id goes into openId only after RSA encryption with the public key.
                string OpenId = AESTool.RSAEncrypt2(PublicKeyHex, DataReportHelper.PCID.TrimStart());

                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("model", DataReportHelper.PCVersion.TrimStart());
                dic.Add("appId", "<LOG_APP_ID>");
                dic.Add("openId", OpenId);
                dic.Add("brand", "lanbetec");
                // ts is milliseconds since 1970-01-01 as local time, truncated to a whole number
                // and sent as text.
                TimeSpan ts = DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                string allms = ((long)ts.TotalMilliseconds).ToString();
                dic.Add("ts", allms);
                // Signing: the five fields are sorted by key (appId, brand, model, openId, ts),
                // their values are joined with no separator, and the SHA-256 of that string
                // becomes sign. sign, appVersion and osVersion are added afterwards, so the
                // signature does not cover them.
                var dicTm = dic.OrderBy(x => x.Key).ToDictionary(o => o.Key, o => o.Value);
                string signString = "";
                foreach (var item in dicTm)
                {
                    signString += item.Value;
                }
                signString = EncryptionMethod.SHA256EncryptString(signString);
                dicTm.Add("sign", signString);
                dicTm.Add("appVersion", ConstDefine.Vision);
                dicTm.Add("osVersion", DataReportHelper.OSVersion);

                string getPoliceUrl = "https://logkit-service.example/phone/problem/ocs/getUploadUrl";

                string bodyStr = JsonHelper.SerializeObject(dicTm);
                // The posted form is dicTm with sign and the two version fields.
                string launchPageResult = LanbetecUpdate.HttpRequestCommonF.HttpRequestPost(getPoliceUrl, null, dicTm);
                try
                {
                    JObject jsonObj = (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(launchPageResult);
                    // A missing code field or a reply that is not a JSON object throws inside the
                    // try and lands in the catch, which gives 2.
                    if (jsonObj["code"].ToString().Equals("200"))
                    {
                        ConstDefine.logUploadAbility = 1;
                    }
                    else
                    {
                        ConstDefine.logUploadAbility = 0;
                    }

                }
                catch
                {
                    ConstDefine.logUploadAbility = 2;
                }
            });
        }

        /// <summary>
        /// Picks the cast view from saved state. With no remembered device, the login state chooses
        /// between Login_NoDeviceView and NotLogin_NotConnectView_1; with one, the old-device view.
        /// showAlart also makes the native input disconnect call and asks the old-device view to
        /// alert; showMain controls whether the window is shown and the tray icon reset to
        /// disconnected. Exceptions are swallowed, and the icon message still goes out.
        /// </summary>
        private void CheckView4Show(bool showAlart = false, bool showMain = true)
        {
            try
            {
                log.Debug("enter CheckView4Show");

                // Resets the connection state first; every view chosen below is a not-connected
                // view.
                ConstDefine.ConningState = ConnState.NotConnect;

                string oldDeviceName = ConfigDataInfoHelper.getLastDevName();

                if (string.IsNullOrEmpty(oldDeviceName))
                {
                    if (ConstDefine.IsUserLogin)
                    {
                        ShowLogin_NoDeviceView(new ShowLoginNoDeviceViewMessage());
                    }
                    else
                    {
                        ShowNotLogin_NotConnectView_1(new ShowNotLoginNotConnectViewMessage());
                    }
                }
                else
                {
                    log.Info("send ShowOldDevicedMessage");
                    // ShowAlert example: showAlart true while isRestaringDeivce is false gives an
                    // alert; during a Wi-Fi/Bluetooth restart it stays false.
                    OldDeviceConnect(new ShowOldDevicedMessage() { OldDevicedName = oldDeviceName, OldDeviceType = ConfigDataInfoHelper.getLastDevType(), ShowAlert = showAlart && !isRestaringDeivce });
                    if (showMain)
                    {
                        this.Visibility = Visibility.Visible;
                    }
                }
                if (showAlart)
                {
                    // Only the alert path makes this native call; the silent path leaves it out.
                    LoadDll.GetInstance().CS_API_ICDF_Input_DisConnect();
                }


            }
            catch
            {
            }

            if (showMain)
            {
                Messenger.Default.Send<IconChangeMessage>(new IconChangeMessage() { IsConnect = false });
            }
        }

        /// <summary>
        /// Registered on the bool token of the same name. After a connection it swaps the two
        /// success views when the account match with the phone changes: same account moves
        /// NewConnectionSuccess to ConnectionSuccessWithLogin, a different account the reverse. It
        /// does nothing when neither BT nor P2P is connected, or when the view already matches.
        /// </summary>
        private void SwitchViewByAccountStateAfterConnected(bool isSameAccount)
        {
            // Runs on a worker; ShowNewCuccess and ShowOldSuccess marshal to the UI thread
            // themselves.
            Task.Run(() => {
                try
                {
                    if (!ConstDefine.IsBT_Connect && !ConstDefine.IsP2P_Connect)
                    {
                        return;
                    }
                    log.Info(string.Format("NewHomeWindow.SwitchViewByAccountStateAfterConnected:isSameAccount=>{0}", isSameAccount));
                    if (isSameAccount && CastContent is NewConnectionSuccess)
                    {
                        ShowNewCuccess();
                    }
                    else if (!isSameAccount && CastContent is ConnectionSuccessWithLogin)
                    {
                        ShowOldSuccess();
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NewHomeWindow.SwitchViewByAccountStateAfterConnected.Err:" + ex.Message);
                }
            });
        }

        /// <summary>
        /// Before any connection and with no remembered device, swaps the two no-device views when
        /// the login state changes. It returns when connected or when a device is remembered, since
        /// CheckView4Show shows the old-device view then. Only the opposite view is replaced, so
        /// views such as the QR view stay.
        /// </summary>
        private void SwitchViewByLoginStateBeforeConnected(bool isLogin)
        {
            if (ConstDefine.IsBT_Connect || ConstDefine.IsP2P_Connect)
            {
                return;
            }
            string oldDeviceName = ConfigDataInfoHelper.getLastDevName();
            if (!string.IsNullOrEmpty(oldDeviceName))
            {
                return;
            }
            if (isLogin)
            {
                if (CastContent is NotLogin_NotConnectView_1)
                {
                    ShowLogin_NoDeviceView(new ShowLoginNoDeviceViewMessage());
                }
            }
            else
            {
                if (CastContent is Login_NoDeviceView)
                {
                    ShowNotLogin_NotConnectView_1(new ShowNotLoginNotConnectViewMessage());
                }
            }

        }

        /// <summary>
        /// Shows the outdated-driver dialog when the message forces it or SetupVerCheckHelper
        /// reports the driver is not OK. The check runs on a worker and the dialog on the UI thread
        /// through BeginInvoke, so the caller doesn't wait.
        /// </summary>
        private void CheckWifiDriverVertionIsTooLow(WifiDriverVertionTooLowMessage msg)
        {
            Task.Run(() =>
            {
                if (msg.IsShowMsgDirectly || !SetupVerCheckHelper.CheckWifiDriverOK())
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        string title = LANBETECMethod.GetLanguageText("NEWSTRING_N0063");
                        string message = LANBETECMethod.GetLanguageText("NEWSTRING_N0064");
                        try
                        {
                            // DriverData is split into a four-character and a two-character part
                            // for the message; e.g. "20190312" gives "2019" and "03". If it is too
                            // short, Substring throws and the fixed pair "2018", "01" is used; if
                            // the format string doesn't fit either, the message stays unformatted.
                            message = string.Format(message, ConstDefine.DriverData.Substring(0, 4), ConstDefine.DriverData.Substring(4, 2));
                        }
                        catch
                        {
                            try
                            {
                                message = string.Format(message, "2018", "01");
                            }
                            catch
                            {
                            }
                        }
                        PopUpWindowWithURL pw = new PopUpWindowWithURL(
                                    title,
                                    message,
                                    "",
                                    LANBETECMethod.GetLanguageText("HOME_MENU_EIXT"),
                                    Visibility.Visible, Visibility.Visible,
                                    LANBETECMethod.GetLanguageText("OS121NEWSTRING_SetUpMessage11"),
                                    (obj) =>
                                    {
                                        // The help button opens a driver-update help page in the
                                        // default browser through the shell.
                                        Process.Start(new ProcessStartInfo("https://support.microsoft.com/windows/update-drivers-in-windows-10-ec62f46c-ff14-c91d-eead-d7126dc1f7b6") { UseShellExecute = true });
                                    }, Visibility.Collapsed);
                        // A false result sends CloseDialogMessage.
                        bool isOk = pw.ShowDialog().Value;
                        if (!isOk) Messenger.Default.Send<CloseDialogMessage>(new CloseDialogMessage());
                    }));
                }
            });
        }

        /// <summary>
        /// Two Invoke calls: the first shows the window with the plain background, the second swaps
        /// in the cached view under LockCtrlObj. Invoke blocks the caller, so when this runs off
        /// the UI thread the view is in place on return.
        /// </summary>
        private void ShowNotLogin_NotConnectView_1(ShowNotLoginNotConnectViewMessage msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                SetMainContentBG(false);
                this.Visibility = Visibility.Visible;
            }));

            this.Dispatcher.Invoke(new Action(() =>
            {
                lock (LockCtrlObj)
                {
                    if (_NotLogin_NotConnectView_1 == null)
                    {
                        _NotLogin_NotConnectView_1 = new NotLogin_NotConnectView_1();
                    }

                    CastContent = _NotLogin_NotConnectView_1;
                }
            }));
        }

        /// <summary>
        /// Same as ShowNotLogin_NotConnectView_1 for the logged-in, no-device view, in one Invoke.
        /// The view is created once and reused.
        /// </summary>
        private void ShowLogin_NoDeviceView(ShowLoginNoDeviceViewMessage msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                SetMainContentBG(false);
                this.Visibility = Visibility.Visible;
                lock (LockCtrlObj)
                {
                    if (_Login_NoDeviceView == null)
                    {
                        _Login_NoDeviceView = new Login_NoDeviceView();
                    }


                    CastContent = _Login_NoDeviceView;
                }

            }));
        }

        /// <summary>
        /// Unlike the two methods above it doesn't marshal, so the caller must already be on the UI
        /// thread; any exception is swallowed.
        /// </summary>
        private void ShowWelcomeUI()
        {
            try
            {
                SetMainContentBG(false);
                this.Visibility = Visibility.Visible;
                lock (LockCtrlObj)
                {
                    if (welcome == null)
                    {
                        welcome = new WelcomeUC();
                    }
                    
                    CastContent = welcome;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds the menu from localized text and XAML geometries, and resets the title and
        /// login caption. LanguageChange calls it again so the texts follow the language. OShare
        /// and Setting are collapsed (Setting has no icon and is reached by Btn_Settings_Click),
        /// and Office is hidden when VerArea is 1 or IsAbroad.
        /// </summary>
        private void InitView()
        {
            MenuBarItems = new ObservableCollection<MenuBarItem>();
            MenuBarItems.Add(new MenuBarItem() { Key = MENU_CAST, Title = LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT"), Icon = (Geometry)Resources["CastGeometry"], IsLineVisiable = !VerArea.Equals((short)1) });
            MenuBarItems.Add(new MenuBarItem() { Key = MENU_OSHARE, Title = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0040"), Icon = (Geometry)Resources["OShareGeometry"] ,Visibility = System.Windows.Visibility.Collapsed});
            MenuBarItems.Add(new MenuBarItem() { Key = MENU_OFFICE, Title = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0234"), ToolTipText = LANBETECMethod.GetLanguageText("OWork_0001"), Icon = (Geometry)Resources["OworkGeometry"], IsLineVisiable = false, ToolTipVisibility = Visibility.Visible, Visibility = (VerArea.Equals((short)1) || IsAbroad) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible });
            MenuBarItems.Add(new MenuBarItem() { Key = MENU_SETTING, Title = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0081"), Icon = null, Visibility = Visibility.Collapsed });

            // Title and logo both take the localized product name.
            txtLogo.Text = LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT");
            // A second start finds the running window by this title (App.Report).
            Title = txtLogo.Text;

            // When VerArea is 1 the avatar and caption are left as they are and the cast view is
            // chosen at once instead.
            if (!VerArea.Equals((short)1))
            {
                // The setter loads this placeholder only if the avatar URL actually changes, so a
                // later run of InitView doesn't reload it.
                HeaderImageUrl = "pack://application:,,,/Static/res/images/Img_OS13.1/UserNotLogin.png";
                TxtLoginState = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0131");
            }
            else
            {
                CheckView4Show();
            }
        }

        /// <summary>
        /// Drags the window only while the left button is held within the top 50 pixels. Resizing
        /// is switched off during DragMove and restored after it, with UpdateLayout around each
        /// change; DragMove returns when the button is released.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            int vMaskHeight = 50;
            if (e.GetPosition(this).Y > vMaskHeight) return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ResizeMode oldMode = ResizeMode;
                ResizeMode = ResizeMode.NoResize;
                this.UpdateLayout();
                this.DragMove();
                ResizeMode = oldMode;
                this.UpdateLayout();
            }
        }

        /// <summary>
        /// Returns to the last visible tab, or to Cast if none has been chosen yet, through
        /// ShowNewHomeTabMessage.
        /// </summary>
        private void Btn_NavGoBack_Click(object sender, RoutedEventArgs e)
        {
            if (lastSelectMenu != null)
            {
                Messenger.Default.Send<ShowNewHomeTabMessage>(new ShowNewHomeTabMessage(lastSelectMenu.Key));
            }
            else
            {
                Messenger.Default.Send<ShowNewHomeTabMessage>(new ShowNewHomeTabMessage(MENU_CAST));
            }
        }
        /// <summary>
        /// Goes through ShowNewHomeTabMessage rather than setting SelectedMenu, so the tab change
        /// and OpenWindow both happen in ShowNewHomeTab; a second click on settings is ignored.
        /// </summary>
        private void Btn_Settings_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedMenu != null && SelectedMenu.Key == MENU_SETTING)
            {
                return;
            }
            else
                Messenger.Default.Send<ShowNewHomeTabMessage>(new ShowNewHomeTabMessage(MENU_SETTING));
        }

        private void Btn_Min_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// The default-close setting decides: false only hides the window and the app keeps
        /// running; true kills the child process and sends CloseDialogMessage.
        /// </summary>
        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            if (!ConfigDataInfoHelper.getDefaultClose())
            {
                Visibility = Visibility.Hidden;
            }
            else
            {
                Messenger.Default.Send(new CommonNoParamMessage(), CommonMVVMToken.KillOworkProcess);
                Messenger.Default.Send<CloseDialogMessage>(new CloseDialogMessage());
            }
        }

        /// <summary>
        /// Registrations are keyed on this window, so Messenger.Default.Unregister(this) in
        /// ExitAppFromIconAct drops them all at once. Messenger calls handlers on the sender's
        /// thread, which is why most handlers marshal with Dispatcher.
        /// </summary>
        private void InitMessage()
        {
            Messenger.Default.Register<ShowNewDeviceMessage>(this, ShowNewDeviceConnect);
            Messenger.Default.Register<ShowOldDevicedMessage>(this, OldDeviceConnect);
            Messenger.Default.Register<SendBroducastMessage>(this, ConnectOldDeviceAct);
            Messenger.Default.Register<ShowQRMessage>(this, ShowQRCodeAct);
            Messenger.Default.Register<PhoneSureConMessage>(this, PhoneSureConDialog);
            Messenger.Default.Register<ConnectMessage>(this, ConnectMessageAct);
            Messenger.Default.Register<ConnectOkMessage>(this, ConnectOkDialog);
            Messenger.Default.Register<ConnectSuccessMessage>(this, ShowCastAct);
            Messenger.Default.Register<StartAcceptOAFAccessoryMessage>(this, StartAcceptOAFAccessory);
            Messenger.Default.Register<AutoReConnectingMessage>(this, AutoReConnectingDialog);
            Messenger.Default.Register<StopCastMessage>(this, StopCastAct);
            Messenger.Default.Register<CloseCastDisMessages>(this, CloseCastDisalog);
            Messenger.Default.Register<AutoReConMessage>(this, AutoReConDialog);
            Messenger.Default.Register<BreakReConMessage>(this, BreakReConDialog);
            Messenger.Default.Register<UpdateHomeBGMessage>(this, UpdateHomeBGAct);
            Messenger.Default.Register<ShowWelcomMessage>(this, ShowWelcomAct);
            Messenger.Default.Register<ExitAppMessage>(this, ExitAppAct);
            Messenger.Default.Register<CancelExitAppMessage>(this, CancelExitAppAct);
            Messenger.Default.Register<ShowNewUIMessage>(this, ShowWindowsAct);
            Messenger.Default.Register<ShowErrorWinMessage>(this, ShowErrorAct);
            Messenger.Default.Register<ShowQuestionCheck>(this, ShowQuestion);
            Messenger.Default.Register<ShowFailedCheckingMessage>(this, ShowCheckingAct);
            Messenger.Default.Register<ShowAboutMessage>(this, ShowAbnoutAct);
            Messenger.Default.Register<ClipbordSettingMessage>(this, ChangeClipbordSettingAct);
            Messenger.Default.Register<NotifySettingMessage>(this, NotifySettingAct);
            Messenger.Default.Register<WiFiBlueToolMessage>(this, WiFiBlueToolDialog);
            Messenger.Default.Register<RestartWifiMessage>(this, RestartWifiAct);
            Messenger.Default.Register<ExitAppFromIcon>(this, ExitAppFromIconAct);
            Messenger.Default.Register<ShowBackupWindowMessage>(this, ShowBackUpAct);
            // Same message type as the line above, but only sends with the "FMR" token reach this
            // handler; sends without a token go to ShowBackUpAct.
            Messenger.Default.Register<ShowBackupWindowMessage>(this, "FMR", ShowFileMannageRemovedAct);
            Messenger.Default.Register<CancelBleConnectMessage>(this, CancelBleAct);
            Messenger.Default.Register<DisConnectFileMessage>(this, NewDragFileFailDialog);
            Messenger.Default.Register<RegisterICDFMessage>(this, RegisterICDFAct);
            Messenger.Default.Register<BlenotSupportMessage>(this, ShowQRcodeAct);
            Messenger.Default.Register<GobackCheckViewMessage>(this, Check4ShowAct);
            Messenger.Default.Register<ReceiveNewFileAcceptMessage>(this, ReceiveNewFileAct);
            Messenger.Default.Register<DisconnectWithNetWrokMessage>(this, DisconnectWithNetAct);
            Messenger.Default.Register<OAFConnectOKMessage>(this, OAFConnectOKAct);
            Messenger.Default.Register<SystemPowerSuspendMessage>(this, SystemPowerSuspendAct);
            Messenger.Default.Register<QRCodeLoadFailMessage>(this, ShowQRCodeLoadFail);
            Messenger.Default.Register<RestartComputerMessage>(this, ShowRestartComputerAct);
            // Senders can ask for the driver check again; IsShowMsgDirectly skips the version
            // test.
            Messenger.Default.Register<WifiDriverVertionTooLowMessage>(this, CheckWifiDriverVertionIsTooLow);
            Messenger.Default.Register<AppExceptionMessage>(this, AppExceptionMessageHandle);
            Messenger.Default.Register<PoorNetworkMessage>(this, PoorNetworkMessageHandle);
            Messenger.Default.Register<ShowNewHomeTabMessage>(this, ShowNewHomeTab);
            Messenger.Default.Register<ToastToNewHomeWindowMessage>(this, ShowToast);
            // The connection views report a failed QR request and ask for the wait cursor here.
            Messenger.Default.Register<ShowErrorInfoMessage>(this, msg => ShowToast(new ToastToNewHomeWindowMessage(msg.ErrorMsg)));
            Messenger.Default.Register<ShowCursorMessage>(this, msg => this.Dispatcher.Invoke(() => this.Cursor = msg.TaregCursor));
            // String tokens must match the sender's, e.g. Send(new ShowDialogMsg("Logout"),
            // "ShowDialogMsg").
            Messenger.Default.Register<ShowDialogMsg>(this, "ShowDialogMsg", ShowDialogWin);
            Messenger.Default.Register<ShowNoticeMsg>(this, "ShowNoticeMsg", ShowNoticeWin);
            // The int is OpenLoginView's openType; 1 hooks the login window's OpenOwork event.
            Messenger.Default.Register<int>(this, "OpenLoginView", OpenLoginView);
            Messenger.Default.Register<object>(this, "HideUserInfo", HideUserInfoPanel);
            // UpdateUserInfo takes both outcomes: a valid user logs in, and an invalid or cleared
            // one resets the avatar and native account state.
            Messenger.Default.Register<CurrentUserInfo>(this, "UpdateUserInfo", UpdateUserInfo);
            Messenger.Default.Register<string>(this, "UpdateUserHead", UpdateUserHead);
            // Token-keyed, so only sends with CommonMVVMToken.KillOworkProcess reach it.
            Messenger.Default.Register<CommonNoParamMessage>(this, CommonMVVMToken.KillOworkProcess, KillOworkProcess);
            Messenger.Default.Register<ShowLoginNoDeviceViewMessage>(this, ShowLogin_NoDeviceView);
            Messenger.Default.Register<ShowNotLoginNotConnectViewMessage>(this, ShowNotLogin_NotConnectView_1);

            // StartMirror receives the sender as object: a value whose text is
            // "OneSpacePcStartMirror" marks the cast as started from the phone. The CastMessages
            // bridge below always sends null, which means not from the phone.
            Messenger.Default.Register<object>(this, "StartMirror_131",StartMirror);
            // The phone card, the notification list and the call pops ask for the cast with
            // CastMessages; it goes on as the banner's cast request.
            Messenger.Default.Register<CastMessages>(this, msg => Messenger.Default.Send<object>(null, "StartMirror_131"));
            Messenger.Default.Register<NotifyLanguageChangedMessage>(this, LanguageChange);

            // GetLevelMessage only triggers the two ConstDefine notifications, on a worker.
            Messenger.Default.Register<GetLevelMessage>(this, GetLevelAct);
            // Senders pass true when the account matches the phone, false when it doesn't.
            Messenger.Default.Register<bool>(this, "SwitchViewByAccountStateAfterConnected", SwitchViewByAccountStateAfterConnected);

            // Phone calls and the phone's clipboard, as LoadDll reports them.
            Messenger.Default.Register<Slogan.Entity.Message.PhoneCallMessage>(this, ConstDefine.PhoneCallHelper.ShowPhoneCallWin);
            Messenger.Default.Register<PhoneCallMessageV2>(this, ConstDefine.PhoneCallHelper.ShowPhoneCallWin);
            Messenger.Default.Register<PhoneCallingMessage>(this, "OpenWindow", ConstDefine.PhoneCallHelper.OpenPhoneCallingWin);
            Messenger.Default.Register<ShowMultCallMessage>(this, ConstDefine.PhoneCallHelper.ShowMultCallWin);
            Messenger.Default.Register<PhoneCallErrMsg>(this, ConstDefine.PhoneCallHelper.ShowPhoneCallErrWin);
            Messenger.Default.Register<ClosePhoneCallMsg>(this, "ClosePhoneCallWin", ConstDefine.PhoneCallHelper.ClosePhoneCallWin);
            Messenger.Default.Register<CutboardMessage>(this, PopWindows.PopCutboardWindow.ShowCutboardPop);
            Messenger.Default.Register<CutboardMessageTips>(this, PopWindows.PopCutboardWindowTips.ShowCutboardTipsPop);
            // Files: Explorer's "send to phone", new files from the phone and the transfer results.
            Messenger.Default.Register<ShellSendFileMessage>(this, FiletransWindow.ShellSendFileAct);
            Messenger.Default.Register<NewFileMessage>(this, PopWindows.NewFileWindow.NewFileAct);
            Messenger.Default.Register<NewFileOk>(this, PopWindows.NewFilePop.NewFileOkAct);
            Messenger.Default.Register<FileTransferOk>(this, PopWindows.FileTransferPop.FileTransferOkAct);
        }

        /// <summary>
        /// Opens at most one file-manager window: if OnLoadFileManagerAdapt.IsExist, only a log
        /// line; otherwise a new window for obj.FullPath, shown and then set topmost.
        /// </summary>
        private void ShowFileMannageRemovedAct(ShowBackupWindowMessage obj)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (PopWindows.OnLoadFileManagerAdapt.IsExist)
                {
                    log.Info("ShowFileMannageRemovedAct.WinExisted!");
                }
                else
                {
                    PopWindows.OnLoadFileManagerAdapt winFm = new PopWindows.OnLoadFileManagerAdapt(obj.FullPath);
                    winFm.Show();
                    winFm.Topmost = true;
                }
            });
        }

        /// <summary>
        /// Runs both ConstDefine notifications on a worker so the sender isn't held up; failures
        /// are only logged.
        /// </summary>
        public void GetLevelAct(GetLevelMessage obj)
        {
            Task.Run(() =>
            {
                try
                {
                    ConstDefine.SendPhoneVersion();
                    ConstDefine.NotifyIsNeedPhoneCallPrivacy();
                }
                catch (Exception ex)
                {
                    log.Error("NewHomeWindow.GetLevelAct.Err:" + ex.Message);
                }
            });
        }

        /// <summary>
        /// Dialog switch keyed by DialogType. Most cases show a modal dialog owned by this window;
        /// some write the result back into param (DialogResult, IsChecked), which the sender can
        /// read once Send returns, since Messenger calls this synchronously and ShowDialog blocks.
        /// Unknown types are ignored; a null param returns after logging.
        /// </summary>
        private void ShowDialogWin(ShowDialogMsg param)
        {
            // Centres a window in the area right of leftBorder. Example: Left 100, ActualWidth
            // 900, leftBorder 200, dialog 300 wide gives (900 - 200 - 300) / 2 + 100 + 200 = 500.
            void SetLocation(object sender)
            {
                Window win = sender as Window;
                if (win != null)
                {
                    win.Left = (ActualWidth - leftBorder.ActualWidth - win.ActualWidth) / 2 + Left + leftBorder.ActualWidth;
                    win.Top = (ActualHeight - win.ActualHeight) / 2 + Top;
                }
            }

            log.Info(string.Format("receive {0}, MsgID:{1}, DialogType = {2}", "ShowDialogMsg", param?.MessageID, param?.DialogType));
            if (param == null)
                return;
            switch (param.DialogType)
            {
                case "LoginFailture":
                    {
                        // The saved account is deleted before the dialog, so cancelling still
                        // leaves the user logged out; confirming opens the login window.
                        ConstDefine.DeleteAccountInfo();
                        Slogan.View.View_OS13._1.ShowDialogMsgWin dialog = new View_OS13._1.ShowDialogMsgWin()
                        {
                            Title_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0155"),
                            Content_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0156"),
                            Cancel_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0157"),
                            Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0158"),
                            LeftOffset = 233,
                        };
                        dialog.Owner = this;
                        dialog.ShowDialog();
                        if (true == dialog.DialogResult)
                        {
                            OpenLoginView();
                        }
                    }
                    break;
                case "Logout":
                    {
                        try
                        {
                            Slogan.View.View_OS13._1.ShowDialogMsgWin dialog = new View_OS13._1.ShowDialogMsgWin()
                            {
                                Title_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0155"),
                                Content_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0161"),
                                Cancel_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0162"),
                                Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0163"),
                                LeftOffset = 233,
                            };
                            dialog.Owner = this;
                            dialog.ShowDialog();
                            // Cancelling ends here with nothing changed. A null result throws on
                            // .Value and ends in the catch, which only logs.
                            if (!dialog.DialogResult.Value)
                                break;
                            // Local clean-up first: clear the saved and in-memory user and
                            // broadcast it, so UpdateUserInfo takes its not-valid branch (default
                            // avatar, native account token cleared). Then the user panel closes
                            // and the native layer logs out.
                            ConstDefine.DeleteAccountInfo();
                            ConstDefine.CurrentUser.Valid = false;
                            ConstDefine.CurrentUser.SsoId = ConstDefine.CurrentUser.ErrorMsg = ConstDefine.CurrentUser.HeadLocalPath
                                = ConstDefine.CurrentUser.AccountName = ConstDefine.CurrentUser.UserName = ConstDefine.CurrentUser.Avatar = string.Empty;
                            Messenger.Default.Send<CurrentUserInfo>(ConstDefine.CurrentUser, "UpdateUserInfo");
                            HideUserInfoPanel(new object());
                            LoadDll.GetInstance().LogOut();
                            DataReportHelper.ReportS024();
                            // Server logout and the broadcasts run on a worker. SessionId is
                            // cleared last because ConstDefine.Logout is handed it at the start of
                            // this block.
                            Task.Run(() => {
                                ConstDefine.Logout(ConstDefine.SessionId);
                                KillOworkProcess(null);
                                Messenger.Default.Send(new ShowNewHomeTabMessage(MENU_CAST));
                                Messenger.Default.Send(new MinCloseSubWindow() { CloseRelay = true });
                                Messenger.Default.Send(new ShowNoticeMsg("AppRelay") { NoticeParam = new AppRelayRev() { Relay_Extend_Key_Icon_Status = null } }, "ShowNoticeMsg");
                                Messenger.Default.Send(new RemoteAccountStatusChangeMessage() { IsSame = false });
                                // With false, SwitchViewByAccountStateAfterConnected moves a
                                // logged-in success view back to NewConnectionSuccess.
                                Messenger.Default.Send<bool>(false, "SwitchViewByAccountStateAfterConnected");
                                // Acts only when nothing is connected and no device is remembered.
                                SwitchViewByLoginStateBeforeConnected(false);
                                ConstDefine.SessionId = string.Empty;
                            });
                        }
                        catch (Exception ep)
                        {
                            log.Error("调用账号退出接口返回的数据:" + ep.Message);
                        }
                    }
                    break;
                case "P2P_ConflictA":
                    //连接冲突
                    Slogan.View.View_OS13._1.ShowDialogMsgWin dialogA = new View_OS13._1.ShowDialogMsgWin()
                    {
                        Title_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0155"),
                        Content_Text = string.Format(LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0166"), "连接"),
                        Cancel_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0162"),
                        Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0167"),
                        LeftOffset = 233,
                    };
                    dialogA.Owner = this;
                    dialogA.ShowDialog();
                    var resultA = dialogA.DialogResult;
                    break;
                case "P2P_ConflictB":
                    Slogan.View.View_OS13._1.ShowDialogMsgWin dialogB = new View_OS13._1.ShowDialogMsgWin()
                    {
                        Title_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0155"),
                        Content_Text = string.Format(LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0168"), "连接"),
                        Cancel_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0162"),
                        Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0167"),
                        LeftOffset = 233,
                    };
                    dialogB.Owner = this;
                    dialogB.ShowDialog();
                    var resultB = dialogB.DialogResult;

                    break;
                case "Help":
                    Slogan.View.View_OS13._1.ShowDialogMsgWin dialog2 = new View_OS13._1.ShowDialogMsgWin()
                    {
                        Title_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0159"),
                        Content_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0160"),
                        Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0157"),
                        IsCancelVisiable = Visibility.Collapsed,
                        LeftOffset = 233,
                    };
                    dialog2.Owner = this;
                    dialog2.ShowDialog();
                    break;
                case "PcTurnOnWLAN":
                    // The dialog runs through Dispatcher.Invoke, so the case works when the
                    // message comes from a worker. The result and the do-not-ask box go back into
                    // param for the sender.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Slogan.View.View_OS13._1.ShowDialogMsgWin dialog3 = new View_OS13._1.ShowDialogMsgWin()
                        {
                            Title_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0189"),
                            Content_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0190"),
                            Cancel_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0191"),
                            Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0192"),
                            NotPromptAgain_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0193"),
                            DontAskAgain = true,
                        };
                        dialog3.Owner = this;
                        param.DialogResult = dialog3.ShowDialog();
                        param.IsChecked = dialog3.DontAskAgain;
                    }));
                    break;
                case "Disconnect_SameAccount":
                    Slogan.View.View_OS13._1.ShowDialogMsgWin dialog4 = new View_OS13._1.ShowDialogMsgWin()
                    {
                        Title_Text = string.Format(LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0164"), ConstDefine.oafPeerDevName),
                        Content_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0233"),
                        Cancel_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0162"),
                        Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0165"),
                        LeftOffset = 233,
                    };
                    dialog4.Owner = this;
                    param.DialogResult = dialog4.ShowDialog();
                    // Confirming disconnects with setBlackList true; the different-account case
                    // below passes false.
                    if (true == param.DialogResult)
                    {
                        Disconnect(true);
                    }
                    break;
                case "Disconnect_DiffAccount":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        View_OS13._1.ShowDialogMsgWinNoContent dialog5 = new View_OS13._1.ShowDialogMsgWinNoContent()
                        {
                            Title_Text = string.Format(LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0164"), ConstDefine.oafPeerDevName),
                            Cancel_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0162"),
                            Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0165"),
                            LeftOffset = 233,
                        };
                        dialog5.Owner = this;
                        param.DialogResult = dialog5.ShowDialog();
                        if (true == param.DialogResult)
                        {
                            Disconnect(false);
                        }
                    }));
                    break;
                case "StartRelayFail":
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        View_OS13._1.ShowDialogMsgWin dialog6 = new View_OS13._1.ShowDialogMsgWin()
                        {
                            Title_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0010"),
                            Content_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0230"),
                            Confirm_Text = LANBETECMethod.GetLanguageText("WIFI_DIRECT_ERROR_BUT_TEXT"),
                            IsCancelVisiable = Visibility.Collapsed
                        };
                        dialog6.Owner = this;
                        param.DialogResult = dialog6.ShowDialog();
                    }));
                    break;
                case "RelayDisconnect":
                    log.Info(string.Format("ShowDialogMsg.RelayDisconnect:isRelayDisconnecting => {0}", isRelayDisconnecting));
                    // A RelayDisconnect arriving while its dialog is open returns here; the
                    // finally clears the flag once the dialog closes.
                    if (isRelayDisconnecting) { 
                        return;
                    }
                    isRelayDisconnecting = true;
                    try
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            View_OS13._1.ShowDialogMsgWin dialog6 = new View_OS13._1.ShowDialogMsgWin()
                            {
                                Title_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0010"),
                                Content_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0231"),
                                Confirm_Text = LANBETECMethod.GetLanguageText("WIFI_DIRECT_ERROR_BUT_TEXT"),
                                IsCancelVisiable = Visibility.Collapsed
                            };
                            dialog6.Owner = this;
                            param.DialogResult = dialog6.ShowDialog();
                        }));
                    }
                    finally
                    {
                        isRelayDisconnecting = false;
                    }

                    break;
                #region Help & Feedback

                case "HelpFeedback":
                    // Args[0] is parsed as the location type; e.g. Args = { "2" } opens
                    // HelpAndFeedbackWindow(2). Null or empty Args, or text that isn't an int,
                    // only logs a warning.
                    if ((param.Args?.Length ?? 0) > 0 && int.TryParse(param.Args[0].ToString(), out int locationType))
                    {
                        HelpAndFeedbackWindow helpFeedbackWin = new HelpAndFeedbackWindow(locationType);
                        helpFeedbackWin.Owner = this;
                        // SetLocation runs on Loaded, when the dialog's ActualWidth and
                        // ActualHeight are known.
                        helpFeedbackWin.Loaded += (object sender, RoutedEventArgs e) => SetLocation(sender);
                        helpFeedbackWin.ShowDialog();
                    }
                    else
                    {
                        log.Warn($"locationType args error, not to show {"HelpAndFeedbackWindow"}, args[0] = [{((param.Args?.Length ?? 0) > 0 ? param.Args[0] : "null")}]");
                    }
                    break;

                case "ConnectionHelp":
                    ConnectionHelpWindow connectionHelpWin = new ConnectionHelpWindow();
                    // Same centring as the feedback window.
                    connectionHelpWin.Loaded += (object sender, RoutedEventArgs e) => SetLocation(sender);
                    connectionHelpWin.Owner = this;
                    connectionHelpWin.ShowDialog();
                    break;

                #endregion Help & Feedback

                default:
                    break;
            }
        }

        /// <summary>
        /// Non-modal notices, all created on the UI thread. Each type is its own window shown with
        /// Show, so several can be open together; only PhoneKaiWLAN keeps to one at a time. A null
        /// param and unknown types are ignored.
        /// </summary>
        private void ShowNoticeWin(ShowNoticeMsg param)
        {
            if (param == null)
                return;

            Dispatcher.Invoke(new Action(() =>
            {
                switch (param.NoticeType)
                {
                    case "P2P_ConflictA"://连接冲突
                        NoticeWin_P2PConflict noticeP2P = new NoticeWin_P2PConflict(param)
                        {
                            Content_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0216"),
                            Cancel_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0162"),
                            Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0167"),
                        };
                        noticeP2P.Show();
                        break;
                    case "P2P_ConflictB"://断开冲突
                        NoticeWin_P2PConflict noticeP2P2 = new NoticeWin_P2PConflict(param)
                        {
                            Content_Text = string.Format(LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0217"), 
                                                         LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0120")),
                            Cancel_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0162"),
                            Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0167"),
                        };
                        noticeP2P2.Show();
                        break;
                    case "DevConnected"://设备已连接
                        NoticeWin_Connected noticeConnected = new NoticeWin_Connected();
                        noticeConnected.Show();
                        break;
                    case "RevCheckCode":
                        NoticeWin_Verification noticeVerification = new NoticeWin_Verification(param.NoticeParam as MsgCheckCode);
                        noticeVerification.Show();
                        break;
                    case "AppRelay":
                        AppRelayRev appRelayRev = param.NoticeParam as AppRelayRev;
                        if (appRelayRev == null)
                            break;
                        //弹框显示图标
                        if ("show" == appRelayRev.Relay_Extend_Key_Icon_Status)
                        {
                            // When the cast window is open, not minimized and active, the show
                            // notice is dropped; this return leaves only the dispatched action.
                            var ignoreAtMainWindow = ConstDefine.CaseWindow != null && ConstDefine.CaseWindow.WindowState != System.Windows.WindowState.Minimized && ConstDefine.CaseWindow.IsActived;
                            if (ignoreAtMainWindow)
                            {
                                log.Info(string.Format("ShowNoticeWin.ShowNoticeMsg.AppRelay.ignoreAtMainWin:{0}", ignoreAtMainWindow));
                                return;
                            }
                            Messenger.Default.Send<AppRelayRev>(appRelayRev, "RevAppRelayMsg");
                        }
                        else
                        {
                            // A hide is forwarded too, and then the open relay notice is closed by
                            // its key.
                            Messenger.Default.Send<AppRelayRev>(appRelayRev, "RevAppRelayMsg");
                            Messenger.Default.Send<string>("Notice_AppRelay", "CloseNoticeMsg");
                        }
                        break;
                    case "MaterialCirculation":
                        MaterialCirculation mc = param.NoticeParam as MaterialCirculation;
                        if (mc == null) break;
                        NoticeWin_MaterialCirculation noticeMC = new NoticeWin_MaterialCirculation(mc);
                        noticeMC.Show();
                        break;
                    case "PhoneKaiWLAN":
                        if (isTurnOnPhoneWifiNotified)
                        {
                            break;
                        }
                        NoticeWin_PhoneTurnOnWLAN win_PhoneTurnOnWLAN = new NoticeWin_PhoneTurnOnWLAN(param)
                        {
                            Content_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0195"),
                            Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0196"),
                        };
                        // Loaded and Unloaded set and clear the flag, so a second PhoneKaiWLAN is
                        // dropped only while a notice is loaded.
                        win_PhoneTurnOnWLAN.Loaded += (s, e) => {
                            isTurnOnPhoneWifiNotified = true;
                        };
                        win_PhoneTurnOnWLAN.Unloaded += (s, e) => {
                            isTurnOnPhoneWifiNotified = false;
                        };
                        win_PhoneTurnOnWLAN.Show();
                        break;
                    case "PcKaiWLAN":
                        NoticeWin_PCTurnOnWLAN win_PcTurnOnWLAN = new NoticeWin_PCTurnOnWLAN(param)
                        {
                            Title_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0189"),
                            Content_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0190"),
                            Cancel_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0191"),
                            Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0192"),
                            NotPromptAgain_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0193"),
                        };
                        win_PcTurnOnWLAN.Show();
                        break;
                    case "InternetUnavailable":
                        // Non-modal but owned by this window.
                        ShowDialogMsgTPM m = new ShowDialogMsgTPM()
                        {
                            Title_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0198"),
                            Content_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0199"),
                            Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0200"),
                            LeftOffset = 233,
                        };
                        m.Owner = this;
                        m.Show();
                        break;
                    default:
                        break;
                }

            }));
        }

        /// <summary>
        /// User-started disconnect. State flags are set first (autoconnect on, state Connecting,
        /// DisconnectFromPC, no auto-reconnect); sub-windows and the cast close and notices are
        /// cleared; then the native stop and follow-up messages run on a worker. Exceptions before
        /// the worker are logged only.
        /// </summary>
        private void Disconnect(bool setBlackList)
        {
            try
            {
                log.Info("NewHomeWindow.Disconnect by click button");
                ConstDefine.autoconnect = true;
                ConstDefine.ConningState = ConnState.Connnecting;
                ConstDefine.DisconnectFromPC = true;
                
                ConstDefine.AutoReconnecting = false;
                Messenger.Default.Send(new MinCloseSubWindow() { CloseRelay = true });
                Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());
                NoticeManager.Instance.CloseAllNotice();

                Task.Run(() =>
                {
                    // setBlackList true gives native flag 0, false gives 1.
                    int flag = setBlackList ? 0 : 1;
                    LoadDll.GetInstance().CS_API_ONet_StopAllOAccessory(0, flag, "0.0.0.0");
                    Messenger.Default.Send<InputMethodStatusMessage>(new InputMethodStatusMessage() { IMEEnabled = false });
                    // AutoReConnectingDialog handles this and moves the cast view back to the old
                    // device.
                    Messenger.Default.Send(new AutoReConnectingMessage());
                });
            }
            catch (Exception ex)
            {
                log.Error("NewHomeWindow.Disconnect.Err:" + ex.Message);
            }
        }

        /// <summary>
        /// Cached cast views. Some are reused (welcome, QR, request, old device); others are
        /// rebuilt on each use (fail views, connecting, new device).
        /// </summary>
        WelcomeUC welcome = null;
        NewConnectionFailCheck failCheck = null;
        NewConnectionFail failUC = null;
        NewConnectionFailOK nofailUC = null;
        NewConnectionFailChecking FaileChecking = null;
        /// <summary>
        /// Clipboard listener shared by the process, created lazily by ChangeClipbordSettingAct or
        /// ShareCutBoard. Handlers are removed before being added, so cn_ClipboardUpdate is
        /// attached at most once.
        /// </summary>
        public static ClipboardNotification cn;
        NewOnConnection ConnectingUC = null;
        ConnectRequest ConnectReq = null;
        ConnectScanQRCode QRView = null;
        ConnectingOldDevice ConnectOldDev = null;
        ConnectOldDevice connectOldDevice = null;
        NewDeviceConnectFindUC newDevicedConnect = null;

        /// <summary>
        /// Invoke, because InitView touches XAML elements and the language message can come from
        /// any thread.
        /// </summary>
        private void LanguageChange(NotifyLanguageChangedMessage msg)
        {
            this.Dispatcher.Invoke(new Action(InitView));
        }

        /// <summary>
        /// Shows obj.Message when IsShow is true and the text isn't blank, and hides the toast when
        /// IsShow is false. A null obj, or IsShow true with a blank message, does nothing.
        /// </summary>
        private void ShowToast(ToastToNewHomeWindowMessage obj)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (obj != null && obj.IsShow && !string.IsNullOrWhiteSpace(obj.Message))
                {
                    ToastContent.Text = obj.Message;
                    if (ToastBorder.Visibility == Visibility.Visible)
                    {
                        // Setting Hidden before Visible gives an already visible toast a fresh
                        // change to Visible for the new text.
                        ToastBorder.Visibility = Visibility.Hidden;
                    }
                    ToastBorder.Visibility = Visibility.Visible;
                }
                else if (obj != null && !obj.IsShow)
                {
                    if (ToastBorder.Visibility == Visibility.Visible)
                    {
                        ToastBorder.Visibility = Visibility.Hidden;
                    }
                }
            });
        }

        /// <summary>
        /// An empty key falls back to the current tab, else Cast, and is written back into the
        /// message. The first item with that key is selected; an unknown key leaves the selection
        /// as it is. The window is opened either way.
        /// </summary>
        private void ShowNewHomeTab(ShowNewHomeTabMessage obj)
        {
            this.Dispatcher.Invoke(() =>
            {

                if(string.IsNullOrEmpty(obj.Key))
                {
                    if(SelectedMenu!=null)
                    {
                        obj.Key = SelectedMenu.Key;
                    }
                    else
                    {
                        obj.Key = MENU_CAST;
                    }
                }

                if (MenuBarItems != null && MenuBarItems.Count > 0)
                {
                    foreach (MenuBarItem item in MenuBarItems)
                    {
                        if (item.Key == obj.Key)
                        {
                            SelectedMenu = item;
                            break;
                        }
                    }
                }
                OpenWindow();
            });
        }

        /// <summary>
        /// Masks the window and silently stops any cast (NeedSlient, so no alert), then shows a
        /// modal notice; after it closes, E017 is reported and the mask removed. BeginInvoke, so
        /// the sender doesn't wait for the dialog.
        /// </summary>
        private void ShowRestartComputerAct(RestartComputerMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() => {
                MaskGrid.Visibility = Visibility.Visible;
                try
                {
                    if (ConstDefine.CaseWindow != null)
                    {
                        if (ConstDefine.CaseWindow.IsVisible)
                        {
                            Messenger.Default.Send<StopCastMessage>(new StopCastMessage());
                            log.Info("line 402:Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());");
                        }
                        BreakReConDialog(new BreakReConMessage() { NeedSlient = true });
                    }
                }
                catch { }

                var title = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0002");
                var message = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0004");
                var btn = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                Visibility = Visibility.Visible;
                var window = new PopUpTipWindowQRCodeLoadFail(title, message, btn) { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                window.ShowDialog();

                DataReportHelper.ReportE017();
                MaskGrid.Visibility = Visibility.Collapsed;
            }));

        }

        /// <summary>
        /// Sleep is handled as a normal disconnect, with the alert.
        /// </summary>
        private void SystemPowerSuspendAct(SystemPowerSuspendMessage obj)
        {
            BreakReConDialog(new BreakReConMessage());
        }

        /// <summary>
        /// After a connection, optionally starts notification reading and the call audio callbacks,
        /// and loads the clipboard and do-not-disturb settings, then requests the remote device id.
        /// </summary>
        private void OAFConnectOKAct(OAFConnectOKMessage obj)
        {
            if (obj.IsNeedRegNotification)
            {
                RegIcdfNotification();
                // With the phone's info (its calls) come the call audio's callbacks, each
                // registered once, so that a call's sound plays on the PC.
                LoadDll.GetInstance().RegistInitPlayerCallback();
                LoadDll.GetInstance().RegistClosePlayerCallback();
                LoadDll.GetInstance().RegistGetPcPcmInfoData();
            }
            if (obj.IsNeedRegClipBoard)
            {
                RegClipBoard();
            }
            log.Debug("cwings OAFConnectOKAct");
            // The log reads ConstDefine.RemoteDeviceId right after the call, so it shows whatever
            // value is there when the call returns.
            LoadDll.GetInstance().CS_API_ONet_GetDeviceID(1);
            log.Debug("cwings OAFConnectOKAct OnOnetDeviceId:" + ConstDefine.RemoteDeviceId);
        }

        /// <summary>
        /// Reacts only when the QR view or the new-device search view is showing; each gets its own
        /// message, and after the modal notice the welcome message sends the view back through
        /// CheckView4Show.
        /// </summary>
        private void ShowQRCodeLoadFail(QRCodeLoadFailMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (CastContent is ConnectScanQRCode)
                {
                    MaskGrid.Visibility = Visibility.Visible;

                    var title = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0002");
                    var message = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0001");
                    var btn = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0003");
                    var window = new PopUpTipWindowQRCodeLoadFail(title, message, btn) { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                    window.ShowDialog();

                    MaskGrid.Visibility = Visibility.Collapsed;
                    Messenger.Default.Send<ShowWelcomMessage>(new ShowWelcomMessage());
                }
                else if (CastContent is NewDeviceConnectFindUC)
                {
                    MaskGrid.Visibility = Visibility.Visible;

                    var title = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0002");
                    var message = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0005");
                    var btn = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0003");
                    var window = new PopUpTipWindowQRCodeLoadFail(title, message, btn) { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                    window.ShowDialog();

                    MaskGrid.Visibility = Visibility.Collapsed;
                    Messenger.Default.Send<ShowWelcomMessage>(new ShowWelcomMessage());
                }
            }));
        }

        /// <summary>
        /// Offers to restart Wi-Fi and Bluetooth. Any cast is stopped and the connection broken
        /// silently, advertising stops, and a modal prompt asks. Confirming runs the restart on a
        /// background thread behind a loading overlay; declining removes the mask and picks the
        /// view again with CheckView4Show.
        /// </summary>
        private void RestartWifiAct(RestartWifiMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MaskGrid.Visibility = Visibility.Visible;
                try
                {
                    if (ConstDefine.CaseWindow != null)
                    {
                        if (ConstDefine.CaseWindow.IsVisible)
                        {
                            Messenger.Default.Send<StopCastMessage>(new StopCastMessage());
                            log.Info("line 492:Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());");
                        }
                        BreakReConDialog(new BreakReConMessage() { NeedSlient = true });
                    }
                }
                catch { }
                // Advertising is stopped before the prompt, whatever the answer.
                LoadDll.GetInstance().StopOAFAdvertise(true, 0);

                var title = LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP");
                var message = LANBETECMethod.GetLanguageText("NETWORK_DEVICE_ERROR_REBOOT_TIP");
                var yes = LANBETECMethod.GetLanguageText("NETWORK_DEVICE_REBOOT_BUT_TIP");
                var no = LANBETECMethod.GetLanguageText("NETWORK_DEVICE_CANCEL_BUT_TIP");
                var popup = new PopUpWindowRun(title, message, yes, no, Visibility.Visible, true) { Topmost = true, Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                var restart = (bool)popup.ShowDialog();
                Visibility = Visibility.Visible;

                if (restart)
                {
                    MaskGridContent.Children.Clear();
                    var loadUC = new LoadingUC();
                    MaskGridContent.Children.Add(loadUC);
                    MaskGridContent.Visibility = Visibility.Visible;
                    // The restart sequence: stop advertising, turn Bluetooth and Wi-Fi off, wait 2
                    // s, turn them on, wait 2 s, restart the WebSocket, wait 1 s, announce the
                    // end. Failures in the sequence are swallowed.
                    Thread th = new Thread(new ThreadStart(() =>
                    {
                        // If a restart is already running, this thread does nothing, and the
                        // running one removes the overlay when it ends.
                        if (!isRestaringDeivce)
                        {
                            isRestaringDeivce = true;
                            try
                            {
                                try
                                {
                                    try
                                    {
                                        LoadDll.GetInstance().StopOAFAdvertise(false, 0);
                                    }
                                    catch { }
                                    LoadDll.GetInstance().StopBluetooth();
                                    WifiHelper.ChangeStatus(false);
                                    Thread.Sleep(2000);
                                    LoadDll.GetInstance().StartBluetooth();
                                    WifiHelper.ChangeStatus(true);
                                    Thread.Sleep(2000);
                                    Messenger.Default.Send(new RestartWebSocketMessage());
                                    Thread.Sleep(1000);
                                    Messenger.Default.Send(new RestartWifiEndMessage());
                                }
                                catch { }
                            }
                            finally
                            {
                                // One more second, then the flag clears and the overlay goes on
                                // the UI thread; a full run takes about six seconds plus the
                                // native calls.
                                Thread.Sleep(1000);
                                isRestaringDeivce = false;

                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    MaskGridContent.Children.Clear();
                                    MaskGridContent.Visibility = Visibility.Collapsed;
                                    MaskGrid.Visibility = Visibility.Collapsed;
                                }));
                            }
                        }
                    }));
                    th.IsBackground = true;
                    th.Start();
                }
                else
                {
                    MaskGrid.Visibility = Visibility.Collapsed;
                    CheckView4Show();
                }

            }));

        }

        /// <summary>
        /// If the file check window is open, the new file count is sent to it; otherwise a modal
        /// prompt asks whether to accept, owned by the cast window when there is one, else by this
        /// window.
        /// </summary>
        private void ReceiveNewFileAct(ReceiveNewFileAcceptMessage obj)
        {
            log.Debug("NewHomeWindow.xaml.cs: show dialogbox : ");
            if (ConstDefine.IsCheckFileShown)
            {
                Messenger.Default.Send(new ReceiveFileInfoUpdateMessage() { AppName = obj.AppName, FileNumber = obj.FileNumber });
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (FiletransPhoneWindow.Instance != null)
                    {
                        // Any open phone transfer window is closed before the prompt.
                        FiletransPhoneWindow.Instance.Close();
                    }
                    PopUpTipWindow pupw = new PopUpTipWindow();
                    pupw.AppName = obj.AppName;
                    pupw.FileNumber = obj.FileNumber;
                    try
                    {
                        if (ConstDefine.CaseWindow != null)
                        {
                            pupw.Owner = ConstDefine.CaseWindow;
                        }
                        else
                        {
                            pupw.Owner = this;
                        }
                    }
                    catch { }
                    var dialogresult = pupw.ShowDialog();
                    // Closing without a choice (null) counts as a refusal: 0 declines, 1 accepts.
                    if (!dialogresult.HasValue || false == dialogresult.Value)
                    {
                        LoadDll.GetInstance().Send2AcceptFileMessage(0);
                    }
                    else
                    {
                        LoadDll.GetInstance().Send2AcceptFileMessage(1);
                        // The phone's files arrive in the phone transfer window.
                        FiletransPhoneWindow.Instance.IsPcSend = false;
                        FiletransPhoneWindow.Instance.ShowFileTran();
                    }
                }));
            }
        }

        /// <summary>
        /// BeginInvoke, since CheckView4Show sets Visibility directly.
        /// </summary>
        private void Check4ShowAct(GobackCheckViewMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                CheckView4Show();
            }));
        }

        /// <summary>
        /// The phone can't use BLE: Blesupport is turned off, so ConnectOldDeviceAct and
        /// ShowNewDeviceConnect fall back to the QR view from now on. Advertising stops on a
        /// background thread while the notice shows.
        /// </summary>
        private void ShowQRcodeAct(BlenotSupportMessage obj)
        {
            ConstDefine.Blesupport = false;
            ConstDefine.AutoReconnecting = false;
            DataReportHelper.ReportE013();
            Thread th = new Thread(new ThreadStart(() =>
            {
                LoadDll.GetInstance().StopOAFAdvertise(false, 0);
            }));
            th.IsBackground = true;
            th.Start();
            // Invoke blocks until the notice closes; then the cast stops and CheckView4Show queues
            // its view.
            this.Dispatcher.Invoke(new Action(() =>
            {
                PopUpWindow pw = new PopUpWindow(
                        LANBETECMethod.GetLanguageText("BLE_ERROR_TIP"),
                        LANBETECMethod.GetLanguageText("BLE_ERROR_TEXT01"),
                        LANBETECMethod.GetLanguageText("BLE_ERROR_TEXT02"), null, Visibility.Collapsed, false)
                { Topmost = true };
                bool isOk = pw.ShowDialog().Value;
                StopCastAct(new StopCastMessage());
                CheckView4Show();
            }));
            // Runs after the block above, so the QR view, queued last, replaces the view that
            // CheckView4Show chose.
            ShowQRCodeAct(new ShowQRMessage());
        }

        /// <summary>
        /// Marks the drag as failed, reports it, fails the open transfer, then notifies the drag
        /// mask window, found by its title, through WM_COPYDATA on a separate thread.
        /// </summary>
        private void NewDragFileFailDialog(DisConnectFileMessage obj)
        {
            try
            {
                ConstDefine.DragFailed = true;
                DataReportHelper.ReportJ005();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Messenger.Default.Send<FileTransferOk>(new FileTransferOk() { fileResult = FileResult.Fail });
                    Thread th = new Thread(new ParameterizedThreadStart((p) =>
                    {
                        // The drag mask window is found by its title, "dragmask_" followed by the
                        // localized product name; if it isn't open, nothing is sent.
                        var dragmask = FindWindow(null, "dragmask_" + LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT"));
                        if (dragmask != IntPtr.Zero)
                        {
                            PosMessageArgs args = new PosMessageArgs();
                            args.arg1 = "F004";
                            args.arg2 = "";
                            args.arg3 = "";
                            string str = XmlHelper.Serialize<PosMessageArgs>(args);
                            COPYDATASTRUCT WM_COPYDATA = new COPYDATASTRUCT();
                            WM_COPYDATA.dwData = (IntPtr)100;
                            byte[] mSendData = Encoding.Default.GetBytes(str);
                            // cbData counts the encoded bytes plus one for the terminating null;
                            // lpdata holds the string itself for marshalling.
                            WM_COPYDATA.cbData = mSendData.Length + 1;
                            WM_COPYDATA.lpdata = str;
                            // 0x004A is WM_COPYDATA. SendMessage blocks until the other window has
                            // handled it, which is why this runs on its own thread.
                            SendMessage(dragmask, 0x004A, IntPtr.Zero, ref WM_COPYDATA);
                        }
                    }));
                    th.Start();
                }));
            }
            catch (Exception ex)
            {
                log.Error("NewDragFileFailDialog.Err:" + ex.Message);
            }
        }

        /// <summary>
        /// A cancelled BLE connection is treated as a silent disconnect.
        /// </summary>
        private void CancelBleAct(CancelBleConnectMessage obj)
        {
            log.Info("recv CancelBleConnectMessage, send BreakReConMessage");

            BreakReConDialog(new BreakReConMessage() { NeedSlient = true });
        }

        /// <summary>
        /// After a failed save, tells the user a backup was made; confirming opens Explorer at
        /// obj.FullPath.
        /// </summary>
        private void ShowBackUpAct(ShowBackupWindowMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                PopUpWindow pw = new PopUpWindow(
                    LANBETECMethod.GetLanguageText("SAVE_FILE_FAILED_BACKUP"),
                    LANBETECMethod.GetLanguageText("AUTO_FILE_BACKUP"),
                    LANBETECMethod.GetLanguageText("SHOW_BACKUP_FILE"), null, Visibility.Collapsed, false)
                { Topmost = true };
                bool isOk = pw.ShowDialog().Value;
                if (isOk)
                {
                    Commonlib.NativeMethods.ExplorerFile(obj.FullPath);
                }
            }));
        }

        private void ExitAppFromIconAct(ExitAppFromIcon obj)
        {
            // Every Messenger registration of this window is dropped before Close.
            Messenger.Default.Unregister(this);
            this.Close();
        }

        /// <summary>
        /// Skipped during a Wi-Fi/Bluetooth restart. Otherwise the connection is broken unless the
        /// call comes from OShare while Bluetooth is connected, and then Bluetooth and Wi-Fi are
        /// switched on.
        /// </summary>
        private void WiFiBlueToolDialog(WiFiBlueToolMessage obj)
        {
            if (!isRestaringDeivce)
            {
                if (obj.CallFrom != CallbackType.OShare || !ConstDefine.IsBT_Connect)
                {
                    BreakReConDialog(new BreakReConMessage());
                }

                LoadDll.GetInstance().StartBluetooth();
                WifiHelper.ChangeStatus(true);
            }
        }

        /// <summary>
        /// IsNonDisturb is the opposite of EnableNotify, and the result is written to the registry.
        /// </summary>
        private void NotifySettingAct(NotifySettingMessage obj)
        {
            if (obj.EnableNotify)
            {
                DataContainer.IsNonDisturb = false;
            }
            else
            {
                DataContainer.IsNonDisturb = true;
            }

            UpdateRegSetting();
        }

        /// <summary>
        /// Turning sharing on creates the listener if needed, attaches the handler once, and tells
        /// the phone "1"; turning it off detaches it and tells the phone "0". Both save the setting
        /// to the registry.
        /// </summary>
        private void ChangeClipbordSettingAct(ClipbordSettingMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                
                if (obj.EnabledClipbord)
                {
                    if (cn == null)
                    {
                        cn = new ClipboardNotification();
                    }
                    cn.ClipboardUpdate -= new System.Windows.Forms.MethodInvoker(cn_ClipboardUpdate);
                    cn.ClipboardUpdate += new System.Windows.Forms.MethodInvoker(cn_ClipboardUpdate);
                    Commonlib.Global.CutBoardState = true;
                    DataReportHelper.ReportL001(1);
                    SendClipboardStatus2Phone("1");
                }
                else
                {
                    if (cn != null)
                    {
                        cn.ClipboardUpdate -= new System.Windows.Forms.MethodInvoker(cn_ClipboardUpdate);
                        DataReportHelper.ReportL001(2);
                        Commonlib.Global.CutBoardState = false;
                    }
                    SendClipboardStatus2Phone("0");
                }
                UpdateRegSetting();
            }));

        }
        
        /// <summary>
        /// Sends the clipboard state to the phone over the WebSocket on a new thread: a "cmd"
        /// message of type "clipboardstatus" whose body is the status ("1" on, "0" off). A failure
        /// is only logged.
        /// </summary>
        private void SendClipboardStatus2Phone(string status)
        {
            Thread th = new Thread(new ParameterizedThreadStart(
                (s) =>
                {
                    try
                    {
                        string msgbody = (string)s;
                        CmdDevData devdata = new CmdDevData();
                        devdata.cmd_body = msgbody;
                        devdata.cmd_type = "clipboardstatus";
                        CmdDataJson datajson = new CmdDataJson();
                        datajson.msg_type = "cmd";
                        datajson.msg_body = devdata;
                        datajson.src_role = "pc";
                        datajson.category = "synergy";
                        datajson.timestamp = LANBETECMethod.GetTimeStamp();

                        string str = JsonHelper.SerializeObject(datajson);
                        log.Debug("SendClipboardStatus2Phone" + str);
                        LoadDll.GetInstance().WebSocketSendMessage(str, str.Length, 1);
                        log.Debug("SendClipboardStatus2Phone OK!");
                    }
                    catch
                    {
                        log.Debug("SendClipboardStatus2Phone failed!");
                    }
                }));
            th.Start(status);
        }

        /// <summary>
        /// Writes IsShareCut and IsNonDisturb as "True"/"False" under
        /// HKCU\Software\&lt;ExeName&gt;\, creating the key if needed; RegClipBoard reads them back
        /// with bool.Parse. Errors are logged.
        /// </summary>
        private void UpdateRegSetting()
        {
            try
            {
                Register register = new Register();
                RegDomain regDomain = RegDomain.CurrentUser;
                string programSubKey = "Software\\" + ConstDefine.ExeName + "\\";
                register.SubKey = programSubKey;
                register.Domain = regDomain;
                register.CreateSubKey(programSubKey, regDomain);
                register.WriteRegeditKey("IsShareCut", Global.CutBoardState.ToString());
                register.WriteRegeditKey("IsNonDisturb", DataContainer.IsNonDisturb.ToString());

            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// One About window at a time: a closed or never opened one is replaced; a visible one is
        /// restored if minimized, else activated. F003 is reported on every request.
        /// </summary>
        private void ShowAbnoutAct(ShowAboutMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DataReportHelper.ReportF003();
                if (about == null || !about.IsVisible)
                {
                    about = new AboutWindow();
                    about.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    about.Show();
                }
                else
                {
                    if (about != null)
                    {
                        if (about.WindowState == WindowState.Minimized)
                        {
                            about.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            about.Activate();
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Stops a visible cast, shows a new NewConnectionFailCheck and brings the window forward.
        /// </summary>
        private void ShowErrorAct(ShowErrorWinMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ConstDefine.CaseWindow != null)
                {
                    if (ConstDefine.CaseWindow.IsVisible)
                    {
                        Messenger.Default.Send<StopCastMessage>(new StopCastMessage());
                        log.Info("line 948:Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());");
                    }
                }
                lock (LockCtrlObj)
                {
                    failCheck = new NewConnectionFailCheck();
                    CastContent = failCheck;
                }
                OpenWindow();
            }));
        }

        /// <summary>
        /// ErrorInfo 0 shows NewConnectionFailOK; any other value shows NewConnectionFail carrying
        /// that code. Both views are rebuilt each time.
        /// </summary>
        private void ShowQuestion(ShowQuestionCheck obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ConstDefine.CaseWindow != null)
                {
                    if (ConstDefine.CaseWindow.IsVisible)
                    {
                        Messenger.Default.Send<StopCastMessage>(new StopCastMessage());
                        log.Info("line 981:Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());");
                    }
                }

                lock (LockCtrlObj)
                {
                    if (obj.ErrorInfo == 0)
                    {
                        nofailUC = new NewConnectionFailOK();
                        CastContent = nofailUC;
                    }
                    else
                    {
                        failUC = new NewConnectionFail();
                        failUC.ErrorInfo = obj.ErrorInfo;
                        CastContent = failUC;
                    }
                }
                OpenWindow();
            }));
        }

        /// <summary>
        /// Like ShowErrorAct, with the check-in-progress view.
        /// </summary>
        private void ShowCheckingAct(ShowFailedCheckingMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ConstDefine.CaseWindow != null)
                {
                    if (ConstDefine.CaseWindow.IsVisible)
                    {
                        Messenger.Default.Send<StopCastMessage>(new StopCastMessage());
                        log.Info("line 1021:Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());");
                    }
                }

                lock (LockCtrlObj)
                {
                    FaileChecking = new NewConnectionFailChecking();
                    CastContent = FaileChecking;
                }
                OpenWindow();
            }));
        }

        /// <summary>
        /// In dialog mode only the relay permission is sent and nothing is shown. Otherwise, on the
        /// UI thread: P2P connected shows the cast window; a state that is neither connected nor
        /// reconnecting opens this window; anything else shows the cast window.
        /// </summary>
        private void ShowWindowsAct(ShowNewUIMessage obj)
        {
            if (ConstDefine.ModeDialog)
            {
                // The relay permission goes out on its own task so this handler doesn't wait on
                // its receivers.
                Task.Run(() =>
                {
                    Messenger.Default.Send<AllowStartRelayMsg>(new AllowStartRelayMsg() { IsAllow = true });
                });
                log.Debug(string.Format("ShowWindowsAct.ConstDefine.ModeDialog:{0}=>return",ConstDefine.ModeDialog));
                return;
            }

            Task.Run(() =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
               {
                   try
                   {

                       if (ConstDefine.IsP2P_Connect)
                       {
                           ShowCastWindow(obj);
                       }
                       else if (ConstDefine.ConningState != ConnState.CastConnected && ConstDefine.ConningState != ConnState.Connected && !ConstDefine.AutoReconnecting)
                       {
                           OpenWindow();
                           Task.Run(() =>
                           {
                               Messenger.Default.Send<AllowStartRelayMsg>(new AllowStartRelayMsg() { IsAllow = true });
                           });
                           log.Debug("ShowWindowsAct.!ConstDefine.AutoReconnecting");
                       }
                       else
                       {
                           ShowCastWindow(obj);
                       }
                   }
                   catch
                   {
                   }
               }));
            });
        }

        /// <summary>
        /// Reuses an existing cast window: a minimized one is restored and brought forward through
        /// its HWND, otherwise it is shown again. The relay permission is sent afterwards. With no
        /// cast window, StartCast builds one.
        /// </summary>
        private void ShowCastWindow(ShowNewUIMessage param)
        {
            if (ConstDefine.CaseWindow != null)
            {
                if (ConstDefine.CaseWindow.WindowState == WindowState.Minimized)
                {
                    ConstDefine.CaseWindow.WindowState = WindowState.Normal;
                    ConstDefine.CaseWindow.ShowInTaskbar = true;
                    HwndSource source = (HwndSource)PresentationSource.FromVisual(ConstDefine.CaseWindow);
                    IntPtr handler = source.Handle;
                    SetForegroundWindow(handler);
                }
                else
                {
                    try
                    {
                        ConstDefine.CaseWindow.Show();
                        ConstDefine.CaseWindow.ShowWindowFromShell();
                    }
                    catch
                    {
                        // A failed Show drops the reference, so the next request builds a new
                        // window in StartCast.
                        ConstDefine.CaseWindow = null;
                    }
                }
                Task.Run(() =>
                {
                    Messenger.Default.Send<AllowStartRelayMsg>(new AllowStartRelayMsg() { IsAllow = true });
                });
            }
            else
            {
                StartCast(param);
            }
        }

        /// <summary>
        /// The first request cancels any BLE connection and stops advertising (when an accessory
        /// type is set), then sends CloseDialogMessage on a worker. Later requests only hide the
        /// window until CancelExitAppAct resets exited.
        /// </summary>
        private void ExitAppAct(ExitAppMessage obj)
        {
            if (!exited)
            {
                exited = true;
                Task.Run(() =>
                {
                    if (ConstDefine.CurrentOafType > 0)
                    {
                        LoadDll.GetInstance().CS_API_CancelBleConn();
                        LoadDll.GetInstance().StopOAFAdvertise(true, 500);
                    }
                    Messenger.Default.Send<CloseDialogMessage>(new CloseDialogMessage());
                });
            }
            // Hides at once, whether or not shutdown was already requested.
            Visibility = Visibility.Hidden;
        }

        private void CancelExitAppAct(CancelExitAppMessage obj)
        {
            exited = false;
        }

        /// <summary>
        /// The welcome request ends in CheckView4Show, not in WelcomeUC.
        /// </summary>
        private void ShowWelcomAct(ShowWelcomMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                CheckView4Show();
            }));
        }

        /// <summary>
        /// SetMainContentBG without an argument uses the flat background.
        /// </summary>
        private void UpdateHomeBGAct(UpdateHomeBGMessage obj)
        {
            SetMainContentBG();
        }

        /// <summary>
        /// Losing the network breaks the connection with the alert shown.
        /// </summary>
        private void DisconnectWithNetAct(DisconnectWithNetWrokMessage obj)
        {
            BreakReConDialog(new BreakReConMessage() { NeedSlient = false });
        }

        /// <summary>
        /// Ends a connection: the heartbeat state is reset and sleep suppression stopped. During
        /// auto reconnect nothing else happens; otherwise the state becomes NotConnect, transfers
        /// are failed, any cast stops and CheckView4Show runs with the alert unless NeedSlient.
        /// </summary>
        private void BreakReConDialog(BreakReConMessage obj)
        {
            log.Info("recv BreakReConMessage");
            (Application.Current as App).StopSuspendSleep();
            ConstDefine.ReceiveHeartBit = false;
            ConstDefine.lastCheckTime = null;

            if (ConstDefine.AutoReconnecting)
            {
                //正在自动连接，不需要断开时弹出断开菜单
            }
            else
            {
                Global.ConnedState = ConnState.NotConnect;
                ConstDefine.ConningState = ConnState.NotConnect;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SetTransferErrorInfo();

                    if (ConstDefine.CaseWindow != null)
                    {
                        if (ConstDefine.CaseWindow.IsVisible)
                        {
                            Messenger.Default.Send<StopCastMessage>(new StopCastMessage());
                            log.Info("line 1190:Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());");
                        }
                    }
                    // NeedSlient false passes showAlart true, which also makes the native input
                    // disconnect call.
                    CheckView4Show(!obj.NeedSlient);
                }));
            }
        }

        /// <summary>
        /// Like BreakReConDialog, but it always runs and always alerts, even during auto reconnect.
        /// </summary>
        private void AutoReConDialog(AutoReConMessage obj)
        {
            (Application.Current as App).StopSuspendSleep();
            ConstDefine.ReceiveHeartBit = false;
            ConstDefine.lastCheckTime = null;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetTransferErrorInfo();

                if (ConstDefine.CaseWindow != null)
                {
                    if (ConstDefine.CaseWindow.IsVisible)
                    {
                        Messenger.Default.Send<StopCastMessage>(new StopCastMessage());
                        log.Info("line 1215:Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());");
                    }
                }
                CheckView4Show(true);
            }));
        }

        /// <summary>
        /// Closes the cast without a lock; CloseCastDisalog below does the same under lockObject.
        /// </summary>
        private void StopCastAct(StopCastMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (ConstDefine.CaseWindow != null)
                    {
                        ConstDefine.CaseWindow.CloseCast();
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }));
        }

        private void CloseCastDisalog(CloseCastDisMessages obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // lockObject is the lock StartCast holds while creating the cast window, so
                    // close and create don't interleave.
                    lock (lockObject)
                    {
                        if (ConstDefine.CaseWindow != null)
                        {
                            ConstDefine.CaseWindow.CloseCast();
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }));
        }

        /// <summary>
        /// Entering auto reconnect: heartbeat reset, icon set to disconnected, masks closed,
        /// advertising stopped on a background thread (then transfers failed 1 s later), and the
        /// cast view returns to the old device.
        /// </summary>
        private void AutoReConnectingDialog(AutoReConnectingMessage obj)
        {
            ConstDefine.ReceiveHeartBit = false;
            ConstDefine.lastCheckTime = null;
            Messenger.Default.Send<IconChangeMessage>(new IconChangeMessage() { IsConnect = false });
            Messenger.Default.Send<HideSafeMaskMessage>(new HideSafeMaskMessage());
            Messenger.Default.Send<CloseHeycastErrorMaskMessage>(new CloseHeycastErrorMaskMessage());
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Thread th = new Thread(new ThreadStart(() =>
                {
                    LoadDll.GetInstance().StopOAFAdvertise(false, 0);
                    Thread.Sleep(1000);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SetTransferErrorInfo();
                    }));
                }));
                th.IsBackground = true;
                th.Start();
                if (ConstDefine.CaseWindow != null)
                {
                    Task.Run(() => {
                        // Waits up to 30 × 50 ms = 1.5 s for the cast window to go away. ShowAlert
                        // is true only if it did; if the window is still there after the wait, the
                        // view shows without an alert.
                        int waitTime = 30;
                        while (ConstDefine.CaseWindow != null && waitTime > 0)
                        {
                            waitTime--;
                            Thread.Sleep(50);
                        }

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Messenger.Default.Send<ShowOldDevicedMessage>(new ShowOldDevicedMessage() { OldDevicedName = ConstDefine.oafPeerDevName, OldDeviceType = ConstDefine.oafPeerDevType, ShowAlert = (ConstDefine.CaseWindow == null) });
                        }));
                    });
                }
                else
                {
                    this.Visibility = Visibility.Visible;
                    if (ConstDefine.CaseWindow != null)
                    {
                        if (ConstDefine.CaseWindow.IsVisible)
                        {
                            Messenger.Default.Send<StopCastMessage>(new StopCastMessage());
                            log.Info("Messenger.Default.Send<StopCastMessage>(new StopCastMessage());");
                        }
                    }
                    // With no cast window, the remembered device from the config is shown with an
                    // alert, while the branch above uses the connected peer's name and type.
                    Messenger.Default.Send<ShowOldDevicedMessage>(new ShowOldDevicedMessage() { OldDevicedName = ConfigDataInfoHelper.getLastDevName(), OldDeviceType = ConfigDataInfoHelper.getLastDevType(), ShowAlert = true });
                }
            }));
        }

        /// <summary>
        /// Runs the native accept call on its own thread with the local IP and the requested
        /// connection type.
        /// </summary>
        private void StartAcceptOAFAccessory(StartAcceptOAFAccessoryMessage obj)
        {
            Thread th = new Thread(new ThreadStart(() =>
            {
                LoadDll.GetInstance().startAcceptAccessory(Global.Localip, obj.ConType);
            }));
            th.Start();
        }

        /// <summary>
        /// Chooses the success view. Not logged in, pair type 0, or a QR connection gives
        /// NewConnectionSuccess. For a logged-in user with pair type 1, it waits up to 5 s for the
        /// account pair result: timeout or a non-zero result gives the plain view, 0 gives
        /// ConnectionSuccessWithLogin. Pair type -1 gives ConnectionSuccessWithLogin; other types
        /// change nothing.
        /// </summary>
        private void ShowCastAct(ConnectSuccessMessage obj)
        {
            try
            {
                log.Debug(string.Format("CaseWindow Show 1 IsUserLogin:{0},ConstDefine.OAFPairType:{1},ConstDefine.ConnectByQR:{2}", ConstDefine.IsUserLogin, ConstDefine.OAFPairType, ConstDefine.ConnectByQR));
                if (!(ConstDefine.IsUserLogin && ConstDefine.OAFPairType != 0) || ConstDefine.ConnectByQR)
                {
                    ShowOldSuccess();
                }
                else if (ConstDefine.IsUserLogin)
                {
                    log.Debug("userlogin pair is bt");
                    if (ConstDefine.OAFPairType == 1)
                    {
                        Task.Run(() =>
                        {
                            bool iscomplate = ConstDefine.mresAccountPairResult.Wait(5000);
                            // The connection may have dropped during the wait; then no view is
                            // set.
                            if (!ConstDefine.IsBT_Connect && !ConstDefine.IsP2P_Connect)
                            {
                                return;
                            }

                            if (!iscomplate)
                            {
                                log.Debug("wait ConstDefine.IsSameUserWithPhone timeout");

                                ShowOldSuccess();
                            }
                            else if (ConstDefine.AccountPairResultWithPhone == 0)
                            {
                                ShowNewCuccess();
                            }
                            else
                            {
                                ShowOldSuccess();
                            }
                        });
                    }
                    else if (ConstDefine.OAFPairType == -1)
                    {
                        ShowNewCuccess();
                    }
                }
                else
                {
                    ShowOldSuccess();
                }
            }
            catch (Exception ex)
            {
                log.Debug("show error:" + ex.Message);
            }
        }

        /// <summary>
        /// Despite its name, it shows ConnectionSuccessWithLogin (the logged-in success view) and
        /// sets the state to Connected.
        /// </summary>
        private void ShowNewCuccess()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                lock (LockCtrlObj)
                {
                    if (ConnectionSuccessWithLoginCtrl == null)
                    {
                        ConnectionSuccessWithLoginCtrl = new ConnectionSuccessWithLogin();
                    }
                    ConstDefine.ConningState = ConnState.Connected;
                    // A new phone card each time: it drops its registrations when it unloads.
                    ConnectionSuccessWithLoginCtrl.phoneInfoHost.Content = new ShowPhoneInfoUserCtrl();
                    CastContent = ConnectionSuccessWithLoginCtrl;
                }
            }));
        }

        /// <summary>
        /// Shows NewConnectionSuccess with a new phone card and sets the state to Connected.
        /// </summary>
        private void ShowOldSuccess()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                lock (LockCtrlObj)
                {
                    if (ConnectSuccess == null)
                    {
                        ConnectSuccess = new NewConnectionSuccess();
                    }
                    ConstDefine.ConningState = ConnState.Connected;
                    ConnectSuccess.phoneInfoHost.Content = new ShowPhoneInfoUserCtrl();
                    CastContent = ConnectSuccess;
                }
            }));
        }

        /// <summary>
        /// Under lockObject: builds a PortraitWindow when there is none or the existing one isn't
        /// loaded, restores a minimized one, and otherwise shows it from a background thread. For
        /// pair type 0 or a QR connection that thread first waits 1 s unless DontWait is set.
        /// </summary>
        private void StartCast(ShowNewUIMessage param)
        {
            lock (lockObject)
            {
                try
                {
                    log.Debug("New view StartCast");
                    if (ConstDefine.CaseWindow == null || !ConstDefine.CaseWindow.IsOnloaded)
                    {
                        ConstDefine.CaseWindow = new PortraitWindow(param.IsCastFromPhone);
                    }
                    ConstDefine.CaseWindow.FromIcon = param.FromIcon;
                    if (ConstDefine.CaseWindow.WindowState == WindowState.Minimized)
                    {
                        ConstDefine.CaseWindow.WindowState = WindowState.Normal;
                    }
                    else
                    {
                        try
                        {
                            Thread th = new Thread(new ThreadStart(() =>
                            {

                                if (ConstDefine.OAFPairType == 0 || ConstDefine.ConnectByQR)
                                {
                                    if (!ConstDefine.DontWait)
                                    {
                                        log.Debug("wait 1 second");
                                        Thread.Sleep(1000);
                                    }
                                }
                                // Show must run on the UI thread; the window is checked again
                                // since it may have been cleared during the wait.
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {

                                        if (ConstDefine.CaseWindow != null)
                                        {
                                            ConstDefine.CaseWindow.Show();
                                            log.Debug("CaseWindow Show");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.Debug("show error:" + ex.Message);
                                    }
                                }));
                            }));
                            th.IsBackground = true;
                            th.Start();
                        }
                        catch
                        {
                            // If the thread can't start, the cast window is dropped and the view
                            // picked again without showing or resetting the icon.
                            ConstDefine.CaseWindow = null;
                            CheckView4Show(false, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("StartCast error:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// The connection is up: sleep suppression starts, the icon shows connected, cache folders
        /// are prepared, the device id is requested, and the connect is reported. If a cast window
        /// is already loaded, only pair type 0 or QR with a peer address shows the cast; otherwise
        /// the state becomes Connected, the cast shows and the peer is remembered in the config.
        /// </summary>
        private void ConnectOkDialog(ConnectOkMessage obj)
        {
            (Application.Current as App).StartSunpendSleep();
            ConstDefine.DisconnectFromPC = false;
            Messenger.Default.Send<IconChangeMessage>(new IconChangeMessage() { IsConnect = true });
            ConstDefine.autoconnect = false;
            CreateCacheDir();

            LoadDll.GetInstance().CS_API_ONet_GetDeviceID(1);

            log.Debug("cwings ConnectOkDialog OnOnetDeviceId:" + ConstDefine.RemoteDeviceId);

            if (ConstDefine.ConnectByQR)
            {
                DataReportHelper.ReportE015();
            }
            else
            {
                DataReportHelper.ReportE014();
                try
                {
                    DateTime endConnnectTime = DateTime.Now;
                    // Despite the name, ticks holds whole seconds, rounded: a connect started 3.6
                    // s earlier gives 4.
                    Int64 ticks = Convert.ToInt64((endConnnectTime).Subtract(ConstDefine.StartConnectTime).TotalSeconds);
                    DataReportHelper.ReportE016(ConstDefine.StartConnectTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                                                endConnnectTime.ToString("yyyy-MM-dd HH:mm:ss.fff"), ticks.ToString());
                }
                catch { }
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ConstDefine.CaseWindow != null && ConstDefine.CaseWindow.IsOnloaded)
                {
                    log.Debug("ConnectOkDialog need not action");
                    if (ConstDefine.OAFPairType == 0 || ConstDefine.ConnectByQR)
                    {
                        if (!string.IsNullOrEmpty(obj.PeerAddr))
                        {
                            ShowCast();
                        }
                    }
                    return;
                }
                else
                {
                    log.Debug("ConnectOkDialog action");
                    lock (LockCtrlObj)
                    {
                        log.Debug("enter lock (LockCtrlObj)");
                        // The previous state is copied to Global before ConstDefine moves to
                        // Connected.
                        Global.ConnedState = ConstDefine.ConningState;
                        ConstDefine.ConningState = ConnState.Connected;

                        if (!string.IsNullOrEmpty(obj.PeerAddr))
                        {
                            ShowCast();

                            log.Debug("UpdateLastDevName:" + ConfigDataInfoHelper.getoafPeerDevName());
                            // Saving name, type and the remember flag makes the next
                            // CheckView4Show offer this device.
                            ConfigDataInfoHelper.UpdateLastDevName(ConfigDataInfoHelper.getoafPeerDevName());
                            ConfigDataInfoHelper.UpdateLastDevType(ConfigDataInfoHelper.getoafPeerDevType());
                            ConfigDataInfoHelper.UpdateRemeber("1");

                            Messenger.Default.Send<CheckSendfileActionMessage>(new CheckSendfileActionMessage());
                        }

                    }
                }
            }));
        }

        /// <summary>
        /// Tells the phone twice, 1 s apart, that the PC supports "support_dfm", on a background
        /// thread; each failure is only logged.
        /// </summary>
        private void SendSupportDFM()
        {
            Thread th = new Thread(new ThreadStart(() =>
            {
                try
                {
                    int i = 0;
                    while (i < 2)
                    {
                        try
                        {
                            CmdDevData devdata = new CmdDevData();
                            devdata.cmd_body = "1";
                            devdata.cmd_type = "support_dfm";
                            CmdDataJson datajson = new CmdDataJson();
                            datajson.msg_type = "cmd";
                            datajson.msg_body = devdata;
                            datajson.src_role = "pc";
                            datajson.category = "synergy";
                            datajson.timestamp = LANBETECMethod.GetTimeStamp();

                            string str = JsonHelper.SerializeObject(datajson);
                            log.Debug("support_dfm" + str);
                            LoadDll.GetInstance().WebSocketSendMessage(str, str.Length, 1);
                            log.Debug("support_dfm OK!");
                        }
                        catch
                        {
                            log.Debug("support_dfm failed!");
                        }
                        Thread.Sleep(1000);
                        i++;
                    }
                }
                catch { }
            }));
            th.IsBackground = true;
            th.Start();
        }

        /// <summary>
        /// Sets both states to CastConnected, takes the peer IP from the current device's Wi-Fi
        /// address, and runs ShowCastAct only when that IP isn't empty. An exception here, e.g.
        /// with no current device info, shows the error view.
        /// </summary>
        private void ShowCast()
        {
            Global.ConnedState = ConnState.CastConnected;
            ConstDefine.ConningState = ConnState.CastConnected;
            try
            {

                string ip = ConstDefine.CurrentDeviceInfo.Wifiip;
                if (string.IsNullOrEmpty(ip))
                {
                    Global.Strpeerip = "";
                    Console.WriteLine("IP is null");
                }
                else
                {
                    Console.WriteLine("IP is :" + ip);
                    Global.Strpeerip = ip;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
                Messenger.Default.Send<ShowErrorWinMessage>(new ShowErrorWinMessage());
                return;
            }

            if (!string.IsNullOrEmpty(Commonlib.Global.Strpeerip))
            {
                ShowCastAct(new ConnectSuccessMessage());
                log.Info("ImCast_MouseLeftButtonUp" + Commonlib.Global.Strpeerip);
            }
        }

        /// <summary>
        /// The ICDF registration message only restarts clipboard sharing.
        /// </summary>
        private void RegisterICDFAct(RegisterICDFMessage obj)
        {
            ShareCutBoard();
        }

        /// <summary>
        /// On the UI thread: creates the listener if needed, attaches the handler once when sharing
        /// is on, and tells the phone the state ("1" or "0"). Errors are logged.
        /// </summary>
        public void ShareCutBoard()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (cn == null)
                    {
                        cn = new ClipboardNotification();
                    }
                    if (Global.CutBoardState)
                    {
                        cn.ClipboardUpdate -= new System.Windows.Forms.MethodInvoker(cn_ClipboardUpdate);
                        cn.ClipboardUpdate += new System.Windows.Forms.MethodInvoker(cn_ClipboardUpdate);
                        SendClipboardStatus2Phone("1");
                    }
                    else
                    {
                        SendClipboardStatus2Phone("0");
                    }
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                }
            }));
        }

        /// <summary>
        /// Reads the clipboard on a new thread and sends any text to the phone. Up to three tries
        /// 500 ms apart, since the clipboard may be held by another program; a try without text
        /// also ends the loop.
        /// </summary>
        private void cn_ClipboardUpdate()
        {
            Thread thClipboard = new Thread(new ThreadStart(() => {
                int i = 0;
                while (i < 3)
                {
                    try
                    {
                        log.Info("触发剪切板时间戳：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        System.Windows.IDataObject obj = System.Windows.Clipboard.GetDataObject();
                        if (obj.GetDataPresent((System.Windows.DataFormats.Text)) ||
                            obj.GetDataPresent((System.Windows.DataFormats.OemText)))
                        {
                            LoadDll.GetInstance().SendCut(System.Windows.Clipboard.GetText());
                        }
                        break;
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("cn_ClipboardUpdate.Err:retry=>{0} {1}", i, ex.ToString()));
                        Thread.Sleep(500);
                    }
                    i++;
                }
            }));
            // Clipboard access needs an STA thread.
            thClipboard.SetApartmentState(ApartmentState.STA);
            thClipboard.IsBackground = true;
            thClipboard.Start();
        }

        /// <summary>
        /// Starts notification reading on a new foreground thread and registers phone info on the
        /// caller's thread.
        /// </summary>
        private void RegIcdfNotification()
        {
            try
            {
                Thread th = new Thread(new ThreadStart(() =>
                {
                    // All phone notifications are cancelled before the readers of added, removed
                    // and re-ranked notifications start on their own thread. RegisterGetPhoneInfo
                    // runs on the calling thread either way.
                    LoadDll.CS_API_CancleAllNotify();
                    LoadDll.GetInstance().ReadNotiFaction();
                    LoadDll.GetInstance().ReadDelNotiFaction();
                    LoadDll.GetInstance().ReadUpdateRanking();
                    log.Info("通知连接通道开启");
                }));
                th.Start();
            }
            catch (Exception e)
            {
                log.Error(e.Message.ToString());
            }

            LoadDll.GetInstance().RegisterGetPhoneInfo();
        }

        /// <summary>
        /// Loads the clipboard and do-not-disturb settings from HKCU. A missing IsShareCut defaults
        /// to true and is written back; a missing IsNonDisturb is written from the current value.
        /// When sharing is on, the phone clipboard is read once. Any failure, such as a value
        /// bool.Parse can't read, sets sharing on and do-not-disturb off.
        /// </summary>
        private void RegClipBoard()
        {
            try
            {
                Register register = new Register();
                RegDomain regDomain = RegDomain.CurrentUser;
                string programSubKey = "Software\\" + ConstDefine.ExeName + "\\";
                register.SubKey = programSubKey;
                register.Domain = regDomain;
                register.CreateSubKey(programSubKey, regDomain);

                object obj = register.ReadRegeditKey("IsShareCut");
                object objISNON = register.ReadRegeditKey("IsNonDisturb");
                if (obj == null)
                {
                    Global.CutBoardState = true;
                    register.WriteRegeditKey("IsShareCut", Global.CutBoardState.ToString());
                }
                else
                {
                    // Values are "True"/"False", as UpdateRegSetting writes them.
                    Global.CutBoardState = bool.Parse(obj.ToString());
                }

                if (Global.CutBoardState)
                {
                    Task.Run(() =>
                    {
                        //连接上才触发读取一次
                        try
                        {
                            LoadDll.GetInstance().ReadCut();
                        }
                        catch (Exception e)
                        {
                            log.Debug("LoadDll.GetInstance().ReadPhoneCut:" + e.Message);
                        }
                    });
                }

                if (objISNON == null)
                {
                    register.WriteRegeditKey("IsNonDisturb", DataContainer.IsNonDisturb.ToString());
                }
                else
                {
                    DataContainer.IsNonDisturb = bool.Parse(objISNON.ToString());
                }

            }
            catch (Exception)
            {
                Global.CutBoardState = true;
                DataContainer.IsNonDisturb = false;
            }
        }

        /// <summary>
        /// Shows a new connecting view unless auto reconnect is running or one is already showing.
        /// </summary>
        private void ConnectMessageAct(ConnectMessage obj)
        {
            if (ConstDefine.AutoReconnecting)
            {
                //正在自动连接，则不设置界面显示
                return;
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if ((CastContent as NewOnConnection) != null)
                {
                }
                else
                {
                    lock (LockCtrlObj)
                    {
                        ConnectingUC = new NewOnConnection();
                        CastContent = ConnectingUC;
                    }
                }
            }));
        }

        /// <summary>
        /// Reuses the request view and gives it the peer info before showing it.
        /// </summary>
        private void PhoneSureConDialog(PhoneSureConMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (LockCtrlObj)
                {
                if (ConnectReq == null)
                {
                    ConnectReq = new ConnectRequest();
                }
                ConnectReq.OafPeerInfo = obj.OafPeerInfo;
                CastContent = ConnectReq;
                }
            }));
        }

        /// <summary>
        /// Reuses the QR view; BeginInvoke, so the sender doesn't wait.
        /// </summary>
        private void ShowQRCodeAct(ShowQRMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (LockCtrlObj)
                {
                if (QRView == null)
                {
                    QRView = new ConnectScanQRCode();
                }
                    CastContent = QRView;
                }
            }));
        }

        /// <summary>
        /// With BLE support, shows a new connecting-to-old-device view with the broadcast's type,
        /// count and device; without it, reports E013 and falls back to the QR view.
        /// </summary>
        private void ConnectOldDeviceAct(SendBroducastMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (LockCtrlObj)
                {
                if (ConstDefine.Blesupport)
                {
                    ConnectOldDev = new ConnectingOldDevice();
                    ConnectOldDev.Type = obj.Type;
                    ConnectOldDev.TimeCount = obj.TimeCount;
                    ConnectOldDev.OldDeviceName = obj.OldDeviceName;
                    ConnectOldDev.OldDeviceType = obj.OldDeviceType;
                    CastContent = ConnectOldDev;
                }
                else
                {
                    DataReportHelper.ReportE013();
                    if (QRView == null)
                    {
                        QRView = new ConnectScanQRCode();
                    }
                    CastContent = QRView;
                }
                }
            }));
        }

        /// <summary>
        /// Reuses the old-device view, updating its name, type and alert flag before showing it.
        /// </summary>
        private void OldDeviceConnect(ShowOldDevicedMessage obj)
        {
            log.Info("recv ShowOldDevicedMessage");
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (LockCtrlObj)
                {
                if (connectOldDevice == null)
                {
                    connectOldDevice = new ConnectOldDevice();
                }
                    connectOldDevice.OldDeviceName = obj.OldDevicedName;
                    connectOldDevice.OldDeviceType = obj.OldDeviceType;
                    connectOldDevice.ShowAlert = obj.ShowAlert;
                CastContent = connectOldDevice;
            }
            }));
        }

        /// <summary>
        /// Like ConnectOldDeviceAct: a new search view with BLE, the QR view without.
        /// </summary>
        private void ShowNewDeviceConnect(ShowNewDeviceMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (LockCtrlObj)
                {
                if (ConstDefine.Blesupport)
                {
                    newDevicedConnect = new NewDeviceConnectFindUC();
                    newDevicedConnect.IsOldDevice = obj.IsOldDevice;
                    CastContent = newDevicedConnect;
                }
                else
                {
                    DataReportHelper.ReportE013();
                    if (QRView == null)
                    {
                        QRView = new ConnectScanQRCode();
                    }
                    CastContent = QRView;
                }
                }
            }));
        }

        /// <summary>
        /// true uses the theme's background image stretched to fit, false a flat near-white colour.
        /// Every caller in this window passes false or nothing.
        /// </summary>
        private void SetMainContentBG(bool useimg = false)
        {
            if (useimg)
            {
                BitmapImage img = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/mainbg.png"));
                RootBorder.Background = new ImageBrush(img) { Stretch = Stretch.Fill };
            }
            else
            {
                RootBorder.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(250, 250, 250));
            }
        }

        /// <summary>
        /// The HWND exists only from SourceInitialized on, so the message hook and the Bluetooth
        /// device notification are registered here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource windowSource = PresentationSource.FromVisual(this) as HwndSource;
            if (windowSource != null)
            {
                windowSource.AddHook(WndProc);
                BTHelper.RegisterBtDeviceNotification(windowSource.Handle);
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpWindowClass, string lpWindowName);

        [DllImport("User32.dll")]
        extern static bool SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref Slogan.CommManager.COPYDATASTRUCT lParam);

        const int WM_POWERBROADCAST = 0x0218;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetForegroundWindow(IntPtr handler);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Message 0x5B opens the window. Device changes start or stop advertising on a worker.
        /// handled is never set, so WPF still processes every message.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 0x5B)
            {
                OpenWindow();
            }
            else if (msg == WM_POWERBROADCAST)
            {
            }
            else if (msg == 0x0219)//WM_DEVICECHANGE
            {
                switch ((int)wParam)
                {
                    // A device arrived: advertising starts again.
                    case 0x8000:    //0x8000:有设备插入
                        Task.Run(new Action(() =>
                        {
                            log.Info("BT DeviceArrival");
                            LoadDll.GetInstance().StartSenselessAdvertise();
                        }));

                        break;
                    // A device was removed: advertising stops with the host name.
                    case 0x8004:  //0x8004:有设备拔出
                        Task.Run(new Action(() =>
                        {
                            log.Info("BT DeviceRemoveComplete" );
                            LoadDll.GetInstance().CS_API_ONet_StopAdvertise(0, ConstDefine.PairType,SystemInfoes.GetHostName(),false, 0);
                        }));
                        
                        break;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Shows, restores and brings the window forward; with no HWND yet it is only shown. Errors
        /// are swallowed.
        /// </summary>
        private void OpenWindow()
        {
            try
            {
                this.Visibility = Visibility.Visible;
                this.ShowInTaskbar = true;
                this.WindowState = WindowState.Normal;
                HwndSource source = (HwndSource)PresentationSource.FromVisual(this);
                if (source != null)
                {
                    IntPtr handler = source.Handle;
                    SetForegroundWindow(handler);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Makes sure the OpenCache folder under ConstDefine.paths and TempDirectory under the
        /// user's temp path exist and are hidden; each step fails on its own without stopping the
        /// other.
        /// </summary>
        private void CreateCacheDir()
        {
            try
            {
                string unZipPath = ConstDefine.paths + "OpenCache\\";
                DirectoryInfo di = new DirectoryInfo(unZipPath);
                if (!di.Exists)
                {
                    di.Create();
                }

                //设置为隐藏文件属性
                FileAttributes attributes = File.GetAttributes(unZipPath);
                File.SetAttributes(unZipPath, attributes | FileAttributes.Hidden);
            }
            catch (Exception e) { }
            //为临时文件夹添加隐藏属性
            try
            {
                string strPath = Path.Combine(Path.GetTempPath(), "TempDirectory");
                DirectoryInfo di = new DirectoryInfo(strPath);
                if (!di.Exists)
                {
                    di.Create();
                }

                FileAttributes attributes = File.GetAttributes(strPath);
                File.SetAttributes(strPath, attributes | FileAttributes.Hidden);
            }
            catch (Exception ex)
            {
                log.Debug("CreateCacheDir:" + ex.Message);
            }
        }

        /// <summary>
        /// Fails the open PC, phone and drag transfers, each on its own token, and marks the file
        /// check as broken.
        /// </summary>
        private void SetTransferErrorInfo()
        {
            if (FiletransWindow.Instance.IsShow)
            {
                Messenger.Default.Send<FileFailMessage>(new FileFailMessage(), "PC");
            }

            if (FiletransPhoneWindow.Instance.IsShow)
            {
                Messenger.Default.Send<FileFailMessage>(new FileFailMessage() { IsDisconnect = true }, "Phone");
            }

            if (FiletransDragPhoneWindow.Instance.IsShow)
            {
                Messenger.Default.Send<FileFailMessage>(new FileFailMessage() { IsDisconnect = true }, "DragPhone");
            }

            Messenger.Default.Send<AcceptFileCheckBrokenMessage>(new AcceptFileCheckBrokenMessage());
        }

        /// <summary>
        /// Reads the OS version through WMI; below 10.0.18362 gives false. Any query failure
        /// returns true, as does a result with no Version.
        /// </summary>
        private bool CheckOsOk()
        {
            bool isOk = true;
            try
            {
                try
                {
                    string wimiQAndPath = "select * from win32_OperatingSystem";
                    SelectQuery query = new SelectQuery(wimiQAndPath);
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
                    foreach (ManagementBaseObject item in searcher.Get())
                    {

                        if (item["Version"] != null)
                        {
                            // e.g. "10.0.17763" is below 10.0.18362, so the check fails;
                            // "10.0.19045" passes.
                            Version fv = new Version(item["Version"].ToString());
                            Version lv = new System.Version(10, 0, 18362);
                            if (lv > fv)
                            {
                                isOk = false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
            finally
            {

            }
            return isOk;
        }

        /// <summary>
        /// 1 shows the certificate dialog, 2 and 3 the crash dialog in two text variants; other
        /// codes are ignored.
        /// </summary>
        private void AppExceptionMessageHandle(AppExceptionMessage msg)
        {
            if (msg == null)
                return;
            switch (msg.ErrCode)
            {
                case 1:
                    {
                        CertificateVerificationFailed();
                    }
                    break;
                case 2:
                    {
                        // Code 2 waits two seconds on the sender's thread before queuing the
                        // dialog.
                        Thread.Sleep(2000);
                        OtherCrashException(2);
                    }
                    break;
                case 3:
                    {
                        OtherCrashException(3);
                    }
                    break;
            }
        }

        /// <summary>
        /// True while the certificate dialog is open, so a second failure doesn't stack another
        /// one.
        /// </summary>
        private bool FialeCert = false;

        /// <summary>
        /// 证书验证失败
        /// </summary>
        private void CertificateVerificationFailed()
        {
            // Modal and topmost, owned by the cast window when there is one. Confirming opens the
            // URL from ConstDefine.GetUrlByLoactionR; both answers then send CloseDialogMessage.
            Task.Run(() =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    bool isOk;
                    try
                    {
                        if (FialeCert)
                            return;
                        PopUpWindowRun pw = new PopUpWindowRun(LANBETECMethod.GetLanguageText("OS121NEWSTRING_0080"),
                                                    LANBETECMethod.GetLanguageText("OS121NEWSTRING_0081"),
                                      LANBETECMethod.GetLanguageText("OS121NEWSTRING_0082"),
                                      LANBETECMethod.GetLanguageText("OS121NEWSTRING_0085"),
                                      Visibility.Visible, true)
                        { Topmost = true };
                        if (ConstDefine.CaseWindow != null)
                        {
                            pw.Owner = ConstDefine.CaseWindow;
                        }
                        else
                        {
                            pw.Owner = this;
                        }
                        FialeCert = true;
                        isOk = (bool)pw.ShowDialog();
                        FialeCert = false;
                        if (isOk)
                        {
                            Process.Start(new ProcessStartInfo(ConstDefine.GetUrlByLoactionR()) { UseShellExecute = true });
                            System.Threading.Thread.Sleep(100);
                        }
                        Messenger.Default.Send<CloseDialogMessage>(new CloseDialogMessage());
                    }
                    catch
                    { }
                    finally
                    {
                        FialeCert = false;
                    }
                }));
            });
        }

        /// <summary>
        /// 存在其他问题
        /// </summary>
        private void OtherCrashException(int exceptionType)
        {
            // Type 3 and other types differ only in text. Confirming starts the executable in the
            // app's base directory with the "delay" argument after 1 s on a worker; both answers
            // send CloseDialogMessage.
            Task.Run(() =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    bool isOk;
                    try
                    {
                        if (crashException)
                            return;
                        string message = null;
                        string title = null;
                        if(exceptionType==3)
                        {
                            message = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0002");
                            title = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0229");
                        }
                        else
                        {
                            message = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0080");
                            title = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0083");
                        }
                        PopUpWindowRun pw = new PopUpWindowRun(message,
                                                    title,
                                      LANBETECMethod.GetLanguageText("OS121NEWSTRING_0084"),
                                      LANBETECMethod.GetLanguageText("OS121NEWSTRING_0085"),
                                      Visibility.Visible, true)
                        { Topmost = true };
                        if (ConstDefine.CaseWindow != null)
                        {
                            pw.Owner = ConstDefine.CaseWindow;
                        }
                        else
                        {
                            pw.Owner = this;
                        }
                        crashException = true;
                        isOk = (bool)pw.ShowDialog();
                        crashException = false;
                        if (isOk)
                        {
                            // The base directory gets a trailing backslash before the file name is
                            // appended.
                            string startProgramDirectory = System.Threading.Thread.GetDomain().BaseDirectory;
                            if (!startProgramDirectory.EndsWith("\\"))
                            {
                                startProgramDirectory = startProgramDirectory + "\\";
                            }

                            string exePath = startProgramDirectory;
                            string ExeFullPaht = exePath + "PC Connect.exe";
                            Task.Run(() => {
                                Thread.Sleep(1000);
                                var proc = ExecCommand.RunTargetAppDebug(ExeFullPaht, "delay", exePath, false);
                            });
                            Messenger.Default.Send<CloseDialogMessage>(new CloseDialogMessage());
                        }
                        else
                        {
                            Messenger.Default.Send<CloseDialogMessage>(new CloseDialogMessage());
                        }
                    }
                    catch
                    { }
                    finally
                    {
                        crashException = false;
                    }
                }));
            });
        }

        /// <summary>
        /// Shows the poor-network dialog, at most one at a time through isPoorNetwork, owned like
        /// the other error dialogs; confirming sends CloseDialogMessage. A null message is ignored.
        /// </summary>
        private void PoorNetworkMessageHandle(PoorNetworkMessage msg)
        {
            if (msg == null)
            {
                return;
            }
            Task.Run(() =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    bool isOk;
                    try
                    {
                        if (isPoorNetwork)
                            return;
                        PopUpWindowRightWithChk pw = new PopUpWindowRightWithChk(LANBETECMethod.GetLanguageText("OS121NEWSTRING_0002"),
                                                        LANBETECMethod.GetLanguageText("OS121NEWSTRING_0090"),
                                        LANBETECMethod.GetLanguageText("OS121NEWSTRING_0092"),
                                        LANBETECMethod.GetLanguageText("OS121NEWSTRING_0091"),
                                        LANBETECMethod.GetLanguageText("OS121NEWSTRING_0093"),
                                        Visibility.Visible, true)
                        { Topmost = true };
                        if (ConstDefine.CaseWindow != null)
                        {
                            pw.Owner = ConstDefine.CaseWindow;
                        }
                        else
                        {
                            pw.Owner = this;
                        }
                        isPoorNetwork = true;
                        isOk = (bool)pw.ShowDialog();
                        isPoorNetwork = false;
                        if (isOk)
                        {

                            Messenger.Default.Send<CloseDialogMessage>(new CloseDialogMessage());
                        }
                    }
                    catch
                    { }
                    finally
                    {
                        isPoorNetwork = false;
                    }
                }));
            });
        }

        /// <summary>
        /// Any selection hides the toast. OShare reuses its control, Setting builds a new
        /// SettingWindow, and Office opens a URL instead of a tab.
        /// </summary>
        private void MenuListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Messenger.Default.Send<ToastToNewHomeWindowMessage>(new ToastToNewHomeWindowMessage(null, false));
            if (SelectedMenu == null)
            {
                return;
            }
            if (SelectedMenu.Key == MENU_OSHARE)
            {
                if (oShareUserCtrl == null)
                {
                    oShareUserCtrl = new OShareUserCtrl();
                }
                TabContent = oShareUserCtrl;
            }
            else if (SelectedMenu.Key == MENU_SETTING)
            {
                settingWindow = new SettingWindow();
                TabContent = settingWindow;
            }
            else if (SelectedMenu.Key == MENU_OFFICE)
            {
                // The selection is cleared at once, so the Office item never stays selected and
                // isn't recorded in lastSelectMenu.
                MenuListBox.SelectedItem = null;
                Task.Run(() =>
                {
                    if (GetInternetConStatus.GetIsNetWork())
                    {
                        // The URL comes from the OfficeUrl app setting, with a fixed fallback, and
                        // opens in the default browser.
                        string url = ConfigurationManager.AppSettings["OfficeUrl"];
                        if (string.IsNullOrEmpty(url))
                        {
                            url = "https://cloud.example/";
                        }
                        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Without a network, an open no-network dialog is activated rather
                            // than a second one shown.
                            bool isHas = false;
                            foreach (Window w in Application.Current.Windows)
                            {
                                if (w is ShowDialogMsgNoNetwork)
                                {
                                    w.Activate();
                                    isHas = true;
                                    break;
                                }
                            }
                            if (!isHas)
                            {
                                View_OS13._1.ShowDialogMsgNoNetwork m = new View_OS13._1.ShowDialogMsgNoNetwork()
                                {
                                    Title_Text = LANBETECMethod.GetLanguageText("OWork_0002"),
                                    Content_Text = LANBETECMethod.GetLanguageText("OWork_0003"),
                                    Confirm_Text = LANBETECMethod.GetLanguageText("OWork_0004"),
                                    LeftOffset = 233,
                                };
                                m.Owner = this;
                                m.Show();
                            }
                        }));
                    }
                });
            }

            // Only visible items count, so the back button never returns to the collapsed Setting
            // item.
            if (SelectedMenu != null && SelectedMenu.Visibility == Visibility.Visible)
            {
                lastSelectMenu = SelectedMenu;
            }
        }

        /// <summary>
        /// Validates the account first. Without a valid user it opens the login view with openType
        /// 1 and starts the timer once. With one, it brings an existing process forward, or starts
        /// the executable under the base directory, aborting the timer and tracking the new
        /// process. Errors are swallowed.
        /// </summary>
        private void OworkDealWith()
        {
            try
            {
                CheckAccountValid();
                if (ConstDefine.CurrentUser == null || ConstDefine.CurrentUser.UserName == "" || !ConstDefine.CurrentUser.Valid)
                {
                    if (isTryToOpenOwork && oworkThread == null)
                    {
                        oworkThread = new Thread(new ThreadStart(() =>
                        {
                            // 1000 × 60 × 5 = 300000 ms, i.e. five minutes.
                            Thread.Sleep(1000 * 60 * 5);
                            DataReportHelper.ReportT002();
                            isTryToOpenOwork = true;

                        }));
                        oworkThread.IsBackground = true;
                        oworkThread.Start();

                    }
                    isTryToOpenOwork = false;
                    log.Info("CurrentUser UnLoad, OpenLoginView");
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        OpenLoginView(1);
                    }));
                    return;
                }
                OworkProcess = null;
                // If several processes match, the last one in the array is used.
                Process[] processes = Process.GetProcessesByName("owork");
                foreach (Process p in processes)
                {
                    OworkProcess = p;
                }
                if (OworkProcess != null)
                {
                    SetForegroundWindow(OworkProcess.MainWindowHandle);
                }
                else
                {
                    if (File.Exists(Thread.GetDomain().BaseDirectory + "//owork//owork.exe"))
                    {
                        DataReportHelper.ReportT001();
                        if (oworkThread != null)
                        {
                            oworkThread.Abort();
                            oworkThread = null;
                            isTryToOpenOwork = true;
                        }
                        log.Info("start owork");
                        log.Info("cookieIV:" + ConfigDataInfoHelper.GetCookieIV());

                        // The process gets the cookie key and the stored cookie IV as two
                        // arguments.
                        string arguments = $"{EncryptionMethod.cookieKey} {ConfigDataInfoHelper.GetCookieIV()}";
                        OworkProcess = StartProcess(Thread.GetDomain().BaseDirectory + @"\owork\owork.exe", arguments);
                        log.Info("start end owork");
                        ChildProcessTracker.AddProcess(OworkProcess);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same as OworkDealWith without the account check; OpenLoginView hooks it to the login
        /// window's OpenOwork event.
        /// </summary>
        private void OworkDealWitCallback()
        {
            try
            {
                if (ConstDefine.CurrentUser == null || ConstDefine.CurrentUser.UserName == "" || !ConstDefine.CurrentUser.Valid)
                {
                    if (isTryToOpenOwork && oworkThread == null)
                    {
                        oworkThread = new Thread(new ThreadStart(() =>
                        {
                            Thread.Sleep(1000 * 60 * 5);
                            DataReportHelper.ReportT002();
                            isTryToOpenOwork = true;

                        }));
                        oworkThread.IsBackground = true;
                        oworkThread.Start();

                    }
                    isTryToOpenOwork = false;
                    log.Info("CurrentUser UnLoad, OpenLoginView");
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        OpenLoginView(1);
                    }));
                    return;
                }
                OworkProcess = null;
                Process[] processes = Process.GetProcessesByName("owork");
                foreach (Process p in processes)
                {
                    OworkProcess = p;
                }
                if (OworkProcess != null)
                {
                    SetForegroundWindow(OworkProcess.MainWindowHandle);
                }
                else
                {
                    if (File.Exists(Thread.GetDomain().BaseDirectory + "//owork//owork.exe"))
                    {
                        DataReportHelper.ReportT001();
                        if (oworkThread != null)
                        {
                            oworkThread.Abort();
                            oworkThread = null;
                            isTryToOpenOwork = true;
                        }
                        log.Info("start owork");
                        string arguments = $"{EncryptionMethod.cookieKey} {ConfigDataInfoHelper.GetCookieIV()}";
                        OworkProcess = StartProcess(Thread.GetDomain().BaseDirectory + @"\owork\owork.exe", arguments);
                        ChildProcessTracker.AddProcess(OworkProcess);
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// For a valid user, renews an expired token; on success the new token lasts 29 minutes and
        /// is written into the cookie file. A failed renewal deletes the account info and stops.
        /// The user info is then fetched; if the account is invalid, the process is killed, the
        /// native layer logs out, the panel closes and both saved files are deleted.
        /// </summary>
        public void CheckAccountValid()
        {
            try
            {
                //检查账号有效性
                if (ConstDefine.CurrentUser != null && ConstDefine.CurrentUser.Valid)
                {
                    if (ConstDefine.TokenExpires < DateTime.Now)
                    {
                        //需重新刷新token
                        string result = ConstDefine.renewAccessToken(ConstDefine.SessionId);//刷新token
                        JObject jObject = (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(result);
                        if(jObject["code"].ToString().Equals("200"))
                        {
                            ConstDefine.SessionId = jObject["data"]["accessToken"].ToString();
                            //更新cookie有效期
                            ConstDefine.TokenExpires = DateTime.Now.AddMinutes(29);
                            if (!File.Exists(ConstDefine.CookiePath))
                            {
                                return;
                            }
                            FileStream fs = new FileStream(ConstDefine.CookiePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                            StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default);
                            string str = sr.ReadToEnd();
                            sr.Close();
                            fs.Close();
                            //解密
                            string DecryptionStr = EncryptionMethod.AesDecrypt(str, EncryptionMethod.cookieKey, ConfigDataInfoHelper.GetCookieIV());
                            List<CookieData> cookieList = JsonHelper.DeserializeJsonToList<CookieData>(DecryptionStr);
                            // The cookie named "pcconnectkey" holds the token and its Unix expiry.
                            CookieData cookieData = cookieList.Find(p => p.name.Equals("pcconnectkey"));
                            cookieData.value = ConstDefine.SessionId;
                            cookieData.expires = ConstDefine.TokenExpires.Value.DataTimeToUnix();
                            //加密
                            string cookieStr = JsonHelper.SerializeObject1(cookieList);
                            string iv="";
                            // Each write uses a new IV, which is saved so the next read can
                            // decrypt the file.
                            string encryptedStr = EncryptionMethod.AesEncrypt(cookieStr, EncryptionMethod.cookieKey, ref iv);
                            ConfigDataInfoHelper.SaveCookieIV(iv);
                            System.IO.File.WriteAllText(ConstDefine.CookiePath, encryptedStr);//本地持久化
                        }
                        else
                        {
                            ConstDefine.DeleteAccountInfo();
                            return;
                        }

                    }
                    // Mode 2 also refreshes ConstDefine.CurrentUser, which the check below reads.
                    ConstDefine.GetUserInfo(ConstDefine.SessionId, ConstDefine.ssoId, ConstDefine.domain, 2);//同时获取账号信息，校验账号有效性
                    if (ConstDefine.CurrentUser == null || !ConstDefine.CurrentUser.Valid)
                    {
                        log.Info("account invalid!");
                        
                        KillOworkProcess(null);
                        LoadDll.GetInstance().LogOut();

                        HideUserInfoPanel(new object());
                        System.IO.File.Delete(ConstDefine.CookiePath);
                        System.IO.File.Delete(ConstDefine.UserInfoPath);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("验证账号信息是否有效错误：{0}", ex));
            }
        }

        /// <summary>
        /// Kills every process with that name; errors are swallowed.
        /// </summary>
        public void KillOworkProcess(CommonNoParamMessage obj)
        {
            try
            {
                Process[] processes = Process.GetProcessesByName("owork");
                foreach (Process p in processes)
                {
                    KillProcess(p);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Logged out opens the login window. Logged in and with the panel closed, it validates the
        /// account on a worker and opens the user panel on the UI thread only if the user is still
        /// valid.
        /// </summary>
        private void Btn_Login_Click(object sender, RoutedEventArgs e)
        {
            if (!ConstDefine.IsUserLogin)
            {
                OpenLoginView();
            }
            else
            {
                if (UserInfoContent == null)
                {
                    Task.Run(() =>
                    {
                        CheckAccountValid();
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            //检查账号有效性
                            if (ConstDefine.CurrentUser != null && ConstDefine.CurrentUser.Valid)
                                UserInfoContent = new View_OS13._1.UserInfoCtrl(ConstDefine.CurrentUser);
                            else
                                return;

                        }));
                    });

                }
            }
        }

        /// <summary>
        /// Returns null when the file is missing or the start fails; either outcome is logged.
        /// </summary>
        private Process StartProcess(string path, string command = "")
        {
            Process process = null;
            try
            {
                if (File.Exists(path))
                {
                    process = ExecCommand.RunTargetAppDebug(path,command, Path.GetDirectoryName(path),false);
                }
            }
            catch { }
            string success = process == null ? "Failed" : "Success";
            log.Debug($"StartProcess {success}:【{path}】【command:{command}】");
            return process;
        }

        /// <summary>
        /// Ignores null and swallows kill errors.
        /// </summary>
        private void KillProcess(Process process)
        {
            try
            {
                if (process != null)
                {
                    log.Debug("KillProcess:" + process.ProcessName);
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Only without a valid user. The first call creates the login window; later calls bring it
        /// forward. openType 1 hooks OpenOwork to OworkDealWitCallback; it is removed before
        /// adding, so the handler is attached at most once.
        /// </summary>
        private void OpenLoginView(int openType = 0)
        {
            if (ConstDefine.CurrentUser == null || !ConstDefine.CurrentUser.Valid)
            {
                lock (webLocker)
                {
                    try
                    {
                        if (web == null)
                        {
                            web = new LoginCef(openType);
                            web.Owner = this;
                            if (openType.Equals(1))
                            {
                                web.cefSharpManager.OpenOwork += OworkDealWitCallback;
                            }
                            web.Closed += Web_Closed;
                            web.Show();
                        }
                        else
                        {
                            web.cefSharpManager.OpenOwork -= OworkDealWitCallback;
                            if (openType == 1)
                            {
                                web.cefSharpManager.OpenOwork += OworkDealWitCallback;
                            }
                            HwndSource source = (HwndSource)PresentationSource.FromVisual(web);
                            if (source != null)
                            {
                                IntPtr handler = source.Handle;
                                SetForegroundWindow(handler);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        log.Error("OpenLoginView error:" + ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the field lets the next OpenLoginView create a new window.
        /// </summary>
        private void Web_Closed(object sender, EventArgs e)
        {
            web.Closed -= Web_Closed;
            web = null;
        }

        private void HomeWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }

        private void HomeWin_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }

        /// <summary>
        /// A click on the avatar opens the user panel (logged in) or the login view (logged out). A
        /// click anywhere else closes the panel unless it lands inside it.
        /// </summary>
        private void HomeWin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Image_UserAvatar == e.OriginalSource)
            {
                if (UserInfoContent == null && ConstDefine.IsUserLogin)
                {
                    Task.Run(() =>
                    {
                        CheckAccountValid();
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            //检查账号有效性
                            if (ConstDefine.CurrentUser != null && ConstDefine.CurrentUser.Valid)
                                UserInfoContent = new View_OS13._1.UserInfoCtrl(ConstDefine.CurrentUser);
                            else
                                return;
                        }));
                    });
                }
                else
                {
                    if (!ConstDefine.IsUserLogin)
                    {
                        OpenLoginView();
                    }
                }
            }
            else
            {
                // IsInclude walks the logical tree up from the click source; a hit inside the
                // panel keeps it open.
                if (UserInfoContent == null || IsInclude(UserInfoContent, e.OriginalSource as DependencyObject))
                    return;
                UserInfoContent = null;
            }
        }

        private void HideUserInfoPanel(object o)
        {
            UserInfoContent = null;
        }

        /// <summary>
        /// On the UI thread. A valid user sets avatar and name, swaps the no-device view, gives the
        /// native layer the account token and closes the login window. Otherwise the placeholder
        /// returns, advertising stops, the native token is cleared and the error is shown. Either
        /// way Bluetooth and Wi-Fi are turned on and advertising starts again.
        /// </summary>
        private void UpdateUserInfo(CurrentUserInfo userInfo)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (userInfo != null && userInfo.Valid)
                    {
                        // The downloaded local head is preferred when its file exists; otherwise
                        // the avatar URL.
                        if (!string.IsNullOrEmpty(userInfo.HeadLocalPath) && File.Exists(userInfo.HeadLocalPath))
                        {
                            HeaderImageUrl = userInfo.HeadLocalPath;
                        }
                        else
                        {
                            HeaderImageUrl = userInfo.Avatar;
                        }
                        TxtLoginState = userInfo.UserName;
                        isLogin = true;
                        Task.Run(() =>
                        {
                            SwitchViewByLoginStateBeforeConnected(true);
                        });

                        _userAccount = userInfo.AccountName;

                        Task.Run(() =>
                        {
                            if (ConstDefine.IsUserLogin && !string.IsNullOrEmpty(ConstDefine.SessionId))
                            {
                                LoadDll.GetInstance().CS_API_ONet_setONetAccountToken(ConstDefine.SessionId, ConstDefine.domain, ConstDefine.ssoId);
                                LoadDll.GetInstance().CS_API_ONet_NotifyONetAccountLoginStatus(1);
                            }
                        });

                        //关闭web
                        web?.closeWin();
                    }
                    else
                    {
                        HeaderImageUrl = "pack://application:,,,/Static/res/images/Img_OS13.1/UserNotLogin.png";
                        TxtLoginState = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0131");
                        if (UserInfoContent != null)
                        {
                            UserInfoContent = null;
                        }



                        // -1 marks the phone account match as unknown again.
                        ConstDefine.AccountPairResultWithPhone = -1;
                        Task.Run(() =>
                        {
                            LoadDll.GetInstance().CS_API_ONet_StopAdvertise(0, ConstDefine.PairType, ConstDefine.SessionId,false, 0);
                            LoadDll.GetInstance().CS_API_ONet_setONetAccountToken("", "", "");

                            int res = LoadDll.GetInstance().CS_API_ONet_NotifyONetAccountLoginStatus(2);
                            Messenger.Default.Send<RemoteAccountStatusChangeMessage>(new RemoteAccountStatusChangeMessage() { IsSame = false });
                        });

                        isLogin = false;
                        if (userInfo != null)
                        {
                            switch (userInfo.ErrorMsg)
                            {
                                case "AuthLoginTokenInvalid":
                                    Messenger.Default.Send<ShowDialogMsg>(new ShowDialogMsg("LoginFailture"), "ShowDialogMsg");
                                    break;
                                case "InternetUnavailable":
                                    if (!isHaveShowTpm)
                                    {
                                        GetInternetConStatus.StartNetWork();
                                        isHaveShowTpm = true;
                                    }
                                    Messenger.Default.Send<ShowNoticeMsg>(new ShowNoticeMsg("InternetUnavailable"), "ShowNoticeMsg");

                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    // Runs after both branches, so advertising restarts with or without an
                    // account.
                    Task.Run(() =>
                    {
                        log.Info("UpdateUserInfo StartAdvertise");
                        if (!BTHelper.IsBtOn())
                        {
                            LoadDll.GetInstance().StartBluetooth();
                        }
                        if (!WifiHelper.WifiIsOn())
                        {
                            WifiHelper.ChangeStatus(true);
                        }
                        LoadDll.GetInstance().StartSenselessAdvertise();
                    });
                }
                catch(Exception ex)
                {
                    log.Error("UpdateUserInfo.Err:" + ex.Message);
                }
            }));
        }

        /// <summary>
        /// Also updates an open user panel, which is expected to be a UserInfoCtrl.
        /// </summary>
        private void UpdateUserHead(string path)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                HeaderImageUrl = path;
                if (UserInfoContent != null)
                {
                    View_OS13._1.UserInfoCtrl uiCtrl = UserInfoContent as View_OS13._1.UserInfoCtrl;
                    uiCtrl.UpdateHead(0, path);
                }
            }));
        }

        /// <summary>
        /// Fades the avatar; UpdateHead runs when the fade-out completes, so the new image loads at
        /// the end of the animation.
        /// </summary>
        private void UpdateHeadWithAnimation()
        {
            AnimationWindowEx.FadeInAndFadeOutAnimationParam param = new AnimationWindowEx.FadeInAndFadeOutAnimationParam
            {
                FadeInParam = new AnimationWindowEx.FadeInOrFadeOutAnimationParam
                {
                    MinOpacity = 0,
                    MaxOpacity = 1,
                    Duration = TimeSpan.FromMilliseconds(250)
                },
                FadeOutParam = new AnimationWindowEx.FadeInOrFadeOutAnimationParam
                {
                    MinOpacity = 0,
                    MaxOpacity = 1,
                    Duration = TimeSpan.FromMilliseconds(250),
                    AnimationCompleted = () => { UpdateHead(); }
                }
            };
            AnimationWindowEx.FadeInAndFadeOutAnimation(Image_UserAvatar, param, false);
        }

        /// <summary>
        /// With an empty path, HeaderImageUrl keeps its value and its setter does nothing, so
        /// calling this from the setter doesn't loop. pack, http and https load by URI; anything
        /// else is read as a local file into memory. OnLoad lets the file be released once loaded.
        /// Errors are only logged.
        /// </summary>
        private void UpdateHead(string path = "")
        {
            try
            {
                HeaderImageUrl = string.IsNullOrEmpty(path) ? HeaderImageUrl : path;
                BitmapImage hurl = new BitmapImage();
                hurl.BeginInit();
                hurl.CacheOption = BitmapCacheOption.OnLoad;
                if (HeaderImageUrl.ToLower().StartsWith("pack:") || HeaderImageUrl.ToLower().StartsWith("http:") || HeaderImageUrl.ToLower().StartsWith("https:"))
                {
                    hurl.UriSource = new Uri(HeaderImageUrl);
                }
                else
                {
                    hurl.StreamSource = new MemoryStream(File.ReadAllBytes(HeaderImageUrl));
                }
                hurl.EndInit();
                Image_UserAvatar.Source = hurl;
            }
            catch (Exception ex)
            {
                log.Error("UpdateHead error, message = " + ex.Message);
            }
        }

        /// <summary>
        /// True when source is parent or has it as a logical ancestor.
        /// </summary>
        private bool IsInclude(DependencyObject parent, DependencyObject source)
        {
            if (parent == source)
            {
                return true;
            }
            var seed = LogicalTreeHelper.GetParent(source);

            while (seed != null)
            {
                if (seed == parent)
                {
                    return true;
                }
                else
                {
                    seed = LogicalTreeHelper.GetParent(seed);
                }
            }

            return false;
        }

        /// <summary>
        /// Restores the saved login: true when a usable token was found and the user info request
        /// was started, false when nothing usable exists. Failures return false and are logged.
        /// </summary>
        private bool CheckUserLoginState()
        {
            try
            {
                // The first-login file sets an expiry; past it, the account info is deleted and
                // the login ends here.
                if (File.Exists(ConstDefine.FirstLoginTimePath))
                {
                    //首次登录时间不为空  有效期一个月
                    string txt = File.ReadAllText(ConstDefine.FirstLoginTimePath);
                    JObject jObject = (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(txt);
                    ConstDefine.FirstLoginDateTime= Convert.ToDateTime(jObject["FirstLoginDateTime"].ToString());
                    ConstDefine.ExpiresDateTime= Convert.ToDateTime(jObject["ExpiresDateTime"].ToString());
                    DateTime now = DateTime.Now;
                    if (now > ConstDefine.ExpiresDateTime)
                    {
                        ConstDefine.DeleteAccountInfo();//删除账号信息
                        ConstDefine.FirstLoginDateTime = null;
                        ConstDefine.ExpiresDateTime = null;
                        return false;
                    }
                }
                if (!File.Exists(ConstDefine.CookiePath))
                {
                    return false;
                }
                FileStream fs = new FileStream(ConstDefine.CookiePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default);
                string str = sr.ReadToEnd();
                sr.Close();
                fs.Close();
                //解密
                string DecryptionStr = EncryptionMethod.AesDecrypt(str, EncryptionMethod.cookieKey, ConfigDataInfoHelper.GetCookieIV());
                List<CookieData> cookieList = JsonHelper.DeserializeJsonToList<CookieData>(DecryptionStr);
                if (cookieList == null)
                {
                    ConstDefine.DeleteAccountInfo();
                    return false;
                }
                // Cookies without the "pcconnectkey" name don't match.
                CookieData cookieData = cookieList.Find(p => "pcconnectkey".Equals(p.name));
                string accessToken = cookieData.value;
                string domain = cookieData.domain;
                ConstDefine.TokenExpires = Commonlib.CommonMethodEx.UnixToDataTime(long.Parse(cookieData.expires));
                // An expired token is renewed only with a network; offline it stays as it is and
                // is used below.
                if (ConstDefine.TokenExpires < DateTime.Now)
                {
                    //需重新刷新token
                    if (GetInternetConStatus.GetIsNetWork())
                    {
                        string result = ConstDefine.renewAccessToken(accessToken);//刷新token
                        JObject jObject = (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(result);
                        if (jObject["code"].ToString().Equals("200"))
                        {
                            // The new token goes into both the local variable and the cookie entry
                            // before the file is re-encrypted with a fresh IV.
                            accessToken = cookieData.value = jObject["data"]["accessToken"].ToString();
                            //更新cookie有效期
                            ConstDefine.TokenExpires = DateTime.Now.AddMinutes(29);
                            cookieData.expires = ConstDefine.TokenExpires.Value.DataTimeToUnix();
                            //加密
                            string cookieStr = JsonHelper.SerializeObject1(cookieList);
                            string iv = "";
                            string encryptedStr = EncryptionMethod.AesEncrypt(cookieStr, EncryptionMethod.cookieKey, ref iv);
                            ConfigDataInfoHelper.SaveCookieIV(iv);
                            System.IO.File.WriteAllText(ConstDefine.CookiePath, encryptedStr);//本地持久化
                        }
                        else
                        {
                            ConstDefine.DeleteAccountInfo();
                            return false;
                        }
                    }

                }
                if (string.IsNullOrEmpty(accessToken))
                {
                    ConstDefine.DeleteAccountInfo();
                    return false;
                }
                if (File.Exists(ConstDefine.UserInfoPath))
                {
                    string text = File.ReadAllText(ConstDefine.UserInfoPath);
                    CurrentUserInfo userInfoEntiy = null;
                    userInfoEntiy = JsonHelper.DeserializeJsonToObject<CurrentUserInfo>(text);
                    if (userInfoEntiy != null)
                    {
                        ConstDefine.CurrentUser = userInfoEntiy;
                        bool isLogined = ConstDefine.IsUserLogin;
                        ConstDefine.ssoId = userInfoEntiy.SsoId;
                        // With a saved user, the info request runs on a worker and true returns at
                        // once; without one, it runs here with an empty ssoId.
                        Task.Run(() =>
                        {
                            InternalGerUserInfo(accessToken, userInfoEntiy.SsoId);
                        });
                    }
                    else
                    {
                        InternalGerUserInfo(accessToken, "");
                    }
                }
                else
                {
                    InternalGerUserInfo(accessToken, "");
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("CheckUserLoginState:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Fetches the user info in mode 1 and logs errors; the user card is enabled in any case.
        /// </summary>
        private void InternalGerUserInfo(string accessToken, string ssoId)
        {
            try
            {
                try
                {
                    ConstDefine.GetUserInfo(accessToken, ssoId, ConstDefine.domain, 1);
                }
                catch (Exception ex)
                {
                    log.Error("GetUserInfo error:" + ex.ToString());
                }
            }
            finally
            {
                this.Dispatcher.Invoke(() => UserInfoCardIsEnabled = true);
            }
        }

        /// <summary>
        /// From an open cast window, only shows it again. Otherwise the PC WLAN must be on (else
        /// only the relay permission is sent); then the phone is notified and the cast UI
        /// requested. UpdateStartMirrorState goes true before the request and false in finally,
        /// framing the attempt.
        /// </summary>
        private void StartMirror(object sender)
        {
            Task.Run(()=> {
                // Only the text "OneSpacePcStartMirror" marks a phone-started cast.
                bool isFromPhone = sender != null && "OneSpacePcStartMirror".Equals(sender.ToString());
                if (ConstDefine.CaseWindow != null)
                {
                    Messenger.Default.Send<ShowNewUIMessage>(new ShowNewUIMessage() { FromIcon = false, IsCastFromPhone = isFromPhone });
                    Task.Run(() =>
                    {
                        Messenger.Default.Send<AllowStartRelayMsg>(new AllowStartRelayMsg() { IsAllow = true });
                    });
                }
                else
                {
                    try
                    {
                        if (!LoadDll.GetInstance().CheckPCWlanState())
                        {
                            Task.Run(() =>
                            {
                                Messenger.Default.Send<AllowStartRelayMsg>(new AllowStartRelayMsg() { IsAllow = true });
                            });
                            return;
                        }
                        LoadDll.GetInstance().Notify_HeySynergy_Start_Cast();
                        LoadDll.GetInstance().NotifyPhoneCheckWifi();
                        Messenger.Default.Send(true, "UpdateStartMirrorState");
                        Messenger.Default.Send<ShowNewUIMessage>(new ShowNewUIMessage() { FromIcon = false, IsCastFromPhone = isFromPhone });
                    }
                    catch(Exception ex)
                    {
                        log.Error("StartMirror error: "+ex.ToString());
                    }
                    finally
                    {
                        Messenger.Default.Send(false, "UpdateStartMirrorState");
                    }
                }
            });
        }

        /// <summary>
        /// Visible here means shown and not minimized.
        /// </summary>
        bool GlobalArrange.IGlobalArrageWindow.IsVisible()
        {
            return this.Visibility == Visibility.Visible && this.WindowState != System.Windows.WindowState.Minimized;
        }
    }
}
