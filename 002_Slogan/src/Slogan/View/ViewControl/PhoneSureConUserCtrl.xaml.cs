/*
 * Shows the screen where the user accepts or declines a pairing request from the peer held in
 * OafPeerInfo, with a looping storyboard animation, localized texts and a toggle image for saving
 * the phone. Loading builds the storyboard if none exists, fills the texts, saves the previous
 * ConstDefine.ConningState into Global.ConnedState before switching to Conn_AcceptConnect, and
 * starts a 60-second timer. Accepting or rejecting calls LoadDll with the peer info, reports an
 * event, hides and clears MedaContent, then sends ConnectingMessage or FindConnectionMessage from
 * a new thread. If the timer fires first, it sends a find or break-find message chosen by
 * ConfigDataInfoHelper.IsRemeber(). Unloading stops the animation and timer and drops the
 * storyboard so the next load rebuilds it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Threading;
using log4net;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager;
using Slogan.Dll;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;
using Commonlib;
using Slogan.Model.JsonMedol;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// PhoneSureConUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneSureConUserCtrl : BaseControl
    {
        private string _TopConInfoDes;
        private string _PhoneName;
        private string _TopConInfo;
        private string _TipConInfo;
        private string _OperaConInfo;
        private BitmapImage _PhoneLogo;
        private string phonemodel;
        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(PhoneSureConUserCtrl));

        private string _btnName;
        private string _qcodetxt;
        /// <summary>
        /// Created anew on every Loaded and stopped on Unloaded, so Unloaded relies on Loaded
        /// having run first.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer;

        /// <summary>
        /// Null until the first Loaded and reset to null on Unloaded, so each load that follows an
        /// unload creates a fresh storyboard.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard sb = null;

        public PhoneSureConUserCtrl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserCtrl_Loaded);
            this.Unloaded += new RoutedEventHandler(UserCtrl_Unloaded);

            // Both handlers are added with handledEventsToo set to true, so they still run when
            // the element or a child has already marked the mouse-up as handled, which a plain +=
            // subscription would miss.
            BTN.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(Button_MouseLeftButtonUp), true);
            TxB.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(TextBlock_MouseLeftButtonUp), true);
        }

        public string TopConInfoDes
        {
            get { return _TopConInfoDes; }
            set
            {
                _TopConInfoDes = value;
                NotifyPropertyChanged("TopConInfoDes");
            }
        }

        public string PhoneName
        {
            get { return _PhoneName; }
            set
            {
                _PhoneName = value;
                NotifyPropertyChanged("PhoneName");
            }
        }

        public string TopConInfo
        {
            get { return _TopConInfo; }
            set
            {
                _TopConInfo = value;
                NotifyPropertyChanged("TopConInfo");
            }
        }

        public string TipConInfo
        {
            get { return _TipConInfo; }
            set
            {
                _TipConInfo = value;
                NotifyPropertyChanged("TipConInfo");
            }
        }

        public string OperaConInfo
        {
            get { return _OperaConInfo; }
            set
            {
                _OperaConInfo = value;
                NotifyPropertyChanged("OperaConInfo");
            }
        }

        public BitmapImage PhoneLogo
        {
            get { return _PhoneLogo; }
            set
            {
                _PhoneLogo = value;
                NotifyPropertyChanged("PhoneLogo");
            }
        }

        public string PhoneModel
        {
            get { return phonemodel; }
            set
            {
                phonemodel = value;
                NotifyPropertyChanged("PhoneModel");
            }
        }

        public string BTNName
        {
            get { return _btnName; }
            set
            {
                _btnName = value;
                NotifyPropertyChanged("BTNName");
            }
        }

        public string Qcodetxt
        {
            get { return _qcodetxt; }
            set
            {
                _qcodetxt = value;
                NotifyPropertyChanged("Qcodetxt");
            }
        }

        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            sb.Stop();
            // The storyboard is removed from StoryTarget and its children cleared before the
            // reference is dropped, so no frame animation stays attached to the target.
            sb.Remove(StoryTarget);
            sb.Children.Clear();
            sb = null;
            Messenger.Default.Unregister<PhoneSureConMessage>(this);
            dispatcherTimer.Stop();
        }

        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            if (sb == null)
            {
                sb = StoryBoardHelper.CreateStoryboard(54, "images/Story/PC互联-连接-02-发起连接/PC互联-连接-02-发起连接 4_", 30, StoryTarget, true, 89);
            }
            sb.Begin();
            InitView();
            // The outgoing ConningState is copied into Global.ConnedState before it is
            // overwritten; swapping these two lines would lose the state this screen was entered
            // from.
            Global.ConnedState = ConstDefine.ConningState;
            ConstDefine.ConningState = ConnState.Conn_AcceptConnect;
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(DispatcherTimer_Tick);
            // TimeSpan(0, 0, 60) is 60 seconds; the timer keeps ticking every 60 s until Unloaded
            // stops it, so the tick message can be sent more than once while the control stays
            // loaded.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 60);
            dispatcherTimer.Start();
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // When IsRemeber() is false the timeout sends FindConnectionMessage; when it is true,
            // BreakFindConnectionMessage is sent instead.
            if (!ConfigDataInfoHelper.IsRemeber())
            {
                Messenger.Default.Send(new FindConnectionMessage());
            }
            else
            {
                Messenger.Default.Send(new BreakFindConnectionMessage());
            }
        }

        public override void InitView()
        {
            ImPhoneSure.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/selectmenu.png"));
            TopConInfoDes = string.Format(LANBETECMethod.GetLanguageText("BREAK_FIND_CON_BEGIN"));
            // The name text is formatted with whatever TopConInfo holds at this moment.
            PhoneName = string.Format(LANBETECMethod.GetLanguageText("BREAK_FIND_CON_BEGIN_Name"), TopConInfo);
            BTNName = LANBETECMethod.GetLanguageText("BREAK_FIND_CON_BTN");
            TipConInfo = LANBETECMethod.GetLanguageText("PHONE_SURE_USER_TIP");
            OperaConInfo = LANBETECMethod.GetLanguageText("PHONE_SURE_USER_OPERA");

            // The toggle image follows Global.IsSavaPhoneInfo and replaces the default image set
            // at the top of this method.
            if (Global.IsSavaPhoneInfo)
            {
                ImPhoneSure.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/selectmenuon.png"));
            }
            else
            {
                ImPhoneSure.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/selectmenu.png"));
            }
        }

        private void Im_MediaOpened(object sender, RoutedEventArgs e)
        {
        }

        private void Im_Loaded(object sender, RoutedEventArgs e)
        {
            MediaElement me = sender as MediaElement;
            me.Play();
        }

        private void Im_MediaEnded(object sender, RoutedEventArgs e)
        {
            MediaElement me = sender as MediaElement;
            // When playback ends, the media is rewound to 300 ms rather than zero and played
            // again, so every loop after the first skips the opening 300 ms.
            me.Position = new TimeSpan(0, 0, 0, 0, 300);
            me.Play();
        }

        private void WrapPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Flips the shared flag and swaps the image to match; InitView reads the same flag on
            // the next load, so the choice survives the control being reloaded.
            Global.IsSavaPhoneInfo = !Global.IsSavaPhoneInfo;
            if (Global.IsSavaPhoneInfo)
            {
                ImPhoneSure.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/selectmenuon.png"));
            }
            else
            {
                ImPhoneSure.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/selectmenu.png"));
            }

            DataReportHelper.ReportE006();
        }

        public oafPeerInfo_t OafPeerInfo
        {
            get => oafPeerInfo;
            set
            {
                oafPeerInfo = value;
                NotifyPropertyChanged("OafPeerInfo");
            }
        }

        private oafPeerInfo_t oafPeerInfo;

        private void Button_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The second argument is 2 when ConstDefine.OAFPairType is 1 and 1 for any other
            // value; for example, OAFPairType 0 passes 1.
            LoadDll.GetInstance().AcceptOAFPair(OafPeerInfo, (ConstDefine.OAFPairType == 1 ? 2 : 1));
            DataReportHelper.ReportE002();
            this.MedaContent.Visibility = Visibility.Hidden;
            this.MedaContent.Children.Clear();
            // ConnectingMessage is sent from a new thread, so its recipients run off the UI thread
            // and this click handler returns without waiting for them.
            Thread thread = new Thread(
              () =>
              {
                  Messenger.Default.Send(new ConnectingMessage());
              });
            thread.Start();
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The cancel flag is set before the pair is rejected with second argument 0; after
            // that, as in the accept path, MedaContent is hidden and FindConnectionMessage is sent
            // from a new thread.
            ConstDefine.CancelConnectUnknowDevice = true;
            LoadDll.GetInstance().RejectOAFPair(OafPeerInfo, 0);
            DataReportHelper.ReportE003();
            this.MedaContent.Visibility = Visibility.Hidden;
            this.MedaContent.Children.Clear();
            Thread thread = new Thread(
              () =>
              {
                  Messenger.Default.Send(new FindConnectionMessage());
              });
            thread.Start();
        }
    }
}
