using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Commonlib;
using DragMaskHelper.DragMask;

namespace Slogan.View.DragMask;

public partial class NewFiletransWindow : GlobalBaseWindow, INotifyPropertyChanged
{
	private FrameworkElement _placementTarget;

	private string tile;

	private string filenames;

	private string filetran;

	private string _FilePath;

	private long _TotalSize;

	private long _CurrentSize;

	public double dpi = LANBETECMethod.GetSystemDPI();

	public bool _AutoClose;

	private Thread AutoClostThread;

	private System.Windows.Threading.DispatcherTimer aTimer;

	private HideWindowForTaskBar hideWindow = new HideWindowForTaskBar();

	private bool IsFailed = false;

	private bool IsAutoClosing = false;

	[DllImport("Kernel32.dll", EntryPoint = "MoveFileEx")]
	public static extern int MoveFileEx(string sorceFile, string targetFile, uint dwFlags);

	public event PropertyChangedEventHandler PropertyChanged;

	public void NotifyPropertyChanged(string propertyName)
	{
		if (this.PropertyChanged != null)
		{
			this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public string ContentText { get; set; }

	public string Tile
	{
		get
		{
			return tile;
		}
		set
		{
			tile = value;
			NotifyPropertyChanged("Tile");
		}
	}

	public string FilePath
	{
		get
		{
			return _FilePath;
		}
		set
		{
			_FilePath = value;
			NotifyPropertyChanged("FilePath");
		}
	}

	public string Filenames
	{
		get
		{
			return filenames;
		}
		set
		{
			filenames = value;
			NotifyPropertyChanged("Filenames");
		}
	}

	public long TotalSize
	{
		get
		{
			return _TotalSize;
		}
		set
		{
			_TotalSize = value;
			NotifyPropertyChanged("TotalSize");
		}
	}

	public long CurrentSize
	{
		get
		{
			return _CurrentSize;
		}
		set
		{
			_CurrentSize = value;
			NotifyPropertyChanged("CurrentSize");
		}
	}

	public string Filetran
	{
		get
		{
			return filetran;
		}
		set
		{
			filetran = value;
		}
	}

	public NewFiletransWindow(FrameworkElement placementTarget, string tile, string whichone, long fileSize, bool AutoClose = true)
	{
		InitializeComponent();
		string fileName = Path.GetFileName(tile);
		TotalSize = fileSize;
		Tile = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_SEND") + "...";
		Filetran = whichone;
		FilePath = tile;
		Filenames = fileName;
		_AutoClose = AutoClose;
		_placementTarget = placementTarget;
		Window window = Window.GetWindow(placementTarget);
		try
		{
			if (window is MainWindow)
			{
				(window as MainWindow).ErrorHandler += ErrorAct;
			}
		}
		catch
		{
		}
		window.LocationChanged += Owner_LocationChanged;
		_placementTarget.SizeChanged += Owner_LocationChanged;
		base.Closing += NewFiletransWindow_Closing;
		startWatcher();
		if (window.IsVisible)
		{
			base.Owner = window;
			try
			{
				OnSizeLocationChanged();
				Show();
				hideWindow.Title = Tile;
				hideWindow.Show();
				if (AutoClose)
				{
					AutoCloseStart();
				}
			}
			catch
			{
			}
		}
		else
		{
			window.IsVisibleChanged += Owner_IsVisibleChanged;
		}
	}

	private void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		try
		{
			Window window = sender as Window;
			if ((sender as Window).IsVisible)
			{
				base.Owner = window;
				OnSizeLocationChanged();
				Show();
				hideWindow.Show();
				if (_AutoClose)
				{
					AutoCloseStart();
				}
			}
		}
		catch
		{
		}
	}

	private void ErrorAct(object sender, EventArgs e)
	{
		Tile = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
		borfail.Background = new SolidColorBrush(Color.FromRgb(236, 62, 80));
		IsFailed = true;
		StopTimer();
		try
		{
			hideWindow.StopProcess();
		}
		catch
		{
		}
		Close();
	}

	private void NewFiletransWindow_Closing(object sender, CancelEventArgs e)
	{
		if (CurrentSize < TotalSize && !IsAutoClosing)
		{
			SetCancel();
		}
		try
		{
			(base.Owner as MainWindow).ErrorHandler -= ErrorAct;
			base.Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
			base.Owner.LocationChanged -= Owner_LocationChanged;
			_placementTarget.SizeChanged -= Owner_LocationChanged;
			base.Owner = null;
		}
		catch
		{
		}
		try
		{
			hideWindow.Close();
		}
		catch
		{
		}
	}

	private void Owner_LocationChanged(object sender, EventArgs e)
	{
		OnSizeLocationChanged();
	}

	private void Grid_MouseEnter(object sender, MouseEventArgs e)
	{
		ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/Pro_BarS.png"));
	}

	private void ImColse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
	}

