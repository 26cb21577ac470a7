/*
 * Shows a localized loading message beside a video. InitView sets the bindable text and points the
 * media element at a video file under the application's base folder, and the play handler restarts
 * that video 300 ms in.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Commonlib;
using System.Timers;

namespace Slogan.View.ViewControl
{
	/// <summary>
	/// LoadMessageBox.xaml 的交互逻辑
	/// </summary>
	public partial class LoadMessageBox : BaseControl
	{
        string _messageLoadding;
        public string messageLoading
        {
            get { return _messageLoadding; }
            // Raising the change notification lets bound elements refresh when the localized text
            // is assigned.
            set { _messageLoadding = value; NotifyPropertyChanged("messageLoading"); }
        }
        public LoadMessageBox()
		{
			this.InitializeComponent();
            this.InitView();
        }
        public override void InitView()
        {
            try
            {
                // The path is built from the process base directory, so the video must sit under
                // Static\res\images beside the executable. Any failure here is swallowed, which
                // can leave the text or the source unset.
                messageLoading = LANBETECMethod.GetLanguageText("Message_Loading"); string Path = AppDomain.CurrentDomain.BaseDirectory + "\\Static\\res\\images\\MessageLoading.mp4";
                LoadMessage.Source = new Uri(Path);
            }
            catch
            {
            }
        }

        private void MediaPlay_Play(object sender, RoutedEventArgs e)
        {
            try
            {
                // The position is moved to 300 ms before manual mode is set and Play is called, so
                // playback restarts a little past the start of the clip.
                LoadMessage.Position = new TimeSpan(0, 0, 0, 0, 300);
                LoadMessage.LoadedBehavior = MediaState.Manual;
                LoadMessage.Play();
            }
            catch
            {
            }
        }
    }
}
