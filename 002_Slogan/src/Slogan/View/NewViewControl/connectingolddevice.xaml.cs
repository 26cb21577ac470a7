/*
 * Shows a "connecting" screen that advertises to an older device and waits up to 40 seconds before
 * giving up. On load it starts a looping frame animation and makes the advertise call on a
 * background thread. When that call returns, a countdown thread updates TitleTipText every second.
 * When the countdown reaches zero it reports, cancels the connection attempts and sends
 * ShowErrorWinMessage. RestartWifiMessage pauses the countdown and RestartWifiEndMessage
 * re-advertises and restarts it. The cancel button navigates back with the stored device name and
 * type. Unload and cancel set isClosed under closeLock, so a background thread that is still
 * advertising will not start a countdown afterwards.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.CommManager;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.View.ViewControl;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Slogan.View.NewViewControl
{ 
    public partial class ConnectingOldDevice : BaseControl
    {

        /// <summary>
        /// Passed as the first argument to StartOAFAdvertise, both on load and after a Wi-Fi
        /// restart, so it is read at those moments.
        /// </summary>
        public int Type
        {
            get;
            set;
        }

        public int TimeCount { get; set; }

        /// <summary>
        /// Both values are forwarded unchanged in ShowOldDevicedMessage when the user cancels.
        /// </summary>
        public string OldDeviceName { get; set; }
        public string OldDeviceType { get; set; }

        private string _TitleTipText;

        /// <summary>
        /// Written from the countdown background thread; NotifyPropertyChanged lets the bound
        /// header text follow each second's value.
        /// </summary>
        public string TitleTipText
        {
            get { return _TitleTipText; }
            set
            {
                _TitleTipText = value;
                NotifyPropertyChanged("TitleTipText");
            }
        }

        ~ConnectingOldDevice()
        {
        }

        public ConnectingOldDevice()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(WelcomeUC_Loaded);
            this.Unloaded += new RoutedEventHandler(WelcomeUC_Unloaded);
        }

        /// <summary>
        /// Unregisters first so no restart message can start a new countdown during teardown. Then
        /// it marks the view closed under the lock before aborting the countdown thread.
        /// </summary>
        private void WelcomeUC_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
            // A background advertise thread checks this flag under the same lock, so once it is
            // set that thread cannot start a countdown after unload.
            lock (closeLock) { isClosed = true; }
            StopCalcDown();
            StopStoryBoard();
            this.Loaded -= new RoutedEventHandler(WelcomeUC_Loaded);
            this.Unloaded -= new RoutedEventHandler(WelcomeUC_Unloaded);
            GC.Collect();
            GC.Collect();
        }

        private void SetPCImage()
        {
            StratStoryBoard();
        }

        /// <summary>
        /// Holds the most recent countdown thread; StartCallDown replaces it and StopCalcDown
        /// aborts it.
        /// </summary>
        Thread calcDownThread;
        private readonly object closeLock = new object();
        private volatile bool isClosed = false;
        /// <summary>
        /// Seconds left in the countdown; reset to 40 on every start and decremented once per
        /// second by the countdown thread.
        /// </summary>
        private int TimeOut = 40;
        /// <summary>
        /// Aborts the countdown thread; any exception from the abort is swallowed so teardown
        /// always continues.
        /// </summary>
        private void StopCalcDown()
        {
            if (calcDownThread != null)
            {
                try
                {
                    calcDownThread.Abort();
                }
                catch { }
            }

        }
        /// <summary>
        /// Aborts any earlier countdown before creating a new one, so only one thread drives
        /// TimeOut at a time. With TimeOut 40 the loop shows 40, 39 … 1, one second each. It then
        /// waits 0.5 s more, so about 40.5 s pass before the error path runs. An abort lands inside
        /// the try, is caught, and skips the report and the error view.
        /// </summary>
        private void StartCallDown()
        {
            TimeOut = 40;
            StopCalcDown();
            calcDownThread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    while (TimeOut > 0)
                    {
                        TitleTipText = string.Format(LANBETECMethod.GetLanguageText("CONNECT_WAIT_TOP_TIP"), TimeOut);
                        System.Threading.Thread.Sleep(1000);
                        TimeOut--;
                    }
                    System.Threading.Thread.Sleep(500);
                     DataReportHelper.ReportF001();
                    GotoErrorView();
                }
                catch { }
            }));
            calcDownThread.IsBackground = true;
            calcDownThread.Start();
        }

        /// <summary>
        /// Sets the global screen value and registers both restart messages before starting the
        /// advertise thread, so a restart during the advertise call is still handled.
        /// </summary>
        private void WelcomeUC_Loaded(object sender, RoutedEventArgs e)
        {
            ConstDefine.PhoneScreen = 0;
             Messenger.Default.Register<RestartWifiMessage>(this, StopTimerAct);
            Messenger.Default.Register<RestartWifiEndMessage>(this, RestartActionAct);
            ConfigDataInfoHelper.UpdateRemeber("1");
            SetPCImage();
            Thread calcThread = new Thread(new ThreadStart(() =>
            {
                // The host name and its length are passed as separate arguments.
                LoadDll.GetInstance().StartOAFAdvertise(Type,-1, Commonlib.SystemInfoes.GetHostName(), Commonlib.SystemInfoes.GetHostName().Length);
                ConstDefine.IsOafCon = true;
                // The lock makes the closed check and the countdown start atomic with Unloaded and
                // CancelAction setting isClosed.
                lock (closeLock)
                {
                    if (!isClosed)
                    {
                        StartCallDown();
                    }
                }
            }));
            calcThread.IsBackground = true;
            calcThread.Start();
        }
        /// <summary>
        /// Repeats the load-time advertise and countdown start after the Wi-Fi restart ends; the
        /// earlier RestartWifiMessage only aborted the countdown.
        /// </summary>
        private void RestartActionAct(RestartWifiEndMessage obj)
        {
            Thread calcThread = new Thread(new ThreadStart(() =>
            {
                LoadDll.GetInstance().StartOAFAdvertise(Type, -1, Commonlib.SystemInfoes.GetHostName(), Commonlib.SystemInfoes.GetHostName().Length);
                ConstDefine.IsOafCon = true;
                lock (closeLock)
                {
                    if (!isClosed)
                    {
                        StartCallDown();
                    }
                }
            }));
            calcThread.IsBackground = true;
            calcThread.Start();
        }
        private void StopTimerAct(RestartWifiMessage obj)
        {
            StopCalcDown();
        }
        public override void InitView()
        {
            ConnectNoticeText.Text = LANBETECMethod.GetLanguageText("NEWSTRING_0041");
            CancelBut.Content = LANBETECMethod.GetLanguageText("BUTTON_2");
        }
        /// <summary>
        /// Called on the countdown thread. The cancel and stop calls run on a further background
        /// thread, and ShowErrorWinMessage is sent at once without waiting for them.
        /// </summary>
        private void GotoErrorView()
        {
            Thread calcThread = new Thread(new ThreadStart(() =>
            {
                LoadDll.GetInstance().CS_API_CancelBleConn();
                LoadDll.GetInstance().StopOAFAdvertise(true, 1000);
            }));
            calcThread.IsBackground = true;
            calcThread.Start();
            Messenger.Default.Send(new ShowErrorWinMessage());
        }

        /// <summary>
        /// Marks the view closed before aborting the countdown, so an advertise thread finishing
        /// meanwhile cannot start a new one. It then does the same teardown as the error path and
        /// navigates back.
        /// </summary>
        private void CancelAction()
        {
            lock (closeLock) { isClosed = true; }
            StopCalcDown();
            Thread calcThread = new Thread(new ThreadStart(() =>
            {
                LoadDll.GetInstance().CS_API_CancelBleConn();
                LoadDll.GetInstance().StopOAFAdvertise(true, 1000);
            }));
            calcThread.IsBackground = true;
            calcThread.Start();
            Messenger.Default.Send(new ShowOldDevicedMessage() { OldDevicedName = OldDeviceName, OldDeviceType = OldDeviceType });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CancelAction();
        }
        DispatcherTimer storytimer = null;
        Storyboard sb = null;
        /// <summary>
        /// Creates the timer only once and starts it only if it is stopped, so repeated calls never
        /// run two tick loops. A DispatcherTimer ticks on the UI thread, which lets storyTAct set
        /// StoryTarget.Fill directly.
        /// </summary>
        private void StratStoryBoard()
        {
            if (storytimer == null)
            {
                storytimer = new DispatcherTimer();
                storytimer.Interval = TimeSpan.FromMilliseconds(30);
                storytimer.Tick += storyTAct;
            }
            if (storytimer.IsEnabled == false)
            {
                storytimer.Start();
            }
        }


        /// <summary>
        /// Current frame number, 0 to 129, formatted with three digits, so 7 becomes "007" in the
        /// file name.
        /// </summary>
        private int index = 0;
        /// <summary>
        /// Loads one frame per 30 ms tick, so the 130 frames loop roughly every 3.9 s. The image is
        /// frozen before being wrapped in a brush. A frame that fails to load is written to the
        /// console and skipped, because index still advances.
        /// </summary>
        private void storyTAct(object sender, EventArgs e)
        {
            try
            {

                BitmapImage myImg = new BitmapImage();
                myImg.BeginInit();
                myImg.UriSource = new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Story/newbroductcast/zh/01.PC- Connecting-Slice_" + index.ToString("D3") + ".png");
                myImg.CacheOption = BitmapCacheOption.None;
                myImg.EndInit();
                myImg.Freeze();
                ImageBrush m = new ImageBrush(myImg);
                myImg = null;
                StoryTarget.Fill = m;
                m = null;
            }
            catch (Exception cx)
            {
                Console.WriteLine(cx.Message);
            }
            index++;
            // After frame 129 the sequence wraps to frame 0, so the animation loops until stopped.
            if (index > 129)
            {
                index = 0;
            }
        }
        /// <summary>
        /// Nulls the timer so the next start creates a fresh one; index is not reset, so a restart
        /// resumes at the frame where it stopped.
        /// </summary>
        private void StopStoryBoard()
        {
            if (storytimer != null)
            {
                try
                {
                    storytimer.Stop();
                    storytimer = null;
                }
                catch { }
            }
        }
    }
}