	private void Grid_MouseLeave(object sender, MouseEventArgs e)
	{
		ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/Pro_Bar.png"));
	}

	private void AutoCloseStart()
	{
		AutoClostThread = new Thread(delegate ()
		{
			Thread.Sleep(3000);
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				try
				{
					(base.Owner as MainWindow).ErrorHandler -= ErrorAct;
					base.Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
					base.Owner.LocationChanged -= Owner_LocationChanged;
					_placementTarget.SizeChanged -= Owner_LocationChanged;
					base.Owner = null;
					IsAutoClosing = true;
					StopTimer();
					try
					{
						hideWindow.StopProcess();
					}
					catch
					{
					}
					Close();
				}
				catch
				{
				}
			});
		});
		AutoClostThread.IsBackground = true;
		AutoClostThread.Start();
	}

	private void OnSizeLocationChanged()
	{
		try
		{
			Point point = _placementTarget.TranslatePoint(default(Point), base.Owner);
			Point point2 = new Point(_placementTarget.ActualWidth, _placementTarget.ActualHeight);
			base.Width = _placementTarget.ActualWidth;
			if (base.Owner.ActualWidth > base.Owner.ActualHeight)
			{
				jld.MaxWidth = 338.0;
			}
			else if (base.Owner.ActualWidth / base.Owner.ActualHeight > 0.5625)
			{
				jld.MaxWidth = 338.0;
			}
			else
			{
				jld.MaxWidth = base.Owner.ActualWidth;
			}
			HwndSource hwndSource = (HwndSource)PresentationSource.FromVisual(base.Owner);
			System.Windows.Media.CompositionTarget compositionTarget = hwndSource.CompositionTarget;
			point = compositionTarget.TransformToDevice.Transform(point);
			point2 = compositionTarget.TransformToDevice.Transform(point2);
			Win32.POINT screenPoint = new Win32.POINT(point);
			Win32.ClientToScreen(hwndSource.Handle, ref screenPoint);
			base.Left = screenPoint.X * dpi;
			base.Top = screenPoint.Y * dpi;
			Win32.POINT sizePoint = new Win32.POINT(point2);
			Win32.MoveWindow(((HwndSource)PresentationSource.FromVisual(this)).Handle, Convert.ToInt32(screenPoint.X), Convert.ToInt32(screenPoint.Y), sizePoint.X, sizePoint.Y, bRepaint: true);
		}
		catch
		{
		}
	}

	private void jld_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	{
		if (e.NewValue >= TotalSize)
		{
			try
			{
				hideWindow.StopProcess();
			}
			catch
			{
			}
			Close();
		}
	}

	private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		SetCancel();
		Thread thread = new Thread(delegate ()
		{
			Thread.Sleep(1000);
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				Close();
			});
		});
		thread.IsBackground = true;
		thread.Start();
	}

	private void SetCancel()
	{
		string path = Path.Combine(Path.GetTempPath(), "TempDirectory");
		string text = path + "\\cancle.tag";
		if (!File.Exists(text))
		{
			using (File.Create(text))
			{
			}
			MoveFileEx(text, null, 4u);
		}
		try
		{
			hideWindow.StopProcess();
		}
		catch
		{
		}
		try
		{
			(base.Owner as MainWindow).CloseMask();
		}
		catch
		{
		}
		try
		{
			(base.Owner as MainWindow).ShowInTaskbar = false;
		}
		catch
		{
		}
	}

	private void startWatcher()
	{
		try
		{
			StopTimer();
			ATimer_Tick(this, new EventArgs());
			aTimer = new System.Windows.Threading.DispatcherTimer();
			aTimer.Interval = new TimeSpan(0, 0, 1);
			aTimer.Tick += ATimer_Tick;
			aTimer.Start();
		}
		catch
		{
		}
	}

	private void StopTimer()
	{
		try
		{
			if (aTimer != null)
			{
				aTimer.Stop();
				aTimer = null;
			}
		}
		catch
		{
		}
	}

	private void ATimer_Tick(object sender, EventArgs e)
	{
		try
		{
			if (string.IsNullOrEmpty(FilePath))
			{
				return;
			}
			try
			{
				FileInfo fileInfo = new FileInfo(FilePath);
				CurrentSize = fileInfo.Length;
				try
				{
					hideWindow.SetProcess(CurrentSize * 1.0 / TotalSize);
				}
				catch
				{
				}
			}
			catch
			{
			}
		}
		catch
		{
		}
	}
}
