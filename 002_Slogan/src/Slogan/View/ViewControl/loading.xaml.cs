/*
 * Runs a frame-by-frame loading animation by swapping an image brush on a 25 ms DispatcherTimer.
 * Loaded creates the timer on first use and calls Start, and Unloaded calls Stop. Start and Stop
 * attach and detach the tick handler, so they must stay paired. Each tick loads the next numbered
 * PNG from the theme and fills StoryTarget with it. InitView sets the tip text from a language
 * key.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Commonlib;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// Loading.xaml 的交互逻辑
    /// </summary>
    public partial class Loading : BaseControl
    {
        public Loading()
        {
            InitializeComponent();

            Loaded += LoadingUC_Loaded;
            Unloaded += LoadingUC_Unloaded;
        }

        /// <summary>
        /// 可见性
        /// </summary>
        private Visibility isTipTextVisiable;
        public Visibility IsTipTextVisiable
        {
            get { return isTipTextVisiable; }
            set { isTipTextVisiable = value; NotifyPropertyChanged("IsTipTextVisiable"); }
        }

        /// <summary>
        /// 背景色
        /// </summary>
        private Brush borderBackground;
        public Brush BorderBackground
        {
            get { return borderBackground; }
            set { borderBackground = value; NotifyPropertyChanged("BorderBackground"); }
        }

        #region

        public override void InitView()
        {
            TipText.Text = LANBETECMethod.GetLanguageText("OS1310Loading_0005");
        }

        #endregion 

        #region 事件


        /// <summary>
        /// Current frame index, which cycles from 0 to 37 and maps to the files loading01 to
        /// loading38.
        /// </summary>
        private int index = 0;

        // 定时器
        private DispatcherTimer animationTimer;

        void LoadingUC_Unloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        void LoadingUC_Loaded(object sender, RoutedEventArgs e)
        {
            if (animationTimer == null)
            {
                // Created only once, at ContextIdle priority so that frames are drawn after more
                // urgent dispatcher work, and reused across later loads.
                animationTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, Dispatcher);
                animationTimer.Interval = new TimeSpan(0, 0, 0, 0, 25);
            }
            Start();
        }

        public void Start()
        {
            // Each call adds another Tick subscription, so calling Start twice without a Stop in
            // between would advance two frames per tick.
            animationTimer.Tick += HandleAnimationTick;
            animationTimer.Start();
        }

        public void Stop()
        {
            animationTimer.Stop();
            animationTimer.Tick -= HandleAnimationTick;
        }

        private void HandleAnimationTick(object sender, System.EventArgs e)
        {
            try
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // Uses index plus one with two digits. For example, index 0 gives loading01.png
                // and index 37 gives loading38.png.
                bitmapImage.UriSource = new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Story/loadingblack/loading" + (index + 1).ToString("D2") + ".png");
                bitmapImage.CacheOption = BitmapCacheOption.None;
                bitmapImage.EndInit();
                // Freezing makes the loaded image read-only before it is wrapped in the brush.
                bitmapImage.Freeze();
                ImageBrush imageBrush = new ImageBrush(bitmapImage);
                bitmapImage = null;
                StoryTarget.Fill = imageBrush;
                imageBrush = null;
            }
            catch (Exception ex)
            {
                // A failed frame is only printed to the console. The index still advances, so the
                // animation moves on to the next file.
                Console.WriteLine(ex.Message);
            }

            index++;
            // After frame 37 the index wraps back to 0, so the 38 frames repeat in order.
            if (index > 37)
            {
                index = 0;
            }
        }

        #endregion
    }
}
