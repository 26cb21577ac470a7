/*
 * Displays the connection-failure screen and routes the user's choice of next step through
 * Messenger. On load it stops any active advertising on a background thread when CurrentOafType is
 * positive. It then plays a 45-frame failure animation once. The texts come from language keys in
 * InitView. The QR-code entry uses the base class's press tag, so it only triggers when the press
 * and the release both happen on that panel. GotoQrCode shows a wait cursor and sends
 * ShowQRMessage 400 ms later. The other buttons send new-device, failed-checking, welcome or
 * help-dialog messages.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Commonlib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.newUIMessage;
using Slogan.Entity.Message;
using log4net;
using Slogan.CommManager;

namespace Slogan.View.NewViewControl
{
    public partial class NewConnectionFailCheck : ViewControl.BaseControl
    {
        protected ILog log = log4net.LogManager.GetLogger(typeof(NewConnectionFailCheck));
        /// <summary>
        /// Created lazily by StratStoryBoard, stopped after the last frame, and set to null on
        /// unload.
        /// </summary>
        DispatcherTimer storytimer = null;
        public NewConnectionFailCheck()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(WelcomeUC_Loaded);
            this.Unloaded += new RoutedEventHandler(WelcomeUC_Unloaded);
        }

        private void WelcomeUC_Unloaded(object sender, RoutedEventArgs e)
        {
            StopStoryBoard();
        }
        private void WelcomeUC_Loaded(object sender, RoutedEventArgs e)
        {
            // Stops advertising only when CurrentOafType is positive; the call runs on its own
            // thread and its timeout argument is 0.
            if (ConstDefine.CurrentOafType > 0)
            {
                log.Debug(string.Format("StopOAFAdvertise on error view"));
                Thread calcThread = new Thread(new ThreadStart(() =>
                {
                    LoadDll.GetInstance().StopOAFAdvertise(true, 0);
                }));
                calcThread.IsBackground = true;
                calcThread.Start();
            }
            SetPCImage();
        }

        private void SetPCImage()
        {
            StratStoryBoard();
        }

        /// <summary>
        /// Creates the timer only on first use and starts it only when it is not running, so a
        /// second call does not double the tick rate.
        /// </summary>
        private void StratStoryBoard()
        {
            if (storytimer == null )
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
        /// Nulls the timer so a later load builds a new one; index is not reset here.
        /// </summary>
        private void StopStoryBoard()
        {
            if (storytimer != null)
            {
                try {
                    storytimer.Stop();
                    storytimer = null;
                } catch {}
            }
        }

        /// <summary>
        /// Frame number formatted with five digits, so 12 becomes "00012" in the file name.
        /// </summary>
        int index = 0;
        /// <summary>
        /// Plays frames 0 to 44 once at 30 ms each, about 1.35 s. Load errors are written to the
        /// console and the frame is skipped.
        /// </summary>
        private void storyTAct(object sender, EventArgs e)
        {
            try
            {

                BitmapImage myImg = new BitmapImage();
                myImg.BeginInit();
                myImg.UriSource = new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Story/ConnectFail/connectFailed_" + index.ToString("D5") + ".png");
                myImg.CacheOption = BitmapCacheOption.None;
                myImg.EndInit();
                myImg.Freeze();
                ImageBrush m = new ImageBrush(myImg);
                myImg = null;
                ErrorImage.Fill = m;
                m = null;
            }
            catch (Exception cx)
            {
                Console.WriteLine(cx.Message);
            }
            index++;
            // After frame 44, index is 45 and the timer stops without being nulled, so the last
            // frame stays shown.
            if (index > 44)
            {
                try {
                    storytimer.Stop();
                   
                } catch {}
            }
        }


        /// <summary>
        /// Fills every label from language keys, then logs at error level each time the view is
        /// initialised.
        /// </summary>
        public override void InitView()
        {
            this.QREntry.Text = LANBETECMethod.GetLanguageText("QCODE_CON_TEXT");
            ConnectionFail10_1.Text= LANBETECMethod.GetLanguageText("NewFali_ConnectionCheck01");
            ConnectionFail10_2.Text = LANBETECMethod.GetLanguageText("NewFail_ConnectionCheck03");
            ConnectionFailText01.Text = LANBETECMethod.GetLanguageText("New_ConnectionFail_01");
            ConnectionFailText03_PART1.Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0066");
            ConnectionFailText03_PART2.Text = LANBETECMethod.GetLanguageText("OS140_0004");
            ButText.Text= LANBETECMethod.GetLanguageText("New_ConnectionFail_08");
            txtBack.Text= LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0197");
            log.Error("load connectionfail view ... ");
        }

        private void ConnectionFail08_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<ShowNewDeviceMessage>(new ShowNewDeviceMessage());

        }
        /// <summary>
        /// Removes any shadow; SetOnBorder adds one back.
        /// </summary>
        public void SetDefaultBorder(Border ContentBorder)
        {
            ContentBorder.Effect = null;
            return;
        }

        /// <summary>
        /// A black shadow at 30% opacity with blur 14 and a depth of -10.
        /// </summary>
        public void SetOnBorder(Border ContentBorder)
        {
            ContentBorder.Effect = new System.Windows.Media.Effects.DropShadowEffect()
            {
                ShadowDepth = -10,
                BlurRadius = 14,
                Opacity = 0.3,
                Color = Colors.Black
            };
            return;
        }

        /// <summary>
        /// 设置按下的元素的Tag，表示按下了该控件
        /// </summary>
        /// <param name="sender">按下的控件</param>
        private void Text_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SetDownEventTag(sender, true);
        }

        /// <summary>
        /// Swaps in the hover style and hover QR image; MouseLeave restores both.
        /// </summary>
        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            this.QREntry.Style = this.TryFindResource("TBBlack88") as Style;
            this.QRImage.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/QRCode2.png"));
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            this.QREntry.Style = this.TryFindResource("TBBlack55") as Style;
            this.QRImage.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/QR.png"));
            // Clearing the press tag on leave means a press that drags off the panel and is
            // released elsewhere does not open the QR view.
            this.SetDownEventTag(sender, false);
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SetDownEventTag(sender, true);
        }
        /// <summary>
        /// Opens the QR view only if IsDownKey reports that the press started on this same element.
        /// </summary>
        private void StackPanel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender))
            {
                GotoQrCode();
            }
        }

        /// <summary>
        /// Stops advertising (false, 0) on a background thread and shows the wait cursor. A second
        /// thread sends ShowQRMessage after 400 ms, so the UI thread is not blocked and the cursor
        /// changes first. The report call runs right away on the UI thread.
        /// </summary>
        private void GotoQrCode()
        {
            Thread calcThread = new Thread(new ThreadStart(() =>
            {
                LoadDll.GetInstance().StopOAFAdvertise(false, 0);
            }));
            calcThread.IsBackground = true;
            calcThread.Start();
            Messenger.Default.Send(new ShowCursorMessage() { TaregCursor = Cursors.Wait });
            Thread newThread1 = new Thread(new ThreadStart(() =>
            {
                Thread.Sleep(400);
                // Sent from the background thread; MvvmLight's Messenger calls recipients on the
                // sending thread.
                Messenger.Default.Send(new ShowQRMessage());
            }));
            newThread1.IsBackground = true;
            newThread1.Start();
            DataReportHelper.ReportE012();
        }

        private void ConnectionFail10_2_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Messenger.Default.Send<ShowFailedCheckingMessage>(new ShowFailedCheckingMessage() { });
        }

        /// <summary>
        /// Clears the press tag so leaving the link cancels a pending click.
        /// </summary>
        private void ConnectionFail10_2_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }

        private void ConnectionFail07_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<ShowWelcomMessage>(new ShowWelcomMessage());
        }

        /// <summary>
        /// Sent with the token nameof(ShowDialogMsg), so only recipients registered with that same
        /// token receive it; the message ID is logged first.
        /// </summary>
        private void BtnCommonQuestion_Click(object sender, RoutedEventArgs e)
        {
            ShowDialogMsg msg = new ShowDialogMsg("HelpFeedback", 1);
            log.Debug($"send {nameof(ShowDialogMsg)}, MsgID:[{msg?.MessageID}]");
            Messenger.Default.Send(msg, nameof(ShowDialogMsg));
        }
    }
}
