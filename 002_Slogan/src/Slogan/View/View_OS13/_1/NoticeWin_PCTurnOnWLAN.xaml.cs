/*
 * Shows a notice with confirm and cancel buttons and a "don't ask again" value, then hands the
 * user's choice back to whoever raised it. The caller passes a ShowNoticeMsg, and the window
 * writes the chosen answer into its NoticeResult. On Loaded the window displays itself through
 * NoticeManager and starts listening for "CloseNoticeMsg" messages; on Unloaded it stops
 * listening. Both buttons and matching broadcast messages lead to CloseWindow. CloseWindow saves
 * the notify setting, signals WaitManager under the notice's key and asks NoticeManager to close
 * the window.
 */
using Commonlib;
using log4net;
using System;
using System.Windows.Controls;
using System.Windows;
using Slogan.Entity.Message;
using GalaSoft.MvvmLight.Messaging;

namespace Slogan.View.View_OS13._1
{
	[SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
	/// <summary>
	/// NoticeWin_PCTurnOnWLAN.xaml 的交互逻辑
	/// </summary>
	public partial class NoticeWin_PCTurnOnWLAN : BaseWindow
	{
		private ILog log = LogManager.GetLogger(typeof(NoticeWin_PCTurnOnWLAN));

		/// <summary>
		/// Shared with the caller, which reads NoticeResult back. If the constructor gets null this
		/// stays null, and closing then neither records a result nor signals WaitManager.
		/// </summary>
		private ShowNoticeMsg noticeParam = null;
		private String title_Text;
		public String Title_Text
		{
			get
			{
				return title_Text;
			}
			set
			{
				title_Text = value;
				NotifyPropertyChanged("Title_Text");
			}
		}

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

		private String cancel_Text;
		public String Cancel_Text
		{
			get
			{
				return cancel_Text;
			}
			set
			{
				cancel_Text = value;
				NotifyPropertyChanged("Cancel_Text");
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

		private String notPromptAgain_Text;
		public String NotPromptAgain_Text
		{
			get
			{
				return notPromptAgain_Text;
			}
			set
			{
				notPromptAgain_Text = value;
				NotifyPropertyChanged("NotPromptAgain_Text");
			}
		}

		/// <summary>
		/// CloseWindow saves the opposite of this value as the "needs notify" setting.
		/// </summary>
		private bool dontAskAgain;
		public bool DontAskAgain
		{
			get
			{
				return dontAskAgain;
			}
			set
			{
				dontAskAgain = value;
				NotifyPropertyChanged("DontAskAgain");
			}
		}

		public NoticeWin_PCTurnOnWLAN(ShowNoticeMsg param)
		{
			InitializeComponent();

			Loaded += new RoutedEventHandler(NoticeWin_Loaded);
			Unloaded += NoticeWin_PCTurnOnWLAN_Unloaded;
			if (param != null)
			{
				noticeParam = param;
			}
		}

		private void NoticeWin_PCTurnOnWLAN_Unloaded(object sender, RoutedEventArgs e)
		{
			// 结束监听消息
			Messenger.Default.Unregister(this);
		}

		private void NoticeWin_Loaded(object sender, RoutedEventArgs e)
		{
			// Reset to true on every load, so the window starts in the "don't ask again" state
			// whatever value it had before.
			DontAskAgain = true;
			NoticeManager.Instance.DirectShowNotice(this);
			// Registration comes after the window is shown, so a close broadcast sent before
			// Loaded does not reach this window.
			Messenger.Default.Register<String>(this, "CloseNoticeMsg", CloseWindow);
		}

		private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
		{
			if (noticeParam != null)
			{
				// The result is set before CloseWindow, so it is already in place when WaitManager
				// is signalled.
				noticeParam.NoticeResult = false;
			}
			CloseWindow("Notice_PcTurnOnWLAN");
		}

		private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
		{
			if (noticeParam != null)
			{
				noticeParam.NoticeResult = true;
			}
			CloseWindow("Notice_PcTurnOnWLAN");
		}

		private void CloseWindow(string key)
		{
			try
			{
				// Messages on the "CloseNoticeMsg" token with any other key are ignored.
				// "Notice_All" closes this window along with others that accept it.
				if (key != "Notice_All" && key != "Notice_PcTurnOnWLAN") return;

				// Runs for broadcast closes as well as button clicks. For example, DontAskAgain =
				// true stores false.
				ConfigDataInfoHelper.SetTurnOnPcWLAN_NeedNotify(!DontAskAgain);

				// Invoke runs the close on the window's UI thread whichever thread delivered the
				// message.
				this.Dispatcher.Invoke(
					new Action(() =>
					{
						if (noticeParam != null)
						{
							// The wait key is NoticeParam's string form, or null when NoticeParam
							// is null.
							WaitManager.Instance.SetSignal(noticeParam.NoticeParam?.ToString(), true);
						}
						// Close is passed to NoticeManager as a callback instead of being called
						// directly.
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
				// Failures are only logged at Debug level, and the window then stays open.
				log.Debug("NoticeWin_PCTurnOnWLAN.CloseWindow.Err:" + exception.Message);
			}
		}
	}
}
