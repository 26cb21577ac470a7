/*
 * Code-behind for a connection-failure screen that shows up to three check rows, each with a
 * title, a result marker, a hidden state and a default marker. All of these are driven by
 * Visibility properties that raise change notifications for the XAML bindings. On Loaded,
 * ShowErrorInfo reads the ErrorInfo bitmask, where bits 1, 2 and 4 select rows one to three. It
 * then sets the row visibilities and picks the headline text by how many bits are set. InitView
 * fills localized strings and theme images and starts the spinners, button handlers send Messenger
 * messages to change screens, and Unloaded unregisters the control from the default Messenger.
 */
using Commonlib;
using Slogan.Entity.newUIMessage;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.View.ViewControl;
using System;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Slogan.View.NewViewControl
{
	public partial class NewConnectionFail : BaseControl
	{
		/// <summary>
		/// Each setter stores the value and raises NotifyPropertyChanged with the property's exact
		/// name. The XAML bindings rely on that string matching, so renaming a property means
		/// changing its string as well.
		/// </summary>
		public Visibility Check1Visilibity
		{
			get
			{
				return this._Check1Visilibity;
			}
			set
			{
				this._Check1Visilibity = value;
				base.NotifyPropertyChanged("Check1Visilibity");
			}
		}

		public Visibility Check1TitleVisilibity
		{
			get
			{
				return this._Check1TitleVisilibity;
			}
			set
			{
				this._Check1TitleVisilibity = value;
				base.NotifyPropertyChanged("Check1TitleVisilibity");
			}
		}

		public Visibility CheckDefVisilibity
		{
			get
			{
				return this._CheckDefVisilibity;
			}
			set
			{
				this._CheckDefVisilibity = value;
				base.NotifyPropertyChanged("CheckDefVisilibity");
			}
		}

		public Visibility CheckDefVisilibity2
		{
			get
			{
				return this._CheckDefVisilibity2;
			}
			set
			{
				this._CheckDefVisilibity2 = value;
				base.NotifyPropertyChanged("CheckDefVisilibity2");
			}
		}

		public Visibility CheckDefVisilibity3
		{
			get
			{
				return this._CheckDefVisilibity3;
			}
			set
			{
				this._CheckDefVisilibity3 = value;
				base.NotifyPropertyChanged("CheckDefVisilibity3");
			}
		}

		public Visibility Check1Hidden
		{
			get
			{
				return this._Check1Hidden;
			}
			set
			{
				this._Check1Hidden = value;
				base.NotifyPropertyChanged("Check1Hidden");
			}
		}

		public Visibility Check2Visilibity
		{
			get
			{
				return this._Check2Visilibity;
			}
			set
			{
				this._Check2Visilibity = value;
				base.NotifyPropertyChanged("Check2Visilibity");
			}
		}

		public Visibility Check2TitleVisilibity
		{
			get
			{
				return this._Check2TitleVisilibity;
			}
			set
			{
				this._Check2TitleVisilibity = value;
				base.NotifyPropertyChanged("Check2TitleVisilibity");
			}
		}

		public Visibility Check2Hidden
		{
			get
			{
				return this._Check2Hidden;
			}
			set
			{
				this._Check2Hidden = value;
				base.NotifyPropertyChanged("Check2Hidden");
			}
		}

		public Visibility Check3Visilibity
		{
			get
			{
				return this._Check3Visilibity;
			}
			set
			{
				this._Check3Visilibity = value;
				base.NotifyPropertyChanged("Check3Visilibity");
			}
		}

		public Visibility Check3TitleVisilibity
		{
			get
			{
				return this._Check3TitleVisilibity;
			}
			set
			{
				this._Check3TitleVisilibity = value;
				base.NotifyPropertyChanged("Check3TitleVisilibity");
			}
		}

		public Visibility Check3Hidden
		{
			get
			{
				return this._Check3Hidden;
			}
			set
			{
				this._Check3Hidden = value;
				base.NotifyPropertyChanged("Check3Hidden");
			}
		}

		public Visibility TipVisilibity
		{
			get
			{
				return this._TipVisilibity;
			}
			set
			{
				this._TipVisilibity = value;
				base.NotifyPropertyChanged("TipVisilibity");
			}
		}

		protected ILog log = LogManager.GetLogger(typeof(NewConnectionFail));

		/// <summary>
		/// All thirteen backing fields start Collapsed, so no part of the check rows shows until
		/// InitView or ShowErrorInfo sets them.
		/// </summary>
		private Visibility _Check1Visilibity = Visibility.Collapsed;

		private Visibility _Check1TitleVisilibity = Visibility.Collapsed;

		private Visibility _CheckDefVisilibity = Visibility.Collapsed;

		private Visibility _CheckDefVisilibity2 = Visibility.Collapsed;

		private Visibility _CheckDefVisilibity3 = Visibility.Collapsed;

		private Visibility _Check1Hidden = Visibility.Collapsed;

		private Visibility _Check2Visilibity = Visibility.Collapsed;

		private Visibility _Check2TitleVisilibity = Visibility.Collapsed;

		private Visibility _Check2Hidden = Visibility.Collapsed;

		private Visibility _Check3Visilibity = Visibility.Collapsed;

		private Visibility _Check3TitleVisilibity = Visibility.Collapsed;

		private Visibility _Check3Hidden = Visibility.Collapsed;

		private Visibility _TipVisilibity = Visibility.Collapsed;

		/// <summary>
		/// Bitmask of failed checks: bit value 1 is row one, 2 is row two and 4 is row three, and
		/// all other bits are ignored. ShowErrorInfo reads it only when Loaded fires, so it must be
		/// set before then.
		/// </summary>
		public int ErrorInfo = 0;

		/// <summary>
		/// Count of set bits among 1, 2 and 4, reset to zero at the start of every ShowErrorInfo
		/// call.
		/// </summary>
		private int SumQuestion = 0;

		public NewConnectionFail()
		{
			this.InitializeComponent();
			// WPF can raise Loaded and Unloaded more than once for the same instance, so
			// ShowErrorInfo rereads ErrorInfo on each load.
			base.Loaded += this.WelcomeUC_Loaded;
			base.Unloaded += this.WelcomeUC_Unloaded;
		}

		private void WelcomeUC_Unloaded(object sender, RoutedEventArgs e)
		{
			// Removes every registration this instance holds with the default Messenger.
			Messenger.Default.Unregister(this);
		}

		private void WelcomeUC_Loaded(object sender, RoutedEventArgs e)
		{
			this.ShowErrorInfo();
		}

		/// <summary>
		/// Marks the first ErrorCount rows as failed by first resetting every row to its hidden
		/// state and then switching rows one to ErrorCount to visible. With ErrorCount 2, rows one
		/// and two show and the headline is the plural text formatted with 2. A count outside 0 to
		/// 3 only performs the reset and leaves the current headline text. Title visibilities are
		/// not touched here.
		/// </summary>
		private void SetErrorMessageAct(SetErrorMessage obj)
		{
			this.Check1Hidden = Visibility.Visible;
			this.Check1Visilibity = Visibility.Collapsed;
			this.CheckDefVisilibity = Visibility.Collapsed;
			this.Check2Hidden = Visibility.Visible;
			this.Check2Visilibity = Visibility.Collapsed;
			this.CheckDefVisilibity2 = Visibility.Collapsed;
			this.Check3Hidden = Visibility.Visible;
			this.CheckDefVisilibity3 = Visibility.Collapsed;
			this.Check3Visilibity = Visibility.Collapsed;
			if (obj.ErrorCount == 0)
			{
				this.ConnectionFail01.Text = LANBETECMethod.GetLanguageText("NewFail_QuestionCheck03");
			}
			else
			{
				if (obj.ErrorCount == 1)
				{
					this.Check1Hidden = Visibility.Collapsed;
					this.Check1Visilibity = Visibility.Visible;
					this.CheckDefVisilibity = Visibility.Collapsed;
					// The singular text goes through string.Format with no arguments, so a
					// placeholder in it would throw a FormatException.
					this.ConnectionFail01.Text = string.Format(LANBETECMethod.GetLanguageText("NewFail_QuestionCheck02"), new object[0]);
				}
				else if (obj.ErrorCount == 2)
				{
					this.Check1Hidden = Visibility.Collapsed;
					this.Check1Visilibity = Visibility.Visible;
					this.CheckDefVisilibity = Visibility.Collapsed;
					this.Check2Hidden = Visibility.Collapsed;
					this.Check2Visilibity = Visibility.Visible;
					this.CheckDefVisilibity2 = Visibility.Collapsed;
					this.ConnectionFail01.Text = string.Format(LANBETECMethod.GetLanguageText("NewFail_QuestionCheck02_es"), obj.ErrorCount);
				}
				else if (obj.ErrorCount == 3)
				{
					this.Check1Hidden = Visibility.Collapsed;
					this.Check1Visilibity = Visibility.Visible;
					this.CheckDefVisilibity = Visibility.Collapsed;
					this.Check2Hidden = Visibility.Collapsed;
					this.Check2Visilibity = Visibility.Visible;
					this.CheckDefVisilibity2 = Visibility.Collapsed;
					this.Check3Hidden = Visibility.Collapsed;
					this.CheckDefVisilibity3 = Visibility.Collapsed;
					this.Check3Visilibity = Visibility.Visible;
					this.ConnectionFail01.Text = string.Format(LANBETECMethod.GetLanguageText("NewFail_QuestionCheck02_es"), obj.ErrorCount);
				}
			}
		}

		/// <summary>
		/// Rebuilds the rows from ErrorInfo. For example, ErrorInfo = 5 (binary 101) turns on rows
		/// one and three, SumQuestion becomes 2, the tip is hidden and the headline is the plural
		/// text formatted with 2. ErrorInfo = 0 shows the tip and the NewFail_QuestionCheck03 text.
		/// </summary>
		private void ShowErrorInfo()
		{
			// Stays true only when none of the three bits is set.
			bool flag = true;
			this.SumQuestion = 0;
			// A clear bit collapses every part of its row, including the default marker. A set bit
			// shows the row's title and result marker.
			if ((this.ErrorInfo & 1) != 1)
			{
				this.Check1Hidden = Visibility.Collapsed;
				this.Check1TitleVisilibity = Visibility.Collapsed;
				this.Check1Visilibity = Visibility.Collapsed;
				this.CheckDefVisilibity = Visibility.Collapsed;
			}
			else
			{
				this.SumQuestion++;
				flag = false;
				this.Check1TitleVisilibity = Visibility.Visible;
				this.Check1Hidden = Visibility.Collapsed;
				this.Check1Visilibity = Visibility.Visible;
				this.CheckDefVisilibity = Visibility.Collapsed;
			}
			if ((this.ErrorInfo & 2) != 2)
			{
				this.Check2Hidden = Visibility.Collapsed;
				this.Check2TitleVisilibity = Visibility.Collapsed;
				this.Check2Visilibity = Visibility.Collapsed;
				this.CheckDefVisilibity2 = Visibility.Collapsed;
			}
			else
			{
				this.SumQuestion++;
				flag = false;
				this.Check2TitleVisilibity = Visibility.Visible;
				this.Check2Hidden = Visibility.Collapsed;
				this.Check2Visilibity = Visibility.Visible;
				this.CheckDefVisilibity2 = Visibility.Collapsed;
			}
			if ((this.ErrorInfo & 4) != 4)
			{
				this.Check3Hidden = Visibility.Collapsed;
				this.Check3TitleVisilibity = Visibility.Collapsed;
				this.CheckDefVisilibity3 = Visibility.Collapsed;
				this.Check3Visilibity = Visibility.Collapsed;
			}
			else
			{
				this.SumQuestion++;
				flag = false;
				this.Check3TitleVisilibity = Visibility.Visible;
				this.Check3Hidden = Visibility.Collapsed;
				this.CheckDefVisilibity3 = Visibility.Collapsed;
				this.Check3Visilibity = Visibility.Visible;
			}
			if (flag)
			{
				this.TipVisilibity = Visibility.Visible;
			}
			else
			{
				// Hidden rather than Collapsed keeps the tip's layout space, so the rest of the
				// screen does not shift when the tip disappears.
				this.TipVisilibity = Visibility.Hidden;
			}
			// One set bit uses the singular text, while two or three use the plural text with the
			// count as its first format argument.
			if (this.SumQuestion > 0)
			{
				if (this.SumQuestion == 1)
				{
					this.ConnectionFail01.Text = string.Format(Commonlib.LANBETECMethod.GetLanguageText("NewFail_QuestionCheck02"), new object[0]);
					return;
				}
				this.ConnectionFail01.Text = string.Format(Commonlib.LANBETECMethod.GetLanguageText("NewFail_QuestionCheck02_es"), this.SumQuestion);
				return;
			}
			else
			{
				this.ConnectionFail01.Text = Commonlib.LANBETECMethod.GetLanguageText("NewFail_QuestionCheck03");
			}
		}

		/// <summary>
		/// Fills every text block from the language table, loads images from the current theme
		/// folder and starts the spinners. It sets the three default markers to Visible while
		/// ShowErrorInfo collapses them, so whichever of the two runs last decides whether those
		/// markers show.
		/// </summary>
		public override void InitView()
		{
			this.ConnectionFail01.Text = Commonlib.LANBETECMethod.GetLanguageText("NewFail_QuestionCheck01");
			this.ConnectionFail02.Text = Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_0031");
			this.ConnectionFail03.Text = Commonlib.LANBETECMethod.GetLanguageText("New_ConnectionFail_03");
			this.ConnectionFail04.Text = Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_0032");
			this.ConnectionFail05.Text = Commonlib.LANBETECMethod.GetLanguageText("New_ConnectionFail_05");
			this.ConnectionFail06.Text = Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_0043");
			this.ConnectionFail09.Text = Commonlib.LANBETECMethod.GetLanguageText("New_ConnectionFail_09");
			this.ConnectionFail10_1.Text = Commonlib.LANBETECMethod.GetLanguageText("New_ConnectionFail_10");
			this.ConnectionFail10_2.Text = Commonlib.LANBETECMethod.GetLanguageText("NewFail_ConnectionCheck02");
			this.ConnectionFail10_3.Text = Commonlib.LANBETECMethod.GetLanguageText("NewFail_ConnectionCheck04");
			this.ButText.Text = Commonlib.LANBETECMethod.GetLanguageText("BACK_TEXT_TIP");
			this.CheckDefVisilibity = Visibility.Visible;
			this.CheckDefVisilibity2 = Visibility.Visible;
			this.CheckDefVisilibity3 = Visibility.Visible;
			// Images load from pack URIs into the application's resources, under the theme name
			// from AppConfigDefined. Each row's fail and default images share one file, and all
			// three rows use the same OK image.
			this.ConnectionFailImage01.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/ConnectionCheckDefaultO.png", UriKind.Absolute));
			this.ConnectionDefImage01.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/ConnectionCheckDefaultO.png", UriKind.Absolute));
			this.ConnectionOKImage01.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/ConnectionCheckOk.png", UriKind.Absolute));
			this.ConnectionFailImage02.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/ConnectionCheckDefaultT.png", UriKind.Absolute));
			this.ConnectionDefImage02.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/ConnectionCheckDefaultT.png", UriKind.Absolute));
			this.ConnectionOKImage02.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/ConnectionCheckOk.png", UriKind.Absolute));
			this.ConnectionFailImage03.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/ConnectionCheckDefaultTH.png", UriKind.Absolute));
			this.ConnectionDefImage03.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/ConnectionCheckDefaultTH.png", UriKind.Absolute));
			this.ConnectionOKImage03.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/ConnectionCheckOk.png", UriKind.Absolute));
			try
			{
				// A single animation object drives all three RotateTransforms, turning 0 to 360
				// degrees each second and repeating forever. Any exception here is swallowed, so
				// it does not propagate out of InitView.
				DoubleAnimation doubleAnimation = new DoubleAnimation();
				doubleAnimation.From = new double?((double)0f);
				doubleAnimation.To = new double?((double)360f);
				doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds((double)1f));
				doubleAnimation.RepeatBehavior = RepeatBehavior.Forever;
				this.Render1.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);
				this.Render2.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);
				this.Render3.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Switches the cursor to Wait, then after 500 ms on a background thread sends
		/// ShowWelcomMessage and a cursor message with a null cursor. Both messages are sent from
		/// that thread, not the UI thread, and IsBackground keeps the thread from holding the
		/// process open.
		/// </summary>
		private void ConnectionFail07_Click(object sender, RoutedEventArgs e)
		{
			Messenger.Default.Send<ShowCursorMessage>(new ShowCursorMessage
			{
				TaregCursor = Cursors.Wait
			});
			new Thread(delegate()
			{
				Thread.Sleep(500);
				Messenger.Default.Send<ShowWelcomMessage>(new ShowWelcomMessage());
				Messenger.Default.Send<ShowCursorMessage>(new ShowCursorMessage
				{
					TaregCursor = null
				});
			})
			{
				IsBackground = true
			}.Start();
		}

		/// <summary>
		/// Sends ShowNewDeviceMessage at once, with no cursor change or delay.
		/// </summary>
		private void ConnectionFail08_Click(object sender, RoutedEventArgs e)
		{
			Messenger.Default.Send<ShowNewDeviceMessage>(new ShowNewDeviceMessage());
		}

		/// <summary>
		/// Returns false when the OS version reported through WMI is below 10.0.18362. For example,
		/// "6.3.9600" gives false and "10.0.19045" gives true. A null Version, or any failure in
		/// the query or in parsing the version, leaves the result true.
		/// </summary>
		private bool CheckOsOk()
		{
			bool result = true;
			try
			{
				string queryString = "select * from win32_OperatingSystem";
				SelectQuery query = new SelectQuery(queryString);
				ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(query);
				foreach (ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
				{
					if (managementBaseObject["Version"] != null)
					{
						Version version = new Version(managementBaseObject["Version"].ToString());
						Version value = new Version(10, 0, 18362);
						if (value > version)
						{
							result = false;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
			}
			return result;
		}

		private void Text_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The report call runs first, then the message is sent, both on the UI thread that
			// handles the click.
			DataReportHelper.ReportE012();
			Messenger.Default.Send<ShowQRMessage>(new ShowQRMessage());
		}
	}
}
