/*
 * Runs the lifetime of one window that shows a phone display cast. The constructor claims the port
 * and records screen metrics. Loaded shows a CastOwnerWindow and an opening animation, then
 * initializes the sub window. The state, location and visibility handlers keep the Owner window in
 * step with this one. Closing goes through CloseDisplayid or MinCloseSub into CloseCast, which
 * quits native playback on a worker thread, drops the window from
 * ConstDefine.subPortraitWindowslist and closes it; Closed and Unloaded then release the port, the
 * hosted controls and the subscriptions. The receivemessage handlers filter app-wide messages by
 * PackageName or CurrentDisplayId and move UI changes onto the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Entity.OS13Message;
using Slogan.Model.FileTranInfo;
using Slogan.Model.JsonMedol;
using Slogan.View.GlobalArrange;
using Slogan.View.MaskWindows;
using Slogan.View.View_OS13._1;

namespace Slogan.View
{
	/// <summary>
	/// SubPortraitWindow.xaml 的交互逻辑
	/// </summary>
	public partial class SubPortraitWindow : BaseWindow, IGlobalArrageWindow
	{
		/// <summary>
		/// Stopped in PortraitWindow_Unloaded and disposed in DisposeView.
		/// </summary>
		System.Windows.Forms.Timer timerBar;
		System.Windows.Forms.Timer timerTopBar;

		/// <summary>
		/// Corner radius for SetFormRoundRectRgn; PortraitWindow_StateChanged passes 0 instead when
		/// the window is maximized in landscape.
		/// </summary>
		private int radius = 4;
		private bool isGragging = false;
		private double _maxHeight;
		private bool IsCloseAnimateWindow = false;
		private double _maxWidth;
		private bool isMax;
		private bool isClick;
		protected log4net.ILog log;
		private int screenstate;
		private bool isLock;
		private bool isnumlock;
		private int num;
		public double dpi;
		private bool isplay = false;
		private bool isclose = false;
		private double _W;
		private double _H;
		private double VW;
		private double VH;
		private double VL;
		private double VT;
		/// <summary>
		/// Divisor that turns window sizes into region and video sizes; it starts equal to dpi, but
		/// only this field is refreshed when display settings change.
		/// </summary>
		private double dpixishu;
		bool firstscrennstate = false;
		int TopHight = 28;
		int bottomHeight = 48;
		private int rotationtype;
		private string MaskToken;
		private int _temp;
		private int _temph;
		private double _maxTop;
		private double _maxLeft;
		private double _minTop;
		private double _minLeft;
		private double s = 0.7;
		private double h = 0.7;
		/// <summary>
		/// Closed in PortraitWindow_Closing, with any exception ignored.
		/// </summary>
		private EffectOwnerWindow effectOwner;
		public DateTime OpenTime;
		private object ffplayLocker = new object();
		public object lockUIObj = new object();
		private bool isCastOwnerWindowActivated;
		private bool AutoSizeChange;
		private bool CurrentClosed;
		/// <summary>
		/// Consumed at most once: ReceivedStartMirrorMessage checks and clears it under
		/// startMirrorLocker before calling InitCastInfo.
		/// </summary>
		private bool IsWaitStartMirror;
		private bool StartEndMessage;
		private int EndMessageCount;
		private bool ReconnectEndMessage;
		public bool canBeMax;
		public LoadDll.GetSizeCallBack callBack;
		public LoadDll.GetRotationCallBack RotationcallBack;
		public bool SDLInited;
		/// <summary>
		/// Also read on other instances: CloseCast checks it on the first remaining sub window
		/// before allowing mirroring again.
		/// </summary>
		private bool ReceivedStream;
		private bool lockInist;
		/// <summary>
		/// pc.Port cut to 16 bits; PortraitWindow_Closing uses it to find this window's entry in
		/// ConstDefine.DisplayIds.
		/// </summary>
		private ushort port;
		private bool FirstSizeCB;
		private bool MainuMaxChange;
		private DateTime downTime;
		private long eventcount;
		private bool UibcChanged;
		private bool inputIng;
		private bool IsSend;
		private bool isWhelling;
		private int oldTimetamp;
		private int currentTotaleVlaue;
		private int currentTotalhValue;
		private bool RealLeaved;
		private string executeFlag;
		private double DragOldLeft;
		private double DragOldTop;
		private List<FilesContent> LFCC;
		/// <summary>
		/// Nonzero while the window is hidden at a screen edge; the activation handlers branch on
		/// it.
		/// </summary>
		private int hideType;
		public bool OldTopMost;
		/// <summary>
		/// Set only by UpdateAutoHide.
		/// </summary>
		private bool AutoHide;
		private bool AutoTopmost;
		private object inputLockObj = new object();
		private bool isKeyDown;
		private int tempInput;
		private bool lockReInist;
		private bool StreamIsOK;
		public double currentLeft;

		public SubPortraitWindow(PortDefineClass pc, int mainWinRotationFlag) : this(pc, mainWinRotationFlag, 0, false, 0)
		{
		}

		/// <summary>
		/// A window for one phone display, cast on the port of pc, which it holds until it closes.
		/// mainWinRotationFlag is the rotation it opens in (1 landscape). An app relayed from the
		/// phone (isRelay) also brings the resolution of its display (width * 10000 + height) and
		/// its window size.
		/// </summary>
		public SubPortraitWindow(PortDefineClass pc, int mainWinRotationFlag, int resolution, bool isRelay, int winSize)
		{
			// The logger comes first because every later step, including the error paths, logs
			// through it.
			log = log4net.LogManager.GetLogger("WinForm");
			PortClass = pc;
			// Marks the port as taken for as long as this window lives; PortraitWindow_Closed sets
			// it back to false.
			PortClass.InUsed = true;
			port = (ushort)pc.Port;
			VideoRotation = mainWinRotationFlag;
			IsRelay = isRelay;
			RelaySize = resolution;
			RelayWinSize = winSize;
			OpenTime = DateTime.Now;
			InitializeComponent();
			// Each sub window drives its own native cast handle.
			CurrentObj = new CommSynergy();
			// Must run after IsRelay is set, because the report record's castType is chosen from
			// it.
			CreateSubReqEvent29CastParam();

			// The same system DPI seeds both dpi and dpixishu; later display changes refresh only
			// dpixishu.
			dpi = Commonlib.LANBETECMethod.GetSystemDPI();
			dpixishu = dpi;
			// Work area, primary screen and virtual desktop bounds are all captured here;
			// SystemEvents_DisplaySettingsChanged refreshes the same set.
			W = SystemParameters.WorkArea.Width;
			H = SystemParameters.WorkArea.Height;
			maxHeight = SystemParameters.PrimaryScreenHeight;
			maxWidth = SystemParameters.PrimaryScreenWidth;
			VW = SystemParameters.VirtualScreenWidth;
			VH = SystemParameters.VirtualScreenHeight;
			VL = SystemParameters.VirtualScreenLeft;
			VT = SystemParameters.VirtualScreenTop;
			// The phone's screen state as last reported, until a navigation message brings a new one.
			screenstate = Convert.ToInt32(ConstDefine.ScreenState);
			// A new GUID for each window, so two windows never share a mask token.
			MaskToken = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Starts a new report record stamped with the current time; castType is "2" for a relay
		/// window and "1" otherwise.
		/// </summary>
		public void CreateSubReqEvent29CastParam()
		{
			subReqEvent29CastParam = new SubReqEvent29CastParam();
			subReqEvent29CastParam.castType = IsRelay ? "2" : "1";
			subReqEvent29CastParam.startTime = DateTime.Now;
		}

		/// <summary>
		/// Closes the report record as a failure (result "1") after computing the negotiation and
		/// cast times; any error is logged and swallowed, so the caller is never interrupted by
		/// reporting.
		/// </summary>
		public void ReportCastFailByP2pTimeout()
		{
			try
			{
				subReqEvent29CastParam.CalP2pNegoTime();
				subReqEvent29CastParam.CalCastTime();
				subReqEvent29CastParam.result = "1";
				DataReportHelper.ReportS016(subReqEvent29CastParam);
			}
			catch (Exception ex)
			{
				log.Error("ReportCastFailByP2pTimeout.Err:" + ex.Message);
			}
		}

		private void PortraitWindow_Deactivated(object sender, EventArgs e)
		{
			// Both activation handlers clear Topmost, so the window never keeps itself above
			// others through activation.
			Topmost = false;
		}

		private void PortraitWindow_Activated(object sender, EventArgs e)
		{
			Topmost = false;
			if (hideType != 0)
			{
				// The fields are copied first so the log line records the values as they were
				// before the reset below.
				var hideTypeCopy = hideType;
				var isCastOwnerWindowActivated = this.isCastOwnerWindowActivated;
				log.Debug($"[UX], {nameof(SubPortraitWindow)} activated in edge-hide: hideType={hideTypeCopy}, isCastOwnerWindowActivated={isCastOwnerWindowActivated}" +
					(!isCastOwnerWindowActivated ? ", call ResetHide() to exit edge-hide" : ", keep edge-hide"));
				// An activation that came from clicking the CastOwnerWindow keeps the window at
				// the edge; any other activation brings it out through ResetHide.
				if (!isCastOwnerWindowActivated)
				{
					ResetHide();
				}
				// Cleared on every edge-hide activation, so one owner click suppresses exactly one
				// reset.
				this.isCastOwnerWindowActivated = false;
			}
		}
		private void PortraitWindow_Closing(object sender, CancelEventArgs e)
		{
		    if (ConstDefine.DisplayIds!=null)
		    {
		        // Clears the display id kept for this port, so the entry no longer points at a
		        // display once the window closes.
		        var itemSingle = ConstDefine.DisplayIds.Where(s => s.port == port).FirstOrDefault();
		        if (itemSingle!=null)
		        {
		            itemSingle.displayId = 0;
		        }
		    }

		    // The owner frame is collapsed and detached before closing, so it does not stay on
		    // screen after this window is gone.
		    if (Owner != null)
			{
				Owner.Visibility = Visibility.Collapsed;
				Owner = null;
			}
			try
			{
				if (effectOwner != null)
				{
					effectOwner.Close();
				}
			}
			catch{ }
		}

		private void PortraitWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (Owner != null)
			{
				try
				{
					Owner.Visibility = Visibility;
				}
				catch { }
			}
		}

		/// <summary>
		/// Keeps the Owner frame 10 px larger on every side. Example: a window at (100, 200) sized
		/// 400x800 gives an owner at (90, 190), 420 wide and 820 - tempH high.
		/// </summary>
		private void PortraitWindow_LocationChanged(object sender, EventArgs e)
		{
			try
			{
				if (Owner != null && this.WindowState != WindowState.Minimized)
				{
					// The owner is hidden while it is moved and resized, then shown again, so the
					// user sees only its final position.
					Owner.Visibility = System.Windows.Visibility.Hidden;
					Owner.Left = this.Left - 10;
					Owner.Top = this.Top - 10;
					Owner.Width = ActualWidth + 20;
					Owner.Height = ActualHeight + 20-tempH;
					double thei;
					try
					{
						// Min and max sizes are pinned to the same value so the owner cannot be
						// resized on its own; if this throws, the fallback uses the actual sizes
						// instead.
						Owner.MinHeight = Owner.MaxHeight = thei = this.Height + 20 - tempH;
						Owner.MinWidth = Owner.MaxWidth = thei = this.Width + 20;
					}
					catch { 
						Owner.MinHeight = Owner.MaxHeight = thei = this.ActualHeight + 20 - tempH;
						Owner.MinWidth = Owner.MaxWidth = thei = this.ActualWidth + 20;
					}
					Owner.Visibility = System.Windows.Visibility.Visible;
				}
			}
			catch { }
		}

		/// <summary>
		/// A maximize coming from the system is turned straight back into Normal. The rounded
		/// region is then rebuilt from the current size: Width 1440 with dpixishu 1.5 gives 960 +
		/// tempW.
		/// </summary>
		private void PortraitWindow_StateChanged(object sender, EventArgs e)
		{
			if (this.WindowState == WindowState.Maximized)
			{
				if (Owner != null)
				{
					Owner.WindowState = WindowState.Normal;
					Owner.Visibility = Visibility.Visible;
				}
				SendWindowStat(false);
				this.WindowState = System.Windows.WindowState.Normal;
				// A landscape window in the max layout gets square corners and 2 extra pixels of
				// height; every other case uses radius.
				if (VideoRotation ==1 && isMax)
				{
					Slogan.Dll.WindowUIHelper.SetFormRoundRectRgn(this, 0, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32((this.Height + 2) / dpixishu));
				}
				else
				{
					Slogan.Dll.WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32(this.Height / dpixishu));
				}
			}
			else if (this.WindowState == WindowState.Normal)
			{
				if (Owner != null)
				{
					Owner.WindowState = WindowState.Normal;
					Owner.Visibility = Visibility.Visible;
				}
				SendWindowStat(false);
				SetAutoHide();
				if (VideoRotation == 1 && isMax)
				{
					Slogan.Dll.WindowUIHelper.SetFormRoundRectRgn(this, 0, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32((this.Height + 2) / dpixishu));
				}
				else
				{
					Slogan.Dll.WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32(this.Height / dpixishu));
				}
				try
				{
					// Native failures here are ignored so that a state change never throws out of
					// the handler.
					CurrentObj.HeyCast_Mulit_WindowExposed();
				}catch { }
			}
			else if (this.WindowState == WindowState.Minimized)
			{
				// Minimizing hides the owner and leaves edge-hide before reporting the minimized
				// state, so the window does not come back in a hidden position.
				if (Owner != null)
				{
					Owner.Visibility = Visibility.Collapsed;
				}
				StopAutoHide();
				ResetHide();
				SendWindowStat(true);
			}
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			HwndSource source = (HwndSource)PresentationSource.FromVisual(this);
			// The hook can only be added once the HWND source exists, which is why it is added
			// here rather than in the constructor.
			source?.AddHook(Hook);
			base.OnSourceInitialized(e);
		}

		private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == WM_MOUSEHWHEEL)
			{
				// The high word of wParam, read as a signed 16-bit value, is the horizontal wheel
				// delta; for example, a high word of 0xFF88 gives -120.
				int tilt = (short)HIWORD(wParam);
				OnMouseTilt(tilt);
				return (IntPtr)1;
			}
			return IntPtr.Zero;
		}

		private static int HIWORD(IntPtr ptr)
		{
			// Reads through ToInt64 so a 64-bit pointer value does not overflow before the shift
			// and mask keep bits 16–31.
			return Convert.ToInt32((ptr.ToInt64() >> 16) & 0xFFFF);
		}

		private static int LOWORD(IntPtr ptr)
		{
			return Convert.ToInt32(ptr.ToInt64() & 0xFFFF);
		}

		private void OnMouseTilt(int tilt)
		{
			CheckDownMove(mousePoint, this, tilt);
		}

		private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
		{
			// All screen metrics are re-read because a monitor or DPI change makes the cached
			// values stale.
			ConstDefine.ResetScreenInfo();
			W = SystemParameters.WorkArea.Width;
			H = SystemParameters.WorkArea.Height;
			VW = SystemParameters.VirtualScreenWidth;
			VH = SystemParameters.VirtualScreenHeight;
			VL = SystemParameters.VirtualScreenLeft;
			VT = SystemParameters.VirtualScreenTop;
			dpixishu = Commonlib.LANBETECMethod.GetSystemDPI();
			maxHeight = SystemParameters.PrimaryScreenHeight;
			maxWidth = SystemParameters.PrimaryScreenWidth;
			bool showSwitch = false;
			ShowSwitchLoading();
			showSwitch = true;
			// Runs on a pool thread. After one second it resends the navigation bar state, and
			// after another second it shows the switch view again, asks for a screen copy, then
			// sends 20 window-moved notices 16 ms apart (about 320 ms in all).
			ThreadPool.QueueUserWorkItem(o =>
			{
				Thread.Sleep(1000);
				ShowVirtualNavigationMessage(new VirtualNavigationMessage() { Bar_state = ConstDefine.objXNState });
				if (showSwitch)
				{
					Thread.Sleep(1000);
					// ShowSwitchCatAgain touches the UI, so it is sent to the dispatcher rather
					// than run on the pool thread.
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						ShowSwitchCatAgain();
					}));
					try
					{
						CurrentObj.HeyCast_Mulit_Screen_Copy();
					}
					catch { }
					Task.Run(() =>
					{
						try
						{
							for (int i = 0; i < 20; i++)
							{
								try
								{
									CurrentObj.HeyCast_Mulit_WindowMoved();
								}
								finally
								{
									Thread.Sleep(16);
								}
							}
						}
						catch { }
					});
				}
			});
		}

		/// <summary>
		/// Each host's child is detached before the host is disposed. Because all the steps share
		/// one try block, an exception stops the rest of the teardown without any report.
		/// </summary>
		private void DisposeView()
		{
		    try
		    {
		        wfhtp.Child = null;
                wfhtp.Dispose();
                wfhtp = null;

                RightMenuIn.Child = null;
                RightMenuIn.Dispose();
                RightMenuIn = null;

                TopMenuIn.Child = null;
                TopMenuIn.Dispose();
                TopMenuIn = null;

                timerBar?.Dispose();
                timerBar = null;
                VideoCtrl1.Dispose();
                VideoCtrl1 = null;

                (RightMenu.Parent as System.Windows.Controls.Panel).Children.Remove(RightMenu);
                RightMenu.Dispose();
                RightMenu = null;
                (TopMenu.Parent as System.Windows.Controls.Panel).Children.Remove(TopMenu);
                TopMenu.Dispose();
                TopMenu = null;

                this.GridMain.Children.Clear();
            }
            catch
		    {
		    }

		    try
		    {
		        // Collects garbage twice after the controls are released.
		        GC.Collect();
		        GC.Collect();
		    }
		    catch
		    {
		    }
		}
		private void PortraitWindow_Closed(object sender, EventArgs e)
		{
			if (PortClass != null)
			{
				// Frees the port for another window; this pairs with InUsed = true in the
				// constructor.
				PortClass.InUsed = false;
			}
			DisposeView();

			DataReportHelper.ReportH005();
			DataReportHelper.ReportN002(this.appName);
			// A close that began in CloseDisplayid or MinCloseSub has already set isclose, so
			// CloseCast is not run a second time.
			if (!isclose)
			{
				CloseCast();
			}
			// Asks listeners to check the sub windows again now that this one is gone.
			Messenger.Default.Send(new SetQualityChangeStatusMessage() { CheckSubWindows = true });
		}
		private void PortraitWindow_Unloaded(object sender, RoutedEventArgs e)
		{
			// Detaches the handlers registered on the owner window in Loaded and on display
			// changes.
			if (castOwnerWindow != null)
			{
				castOwnerWindow.Activated -= CastOwnerWindow_Activated;
			}
			SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
			try
			{
				// Reports the session length in minutes since startTime; a failure there is
				// ignored.
				double tin = DateTime.Now.Subtract(startTime).TotalMinutes;
				DataReportHelper.ReportH003(tin.ToString());
			}
			catch{}
			Messenger.Default.Unregister(this);
			Messenger.Default.Unregister<CloseCastDisMessages>(new CloseCastDisMessages());
			try
			{
				timerBar?.Stop();
				maskWindows?.Close();
			}
			catch { }
			try
			{
				StopAutoHide();
				StopShowAgain();
			}
			catch { }
			try
			{
				StopdispatcherT();
				StopReconndispatcherT();
			}
			catch { }
			// Pairs with IncP2pRefCnt in PortraitWindow_Loaded, so every loaded window releases
			// its count once.
			LoadDll.GetInstance().DecP2pRefCnt(300000);
		}

		/// <summary>
		/// Native shutdown runs on a separate thread so the UI is not blocked, while Close is
		/// invoked synchronously on the dispatcher without waiting for that thread.
		/// </summary>
		public void CloseCast()
		{
			try
			{
				DisbledIME();

				StopRetryConnectThread();
				log.Debug("CloseCast port:" + port);
				Thread threadclose = new Thread(() =>
				{
					try
					{
						log.Debug("CloseCast");
						this.CurrentClosed = true;
						// When this is a relay window, it is the last sub window and no CaseWindow
						// exists, the quit uses mode 1 and also closes the Uibc channel; every
						// other case quits with mode 0.
						if (IsRelay && ConstDefine.subPortraitWindowslist.Count == 1 && ConstDefine.CaseWindow == null)
						{
							CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(1);
							CurrentObj.HeyCast_Mulit_CloseUibc();
						}
						else
							CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(0);
					}
					catch (Exception ex)
					{
						log.Debug($"CloseCast exception:{ex}");
					}
					finally
					{
						// Runs even if the quit threw. It removes every list entry with this
						// PackageName, not just this instance.
						ConstDefine.subPortraitWindowslist.RemoveAll(item => item.PackageName == this.PackageName);
						Task.Run(() => { Messenger.Default.Send(new SubWindowClosedMsg()); });
						if (IsRelay)
						{
							log.Info("CloseCast AllowStartMirrorMsg start");
							// Mirroring is allowed again only when no sub window is left, or the
							// first one left has already received its stream.
							if (ConstDefine.subPortraitWindowslist.Count == 0 || ConstDefine.subPortraitWindowslist[0].ReceivedStream)
							{
								Task.Run(() =>
								{
									Messenger.Default.Send(new AllowStartMirrorMsg() { IsAllow = true });
								});
								log.Info("CloseCast AllowStartMirrorMsg end");
							}
						}
					}
					// The handles are cleared only after the quit and cleanup, so the native calls
					// above still see a valid handler.
					CurrentHandler = System.IntPtr.Zero;
					try
					{
						CurrentObj.CurrentHandler = System.IntPtr.Zero;
					}
					catch (Exception)
					{
						log.Info("MulitHeyCast_Close_Mulit is wrong !");
					}

				});
				threadclose.Start();
				Dispatcher.Invoke(new Action(() => Close()));
			}
			catch (Exception ex)
			{
				log.Error(ex.ToString());
			}
		}
		private void BuildMask()
		{
			maskWindows = new MaskWindow();
		}
		private void CloasAndBuild()
		{
			maskWindows.Close();
			BuildMask();
		}
		/// <summary>
		/// Aborts the worker thread if one exists; any exception from the abort is ignored.
		/// </summary>
		private void StopdispatcherT()
		{
			if (dispatcherT != null)
			{
				try
				{
					dispatcherT.Abort();
				}
				catch { }
			}
		}

		/// <summary>
		/// The steps run in order: owner window, P2P reference count, rounded region, then the open
		/// animation. InitSubWindow runs only when that animation finishes.
		/// </summary>
		private void PortraitWindow_Loaded(object sender, RoutedEventArgs e)
		{
			castOwnerWindow = new CastOwnerWindow(this);
			castOwnerWindow.Activated += CastOwnerWindow_Activated;
			castOwnerWindow.Show();
			LoadDll.GetInstance().IncP2pRefCnt();
			Slogan.Dll.WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.ActualWidth / dpixishu) + tempW, Convert.ToInt32(this.ActualHeight / dpixishu));
			animationForPortraitWindow = new AnimationForPortraitWindow(this, this.TopGrid, this.ReconnectGrid, this.TopGrid.Height);
			animationForPortraitWindow.Show();
			animationForPortraitWindow.OpenWithAnimation(()=> { 
				InitSubWindow();
			});
		}
		private void CastOwnerWindow_Activated(object sender, EventArgs e)
		{
			//根据PM需求：收到开启边缘隐藏的消息时，投屏窗口保持隐藏状态
			//CastOwnerWindow在边缘隐藏的时候被点击激活
			if (hideType != 0)
			{
				// The flag must be set before Activate, because PortraitWindow_Activated reads it
				// to keep the window at the edge.
				isCastOwnerWindowActivated = true;
				Activate();
			}
		}

		#region receivemessage

		/// <summary>
		/// 展示P2P冲突弹窗
		/// </summary>
		/// <param name="obj"></param>
		private void ShowP2PConfictConfirmWin(P2PConfictConfirmMsg obj)
		{
			// Invoke is synchronous, so obj.Result is filled in before the sender continues. An
			// ErrorType other than 0 or 1 shows no dialog and leaves Result unchanged.
			this.Dispatcher.Invoke(() =>
		   {
			   string str = null;
			   if (obj.ErrorType == 0)
			   {
				   str = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0216");
			   }
			   else if (obj.ErrorType == 1)
			   {
				   str = string.Format(Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0217"), Commonlib.LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT"));
			   }
			   if (!string.IsNullOrEmpty(str))
			   {
				   ShowDialogMsgWin win = new ShowDialogMsgWin()
				   {
					   Title_Text = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0155"),
					   Content_Text = str,
					   Cancel_Text = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0162"),
					   Confirm_Text = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0167"),
					   LeftOffset = 233,
				   };
				   // While the animation window is visible it covers this one, so the dialog is
				   // centred on it instead.
				   if (animationForPortraitWindow != null && animationForPortraitWindow.Visibility == Visibility.Visible)
				   {
					   win.Owner = animationForPortraitWindow;
				   }
				   else
				   {
					   win.Owner = this;
				   }
				   win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				   win.ShowDialog();
				   obj.Result = win.DialogResult;
			   }
		   });
		}

		private object startMirrorLocker = new object();
		private void ReceivedStartMirrorMessage(StartMirrorMessage obj)
		{
			log.Debug("first relaywindow wait startmirror end!");
			// Runs on its own higher-priority thread; the locked check-and-clear makes repeated
			// messages start InitCastInfo only once.
			Thread tmp = new Thread(() =>
			{
				lock (startMirrorLocker)
				{
					if (IsWaitStartMirror)
					{
						IsWaitStartMirror = false;
						InitCastInfo();
					}
				}
			});
			tmp.Priority = ThreadPriority.AboveNormal;
			tmp.Start();
		}

		private void AppInfoUpdateAct(AppInfoUpdateMessage obj)
		{
			// A display id of 0 is excluded, so windows that do not have a display yet are matched
			// by package name alone.
			if (obj.PackageName == this.PackageName || (obj.DisplayId == this.CurrentDisplayId && obj.DisplayId != 0))
			{
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					AppName = obj.NewAppName;
				}));
			}
		}
		private void DisableFranAct(DisableFranMessage obj)
		{
			// IsBable controls the bottom mask, which is shown only while BottomGrid is visible.
			if (obj.IsBable)
			{
				BottomGridMask.Visibility = Visibility.Hidden;
			}
			else
			{
				if (BottomGrid.Visibility == Visibility.Visible)
				{
					BottomGridMask.Visibility = Visibility.Visible;
				}
			}
			// Isable switches maximize and close together (opacity 0.15 when off); the minimize
			// button follows only when IsMiniButSet.
			if (obj.Isable)
			{
				MaxWin.Opacity = 1;
				GrColse.Opacity = 1;
				MaxWin.IsEnabled = true;
				canBeMax = true;
				GrColse.IsEnabled = true;
				if (obj.IsMiniButSet)
				{
					MinWin.Opacity = 1;
					MinWin.IsEnabled = true;
				}
			}
			else
			{
				MaxWin.Opacity = 0.15;
				GrColse.Opacity = 0.15;
				MaxWin.IsEnabled = false;
				canBeMax = false;
				GrColse.IsEnabled = false;
				if (obj.IsMiniButSet)
				{
					MinWin.Opacity = 0.15;
					MinWin.IsEnabled = false;
				}
			}
		}

		private bool isTopMost = false;
		private int widthWin;
		private int heightWin;

		private void ChangeDragStatusAct(ChangeDialogDragMessage obj)
		{
			// At drag start, auto-hide stops and Topmost is saved and cleared; at drag end, both
			// are restored after 300 ms on a background thread.
			if (obj.DoDrag)
			{
				StopAutoHide();
				isTopMost = this.Topmost;
				this.Topmost = false;
				SetTopForDrag();
			}
			else
			{
				Thread tmp = new Thread(() =>
				{
					Thread.Sleep(300);
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						this.Topmost = isTopMost;
						SetAutoHide();
					}));
				});
				tmp.IsBackground = true;
				tmp.Start();
			}
		}

		private object closeLockObj = new object();
		/// <summary>
		/// 关投屏
		/// </summary>
		/// <param name="closeSub"></param>
		private void CloseDisplayid(CloseSubDiplayIdWindow closeSub)
		{
			// The lock and the isclose check keep this path from running again once a close has
			// begun.
			lock (closeLockObj)
			{
				if (isclose)
				{
					return;
				}
				try
				{
					log.Debug("CloseSubDiplayIdWindow: " + closeSub.CloseDisplayId);
					if (closeSub.CloseDisplayId == CurrentDisplayId)
					{
						// isclose is set on the UI thread. CloseCast runs only after the close
						// animation finishes, and nothing happens if no animation window exists.
						this.Dispatcher.BeginInvoke(new Action(() =>
						{
							isclose = true;
							IsCloseAnimateWindow = true;
							if (animationForPortraitWindow != null)
							{
								StopAutoHide();
								Messenger.Default.Send(new HideSafeMaskMessage() { DisplayId = CurrentDisplayId });
								animationForPortraitWindow.CloseWithAnimation(()=> this.CloseCast());
							}
						}));
					}
				}
				catch (Exception ex)
				{
				}
			}
		}

		private void MinCloseSub(MinCloseSubWindow minCloseSub)
		{

			try
			{
				// Relay-only requests skip normal windows, and relay windows close only when
				// CloseRelay is set.
				if (minCloseSub.OnlyRelay && !IsRelay)
				{
					return;
				}
				if (IsRelay && !minCloseSub.CloseRelay)
				{
					return;
				}

				// The disconnect tip is shown only for a relay window when the disconnect did not
				// come from the PC and no close is already under way.
				if (IsRelay && minCloseSub.ShowTip && !ConstDefine.DisconnectFromPC)
				{
                    log.Debug("received disconnect!close relay and show tip");
					if (!isclose)
					{
					    Task.Run(() => Messenger.Default.Send(new ShowDialogMsg("RelayDisconnect"), "ShowDialogMsg"));
					}
				}
				
				DataReportHelper.ReportH005();
				isclose = true;

				// Tells the phone to close the window for CurrentDisplayId. The length passed is
				// the string's character count.
				CmdDevData cmdDevData = new CmdDevData();
				cmdDevData.cmd_body = CurrentDisplayId.ToString();
				cmdDevData.cmd_type = "close_mirage_window";

				CmdDataJson cmdDataJson = new CmdDataJson();
				cmdDataJson.msg_type = "cmd";
				cmdDataJson.msg_body = cmdDevData;
				cmdDataJson.src_role = "pc";
				cmdDataJson.category = "synergy";
				cmdDataJson.timestamp = LANBETECMethod.GetTimeStamp();
				string cmdDataStr = JsonHelper.SerializeObject(cmdDataJson);
				log.Info("close_mirage_window"+cmdDataStr+"   " + AppName);
				LoadDll.GetInstance().WebSocketSendMessage(cmdDataStr, cmdDataStr.Length, 1);
                CloseCast();
            }
            catch { }

		}
		private void HideSafeMaskAct(HideSafeMaskMessage obj)
		{
			if (obj.DisplayId == CurrentDisplayId)
			{
				// Clears the flag and asks only the mask that belongs to this display and this
				// window's hash code to close.
				SafeMaskShowed = false;
				Messenger.Default.Send(new CloseSafeScreenMaskWindowMessage() { DisplayId = CurrentDisplayId, ParentHash = this.GetHashCode() });
			}
		}
		public bool SafeMaskShowed = false;
		private void ShowSafeMaskAct(ShowSafeMaskMessage obj)
		{
			if (obj.DisplayId == CurrentDisplayId)
			{
				// The flag stops a second mask being created for the same display.
				if (SafeMaskShowed)
				{
					return;
				}
				SafeMaskShowed = true;
				this.Dispatcher.Invoke(() =>
				{
					try
					{
						SafeScreenMaskWindow window = new SafeScreenMaskWindow(ContentGrid, wfhtp, this.GetHashCode(), CurrentDisplayId);
					}
					catch
					{

					}
				});

			}
		}

		private void OSUnlockMessageAct(OSUnlockMessage obj)
		{
			log.Debug("unlock os with ffplay_change:" + ConstDefine.CurrentChangeType);
			// The video is resized only when a change type of 0 or more has been recorded; the
			// sizes are divided by dpixishu first.
			if (ConstDefine.CurrentChangeType >= 0)
			{
				CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), ConstDefine.CurrentChangeType, 1);
			}
			try
			{
				CurrentObj.HeyCast_Mulit_WindowExposed();
			}catch { }
		}
		private void ChangeDropState(AllDropStateMessage obj)
		{
			// A relay window with no CaseWindow ignores requests to enable drop, while requests to
			// disable drop still apply.
			if (IsRelay && obj.AllDrop && ConstDefine.CaseWindow == null)
			{
				log.Debug("only relay cannot dragdrop");
			}
			else
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					this.AllowDrop = obj.AllDrop;
				}));
		}

		private void ChangeDropSameThreadState(AllDropStateMessageSameThread obj)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				this.AllowDrop = obj.AllDrop;
			}));
		}
		public void PhoneAppInfo(PhoneAppInfoMessage obj)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				try
				{
					this.AppName = obj.app_name;
				}
				catch (Exception e)
				{
				}

			}));

		}
		private void ShowToastAct(ShowToastMessage obj)
		{
			// Any toast already showing is asked to close before the new one is built from the
			// current grid sizes.
			Messenger.Default.Send<CloseToastMessage>(new CloseToastMessage());
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				try
				{
					ShowToastWindow tostwindow = new ShowToastWindow(ContentGrid, obj.ContentStr, obj.AutoClose, TopGrid.ActualHeight, BottomGrid.ActualHeight, HpBottmGrid.ActualWidth);
				}
				catch { }
			}));
		}

		private void UpdateSettingAct(UpdateSettingMessage obj)
		{
			try
			{
				// Only change type 0 (auto-hide) is handled; other types are ignored.
				switch (obj.ChangeType)
				{
					case 0:
						UpdateAutoHide(obj.ChangeBoolValue);
						break;
				}
			}
			catch { }
		}
		/// <summary>
		/// 更新自动隐藏到边缘
		/// </summary>
		/// <param name="autohide"></param>
		public void UpdateAutoHide(bool autohide)
		{
			if (autohide)
			{
				AutoHide = true;
				SetAutoHide();
			}
			else
			{
				// Turning auto-hide off also brings the window out of any edge-hide position.
				AutoHide = false;
				StopAutoHide();
				ResetHide();
			}
		}
		private void ShowErrorInfoMsg(ShowErrorInfoMessage4Cast obj)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				// Reuses the toast path; ShowToastAct itself queues the window creation on the
				// dispatcher again.
				ShowToastAct(new ShowToastMessage() { ContentStr = obj.ErrorMsg });
			}));
		}
		#endregion
	}
}
