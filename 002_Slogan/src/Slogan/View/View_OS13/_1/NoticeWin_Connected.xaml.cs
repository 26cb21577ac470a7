/*
 * Shows a short notice that a peer device is connected, with the peer's name, a localized message
 * and a phone image chosen by type. On Loaded it subscribes to the "CloseNoticeMsg" messenger
 * channel, fills the texts and image, and hands itself to NoticeManager to display. It then starts
 * a background task that asks to close after five seconds. The messenger, the timer and the close
 * button all go through CloseWindow. Unloaded drops the window's messenger registrations.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using log4net;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// NoticeWin_Connected.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "10", IsEnabledCorner = false)]
    public partial class NoticeWin_Connected : BaseWindow
    {
        /// <summary>
        /// Holds the peer device name; the setter raises the inherited property-change notification
        /// so bound text refreshes.
        /// </summary>
        private string _OS130OSHARESTRING_0140;
        public string OS130OSHARESTRING_0140
        {
            get { return _OS130OSHARESTRING_0140; }
            set { _OS130OSHARESTRING_0140 = value; NotifyPropertyChanged("OS130OSHARESTRING_0140"); }
        }
        private string _OS130OSHARESTRING_0141;
        public string OS130OSHARESTRING_0141
        {
            get { return _OS130OSHARESTRING_0141; }
            set { _OS130OSHARESTRING_0141 = value; NotifyPropertyChanged("OS130OSHARESTRING_0141"); }
        }

        private ILog log = LogManager.GetLogger(typeof(NoticeWin_Connected));
        public NoticeWin_Connected()
        {
            InitializeComponent();
            this.Loaded += ConnectNoticeWin_Loaded;
            this.Unloaded += NoticeWin_Connected_Unloaded;
        }

        private void ConnectNoticeWin_Loaded(object sender, RoutedEventArgs e)
        {            
            Messenger.Default.Register<string>(this, "CloseNoticeMsg", CloseWindow);
            LoadText();
            SetPhoneImage();

            NoticeManager.Instance.DirectShowNotice(this, null);

            // The delay runs on a pool thread, so its CloseWindow call arrives off the UI thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(5000);
                CloseWindow("Notice_Connected");
            });
        }
        private void SetPhoneImage()
        {
            string imageName = ConstDefine.GetPhoneImageNameByType();
            // The image path combines the configured theme name with the phone image name returned
            // for the current type.
            var icon = new System.Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/Phoneimage/" + imageName + ".png");
            PhoneImage.Source = new System.Windows.Media.Imaging.BitmapImage(icon);
        }
        private void LoadText()
        {
            try
            {
                OS130OSHARESTRING_0140 = ConstDefine.oafPeerDevName;
                OS130OSHARESTRING_0141 = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0141");
            }
            catch (Exception) { }
        }

        private void CloseWindow(string key)
        {
            try
            {
                // Any other key is ignored, so close messages aimed at other notices leave this
                // one open.
                if (key != "Notice_All" && key != "Notice_Connected")
                {
                    return;
                }

                // Dispatcher.Invoke moves the close onto the UI thread, whether the call comes
                // from the timer or the messenger.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Close runs only inside the callback passed to DirectCloseNotice.
                    NoticeManager.Instance.DirectCloseNotice(this, () =>
                    {
                        if (this == null) return;
                        Close();
                    });
                }));
            }
            catch (Exception ex)
            {
                log.Debug("NoticeWin_Connected.CloseWindow:" + ex.Message);
            }
        }

        private void CloseWin_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow("Notice_Connected");
        }
        private void NoticeWin_Connected_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unregister(this) removes every messenger registration made for this window,
            // including the "CloseNoticeMsg" one.
            Messenger.Default.Unregister(this);
        }
    }
}
