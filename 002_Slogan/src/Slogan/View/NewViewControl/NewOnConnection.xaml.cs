/*
 * Shows a connecting screen. While loaded, it plays a looping 70-frame PNG animation and runs a
 * 21-second countdown, and when the countdown ends it gives up the connection attempt. Loaded
 * resets both connection state fields to CONN_IDLE, sets localized texts, starts the animation
 * timer and the countdown thread, and registers for Wi-Fi and computer restart messages; Unloaded
 * undoes these. Both restart messages and countdown expiry set the states to CONN_START and stop
 * OAF advertising on a background thread. Restart messages then return to the welcome view, while
 * expiry instead sends a synergy_disconnect command over the WebSocket and reports the event.
 */
using System;
using System.Threading;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

using Slogan.CommManager;
using Commonlib;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Slogan.Entity.newUIMessage;
using Slogan.Entity.Message;
using Slogan.Entity.ConMessage;
using Slogan.CommManager.JsonMedol;

namespace Slogan.View.NewViewControl
{
    /// <summary>
    /// NewOnConnection.xaml 的交互逻辑
    /// </summary>
    public partial class NewOnConnection : ViewControl.BaseControl
    {
        protected log4net.ILog log = log4net.LogManager.GetLogger(typeof(NewOnConnection));

        
        #region Images

        /// <summary>
        /// Backing field; each animation tick replaces it with a brush holding the next frame.
        /// </summary>
        ImageBrush _StoryFillImage;
        public ImageBrush StoryFillImage {
            get => _StoryFillImage;
            set {
                _StoryFillImage = value;
                // The change notification lets a XAML binding pick up each new frame.
                NotifyPropertyChanged("StoryFillImage");
            }
        }

        #endregion
        Storyboard sb = null;
        System.Windows.Threading.DispatcherTimer storytimer = null;
        /// <summary>
        /// Current animation frame number, cycling from 0 to 69.
        /// </summary>
        int index = 0;
        /// <summary>
        /// Countdown thread; StopCalcDown aborts it on unload so that a view no longer shown does
        /// not reach CancelAction.
        /// </summary>
        Thread calcDownThread;
        /// <summary>
        /// Seconds left in the countdown; StartCallDown resets it to 21 on every start.
        /// </summary>
        int TimeOut = 21;

        public NewOnConnection()
        {
            InitializeComponent();


            this.Loaded += WelcomeUC_Loaded;
            this.Unloaded += WelcomeUC_Unloaded;
        }

        /// <summary>
        /// Undoes Loaded step by step. The Loaded and Unloaded handlers are themselves removed, so
        /// if this instance is loaded again, it does not restart the animation or the countdown.
        /// </summary>
        private void WelcomeUC_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
            StopStoryBoard();
            StopCalcDown();
            this.Loaded -= WelcomeUC_Loaded;
            this.Unloaded -= WelcomeUC_Unloaded;
            GC.Collect();
            GC.Collect();
        }


        private void WelcomeUC_Loaded(object sender, RoutedEventArgs e)
        {
            // Both state fields are always written as a pair in this class.
            Global.ConnedState = Commonlib.ConnState.CONN_IDLE;
            ConstDefine.ConningState = Commonlib.ConnState.CONN_IDLE;
            OnConnection01.Text = LANBETECMethod.GetLanguageText("New_OnConnection_01");
            OnConnection02.Text = LANBETECMethod.GetLanguageText("NEWSTRING_0028");
            SetImage();
            StratStoryBoard();
            StartCallDown();
            Messenger.Default.Register<Slogan.Entity.Message.RestartWifiMessage>(this, RestartWifiError);

            Messenger.Default.Register<Slogan.Entity.newUIMessage.RestartComputerMessage>(this, RestartPCError);
        }

        /// <summary>
        /// Has the same effect as RestartWifiError: it resets the states to CONN_START, stops OAF
        /// advertising, and returns to the welcome view.
        /// </summary>
        private void RestartPCError(RestartComputerMessage obj)
        {
            Global.ConnedState = ConnState.CONN_START;
            ConstDefine.ConningState = ConnState.CONN_START;
            // StopOAFAdvertise runs on a background thread, so ShowWelcomMessage is sent without
            // waiting for it to finish.
            Thread StopOAFThread = new Thread(() =>
            {
                LoadDll.GetInstance().StopOAFAdvertise(true, 0);
            });
            StopOAFThread.IsBackground = true;
            StopOAFThread.Start();
            Messenger.Default.Send<ShowWelcomMessage>(new ShowWelcomMessage());
        }

        private void RestartWifiError(RestartWifiMessage obj)
        {
            Global.ConnedState = ConnState.CONN_START;
            ConstDefine.ConningState = ConnState.CONN_START;
            Thread StopOAFThread = new Thread(() =>
            {
                LoadDll.GetInstance().StopOAFAdvertise(true, 0);
            });
            StopOAFThread.IsBackground = true;
            StopOAFThread.Start();
            Messenger.Default.Send<ShowWelcomMessage>(new ShowWelcomMessage());
        }

