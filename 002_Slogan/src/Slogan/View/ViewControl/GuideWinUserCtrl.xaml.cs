/*
 * Shows a guide panel that plays a looping, language-specific video with a heading and a button.
 * The constructor wires the handlers and calls InitView, which sets the texts, loads and plays the
 * video, and copies the texts onto the button and the heading. When the video ends it restarts one
 * second in. Pressing the button sends EndingDialogShowMessage, and unloading stops playback.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Entity.Message;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// GuideWinUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class GuideWinUserCtrl : BaseControl
    {
        private ILog log = LogManager.GetLogger(typeof(GuideWinUserCtrl));

        public GuideWinUserCtrl()
        {
            InitializeComponent();

            this.Loaded += GuideWinUserCtrl_Loaded;
            this.Unloaded+=GuideWinUserCtrl_Unloaded;

            // Registered for MouseDownEvent with handledEventsToo set to true, so a press of any
            // mouse button fires the handler, even when the button has already handled the press
            // itself.
            BtnName.AddHandler(UIElement.MouseDownEvent, new RoutedEventHandler(Button_MouseLeftButtonUp), true);
            InitView();
        }

        private void GuideWinUserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Any exception from stopping the media element is swallowed, so unloading always
            // completes.
            try
            {
                im.Stop();
            }
            catch
            {

            }
        }

        private void GuideWinUserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private string _TextTopInfo;
        public string TextTopInfo
        {
            get { return _TextTopInfo; }
            set { _TextTopInfo = value; NotifyPropertyChanged("TextTopInfo"); }
        }

        private string _TextInfo;
        public string TextInfo
        {
            get { return _TextInfo; }
            set { _TextInfo = value; NotifyPropertyChanged("TextInfo"); }
        }


        #region 接口实现

        public override void InitView()
        {
            try
            {
                // The video path is the base directory plus Static\res\images\ plus the current
                // language picture name and .mp4. If setting the Uri fails, the error is caught
                // and the rest of InitView still runs.
                string MeidiaPath = Thread.GetDomain().BaseDirectory + @"Static\res\images\" + SystemInfoes.GetCurrentLanguageForPic() + ".mp4";
                this.TextInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                this.TextTopInfo = LANBETECMethod.GetLanguageText("DIALOG_SHOW_FILE_TRAN");
                try
                {
                    im.Source = new Uri(MeidiaPath);
                }
                catch
                {

                }
                // The loop handler is attached each time InitView runs; here InitView is called
                // only from the constructor.
                im.MediaEnded += Im_MediaEnded;
                im.Play();
                this.BtnName.Content = this.TextInfo;
                this.TopInfo.Text = this.TextTopInfo;
            }
            catch
            {

            }
        }

        #endregion

        private void Im_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Seeks to one second rather than zero, so every replay after the first skips the
            // opening second.
            im.Position = new TimeSpan(0, 0, 0, 1);
            im.Play();
        }


        #region 按钮事件点击

        private void Button_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<EndingDialogShowMessage>(new EndingDialogShowMessage());
        }

        #endregion
    }
}
