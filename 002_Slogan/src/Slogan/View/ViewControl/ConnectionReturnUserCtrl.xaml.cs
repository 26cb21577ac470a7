/*
 * Screen shown after a cast ends, from which the device can reconnect. With neither a Bluetooth
 * nor a P2P connection, loading prepares the window's cast parameters, starts an ONet advertise on
 * a background thread and then starts a 40-second countdown. Otherwise it reconnects P2P directly
 * and records the negotiation time. Each ConnectMessage restarts the countdown. Expiry reports
 * E009, stops advertising and sends AutoReConnectTimeoutMessage, while the return button sends
 * AutoReConnectCancelMessage.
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
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Net.Sockets;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// ConnectionReturnUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectionReturnUserCtrl : BaseControl
    {
        public string FailInfo
        {
            get { return _FailInfo; }
            set { _FailInfo = value; NotifyPropertyChanged("FailInfo"); }
        }
        public string ConnectMsg
        {
            get { return _ConnectMsg; }
            set { _ConnectMsg = value; NotifyPropertyChanged("ConnectMsg"); }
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
        private string _ConnectMsg;
        private string _BTNContent;

        /// <summary>
        /// Null until the first countdown starts. StartCallDown replaces it and StopCalcDown aborts
        /// it.
        /// </summary>
        private Thread calcDownThread = null;
        /// <summary>
        /// Seconds left, reset to 40 at each start and decremented by the countdown thread.
        /// </summary>
        private int TimeOut = 40;
        #endregion


        public ConnectionReturnUserCtrl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserCtrl_Loaded);
            this.Unloaded += new RoutedEventHandler(UserCtrl_Unloaded);
        }

        /// <summary>
        /// 消息控件卸载完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            StopCalcDown();
            // For OAF type 3 the advertise stop runs on a pool thread, so unloading does not wait
            // on the DLL call.
            if (ConstDefine.CurrentOafType == 3)
            {
                Task.Run(() => LoadDll.GetInstance().StopOAFAdvertise(true, 0));
            }

            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// UserCtrl加载完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            InitView();


            // 断开后重连:不同(BT)
            if (!ConstDefine.IsBT_Connect && !ConstDefine.IsP2P_Connect)
            {
                // 置为默认值-改成点击投射返回开始投射
                Task.Run(() =>
                {
                    // Task.Run followed by Dispatcher.Invoke performs the cast-parameter setup on
                    // the UI thread after Loaded has returned. Any exception from it is swallowed.
                    this.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            var win = Window.GetWindow(this) as PortraitWindow;
                            if (win != null)
                            {
                                win.CreateSubReqEvent29CastParam();
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    });
                });

                Thread thr = new Thread(() =>
                {
                    LoadDll.GetInstance().CS_API_ONet_StartAdvertise(0, 3, SystemInfoes.GetHostName(), ConstDefine.domain, "", -1, true, LoadDll.OnetSenselessSwitch.ON);
                    ConstDefine.IsOafCon = true;

                    this.Dispatcher.Invoke(() =>
                    {
                        // The control may be unloaded while the advertise call is still blocking.
                        // The countdown therefore starts only if the control is still loaded, so
                        // no timeout fires for a screen that is gone.
                        if (this.IsLoaded)
                        {
                            StartCallDown();
                        }
                    });
                });
                thr.IsBackground = true;
                thr.Start();

            }
            // 断开后重连:相同(p2p、Wifidirect)
            else
            {
                // 取消断开后重连直接悠投
                var win = Window.GetWindow(this);
                var win1 = win as PortraitWindow;
                if (win1 != null)
                {
                    // Created synchronously, so subReqEvent29CastParam exists before the task
                    // below reads it.
                    win1.CreateSubReqEvent29CastParam();
                    Task.Run(() =>
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            // The stamp is taken on the UI thread just before StartConnectP2P
                            // blocks the pool thread, so it and CalP2pNegoTime bracket that call.
                            win1.subReqEvent29CastParam.p2pStartTime = DateTime.Now;
                        });
                        var resu = LoadDll.GetInstance().StartConnectP2P(true);
                        this.Dispatcher.Invoke(() =>
                        {
                            win1.subReqEvent29CastParam.CalP2pNegoTime();
                            // Any nonzero result is reported as a P2P timeout failure; -2 alone
                            // also sends CloseCastDisMessages.
                            if (resu != 0)
                            {
                                win1.ReportCastFailByP2pTimeout();
                            }
                        });
                        if (resu == -2)
                        {
                            Messenger.Default.Send(new CloseCastDisMessages()); //此时引起界面弹回1005方式 获取连接信息界面
                        }

                    });

                }

            }


            // Registered after either path. On the P2P path no countdown starts until a
            // ConnectMessage arrives.
            Messenger.Default.Register<ConnectMessage>(this, OnconncetingAct);

        }


        /// <summary>
        /// 收到正在连接消息
        /// </summary>
        /// <param name="obj"></param>
        private void OnconncetingAct(ConnectMessage obj)
        {
            StopCalcDown();
            StartCallDown();
        }

        /// <summary>
        /// 停止定时线程
        /// </summary>
        private void StopCalcDown()
        {
            if (null != calcDownThread)
            {
                try
                {
                    // Abort ends the sleeping loop, and the catch inside the thread body takes the
                    // abort, so ReportE009 and CancelAction do not run.
                    calcDownThread.Abort();
                }
                catch { }
            }
        }

        /// <summary>
        /// 启动定时线程
        /// </summary>
        private void StartCallDown()
        {
            TimeOut = 40;
            StopCalcDown();
            calcDownThread = new Thread(() =>
            {
                try
                {
                    // Counts one decrement per second of sleep. From 40, the timeout actions run
                    // about 40 seconds after the start unless a restart or stop comes first.
                    while (TimeOut > 0)
                    {
                        Thread.Sleep(1000);
                        TimeOut--;

                    }

                    // Runs on the countdown thread, not the UI thread.
                    DataReportHelper.ReportE009();
                    CancelAction();
                }
                catch
                {
                }
            });
            calcDownThread.IsBackground = true;
            calcDownThread.Start();
        }

        /// <summary>
        /// 超时回主界面
        /// </summary>
        private void CancelAction()
        {
            Thread thr = new Thread(() =>
            {
                LoadDll.GetInstance().StopOAFAdvertise(true, 0);
            });
            // The stop gets its own thread so the timeout message is sent without waiting for the
            // DLL.
            thr.IsBackground = true;
            thr.Start();


            Messenger.Default.Send<AutoReConnectTimeoutMessage>(new AutoReConnectTimeoutMessage());
        }


        /// <summary>
        /// 初始化页面的文案、数据
        /// </summary>
        public override void InitView()
        {
            FailInfo = LANBETECMethod.GetLanguageText("CRUC_RETURN_INFO");
            ConnectMsg = LANBETECMethod.GetLanguageText("CRUC_CLICK_PHONE_INFO");
            BTNContent = LANBETECMethod.GetLanguageText("CRUC_RETURN_BTN");
        }

        /// <summary>
        /// 返回，取消自动重连
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConnectionFail08_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<AutoReConnectCancelMessage>(new AutoReConnectCancelMessage());
        }


    }
}
