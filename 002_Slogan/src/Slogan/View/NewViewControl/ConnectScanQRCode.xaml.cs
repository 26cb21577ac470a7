/*
 * Shows a QR code that a phone scans to connect, with a looping loading animation until the code
 * arrives and a timeout overlay once it expires. Loaded switches the shared ConstDefine connection
 * state to QR pairing, registers messenger handlers and asks the native library for a code. The
 * code arrives later as a QcodeConnInfoMessage, and its handler renders the image, stops the
 * animation and starts a 40-second countdown thread. When the countdown ends the overlay appears,
 * and a second thread clears ConstDefine.CurrentKSC two seconds later. Refresh clicks, Wi-Fi
 * restart messages and Unloaded stop or restart these pieces, and Unloaded also drops the
 * messenger registrations.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Microsoft.Win32;
using Slogan.View;
using Slogan.Entity;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.JsonMedol;
using Slogan.View.ViewControl;
using Slogan.CommManager;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Slogan.View.NewViewControl
{
    /// <summary>
    /// ConnectScanQRCode.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectScanQRCode : BaseControl
    {
        protected ILog log = LogManager.GetLogger(typeof(QcodeConnectionUserCtrl));

        private BitmapImage _QRCodeImage;
        public BitmapImage QRCodeImage
        {
            get { return _QRCodeImage; }
            set
            {
                _QRCodeImage = value;
                NotifyPropertyChanged("QRCodeImage");
            }
        }

        /// <summary>
        /// Overlay over an expired code. It stays hidden while a countdown runs and is shown on
        /// timeout, on a Wi-Fi restart, and whenever the control becomes hidden.
        /// </summary>
        private Visibility _QrcodeTimeout = Visibility.Hidden;
        public Visibility QrcodeTimeout
        {
            get { return _QrcodeTimeout; }
            set
            {
                _QrcodeTimeout = value;
                NotifyPropertyChanged("QrcodeTimeout");
            }
        }

        /// <summary>
        /// Seconds left before the shown code expires. StartCallDown resets it to 40, and its
        /// thread decrements it once per second.
        /// </summary>
        private int TimeOut = 40;

        public ConnectScanQRCode()
        {
            InitializeComponent();
            Loaded += WelcomeUC_Loaded;
            Unloaded += WelcomeUC_Unloaded;
            IsVisibleChanged += ConnectScanQRCode_IsVisibleChanged;
        }

        /// <summary>
        /// When the control becomes invisible, the current code is marked as expired. The overlay
        /// therefore stays up when the view returns, until a new code arrives or a Wi-Fi restart
        /// ends.
        /// </summary>
        private void ConnectScanQRCode_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            object value = e.NewValue;
            if (value is bool && !(bool)value)
            {
                QrcodeTimeout = Visibility.Visible;
            }
        }

        /// <summary>
        /// Unregistering first stops messenger handlers from running on a detached control. Both
        /// worker threads are then aborted and the animation timer is discarded.
        /// </summary>
        private void WelcomeUC_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
            ConstDefine.IsOafCon = false;
            Messenger.Default.Unregister(this);
            StopCalcDown();
            StopDeleteKSC();
            this.Stop();
        }

        /// <summary>
        /// Cancels a pending two-second clear of CurrentKSC, so a refresh issued just after a
        /// timeout is not followed by the key being cleared. Any exception from Abort is swallowed.
        /// </summary>
        private void StopDeleteKSC()
        {
            if (deleKSCThread != null)
            {
                try
                {
                    deleKSCThread.Abort();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Aborting during the countdown ends the loop before the overlay is shown or the clearing
        /// thread is created.
        /// </summary>
        private void StopCalcDown()
        {
            if (calcDownThread != null)
            {
                try
                {
                    calcDownThread.Abort();
                }
                catch
                {

                }
            }
        }

        private void WelcomeUC_Loaded(object sender, RoutedEventArgs e)
        {
            // Resets the shared pairing globals to QR mode (PairType 1, OAF pair type -1) before
            // the code is requested.
            ConstDefine.PhoneScreen = 0;
            ConstDefine.OAFPairType = -1;
            ConstDefine.PairType = 1;
            ConfigDataInfoHelper.UpdateRemeber("0");
            // The timer is created here with a 25 ms interval. Once Stop has nulled it, Start
            // recreates it with 15 ms.
            if (animationTimer == null)
            {
                animationTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.ContextIdle, Dispatcher);
                animationTimer.Interval = new TimeSpan(0,0,0,0,25);
                animationTimer.Tick += HandleAnimationTick;
            }
            this.Start();
            Messenger.Default.Register<RestartWifiMessage>(this, StopTimerAct);
            Messenger.Default.Register<RestartWifiEndMessage>(this, RestartActionAct);
            //设置鼠标样式
            Messenger.Default.Send(new ShowCursorMessage() { TaregCursor = null });
            Messenger.Default.Register<QcodeConnInfoMessage>(this, ShowQCodeInfo);
            DataReportHelper.ReportE008();
            // Saves the previous ConningState into Global.ConnedState before overwriting it with
            // ConnectPcOaf.
            Global.ConnedState = ConstDefine.ConningState;
            ConstDefine.ConningState = ConnState.ConnectPcOaf;
            try
            {
                // The result does not come back from this call; it arrives through ShowQCodeInfo.
                // If the call throws, the failure is only logged and the animation keeps running.
                LoadDll.GetInstance().CS_API_CallQRCode(false);             
            }
            catch
            {
                log.Debug("Get QR error with exception!");
            }
            ConstDefine.ConnectByQR = true;
            Messenger.Default.Register<SystemPowerSuspendMessage>(this, SystemPowerSuspendAct);
        }

        /// <summary>
        /// On system suspend, clears the current KSC and returns to the welcome view.
        /// </summary>
        private void SystemPowerSuspendAct(SystemPowerSuspendMessage obj)
        {
            ConstDefine.CurrentKSC = "";
            Messenger.Default.Send(new ShowWelcomMessage());
        }

        /// <summary>
        /// After a Wi-Fi restart finishes, hides the overlay and requests a new code, which again
        /// arrives through ShowQCodeInfo.
        /// </summary>
        private void RestartActionAct(RestartWifiEndMessage obj)
        {
            QrcodeTimeout = Visibility.Hidden;
            try
            {
                LoadDll.GetInstance().CS_API_CallQRCode(false);
            }
            catch
            {
                log.Debug("Get QR error with exception!");
            }
        }

        /// <summary>
        /// While Wi-Fi restarts, the shown code is treated as expired at once: the key is cleared,
        /// the overlay is shown and the countdown is aborted.
        /// </summary>
        private void StopTimerAct(RestartWifiMessage obj)
        {
            log.Debug("delete ksc RestartWifi");
            ConstDefine.CurrentKSC = "";
            QrcodeTimeout = Visibility.Visible;
            StopCalcDown();
        }

        private Thread calcDownThread;
        private Thread deleKSCThread;
        /// <summary>
        /// Runs the expiry countdown on a background thread so the UI thread is not blocked. Each
        /// call resets TimeOut and aborts any earlier countdown first, so only one countdown runs
        /// at a time. Example: a code shown at t=0 gets the overlay at about t=40 s and has
        /// CurrentKSC cleared at about t=42 s.
        /// </summary>
        private void StartCallDown()
        {
            TimeOut = 40;
            StopCalcDown();
            calcDownThread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    while (TimeOut > 0)
                    {
                        // Set again every second, so the overlay stays hidden for the whole
                        // countdown even if IsVisibleChanged showed it in the meantime.
                        QrcodeTimeout = Visibility.Hidden;
                        Thread.Sleep(1000);
                        TimeOut--;
                    }
                    QrcodeTimeout = Visibility.Visible;
                    //delete ksc
                    deleKSCThread = new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                            Thread.Sleep(2000);
                            log.Debug("delete ksc timeout");
                            ConstDefine.CurrentKSC = "";
                        }
                        catch { }
                    }));
                    deleKSCThread.IsBackground = true;
                    deleKSCThread.Start();
                }
                catch
                { }
            }));
            // Background threads do not keep the process alive when the app exits.
            calcDownThread.IsBackground = true;
            calcDownThread.Start();
        }

        private void ShowQCodeInfo(QcodeConnInfoMessage obj)
        {
            if (!string.IsNullOrEmpty(obj.QcodeInfo))
            {
                //加敏感信息处理
                string qrtext = "";
                // The image encodes qrtext. When GetQrNew returns a format string, the raw info is
                // inserted as its {0}; otherwise the raw info is used as-is.
                if (!string.IsNullOrEmpty(ConstDefine.GetQrNew()))
                {
                    qrtext = string.Format(ConstDefine.GetQrNew(), obj.QcodeInfo);
                }
                else
                {
                    qrtext = obj.QcodeInfo;
                }
                // This deserialized copy has its MAC, Bluetooth MAC, alias and name passed through
                // FilterSensitive. It is used only for the log line, never for the image.
                QcodeApJson qr = JsonHelper.DeserializeJsonToObject<QcodeApJson>(obj.QcodeInfo);
                qr.HeySynergy.BtMac = SensitiveService.FilterSensitive(qr.HeySynergy.BtMac);
                qr.HeySynergy.Mac = SensitiveService.FilterSensitive(qr.HeySynergy.Mac);
                qr.HeySynergy.KscAlias = SensitiveService.FilterSensitive(qr.HeySynergy.KscAlias);
                qr.HeySynergy.Name = SensitiveService.FilterSensitive(qr.HeySynergy.Name);
                var qrstr = Commonlib.JsonHelper.SerializeObject(qr);
                log.Debug("QR str:" + ConstDefine.GetQrNew() + qrstr);
                QRCodeImage = QcodeCreate.GetImageFromFile(qrtext);
                // Starts the expiry countdown for the new image, replacing any earlier one.
                StartCallDown();
                //重置为可连接 
                if (this.IsVisible)
                {
                    ConstDefine.ConnectByQR = true;
                }
            }
            else
            {
                // An empty payload shows a localized error that includes the message's ErrorCode.
                Messenger.Default.Send(new ShowErrorInfoMessage() { ErrorMsg = string.Format(LANBETECMethod.GetLanguageText("QRCODE_ERROR"), obj.ErrorCode) });
            }
            // Runs on both branches, so the loading animation ends whether or not a code arrived.
            this.Stop();
        }

        public override void InitView()
        {
            // The theme name is part of every pack URI path, so each theme supplies its own copy
            // of the image.
            RefreshImage.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/refreshqr.png"));
            QRTitleText.Text = LANBETECMethod.GetLanguageText("QR_CONNECT_TITLE");
            QRDesText.Text = LANBETECMethod.GetLanguageText("QR_CONNECT_DESC");
            Back.Content = LANBETECMethod.GetLanguageText("BACK_TEXT_TIP");
            LoadingText.Text = LANBETECMethod.GetLanguageText("Message_Loading");
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records a press on the grid; Grid_MouseLeave clears it again.
            this.SetDownEventTag(sender, true);
        }

        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.IsDownKey(sender))
            {

            }
        }

        /// <summary>
        /// Restarts the animation, cancels a pending key clear and requests a new code. The running
        /// countdown continues until ShowQCodeInfo replaces it.
        /// </summary>
        private void RefreshImage_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Stop();
            Start();
            StopDeleteKSC();
            try
            {
                LoadDll.GetInstance().CS_API_CallQRCode(false);
            }
            catch
            {
                log.Debug("Get QR error with exception!");
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            Back.Style = TryFindResource("TBBlack88") as Style;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            Back.Style = TryFindResource("TBBlack55") as Style;
            this.SetDownEventTag(sender, false);
        }

        #region 等待动画
        /// <summary>
        /// Zero-based frame index that cycles from 0 to 37, mapping to files loading01 through
        /// loading38.
        /// </summary>
        int index = 0;
        private void Start()
        {
            if (animationTimer == null)
            {
                animationTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.ContextIdle, Dispatcher);
                animationTimer.Interval = new TimeSpan(0, 0, 0, 0, 15);
                animationTimer.Tick += HandleAnimationTick;
            }
            if (!animationTimer.IsEnabled)
            {
                animationTimer.Start();
            }
        }
        /// <summary>
        /// Unhooks and discards the timer, so the next Start builds a new one.
        /// </summary>
        private void Stop()
        {
            if (animationTimer != null)
            {
                animationTimer.Stop();
                animationTimer.Tick -= new EventHandler(HandleAnimationTick);
                animationTimer = null;
            }     
        }
        private System.Windows.Threading.DispatcherTimer animationTimer;
        /// <summary>
        /// Each tick loads frame index+1 as a two-digit file name, so index 0 gives loading01.png.
        /// After index 37 (loading38) the index wraps to 0. A frame that fails to load is written
        /// to the console and skipped, but the index still advances.
        /// </summary>
        void HandleAnimationTick(object sender, EventArgs e)
        {
            try
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Story/loadingblack/loading" + (index + 1).ToString("D2") + ".png");
                bitmapImage.CacheOption = BitmapCacheOption.None;
                bitmapImage.EndInit();
                // Freezing makes the bitmap read-only before it is wrapped in the brush.
                bitmapImage.Freeze();

                ImageBrush ib = new ImageBrush(bitmapImage);
                bitmapImage = null;
                StoryTarget.Fill = ib;
                ib = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            index++;
            if (index > 37)
            {
                index = 0;
            }
        }
        #endregion

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            log.Debug("delete ksc backview");
            // Leaving the view discards the current KSC and resets the connection state to
            // Welcome.
            ConstDefine.CurrentKSC = "";
            ConstDefine.ConningState = ConnState.Welcome;
            // With BLE support, shows a wait cursor and sends ShowNewDeviceMessage after 400 ms
            // from a background thread. Otherwise it goes straight back to the check view.
            if (ConstDefine.Blesupport)
            {
                Messenger.Default.Send(new ShowCursorMessage() { TaregCursor = System.Windows.Input.Cursors.Wait });
                Thread th = new Thread(new ThreadStart(() =>
                {
                    Thread.Sleep(400);
                    Messenger.Default.Send(new ShowNewDeviceMessage());
                }));
                th.IsBackground = true;
                th.Start();
            }
            else
            {
                Messenger.Default.Send(new GobackCheckViewMessage());
            }
        }
    }
}
