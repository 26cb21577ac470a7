/*
 * Shows a looping analysis animation while a worker thread runs two checks in turn, one on the
 * wireless driver and one on the operating-system version, then posts the combined result as a
 * ShowQuestionCheck message. Loaded starts the worker and the DispatcherTimer animation, and when
 * an OAF type is set it first stops the OAF advertise on a background thread. Unloaded clears the
 * result, aborts the worker and discards the timer. The failed checks build up as bits in
 * SumQuestion, which the worker writes and Unloaded clears.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.CommManager;
using Slogan.Entity.Message;
using SetUp.Models;
using System;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using Slogan.View.ViewControl;
using System.Windows.Threading;

namespace Slogan.View.NewViewControl
{
    /// <summary>
    /// NewConnectionFailChecking.xaml 的交互逻辑
    /// </summary>
    public partial class NewConnectionFailChecking : BaseControl
    {
        protected ILog log = LogManager.GetLogger(typeof(NewConnectionFailChecking));

        /// <summary>
        /// Frame timer for the animation. It is created when the view loads and set back to null on
        /// unload, so the next load builds and hooks a fresh one.
        /// </summary>
        DispatcherTimer storytimer;
        private Thread checkThread;

        /// <summary>
        /// Frame number to show next, from 0 to 69.
        /// </summary>
        int index = 0;
        /// <summary>
        /// Bit mask of failed checks: 1 means the wireless driver check failed and 2 means the OS
        /// version check failed. Both failing gives 3, and no failure gives 0.
        /// </summary>
        int SumQuestion = 0;
        public NewConnectionFailChecking()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(NewConnectionFailChecking_Loaded);
            this.Unloaded += NewConnectionFailChecking_Unloaded;
        }

        private void NewConnectionFailChecking_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the mask keeps a later run from inheriting bits from this one.
            SumQuestion = 0;
            StopThread();
            StopStoryBoard();
        }

        private void StopThread()
        {
            if (checkThread != null)
            {
                try
                {
                    // Abort ends the worker wherever it is, for example inside one of its 2.5 s
                    // sleeps, so no result message follows once the view is gone. Any exception
                    // from Abort is swallowed.
                    checkThread.Abort();
                }
                catch
                {

                }
            }
        }


        private void NewConnectionFailChecking_Loaded(object sender, RoutedEventArgs e)
        {

            // The stop call runs on a background thread so the Loaded handler does not wait for
            // it.
            if (ConstDefine.CurrentOafType > 0)
            {
                log.Debug("StopOAFAdvertise on error view");
                ///停止OAF
                Thread waitthread = new Thread(delegate ()
                {
                    LoadDll.GetInstance().StopOAFAdvertise(true);
                });
                waitthread.IsBackground = true;
                waitthread.Start();
            }

            StartCheckThread();
            SetPCImage();
        }

        private void SetPCImage()
        {
            StratStoryBoard();
        }

        #region 动画播放
        private void StratStoryBoard()
        {
            if (storytimer == null)
            {
                storytimer = new DispatcherTimer();
                // At 30 ms per frame this is about 33 frames a second, so one loop of 70 frames
                // takes about 2.1 s.
                storytimer.Interval = TimeSpan.FromMilliseconds(30);
                storytimer.Tick += storyTAct;
            }
            if (!storytimer.IsEnabled)
            {
                storytimer.Start();
            }
        }

        private void StopStoryBoard()
        {
            if (storytimer != null)
            {
                try
                {
                    storytimer.Stop();
                    // Setting the timer to null lets StratStoryBoard create and hook a new timer
                    // on the next load.
                    storytimer = null;
                }
                catch
                {

                }
            }
        }
        private void storyTAct(object sender, EventArgs e)
        {
            try
            {
                BitmapImage imgOK = new BitmapImage();
                imgOK.BeginInit();
                // D5 pads the frame number to five digits, so frame 7 loads analysising_00007.png.
                imgOK.UriSource = new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Story/FindingPro/analysising_" + index.ToString("D5") + ".png");
                imgOK.CacheOption = BitmapCacheOption.None;
                imgOK.EndInit();
                imgOK.Freeze();
                ImageBrush brush = new ImageBrush(imgOK);
                imgOK = null;
                CheckingImage.Fill = brush;
                brush = null;
            }
            catch (Exception e2)
            {
                // A frame that fails to load is only written to the console. The index still
                // advances, so the animation skips that frame.
                Console.WriteLine(e2.Message);
            }
            index++;
            // After frame 69 the index wraps to 0, so the animation repeats until the timer is
            // stopped.
            if (index > 69)
            {
                index = 0;
            }
        }
        #endregion 动画播放

        private void StartCheckThread()
        {
            // The worker runs both checks in order with a 2.5 s pause after each, so the result is
            // posted about 5 s after load. MvvmLight delivers a message on the sending thread, so
            // here it arrives on the worker thread.
            checkThread = new Thread(delegate ()
            {

                //检查无线网卡
                if (SetupVerCheckHelper.CheckWifiDriverOK() == false)
                {
                    // OR keeps any bit the other check has set: a driver failure followed by an OS
                    // failure gives 1|2 = 3.
                    SumQuestion |= 1;
                }
                Thread.Sleep(2500);

                //检查操作系统更新
                if (CheckOsOk() == false)
                {
                    SumQuestion |= 2;
                }
                Thread.Sleep(2500);

                //显示检查问题页面
                Messenger.Default.Send(new ShowQuestionCheck() { ErrorInfo = SumQuestion});
            });
            checkThread.IsBackground = true;
            checkThread.Start();
        }

        /// <summary>
        /// Queries WMI for Win32_OperatingSystem and returns false if any returned Version is below
        /// 10.0.18362. A null Version, an unparsable string or a failed query all leave the result
        /// true.
        /// </summary>
        private bool CheckOsOk()
        {
            bool isOK = true;
            ManagementObjectSearcher searcher;
            try
            {
                try
                {
                    string SqlString = "select * from win32_OperatingSystem";
                    SelectQuery sq = new SelectQuery(SqlString);

                    searcher = new ManagementObjectSearcher(sq);
                    foreach (ManagementObject os in searcher.Get())
                    {
                        if (os["Version"] != null)
                        {
                            Version ver = new Version(os["Version"].ToString());
                            Version cover = new Version(10, 0, 18362);
                            // For example, 6.1.7601 is lower and fails, 10.0.18362 is equal and
                            // passes, and 10.0.19041 passes.
                            if (cover > ver)
                            {
                                isOK = false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
            catch
            {

            }
            finally
            {
            }

            return isOK;
        }
        /// <summary>
        /// Fills the button and heading text from language keys and gives the heading OpenType
        /// weight 300.
        /// </summary>
        public override void InitView()
        {
            this.ButText.Text = LANBETECMethod.GetLanguageText("BUTTON_2");

            this.ConnectionFailText01.Text = LANBETECMethod.GetLanguageText("NewFail_QuestionCheck01");
            this.ConnectionFailText01.FontWeight = FontWeight.FromOpenTypeWeight(300);
        }

     

        private void ConnectionFail08_Click(object sender, RoutedEventArgs e)
        {
            // The button leaves this view by posting a request for the error window.
            Messenger.Default.Send(new Slogan.Entity.ConMessage.ShowErrorWinMessage());
        }
    }
}
