/*
 * Retry screen shown after a failed connection. When loaded it fills its texts, starts Bluetooth
 * through the DLL, calls WifiHelper.ChangeStatus(true), and listens for object messages tagged
 * "StartMirror_131". Both the retry button and a matching tagged message end in the same
 * AutoReStartShowBroMessage. Unloading removes every Messenger registration the control holds.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.CommManager;
using Slogan.Dll;
using Slogan.Entity;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Net.Sockets;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// 纯净屏 - 连接失败重试
    /// </summary>
    public partial class ConnectionFailUserCtrl : BaseControl
    {
        protected ILog log = LogManager.GetLogger(typeof(ConnectionFailUserCtrl));
        public string FailInfo
        {
            get { return _FailInfo; }
            set { _FailInfo = value; NotifyPropertyChanged("FailInfo"); }
        }
        public string FailTip
        {
            get { return _FailTip; }
            set { _FailTip = value; NotifyPropertyChanged("FailTip"); }
        }
        public string BTNContent
        {
            get { return _BTNContent; }
            set { _BTNContent = value; NotifyPropertyChanged("BTNContent"); }
        }
        
        #region 私有变量
        private string _FailInfo;
        private string _FailTip;
        private string _BTNContent;
        #endregion

        public ConnectionFailUserCtrl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserCtrl_Loaded);
            this.Unloaded += new RoutedEventHandler(ConnectionFailUserCtrl_Unloaded);
            
        }
        /// <summary>
        /// UserCtrl加载完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            InitView();
            LoadDll.GetInstance().StartBluetooth();

            WifiHelper.ChangeStatus(true);
            // The token limits delivery to messages sent with "StartMirror_131". ReConnect
            // receives the message content as its argument.
            Messenger.Default.Register<object>(this, "StartMirror_131", ReConnect);
        }

        private void ConnectionFailUserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unregister(this) drops every registration of this control, the token one included,
            // so the next load registers afresh.
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// 初始化页面的文案、数据
        /// </summary>
        public override void InitView()
        {
            FailInfo = LANBETECMethod.GetLanguageText("CFUC_FAIL_INFO");
            FailTip = LANBETECMethod.GetLanguageText("NEWSTRING_0022");
            BTNContent = LANBETECMethod.GetLanguageText("New_ConnectionFail_08");	
        }

        /// <summary>
        /// 重试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConnectionFail08_Click(object sender, RoutedEventArgs e)
        {
            // Only announces the retry; the handlers of AutoReStartShowBroMessage carry it out.
            Messenger.Default.Send<AutoReStartShowBroMessage>(new AutoReStartShowBroMessage());
        }

        #region 其它方法

        private void ReConnect(object sender)
        {
            // Invoke blocks the sending thread until this check has run on the UI thread. The
            // message is ignored unless the control sits inside a PortraitWindow.
            this.Dispatcher.Invoke(() =>
            {
                if (!(Window.GetWindow(this) is PortraitWindow portrait))
                {
                    return;
                }

                // Only content whose ToString is exactly "OneSpacePcStartMirror" triggers the
                // retry; null or any other value does nothing. The click handler is reused with
                // null arguments, which it does not read.
                bool isOAFSenselessReCon = sender != null && "OneSpacePcStartMirror".Equals(sender.ToString());
                if (isOAFSenselessReCon)
                {
                    ConnectionFail08_Click(null, null);
                    log.Info($"ReConnect.sender=>{sender}");
                }
            });

        }
        #endregion
    }
}
