/*
 * Shows a QR code for connecting, built from connection info that arrives in a
 * QcodeConnInfoMessage. On load it registers for that message, reports an event, saves the
 * previous ConningState into Global.ConnedState, switches to Conn_QRCode, fills the localized
 * texts and asks LoadDll for a QR code, passing isAp. ShowQCodeInfo turns the received info into
 * an image or, when the info is empty, sends an error message carrying the error code. A 60-second
 * timer and a click on the operation text both leave this screen by sending messages; unloading
 * stops the timer and removes every messenger registration of this control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using log4net;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;
using Commonlib;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// QcodeConnectionUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class QcodeConnectionUserCtrl : BaseControl
    {
        private BitmapImage _QRCodeImage;
        private string _TopConInfo;
        private string _TipConInfo;
        private string _OperaConInfo;
        protected ILog log = LogManager.GetLogger(typeof(QcodeConnectionUserCtrl));

        public QcodeConnectionUserCtrl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserCtrl_Loaded);
            this.Unloaded += new RoutedEventHandler(UserCtrl_Unloaded);
            TxtOperaConInfo.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(TxtOperaConInfo_MouseLeftButtonUp), true);
        }

        /// <summary>
        /// Created on each Loaded and stopped on Unloaded.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer;

        /// <summary>
        /// Read only when the control loads, where it is passed to CS_API_CallQRCode, so it must be
        /// set before loading to take effect.
        /// </summary>
        public bool isAp = false;
        private bool isfisrt = false;

        public void IsFirst(bool isf)
        {
            isfisrt = isf;
        }
        
        private void ShowQCodeInfo(QcodeConnInfoMessage obj)
        {
            if (!string.IsNullOrEmpty(obj.QcodeInfo))
            {
                string qrstr = "";
                // When ConstDefine.GetQrNew() returns a non-empty format string, the info is
                // placed into it; for example, a format "pre{0}" with info "abc" gives "preabc".
                // Otherwise the raw info is encoded as it is.
                if (!string.IsNullOrEmpty(ConstDefine.GetQrNew()))
                {
                    qrstr = string.Format(ConstDefine.GetQrNew(), obj.QcodeInfo);
                } else
                {
                    qrstr = obj.QcodeInfo;
                }
                // The QR text is passed through SensitiveService.FilterSensitive before logging.
                log.Debug("QR str:" + SensitiveService.FilterSensitive(qrstr));
                QRCodeImage= QcodeCreate.GetImageFromFile(qrstr);
            }
            else
            {
                Messenger.Default.Send(new ShowErrorInfoMessage { ErrorMsg = string.Format(LANBETECMethod.GetLanguageText("QRCODE_ERROR"),obj.ErrorCode) });
            }
        }

        public BitmapImage QRCodeImage
        {
            get { return _QRCodeImage; }
            set
            {
                _QRCodeImage = value;
                NotifyPropertyChanged("QRCodeImage");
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

        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            dispatcherTimer.Stop();
            // This overload removes all of this control's registrations, not only the
            // QcodeConnInfoMessage one.
            Messenger.Default.Unregister(this);

        }

        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // Registration comes before the QR request below, so the handler is already in place
            // for any QcodeConnInfoMessage sent afterwards.
            Messenger.Default.Register<QcodeConnInfoMessage>(this, ShowQCodeInfo);
            DataReportHelper.ReportE008();
          
            // InitView reads Global.ConnedState, so it must run after this save; the top text
            // therefore depends on the state the screen was entered from.
            Global.ConnedState = ConstDefine.ConningState;
            ConstDefine.ConningState = ConnState.Conn_QRCode;
            InitView();
            LoadDll.GetInstance().CS_API_CallQRCode(isAp);
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(DispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 60);
            dispatcherTimer.Start();
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Unlike the click handler, the timeout always sends FindConnectionMessage whatever
            // IsRemeber() returns, and it repeats every 60 s while the control is loaded.
            Messenger.Default.Send(new FindConnectionMessage());
        }

        public override void InitView()
        {
            // Any of these three WIFI states selects the QCODE_CON_UCF_TOP text; every other state
            // gets QCODE_CON_UC_TOP.
            if (Global.ConnedState == ConnState.Conn_WIFI_P2P || Global.ConnedState == ConnState.Conn_WIFI_AP2 || Global.ConnedState == ConnState.Conn_WIFI_AP_WithPwd)
            {
                TopConInfo = LANBETECMethod.GetLanguageText("QCODE_CON_UCF_TOP");
            } else
            {
                TopConInfo = LANBETECMethod.GetLanguageText("QCODE_CON_UC_TOP");
            }
            TipConInfo = LANBETECMethod.GetLanguageText("QCODE_CON_UC_TIP");
            OperaConInfo = LANBETECMethod.GetLanguageText("QCODE_CON_UC_OPERA");
           
        }

        private void TxtOperaConInfo_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            // The send is queued with BeginInvoke, so it runs after this mouse handler has
            // returned.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ConfigDataInfoHelper.IsRemeber())
                {
                    Messenger.Default.Send(new BreakFindConnectionMessage());
                }
                else
                {
                    Messenger.Default.Send(new FindConnectionMessage());
                }

            }));
        }
    }
}
