/*
 * Shows an incoming pairing request from the peer in ConstDefine.oafPeerDevName, with accept and
 * cancel buttons. On Loaded it fills the title, peer name and accept label, then starts a
 * countdown thread that rewrites the cancel text each second and rejects the pairing when it
 * reaches zero. Accepting stops the countdown, asks for confirmation if a file transfer is
 * running, then accepts through CommManager.LoadDll and sends ConnectMessage; declining the dialog
 * restarts the countdown. Unloaded aborts the countdown.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Slogan.Model.JsonMedol;
using Commonlib;

namespace Slogan.View.NewViewControl
{
    /// <summary>
    /// ConnectRequest.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectRequest : ViewControl.BaseControl
    {
        protected log4net.ILog log = log4net.LogManager.GetLogger(typeof(ConnectRequest));
        private string _TitleText;
        private string _PhoneName;
        private oafPeerInfo_t oafPeerInfo;
        private string _CancelButtonText;
        /// <summary>
        /// Seconds left in the countdown; reset to 20 on each start and decremented on the
        /// countdown thread.
        /// </summary>
        private int TimeOut = 20;
        /// <summary>
        /// The current countdown thread; StartCallDown aborts the old one before replacing it, so
        /// only the newest keeps counting.
        /// </summary>
        private System.Threading.Thread calcDownThread = null;
        public string TitleText
        {
            get
            {
                return _TitleText;
            }
            set
            {
                _TitleText = value;
                NotifyPropertyChanged("TitleText");
            }
        }

        public string PhoneName
        {
            get
            {
                return _PhoneName;
            }
            set
            {
                _PhoneName = value;
                NotifyPropertyChanged("PhoneName");
            }
        }

        public oafPeerInfo_t OafPeerInfo
        {
            get
            {
                return oafPeerInfo;
            }
            set
            {
                oafPeerInfo = value;
                NotifyPropertyChanged("OafPeerInfo");
            }
        }

        public string CancelButtonText
        {
            get { return _CancelButtonText; }
            set
            {
                _CancelButtonText = value;
                NotifyPropertyChanged("CancelButtonText");
            }
        }

        public ConnectRequest()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(WelcomeUC_Loaded);
            this.Unloaded += new RoutedEventHandler(WelcomeUC_Unloaded);
        }

        /// <summary>
        /// Stops the countdown so it cannot reject the pairing after the control is gone.
        /// </summary>
        void WelcomeUC_Unloaded(object sender, RoutedEventArgs e)
        {
            StopCalcDown();
        }

        void WelcomeUC_Loaded(object sender, RoutedEventArgs e)
        {
            SetPhoneImage();
            // The localized format string receives the peer name as its argument.
            TitleText = string.Format(Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0228"), ConstDefine.oafPeerDevName);
            PhoneName = ConstDefine.oafPeerDevName;
            AcceptBut.Content = Commonlib.LANBETECMethod.GetLanguageText("ACCEPT_PHONE_CONNECT");
            StartCallDown();
        }

        private void SetPhoneImage()
        {
            String PhoneImagePic = ConstDefine.GetPhoneImageNameByType();
            log.Debug("PhoneImagePic:" + PhoneImagePic + "；type:" + ConstDefine.oafPeerDevType);
            PhoneImage.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/Phoneimage/" + PhoneImagePic + ".png"));
        }

        /// <summary>
        /// Any exception from Abort is swallowed. The field keeps its reference, so a later call
        /// aborts the same thread again.
        /// </summary>
        private void StopCalcDown()
        {
            if (calcDownThread != null)
            {
                try
                {
                    calcDownThread.Abort();
                }
                catch { }
            }
        }

        /// <summary>
        /// Trace from 20: the text shows 20, one second passes, then 19, and so on down to 1. At 0
        /// the loop exits, a further second passes, and CancelAction runs, about 21 s after start;
        /// the text never shows 0. An abort throws inside the try, and the empty catch ends the
        /// thread without cancelling.
        /// </summary>
        private void StartCallDown()
        {
            TimeOut = 20;
            StopCalcDown();
            calcDownThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                try
                {
                    while (TimeOut > 0)
                    {
                        CancelButtonText = string.Format(Commonlib.LANBETECMethod.GetLanguageText("CANCEL_BUTTON_TIME_OUT"), TimeOut);
                        System.Threading.Thread.Sleep(1000);
                        TimeOut--;
                    }
                    System.Threading.Thread.Sleep(1000);
                    CancelAction();
                }
                catch { }
            }));
            calcDownThread.IsBackground = true;
            calcDownThread.Start();
        }

        /// <summary>
        /// Runs from the cancel button or the expired countdown: it flags the cancel, rejects the
        /// pairing, resets OAFPairType to -1 and reports. A separate thread then sends
        /// ShowWelcomMessage and, one second later, calls StopOAFAdvertise.
        /// </summary>
        private void CancelAction()
        {
            ConstDefine.CancelConnectUnknowDevice = true;
            CommManager.LoadDll.GetInstance().CS_API_ONet_RejectONetPair();
            ConstDefine.OAFPairType = -1;
            DataReportHelper.ReportE003();//用户拒绝  域外配对

            System.Threading.Thread connectOldThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Entity.newUIMessage.ShowWelcomMessage>(new Entity.newUIMessage.ShowWelcomMessage());
                Thread.Sleep(1000);
                CommManager.LoadDll.GetInstance().StopOAFAdvertise(true, 0);
            }
            ));
            connectOldThread.Start();
        }

        public override void InitView()
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CancelAction();
        }


        /// <summary>
        /// result starts as true, so with no transfer running the pairing is accepted at once. Only
        /// an explicit false from the dialog restarts the countdown; null also proceeds. Any
        /// running OShare connection is told to abort before the pairing is accepted.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            bool? result = true;
            StopCalcDown();
            if (ConstDefine.OShareIsSending || ConstDefine.OShareIsReceiving)
            {
                Slogan.View.View_OS13._1.PopUpWindowRightOS13 w = new Slogan.View.View_OS13._1.PopUpWindowRightOS13("提示", "连接此设备将会中断当前的文件互传，是否继续连接？", "取消", "连接", Visibility.Visible, true);
                result = w.ShowDialog();
            }
            if (result != false)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Entity.OS13Message.AbortOShareConnectionMessage>(new Entity.OS13Message.AbortOShareConnectionMessage());
                CommManager.LoadDll.GetInstance().CS_API_ONet_AcceptONetPair();
                DataReportHelper.ReportE002();//成功连接 域外配对
                System.Threading.Thread connectOldThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Entity.newUIMessage.ConnectMessage>(new Entity.newUIMessage.ConnectMessage());
                }
                ));
                connectOldThread.Start();
            }
            else
            {
                StartCallDown();
            }
        }

        /// <summary>
        /// 判断TextBlock中超出的文本是否被隐藏了
        /// </summary>
        /// <param name="textBlock"></param>
        /// <returns></returns>
        private bool IsTextTrimmed(TextBlock textBlock)
        {

            // The text is measured in the TextBlock's own font, size, flow direction and the
            // thread's culture, then compared with the set Width. An unset Width is NaN, so the
            // comparison is false and the result is false.
            var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);

            var formattedText = new FormattedText(
                textBlock.Text,
                Thread.CurrentThread.CurrentCulture,
                textBlock.FlowDirection,
                typeface,
                textBlock.FontSize,
                textBlock.Foreground);

               

            bool result = formattedText.Width > textBlock.Width;
            return result;
        }
    }
}
