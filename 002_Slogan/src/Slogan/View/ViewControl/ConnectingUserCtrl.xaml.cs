/*
 * Plays the connecting animation and, every 25 seconds while shown, picks the next step of the
 * connection flow. On Loaded it makes sure both storyboards exist and starts the first, whose
 * Completed event starts the second; it then moves the shared connection state to Conning and
 * starts the timer. Each tick calls ReportE004 if Commonlib.Global.ConnedState is Fail, then sends
 * QcodeConnectionMessage when IsRemeber is false or AutoReConMessage with the peer device name
 * otherwise. Unloaded stops and drops both storyboards and the timer.
 */
using log4net;
using Slogan.Dll;
using Slogan.Entity.ConMessage;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// UserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectingUserCtrl : BaseControl
    {
        private string connecting;

        /// <summary>
        /// sb plays once per load and sb2 follows it through Sb_Completed; both are created in the
        /// constructor and again in Loaded after Unloaded has nulled them.
        /// </summary>
        Storyboard sb = null;
        Storyboard sb2 = null;
        #region 属性
        /// <summary>
        /// 连接属性
        /// </summary>
        public string Connecting
        {
            get { return connecting; }
            set { connecting = value; NotifyPropertyChanged("Connecting"); }
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        public ConnectingUserCtrl()
        {
            InitializeComponent();
            // Because they are built here, the first Loaded finds them non-null and reuses them;
            // Loaded rebuilds them only after an Unloaded.
            if (sb == null)
            {
                sb = StoryBoardHelper.CreateStoryboard(51, "images/Story/PC互联-连接-03-连接中04/PC互联-连接-03-连接中04_", 30, StoryTarget, false, 145);
            }
            if (sb2 == null)
            {

                sb2 = StoryBoardHelper.CreateStoryboard(51, "images/Story/PC互联-连接-03-连接中02(loop)_4/PC互联-连接-03-连接中02(loop) 4_", 30, StoryTarget, true, 195);
            }

            this.Loaded += UserCtrl_Loaded;
            this.Unloaded += UserCtrl_Unloaded;


        }

        /// <summary>
        /// Runs when the garbage collector finalizes an instance and only writes the type name to
        /// the console.
        /// </summary>
        ~ConnectingUserCtrl()
        {
            Console.WriteLine("ConnectingUserCtrl");
        }
        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Both storyboards are stopped, detached, emptied and nulled so a later Loaded builds
            // fresh ones; stopping aTimer ends the 25-second ticks.
            sb2.Stop();
            sb2.Remove(StoryTarget);
            sb2.Children.Clear();
            sb2 = null;
            sb.Stop();
            sb.Remove(StoryTarget);
            sb.Children.Clear();
            sb = null;
            aTimer.Stop();
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<ConnectingMessage>(this);
        }
        /// <summary>
        /// 控件载入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            if (sb == null)
            {
                sb = StoryBoardHelper.CreateStoryboard(51, "images/Story/PC互联-连接-03-连接中04/PC互联-连接-03-连接中04_", 30, StoryTarget, false, 145);
            }
            if (sb2 == null)
            {
                sb2 = StoryBoardHelper.CreateStoryboard(51, "images/Story/PC互联-连接-03-连接中02(loop)_4/PC互联-连接-03-连接中02(loop) 4_", 30, StoryTarget, true, 195);
            }
            // Removing before adding keeps exactly one Completed handler on sb even when Loaded
            // runs again on a storyboard that was not rebuilt.
            sb.Completed -= Sb_Completed;
            sb.Completed += Sb_Completed;
            sb.Begin();
            InitView();

            Commonlib.Global.ConnedState = ConstDefine.ConningState;
            // ConnedState now holds the state from before this screen; arriving from Cancel clears
            // ConstDefine.disconnect before the state becomes Conning.
            if (Commonlib.Global.ConnedState == Commonlib.ConnState.Cancel)
            {
                ConstDefine.disconnect = false;
            }
            ConstDefine.ConningState = Commonlib.ConnState.Conning;

            // The tick handler never stops the timer, so it fires every 25 seconds until Unloaded
            // stops it.
            aTimer = new DispatcherTimer();
            aTimer.Interval = new TimeSpan(0, 0, 25);
            aTimer.Tick += ATimer_Tick;
            aTimer.Start();

        }
        DispatcherTimer aTimer = null;
        private void Sb_Completed(object sender, EventArgs e)
        {
            sb2.Begin();
        }

        /// <summary>
        /// 定时器回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ATimer_Tick(object sender, EventArgs e)
        {
            // Both branches end in a message; a Fail state only adds the ReportE004 call first and
            // does not change which message is sent.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Commonlib.Global.ConnedState == Commonlib.ConnState.Fail)
                {
                    DataReportHelper.ReportE004();
                }
                if (!ConfigDataInfoHelper.IsRemeber())
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new QcodeConnectionMessage());
                    return;
                }
                // oafPeerDevName is passed as it stands, without the null check
                // BreakFindConnectionUserCtrl makes before sending this message.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new AutoReConMessage() { PDevice = ConstDefine.oafPeerDevName });

            }));
        }

        /// <summary>
        /// 初始化多语言
        /// </summary>
        public override void InitView()
        {
            Connecting = Commonlib.LANBETECMethod.GetLanguageText("CONNING_USER_CENT");
        }
        private void Im_MediaOpened(object sender, RoutedEventArgs e)
        {

        }
        private void Im_Loaded(object sender, RoutedEventArgs e)
        {
            ((MediaElement)sender).Play();
        }
        /// <summary>
        /// Each time playback ends it restarts from 300 ms, so the media repeats from that point.
        /// </summary>
        private void Im_MediaEnded(object sender, RoutedEventArgs e)
        {
            (sender as MediaElement).Position = new TimeSpan(0, 0, 0, 0, 300);
            (sender as MediaElement).Play();

        }
        #endregion
        /// <summary>
        /// Sends QcodeConnectionMessage through the dispatcher without the IsLoad check the other
        /// screens make first.
        /// </summary>
        private void Qcode_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new QcodeConnectionMessage());

            }));
        }
    }
}
