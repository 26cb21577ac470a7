/*
 * Drives the panel shown once a peer phone is connected. It exposes bindable text, images and
 * flags through INotifyPropertyChanged, and turns clicks on its mirror, relay and disconnect areas
 * into MvvmLight messages or relay window launches. On Loaded it writes connection state into
 * ConstDefine, fills localized text and the phone image, syncs the relay switch and cast-window
 * flags, then registers its message handlers; Unloaded unregisters every handler this control
 * registered. A relay launch starts with an AppRelayRev "show" message, which stores the app's
 * package and name; a click on the relay card then hands them to OpenRelaySubView, which checks
 * Wi-Fi and either raises an existing SubPortraitWindow or creates one, disabling mirroring for
 * the attempt.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.CommManager;
using Slogan.Entity;
using Slogan.Entity.Message;
using Slogan.Entity.OS13Message;
using Slogan.Model.Notice;

namespace Slogan.View.View_OS13._1
{
	public partial class ConnectionSuccessWithLogin : UserControl, INotifyPropertyChanged
	{
		protected ILog log = LogManager.GetLogger(typeof(ConnectionSuccessWithLogin));

		private string _OS130OSHARESTRING_0132; //电脑当前账号与(手机名)当前账号是否相同
		public string OS130OSHARESTRING_0132
		{
			get { return _OS130OSHARESTRING_0132; }
			// Each setter below raises PropertyChanged with its own name through Notify, so XAML
			// bindings refresh whenever a value is assigned, even an unchanged one.
			set { _OS130OSHARESTRING_0132 = value; Notify(); }
		}

		private string _OS130OSHARESTRING_0133; //多台手机
		public string OS130OSHARESTRING_0133
		{
			get { return _OS130OSHARESTRING_0133; }
			set { _OS130OSHARESTRING_0133 = value; Notify(); }
		}

		private string _OS130OSHARESTRING_0134; //文件传输
		public string OS130OSHARESTRING_0134
		{
			get { return _OS130OSHARESTRING_0134; }
			set { _OS130OSHARESTRING_0134 = value; Notify(); }
		}

		private string _OS130OSHARESTRING_0135; //支持
		public string OS130OSHARESTRING_0135
		{
			get { return _OS130OSHARESTRING_0135; }
			set { _OS130OSHARESTRING_0135 = value; Notify(); }
		}

		private string _OS130OSHARESTRING_0136;
		public string OS130OSHARESTRING_0136
		{
			get { return _OS130OSHARESTRING_0136; }
			set { _OS130OSHARESTRING_0136 = value; Notify(); }
		}

		private string _OS130OSHARESTRING_0137; //转到大屏
		public string OS130OSHARESTRING_0137
		{
			get { return _OS130OSHARESTRING_0137; }
			set { _OS130OSHARESTRING_0137 = value; Notify(); }
		}
		/// <summary>
		/// Label text of the relay card; every code path here sets it to the same localized key,
		/// whether or not an app is ready.
		/// </summary>
		private string appRelay; //应用中继
		public string AppRelay
		{
			get { return appRelay; }
			set { appRelay = value; Notify(); }
		}

		private BitmapImage deviceImage;
		public BitmapImage DeviceImage
		{
			get { return deviceImage; }
			set { deviceImage = value; Notify(); }
		}

		/// <summary>
		/// Setting DeviceName also recomputes font size, line height and button margin, so the
		/// setter touches named XAML elements and must run on the UI thread after
		/// InitializeComponent.
		/// </summary>
		private string _deviceName;
		public string DeviceName
		{
			get { return _deviceName; }
			set
			{
				_deviceName = value;
				CalcFontSize(value);
				Notify();
			}
		}

        /// <summary>
        /// The name is always measured at 32 px, whatever the current font size, and compared
        /// against the grid's MaxWidth minus the width of the txtSame text and 22 px of fixed
        /// spacing. Example: MaxWidth 400 and txtSame 100 px wide leave 278 px; a name 600 px wide
        /// exceeds 2 × 278 = 556, so it drops to 24/35, and because it also exceeds 278 the button
        /// margin becomes 24.
        /// </summary>
        private void CalcFontSize(string txt)
        {
            FormattedText f1 = new FormattedText(txt, System.Globalization.CultureInfo.InvariantCulture,
                    System.Windows.FlowDirection.LeftToRight,
                    new Typeface(txtDeviceName.FontFamily, txtDeviceName.FontStyle, txtDeviceName.FontWeight, txtDeviceName.FontStretch),
                    32, Brushes.Black);

			FormattedText f2 = new FormattedText(txtSame.Text, System.Globalization.CultureInfo.InvariantCulture,
				System.Windows.FlowDirection.LeftToRight,
				new Typeface(txtSame.FontFamily, txtSame.FontStyle, txtSame.FontWeight, txtSame.FontStretch),
				txtSame.FontSize, Brushes.Black);

			if (f1.WidthIncludingTrailingWhitespace > 2 * (gridDeviceName.MaxWidth - f2.WidthIncludingTrailingWhitespace - 8 - 8 - 6))
			{
				DeviceNameFontSize = 24;
				DeviceNameLineHeight = 35;
			}
			else
			{
				DeviceNameFontSize = 32;
				DeviceNameLineHeight = 46;
			}

			// The margin test uses a single available width rather than two, so a name that fits
			// on one line gets the larger 48 px top gap.
			if (f1.WidthIncludingTrailingWhitespace > 1 * (gridDeviceName.MaxWidth - f2.WidthIncludingTrailingWhitespace - 8 - 8 - 6))
			{
				BtnBreakMargin = new Thickness(0, 24, 0, 0);
			}
			else
			{
				BtnBreakMargin = new Thickness(0, 48, 0, 0);
			}
        }

		private double _deviceNameFontSize;
		public double DeviceNameFontSize
		{
			get { return _deviceNameFontSize; }
			set { _deviceNameFontSize = value; Notify(); }
		}

		private double _deviceNameLineHeight;
		public double DeviceNameLineHeight
		{
			get { return _deviceNameLineHeight; }
			set { _deviceNameLineHeight = value; Notify(); }
		}

		private Thickness _btnBreakMargin;
		public Thickness BtnBreakMargin
		{
			get { return _btnBreakMargin; }
			set { _btnBreakMargin = value; Notify(); }
		}
		private ImageSource appLogo;
		public ImageSource AppLogo //前端应用图标
		{
			get { return appLogo; }
			set { appLogo = value; Notify(); }
		}
		private bool _relayIsReady; //是否获取到了前端应用信息
		public bool RelayIsReady
		{
			get { return _relayIsReady; }
			set { _relayIsReady = value; Notify(); }
		}
		/// <summary>
		/// Left-hand caption of the mirror card, switched between two language keys by
		/// DealCastWindowShown.
		/// </summary>
		private string _txtStartMirrorCardLeft = null;
		public string TxtStartMirrorCardLeft
		{
			get { return _txtStartMirrorCardLeft; }
			set { _txtStartMirrorCardLeft = value; Notify(); }
		}
		/// <summary>
		/// Left-hand caption of the relay card; holds the app-specific text while a relay app is
		/// ready, otherwise the switch-on or switch-off prompt.
		/// </summary>
		private string _txtRelayCardLeft = null;
		public string TxtRelayCardLeft
		{
			get { return _txtRelayCardLeft; }
			set { _txtRelayCardLeft = value; Notify(); }
		}

		/// <summary>
		/// Loaded resets this to null, so the default relay logo is null and AppLogo shows nothing
		/// until an app reports in.
		/// </summary>
		private ImageSource defaultRelayImg = null;
		//获取到的前端应用信息
		private AppRelayRev appRelayMsg = null;
		/// <summary>
		/// Set only by a "show" message and cleared after a relay launch or any other status; a
		/// non-empty package name is what lets a relay click start a launch.
		/// </summary>
		private string relayAppName = null;
		private string relayAppPkgName = null;
		private bool isStartMirrorNow = false;

		public bool IsStartMirrorNow
		{
			get { return isStartMirrorNow; }
			set { isStartMirrorNow = value; Notify(); }
		}

		private bool _isSameAccount = false;
		public bool IsSameAccount
		{
			get { return _isSameAccount; }
			set { _isSameAccount = value; Notify(); }
		}
		private bool _isRelaySwitchChecked = false;
		public bool IsRelaySwitchChecked
		{
			get { return _isRelaySwitchChecked; }
			set { _isRelaySwitchChecked = value; Notify(); }
		}

		private bool _isCastWinShow = false;
		public bool IsCastWinShow
		{
			get { return _isCastWinShow; }
			set { _isCastWinShow = value; Notify(); }
		}

		/// <summary>
		/// The mirror and relay permissions are set from messages, so other views can block one
		/// feature while the other is starting.
		/// </summary>
		private bool _allowStartMirror; // 允许启动镜像
		public bool AllowStartMirror
		{
			get { return _allowStartMirror; }
			set { _allowStartMirror = value; Notify(); }
		}

		private bool _allowStartRelay; // 允许启动应用中继
		public bool AllowStartRelay
		{
			get { return _allowStartRelay; }
			set { _allowStartRelay = value; Notify(); }
		}

		/// <summary>
		/// Win32 call used to bring an existing or newly created relay window to the front.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
		private static extern int SetForegroundWindow(IntPtr handler);

		public ConnectionSuccessWithLogin()
		{
			InitializeComponent();
			this.Loaded += ConnectionSuccessWithLogin_Loaded;
			this.Unloaded += ConnectionSuccessWithLogin_Unloaded;
		}

		private void ConnectionSuccessWithLogin_Unloaded(object sender, RoutedEventArgs e)
		{
			// Removes every MvvmLight registration for this control, so a later Loaded can
			// register again without handlers firing twice.
			Messenger.Default.Unregister(this);
		}

		private void ConnectionSuccessWithLogin_Loaded(object sender, RoutedEventArgs e)
		{
			// Loading this panel resets the global pairing result to 0 and marks the connection as
			// connected; the disconnect button later reads the pairing result.
			ConstDefine.AccountPairResultWithPhone = 0;
			ConstDefine.ConningState = ConnState.connected;
			SetImage();
			// The relay logo starts empty each time the panel loads, clearing any app shown
			// before.
			defaultRelayImg = null;
			AppLogo = defaultRelayImg;
			LoadLanguageText();
			// Assigning DeviceName here already needs the XAML elements, which InitializeComponent
			// created in the constructor.
			DeviceName = ConstDefine.oafPeerDevName;
			IsSameAccount = ConstDefine.IsUserLogin;
			AllowStartMirror = true;
			AllowStartRelay = true;

			// 更新应用中继开关状态
			DealIsAppRelayStateChange(new IsAppRelayStateChangedMsg { IsChecked = ConfigDataInfoHelper.GetIsAppRelay() });
			DealCastWindowShown(new CastWindowShownMsg { IsShow = ConstDefine.CaseWindow != null });

			// This handler is bound to the "RevAppRelayMsg" token, so only AppRelayRev messages
			// sent with that token reach it.
			Messenger.Default.Register<AppRelayRev>(this, "RevAppRelayMsg", RevAppRelayMsg);
			Messenger.Default.Register<OpenRelaySubViewMessage>(this, OpenRelaySubView);
			Messenger.Default.Register<ChangeONetPeerDeviceNameMessage>(this, ChangeONetPeerDeviceName);
			// Only bool messages carrying the "UpdateStartMirrorState" token are received, not
			// every bool sent.
			Messenger.Default.Register<bool>(this, "UpdateStartMirrorState", UpdateStartMirrorState);
			Messenger.Default.Register<RemoteAccountStatusChangeMessage>(this, DealAccountChange);
			Messenger.Default.Register<IsAppRelayStateChangedMsg>(this, DealIsAppRelayStateChange);
			Messenger.Default.Register<CastWindowShownMsg>(this, DealCastWindowShown);
			Messenger.Default.Register<AllowStartRelayMsg>(this, AllowStartRelayAct);
			Messenger.Default.Register<AllowStartMirrorMsg>(this, AllowStartMirrorMsgAct);

			// The work is queued from a pool thread back onto the UI dispatcher; it builds a
			// SettingWindow instance and sets the enabled state of its ChangeCombox_ZL.
			Task.Factory.StartNew(() =>
			{
				this.Dispatcher.Invoke(() =>
				{
					SettingWindow sw = new SettingWindow();
					if (ConstDefine.IsHighMachine())
					{
						// ConningState was set to connected earlier in this handler, so the combo
						// is disabled on this branch unless another thread changed the state
						// before this queued work ran.
						if (ConstDefine.ConningState == ConnState.connected)
							sw.ChangeCombox_ZL.IsEnabled = false;
						else
							sw.ChangeCombox_ZL.IsEnabled = true;
					}
					// A MulityScreenType of 2 with any open sub-portrait window disables the
					// combo, whatever the earlier branch decided.
					if (ConstDefine.subPortraitWindowslist.Count > 0 && ConstDefine.MulityScreenType == 2)
						sw.ChangeCombox_ZL.IsEnabled = false;
				});
			});
		}

		private void AllowStartMirrorMsgAct(AllowStartMirrorMsg obj)
		{
			// Permission messages can arrive on any thread, so the flag is written on the UI
			// dispatcher.
			this.Dispatcher.Invoke(() => AllowStartMirror = obj.IsAllow);
		}

		private void AllowStartRelayAct(AllowStartRelayMsg obj)
		{
			this.Dispatcher.Invoke(() => AllowStartRelay = obj.IsAllow);
		}

		private void DealCastWindowShown(CastWindowShownMsg obj)
		{
			if (obj != null)
				this.Dispatcher.Invoke(() =>
				{
					IsCastWinShow = obj.IsShow;
					if (!IsCastWinShow)
					{
						TxtStartMirrorCardLeft = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0210");
					}
					else
					{
						TxtStartMirrorCardLeft =  LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0211");
					}
				});
		}

		private void DealIsAppRelayStateChange(IsAppRelayStateChangedMsg obj)
		{
			if (obj != null)
				this.Dispatcher.Invoke(() =>
				{
					IsRelaySwitchChecked = obj.IsChecked;
					if (!IsRelaySwitchChecked)
					{
						TxtRelayCardLeft = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0215");
					}
					else
					{
						// With the switch on and an app already ready, the caption is left as it
						// is, keeping the app-specific text set by RevAppRelayMsg.
						if (!RelayIsReady)
						{
							TxtRelayCardLeft = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0214");
						}
					}
				});
		}

		/// <summary>
		/// This handler does not use the dispatcher; it updates IsSameAccount on whatever thread
		/// sends the message.
		/// </summary>
		private void DealAccountChange(RemoteAccountStatusChangeMessage obj)
		{
			// When the local user is not logged in, the flag is forced to false whatever the
			// message says.
			if (ConstDefine.IsUserLogin)
			{
				if (IsSameAccount != obj.IsSame)
				{
					IsSameAccount = obj.IsSame;
				}
			}
			else
			{
				IsSameAccount = false;
			}
		}

		private void ChangeONetPeerDeviceName(ChangeONetPeerDeviceNameMessage obj)
		{
			this.Dispatcher.Invoke(() =>
			{
                // Device name and image are refreshed together; the image layout repeats the rules
                // in SetImage.
                DeviceName = obj.DeviceName;
				string oafPeerDevTypeName = ConstDefine.GetPhoneImageNameByType();
                if (oafPeerDevTypeName.Equals("Find XN"))
				{
					phoneImage.Margin = new Thickness(38, 14, 14, 0);
					phoneImage.Width = 172; phoneImage.Height = 172;
				}
				else
				{
					phoneImage.Margin = new Thickness(9, 0, 0, 0);
					phoneImage.Width = 200; phoneImage.Height = 200;
				}
				DeviceImage = new BitmapImage(new Uri(@"pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/Phoneimage/" + oafPeerDevTypeName + ".png"));//switch to phone image
			});
		}

		private void RevAppRelayMsg(AppRelayRev msg)
		{
			try
			{
				this.Dispatcher.Invoke(() =>
				{
					// Every status goes through the dispatcher, so the card's fields and captions
					// change on the UI thread.
					appRelayMsg = msg;
					// 前端应用信息上报事件(展示信息)
					if ("show" == msg.Relay_Extend_Key_Icon_Status)
					{
						AppLogo = msg.AppLogo;
						AppRelay = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0212"); // 应用中继
						relayAppPkgName = msg.Relay_Base_Key_Pkg_Name;
						relayAppName = msg.Relay_Base_Key_APP_Name;
						RelayIsReady = true;
						TxtRelayCardLeft = string.Format(LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0213"), relayAppName);
                        // Reports the shown app name through DataReportHelper with the value 2.
                        DataReportHelper.ReportS004(2, relayAppName);

                        // 如果焦点在主界面,不显示通知
                        if (NewHomeWindow.Instance != null && NewHomeWindow.Instance.WindowState != WindowState.Minimized && NewHomeWindow.Instance.IsActived)
                        {
                            log.Info("RevAppRelayMsg.ShowNoticeWin.ShowNoticeMsg.AppRelay:主界面具有焦点，不显示通知弹窗");
                        }
                        else
                        {
                            NoticeWin_AppRelay noticeWin = new NoticeWin_AppRelay(msg);
                            noticeWin.Show();
                        }
                    }
					else
					{
						// Idle state: the logo, the stored package and the app name are cleared,
						// and the caption follows the relay switch as read from saved config, not
						// from the incoming message.
						RelayIsReady = false;
						AppLogo = defaultRelayImg;
						AppRelay = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0212"); // 应用中继
						relayAppPkgName = null;
						relayAppName = null;
						IsRelaySwitchChecked = ConfigDataInfoHelper.GetIsAppRelay();
						if (IsRelaySwitchChecked)
						{
							TxtRelayCardLeft = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0214");
						}
						else
						{
							TxtRelayCardLeft = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0215");
						}
					}
				});
			}
			catch (Exception)
			{
			}
		}

		#region language字符

		/// <summary>
		/// Fills every bindable caption from the language table; the relay caption starts on the
		/// switch-on text and is corrected by DealIsAppRelayStateChange straight after this runs in
		/// Loaded.
		/// </summary>
		void LoadLanguageText()
		{
			OS130OSHARESTRING_0132 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0132");
			OS130OSHARESTRING_0133 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0133");
			OS130OSHARESTRING_0134 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0134");
			OS130OSHARESTRING_0135 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0135");
			OS130OSHARESTRING_0136 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0136");
			OS130OSHARESTRING_0137 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0137");
			AppRelay = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0212");

			TxtStartMirrorCardLeft = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0210");
			TxtRelayCardLeft = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0214");
		}
		#endregion language

		#region INotifyPropertyChanged接口实现
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// CallerMemberName supplies the calling property's name, so setters call Notify() with no
		/// argument.
		/// </summary>
		public void Notify([CallerMemberName]string propName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
		}
		#endregion

		/// <summary>
		/// The peer device type picks the image file; one particular type name gets a 172-pixel
		/// image with an offset margin, and all others get 200 pixels.
		/// </summary>
		private void SetImage()
        {
            string oafPeerDevTypeName = ConstDefine.GetPhoneImageNameByType();
            if (oafPeerDevTypeName.Equals("Find XN"))
			{
				phoneImage.Margin = new Thickness(38, 14, 14, 0);
				phoneImage.Width = 172; phoneImage.Height = 172;
			}
			else
			{
				phoneImage.Margin = new Thickness(9, 0, 0, 0);
				phoneImage.Width = 200; phoneImage.Height = 200;
			}
            log.Debug("PhoneImagePic:" + oafPeerDevTypeName + "；type:" + ConstDefine.oafPeerDevType);
            // The theme name is joined straight into the pack URI path, so a non-empty theme name
            // must carry its own trailing slash.
            DeviceImage = new BitmapImage(new Uri(@"pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/Phoneimage/" + oafPeerDevTypeName + ".png"));//switch to phone image
		}

		//界面跳转
		private void CastBorder_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			log.Debug("CastBorder_PreviewMouseLeftButtonUp run");
			// Clicks are ignored while mirroring is not allowed, for example while a relay launch
			// is in progress.
			if (!AllowStartMirror)
			{
				log.Debug("CastBorder_PreviewMouseLeftButtonUp Not allow start mirror");
				return;
			}
            // Sends a null object with the "StartMirror_131" token; the mirror start itself is
            // left to whoever handles that token.
            Messenger.Default.Send<object>(null, "StartMirror_131");
        }

		// state表示镜像状态，true表示开启且待启动客户端，false表示正常状态，非镜像且未开启状态，未处于等待开启状态
		public void UpdateStartMirrorState(bool state)
		{
			this.Dispatcher.Invoke(() =>
			{
				// A true state also blocks relay; a false state does not re-enable it, which is
				// left to an AllowStartRelayMsg.
				IsStartMirrorNow = state;
				if (state)
					AllowStartRelay = false;
			});
		}

		private void Relay_Border_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			log.Debug("btn Relay_Border_PreviewMouseLeftButtonUp");
			if (!AllowStartRelay)
			{
				log.Debug("not allow start relay");
				return;
			}

			// 如果有前台应用信息，则启动中继
			if (!string.IsNullOrEmpty(relayAppPkgName))
			{
                // Sends the "Notice_AppRelay" string with the "CloseNoticeMsg" token before the
                // launch starts.
                Messenger.Default.Send<string>("Notice_AppRelay", "CloseNoticeMsg");
                OpenRelaySubViewMessage orsmMsg = new OpenRelaySubViewMessage(relayAppName, relayAppPkgName, AppLogo);
                Task.Run(() => { OpenRelaySubView(orsmMsg); });
                relayAppName = null;
                relayAppPkgName = null;
                RelayIsReady = false;
                AppRelay = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0212"); // 应用中继
                TxtRelayCardLeft = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0214");
                AppLogo = defaultRelayImg;
            }

            // Independently of the launch, a relay switch that is off in config sends the user to
            // the settings tab.
            if (!ConfigDataInfoHelper.GetIsAppRelay())
			{
				Messenger.Default.Send<ShowNewHomeTabMessage>(new ShowNewHomeTabMessage(NewHomeWindow.MENU_SETTING));
			}
		}

		#region 启动应用中继
		/// <summary>
		/// 启动应用中继
		/// </summary>
		/// <param name="msg"></param>
		private void OpenRelaySubView(OpenRelaySubViewMessage msg)
		{
			log.Debug("OpenRelaySubView enter");
			// CreatingRelayWins keys on package name and blocks a second launch of the same app
			// while the Wi-Fi check runs; the entry is removed again at the start of the UI-thread
			// work.
			if (ConstDefine.CreatingRelayWins.Contains(msg.AppPkgName))
			{
				log.Debug(msg.AppName + " " + msg.AppPkgName + " is opening,cancel open");
				return;
			}
			ConstDefine.CreatingRelayWins.Add(msg.AppPkgName);

			// 应用中继启动时禁用镜像按钮
			Messenger.Default.Send<AllowStartMirrorMsg>(new AllowStartMirrorMsg { IsAllow = false });

			// CheckPCWlanState is called off the UI thread when the launch comes from a click; a
			// false result is logged as the user refusing to turn on Wi-Fi.
			if (!LoadDll.GetInstance().CheckPCWlanState())
			{
				ConstDefine.CreatingRelayWins.Remove(msg.AppPkgName);
				log.Debug("user refuse turn on wifi");
				Messenger.Default.Send<AllowStartMirrorMsg>(new AllowStartMirrorMsg { IsAllow = true });
				return;
			}
			else
			{
                LoadDll.GetInstance().NotifyPhoneCheckWifi();
                this.Dispatcher.Invoke(() =>
				{
					ConstDefine.CreatingRelayWins.Remove(msg.AppPkgName);

					// 判断应用是否已经投屏，有则置顶
					if (ConstDefine.subPortraitWindowslist.Count > 0)
					{
						foreach (var mWin in ConstDefine.subPortraitWindowslist)
						{
							if (mWin.PackageName == msg.AppPkgName)
							{
								if (mWin.WindowState == WindowState.Minimized)
								{
									mWin.WindowState = WindowState.Normal;
								}
								var winSource = PresentationSource.FromVisual(mWin) as System.Windows.Interop.HwndSource;
								if (winSource != null)
                                {
									SetForegroundWindow(winSource.Handle);
								}
								Messenger.Default.Send<AllowStartMirrorMsg>(new AllowStartMirrorMsg { IsAllow = true });
								return;
							}
						}
					}

					// When two sub-portrait windows are already open, a multi-cast tip dialog must
					// be confirmed; a false result cancels, while an exception is only logged and
					// the launch continues.
					if (ConstDefine.subPortraitWindowslist.Count == 2)
					{
						try
						{
							SetUp.Windows.PopUpTipWindowMultiCast popUpTipWindow = new SetUp.Windows.PopUpTipWindowMultiCast();
							if (ConstDefine.CaseWindow != null)
							{
								popUpTipWindow.Owner = ConstDefine.CaseWindow;
							}

							if (popUpTipWindow.ShowDialog() == false)
							{
								Messenger.Default.Send<AllowStartMirrorMsg>(new AllowStartMirrorMsg { IsAllow = true });
								return;
							}
						}
						catch (Exception ex)
						{
							log.Error("show PopUpTipWindowMultiCast error3:" + ex.ToString());
						}
					}

					// A null port means none is free: the user sees a toast, the failure is
					// reported, and mirroring is re-enabled.
					PortDefineClass Port = ConstDefine.GetCanUsedPort();
					if (Port == null)
					{
						Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0044") });
						log.Debug(" port used full");
						DataReportHelper.ReportS006(2, msg.AppName);
						Messenger.Default.Send<AllowStartMirrorMsg>(new AllowStartMirrorMsg { IsAllow = true });
						return;
					}
					LoadDll.GetInstance().Notify_HeySynergy_Start_Relay(null);
					int winSize = 6090914;
					// The resolution packs width and height in one integer as width × 10000 +
					// height. Example: 7201600 / 10000 = 720 and 7201600 % 10000 = 1600, giving
					// "720*1600"; a positive TestVDResolution replaces it in the same form.
					string resolution = string.Format("{0}*{1}", ConstDefine.RelayVDResolution / 10000, ConstDefine.RelayVDResolution % 10000);
					if (ConstDefine.TestVDResolution > 0)
					{
						resolution = string.Format("{0}*{1}", ConstDefine.TestVDResolution / 10000, ConstDefine.TestVDResolution % 10000);
					}

					// A positive TestWinSize overrides the default window-size argument passed to
					// SubPortraitWindow.
					if (ConstDefine.TestWinSize > 0)
					{
						winSize = ConstDefine.TestWinSize;
					}

					log.Debug("send new app!");

					try
					{
						int x = int.Parse(resolution.Split('*')[0]);
						int y = int.Parse(resolution.Split('*')[1]);
						// flag1 is 1 only when width exceeds height; for 720 × 1600 it is 0, and
						// the constructor gets 720 × 10000 + 1600 = 7201600 again.
						int flag1 = x > y ? 1 : 0;
						SubPortraitWindow mirrorWin = new SubPortraitWindow(Port, flag1/*竖屏横屏标识*/, x * 10000 + y/*分辨率传参方法*/, true/*打开应用中继app*/, winSize);
						mirrorWin.AppName = msg.AppName;
						mirrorWin.ImKeep.Source = msg.AppLogo;
						mirrorWin.Icon = msg.AppLogo;
						mirrorWin.PackageName = msg.AppPkgName;
						if (ConstDefine.CaseWindow != null && ConstDefine.CaseWindow.IsLoaded)
						{
							// Both branches end in SetFormLocationAndShow; when the cast window is
							// open and loaded, its left and top are passed, and otherwise the
							// window is centred horizontally in the work area at top 24.
							SetFormLocationAndShow(mirrorWin, ConstDefine.CaseWindow.Left, ConstDefine.CaseWindow.Top, mirrorWin.Width);
						}
						else
						{
							SetFormLocationAndShow(mirrorWin, (SystemParameters.WorkArea.Width - mirrorWin.Width) / 2, 24, mirrorWin.Width);
						}
						DataReportHelper.ReportS005(2, msg.AppName);

                        // With a cast window open, current app info is cleared and the cast
                        // window's Topmost is cleared and then set again from the auto-topmost
                        // setting; otherwise current app info is cleared only if it matches this
                        // package.
                        if (ConstDefine.CaseWindow != null)
                        {
                            Messenger.Default.Send<TipShowSrcIconMessage>(new TipShowSrcIconMessage());
                            ConstDefine.CurrentAppInfo = null;
                            ConstDefine.CaseWindow.Topmost = false;
                            ConstDefine.CaseWindow.Topmost = ConfigDataInfoHelper.getAutoTopmost();
                        }
                        else
                        {
                            if (ConstDefine.CurrentAppInfo != null && mirrorWin.PackageName == ConstDefine.CurrentAppInfo.packagename)
                            {
                                ConstDefine.CurrentAppInfo = null;
                            }
                        }

						System.Windows.Interop.HwndSource HwndSourceTmp = null;
						// The foreground target is the owner window when there is one, otherwise
						// the new window itself.
						if (mirrorWin.Owner != null)
						{
							HwndSourceTmp = (System.Windows.Interop.HwndSource)PresentationSource.FromVisual((System.Windows.Media.Visual)mirrorWin.Owner);
						}
						else
						{
							HwndSourceTmp = (System.Windows.Interop.HwndSource)PresentationSource.FromVisual((System.Windows.Media.Visual)mirrorWin);
						}
						if (HwndSourceTmp != null)
						{
							var handle = HwndSourceTmp.Handle;
							SetForegroundWindow(handle);
						}

						mirrorWin.Focus();

						CheckResetQulity();
					}
					catch
					{

					}
				});
			}
		}

		public void CheckResetQulity()
		{
			// A MulityScreenType of 2 forces the saved quality to 0 and tells the settings view to
			// disable its quality control at index 0.
			if (ConstDefine.MulityScreenType == 2)
			{
				ConfigDataInfoHelper.UpdateQuality(0);
				Messenger.Default.Send<SetQualityChangeStatusMessage>(new SetQualityChangeStatusMessage() { EnableControl = false, ShowIndex = 0 });
			}
		}

		private void SetFormLocationAndShow(SubPortraitWindow subWindow, double left, double Top, double width)
		{
			// Show is queued with InvokeAsync, so the window appears after the current dispatcher
			// work finishes, while the list entry is added at once and later count checks already
			// include it.
			Dispatcher.InvokeAsync(() =>
            {
                subWindow.Show();
            });

            ConstDefine.subPortraitWindowslist.Add(subWindow);
		}

		#endregion 启动应用中继

		private void Button_Disconnect_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				ShowDialogMsg msg = null;
                // Auto-connect turned off, or a non-zero pairing result, selects the
                // different-account dialog; since Loaded resets the result to 0, the same-account
                // dialog appears after load only when auto-connect is on.
                if (!ConfigDataInfoHelper.GetIsAutoConnect() || ConstDefine.AccountPairResultWithPhone != 0)
                {
					msg = new ShowDialogMsg("Disconnect_DiffAccount");
				}
				else
				{
					msg = new ShowDialogMsg("Disconnect_SameAccount");
				}
				log.Debug(string.Format("btnDisconnect click, {0} = {1}, send ShowDialogMsg, MsgID:{2}, DialogType = {3}", "AccountPairResultWithPhone", ConstDefine.AccountPairResultWithPhone, msg.MessageID, msg.DialogType));
				// The dialog is requested through the "ShowDialogMsg" token; any exception while
				// building or sending it is logged and swallowed.
				Messenger.Default.Send<ShowDialogMsg>(msg, "ShowDialogMsg");
			}
			catch (Exception ex)
			{
				log.Error("Button_Disconnect_PreviewMouseLeftButtonUp error:" + ex.ToString());
			}
		}

		private void StackPanel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// A click does nothing while the relay switch is on; when it is off, the settings tab
			// is opened.
			if (!IsRelaySwitchChecked)
			{
				Messenger.Default.Send<ShowNewHomeTabMessage>(new ShowNewHomeTabMessage(NewHomeWindow.MENU_SETTING));
			}
		}
	}
}
