/*
 * Shows a reconnection wait screen with a minutes-and-seconds countdown that ends by handing off
 * to an AutoReConMessage. On load it files a report, copies the current ConstDefine.ConningState
 * into Global.ConnedState and then sets it to Connected, starts a one-second DispatcherTimer and
 * calls InitView. InitView loads the theme images and texts, asks a visible cast window to close,
 * and starts OAF advertising on a background thread. Either the countdown reaching zero or a click
 * on the operation text stops advertising and sends AutoReConMessage with
 * ConstDefine.oafPeerDevName. Unloading stops the timer and drops this instance's Messenger
 * registration for AutoReConnectingMessage.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.CommManager;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// AutoReConnectingUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class AutoReConnectingUserCtrl : BaseControl
    {
        #region 属性 

        /// <summary>
        /// Formatted countdown text for the view, built from the AUTO_RE_CON_UC_TOP language
        /// template with min and sec as the two arguments.
        /// </summary>
        private string minSec = "";
        public string MinSec
        {
            get { return minSec; }
            set
            {
                minSec = value;
                NotifyPropertyChanged("MinSec");
            }
        }

        private string _OperaConInfo;
        public string OperaConInfo
        {
            get { return _OperaConInfo; }
            set { _OperaConInfo = value; NotifyPropertyChanged("OperaConInfo"); }
        }

        private BitmapImage _PhoneLogo;
        public BitmapImage PhoneLogo
        {
            get { return _PhoneLogo; }
            set { _PhoneLogo = value; NotifyPropertyChanged("PhoneLogo"); }
        }

        #endregion

        /// <summary>
        /// Remaining countdown. Both the constructor and every Loaded reset it to 29 and 59, so
        /// each time the control is shown the count restarts from the top.
        /// </summary>
        private int min = 29;
        private int sec = 59;
        protected ILog log = LogManager.GetLogger(typeof(AutoReConnectingUserCtrl));

         /// <summary>
         /// Assigned only in UserCtrl_Loaded, and UserCtrl_Unloaded calls Stop on it, so the
         /// Unloaded handler relies on Loaded having run first.
         /// </summary>
         DispatcherTimer aTimer;
        /// <summary>
        /// 构造器
        /// </summary>
        public AutoReConnectingUserCtrl()
        {
            min = 29;
            sec = 59;
            // Set before InitializeComponent so the first binding already shows the starting 29
            // and 59 values.
            MinSec = string.Format(LANBETECMethod.GetLanguageText("AUTO_RE_CON_UC_TOP"), min.ToString("0"), sec.ToString("0"));
            InitializeComponent();

            Loaded += UserCtrl_Loaded;
            Unloaded += UserCtrl_Unloaded;

            // Passing true registers for handledEventsToo, so the click still reaches the handler
            // when the text element or a child has already marked MouseLeftButtonUp as handled.
            TxtOperaConInfo.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(Button_MouseLeftButtonUp), true);
        }

        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            aTimer.Stop();
            Messenger.Default.Unregister<AutoReConnectingMessage>(this);
        }

        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            //上报
            DataReportHelper.ReportE009();

            //设置连接中状态
            Global.ConnedState = ConstDefine.ConningState;
            // The previous connecting state is saved to Global.ConnedState before it is
            // overwritten with Connected.
            ConstDefine.ConningState = ConnState.Connected;

            // A new timer is created on each load. It ticks on the UI dispatcher, so ATimer_Tick
            // can set MinSec and call into the UI directly.
            aTimer = new DispatcherTimer();
            aTimer.Interval = new TimeSpan(0, 0, 1); //间隔为1秒
            aTimer.Tick += new EventHandler(ATimer_Tick);
            aTimer.Start();
            InitView();
            // These resets cannot race the first tick, because Tick is queued on this same
            // dispatcher and only runs after this handler returns.
            min = 29;
            sec = 59;
        }

        /// <summary>
        /// Runs once per second. For example, 1 and 0 becomes 0 and 59, and 0 and 5 becomes 0 and
        /// 4. At 0 and 0 the timer stops, and MinSec is formatted once more with the zero values.
        /// </summary>
        private void ATimer_Tick(object sender, EventArgs e)
        {
            if (min == 0 && sec == 0)
            {
                aTimer.Stop();

                //上报
                DataReportHelper.ReportF001();

                // The background thread waits 500 ms and then queues the stop-advertising call and
                // the message onto the UI dispatcher, so both run on the UI thread.
                Thread thread = new Thread(() => {
                    Thread.Sleep(500);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        LoadDll.GetInstance().StopOAFAdvertise(true, 0);

                        Messenger.Default.Send<AutoReConMessage>(new AutoReConMessage { PDevice = ConstDefine.oafPeerDevName });
                    }));
                });

                thread.IsBackground = true;
                thread.Start();

            }
            else if (sec == 0)
            {
                sec = 59;
                min--;
            }
            else
            {
                sec--;
            }
            MinSec = string.Format(LANBETECMethod.GetLanguageText("AUTO_RE_CON_UC_TOP"), min.ToString("0"), sec.ToString("0"));
        }
        #region 接口实现 

        public override void InitView()
        {
            ImConnectingPC.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Connection/ConnectingPC.png"));
            ImConnectingPhone.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Connection/ConnectingPhone.png"));

            this.PhoneLogo = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Connection/lanbetec.png"));
            OperaConInfo = LANBETECMethod.GetLanguageText("AUTO_RE_CON_UC_OPERA");
            //添加通知手机并未主动断开
            if (ConstDefine.CaseWindow != null)
            {
                // The close message is sent only when the cast window exists and is currently
                // visible.
                if (ConstDefine.CaseWindow.IsVisible)
                {
                    Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());
                    log.Info("Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());");
                }
            }
            // StartOAFAdvertise runs on a background thread so the call does not block the UI. It
            // is passed the host name and that name's length.
            Thread thread = new Thread(()=> {
                LoadDll.GetInstance().StartOAFAdvertise(2, 1800000, SystemInfoes.GetHostName(), SystemInfoes.GetHostName().Length);
                log.Info("AutoReConnectingUserCtrl  LoadDll.GetInstance().StartOAFAdvertise(2");
            });
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion

        #region 按钮事件

        /// <summary>
        /// Follows the same path as countdown expiry, but without the 500 ms delay. The thread only
        /// queues the work onto the dispatcher. The countdown timer is not stopped here.
        /// </summary>
        private void Button_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Thread thread = new Thread(() => {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LoadDll.GetInstance().StopOAFAdvertise(true, 0);
                    Messenger.Default.Send<AutoReConMessage>(new AutoReConMessage { PDevice = ConstDefine.oafPeerDevName });
                }));
            });
            thread.IsBackground = true;
            thread.Start();
        }


        #endregion
    }
}
