/*
 * Screen shown while a broken connection is being re-established. On load it saves the current
 * connection state into Global.ConnedState, switches ConstDefine.ConningState to
 * CS_BREAK_RECONNING, and fills its images and texts from the theme and the language table. The
 * screen is left through the Messenger in one of two ways. Tapping the QR code sends a
 * QcodeConnectionMessage if the DLL is loaded. The reconnect button starts an OAF advertise on a
 * background thread and sends a ConnectingMessage.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.CommManager;
using Slogan.Dll;
using Slogan.Entity;
using Slogan.Entity.ConMessage;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Net.Sockets;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// BreakReConUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class BreakReConUserCtrl : BaseControl
    {
        protected ILog log = LogManager.GetLogger(typeof(BreakReConUserCtrl));
  
        #region 文案属性

        /// <summary>
        /// Each text and image property stores its value and raises PropertyChanged under its own
        /// name, which is what the XAML bindings listen to. Assigning an equal value still raises
        /// the event.
        /// </summary>
        public string TopConInfoDes
        {
            get
            {
                return _TopConInfoDes;
            }
            set
            {
                _TopConInfoDes = value;
                NotifyPropertyChanged("TopConInfoDes");
            }
        }

        public string TopConInfo
        {
            get
            {
                return _TopConInfo;
            }
            set
            {
                _TopConInfo = value;
                NotifyPropertyChanged("TopConInfo");
            }
        }

        public string TipConInfo
        {
            get
            {
                return _TipConInfo;
            }
            set
            {
                _TipConInfo = value;
                NotifyPropertyChanged("TipConInfo");
            }
        }

        public string OperaConInfo
        {
            get
            {
                return _OperaConInfo;
            }
            set
            {
                _OperaConInfo = value;
                NotifyPropertyChanged("OperaConInfo");
            }
        }

        public BitmapImage PhoneLogo
        {
            get
            {
                return _PhoneLogo;
            }
            set
            {
                _PhoneLogo = value;
                NotifyPropertyChanged("PhoneLogo");
            }
        }
        public string PhoneModel
        {
            get
            {
                return phonemodel;
            }
            set
            {
                phonemodel = value;
                NotifyPropertyChanged("PhoneModel");
            }
        }

        public string BTNName
        {
            get
            {
                return _btnName;
            }
            set
            {
                _btnName = value;
                NotifyPropertyChanged("BTNName");
            }
        }
        public string Qcodetxt
        {
            get
            {
                return _qcodetxt;
            }
            set
            {
                _qcodetxt = value;
                NotifyPropertyChanged("Qcodetxt");
            }
        }

        #endregion

        #region 私有变量
        private string _TopConInfoDes;
        private string _TopConInfo;
        private string _TipConInfo;
        private string _OperaConInfo;
        private BitmapImage _PhoneLogo;
        //手机型号
        private string phonemodel;
        private string _btnName;
        private string _qcodetxt;
        #endregion

        
        public BreakReConUserCtrl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserCtrl_Loaded);
            this.Unloaded += new RoutedEventHandler(UserCtrl_Unloaded);
            // Because handledEventsToo is true, Button_MouseLeftButtonUp still runs after another
            // handler, such as the control's own click processing, has marked the release handled.
            BTN.AddHandler(Button.MouseLeftButtonUpEvent, new MouseButtonEventHandler(Button_MouseLeftButtonUp), true);//左键松开
        }



        /// <summary>
        /// 消息控件卸载完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes only this control's BreakReConMessage registrations.
            Messenger.Default.Unregister<BreakReConMessage>(this);
        }
        /// <summary>
        /// UserCtrl加载完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // The old state is copied before it is overwritten, so Global.ConnedState holds
            // whatever state was current just before this screen appeared.
            Global.ConnedState = ConstDefine.ConningState;

            ConstDefine.ConningState = ConnState.CS_BREAK_RECONNING;
            InitView();
        }

        /// <summary>
        /// 初始化页面的文案、数据
        /// </summary>
        public override void InitView()
        {
            //获取当前图片
            ImSurePhone.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Connection/SurePhone.png"));
            // The theme name is concatenated directly in front of "images/". It must therefore be
            // empty or end with its own slash for these pack URIs to resolve.
            ImLogoPhone.Source= new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Connection/lanbetec.png"));
            Qcode.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Connection/Qcode.png"));

            // Texts are looked up by key each time InitView runs, so they follow the language that
            // is current at load.
            TopConInfo = LANBETECMethod.GetLanguageText("BREAK_FIND_CON_TOP");
            BTNName = LANBETECMethod.GetLanguageText("AUTO_RE_CONED_UC_BTN");
            Qcodetxt = LANBETECMethod.GetLanguageText("QCODE_CON_TEXT");

        }
        /// <summary>
        /// 点击二维码按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Qcode_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Without the loaded DLL the tap is ignored entirely and the QR image stays unchanged.
            if (!LoadDll.GetInstance().IsLoad)
            {
                return;
            }

            
            Qcode.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Connection/Qcodeon.png"));

            //按照原先二维码扫码逻辑进行连接
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // BeginInvoke queues the send, so the QR-code connection handlers run only after
                // this click handler has returned.
                Messenger.Default.Send<QcodeConnectionMessage>(new QcodeConnectionMessage());
            }));


        }

        private void Button_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            // The advertise call runs on a background thread so a blocking StartOAFAdvertise does
            // not hold the UI thread. The ConnectingMessage is sent as soon as that thread starts,
            // without waiting for it.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Thread thr = new Thread(() =>
                {
                    // Passes the host name together with its character count. IsOafCon becomes
                    // true only after the call returns, which can be after the ConnectingMessage
                    // has already been handled.
                    LoadDll.GetInstance().StartOAFAdvertise(1, -1, SystemInfoes.GetHostName(), SystemInfoes.GetHostName().Length);
                    ConstDefine.IsOafCon = true;
                });
                thr.IsBackground = true;
                thr.Start();
                Messenger.Default.Send<ConnectingMessage>(new ConnectingMessage());
            }));
        }
    }
}
