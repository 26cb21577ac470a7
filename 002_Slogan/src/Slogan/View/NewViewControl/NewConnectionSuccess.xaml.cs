/*
 * Shows the screen for a finished connection to a peer device and starts the steps that follow it.
 * On load it registers for peer-name updates, sets the phone picture and advances the shared
 * connection state. In some cases it then hands off on the UI thread to `ShowCast`, which records
 * the peer IP and sends the messages that open the next view. The two buttons run their work on
 * pool tasks: one opens mirroring, the other tears the connection down. They coordinate with the
 * rest of the app only through static state and Messenger messages.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Slogan.CommManager;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;
using Slogan.CommManager.JsonMedol;
using Commonlib;
using System.Threading;
using Slogan.Entity.newUIMessage;
using Slogan.View.ViewControl;
using Slogan.Entity.OS13Message;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Dll;
using Slogan.Entity;
using CefSharp.Wpf;
using System.Windows.Media.Animation;

namespace Slogan.View.NewViewControl
{
    /// <summary>
    /// NewConnectionSuccess.xaml 的交互逻辑
    /// </summary>
    public partial class NewConnectionSuccess : BaseControl
    {
        private string _OS130OSHARESTRING_0141;
        /// <summary>
        /// 连接成功
        /// </summary>
        public string OS130OSHARESTRING_0141
        {
            get { return _OS130OSHARESTRING_0141; }
            // Each setter raises NotifyPropertyChanged with a literal name, so that string must
            // match the property name or XAML bindings stop updating.
            set { _OS130OSHARESTRING_0141 = value; NotifyPropertyChanged("OS130OSHARESTRING_0141"); }
        }

        private string _OS130OSHARESTRING_0135;
        /// <summary>
        /// 接收通知/文件
        /// </summary>
        public string OS130OSHARESTRING_0135
        {
            get { return _OS130OSHARESTRING_0135; }
            set { _OS130OSHARESTRING_0135 = value; NotifyPropertyChanged("OS130OSHARESTRING_0135"); }
        }

        private string _OS130OSHARESTRING_0134;
        /// <summary>
        /// 接收系统通知并保持连接状态
        /// </summary>
        public string OS130OSHARESTRING_0134
        {
            get { return _OS130OSHARESTRING_0134; }
            set { _OS130OSHARESTRING_0134 = value; NotifyPropertyChanged("OS130OSHARESTRING_0134"); }
        }


        private string deviceName;
        public string DeviceName
        {
            get
            {
                return deviceName;
            }
            set
            {
                deviceName = value;
                NotifyPropertyChanged("DeviceName");
            }
        }


        private BitmapImage deviceImage;

        public BitmapImage DeviceImage
        {
            get
            {
                return deviceImage;
            }
            set
            {
                deviceImage = value;
                NotifyPropertyChanged("DeviceImage");
            }
        }

        protected log4net.ILog log = log4net.LogManager.GetLogger(typeof(NewConnectionSuccess));
        /// <summary>
        /// 超时时间
        /// </summary>
        private int TimeOut = 5;

        private Thread calcDownThread;
        public NewConnectionSuccess()
        {
            InitializeComponent();
            //Init
            this.Loaded += WelcomeUC_Loaded;
            this.Unloaded += WelcomeUC_Unloaded;
        }

        public override void InitView()
        {
            // Each text comes from a language key that has the same name as the property it fills.
            OS130OSHARESTRING_0141 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0141");
            OS130OSHARESTRING_0135 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0135");
            OS130OSHARESTRING_0134 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0134");

            // The device name starts from the stored peer name, and `ChangeONetPeerDeviceName` may
            // replace it later.
            DeviceName = ConstDefine.oafPeerDevName;
        }

        /// <summary>
        /// 卸载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WelcomeUC_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unregistering every message for this instance stops the Messenger from delivering
            // name updates to a control that is no longer shown.
            Messenger.Default.Unregister(this);
            StopCalcDown();
        }
        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WelcomeUC_Loaded(object sender, RoutedEventArgs e)
        {
            log.Debug("New Connect Success!");
            // The registration is made on each load and dropped on unload, so the control only
            // receives peer-name changes while it is displayed.
            Messenger.Default.Register<ChangeONetPeerDeviceNameMessage>(this, ChangeONetPeerDeviceName);
            SetImage();
            //修改连接状态
            Global.ConnedState = ConstDefine.ConningState;
            ConstDefine.ConningState = Commonlib.ConnState.Finished;

            DataReportHelper.ReportE005();
            StartCallDown();
        }

        private void ChangeONetPeerDeviceName(ChangeONetPeerDeviceNameMessage obj)
        {
            // The Messenger may call this from any thread, so the bound DeviceName is set through
            // Dispatcher.Invoke on the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                DeviceName = obj.DeviceName;
            });
        }

        private void SetImage()
        {
            string imgTypeName = ConstDefine.GetPhoneImageNameByType();
            log.Debug("PhoneImagePic:" + imgTypeName + "；type:" + ConstDefine.oafPeerDevType);

            // The picture path is built from the theme folder and the phone-type image name, for
            // example ThemeName + "images/newUI/Phoneimage/" + imgTypeName + ".png", and is loaded
            // from the application's pack resources.
            DeviceImage = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/Phoneimage/" + imgTypeName + ".png"));
        }/// <summary>
         /// 停止倒计时
         /// </summary>
        private void StopCalcDown()
        {
            if (calcDownThread != null)
            {
                try
                {
                    // Any exception from Abort is swallowed, so unloading or restarting always
                    // continues.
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
            // The handoff only runs for two cases: a QR connection with OAFPairType -1, or a
            // non-QR connection with OAFPairType 0. For example, QR with type 1 returns here and
            // nothing further happens from this screen.
            if (ConstDefine.ConnectByQR)
            {
                if (ConstDefine.OAFPairType != -1)
                {
                    return;
                }
            }
            else if (ConstDefine.OAFPairType != 0)
            {
                return;
            }
            //取得界面上显示的时间
            TimeOut = 5;
            // A handoff thread from an earlier load is aborted first, so at most one is tracked in
            // calcDownThread.
            StopCalcDown();
            calcDownThread = new Thread(() =>
            {
                try
                {
                    //调用温哥华投屏方法
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShowCast();
                        //保存这个设备基本信息
                        log.Debug("UpdateLastDevName:" + ConfigDataInfoHelper.getoafPeerDevName());
                        ConfigDataInfoHelper.UpdateLastDevName(ConfigDataInfoHelper.getoafPeerDevName());
                        ConfigDataInfoHelper.UpdateLastDevType(ConfigDataInfoHelper.getoafPeerDevType());
                        // The device name and type are saved before remember is set to "1", so the
                        // stored last-device record is complete when the flag is set.
                        ConfigDataInfoHelper.UpdateRemeber("1");
                        //蓝牙扫描设备添加操作
                        Messenger.Default.Send<CheckSendfileActionMessage>(new CheckSendfileActionMessage());
                    }));
                }
                catch (Exception) { }
            });
            calcDownThread.IsBackground = true;
            calcDownThread.Start();
        }

        /// <summary>
        /// 投屏
        /// </summary>
        private void ShowCast()
        {
            // Both the global and the ConstDefine states are set to Connectted before the IP is
            // read, so they change even if reading the IP fails below.
            Global.ConnedState = ConnState.Connectted;
            ConstDefine.ConningState = ConnState.Connectted;
            //获取连接方地址
            try
            {
                // The peer address is the current device's Wi-Fi IP. An empty or null value is
                // stored as "" so the check below sends nothing.
                string peerip = ConstDefine.CurrentDeviceInfo.Wifiip;
                if (string.IsNullOrEmpty(peerip))
                {
                    Global.Strpeerip = "";
                    Console.WriteLine("IP is null");
                }
                else
                {
                    Console.WriteLine("IP is :" + peerip);
                    Global.Strpeerip = peerip;
                }

            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
                // If reading the device info throws, an error window is requested and no success
                // message is sent.
                Messenger.Default.Send<ShowErrorWinMessage>(new ShowErrorWinMessage());
                return;
            }
            //投屏IP不为空时
            if (!string.IsNullOrEmpty(Global.Strpeerip))
            {
                log.Debug("Send ConnectSuccessMessage!");
                // ConnectSuccessMessage is sent before ShowNewUIMessage, and both are sent only
                // when a non-empty peer IP was stored.
                Messenger.Default.Send<ConnectSuccessMessage>(new ConnectSuccessMessage());
                Messenger.Default.Send<ShowNewUIMessage>(new ShowNewUIMessage() { FromIcon = false });
                log.Info("ImCast_MouseLeftButtonUp" + Global.Strpeerip);
            }
        }

        private void Btn_OpenMirror_Click(object sender, RoutedEventArgs e)
        {
            log.Debug("Btn_OpenMirror_Click.Start");
            // The button stays disabled until the work finishes, which blocks repeated clicks
            // while the background task is running.
            btn_OpenMirror.IsEnabled = false;
            if (ConstDefine.CaseWindow == null)
            {
                Task.Run(() =>
                {
                    try
                    {
                        ///不支持实时镜像的设备走的流程：如果是oppo的设备，直接走实时镜像，如果是qrcode方式进来的，则先查一次wifi状态，再进入
                        if (ConstDefine.OAFPairType == 1 || (ConstDefine.OAFPairType == -1 && !ConstDefine.ConnectByQR) || LoadDll.GetInstance().D2DIsReady)
                        {
                            if (!LoadDll.GetInstance().CheckPCWlanState())
                            {
                                log.Debug("Btn_OpenMirror_Click.CheckPCWlanState:false=>return");
                                // Returning here still runs the finally block, so the button is
                                // re-enabled even though no cast starts.
                                return;
                            }
                            // D2D方式Notify_HeySynergy_Start_Cast在进入实时镜像设置
                            LoadDll.GetInstance().Notify_HeySynergy_Start_Cast();    // 有同步的过程，可能会有一定延时
                            LoadDll.GetInstance().NotifyPhoneCheckWifi();
                            Messenger.Default.Send<ShowNewUIMessage>(new ShowNewUIMessage() { FromIcon = false });
                        }
                        else
                        {
                            Messenger.Default.Send<ShowNewUIMessage>(new ShowNewUIMessage() { FromIcon = true });//实时镜像
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Btn_OpenMirror_Click error:" + ex.ToString());
                    }
                    finally
                    {
                        // The task runs off the UI thread, so the button is re-enabled through the
                        // dispatcher.
                        this.Dispatcher.Invoke(() => btn_OpenMirror.IsEnabled = true);
                    }
                });
            }
            else
            {
                // When a cast window already exists, no native calls are made: the new UI is
                // requested directly and the button is re-enabled at once.
                Messenger.Default.Send<ShowNewUIMessage>(new ShowNewUIMessage() { FromIcon = false });

                btn_OpenMirror.IsEnabled = true;
            }
        }

        private void Btn_Disconnect_Click(object sender, RoutedEventArgs e)
        {
            log.Debug("Btn_Disconnect_Click : synergy_disconnect");
            log.Debug("cwings Btn_Disconnect_Click call pcovm.dll set devicestatus None");
            // All teardown runs on a pool task. Any exception is only logged, so the messages that
            // come after the failing step are not sent.
            Task.Run(() =>
            {
                try
                {
                    //主动断开设置自动连接手机
                    ConstDefine.autoconnect = true;
                    // These flags are set before any message goes out, so handlers of the messages
                    // below see a manual disconnect with reconnection turned off.
                    ConstDefine.ConningState = ConnState.DisConningState;
                    //手动断开不进自动重连
                    ConstDefine.DisconnectFromPC = true;
                    ConstDefine.AutoReconnecting = false;

                    // 发送消除投屏通知消息？
                    Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());

                    NoticeManager.Instance.CloseAllNotice();

                    // The synergy_disconnect JSON command is sent over the WebSocket only for pair
                    // type 0 or QR connections. Its length argument is the string's character
                    // count.
                    if (ConstDefine.OAFPairType == 0 || ConstDefine.ConnectByQR)
                    {
                        CmdDevData cmdData = new CmdDevData
                        {
                            cmd_body = "",
                            cmd_type = "synergy_disconnect"
                        };

                        CmdDataJson jsonCmd = new CmdDataJson
                        {
                            msg_type = "cmd",
                            msg_body = cmdData,
                            src_role = "pc",
                            category = "synergy",
                            timestamp = LANBETECMethod.GetTimeStamp()
                        };
                        string sendData = JsonHelper.SerializeObject(jsonCmd);
                        LoadDll.GetInstance().WebSocketSendMessage(sendData, sendData.Length, 1);
                    }
                    // D2D方式发送断链要放在断链前面
                    Messenger.Default.Send<DisconnectOAFPeerMessage>(new DisconnectOAFPeerMessage { HomeOafPeerInfo = ConstDefine.CurrentpDevice });
                    Messenger.Default.Send<InputMethodStatusMessage>(new InputMethodStatusMessage() { IMEEnabled = false });
                    Messenger.Default.Send<AutoReConnectingMessage>(new AutoReConnectingMessage());
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                }
            });
        }
    }
}