        /// <summary>
        /// Creates the timer once and reuses it. A DispatcherTimer ticks on the UI thread, so
        /// StoryFillImage is set there; at 12 ms per frame, one 70-frame cycle takes at least 840
        /// ms.
        /// </summary>
        private void StratStoryBoard()
        {
            if (null == storytimer)
            {
                storytimer = new System.Windows.Threading.DispatcherTimer();
                storytimer.Interval = TimeSpan.FromMilliseconds(12);
                storytimer.Tick += storyTAct;
            }
            if (!storytimer.IsEnabled)
                storytimer.Start();
        }
        /// <summary>
        /// Loads the frame for index from the theme's packed resources; for index 7 the file name
        /// ends in 04.PC-Loading_007.png. A load failure is only written to the console and the
        /// index still advances, so a bad frame is skipped.
        /// </summary>
        private void storyTAct(object sender, EventArgs e)
        {
            try
            {
                BitmapImage tempbitmapimage = new BitmapImage();
                tempbitmapimage.BeginInit();
                tempbitmapimage.UriSource = new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Story/connecting/04.PC-Loading_" + index.ToString("D3") + ".png");
                tempbitmapimage.CacheOption = BitmapCacheOption.None;
                tempbitmapimage.EndInit();
                // Freeze makes the bitmap read-only and usable across threads.
                tempbitmapimage.Freeze();
                ImageBrush imgBru = new ImageBrush(tempbitmapimage);
                tempbitmapimage = null;
                StoryFillImage = imgBru;
                imgBru = null;
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
            index += 1;
            // After frame 69 the index wraps to 0, giving 70 frames per cycle.
            if (index > 69)
                index = 0;
        }
        /// <summary>
        /// Stops and drops the timer, so the next StratStoryBoard builds a fresh one.
        /// </summary>
        private void StopStoryBoard()
        {
            if (null != storytimer)
            {
                try
                {
                    storytimer.Stop();
                    storytimer = null;
                }
                catch (Exception ex) { }
            }
        }
        /// <summary>
        /// Only logs the phone image name and the peer device type; nothing is assigned to the
        /// view.
        /// </summary>
        private void SetImage()
        {
            string path = ConstDefine.GetPhoneImageNameByType();
            log.Debug("PhoneImagePic:" + path + "；type:" + ConstDefine.oafPeerDevType);
        }
        /// <summary>
        /// Left empty; all setup happens in Loaded.
        /// </summary>
        public override void InitView()
        {

        }
        /// <summary>
        /// 停止计时
        /// </summary>
        private void StopCalcDown()
        {
            // The null check covers an unload before any countdown was started.
            if (null != calcDownThread)
            {
                try
                {
                    calcDownThread.Abort();
                }
                catch { }
            }
        }

        /// <summary>
        /// 开始计时
        /// </summary>
        private void StartCallDown()
        {
            TimeOut = 21;
            // Decrements TimeOut once per second; from 21 the loop sleeps 21 times, so
            // CancelAction runs about 21 seconds after loading. Aborting the thread interrupts the
            // loop before CancelAction is reached.
            calcDownThread = new Thread(() =>
            {
                try
                {
                    while (TimeOut > 0)
                    {
                        Thread.Sleep(1000);
                        TimeOut--;
                    }
                    CancelAction();

                }
                catch
                { }

            });
            calcDownThread.IsBackground = true;
            calcDownThread.Start();
        }


        /// <summary>
        /// 取消动作
        /// </summary>
        private void CancelAction()
        {
            //失败回退，需要停止OAF
            Global.ConnedState = Commonlib.ConnState.CONN_START;
            ConstDefine.ConningState = Commonlib.ConnState.CONN_START;
            // The disconnect sequence runs on its own background thread; the calling countdown
            // thread goes straight on to ReportE004 without waiting for it.
            Thread StopOAFThread = new Thread(() =>
            {
                try
                {
                    LoadDll.GetInstance().StopOAFAdvertise(true, 0);
                    // Builds the command: msg_type cmd, category synergy, src_role pc, cmd_type
                    // synergy_disconnect with an empty body and the current timestamp.
                    CmdDevData body = new CmdDevData();
                    CmdDataJson sData = new CmdDataJson();
                    body.cmd_body = "";
                    body.cmd_type = "synergy_disconnect";
                    sData.msg_type = "cmd";
                    sData.msg_body = body;
                    sData.src_role = "pc";
                    sData.category = "synergy";
                    sData.timestamp = Commonlib.LANBETECMethod.GetTimeStamp();

                    string str = Commonlib.JsonHelper.SerializeObject(sData);
                    // If the WebSocket send fails, an error window is requested; if it succeeds,
                    // the thread waits one second and then broadcasts the network and peer
                    // disconnect messages.
                    bool bret = LoadDll.GetInstance().WebSocketSendMessage(str, str.Length, 1);
                    if (!bret)
                    {
                        Messenger.Default.Send<ShowErrorWinMessage>(new ShowErrorWinMessage());
                    }
                    else
                    {
                        Thread.Sleep(1000);
                        try
                        {
                            Messenger.Default.Send<DisconnectWithNetWrokMessage>(new DisconnectWithNetWrokMessage());
                            Messenger.Default.Send<DisconnectOAFPeerMessage>(new DisconnectOAFPeerMessage());                            
                        }
                        catch { }                        
                    }
                }
                catch { }
            });
            StopOAFThread.IsBackground = true;
            StopOAFThread.Start();
            // Runs on the countdown thread right after the disconnect thread starts.
            DataReportHelper.ReportE004();
        }




    }
}
