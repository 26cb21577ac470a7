/*
 * Shows a confirmation screen for a QR-code connection with fixed images and model text. The
 * constructor calls InitView straight after InitializeComponent, so the images and texts are set
 * before the control is ever loaded. Loading only saves the previous ConningState in
 * Global.ConnedState, switches to Conn_QRCodeSure and broadcasts that new state in a
 * ConnectingChangeMessage. Unloading removes the control's QcodeSureConMessage registration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.ConMessage;
using Commonlib;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// QcodeSureConUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class QcodeSureConUserCtrl : BaseControl
    {
        private BitmapImage _QRCodeImage;
        private string _TopConInfo;
        private string _TipConInfo;
        private string _OperaConInfo;
        private BitmapImage _PhoneLogo;
        private string phonemodel;

        public QcodeSureConUserCtrl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserCtrl_Loaded);
            this.Unloaded += new RoutedEventHandler(UserCtrl_Unloaded);
            // InitView must follow InitializeComponent because it writes LogoPhone.Source, and
            // LogoPhone is created from the XAML.
            InitView();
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

        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<QcodeSureConMessage>(this);
        }

        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // The outgoing state is saved before it is overwritten, and the new state is then
            // broadcast in the message.
            Global.ConnedState = ConstDefine.ConningState;
            ConstDefine.ConningState = ConnState.Conn_QRCodeSure;
            Messenger.Default.Send(new ConnectingChangeMessage { ConningState = ConnState.Conn_QRCodeSure });
        }

        public override void InitView()
        {
            // LogoPhone gets its image directly, while PhoneLogo is a property that raises a
            // change notification; both image paths include the current
            // AppConfigDefined.ThemeName.
            LogoPhone.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Connection/SurePhone.png"));
            PhoneLogo = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Connection/lanbetec.png"));
            OperaConInfo = LANBETECMethod.GetLanguageText("QCODE_CON_SURE_UC_OPERA");
            // The model text is a fixed string and is not taken from any peer info.
            PhoneModel = "LANBETEC Find X2";
        }


        

    }
}
