/*
 * Hosts a borderless helper window that sits behind a cast window and plays a 300 ms grow or
 * shrink effect painted with the phone wallpaper. It is created off-screen. On load it gets its
 * extended window style and background. A caller passes from/to width and height plus a callback
 * to ChangeUIWithStoryBoard, which runs the callback once the effect ends. The callback is skipped
 * if the window was closed before then, and it runs at once without any effect while the cast
 * window is minimized.
 */
namespace Slogan.View
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Interop;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using System.Windows.Media.Imaging;

	/// <summary>
	/// EffectOwnerWindow.xaml 的交互逻辑
	/// </summary>
	[SetCornerForWindow("Root", "8", IsEnabledCorner = false)]
	[SetCornerForWindow("RootGrid", "8", IsEnabledCorner = false)]
	[SetCornerForWindow("ContentGrid", "8", IsEnabledCorner = false)]
	public partial class EffectOwnerWindow : GlobalBaseWindow
	{
		/// <summary>
		/// Native call used once in the Loaded handler to overwrite the window's extended style.
		/// </summary>
		[DllImport("User32.dll", EntryPoint = "SetWindowLong")]
		public static extern void SetWindowLong(IntPtr handle, int oldStyle, uint newStyle);

		protected log4net.ILog log = log4net.LogManager.GetLogger(typeof(EffectOwnerWindow));

		/// <summary>
		/// 是否已经Close()
		/// </summary>
		public bool IsClosed { get; private set; } = false;
		/// <summary>
		/// 投屏窗口
		/// </summary>
		public Window CastWindow = null;

		/// <summary>
		/// The Left and Top of -1000 keep the window off the visible desktop until a caller moves
		/// it.
		/// </summary>
		public EffectOwnerWindow()
		{
			InitializeComponent();

			this.Left = -1000;
			this.Top = -1000;
			this.Loaded += EffectOwnerWindow_Loaded;
			this.Unloaded += EffectOwnerWindow_Unloaded;
			this.Closed += EffectOwnerWindow_Closed;
		}

		/// <summary>
		/// Finalizer that only logs, so a missing log entry shows the window is still referenced
		/// somewhere.
		/// </summary>
		~EffectOwnerWindow()
		{
			log.Debug("dispose EffectOwnerWindow");
		}

		private void EffectOwnerWindow_Closed(object sender, EventArgs e)
		{
			// Read by the storyboard completion handler so a window closed mid-animation does not
			// run its callback or reset Topmost.
			this.IsClosed = true;
		}

		private void EffectOwnerWindow_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		private void EffectOwnerWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// The handle exists only after the window is shown, which is why this runs in Loaded
			// rather than the constructor.
			IntPtr handle0 = new WindowInteropHelper(this).Handle;
			//handle窗口句柄，-20分别用于获取和设置扩展窗口样式的起始索引
			SetWindowLong(handle0, -20, (uint)(0x00080000 | 0x00000080 | 0x00000020));

			this.SetBackgroundWithPhoneBg();
		}

		/// <summary>
		/// 动态变大变小
		/// </summary>
		public void ChangeUIWithStoryBoard(double fromw, double tow, double formh, double toh, Action CallBackAct)
		{
			// While the cast window is minimized no effect is played, but the callback still runs
			// so the caller's follow-up step is not lost.
			if(CastWindow != null && CastWindow.WindowState == WindowState.Minimized)
			{
				CallBackAct?.Invoke();
				return;
			}

			// The window is forced topmost for the length of the effect unless the cast window is
			// a SubPortraitWindow. The completion handler then restores the configured Topmost
			// value.
			if(!(CastWindow is SubPortraitWindow))
			{
				this.Topmost = true;
			}
			//（首先在OwnerWindow离场动画执行前）OwnerWindow的Background改变为当前投屏内容的大背景色
			SetBackgroundWithPhoneBg();

			//SI/PC 投屏助手窗口 变大变小
			Storyboard storyboard = new Storyboard();
			DoubleAnimation animation_Width = new DoubleAnimation();
			animation_Width.From = fromw;
			animation_Width.To = tow;
			animation_Width.Duration = TimeSpan.FromMilliseconds(300);
			// Width, height and opacity are animated on RootGrid, while the size limits and
			// position are animated on the window itself.
			Storyboard.SetTarget(animation_Width, this.RootGrid);
			Storyboard.SetTargetProperty(animation_Width, new PropertyPath(Window.WidthProperty));
			storyboard.Children.Add(animation_Width);

			DoubleAnimation animation_opacity = new DoubleAnimation();
			animation_opacity.From = 0.4;
			animation_opacity.To = 0.8;
			animation_opacity.Duration = TimeSpan.FromMilliseconds(300);
			Storyboard.SetTarget(animation_opacity, this.RootGrid);
			Storyboard.SetTargetProperty(animation_opacity, new PropertyPath(UIElement.OpacityProperty));
			storyboard.Children.Add(animation_opacity);

			// The window's Max and Min width both run to the target plus 20, so the window is
			// pinned to that exact width.
			DoubleAnimation animation_MaxWidth = new DoubleAnimation();
			animation_MaxWidth.From = fromw;
			animation_MaxWidth.To = tow + 20;
			animation_MaxWidth.Duration = TimeSpan.FromMilliseconds(300);
			Storyboard.SetTarget(animation_MaxWidth, this);
			Storyboard.SetTargetProperty(animation_MaxWidth, new PropertyPath(Window.MaxWidthProperty));
			storyboard.Children.Add(animation_MaxWidth);

			DoubleAnimation animation_MinWidth = new DoubleAnimation();
			animation_MinWidth.From = fromw;
			animation_MinWidth.To = tow + 20;
			animation_MinWidth.Duration = TimeSpan.FromMilliseconds(300);
			Storyboard.SetTarget(animation_MinWidth, this);
			Storyboard.SetTargetProperty(animation_MinWidth, new PropertyPath(Window.MinWidthProperty));
			storyboard.Children.Add(animation_MinWidth);

			DoubleAnimation animation_Left = new DoubleAnimation();
			animation_Left.From = this.Left;
			// The window is shifted left by half its growth so that it grows around its centre.
			// For example, fromw 200 and tow 300 give a final width of 320, so Left moves by (320
			// - 200) / 2 = 60.
			animation_Left.To = this.Left - (tow + 20 - fromw) / 2;
			animation_Left.Duration = TimeSpan.FromMilliseconds(300);
			Storyboard.SetTarget(animation_Left, this);
			Storyboard.SetTargetProperty(animation_Left, new PropertyPath(Window.LeftProperty));
			storyboard.Children.Add(animation_Left);



			DoubleAnimation animation_Height = new DoubleAnimation();
			animation_Height.From = formh;
			animation_Height.To = toh;
			animation_Height.Duration = TimeSpan.FromMilliseconds(300);
			Storyboard.SetTarget(animation_Height, this.RootGrid);
			Storyboard.SetTargetProperty(animation_Height, new PropertyPath(Window.HeightProperty));
			storyboard.Children.Add(animation_Height);

			DoubleAnimation animation_MaxHeight = new DoubleAnimation();
			animation_MaxHeight.From = formh;
			animation_MaxHeight.To = toh + 20;
			animation_MaxHeight.Duration = TimeSpan.FromMilliseconds(300);
			Storyboard.SetTarget(animation_MaxHeight, this);
			Storyboard.SetTargetProperty(animation_MaxHeight, new PropertyPath(Window.MaxHeightProperty));
			storyboard.Children.Add(animation_MaxHeight);

			DoubleAnimation animation_MinHeight = new DoubleAnimation();
			animation_MinHeight.From = formh;
			animation_MinHeight.To = toh + 20;
			animation_MinHeight.Duration = TimeSpan.FromMilliseconds(300);
			Storyboard.SetTarget(animation_MinHeight, this);
			Storyboard.SetTargetProperty(animation_MinHeight, new PropertyPath(Window.MinHeightProperty));
			storyboard.Children.Add(animation_MinHeight);

			DoubleAnimation animation_Top = new DoubleAnimation();
			animation_Top.From = this.Top;
			// Uses the same centring rule as Left. A shrink (toh smaller than formh) gives a
			// negative offset, so Top moves down.
			animation_Top.To = this.Top - (toh + 20 - formh) / 2;
			animation_Top.Duration = TimeSpan.FromMilliseconds(300);
			Storyboard.SetTarget(animation_Top, this);
			Storyboard.SetTargetProperty(animation_Top, new PropertyPath(Window.TopProperty));
			storyboard.Children.Add(animation_Top);

			//动画执行结束回调
			storyboard.Completed += (ss, ee) =>
			{
				if (IsClosed)
				{
					log.Debug($"[Animation], {nameof(ChangeUIWithStoryBoard)}() completed, {nameof(IsClosed)} = [{IsClosed}], return");
					return;
				}
				if (!(CastWindow is SubPortraitWindow))
				{
					this.Topmost = ConfigDataInfoHelper.getAutoTopmost();
				}
				CallBackAct?.Invoke();
				// Stopping the storyboard, clearing its children and removing it releases the
				// animation clocks once the callback has run.
				storyboard.Stop();
				storyboard.Children.Clear();
				storyboard.Remove();
			};
			// With FillBehavior.Stop, every animated property goes back to its non-animated value
			// after the 300 ms. The final size and position therefore last only if something else
			// sets them, such as the callback.
			storyboard.FillBehavior = FillBehavior.Stop;
			storyboard.Begin(this);//0.3s执行动画完成
		}

		private void SetBackgroundWithPhoneBg()
		{
			// A null or empty PhoneBgPath falls back to the theme's default wallpaper inside the
			// application package.
			string url = string.IsNullOrEmpty(ConstDefine.PhoneBgPath) ? "pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/defaultwall.png" : ConstDefine.PhoneBgPath;
			try
			{
				var mBitmapSave = new BitmapImage(new Uri(url));
				this.ContentGrid.Background = new ImageBrush(mBitmapSave) { Stretch = Stretch.Fill };
			}
			catch (Exception e)
			{
				log.Warn($"[Animation], {nameof(ChangeUIWithStoryBoard)}(), set ContentGrid.Background error, exception:", e);
			}
			// Uses RootGrid's measured size. This is 0 before the first layout pass, and
			// afterwards it reflects RootGrid's size at the moment of the call.
			ContentGrid.Width = RootGrid.ActualWidth;
			ContentGrid.Height = RootGrid.ActualHeight;
		}
	}
}
