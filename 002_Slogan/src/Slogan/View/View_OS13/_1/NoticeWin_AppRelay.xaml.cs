/*
 * A pop-up notice that offers to continue an app on this computer, built from an AppRelayRev
 * passed to the constructor. On Loaded it enables the offer and registers three messenger
 * handlers. It then fills the logo and texts, starts a timer that closes the window about 60
 * seconds later once the pointer is off it, and hands itself to NoticeManager for display. Other
 * components can close it with a key, or can allow or block the relay. Clicking the panel while
 * the relay is allowed sends the relay requests and closes the notice. Every close path goes
 * through CloseWindow, which filters keys and closes through NoticeManager on the UI thread.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Entity.Message;
using Slogan.Entity.OS13Message;
using Slogan.Model;
using Slogan.Model.Notice;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// NoticeWin_AppRelay.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class NoticeWin_AppRelay : BaseWindow
    {
        ILog log = LogManager.GetLogger(typeof(NoticeWin_AppRelay));

        /// <summary>
        /// This stays null when the constructor gets null. Loaded then leaves the texts and logo
        /// empty, and a click on the panel does nothing.
        /// </summary>
        Slogan.Model.Notice.AppRelayRev noticeParam = null;

        private string title_Text;
        public string Title_Text
        {
            get { return title_Text; }
            set
            {
                title_Text = value;
                NotifyPropertyChanged("Title_Text");
            }
        }

        private string content_Text;
        public string Content_Text
        {
            get { return content_Text; }
            set
            {
                content_Text = value;
                NotifyPropertyChanged("Content_Text");
            }
        }

        private BitmapImage appLogo;
        public BitmapImage AppLogo
        {
            get { return appLogo; }
            set
            {
                appLogo = value;
                NotifyPropertyChanged("AppLogo");
            }
        }

        /// <summary>
        /// This flag gates the panel click. Each Loaded sets it to true,
        /// UpdateStartMirrorState(true) clears it, and AllowStartRelayMsg sets it either way.
        /// </summary>
        private bool _allowStartRelay;

        public bool AllowStartRelay
        {
            get { return _allowStartRelay; }
            set
            {
                _allowStartRelay = value;
                NotifyPropertyChanged("AllowStartRelay");
            }
        }

        public NoticeWin_AppRelay(AppRelayRev param)
        {
            this.InitializeComponent();
            this.Loaded += NoticeWin_Loaded;
            this.Unloaded += NoticeWin_AppRelay_Unloaded;

            if (param != null) {
                noticeParam = param;
            }
        }

        private void NoticeWin_Loaded(object sender, RoutedEventArgs e)
        {
            AllowStartRelay = true;
            // CloseWindow receives every string sent on "CloseNoticeMsg" and ignores keys meant
            // for other notices. AllowStartRelayMsg is registered without a token.
            Messenger.Default.Register<string>(this, "CloseNoticeMsg", CloseWindow);
            Messenger.Default.Register<bool>(this, "UpdateStartMirrorState", UpdateStartMirrorState);
            Messenger.Default.Register<AllowStartRelayMsg>(this, AllowStartRelayAct);


            if (noticeParam != null)
            {
                AppLogo = noticeParam.AppLogo;
                // The language text is used as a format string, with the app name as its argument.
                Title_Text = String.Format(LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0170"), noticeParam.Relay_Base_Key_APP_Name);
                // If this formatting throws, the exception is discarded and Content_Text keeps its
                // previous value, but the window still opens.
                try
                {
                    Content_Text = String.Format(LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0171"), ConstDefine.oafPeerDevName);
                }
                catch (Exception)
                {
                }
            }

            // The task waits 60000 ms, then asks the UI thread once a second whether the pointer
            // is over the window. Example: hovering until about 63.5 s means the window closes on
            // the next check, near 64 s.
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(60000);
                while (this.Dispatcher.Invoke(() => IsMouseOver)) {
                    System.Threading.Thread.Sleep(1000);
                }
                this.CloseWindow("Notice_AppRelay");
            });

            // The notice is shown only after the handlers are registered and the texts are set, so
            // it appears complete.
            NoticeManager.Instance.DirectShowNotice(this);
        }

        private void AllowStartRelayAct(AllowStartRelayMsg obj)
        {
            // The message may arrive on a worker thread, so the bound property is set on the UI
            // thread.
            this.Dispatcher.Invoke(() =>
            {
                AllowStartRelay = obj.IsAllow;
            });
        }

        private void UpdateStartMirrorState(bool obj)
        {
            // Only true changes the flag. False leaves it as it is, and re-enabling comes from
            // AllowStartRelayMsg.
            if (obj) {
                log.Debug("NoticeWin_AppRelay UpdateStartMirrorState not allow start relay");
                this.AllowStartRelay = false;
            }
        }

        private void NoticeWin_AppRelay_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        public void CloseWindow(string key)
        {
            try {
                if (key != "Notice_All" && key != "Notice_AppRelay")
                {
                    return;
                }
                // The auto-close task calls this from a background thread, so the close is
                // marshalled to the UI thread. NoticeManager runs the Close callback itself.
                this.Dispatcher.Invoke(() =>
                {
                    NoticeManager.Instance.DirectCloseNotice(this, () =>
                    {
                        if (this == null)
                            return;

                        this.Close();
                    });
                });
                    
            } catch (Exception ex) {
                // Failures are only logged at debug level and never reach the caller.
                log.Debug("NoticeWin_AppRelay.CloseWindow:" + ex.Message);
            }
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.CloseWindow("Notice_AppRelay");
        }

        private void StackPanel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!AllowStartRelay) {
                log.Debug("NoticeWin_AppRelay not allow start relay");
                return;
            }

            //应用接力，开启应用接力
            if (noticeParam != null)
            {
                // Disabling the panel blocks a second click before the window finishes closing.
                clickStackPanel.IsEnabled = false;
                OpenRelaySubViewMessage msg = new OpenRelaySubViewMessage(noticeParam.Relay_Base_Key_APP_Name, noticeParam.Relay_Base_Key_Pkg_Name, noticeParam.AppLogo);
                // The open request runs on a thread-pool thread so the click does not wait for its
                // receivers. Its order relative to the next send is not fixed.
                Task.Run(() => Messenger.Default.Send<OpenRelaySubViewMessage>(msg));
                // An empty AppRelayRev is sent on "RevAppRelayMsg" after the relay starts.
                Messenger.Default.Send<AppRelayRev>(new AppRelayRev(), "RevAppRelayMsg");
                this.CloseWindow("Notice_AppRelay");
            }
        }
    }
}
