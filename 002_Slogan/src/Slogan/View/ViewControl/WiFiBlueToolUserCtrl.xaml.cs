/*
 * Shows the "connection broken" screen and starts a reconnect when the user clicks the action
 * text. Every Loaded re-runs InitView, which sets the image and both bound texts. It also saves
 * the current connection state into Global.ConnedState and switches the state to WifiReconning.
 * Finally it sends FileTranDisMessage. The click stops advertising on a background thread, starts
 * Bluetooth, updates the Wi-Fi status and sends FindConnectionMessage.
 */
using CefSharp;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager;
using Slogan.Dll;
using Slogan.Entity;
using Slogan.Entity.ConMessage;
using Slogan.Entity.FileTranMessages;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// WiFiBlueToolUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class WiFiBlueToolUserCtrl : BaseControl
    {

        private string _TopConInfo;
        /// <summary>
        /// Bound header text, set from the language key in InitView.
        /// </summary>
        public string TopConInfo
        {
            get { return _TopConInfo; }
            set
            {
                _TopConInfo = value;
                NotifyPropertyChanged("TopConInfo");
            }
        }
        private string _OperaConInfo;
        public string OperaConInfo
        {
            get { return _OperaConInfo; }
            set
            {
                _OperaConInfo = value;
                NotifyPropertyChanged("OperaConInfo");
            }
        }

        public WiFiBlueToolUserCtrl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserCtrl_Loaded);
            this.Unloaded += new RoutedEventHandler(UserCtrl_Unloaded);
            // Registered with handledEventsToo set to true, so the reconnect handler still runs
            // when a child element has already marked the mouse-up as handled.
            this.TxtOperaConInfo.AddHandler(Button.MouseLeftButtonUpEvent, new MouseButtonEventHandler(TxtOperaConInfo_MouseLeftButtonUp), true);
        }

        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            InitView();
        }

        public override void InitView()
        {
            this.ImConFailPC.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/ConFail.png"));
            TopConInfo = LANBETECMethod.GetLanguageText("BREAK_RECON_TOP");
            OperaConInfo = LANBETECMethod.GetLanguageText("BREAK_RECON_MID");
            // The current state must be saved before the next line overwrites it; swapping the two
            // lines would save WifiReconning instead.
            Global.ConnedState = ConstDefine.ConningState;
            ConstDefine.ConningState = Commonlib.ConnState.WifiReconning;
            Messenger.Default.Send<FileTranDisMessage>(new FileTranDisMessage());
        }

        /// <summary>
        /// 重新连接
        /// </summary>
        private void TxtOperaConInfo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Queued on the dispatcher. StartBluetooth, ChangeStatus and the message run on the UI
            // thread, while StopOAFAdvertise runs on its own thread, so nothing orders it against
            // them.
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                Thread calcThread = new Thread(new ThreadStart(() =>
                {
                    LoadDll.GetInstance().StopOAFAdvertise(true, 0);

                }));
                calcThread.IsBackground = true;
                calcThread.Start();
                LoadDll.GetInstance().StartBluetooth();
                WifiHelper.ChangeStatus(true);
                Messenger.Default.Send<FindConnectionMessage>(new FindConnectionMessage());
            });
        }
    }
}
