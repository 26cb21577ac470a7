/*
 * Shows the waiting page of the connection flow: a looping frame animation, a clickable QR-code
 * image and localized prompt texts, while a phone is sought. On Loaded, if the connection state is
 * not yet ConnOK, it marks the state ready and starts advertising on a background thread. A
 * one-second DispatcherTimer counts down from 29:59. When it reaches zero, advertising stops and a
 * BreakReConMessage is sent. Unloaded stops the storyboard and timer and drops the storyboard so
 * the next Loaded builds a fresh one.
 */
using Commonlib;
using log4net;
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager;
using Slogan.Dll;
using Slogan.Entity.ConMessage;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// 视图控件
    /// 连接第一个页面
    /// </summary>
    public partial class FindConnectionUserCtrl : BaseControl
    {
        static ILog log = LogManager.GetLogger(typeof(FindConnectionUserCtrl));
        private string _TopConInfo = String.Empty;
        public string TopConInfo
        {
            get { return _TopConInfo; }
            set {
                _TopConInfo = value;
                NotifyPropertyChanged("TopConInfo");
            }
        }

        private string _TipConInfo = String.Empty;
        public string TipConInfo
        {
            get { return _TipConInfo; }
            set { 
                _TipConInfo = value;
                NotifyPropertyChanged("TipConInfo");
            }
        }

        private string _OperaConInfo = String.Empty;
        public string OperaConInfo
        {
            get { return _OperaConInfo; }
            set { 
                _OperaConInfo = value;
                NotifyPropertyChanged("OperaConInfo");
            }

        }

        private string _qcodetxt = String.Empty;
        public string Qcodetxt
        {
            get { return _qcodetxt; }
            set { _qcodetxt = value; NotifyPropertyChanged("Qcodetxt"); }
        }


        private bool isQCode = false;
        public bool IsQCode
        {
            get { return isQCode; }
            set { isQCode = value; NotifyPropertyChanged("IsQCode"); }
        }

        private bool path = false;
        public bool Path
        {
            get { return path; }
            set { path = value; NotifyPropertyChanged("Path"); }
        }

        //创建1个故事版
        Storyboard sb = null;

        /// <summary>
        /// The storyboard is built here for the first load; Loaded builds it again only after
        /// Unloaded has set it to null.
        /// </summary>
        public FindConnectionUserCtrl()
        {

            InitializeComponent();

            //创建1个故事版
            if (null == sb)
                sb = StoryBoardHelper.CreateStoryboard(75, "images/Story/PC互联-连接-01-连接手机/PC互联-连接-01-连接手机 4_",
                    30, StoryTarget, true);
            this.Loaded += new RoutedEventHandler(UserCtrl_Loaded);
            this.Unloaded += new RoutedEventHandler(UserCtrl_Unloaded);
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the control; the console line shows that
        /// an instance was actually released.
        /// </summary>
        ~FindConnectionUserCtrl() // 构造函数前加一个“~”, 实际上都是重载的 Finalize 方法
        {
            System.Console.WriteLine("FindConnectionUserCtrl");
        }

        private DispatcherTimer aTimer;
        /// <summary>
        /// Countdown start; Loaded resets both values on every load. From 29:59 it takes 1799 ticks
        /// to reach 0:00, and the 1800th tick (about 30 minutes) sees 0:00 and fires the timeout.
        /// </summary>
        int min = 29;
        int sec = 59;

        private void Im_MediaOpened(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Teardown order: stop the animation, detach it from its target and clear its frames,
            // then null it so Loaded creates a new storyboard instead of reusing a cleared one.
            sb.Stop();
            sb.Remove(StoryTarget);
            sb.Children.Clear();
            sb = null;
            aTimer.Stop();
            Messenger.Default.Unregister<FindConnectionMessage>(this);
        }


        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {

            if (null == sb)
                sb = StoryBoardHelper.CreateStoryboard(75, "images/Story/PC互联-连接-01-连接手机/PC互联-连接-01-连接手机 4_",
                    30, StoryTarget, true);
            sb.Begin();
            min = 29;
            sec = 59;
            //初始化计时器
            aTimer = new DispatcherTimer();
            aTimer.Interval = new TimeSpan(0, 0, 1);  // 每次事件的时间间隔，一秒
            aTimer.Tick += ATimer_Tick;  // 事件定义
            aTimer.Start();
            // ShowPhoneInfoUserCtrl sets ConningState to ConnOK when the phone page loads, so
            // returning here while connected does not restart advertising.
            if (Commonlib.ConnState.ConnOK != ConstDefine.ConningState)
            {
                // The state before this page is kept in Global.ConnedState before ConningState is
                // overwritten with ConnREADY.
                Commonlib.Global.ConnedState = ConstDefine.ConningState;
           
                ConstDefine.ConningState = ConnState.ConnREADY;//可以开始连接
                // The advertise call runs on a background thread, so the UI thread goes on to
                // InitView; IsBackground keeps this thread from holding the process open on exit.
                System.Threading.Thread th = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {

                    // Advertising mode is 2 when the configuration says a device is remembered,
                    // otherwise 1; both pass -1, the host name and that name's length.
                    if (ConfigDataInfoHelper.IsRemeber())
                    {
                        LoadDll.GetInstance().StartOAFAdvertise(2, -1, SystemInfoes.GetHostName(), SystemInfoes.GetHostName().Length);
                        log.Info("FindConnectionUserCtrl  LoadDll.GetInstance().StartOAFAdvertise(2");
                    }
                    else
                    {
                        LoadDll.GetInstance().StartOAFAdvertise(1, -1, SystemInfoes.GetHostName(), SystemInfoes.GetHostName().Length);
                    }
                    ConstDefine.IsOafCon = true;
                }
                ));
                th.IsBackground = true;
                th.Start();
            }
            InitView();
        }

       
        // 计时器事件
        // 计时器功能：设置半小时超时时间，实现自动跳转
        private void ATimer_Tick(object sender, EventArgs e)
        {
            // Checked before decrementing, so the timeout fires on the tick that finds 0:00, not
            // the one that produces it.
            if (min == 0 && sec == 0)
            {
                aTimer.Stop();
                // The worker waits 500 ms and then hands the stop and the BreakReConMessage to the
                // UI dispatcher, so the page switch happens on the UI thread.
                System.Threading.Thread th = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    System.Threading.Thread.Sleep(500);
                    //停止广播
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        Slogan.CommManager.LoadDll.GetInstance().StopOAFAdvertise(true, 0);
                        
                        Messenger.Default.Send(new BreakReConMessage());
                    }), null);//因为跨线程访问界面不安全， 所以使用Dispatcher UI委托跳转
                }
               ));
                th.IsBackground = true;
                th.Start();

            }
            // Minute rollover, e.g. 12:00 becomes 11:59; otherwise only seconds drop.
            if (sec == 0)
            {
                sec = 59;
                min--;
            }
            else
            {
                sec--;
            }
        }

        public override void InitView() 
        {
            // Images come from the theme folder named by AppConfigDefined.ThemeName inside the
            // application's pack resources; the three texts are looked up by language key.
            Qcode.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Connection/Qcode.png"));
            TopConInfo = LANBETECMethod.GetLanguageText("BREAK_FIND_CON_TOP");
            TipConInfo = LANBETECMethod.GetLanguageText("BREAK_FIND_CON_TIP");
            Qcodetxt = LANBETECMethod.GetLanguageText("QCODE_CON_TEXT");
           
        }

        private void Im_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ((System.Windows.Controls.MediaElement)sender).Play();
        }
        /// <summary>
        /// On end, the media is rewound to 300 ms rather than zero, so it keeps playing in a loop
        /// from that point.
        /// </summary>
        private void Im_MediaEnded(object sender, System.Windows.RoutedEventArgs e)
        {
            ((System.Windows.Controls.MediaElement)sender).Position = new System.TimeSpan(0, 0, 0, 0, 300);
        }

        /// <summary>
        /// Clicking swaps in the highlighted QR image and hands the current Global.StrQcode to
        /// whichever view listens for QcodeConnectionMessage.
        /// </summary>
        private void Qcode_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Qcode.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Connection/Qcodeon.png"));
            Messenger.Default.Send(new QcodeConnectionMessage() { QcodeInfo = Global.StrQcode });
        }

    }
}
