/*
 * Finds nearby Bluetooth LE peers and lists them, and sends files dropped on a device entry to
 * that device, tracking the send's progress and errors on the entry. Device reports arrive through
 * onReceiveBleDevInfo and go into the bound Devices collection. A 2-second timer drops devices not
 * seen for 10 seconds, and an animated "finding" page shows while the list is empty. A drop
 * collects file paths and sizes, stores the target in currentSendDevice and starts a thread that
 * connects and calls StartSendFile. Status callbacks (OnOvmCommon, SetFileTransStatus,
 * onRefuseP2Psend) write a State code on that device and then clear currentSendDevice, whose
 * setter aborts the send thread. Devices, currentSendDevice and currentSendThread are touched from
 * the UI thread, the timer's thread-pool thread and the send thread.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using ovmWebSocketService;
using Slogan.Entity.Message;
using Slogan.Entity.OS13Message;
using Slogan.Model;
using Slogan.View;
using Slogan.View.ViewControl;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// LANBETEC ShareContentUserCtrl.xaml 的交互逻辑
    /// 主要实现布鲁特传输设备的查找功能
    /// </summary>
    public partial class OShareContentUserCtrl : BaseControl, OShare.ILogCallback, OShare_WPF.IOShareSendFileCallback, IOShareIOFileCallback
    {
        protected log4net.ILog log = log4net.LogManager.GetLogger(typeof(OShareContentUserCtrl));
        /// <summary>
        /// 蓝牙扫描计时器。用于检测设备是否在线。
        /// </summary>
        private System.Timers.Timer timerBleScan = null;

        /// <summary>
        /// 接收文件窗口。
        /// </summary>
        private OShareReceiverWindow receiverWindow = null;

        /// <summary>
        /// 状态图片index
        /// </summary>
        private int index = 0;

        /// <summary>
        /// 是否正在执行Timer方法
        /// </summary>
        private bool TimerIsDealing = false;

        /// <summary>
        /// Set while the top-edge bounce animation runs and cleared by Storyboard_Completed, so
        /// repeated wheel ticks at the top start only one animation at a time.
        /// </summary>
        private bool topIsRunning = false;

        /// <summary>
        /// Same guard for the bottom-edge animation, cleared by Storyboard_Completed1.
        /// </summary>
        private bool endIsRunning = false;

        /// <summary>
        /// 当前正在发送的设备
        /// </summary>
        private OShareDevice _currentSendDevice = null;

        /// <summary>
        /// Assigning null while a target exists and a send thread has ever been created resets the
        /// device's progress fields and tip, aborts currentSendThread and clears
        /// OvmConstant.bTransfering. Assigning a device only stores it and does no cleanup of the
        /// previous target. Every "end of send" path in this class goes through this setter.
        /// </summary>
        private OShareDevice currentSendDevice
        {
            get
            {
                return _currentSendDevice;
            }
            set
            {
                if (value == null)
                {
                    if (currentSendDevice != null)
                    {
                        if (currentSendThread != null)
                        {

                            _currentSendDevice.mTempTotalSize = 0;
                            _currentSendDevice.mFileSize = 0;
                            _currentSendDevice.TipText = "";
                            currentSendDevice.Percent = 0;
                            // On .NET Framework, Thread.Abort raises ThreadAbortException in the
                            // send thread. The thread object stays referenced, so later null
                            // assignments reach this line again.
                            currentSendThread.Abort();

                            ovmWebSocketService.OvmConstant.bTransfering = false;
                            log.Debug("set bTransfering=false");
                        }
                    }
                }
                _currentSendDevice = value;
            }

        }

        /// <summary>
        /// 发送文件
        /// </summary>
        static IOShareSendFileCallback3 oShareSendFileCallback = null;
        /// <summary>
        /// Registers the log callback first, then runs init, which opens the receiver window and
        /// registers the send and file callbacks. The visibility handler is attached last, so the
        /// first scan starts when the control is first shown.
        /// </summary>
        public OShareContentUserCtrl()
        {
            InitializeComponent();
            OShare.LogUtils.registLogCallback(this);
            init();
            IsVisibleChanged += OShareContentUserCtrl_IsVisibleChanged;
        }

        /// <summary>
        /// Discovery runs only while the control is visible. Showing it starts the Windows BLE scan
        /// and advertising, and hiding it stops both. Scan results come back through
        /// onReceiveBleDevInfo.
        /// </summary>
        private void OShareContentUserCtrl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            object newValue = e.NewValue;
            // NewValue arrives boxed as object, so it is type-checked before being unboxed.
            if (newValue is bool && (bool)newValue == true)
            {
                WriteLog("start blescan...");
                OShare_WPF.OShareServerManager.startWindowsBleScan();
                WriteLog("start advertise .. ");
                OShare_WPF.OShareServerManager.startAdvertise();
            }
            else
            {
                OShare_WPF.OShareServerManager.stopWindowsBleScan();
                WriteLog("ble stoping scan ... ");
                OShare_WPF.OShareServerManager.stopAdvertise();
                WriteLog("stoping advertise .. ");
            }
        }

        /// <summary>
        /// 加载数据和注册事件
        /// </summary>
        private void init()
        {
            // The finding animation starts first so it shows until the first device report hides
            // it.
            StratStoryBoard();
            // This instance registers itself with three sources. Send-state and file-transfer
            // callbacks such as OnOvmCommon and SetFileTransStatus reach it through these
            // registrations.
            OShare_WPF.OShareServerManager.getInstance().registerIOShareSendFileCallback(this);
            WebSocketServerHandler.RegisterIOFileCallback(this);
            WebSocketServer.RegisterIOFileCallback(this);
            // Accepting a phone's connection request (ConnectRequest) stops a running send first.
            Messenger.Default.Register<AbortOShareConnectionMessage>(this, msg => CancelSend());

            // The receiver window is created and shown once per control, whether or not this
            // control is visible. OnOvmCommon calls ReceiveError on it.
            if (receiverWindow == null)
            {
                receiverWindow = new OShareReceiverWindow();
                receiverWindow.Show();
            }


        }
        /// <summary>
        /// The callback goes into a static field, so the last registration replaces any earlier one
        /// for every instance.
        /// </summary>
        public static void registerCallback(IOShareSendFileCallback3 cb)
        {
            oShareSendFileCallback = cb;

        }

        #region 页面控件

        private ObservableCollection<OShareDevice> _devices;
        /// <summary>
        /// The list binds to this. It is created in InitView and changed only on the UI thread
        /// through Dispatcher.Invoke.
        /// </summary>
        public ObservableCollection<OShareDevice> Devices
        {
            get { return _devices; }
            set
            {
                _devices = value;
                NotifyPropertyChanged("Devices");
            }
        }

        /// <summary>
        /// Safe to call more than once: the collection and the timer are created only if missing,
        /// so no duplicate timer or handler is added.
        /// </summary>
        public override void InitView()
        {
            if (Devices == null)
            {
                Devices = new ObservableCollection<OShareDevice>();

            }
            if (timerBleScan == null)
            {
                // A System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread.
                // With the 10-second age limit, a device is removed about 10 to 12 seconds after
                // its last report.
                timerBleScan = new System.Timers.Timer(2000);
                //到达时间的时候执行事件
                timerBleScan.Elapsed += TimerBlescan_Elapsed;
                timerBleScan.Start();
            }

        }

        /// <summary>
        /// 最上的Drag文字
        /// </summary>
        private string _txtMainDragTip;

        public string TxtMainDragTip
        {
            get { return _txtMainDragTip; }
            set
            {
                _txtMainDragTip = value;
                NotifyPropertyChanged("TxtMainDragTip");
            }
        }

        /// <summary>
        /// 设备下的Drag文字
        /// </summary>
        private string _txtDragTip;

        public string TxtDragTip
        {
            get { return _txtDragTip; }
            set
            {
                _txtDragTip = value;
                NotifyPropertyChanged("TxtDragTip");
            }
        }

        /// <summary>
        ///起始页动画是否隐藏
        /// </summary>
        private Visibility _findingVisibility;

        public Visibility FindingVisibility
        {
            get
            {
                return _findingVisibility;
            }
            set
            {
                _findingVisibility = value;
                NotifyPropertyChanged("FindingVisibility");
            }
        }


        /// <summary>
        /// onReceiveBleDevInfo reads this to tell whether the list is already showing. Any value
        /// other than Visible means the finding page is still up.
        /// </summary>
        private Visibility _lstBoxVisibility;

        public Visibility LstBoxVisibility
        {
            get { return _lstBoxVisibility; }
            set
            {
                _lstBoxVisibility = value;
                NotifyPropertyChanged("LstBoxVisibility");
            }
        }

        /// <summary>
        /// 起始页动画计时器
        /// </summary>
        private DispatcherTimer storytimer;

        /// <summary>
        /// 设置并开启起始页
        /// </summary>
        private void StratStoryBoard()
        {
            // Shows the finding page: the list is hidden, the animation is shown and the drag
            // hints use the "searching" texts. StopStoryBoard later swaps these.
            LstBoxVisibility = Visibility.Hidden; //隐藏设备列表
            FindingVisibility = Visibility.Visible;//显示起始页动画

            TxtMainDragTip = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0011");
            TxtDragTip = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0012");

            // The timer and its Tick handler are created once, so later calls (for example when
            // the last device times out) only restart it. 41 ms gives about 24 frames a second.
            if (storytimer == null)
            {
                storytimer = new DispatcherTimer();
                storytimer.Interval = TimeSpan.FromMilliseconds(41);
                storytimer.Tick += new EventHandler(storyTAct);
            }

            storytimer.Start();
        }

        /// <summary>
        /// 停止起始页
        /// </summary>
        private void StopStoryBoard()
        {
            // Every exception here is swallowed, so a failed text lookup or property update leaves
            // the page as it was without reporting anything.
            try
            {
                TxtMainDragTip = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0042");
                TxtDragTip = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0043");
                LstBoxVisibility = Visibility.Visible; //显示设备列表
                FindingVisibility = Visibility.Collapsed;//隐藏起始页动画
                storytimer.Stop();
            }
            catch { }
        }

        /// <summary>
        ///起始页动画
        /// </summary>
        private void storyTAct(object sender, EventArgs e)
        {
            // While hidden, the frame is neither drawn nor advanced, so the animation resumes at
            // the same frame when shown again.
            if (!this.IsVisible)
            {
                return;
            }
            try
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // The frame number is zero-padded to five digits under the theme folder. For
                // example, index 7 loads "analysising_00007.png".
                bitmap.UriSource = new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/Story/FindingPro/analysising_" + index.ToString("D5") + ".png");
                bitmap.CacheOption = BitmapCacheOption.None;
                bitmap.EndInit();
                // Freezing makes the bitmap read-only, which lets the brush use it without further
                // change tracking. Load failures are only written to the console and the frame
                // index still advances.
                bitmap.Freeze();
                ImageBrush brush = new ImageBrush(bitmap);
                bitmap = null;
                bdAnima.Background = brush;
                brush = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            // Frames 0 to 69 loop, 70 frames in all. At 41 ms that is about 2.9 seconds per cycle.
            index++;
            if (index > 69)
            {
                index = 0;
            }
        }

        /// <summary>
        /// 查找设备计时，10s后未找到
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerBlescan_Elapsed(object sender, ElapsedEventArgs e)
        {
            // TimerIsDealing skips a tick while the previous one is still running.
            // Dispatcher.Invoke below can block while the UI thread is busy.
            if (Devices != null && !TimerIsDealing)
            {
                TimerIsDealing = true;
                try
                {
                    // The loop walks backwards so that removing entry i does not shift entries
                    // still to be visited.
                    for (int i = Devices.Count - 1; i >= 0; i--)
                    {
                        DateTime now = DateTime.Now;
                        // The send target is never aged out: its LastFoundTime is pushed 9 seconds
                        // ahead, so it stays 19 seconds from expiry at each 2-second tick.
                        if (Devices[i] == currentSendDevice)
                        {
                            Devices[i].LastFoundTime = now.AddSeconds(9);
                        }
                        else if (Devices[i].LastFoundTime.AddSeconds(10) < now)
                        {
                            // Removal runs on the UI thread because the collection is bound.
                            // Invoke is synchronous, so the captured loop index i still holds this
                            // iteration's value when the lambda runs.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                Devices.Remove(Devices[i]);
                                if (Devices.Count == 0)
                                {
                                    // Removing the last device brings back the finding page and
                                    // its animation.
                                    StratStoryBoard();
                                }
                            }));
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("TimerBlescan_Elapsed error:" + ex.Message);
                }
                // The flag is reset after the catch, so an exception in one tick does not stop
                // later ticks.
                TimerIsDealing = false;
            }
        }

        /// <summary>
        /// Runs only when the vertical scrollbar is visible. Wheeling up at offset 0, or down at
        /// ScrollableHeight, pulses the background opacity of topBd or endBd from 0 to 1 and back
        /// over one second.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null && scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                // A positive Delta means the wheel moved up, toward the top.
                if (e.Delta > 0 && scrollViewer.VerticalOffset == 0 && !topIsRunning)
                {
                    topIsRunning = true;
                    var animation = new DoubleAnimation
                    {
                        From = 0,
                        To = 1,
                        Duration = new Duration(TimeSpan.FromSeconds(0.5)),
                        AutoReverse = true,
                        AccelerationRatio = 0.1,
                        DecelerationRatio = 0.9
                    };
                    // The target is looked up by name in this control's name scope, because the
                    // storyboard is started with Begin(this).
                    Storyboard.SetTargetName(animation, "topBd");
                    Storyboard.SetTargetProperty(animation, new PropertyPath("Background.Opacity"));
                    var storyboard = new Storyboard();
                    storyboard.Children.Add(animation);
                    storyboard.Completed += Storyboard_Completed;
                    storyboard.Begin(this);
                }
                if (e.Delta < 0 && scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight && !endIsRunning)
                {
                    endIsRunning = true;
                    var animation = new DoubleAnimation
                    {
                        From = 0,
                        To = 1,
                        Duration = new Duration(TimeSpan.FromSeconds(0.5)),
                        AutoReverse = true,
                        AccelerationRatio = 0.1,
                        DecelerationRatio = 0.9
                    };
                    Storyboard.SetTargetName(animation, "endBd");
                    Storyboard.SetTargetProperty(animation, new PropertyPath("Background.Opacity"));
                    var storyboard = new Storyboard();
                    storyboard.Children.Add(animation);
                    storyboard.Completed += Storyboard_Completed1;
                    storyboard.Begin(this);
                }
            }
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            topIsRunning = false;
        }

        private void Storyboard_Completed1(object sender, EventArgs e)
        {
            endIsRunning = false;
        }
        #endregion

        #region ble部分

        #region Call from C++
        /// <summary>
        /// Incoming messages are ignored.
        /// </summary>
        public void onMessage(string message)
        {

        }

        /// <summary>
        /// 通过蓝牙Mac查找当前设备
        /// </summary>
        /// <param name="deviceid"></param>
        /// <returns></returns>
        private OShareDevice FindList(string deviceid)
        {
            if (this.Devices == null)
            {
                return null;
            }
            try
            {
                for (int i = this.Devices.Count - 1; i >= 0; i--)
                {
                    if (this.Devices[i].Id == deviceid)
                    {
                        return this.Devices[i];
                    }
                }
            }
            catch
            {
                return null;
            }

            return null;
        }
        /// <summary>
        /// Each entry is checked against BleMac first and then against deviceid (only when deviceid
        /// is non-empty), scanning from the end. The first entry from the end that matches either
        /// key is returned.
        /// </summary>
        private OShareDevice FindDevice(string BleMac, string deviceid = "")
        {
            if (this.Devices == null)
            {
                return null;
            }
            try
            {
                for (int i = this.Devices.Count - 1; i >= 0; i--)
                {
                    if (this.Devices[i].BleMac == BleMac)
                    {
                        return this.Devices[i];
                    }
                    if (deviceid != "" && this.Devices[i].Id == deviceid)
                    {
                        return this.Devices[i];
                    }
                }
            }
            catch
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// 供C++调用。通知页面增加设备。
        /// </summary>
        /// <param name="blemac"></param>
        /// <param name="devicename"></param>
        /// <param name="companyid"></param>
        /// <param name="deviceType"></param>
        /// <param name="deviceid"></param>
        public void onReceiveBleDevInfo(string blemac, string devicename, string companyid, string deviceType, string deviceid)
        {
            // Only reports with device type "0308" are kept. Every other type is logged at error
            // level and dropped.
            if (deviceType != "0308")//LANBETEC_DEVICE_TYPE.PC
            {
                log.Error("is not LANBETEC_DEVICE_TYPE.deviceType=" + deviceType);
                return;
            }

            // The first accepted report replaces the finding page with the device list.
            if (LstBoxVisibility != Visibility.Visible)
            {
                StopStoryBoard();
            }
            OShareDevice Device = FindDevice(blemac, deviceid);
            if (Device == null)
            {
                // companyid is parsed as hexadecimal, so "00E0" gives 224. A non-hex value throws
                // FormatException to the caller before anything is added.
                OShareDevice dvc = new OShareDevice()
                {

                    CompanyId = int.Parse(companyid, System.Globalization.NumberStyles.HexNumber),
                    DeviceName = devicename,
                    Percent = 0,
                    BleMac = blemac,
                    LastFoundTime = DateTime.Now,
                    Type = 1,
                    Id = deviceid,
                    State = 0,
                };
                //Devices同步
                Dispatcher.Invoke(() => Devices.Add(dvc));
            }
            else
            {
                // Refreshing LastFoundTime keeps the entry alive through TimerBlescan_Elapsed.
                // Updating BleMac when the match came by Id keeps a device that changes its
                // address as one entry.
                Device.LastFoundTime = DateTime.Now;
                if (Device.BleMac != blemac)
                {
                    Device.BleMac = blemac;
                }
            }
        }

        /// <summary>
        /// 来自OVM的monitor函数，为公共界面通知
        /// </summary>
        /// <param name="commonEvent"></param>
        public void OnOvmCommon(string commonEvent, int status, int errcode, string simpleContent)
        {
            // All handling runs synchronously on the UI thread. simpleContent is split on '~':
            // "recv~abc" makes recvOrSend "recv" and looks up Id "abc", while a value with no '~'
            // is taken whole as recvOrSend.
            Application.Current.Dispatcher.Invoke(() =>
            {
                WriteLog("commonEvent:" + commonEvent + ";status:" + status.ToString() + ";errcode:" + errcode.ToString() + ";simpleContent:" + simpleContent);

                log.Debug("wificonn:simpleContent:" + simpleContent);

                String[] info = simpleContent.Split(Convert.ToChar("~"));

                String recvOrSend = "send";//recv表示接收页面
                if (info.Length > 0)
                {
                    recvOrSend = info[0];
                    if (info.Length > 1)
                    {
                        String paramStr = info[1];
                        if (recvOrSend == "recv")
                        {
                            // This assignment goes through the setter. If no device has that Id,
                            // it becomes null and the setter's cleanup aborts any existing send
                            // thread.
                            currentSendDevice = FindDevice("", paramStr);
                        }
                    }
                }

                // On the receiving side only the listed failure statuses reach
                // receiverWindow.ReceiveError. Every other event and status here does nothing.
                if (recvOrSend == "recv")
                {
                    #region 接收页面


                    switch (commonEvent)
                    {
                        case "bleconn":
                            switch (status)
                            {
                                case 1003:
                                case 1004:
                                    break;
                            }

                            break;
                        case "wificonn":
                            switch (status)
                            {
                                case 1002:
                                    break;
                                case 1003:
                                case 1004:
                                    break;
                                case 1008:
                                    receiverWindow.ReceiveError();
                                    break;
                            }

                            break;
                        case "confirmwait":
                            switch (status)
                            {
                                case 1002:
                                    break;
                                case 1003:
                                case 1004:
                                    break;
                                case 1008:
                                    break;
                                case 1009:
                                    receiverWindow.ReceiveError();
                                    break;
                            }

                            break;
                    }

                    #endregion
                }
                // Runs for any message while a send target exists, including "recv" messages whose
                // Id matched at the lookup above. Each handled failure writes a State code on the
                // device first, so the entry keeps showing the outcome, and then clears
                // currentSendDevice, whose setter aborts the send thread.
                if (currentSendDevice != null)
                {
                    #region 发送页面

                    switch (commonEvent)
                    {
                        case "bleconn":
                            switch (status)
                            {
                                case 1003:
                                case 1004:
                                    currentSendDevice.State = 401;
                                    currentSendDevice = null;
                                    break;
                                case 1009:
                                    currentSendDevice.State = 424;
                                    currentSendDevice = null;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case "wificonn":
                            switch (status)
                            {
                                case 1002:
                                    break;
                                case 1003:
                                case 1004:
                                    currentSendDevice.State = 402;
                                    currentSendDevice = null;
                                    // After the target is cleared, the PC-side connection is
                                    // closed through OShareServerManager.
                                    OShare_WPF.OShareServerManager.ClosePCOVMConnect();
                                    break;
                                case 1008:
                                    if (currentSendDevice != null)
                                    {
                                        currentSendDevice.State = 403;
                                        currentSendDevice = null;
                                    }
                                    OShare_WPF.OShareServerManager.ClosePCOVMConnect();
                                    break;
                                case 1009:
                                    currentSendDevice.State = 425;
                                    currentSendDevice = null;
                                    OShare_WPF.OShareServerManager.ClosePCOVMConnect();
                                    break;
                            }

                            break;
                        case "confirmwait":
                            switch (status)
                            {
                                case 1002:
                                    break;
                                case 1003:
                                case 1004:
                                    break;
                                case 1008:
                                    break;
                                case 1009:
                                    currentSendDevice.State = 0;
                                    currentSendDevice = null;
                                    // p2ppop holds the last conflict dialog created by
                                    // onSendP2PConflictCallback. If there is one, its clickCancel
                                    // is called.
                                    if (p2ppop != null)
                                    {
                                        p2ppop.clickCancel();
                                    }
                                    break;
                            }

                            break;
                        case "other":
                            switch (status)
                            {
                                case 1000:
                                    break;
                                case 9014:
                                    currentSendDevice.State = 30001;
                                    currentSendDevice = null;
                                    break;
                            }

                            break;
                    }

                    #endregion
                }

            });
        }

        /// <summary>
        /// State 0 returns the entry to its idle look. Clearing the target aborts the send thread
        /// through the setter. Nothing happens when no send is active.
        /// </summary>
        public void onRefuseP2Psend()
        {
            if (currentSendDevice != null)
            {
                currentSendDevice.State = 0;
                currentSendDevice = null;
            }
        }

        /// <summary>
        /// All messages go to the log at debug level.
        /// </summary>
        private void WriteLog(string v)
        {

            log.Debug(v);
        }

        /// <summary>
        /// Recursively appends "|path" for every non-empty file under path and adds each length to
        /// filesize.
        /// </summary>
        private void EnumAllFile(string path, ref StringBuilder sb, ref long filesize)
        {
            // Files of a folder come before its subfolders, depth first. Zero-length files are
            // neither listed nor counted. Example: a.txt of 5 bytes, an empty file and sub\b.txt
            // of 3 bytes append "|…\a.txt|…\sub\b.txt" and add 8 to filesize. A folder that cannot
            // be read throws out to the caller.
            string[] files = Directory.GetFiles(path);
            if (files != null && files.Length != 0)
            {
                foreach (string filename in files)
                {
                    FileInfo fileInfo = new FileInfo(filename);
                    if (fileInfo.Length > 0)
                    {
                        filesize += fileInfo.Length;
                        sb.Append("|");
                        sb.Append(filename);
                    }
                }
            }
            string[] dirs = Directory.GetDirectories(path);
            if (dirs != null && dirs.Length != 0)
            {
                foreach (string dir in dirs)
                {
                    EnumAllFile(dir, ref sb, ref filesize);
                }
            }
        }

        /// <summary>
        /// Keeps the latest conflict dialog so that OnOvmCommon can cancel it.
        /// </summary>
        PopUpWindowRightOS13 p2ppop = null;
        /// <summary>
        /// C++回调。中断连接弹框
        /// </summary>
        public void onSendP2PConflictCallback()
        {
            // Shows a modal dialog owned by this control's window. Confirming disconnects the
            // current peer and then continues the send through AbortP2P; refusing calls
            // RefuseP2pSend.
            WriteLog("start run onSendP2PConflictCallback ");
            string title = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0002");
            string content = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0088");
            string btn1 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0090");
            string btn2 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0089");
            p2ppop = new PopUpWindowRightOS13(title, content, btn1, btn2, Visibility.Visible, true);
            p2ppop.Owner = Window.GetWindow(this);
            p2ppop.isP2PConflict = true;
            p2ppop.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (p2ppop.ShowDialog() == true)
            {
                this.AbortP2P(ContinueToRemote);
            }
            else
            {
                //拒绝连接P2P
                log.Info("refuse showdialog is false ");
                OShare_WPF.OShareServerManager.getInstance().RefuseP2pSend();
            }
        }
        /// <summary>
        /// Runs on AbortP2P's task thread. It continues only if a send target still exists, and
        /// marshals acceptSendConflictContinue onto the UI thread.
        /// </summary>
        private void ContinueToRemote()
        {

            WriteLog("start run ContinueToRemote ... ");
            if (currentSendDevice != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    OShare_WPF.OShareServerManager.acceptSendConflictContinue();
                    WriteLog("  acceptSendConflictContinue ok");
                }));
            }
        }

        //终止p2p
        private void AbortP2P(Action action)
        {
            // Runs on a pool thread so the caller is not blocked. The disconnect message for
            // ConstDefine.CurrentpDevice goes out no sooner than 1 second later, and the
            // continuation runs at least 0.5 seconds after that. Any exception is logged and skips
            // the continuation.
            Task.Run(() =>
            {
                try
                {
                    WriteLog("start run AbortP2P ... ");
                    Thread.Sleep(1000);
                    Messenger.Default.Send(new DisconnectOAFPeerMessage() { HomeOafPeerInfo = ConstDefine.CurrentpDevice });
                    log.Debug("DisconnectOAFPeerMessage send");
                    Thread.Sleep(500);
                    action?.Invoke();
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                }
            });
        }

        #endregion

        #endregion

        /// <summary>
        /// An information dialog with one button. The second button text is empty and its
        /// visibility is Collapsed.
        /// </summary>
        private void HelpButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string title = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0002");
            string content = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0097");
            string btn1 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0098");
            PopUpWindowRightOS13 popup = new PopUpWindowRightOS13(title, content, btn1, "", Visibility.Collapsed, true);
            popup.Owner = Window.GetWindow(this);
            popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            popup.ShowDialog();
        }

        /// <summary>
        /// Acts only on the entry of the device currently sending with State STATE_START_SEND. The
        /// first click shows a tip. A click while the tip is visible asks whether to stop the send.
        /// </summary>
        private void Bd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                if (currentSendDevice != null && element.DataContext == currentSendDevice)
                {
                    if (currentSendDevice.State == OShareConstantDefine.STATE_START_SEND)
                    {
                        if (currentSendDevice.TipVisible == Visibility.Hidden)
                        {
                            currentSendDevice.TipText = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0054");
                            currentSendDevice.TipVisible = Visibility.Visible;
                        }
                        else
                        {
                            string title = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0002");
                            string content = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0102");
                            string btn1 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0090");
                            string btn2 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0103");
                            PopUpWindowRightOS13 popup = new PopUpWindowRightOS13(title, content, btn2, btn1, Visibility.Visible, true);
                            popup.Owner = Window.GetWindow(this);
                            popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            // ShowDialog returns bool?, so only an explicit false keeps sending.
                            // Both true and null fall to the else branch and cancel. Either way
                            // the tip is hidden first.
                            if (popup.ShowDialog() == false)
                            {
                                currentSendDevice.TipText = "";
                                currentSendDevice.TipVisible = Visibility.Hidden;
                            }
                            else
                            {
                                currentSendDevice.TipText = "";
                                currentSendDevice.TipVisible = Visibility.Hidden;
                                CancelSend();
                            }
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Used by the stop dialog and by AbortOShareConnectionMessage. It resets the entry to
        /// State 0, clears the target (aborting the send thread through the setter) and tells
        /// WebSocketServer to cancel. It does nothing without an active target.
        /// </summary>
        private void CancelSend()
        {
            if (currentSendDevice != null)
            {
                currentSendDevice.State = 0;
                currentSendDevice = null;
                ovmWebSocketService.WebSocketServer.getInstance().onCancel();
            }
        }

        /// <summary>
        /// Non-file data gets the Scroll effect and leaves the shell drag image untouched. File
        /// data marks the entry as hovered, shows Copy and hands the drag image to ddHelper.
        /// </summary>
        private void Bd_PreviewDragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Scroll;
                e.Handled = true;
                return;
            }
            var element = sender as FrameworkElement;
            if (element != null)
            {
                OShareDevice dvc = element.DataContext as OShareDevice;
                if (dvc != null)
                {
                    dvc.IsHover = true;
                }
            }

            e.Effects = DragDropEffects.Copy;
            e.Handled = true;

            // GetPosition is relative to this control in device-independent units. PointToScreen
            // turns it into screen coordinates, and the casts truncate to whole pixels for the
            // helper.
            Point pt_mouse = this.PointToScreen(e.GetPosition(this));
            Win32Point w32Mouse;
            w32Mouse.x = (int)(pt_mouse.X);
            w32Mouse.y = (int)(pt_mouse.Y);
            ddHelper.DragEnter(((HwndSource)PresentationSource.FromVisual(this)).Handle, e.Data as System.Runtime.InteropServices.ComTypes.IDataObject, ref w32Mouse, (int)e.Effects);
        }

        /// <summary>
        /// A single shell drag-image helper per control. DragEnter, DragOver, Drop and DragLeave
        /// here are forwarded to it so it can draw the image of the dragged files.
        /// </summary>
        private IDropTargetHelper ddHelper = (IDropTargetHelper)new DragDropHelper();
        /// <summary>
        /// Refreshes the hover flag and the effect at each move and passes the screen point to the
        /// helper. Non-file data shows None.
        /// </summary>
        private void Bd_DragOver(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            var element = sender as FrameworkElement;
            if (element != null)
            {
                OShareDevice dvc = element.DataContext as OShareDevice;
                if (dvc != null)
                {
                    dvc.IsHover = true;
                }
            }
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;

            Point pt_mouse = this.PointToScreen(e.GetPosition(this));
            Win32Point w32Mouse;
            w32Mouse.x = (int)(pt_mouse.X);
            w32Mouse.y = (int)(pt_mouse.Y);
            ddHelper.DragOver(ref w32Mouse, (int)e.Effects);
        }

        private string stemp = "";
        private void Bd_Drop(object sender, DragEventArgs e)
        {
         
            // Non-file drops are refused and only logged.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                log.Debug("OshareContentUserCtrl.xaml.c# Bd_Drop GetDataPresent ");
                 return;
            }
            var element = sender as FrameworkElement;
            if (element != null)
            {
                OShareDevice dvc = element.DataContext as OShareDevice;
                if (dvc != null)
                {
                    dvc.IsHover = false;
                }
            }

            e.Effects = DragDropEffects.Copy;
            e.Handled = true;

            Point pt_mouse = this.PointToScreen(e.GetPosition(this));
            Win32Point w32Mouse;
            w32Mouse.x = (int)(pt_mouse.X);
            w32Mouse.y = (int)(pt_mouse.Y);

            // The drag image is handed back to the helper before any checks below. Checks that
            // refuse the drop only return, so the image is gone either way.
            ddHelper.Drop(e.Data as System.Runtime.InteropServices.ComTypes.IDataObject, ref w32Mouse, (int)e.Effects);
            // While a file is being received, sending is refused and a toast is posted to the home
            // window.
            if (ConstDefine.OShareIsReceiving)
            {
                string str2 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0105");
                Slogan.Entity.OS13Message.ToastToNewHomeWindowMessage toast = new Slogan.Entity.OS13Message.ToastToNewHomeWindowMessage(str2, true);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(toast);
                log.Debug("OshareContentUserCtrl.xaml.c# Bd_Drop OshareIsReceiving:" + str2);
                return;
            }
            //拖拽文件
            var fileNames = e.Data.GetData(DataFormats.FileDrop);
            // element is reassigned from sender, so the rest of the method uses the entry that
            // received the drop.
            if (fileNames != null && (element = sender as FrameworkElement) != null)
            {
                OShareDevice device = element.DataContext as OShareDevice;
                if (device != null)
                {
                    // A new drop is refused while the current target is connecting, waiting for an
                    // answer, sending or in state 420. In any other state the drop replaces the
                    // target.
                    if (currentSendDevice != null && ((currentSendDevice.State == OShareConstantDefine.STATE_START_SEND)
                        || (currentSendDevice.State == OShareConstantDefine.STATE_WAITIING_DEVICE_ANSWER)
                        || (currentSendDevice.State == OShareConstantDefine.STATE_CONNECTING)
                        || (currentSendDevice.State == 420)))
                    {
                        e.Effects = DragDropEffects.None;
                        e.Handled = true;
                        log.Debug("当前有设备在传输数据。 ");
                        return;
                    }
                    else
                    {
                        // The target is set before the files are scanned, so the zero-size branch
                        // below can mark this device and clear it again.
                        currentSendDevice = device;
                        var files = fileNames as string[];
                        var sb = new StringBuilder();
                        long totalSize = 0;
                        log.Debug("fileNames.Length=" + files.Length);
                        // Folders are expanded recursively by EnumAllFile, and empty files are
                        // skipped. Dropping a 4-byte file and a folder holding 6 bytes gives
                        // totalSize 10 and two paths.
                        for (int i = 0; i < files.Length; i++)
                        {
                            long filesize = 0;
                            var file = new FileInfo(files[i]);
                            if ((file.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                            {
                                EnumAllFile(files[i], ref sb, ref filesize);
                            }
                            else
                            {
                                if (file.Length > 0)
                                {
                                    filesize = file.Length;
                                    sb.Append("|");
                                    sb.Append(file.FullName);
                                }
                            }
                            totalSize += filesize;
                        }
                        // Nothing to send (only empty files or empty folders): a toast is shown,
                        // the entry gets State 303 and the target is cleared.
                        if (totalSize == 0)
                        {
                            string str2 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0111");
                            Slogan.Entity.OS13Message.ToastToNewHomeWindowMessage toast = new Slogan.Entity.OS13Message.ToastToNewHomeWindowMessage(str2, true);
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(toast);

                            currentSendDevice.State = 303;
                            currentSendDevice = null;
                            return;
                        }
                        // The send cache is the "OShare" folder under the user's temp path. It is
                        // created if missing and passed to the sender as cachePath.
                        string tempPath = Path.GetTempPath();
                        string tempOShare = Path.Combine(tempPath, "OShare");
                        // 创建缓存路径
                        log.Debug("OshareContentUserCtrl.xaml.c# Bd_Drop Dir:" + tempOShare);

                        if (!Directory.Exists(tempOShare))
                        {
                            Directory.CreateDirectory(tempOShare);
                            log.Debug("OshareContentUserCtrl.xaml.c# Bd_Drop CreateDir:" + tempOShare);
                        }
                        log.Debug("OshareContentUserCtrl.xaml.c# Bd_Drop setSendFileCachePath:" + tempOShare);
                        log.Debug("OshareContentUserCtrl.xaml.c# Bd_Drop setSendFile:" + sb?.ToString());

                        // An earlier send thread is aborted unless the new target's State is
                        // STATE_START_SEND.
                        if (currentSendThread != null && device.State != OShareConstantDefine.STATE_START_SEND)
                        {
                            currentSendThread.Abort();
                        }

                        OShare_WPF.SendFileClass cls = new OShare_WPF.SendFileClass();
                        cls.filePaths = sb.ToString();
                        cls.cachePath = tempOShare;
                        cls.totalSize = totalSize;
                        // The path list is joined by '|', which no file name holds, and starts with
                        // one, so two files give "|a|b", which splits into three fields, and
                        // filesNum is 2.
                        cls.filesNum = sb.ToString().Split('|').Length - 1;
                        // mFileSize holds the byte total for this send, and the setter zeroes it
                        // when the target is cleared.
                        currentSendDevice.mFileSize = totalSize;
                        log.Info("totalSize=" + totalSize);
                        // The connect and send calls run on a separate thread so the UI thread
                        // returns from the drop at once. The thread is kept so the setter or the
                        // next drop can abort it.
                        currentSendThread = new Thread(new ParameterizedThreadStart(StartSend));
                        currentSendThread.Start(cls);
                    }

                }
            }
        }


        /// <summary>
        /// The most recent send thread, or null if no drop has started one. It is never reset after
        /// the thread ends.
        /// </summary>
        Thread currentSendThread;

        /// <summary>
        /// Runs on the send thread. It marks the target as connecting, starts the BLE connection by
        /// address and then starts the send. The dynamic cast leaves the StartSendFile overload to
        /// be chosen at run time from the SendFileClass argument.
        /// </summary>
        private void StartSend(object filesInfo)
        {
            currentSendDevice.State = OShareConstantDefine.STATE_CONNECTING;
            WriteLog("开始连接 ... ; mac: " + currentSendDevice.BleMac + " " + currentSendDevice.DeviceName);

            OShare_WPF.OShareServerManager.getInstance().startConnectBleDev(currentSendDevice.BleMac);

            OShare_WPF.OShareServerManager.getInstance().StartSendFile((dynamic)filesInfo);
        }
        /// <summary>
        /// Does nothing when there is no current target.
        /// </summary>
        public void BeginSend()
        {
            currentSendDevice?.StartSend();
        }

        /// <summary>
        /// 通知设备连接。
        /// </summary>
        public void noticeWifiConnected()
        {
            // Tells the server manager that the WebSocket status phase has begun.
            log.Info("notifyWebsocketStatusBegin");
            OShare_WPF.OShareServerManager.notifyWebsocketStatusBegin();
        }


        /// <summary>
        /// 来自WebSocketServer  的文件发送状态变更
        /// </summary>
        /// <param name="status"></param>
        public void SetFileTransStatus(int status)
        {
            // Final codes 100 and 301 to 304 set the matching end state and call EndSend. Code 300
            // only moves the entry to "waiting for answer" and keeps the send alive. Other codes,
            // or calls with no target, change nothing.
            if (currentSendDevice != null)
            {
                switch (status)
                {
                    case 100://OK
                        currentSendDevice.State = OShareConstantDefine.STATE_END_SEND_OK;
                        log.Debug("STATE_OK_SEND");

                        EndSend();
                        break;

                    case 301://301  STATE_ERROR_DEVICE_EXIT 对方客户端因故退出
                        currentSendDevice.State = OShareConstantDefine.STATE_ERROR_RECEIVER_INTERRUPT;
                        log.Debug("STATE_ERROR_RECEIVER_INTERRUPT");
                        EndSend();
                        break;
                    case 302:// 302	STATE_ERROR_DEVICE_REFUSE	对方拒绝
                        currentSendDevice.State = OShareConstantDefine.STATE_ERROR_DEVICE_REFUSE;
                        log.Debug("STATE_ERROR_DEVICE_REFUSE");
                        EndSend();
                        break;
                    case 303:// 303	STATE_ERROR_DEVICE_NOSPACE	对方空间不足
                        currentSendDevice.State = OShareConstantDefine.STATE_ERROR_DEVICE_NOSPACE;
                        log.Debug("STATE_ERROR_DEVICE_NOSPACE");
                        EndSend();
                        break;
                    case 304:// 304	STATE_TRANSFER_REJECT_WITHOUT_CLICK	请点击后设备取消
                        currentSendDevice.State = OShareConstantDefine.STATE_TRANSFER_REJECT_WITHOUT_CLICK;
                        log.Debug("STATE_TRANSFER_REJECT_WITHOUT_CLICK");
                        EndSend();
                        break;
                    case 300:// 300	STATE_WAITING_DEVICE	等待设备接受websocket发送文件
                        currentSendDevice.State = OShareConstantDefine.STATE_WAITIING_DEVICE_ANSWER;
                        log.Debug("STATE_WAITING_DEVICE");
                        break;
                }
            }
        }
        /// <summary>
        /// Precondition: currentSendDevice is not null, as it is on every call from
        /// SetFileTransStatus. Resets the WebSocketServer counters and channel, stops the entry's
        /// progress timer, clears the target (the setter aborts the send thread) and closes the
        /// PC-side connection.
        /// </summary>
        private void EndSend()
        {
            ovmWebSocketService.WebSocketServer.getInstance().mTempTotalSize = 0;
            ovmWebSocketService.WebSocketServer.getInstance().mMessageChannel = null;

            currentSendDevice.timerBar.Stop();
            log.Info("currentSendDevice.timerBar.Stop");

            currentSendDevice = null;

            OShare_WPF.OShareServerManager.ClosePCOVMConnect();
        }

        /// <summary>
        /// Clears the hover highlight and tells the helper to remove its drag image.
        /// </summary>
        private void Bd_PreviewDragLeave(object sender, DragEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                OShareDevice dvc = element.DataContext as OShareDevice;
                if (dvc != null)
                {
                    dvc.IsHover = false;
                }
            }
            e.Handled = true;
            ddHelper.DragLeave();
        }
    }
}
