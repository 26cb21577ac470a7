/*
 * Shows the connection-lost view and runs an optional background reconnect loop. On Loaded it
 * sizes and fills a background from the phone wallpaper path or a theme default. It then registers
 * for OS lock and unlock messages and the "StartMirror_131" token, and sends DisableFranMessage.
 * Unloaded stops the loop and removes every registration. InitView picks the texts and visible
 * parts from the phone API level and Bluetooth state. An unlock starts the retry thread, which
 * advertises in rounds with growing delays; a lock or unload stops it. Both the button and a
 * matching mirror message send AutoReStartShowBroMessage.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.View.PopWindows;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// ConnectionBreakUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectionBreakUserCtrl : BaseControl
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ConnectionBreakUserCtrl));
        #region 窗口多语言显示文本

        private string _FailInfo;

        public string FailInfo
        {
            get => _FailInfo;
            set
            {
                _FailInfo = value;
                NotifyPropertyChanged("FailInfo");
            }
        }

        private string _FailTip;

        public string FailTip
        {
            get => _FailTip;
            set
            {
                _FailTip = value;
                NotifyPropertyChanged("FailTip");
            }
        }

        private string _BTNContent;

        public string BTNContent
        {
            get => _BTNContent;
            set
            {
                _BTNContent = value;
                NotifyPropertyChanged("BTNContent");
            }
        }

        #endregion
        /// <summary>
        /// At most one retry thread is kept; StartTry stops the previous one first. retryTime is
        /// shared by the thread, which counts rounds, and StropTry, which resets it.
        /// </summary>
        private Thread TryReconnectThread;
        private int retryTime = 0;
        public ConnectionBreakUserCtrl()
        {
            InitializeComponent();
            Loaded += UserCtrl_Loaded;
            this.Unloaded += UserCtrl_Unloaded;
        }

        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            StropTry();
            // Removes all of this control's registrations, including those made in Loaded, so a
            // later reload registers afresh.
            Messenger.Default.Unregister(this);
        }

        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            SetSafeBackground();
            Messenger.Default.Register<Slogan.Entity.Message.OSLockMessage>(this, StopTryConnectAct);
            Messenger.Default.Register<Slogan.Entity.Message.OSUnlockMessage>(this, AutoTryConnectAct);
            Messenger.Default.Register<Object>(this, "StartMirror_131", ReConnect);
            Messenger.Default.Send(new DisableFranMessage() { Isable = true, IsBable = false });
        }

        private void StopTryConnectAct(Slogan.Entity.Message.OSLockMessage obj)
        {
            StropTry();
        }

        private void SetSafeBackground()
        {
            // The background is sized to four times Root's width and one and a half times its
            // height.
            SafeBG.Width = Root.Width * 4;
            SafeBG.Height = Root.Height * 1.5;
            if (!string.IsNullOrEmpty(ConstDefine.PhoneBgPath))
            {
                try
                {
                    // If building the Uri or the image from the wallpaper path throws, the catch
                    // uses the theme's default wallpaper instead.
                    var bitmap = new BitmapImage(new Uri(ConstDefine.PhoneBgPath));
                    var imgBrush = new ImageBrush(bitmap);
                    imgBrush.Stretch = Stretch.Fill;
                    SafeBG.Background = imgBrush;
                }
                catch
                {
                    var bitmap = new BitmapImage(new Uri($"pack://application:,,,/Static/res/{AppConfigDefined.ThemeName}images/defaultwall.png"));
                    var imgBrush = new ImageBrush(bitmap);
                    imgBrush.Stretch = Stretch.Fill;
                    SafeBG.Background = imgBrush;
                }
            }
            else
            {
                try
                {
                    var bitmap = new BitmapImage(new Uri($"pack://application:,,,/Static/res/{AppConfigDefined.ThemeName}images/defaultwall.png"));
                    var imgBrush = new ImageBrush(bitmap);
                    imgBrush.Stretch = Stretch.Fill;
                    SafeBG.Background = imgBrush;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// An ApiLevel of 0 is treated as not lower, so a phone with unknown level gets the newer
        /// UI. Otherwise the comparison against 1310 is left to IsApiLevelLowerThanTarget.
        /// </summary>
        bool IsPhoneLower1310()
        {
            bool rtl = false;
            log.Debug($"{nameof(ConstDefine.ApiLevel)} = {ConstDefine.ApiLevel}");
            if (ConstDefine.ApiLevel == 0)
            {
                rtl = false;
            }
            else
            {
                rtl = ConstDefine.IsApiLevelLowerThanTarget(1310);
            }

            return rtl;
        }
        /// <summary>
        /// There are three outcomes. A lower phone gets the break texts, with the background left
        /// visible. A newer phone with Bluetooth connected hides Root and the background, shows the
        /// reconnect canvas, and leaves FailTip unset. A newer phone without Bluetooth shows
        /// disconnect texts with the background hidden.
        /// </summary>
        public override void InitView()
        {
            bool isPhoneLower1310 = IsPhoneLower1310();

            string showUI = string.Empty;
            if (isPhoneLower1310)
            {
                showUI = "disconnect-UI";
                FailInfo = LANBETECMethod.GetLanguageText("CBUC_BREAK_INFO");
                FailTip = LANBETECMethod.GetLanguageText("NEWSTRING_0022");
                BTNContent = LANBETECMethod.GetLanguageText("CBUC_BREAK_BTN");
            }
            else
            {
                BTNContent = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0186");
                if (ConstDefine.IsBT_Connect)
                {
                    showUI = "reconnect-UI";
                    FailInfo = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0220");
                    SafeBG.Visibility = Visibility.Collapsed;
                    Root.Visibility = Visibility.Collapsed;
                    canvasReconnect.Visibility = Visibility.Visible;
                }
                else
                {
                    showUI = "disconnect-UI";
                    FailInfo = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0184");
                    FailTip = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0185");
                    SafeBG.Visibility = Visibility.Collapsed;
                }
            }
            log.Debug($"isPhoneLower1310 = {isPhoneLower1310}, {nameof(ConstDefine.IsBT_Connect)} = {ConstDefine.IsBT_Connect}, show {showUI}");
        }

        private void Connection_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new AutoReStartShowBroMessage());
        }

        private void ReConnect(object sender)
        {
            // Acts only when the control is hosted in a PortraitWindow and the payload's text
            // equals "OneSpacePcStartMirror"; otherwise it returns silently.
            this.Dispatcher.Invoke(new Action(() =>
            {
                PortraitWindow window = Window.GetWindow(this) as PortraitWindow;
                if (window == null)
                {
                    return;
                }
                bool reStart = sender != null && "OneSpacePcStartMirror".Equals(sender.ToString());
                if (!reStart)
                {
                    return;
                }
                // Passes nulls; Connection_Click reads neither argument.
                Connection_Click(null, null);  
                log.Info($"ReConnect.sender=>{sender}");
            }));
           
        }

        private void AutoTryConnectAct(Slogan.Entity.Message.OSUnlockMessage obj)
        {
            this.StartTry();
        }

        private void StartTry()
        {
            // Resets retryTime to 0 so each unlock starts a fresh count of 10. No thread starts
            // while AutoTryReconnect is off.
            StropTry();
            if (!ConstDefine.AutoTryReconnect)
            {
                return;
            }
            TryReconnectThread = new Thread(() =>
            {
                try
                {
                    // Waits 5 s before the first round.
                    Thread.Sleep(5000);
                    while (true)
                    {
                        {
                            // After 10 rounds the loop ends, and the thread finishes.
                            if (retryTime >= 10)
                            {
                                break;
                            }
                        }
                        try
                        {
                            // When CurrentOafType is above 0, a round is only a 40 s wait with no
                            // advertising.
                            if (ConstDefine.CurrentOafType > 0)
                            {
                                Thread.Sleep(40000);
                            }
                            else
                            {
                                if (!ConstDefine.AutoTryReconnect)
                                {
                                    // The delay grows by 40 s per round, (40 + retryTime × 40) s:
                                    // round 0 waits 40 s, round 3 waits 160 s, round 9 waits 400
                                    // s.
                                    Thread.Sleep((40 + retryTime * 40) * 1000);
                                }
                                else
                                {
                                    // A locked OS ends the loop instead of advertising.
                                    if (ConstDefine.LockOs)
                                    {
                                        break;
                                    }
                                    // Each round advertises, sets IsOafCon, waits 40 s (plus 10 s
                                    // when AutoReconnectStart is set), stops advertising, then
                                    // waits the growing delay. Example: retryTime 2 without
                                    // AutoReconnectStart gives 40 s + 120 s.
                                    Slogan.CommManager.LoadDll.GetInstance().CS_API_ONet_StartAdvertise(0, 3, SystemInfoes.GetHostName(), ConstDefine.domain, "", 40, true, Slogan.CommManager.LoadDll.OnetSenselessSwitch.ON);
                                    ConstDefine.IsOafCon = true;
                                    Thread.Sleep(40000);
                                    if (ConstDefine.AutoReconnectStart)
                                    {
                                        Thread.Sleep(10000);
                                    }
                                    Slogan.CommManager.LoadDll.GetInstance().StopOAFAdvertise(true, 0);
                                    Thread.Sleep((40 + retryTime * 40) * 1000);
                                }
                            }
                        }
                        catch
                        {

                        }
                        // Counted even when the round threw, so failing rounds still use up the
                        // 10-round cap.
                        retryTime++;
                    }
                }
                catch
                {

                }
            });
            // A background thread does not keep the process alive at exit.
            TryReconnectThread.IsBackground = true;
            TryReconnectThread.Start();
        }

        private void StropTry()
        {
            try
            {
                if (TryReconnectThread != null)
                {
                    // Aborts the worker wherever it is sleeping; any exception from the call is
                    // swallowed so that retryTime is still reset.
                    TryReconnectThread.Abort();
                }
            }
            catch
            {
            }
            retryTime = 0;
        }
    }
}
