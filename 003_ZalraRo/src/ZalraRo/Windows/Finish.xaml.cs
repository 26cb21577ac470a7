/*
 * Completion window of the installer. The constructor loads localized texts, makes five report
 * calls and hooks Loaded, which starts a 30 ms dispatcher timer that plays a numbered PNG frame
 * sequence in DoneImage. The start button hides the window, reads the install location from the
 * local-machine uninstall registry key, opens the installed executable through explorer and exits
 * the process after the launch or on failure. The other handlers minimize the window, exit the
 * process, drag the window and swap the close and minimize images.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SetUp;
using Slogan;
using Commonlib;

namespace ZalraRo.Windows
{
    /// <summary>
    /// Finish.xaml 的交互逻辑
    /// </summary>
    [Slogan.View.SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false, IsIgnoreGlobalEnable = false)]
    public partial class Finish : BaseWindow
    {
        private string ExeName;
        private string NewExeName;
        public Finish()
        {
            InitializeComponent();
            // The localized start-button text is kept in the TextBlock_9 property and also copied
            // straight into startnow.
            TextBlock_9=Commonlib.LANBETECMethod.GetLanguageText("TextBlock_9");
            startnow.Text = TextBlock_9;
            DataReportHelper.ReportA001("");
            DataReportHelper.ReportA003("");
            DataReportHelper.ReportA004("");
            DataReportHelper.ReportA005("");
            DataReportHelper.ReportA006("");
            ExeName = Commonlib.LANBETECMethod.GetLanguageText("ExeName");
            NewExeName = Commonlib.LANBETECMethod.GetLanguageText("ExeName_NEW");
            DoneText.Text = Commonlib.LANBETECMethod.GetLanguageText("NEW_LABEL_TEXT_002");
            // OpenType weight 300 is the Light weight.
            DoneText.FontWeight = FontWeight.FromOpenTypeWeight(300);
            // The window title comes from the ExeName_NEW localized text.
            Title = NewExeName;
            this.Loaded += Finish_Loaded;
            
        }

        private void Finish_Loaded(object sender, RoutedEventArgs e)
        {
            SetPCImage();
        }

        private void SetPCImage()
        {
            StratStoryBoard();
        }

        private DispatcherTimer storytimer;
        private void StratStoryBoard()
        {
            // The timer is created only once, so a later call restarts it without attaching
            // storyTAct a second time.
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
        /// <summary>
        /// Number of the next frame to show, starting at 0.
        /// </summary>
        private int index = 0;
        private void storyTAct(object sender, EventArgs e)
        {
            try
            {
                var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.BeginInit();
                // D5 pads the frame number to five digits, so index 7 loads
                // installFinished_00007.png.
                bitmap.UriSource = new Uri(@"pack://application:,,,/Source/imgs/Done/installFinished_" + index.ToString("D5") + ".png");
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.None;
                bitmap.EndInit();

                // Freezing makes the bitmap immutable before it is wrapped in the brush.
                bitmap.Freeze();
                var ib = new ImageBrush(bitmap);
                bitmap = null;

                this.DoneImage.Fill = ib;
                ib = null;

            }
            catch (Exception ex)
            {
                // A frame that fails to load is logged and skipped, and index still advances so
                // the animation keeps going.
                Console.WriteLine(ex.Message);
            }
            index++;
            // Frames 0 through 44 are shown, which is 45 ticks or about 1.35 s. The tick that
            // shows frame 44 raises index to 45 and stops the timer.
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


        /// <summary>
        /// 开始使用按钮
        /// </summary>
        public string TextBlock_9 { get; set; }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden before the registry read and the launch.
            this.Visibility = Visibility.Hidden;
            ShowInTaskbar = false;
            try
            {
                RegDomain domain = RegDomain.LocalMachine;
                // The key is built from ConstDefine.ExeName, not from the localized ExeName field.
                string subKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + ConstDefine.ExeName + @"\";
                var reg = new Register();
                reg.SubKey = subKey;
                reg.Domain = domain;
                // If the value is missing, ToString throws, and the outer catch exits the process.
                string mInstaller = reg.ReadRegeditKey("InstallLocation").ToString();
                if (!string.IsNullOrEmpty(mInstaller))
                {
                    // Adds a trailing separator, so "C:\App" becomes "C:\App\PC Connect.exe".
                    if (!mInstaller.EndsWith(@"\"))
                    {
                        mInstaller += @"\";
                    }
                    string path = mInstaller + "PC Connect.exe";
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = "explorer";
                    // The quotes keep a path that contains spaces together as one argument to
                    // explorer.
                    psi.Arguments = "\"" + path + "\"";
                    psi.WorkingDirectory = mInstaller;
                    try
                    {
                        Process.Start(psi);
                        // The process exits whether or not Process.Start throws.
                        Environment.Exit(0);
                    }
                    catch
                    {
                        Environment.Exit(0);
                    }
                }
            }
            catch 
            {
                Environment.Exit(0);
            }

        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Image_MouseLeftButtonUp2(object sender, MouseButtonEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
            ShowInTaskbar = false;
            // Exit runs on a new thread after the window is hidden, and the whole process still
            // ends.
            new Thread(delegate ()
            {
                Environment.Exit(0);
            }).Start();
        }


        private void Window_MouseMove(object sender, MouseEventArgs e)
        {

            // Moves below the window height are ignored. DragMove is called only while the left
            // button is down, because it throws otherwise.
            if (e.GetPosition(this).Y > (int)this.Height) return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void closeDownChange(object sender, MouseEventArgs e)
        {
            // Shows the highlighted close image, and closeLeveChange restores the normal one.
            imgClose.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Source/imgs/close_on.png"));
        }
        private void closeLeveChange(object sender, MouseEventArgs e)
        {
            imgClose.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Source/imgs/close.png"));
        }
        private void closeDownChange1(object sender, MouseEventArgs e)
        {
            // Same image swap for the minimize button, between min_on.png and min.png.
            imgMix.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Source/imgs/min_on.png"));
        }
        private void closeLeveChange1(object sender, MouseEventArgs e)
        {
            imgMix.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Source/imgs/min.png"));
        }
    }
}
