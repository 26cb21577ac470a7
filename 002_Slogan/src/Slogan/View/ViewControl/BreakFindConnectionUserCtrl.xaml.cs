/*
 * Shows an animated waiting screen that advertises with this machine's host name through LoadDll
 * and stops after a thirty-minute countdown. On Loaded it builds and starts a frame storyboard,
 * moves the shared connection state to FindmatchOAF, resets the countdown to 29:59, restarts the
 * one-second timer through InitView and starts advertising on a background thread. When the
 * countdown reaches 0:00 the timer stops advertising and, if no peer device name is known yet,
 * loads one from config and sends AutoReConMessage. One click sends QcodeConnectionMessage,
 * another stops advertising and sends FindConnectionMessage; Unloaded tears down the storyboard
 * and the timer.
 */
using log4net;
using Slogan.CommManager;
using Slogan.Dll;
using Slogan.Entity.ConMessage;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// UserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class BreakFindConnectionUserCtrl : BaseControl
    {
        /// <summary>
        /// Backing fields for the bindable properties; each setter raises NotifyPropertyChanged
        /// with the property name.
        /// </summary>
        private string _TopConInfoDes;
        private string _TopConInfo;
        private string _TipConInfo;
        private string _OperaConInfo;
        private BitmapImage _PhoneLogo;
        private string phonemodel;
        private string _btnName;        
        private string _qcodetxt;
        /// <summary>
        /// Ticks the countdown held in min and sec.
        /// </summary>
        private DispatcherTimer aTimer;

        #region 属性
        /// <summary>
        /// 顶部连接信息
        /// </summary>
        public string TopConInfoDes
        {
            get { return _TopConInfoDes; }
            set { _TopConInfoDes = value; NotifyPropertyChanged("TopConInfoDes"); }
        }
        /// <summary>
        /// 顶部连接信息
        /// </summary>
        public string TopConInfo
        {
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
        /// Logger used only by the advertising thread started in Loaded.
        /// </summary>
        protected ILog log = LogManager.GetLogger(typeof(BreakFindConnectionUserCtrl));
        /// <summary>
        /// 构造方法
        /// </summary>
        public BreakFindConnectionUserCtrl()
        {
            InitializeComponent();
            this.Loaded += UserCtrl_Loaded;
            this.Unloaded += UserCtrl_Unloaded;

        }
        /// <summary>
        /// Built in Loaded and set back to null in Unloaded, so each load after an unload builds a
        /// new storyboard from the frame images.
        /// </summary>
        Storyboard sb = null;

        /// <summary>
        /// UserCtrl_Unloaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The storyboard is stopped, detached from StoryTarget and emptied before the
            // reference is dropped, so the next Loaded starts a new storyboard instead of resuming
            // the old one.
            sb.Stop();
            sb.Remove(StoryTarget);
            sb.Children.Clear();
            sb = null;
            // Stopping the timer ends the countdown; without it the ticks would keep running on
            // the dispatcher after the control leaves the tree.
            aTimer.Stop();
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<BreakFindConnectionMessage>(this);
        }
        /// <summary>
        /// 控件载入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // Built only when null, that is on first load or after Unloaded cleared it; a Loaded
            // without a prior Unloaded restarts the existing storyboard.
            if (sb == null)
            {
                sb = StoryBoardHelper.CreateStoryboard(75, "images/Story/PC互联-连接-01-连接手机/PC互联-连接-01-连接手机 4_", 30, StoryTarget, true, 0);
            }
            sb.Begin();

            // The previous state is kept in Global.ConnedState before the current one becomes
            // FindmatchOAF.
            Commonlib.Global.ConnedState = ConstDefine.ConningState;
            ConstDefine.ConningState = Commonlib.ConnState.FindmatchOAF;
            // The countdown is reset before InitView starts a new timer, so every load counts a
            // full period again.
            min = 29;
            sec = 59;
            InitView();
            // IsOafCon becomes true only after StartOAFAdvertise returns on this thread, not when
            // the thread starts.
            Thread thread = new Thread(() =>
            {
                LoadDll.GetInstance().StartOAFAdvertise(2, -1, Commonlib.SystemInfoes.GetHostName(), Commonlib.SystemInfoes.GetHostName().Length);
                log.Info("BreakFindConnectionUserCtrl LoadDll.GetInstance().StartOAFAdvertise(2");
                ConstDefine.IsOafCon = true;
            });
            thread.IsBackground = true;
            thread.Start();
        }
        private void Im_MediaOpened(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Moves the media position back to 300 ms when playback ends; unlike ConnectingUserCtrl,
        /// it does not call Play again here.
        /// </summary>
        private void Im_MediaEnded(object sender, RoutedEventArgs e)
        {
            (sender as MediaElement).Position = new TimeSpan(0, 0, 0, 0, 300);
        }
        /// <summary>
        /// 初始化多语言
        /// </summary>
        public override void InitView()
        {
            // Resets the image to Qcode.png, undoing the Qcodeon.png set by a Qcode click.
            Qcode.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/Connection/Qcode.png"));

            TopConInfo = Commonlib.LANBETECMethod.GetLanguageText("BREAK_FIND_CON_TOP");
            TipConInfo = Commonlib.LANBETECMethod.GetLanguageText("BREAK_FIND_CON_TIP");
            Qcodetxt = Commonlib.LANBETECMethod.GetLanguageText("QCODE_CON_TEXT");
            OperaConInfo = Commonlib.LANBETECMethod.GetLanguageText("AUTO_RE_CONED_UC_OPERA");
            // Each call stops the 1-second timer held in aTimer, if any, and starts a new one,
            // which Unloaded stops.
            if (aTimer != null)
            {
                aTimer.Stop();
            }
            aTimer = new DispatcherTimer();
            aTimer.Interval = new TimeSpan(0, 0, 1);
            aTimer.Tick += ATimer_Tick;
            aTimer.Start();
        }
        /// <summary>
        /// Countdown in minutes and seconds, decremented once per tick; these start values match
        /// the reset in Loaded.
        /// </summary>
        int min = 29;
        int sec = 59;
        /// <summary>
        /// The 0:00 check comes before the decrement, so from 29:59 it takes 1799 decrements and
        /// the stop branch runs on tick 1800, about thirty minutes after the timer starts. On that
        /// tick the decrement below still runs and leaves min at -1 and sec at 59, but the timer is
        /// already stopped.
        /// </summary>
        private void ATimer_Tick(object sender, EventArgs e)
        {
            if (min == 0 && sec == 0)
            {
                aTimer.Stop();
                // Waits 500 ms on a background thread, then returns to the dispatcher so
                // StopOAFAdvertise and the message send run on the UI thread.
                Thread thread = new Thread(() =>
                {
                    System.Threading.Thread.Sleep(500);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        LoadDll.GetInstance().StopOAFAdvertise(true, 0);
                        // A name is loaded from config and AutoReConMessage sent only when no peer
                        // device name is known yet; if oafPeerDevName is already set, advertising
                        // stops and no message is sent.
                        if (ConstDefine.oafPeerDevName == null)
                        {
                            ConstDefine.oafPeerDevName = ConfigDataInfoHelper.getoafPeerDevName();
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new AutoReConMessage() { PDevice = ConstDefine.oafPeerDevName });
                        }
                    }));

                });
                thread.IsBackground = true;
                thread.Start();
            }
            // A minute is borrowed when seconds reach zero: 3:00 becomes 2:59, then 2:59 becomes
            // 2:58.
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
        private void Qcode_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Without the native library loaded, the click does nothing.
            if (LoadDll.GetInstance().IsLoad == false)
            {
                return;
            }
            Qcode.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/Connection/Qcodeon.png"));
            // Unlike AutoReConUserCtrl, this sends QcodeConnectionMessage without a QcodeInfo
            // value, directly in the click handler and not through the dispatcher.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new QcodeConnectionMessage());
        }
        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Stops advertising in the background and, without waiting for that, writes "0"
            // through UpdateRemeber and sends FindConnectionMessage from the dispatcher; the
            // countdown timer keeps running until Unloaded.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    Thread thread = new Thread(() =>
                    {
                        LoadDll.GetInstance().StopOAFAdvertise(true, 0);
                    });
                    thread.IsBackground = true;
                    thread.Start();
                    ConfigDataInfoHelper.UpdateRemeber("0");
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new FindConnectionMessage());
                }
                catch (Exception ex)
                {

                }
            }));
        }
    }
}
