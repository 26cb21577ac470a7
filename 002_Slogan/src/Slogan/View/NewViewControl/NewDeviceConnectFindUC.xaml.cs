/*
 * Drives the waiting screen shown while the PC advertises itself so a phone can find it and
 * connect. On load it sets the connection state, and a pool task turns Bluetooth and Wi-Fi on
 * before starting advertising in old-device or new-device mode. At the same time a 40-second
 * countdown thread updates the title tip and opens the error view if it runs out. Messenger
 * messages for Wi-Fi restart and system suspend stop or restart the advertising and the countdown.
 * The cancel, QR and help handlers stop advertising in the background and pick the next view
 * through messages.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.View.ViewControl;
using Slogan.Entity.OS13Message;
using Slogan.Entity;
using Slogan.Dll;

namespace Slogan.View.NewViewControl
{
    /// <summary>
    /// UC.xaml 的交互逻辑
    /// </summary>
    public partial class NewDeviceConnectFindUC : BaseControl
    {
        /// <summary>
        /// 是否显示的是老设备
        /// </summary>
        public bool IsOldDevice { get; set; }

        protected log4net.ILog log = log4net.LogManager.GetLogger(typeof(NewDeviceConnectFindUC));

        private Storyboard sb;

        /// <summary>
        /// Frame counter advanced by storyTAct. It cycles through 0 to 129.
        /// </summary>
        private int index = 0;

        private string _TitleTipText;
        /// <summary>
        /// 站内通知内容
        /// </summary>
        public string TitleTipText
        {
            get { return _TitleTipText; }
            set { _TitleTipText = value; NotifyPropertyChanged("TitleTipText"); }
        }

        /// <summary>
        /// 超时时间
        /// </summary>
        private int TimeOut = 40;


        ~NewDeviceConnectFindUC()
        {

        }



        private Thread calcDownThread;

        /// <summary>
        /// 停止倒计时
        /// </summary>
        private void StopCalcDown()
        {
            if (calcDownThread != null)
            {
                try
                {
                    calcDownThread.Abort();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// 开始倒计时
        /// </summary>
        private void StartCallDown()
        {
            // The countdown is reset before any previous thread is stopped and replaced, so a
            // restart always begins again at 40 seconds.
            TimeOut = 40;
            StopCalcDown();
            calcDownThread = new Thread(() =>
            {
                try
                {
                    // The tip shows 40, 39, … 1, with one second between values. After about 40.5
                    // seconds without an abort, F001 is reported and the error view is opened. An
                    // abort during a sleep ends the thread through the catch before it gets to
                    // that point.
                    while (TimeOut > 0)
                    {
                        // The message template gets the remaining seconds as its argument. This
                        // property is set from the countdown thread, not the UI thread.
                        TitleTipText = string.Format(LANBETECMethod.GetLanguageText("CONNECT_WAIT_TOP_TIP"), TimeOut);
                        Thread.Sleep(1000);
                        TimeOut--;
                    }
                    Thread.Sleep(500);
                    DataReportHelper.ReportF001();
                    GotoErrorView();
                }
                catch (Exception) { }
            });
            calcDownThread.IsBackground = true;
            calcDownThread.Start();
        }

        public NewDeviceConnectFindUC()
        {
            InitializeComponent();
            //Init
            this.Loaded += WelcomeUC_Loaded;
            this.Unloaded += WelcomeUC_Unloaded;
        }

        /// <summary>
        /// 卸载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WelcomeUC_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading unregisters every message, stops the countdown and detaches both handlers.
            // After this, the same instance will not run its load setup again if it is shown
            // later.
            Messenger.Default.Unregister(this);
            StopCalcDown();

            //clear eventHandle
            this.Loaded -= WelcomeUC_Loaded;
            this.Unloaded -= WelcomeUC_Unloaded;

            if (storytimer != null)
            {
                try
                {
                    storytimer.Stop();
                    storytimer = null;
                }
                catch (Exception)
                {

                }
            }
            // Garbage collection is forced twice after the timer reference is cleared.
            GC.Collect();
            GC.Collect();
        }

        DispatcherTimer storytimer;
        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WelcomeUC_Loaded(object sender, RoutedEventArgs e)
        {
            // The connection token is refreshed and PhoneScreen is reset every time the screen
            // loads, before advertising starts.
            ConstDefine.ConningState = ConnState.ConningInState;
            ConstDefine.PhoneScreen = 0;
            ConstDefine.RefershConnectToken();
            ////注册连接消息
            Messenger.Default.Register<RestartWifiMessage>(this, StopTimerAct);
            Messenger.Default.Register<RestartWifiEndMessage>(this, RestartActionAct);
            Messenger.Default.Send<ShowCursorMessage>(new ShowCursorMessage { TaregCursor = null });
            // Radio checks and advertising run on a pool task so they do not block loading.
            // Meanwhile the countdown starts at once on the UI path.
            Task.Run(() =>
            {
                //开启手机端识别2步骤
                // check bt & wifi
                if (!BTHelper.IsBtOn())
                {
                    LoadDll.GetInstance().StartBluetooth();
                }
                if (!WifiHelper.WifiIsOn())
                {
                    WifiHelper.ChangeStatus(true);
                }
                // If the control is no longer visible by the time the radios have been checked,
                // advertising is skipped, and IsOafCon is left unchanged.
                if (!this.IsVisible)
                {
                    log.Info("is on other ui, cancel advertise");
                    return;
                }
                {
                    if (IsOldDevice)
                    {
                        ConfigDataInfoHelper.UpdateRemeber("1");
                        LoadDll.GetInstance().CS_API_ONet_StartAdvertise(0, 2, SystemInfoes.GetHostName(), ConstDefine.domain, "", -1, true, LoadDll.OnetSenselessSwitch.ON);
                        DataReportHelper.ReportE010();
                    }
                    else
                    {
                        ConfigDataInfoHelper.UpdateRemeber("0");
                        LoadDll.GetInstance().CS_API_ONet_StartAdvertise(0, 1, SystemInfoes.GetHostName(), ConstDefine.domain, "", -1, true, LoadDll.OnetSenselessSwitch.ON);
                        DataReportHelper.ReportE011();
                    }
                    // IsOafCon is set after either advertise call to mark the PC as available to
                    // be added.
                    ConstDefine.IsOafCon = true;
                }
            });
            StartCallDown();
            Messenger.Default.Register<SystemPowerSuspendMessage>(this, SystemPowerSuspendAct);
        }

        private void SystemPowerSuspendAct(SystemPowerSuspendMessage obj)
        {
            // Cancelling BLE and stopping advertising happen on a background thread. The welcome
            // view is requested right away without waiting for them.
            Thread CancelConnectThread = new Thread(() =>
            {
                //取消蓝牙
                LoadDll.GetInstance().CS_API_CancelBleConn();
                //关闭蓝牙和wifi广播
                LoadDll.GetInstance().StopOAFAdvertise(true, 1000);
            });
            CancelConnectThread.IsBackground = true;
            CancelConnectThread.Start();
            Messenger.Default.Send<Entity.newUIMessage.ShowWelcomMessage>(new Entity.newUIMessage.ShowWelcomMessage());
        }

        private void RestartActionAct(RestartWifiEndMessage obj)
        {
            Thread th = new Thread(() =>
            {
                //开启蓝牙和wifi广播
                LoadDll.GetInstance().StartOAFAdvertise(1, -1, SystemInfoes.GetHostName(), SystemInfoes.GetHostName().Length);
                //设置为可被添加状态
                ConstDefine.IsOafCon = true;
            });
            th.IsBackground = true;
            th.Start();
            // The countdown restarts on the calling thread, and the advertising thread is not
            // awaited.
            StartCallDown();
        }

        private void StopTimerAct(RestartWifiMessage obj)
        {
            StopCalcDown();
        }

        private void StratStoryBoard()
        {
            // The timer is created once with a 30 ms interval and started only if it is not
            // already running, so repeated calls do not add extra Tick handlers.
            if (storytimer == null)
            {
                storytimer = new DispatcherTimer();
                storytimer.Interval = TimeSpan.FromMilliseconds(30);
                storytimer.Tick += storyTAct;
            }
            if (!storytimer.IsEnabled)
            {
                storytimer.Start();
            }
        }

        private void storyTAct(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // The index runs from 0 to 129 and then wraps, which is 130 ticks or about 3.9 seconds
            // per cycle at 30 ms.
            index++;
            if (index > 129)
            {
                index = 0;
            }
        }

        #region Events
        /// <summary>
        /// 初始化显示文本框
        /// </summary>
        public override void InitView()
        {
            //Init Language font
            ConnectNoticeText.Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0222");
            CannotConnectTip.Text = LANBETECMethod.GetLanguageText("CAN_NOT_CONNECT_TEXT");
            QREntry.Text = LANBETECMethod.GetLanguageText("QCODE_CON_TEXT");
            CancelBut.Content = LANBETECMethod.GetLanguageText("BUTTON_2");
            TipTB.Text = LANBETECMethod.GetLanguageText("NOTICED_TOOL_TIP") + "\r\n" + LANBETECMethod.GetLanguageText("NOTICED_TOOL_TIP_VIEW_MORE");
        }

        /// <summary>
        /// 跳转二维码显示页面 down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press is tagged on its sender. The matching up handler acts only if IsDownKey
            // confirms that press.
            SetDownEventTag(sender, true);
        }

        /// <summary>
        /// 跳转二维码显示页面up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender))
            {
                GotoQrCode();
            }
        }

        private void GotoErrorView()
        {
            // Advertising is stopped on a background thread with 0 as its second argument. The
            // error window message is sent from the calling thread, which is the countdown thread
            // when the timeout is reached.
            Thread stopAdvThre = new Thread(() =>
            {
                LoadDll.GetInstance().StopOAFAdvertise(true, 0);
            });
            stopAdvThre.IsBackground = true;
            stopAdvThre.Start();
            ///发送note通知
            Messenger.Default.Send<ShowErrorWinMessage>(new ShowErrorWinMessage());
        }

        private void GotoQrCode()
        {
            Task.Run(() =>
            {
                //先停止秘银广播，再开启秘银广播，优先以秘银的通道连接
                //广播ble，判断pc权限，判断pc名称是否可以连接（解决黑名单区分机型的问题）
                LoadDll.GetInstance().CS_API_ONet_StopAdvertise(0, ConstDefine.PairType, ConstDefine.SessionId, false);
                //关闭蓝牙和wifi广播
                LoadDll.GetInstance().StopOAFAdvertise(false, 0);
                // A wait cursor is set through the dispatcher. About 400 ms later ShowQRMessage is
                // sent from the pool thread.
                this.Dispatcher.Invoke(() =>
                {
                    Messenger.Default.Send<ShowCursorMessage>(new ShowCursorMessage { TaregCursor = Cursors.Wait });
                });
                System.Threading.Thread.Sleep(400);
                Messenger.Default.Send<ShowQRMessage>(new ShowQRMessage());
            });
            // E012 is reported right away on the UI thread, before the pool task has finished.
            DataReportHelper.ReportE012();
        }

        /// <summary>
        /// 取消按钮的单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The countdown is stopped first so it cannot open the error view after the user has
            // cancelled.
            StopCalcDown();
            Thread CancelThread = new Thread(() =>
            {
                //取消蓝牙连接
                LoadDll.GetInstance().CS_API_CancelBleConn();
                //关闭蓝牙和wifi广播
                LoadDll.GetInstance().StopOAFAdvertise(true, 1000);
            });
            CancelThread.IsBackground = true;
            CancelThread.Start();//取消参数后回到欢迎页
            // The next view depends on the stored last device. With no name, it goes to one of two
            // views based on whether a user is logged in. With a name, it goes to the old-device
            // view with that name and the stored type.
            string TempLastDevName = ConfigDataInfoHelper.getLastDevName();
            if (string.IsNullOrEmpty(TempLastDevName))
            {
                if (ConstDefine.IsUserLogin)
                {
                    Messenger.Default.Send<ShowLoginNoDeviceViewMessage>(new ShowLoginNoDeviceViewMessage());
                }
                else
                {
                    Messenger.Default.Send<ShowNotLoginNotConnectViewMessage>(new ShowNotLoginNotConnectViewMessage());
                }
            }
            else
            {
                Messenger.Default.Send<ShowOldDevicedMessage>(new ShowOldDevicedMessage()
                {
                    OldDevicedName = TempLastDevName,
                    OldDeviceType = ConfigDataInfoHelper.getLastDevType()
                });
            }
        }

        private void CannotConnectTip_MouseEnter(object sender, MouseEventArgs e)
        {
            // The help tip border is not shown on PCs where IsBradaviaPC is set. The text style
            // changes in either case.
            if (!ConstDefine.IsBradaviaPC)
                TipBorder.Visibility = Visibility.Visible;
            CannotConnectTip.Style = TryFindResource("TBBlack88") as Style;
        }

        private void CannotConnectTip_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving clears the press tag, so pressing, moving out and then releasing does not
            // count as a click.
            SetDownEventTag(sender, false);
            TipBorder.Visibility = Visibility.Hidden;
            CannotConnectTip.Style = TryFindResource("TBBlack55") as Style;
        }

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            QREntry.Style = TryFindResource("TBBlack88") as Style;
            QRImage.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + @"images/newUI/QRCode2.png"));
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            QREntry.Style = TryFindResource("TBBlack55") as Style;
            QRImage.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + @"images/newUI/QR.png"));
            // The QR press tag is cleared on leave, so pressing, leaving and releasing does not
            // open the QR view.
            SetDownEventTag(sender, false);
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
            // Opacity is 0.85 while the pointer is over or pressing the help grid, and 0.55 once
            // it leaves.
            CannotConnectTip.Opacity = 0.85;
        }
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender))
            {
                // A help dialog message is sent with the "ShowDialogMsg" token, so only receivers
                // registered with that token get it.
                ShowDialogMsg m = new ShowDialogMsg("ConnectionHelp");
                log.Debug(string.Format("send {0}, MsgID:[{1}]", "ShowDialogMsg", m?.MessageID));
                Messenger.Default.Send<ShowDialogMsg>(m, "ShowDialogMsg");
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            CannotConnectTip.Opacity = 0.85;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            CannotConnectTip.Opacity = 0.55;
        }

        private void Grid_MouseMove_1(object sender, MouseEventArgs e)
        {
            CannotConnectTip.Opacity = 0.85;
        }
        #endregion Events

    }
}
