/*
 * Shows the no-problem result screen. A 45-frame animation plays once on a DispatcherTimer, the
 * texts are localized, and a QR-code entry changes its look on hover and opens the QR view when
 * clicked. A click counts only if the left button goes down on the entry and comes back up there
 * without the pointer leaving, which is tracked with SetDownEventTag and IsDownKey. Opening the QR
 * view stops the OAF advertise on a background thread, shows a wait cursor, and has another
 * background thread post ShowQRMessage 400 ms later.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager;
using Slogan.Entity.newUIMessage;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Slogan.View.ViewControl;
using System.Threading;

namespace Slogan.View.NewViewControl
{
    /// <summary>
    /// NewConnectionFailOK.xaml 的交互逻辑
    /// </summary>
    public partial class NewConnectionFailOK : BaseControl
    {
        /// <summary>
        /// Frame timer for the animation. It is created on first load, stopped after the last
        /// frame, and set to null on unload.
        /// </summary>
        DispatcherTimer storytimer;

        /// <summary>
        /// Frame number to show next, counted up from 0.
        /// </summary>
        int index = 0;

        public NewConnectionFailOK()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(NewConnectionFailOK_Loaded);
            this.Unloaded += NewConnectionFailOK_Unloaded;
        }

        private void NewConnectionFailOK_Unloaded(object sender, RoutedEventArgs e)
        {
            StopStoryBoard();
        }

        private void NewConnectionFailOK_Loaded(object sender, RoutedEventArgs e)
        {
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
                // D5 pads the frame number to five digits, so frame 12 loads noProblem_00012.png.
                imgOK.UriSource = new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Story/NoPro/noProblem_" + index.ToString("D5") + ".png");
                imgOK.CacheOption = BitmapCacheOption.None;
                imgOK.EndInit();
                imgOK.Freeze();
                ImageBrush brush = new ImageBrush(imgOK);
                imgOK = null;
                ErrorImage.Fill = brush;
                brush = null;
            }
            catch (Exception e2)
            {
                // A frame that fails to load is only written to the console, and the index still
                // advances.
                Console.WriteLine(e2.Message);
            }
            index++;
            // After frame 44 the index reaches 45 and the timer stops, so the 45 frames play once
            // in about 1.35 s and the last frame stays on screen.
            if (index > 44)
            {
                try
                {
                    storytimer.Stop();
                }
                catch
                {

                }
            }
        }
        #endregion 动画播放

        /// <summary>
        /// For Simplified Chinese the two parts of the second text line are joined directly. Every
        /// other language gets a space between them.
        /// </summary>
        public override void InitView()
        {
            this.ButText.Text = LANBETECMethod.GetLanguageText("CBUC_BREAK_BTN");
            this.QREntry.Text = LANBETECMethod.GetLanguageText("QCODE_CON_TEXT");
            this.ConnectionFailText01.Text = LANBETECMethod.GetLanguageText("NewFail_QuestionCheck03");
            string CurrentLanguage = SystemInfoes.GetCurrentLanguage();
            if (CurrentLanguage == "SimplifiedChinese")
            {
                this.ConnectionFailText02.Text = LANBETECMethod.GetLanguageText("New_ConnectionFail_10") + LANBETECMethod.GetLanguageText("NewFail_ConnectionCheck02");
            }
            else
            {
                this.ConnectionFailText02.Text = LANBETECMethod.GetLanguageText("New_ConnectionFail_10")+" " + LANBETECMethod.GetLanguageText("NewFail_ConnectionCheck02");
            }
        }

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover swaps the entry text to style TBBlack88 and the image to QRCode2.png.
            // MouseLeave swaps both back.
            this.QREntry.Style = this.TryFindResource("TBBlack88") as System.Windows.Style;
            this.QRImage.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/QRCode2.png", UriKind.RelativeOrAbsolute));

        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            this.QREntry.Style = this.TryFindResource("TBBlack55") as System.Windows.Style;
            this.QRImage.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/QR.png", UriKind.RelativeOrAbsolute));
            // Leaving clears the pressed mark, so pressing on the entry, moving out and releasing
            // does not open the QR view.
            SetDownEventTag(sender, false);
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks a press on this element. The release handler opens the QR view only while this
            // mark is still set.
            SetDownEventTag(sender, true);
        }

        private void StackPanel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender))
            {
                GotoQrCode();
            }

        }

        /// <summary>
        /// The click handler returns at once: the advertise stop and the delayed QR request each
        /// run on their own background thread, and only the cursor message and the report run on
        /// the calling thread.
        /// </summary>
        private void GotoQrCode()
        {
            Thread waitthread = new Thread(delegate ()
            {
                // This view passes false here, while the checking view passes true.
                LoadDll.GetInstance().StopOAFAdvertise(false);
            });
            waitthread.IsBackground = true;
            waitthread.Start();

            Messenger.Default.Send(new ShowCursorMessage() { TaregCursor = System.Windows.Input.Cursors.Wait });
            Thread towlinkthread = new Thread(delegate ()
            {
                // ShowQRMessage is posted 400 ms after the wait-cursor message, from this
                // background thread.
                Thread.Sleep(400);
                Messenger.Default.Send(new ShowQRMessage() { });
            });
            towlinkthread.IsBackground = true;
            towlinkthread.Start();
            // The report is made right away, without waiting for the QR message.
            DataReportHelper.ReportE012();
        }

        private void ConnectionFail08_Click(object sender, RoutedEventArgs e)
        {
            // The button posts a request for the new-device view.
            Messenger.Default.Send(new ShowNewDeviceMessage() { });
        }
    }
}
