/*
 * Shows the connection-success screen and then hands off to the home page. On load it builds a
 * storyboard on StoryTarget if none exists, starts it, fills the localized Connected text and
 * records the connection state. When the storyboard completes, it broadcasts ShowHomeMessages
 * through Messenger so the home page is shown. A MediaElement in the XAML also sends
 * ShowHomeMessages when its media opens, and loops its playback. On unload the storyboard is
 * stopped and dropped, and the ConnectOkMessage registration is removed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using Commonlib;
using Slogan.CommManager;
using Slogan.Dll;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;
using GalaSoft.MvvmLight;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// Interaction logic for ConnectOkUserCtrl.xaml
    /// </summary>
    public partial class ConnectOkUserCtrl : BaseControl
    {
        /// <summary>
        /// Backing field for Connected.
        /// </summary>
        string connected;

        public ConnectOkUserCtrl()
        {
            InitializeComponent();
            this.Loaded += UserCtrl_Loaded;
            this.Unloaded += UserCtrl_Unloaded;
        }

        ~ConnectOkUserCtrl()
        {
            Console.WriteLine("~ConnectOkUserCtrl");
        }

        /// <summary>
        /// The setter raises the change notification so the XAML binding shows the new text.
        /// </summary>
        public string Connected
        {
            get
            {
                return connected;
            }
            set
            {
                connected = value;
                this.NotifyPropertyChanged("Connected");
            }
        }

        /// <summary>
        /// Runs the teardown for the storyboard built in UserCtrl_Loaded. Remove clears the values
        /// the storyboard applied to StoryTarget. Setting sb to null makes the next Loaded build a
        /// fresh storyboard.
        /// </summary>
        void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            sb.Stop();
            sb.Remove(StoryTarget);
            sb.Children.Clear();
            sb = null;

            Messenger.Default.Unregister<ConnectOkMessage>(this);
        }

        Storyboard sb = null;

        /// <summary>
        /// Loaded can fire again each time the control is re-added to the visual tree, so setup is
        /// done here rather than in the constructor.
        /// </summary>
        void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            if (sb == null)
            {
                sb = StoryBoardHelper.CreateStoryboard(30, @"images/Story/PC互联-连接-04-成功 4/PC互联-连接-04-成功 4_", 30, StoryTarget, false, 280);
            }
            // Removing the handler before adding it keeps one Completed subscription, so
            // ShowMainpage runs once per completion even if Loaded fires again on the same
            // storyboard.
            sb.Completed -= Sb_Completed;
            sb.Completed += Sb_Completed;
            sb.Begin();

            InitView();
            // The current ConningState is copied into Global.ConnedState before it is overwritten
            // with WORKING, so this order keeps the previous state.
            Global.ConnedState = ConstDefine.ConningState;
            ConstDefine.ConningState = ConnState.WORKING;
        }

        private void Sb_Completed(object sender, EventArgs e)
        {
            ShowMainpage();
        }

        public void ShowMainpage()
        {
            Messenger.Default.Send<ShowHomeMessages>(new ShowHomeMessages());
        }

        #region 界面初始化
        /// <summary>
        /// 界面初始化
        /// </summary>
        public override void InitView()
        {
            Connected = LANBETECMethod.GetLanguageText("CONNOK_USER_CENT");
        }
        #endregion

        private void Im_MediaOpened(object sender, RoutedEventArgs e)
        {
            ShowMainpage();
        }

        /// <summary>
        /// Loops the media by seeking to 300 ms instead of zero and playing again.
        /// </summary>
        private void Im_MediaEnded(object sender, RoutedEventArgs e)
        {
            MediaElement me = sender as MediaElement;
            me.Position = new TimeSpan(0, 0, 0, 0, 300);
            me.Play();
        }
    }
}
