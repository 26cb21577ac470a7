/*
 * Runs a single-page variant of the welcome window. On load it fills the title and description
 * texts from the language resources, plays the first Lottie animation and subscribes to messenger
 * notifications for language changes, shutdown and re-showing. Its page buttons still change
 * CurrentPageNumber and restart the animation, but only page 0 has text, so other pages keep
 * showing the page-0 descriptions. Subscriptions end on Unloaded and the animation stops on
 * Closing, and the window is left either by opening NewHomeWindow or by shutting the application
 * down.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using LottieSharp.WPF;
using Slogan.CommManager;
using Slogan.Entity.OS13Message;
using Slogan.Utils;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Slogan.View.View_OS13._1
{
    [SetCornerForWindow("bdRoot", "16", IsEnabledCorner = false)]
    public partial class WelcomePage_EU : BaseWindow
    {
        #region PropertyNotifyChanged Start
        /// <summary>
        /// Each property stores its value and raises NotifyPropertyChanged with a name that must
        /// match the property exactly for XAML bindings to update.
        /// </summary>
        private string title_Text;
        public string Title_Text
        {
            get { return title_Text; }
            set
            {
                title_Text = value;
                NotifyPropertyChanged("Title_Text");
            }
        }

        private string description_1;
        public string Description_1
        {
            get { return description_1; }
            set
            {
                description_1 = value;
                NotifyPropertyChanged("Description_1");
                // Setting Description_1 also resizes TitleFontSize from the length of this text.
                SetTitleFontSize(description_1);
            }
        }

        private string description_2;
        public string Description_2
        {
            get { return description_2; }
            set
            {
                description_2 = value;
                NotifyPropertyChanged("Description_2");
            }
        }

        private string _OS130OSHARESTRING_0146;
        public string OS130OSHARESTRING_0146
        {
            get { return _OS130OSHARESTRING_0146; }
            set
            {
                _OS130OSHARESTRING_0146 = value;
                NotifyPropertyChanged("OS130OSHARESTRING_0146");
            }
        }

        /// <summary>
        /// Index of the page shown; StartStory picks an animation for 0 and 1, but LoadPageText
        /// fills text only for 0.
        /// </summary>
        private int currentPageNumber;
        public int CurrentPageNumber
        {
            get { return currentPageNumber; }
            set
            {
                currentPageNumber = value;
                NotifyPropertyChanged("CurrentPageNumber");
            }
        }

        private double titleFontSize;
        public double TitleFontSize
        {
            get { return titleFontSize; }
            set
            {
                titleFontSize = value;
                NotifyPropertyChanged("TitleFontSize");
            }
        }

        private void SetTitleFontSize(string title)
        {
            if (string.IsNullOrEmpty(title))
                return;

            // The size starts at 30 and drops 0.35 for each character beyond 20. A 30-character
            // text gives (30 - 20) * 0.35 = 3.5 and a size of 26.5, and any text of 20 characters
            // or fewer keeps 30. Null or empty text leaves the size unchanged.
            var r = (title.Length - 20) * 0.35;
            if (r < 0)
                r = 0;
            TitleFontSize = 30 - r;
        }
        #endregion PropertyNotifyChanged End

        /*********************************************************************/
        //生命周期
        /*********************************************************************/

        public WelcomePage_EU()
        {
            InitializeComponent();

            // Subscriptions made in Loaded are released in Unloaded, which ties them to the time
            // the window is loaded.
            this.Loaded += WelcomePage_Loaded;
            this.Unloaded += WelcomePage_Unloaded;
            Closing += WelcomePage_Closing;
        }

        private void WelcomePage_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Halts any playing animation as the window closes.
            StopStory();
        }

        /// <summary>
        /// String messages are matched by token, so ShutDown and ShowWelcomePage receive only
        /// messages sent with "AppShutDown" and "ShowWelcomePage".
        /// </summary>
        private void WelcomePage_Loaded(object sender, RoutedEventArgs e)
        {
            //设置文本
            Title_Text = Commonlib.LANBETECMethod.GetLanguageText(OS13OSHARESTRING.OS130OSHARESTRING_0142);
            OS130OSHARESTRING_0146 = Commonlib.LANBETECMethod.GetLanguageText(OS13OSHARESTRING.OS130OSHARESTRING_0146);

            //加载页面文字
            LoadPageText(0);
            //播放动画
            StartStory();

            //注册语言更改通知
            Messenger.Default.Register<NotifyLanguageChangedMessage>(this, message => LanguageChange(message));
            //关闭程序
            Messenger.Default.Register<string>(this, "AppShutDown", new Action<string>(ShutDown));
            //需要显示欢迎页面消息
            Messenger.Default.Register<string>(this, "ShowWelcomePage", new Action<string>(ShowWelcomePage));
        }

        private void WelcomePage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes every handler this window registered with the default messenger.
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// 加载页面文字
        /// </summary>
        /// <param name="pageNum"></param>
        private void LoadPageText(int pageNum)
        {
            //第一页
            if (pageNum == 0)
            {
                // Only page 0 has text here; for any other page number this method changes nothing
                // and the page-0 descriptions stay in place.
                Description_1 = string.Format(Commonlib.LANBETECMethod.GetLanguageText(OS13OSHARESTRING.OS130OSHARESTRING_0180), Commonlib.LANBETECMethod.GetLanguageText(OS13OSHARESTRING.OS130OSHARESTRING_0142));
                Description_2 = Commonlib.LANBETECMethod.GetLanguageText(OS13OSHARESTRING.OS130OSHARESTRING_0218);
            }
        }

        private void LanguageChange(NotifyLanguageChangedMessage param)
        {
            // 重设欢迎界面文本
            Title_Text = Commonlib.LANBETECMethod.GetLanguageText(OS13OSHARESTRING.OS130OSHARESTRING_0142);
            OS130OSHARESTRING_0146 = Commonlib.LANBETECMethod.GetLanguageText(OS13OSHARESTRING.OS130OSHARESTRING_0146);

            // Refreshes the description for the current page, which only changes the text while
            // the page is 0.
            LoadPageText(CurrentPageNumber);
        }

        private void Btn_Min_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //结束掉细节进程
                var app = global::System.Windows.Application.Current as App;
                // The cleanup calls run before Shutdown; an exception in any of them skips the
                // rest, and the empty catch ends the handler.
                app.KillAllProcess();

                LoadDll.GetInstance().UnRegisterCallBack4Log();

                Application.Current.Shutdown();

                // Environment.Exit on a pool thread ends the process with code 0 even if threads
                // are still running after Shutdown.
                Task.Run(() =>
                {
                    Environment.Exit(0);
                });
            }
            catch (Exception)
            {

            }
        }

        private void MouseLeftButtonDown_SetFlag(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }

        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging needs both the press flag for this sender and a held left button; leaving
            // the border clears the flag so a drag cannot resume on re-entry.
            if (IsDownKey(sender) && e.LeftButton == MouseButtonState.Pressed)
            {
                try
                {
                    DragMove();
                }
                catch (Exception)
                {
                }
            }
        }

        private void Btn_PreviousPage_Click(object sender, RoutedEventArgs e)
        {
            // The page number changes before the reload because StartStory chooses its animation
            // from the current page.
            CurrentPageNumber--;
            LoadPageText(CurrentPageNumber);
            StartStory();
        }

        private void Btn_LastPage_Click(object sender, RoutedEventArgs e)
        {
            CurrentPageNumber++;
            LoadPageText(CurrentPageNumber);
            StartStory();
        }

        private void Btn_StartUse_Click(object sender, RoutedEventArgs e)
        {
            // The home window opens before this one closes, so another window is already open when
            // this one goes away.
            NewHomeWindow spliteWindow = new NewHomeWindow();
            spliteWindow.Show();

            this.Close();
        }


        /*********************************************************************/
        //注册消息回调
        /*********************************************************************/
        private void ShutDown(string param = null)
        {
            //关闭窗口
            this.Close();
        }

        private void ShowWelcomePage(string param = null)
        {
            try
            {
                // Restores a minimized window before Activate so that activation also brings it
                // into view.
                if (WindowState == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Normal;
                }
                this.Activate();

            }
            catch (System.Exception ex)
            {
            }
        }

        /*********************************************************************/
        //播放动画
        /*********************************************************************/

        private void StartStory()
        {
            try
            {
                // The current animation stops before FileName is changed. Page 1 switches to the
                // second animation while its text stays as on page 0, and other pages replay the
                // last loaded file.
                if (la_Story.IsPlaying)
                    la_Story.StopAnimation();

                if (currentPageNumber == 0)
                    la_Story.FileName = AppDomain.CurrentDomain.BaseDirectory + @"\Static\res\JsonStory\welcome_1.json";
                else if (1 == currentPageNumber)
                    la_Story.FileName = AppDomain.CurrentDomain.BaseDirectory + @"\Static\res\JsonStory\welcome_2.json";

                la_Story.PlayAnimation();
            }
            catch (Exception ex)
            {
            }
        }

        private void StopStory()
        {
            try
            {
                // Stops playback only when an animation is running.
                if (la_Story.IsPlaying)
                    la_Story.StopAnimation();
            }
            catch (Exception ex)
            {
            }
        }
    }
}
