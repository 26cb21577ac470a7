/*
 * Drives a connection screen that offers three ways forward and turns each click into a message
 * for the rest of the app. On Loaded it fills themed images and localized texts through InitView
 * and moves the shared connection state to FindmatchAPK, keeping the prior state in
 * Commonlib.Global.ConnedState. Each click handler either runs native advertising work through
 * LoadDll on a background thread or checks that LoadDll is loaded, then sends a GalaSoft Messenger
 * message: FindConnectionMessage, QcodeConnectionMessage or ConnectingMessage. Unloaded drops this
 * control's AutoReConMessage registrations.
 */
using log4net;
using Slogan.CommManager;
using Slogan.Entity.ConMessage;
using System;
using System.Configuration;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// UserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class AutoReConUserCtrl : BaseControl
    {
        /// <summary>
        /// Backing fields for the bindable properties below; each setter stores the value and then
        /// raises NotifyPropertyChanged with the property name, so bound views see the new value.
        /// </summary>
        private string _TopConInfoDes;
        private string _TopConInfo;
        private string _TipConInfo;
        private string _OperaConInfo;
        private BitmapImage _PhoneLogo;
        private string phonemodel;
        private string _btnName;        
        private string _qcodetxt;
        #region 属性
        /// <summary>
        /// 顶部连接信息
        /// </summary>
        public string TopConInfoDes
        {            get { return _TopConInfoDes; }
            set { _TopConInfoDes = value; NotifyPropertyChanged("TopConInfoDes"); }
        }
        /// <summary>
        /// 顶部连接信息
        /// </summary>
        public string TopConInfo
        {
            // InitView reads this as the {0} argument of the AUTO_RE_CONED_UC_TOP text, so it must
            // be set before InitView runs for its value to appear in TopConInfoDes; setting it
            // later does not rebuild TopConInfoDes.
            get { return _TopConInfo; }
            set { _TopConInfo = value; NotifyPropertyChanged("TopConInfo"); }
        }
        /// <summary>
        /// 提示连接信息
        /// </summary>
        public string TipConInfo
        {
            get { return _TipConInfo; }
            set { _TipConInfo = value; NotifyPropertyChanged("TipConInfo"); }
        }
        /// <summary>
        /// 操作连接信息
        /// </summary>
        public string OperaConInfo
        {
            get { return _OperaConInfo; }
            set { _OperaConInfo = value; NotifyPropertyChanged("OperaConInfo"); }
        }

        public BitmapImage PhoneLogo
        {
            get { return _PhoneLogo; }
            set { _PhoneLogo = value; NotifyPropertyChanged("PhoneLogo"); }
        }
        public string PhoneModel
        {
            get { return phonemodel; }
            set { phonemodel = value; NotifyPropertyChanged("PhoneModel"); }

        }
        public string BTNName
        {
            get { return _btnName; }
            set { _btnName = value; NotifyPropertyChanged("BTNName"); }
        }
        public string Qcodetxt
        {
            get { return _qcodetxt; }
            set { _qcodetxt = value; NotifyPropertyChanged("Qcodetxt"); }
        }
        #endregion
        /// <summary>
        /// Logger named after this type; only the reconnect click below writes to it.
        /// </summary>
        protected ILog log = LogManager.GetLogger(typeof(AutoReConUserCtrl));

        /// <summary>
        /// 构造方法
        /// </summary>
        public AutoReConUserCtrl()
        {
            InitializeComponent();
            this.Loaded += UserCtrl_Loaded;
            this.Unloaded += UserCtrl_Unloaded;
            // The final true makes the handler run even after the mouse-up has been marked
            // handled, which a Button does for its own clicks, so clicks on child buttons of Con
            // still reach Button_MouseLeftButtonUp.
            Con.AddHandler(Button.MouseLeftButtonUpEvent, new MouseButtonEventHandler(Button_MouseLeftButtonUp), true);
        }

        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unregisters this instance from AutoReConMessage on the default Messenger, so it
            // receives no more of those messages once it leaves the visual tree.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<AutoReConMessage>(this);
        }

        /// <summary>
        /// 控件载入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            InitView();
            // The current state is copied into Global.ConnedState before being overwritten, so
            // ConnedState keeps the state the app was in just before this screen; swapping the two
            // lines would leave both set to FindmatchAPK.
            Commonlib.Global.ConnedState = ConstDefine.ConningState;
            ConstDefine.ConningState = Commonlib.ConnState.FindmatchAPK;
        }
        /// <summary>
        /// 初始化多语言
        /// </summary>
        public override void InitView()
        {
            // ThemeName is concatenated directly between "Static/res/" and "images/", so any path
            // separator must already be part of it; for example "Dark/" gives
            // .../Static/res/Dark/images/Connection/SurePhone.png.
            ImSurePhone.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/Connection/SurePhone.png"));
            ImlogoPhone.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/Connection/lanbetec.png"));
            Qcode.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/Connection/Qcode.png"));
            // string.Format puts an empty string in place of a null TopConInfo, so the text still
            // renders without a name.
            TopConInfoDes = string.Format(Commonlib.LANBETECMethod.GetLanguageText("AUTO_RE_CONED_UC_TOP"), TopConInfo);
            BTNName = Commonlib.LANBETECMethod.GetLanguageText("AUTO_RE_CONED_UC_BTN");
            Qcodetxt = Commonlib.LANBETECMethod.GetLanguageText("QCODE_CON_TEXT");
            OperaConInfo = Commonlib.LANBETECMethod.GetLanguageText("AUTO_RE_CONED_UC_OPERA");
        }

        private void WrapPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The stop call runs on its own thread so the native call stays off the UI thread;
            // IsBackground lets the process exit without waiting for it.
            Thread thread = new Thread(() =>
            {
                LoadDll.GetInstance().StopOAFAdvertise(true, 0);
            });
            thread.IsBackground = true;
            thread.Start();

            // The queued work below does not wait for the stop thread above, so the two can run at
            // the same time.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    // Writes "0" through UpdateRemeber before FindConnectionMessage is sent;
                    // ConnectingUserCtrl's timer checks ConfigDataInfoHelper.IsRemeber to choose
                    // between its Qcode and auto-reconnect messages.
                    ConfigDataInfoHelper.UpdateRemeber("0");
                    Thread.Sleep(200);
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new FindConnectionMessage());
                }
                catch (Exception ex)
                {

                }
            }));
        }

        private void WQcode_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // If the native library is not loaded, the click does nothing: the image stays as it
            // is and no message is sent.
            if (LoadDll.GetInstance().IsLoad == false)
            {
                return;
            }
            // Switches the Qcode image to Qcodeon.png; in this class only InitView sets it back to
            // Qcode.png.
            Qcode.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/Connection/Qcodeon.png"));
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // QcodeInfo takes Global.StrQcode at the moment the dispatcher runs this action,
                // not at the moment of the click.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new QcodeConnectionMessage() { QcodeInfo = Commonlib.Global.StrQcode });
            }));
        }
        /// <summary>
        /// Runs for every left mouse-up that reaches Con through the AddHandler in the constructor,
        /// including ones its children already handled.
        /// </summary>
        private void Button_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    Thread thread = new Thread(() =>
                    {
                        // Passes the host name together with its length in characters; GetHostName
                        // is called once for each argument, and the log line is written only after
                        // StartOAFAdvertise returns.
                        LoadDll.GetInstance().StartOAFAdvertise(2, -1, Commonlib.SystemInfoes.GetHostName(), Commonlib.SystemInfoes.GetHostName().Length);
                        log.Info("AutoReConUserCtrlLoadDll.GetInstance().StartOAFAdvertise(2,");
                    });
                    thread.IsBackground = true;
                    thread.Start();
                    // Sent right after the thread starts, without waiting for advertising to
                    // begin, so the next screen can load before StartOAFAdvertise returns.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new ConnectingMessage());
                }
                catch (Exception ex)
                {

                }
            }));

        }
    }
}
