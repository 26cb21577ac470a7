/*
 * Animates a loading indicator by putting numbered PNG frames, one after another, into a
 * rectangle's fill on a 25 ms dispatcher timer, and shows a localized tip. The timer is created
 * and started on Loaded and stopped and discarded on Unloaded. The frame counter is kept across
 * reloads.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Timers;
using Commonlib;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// LoadingUC.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingUC : BaseControl
    {
        /// <summary>
        /// 变更动画定时器，只是为了用来做动画
        /// </summary>
        DispatcherTimer animationTimer;
        /// <summary>
        /// Zero-based frame counter. The frame file number is index + 1, padded to two digits.
        /// </summary>
        int index = 0;
        public LoadingUC()
        {
            this.InitializeComponent();
            this.Loaded += LoadingUC_Loaded;
            this.Unloaded += LoadingUC_Unloaded;
        }

        public override void InitView()
        {
            TipText.Text = LANBETECMethod.GetLanguageText("NETWORK_DEVICE_REBOOTINT_TIP");
        }

        private void LoadingUC_Unloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void LoadingUC_Loaded(object sender, RoutedEventArgs e)
        {
            // Stop sets the timer to null on unload, so a later load builds a new one here.
            // ContextIdle priority lets ticks wait behind layout and input work.
            if (animationTimer == null)
            {
                animationTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, this.Dispatcher);
                animationTimer.Interval = new TimeSpan(0, 0, 0, 0, 25);
            }
            Start();
        }

        private void Start()
        {
            // The handler is attached here and detached in Stop, so each timer carries one handler
            // across load and unload cycles.
            animationTimer.Tick += HandleAnimationTick;
            animationTimer.Start();
        }

        private void Stop()
        {
            animationTimer.Stop();
            animationTimer.Tick -= HandleAnimationTick;
            animationTimer = null;
        }

        private void HandleAnimationTick(object sender, EventArgs e)
        {
            try
            {
                BitmapImage m_bitmap = new BitmapImage();
                m_bitmap.BeginInit();
                // The frame path depends on the theme name. For example, index 0 loads
                // loading01.png and index 37 loads loading38.png.
                m_bitmap.UriSource = new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Story/loadingblack/loading" + (index + 1).ToString("D2") + ".png");
                m_bitmap.CacheOption = BitmapCacheOption.None;
                m_bitmap.EndInit();
                // Freezing makes the bitmap read-only before the brush uses it.
                m_bitmap.Freeze();
                ImageBrush match = new ImageBrush(m_bitmap);
                m_bitmap = null;
                //把设置好的画刷赋值给矩形，当做背景
                StoryTarget.Fill = match;
                match = null;
            }
            catch (Exception ex)
            {
                // A missing or unreadable frame is only written to the console, and the counter
                // still advances.
                Console.WriteLine(ex.Message);
            }
            index++;
            // After index 37, the 38th frame, the counter goes back to 0, so the animation loops
            // to loading01.
            if (index > 37)
            {
                index = 0;
            }
        }

    }
}
