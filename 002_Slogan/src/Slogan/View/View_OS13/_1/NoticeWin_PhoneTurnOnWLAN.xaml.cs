/*
 * Shows an information notice with a single confirm button and no result for the caller. On Loaded
 * it displays itself through NoticeManager and subscribes to "CloseNoticeMsg". The confirm button
 * and matching broadcasts both lead to CloseWindow, which closes the window through NoticeManager.
 * The subscription is removed on Unloaded.
 */
using log4net;
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using Commonlib;
using Slogan.Entity.Message;
using GalaSoft.MvvmLight.Messaging;

namespace Slogan.View.View_OS13._1
{
	[SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
	/// <summary>
	/// NoticeWin_PhoneTurnOnWLAN.xaml 的交互逻辑
	/// </summary>
	public partial class NoticeWin_PhoneTurnOnWLAN : BaseWindow
	{
		private ILog log = LogManager.GetLogger(typeof(NoticeWin_PhoneTurnOnWLAN));
		
		/// <summary>
		/// Kept but never read here: this window returns no result and signals nothing.
		/// </summary>
		private ShowNoticeMsg noticeParam = null;

		private String content_Text;
		public String Content_Text
		{
			get
			{
				return content_Text;
			}
			set
			{
				content_Text = value;
				NotifyPropertyChanged("Content_Text");
			}
		}

		private String confirm_Text;
		public String Confirm_Text
		{
			get
			{
				return confirm_Text;
			}
			set
			{
				confirm_Text = value;
				NotifyPropertyChanged("Confirm_Text");
			}
		}

        public NoticeWin_PhoneTurnOnWLAN(ShowNoticeMsg param)
        {
			InitializeComponent();

			Loaded += new RoutedEventHandler(NoticeWin_Loaded);
			Unloaded += NoticeWin_PhoneTurnOnWLAN_Unloaded;
			if (param != null)
			{
				noticeParam = param;
			}
		}

		private void NoticeWin_PhoneTurnOnWLAN_Unloaded(object sender, RoutedEventArgs e)
		{
			// 结束监听消息
			Messenger.Default.Unregister(this);
		}

		private void NoticeWin_Loaded(object sender, RoutedEventArgs e)
		{
			NoticeManager.Instance.DirectShowNotice(this);
			// Subscribes only after the window is displayed, so it ignores broadcasts sent
			// earlier.
			Messenger.Default.Register<String>(this, "CloseNoticeMsg", CloseWindow);
		}

		private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
		{
			// The button uses the same keyed path as broadcasts, so the key filter below must
			// accept this key.
			CloseWindow("Notice_PhoneTurnOnWLAN");
		}

		private void CloseWindow(string key)
		{
			try
			{
				// Only "Notice_All" or this window's own key close it. Any other key on the same
				// token does nothing.
				if (key != "Notice_All" && key != "Notice_PhoneTurnOnWLAN") return;

				// Invoke runs the close on the UI thread, because messages may be sent from other
				// threads.
				this.Dispatcher.Invoke(
					new Action(() =>
					{
						NoticeManager.Instance.DirectCloseNotice(this, new Action(() =>
						{
							if (this == null) return;
							this.Close();
						}));
					})
				);
			}
			catch (Exception exception)
			{
				// Exceptions are logged at Debug level and the window stays open.
				log.Debug("NoticeWin_PhoneTurnOnWLAN.CloseWindow.Err:" + exception.Message);
			}
		}
	}
}
