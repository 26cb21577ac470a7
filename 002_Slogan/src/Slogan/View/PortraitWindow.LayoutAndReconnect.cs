/*
 * Builds the portrait window's element tree in code and drives the screens shown while a cast
 * connection is lost, restored or switched. InitializeComponent nests the grids, hosts the video
 * PictureBox in a WindowsFormsHost inside a Viewbox, and wires every handler. The reconnect
 * methods swap one child control inside ReconnectGrid and toggle it against ContentGrid.
 * AutoReconnOKAct marks the link as connected. It then either negotiates P2P and requests
 * mirroring, or reinitialises the cast session through InitCastInfo4Reconnect on a background
 * thread. ShowReconnect tears down playback and zeroes CurrentHandler.
 */
using CefSharp;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.View.ViewControl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
namespace Slogan.View
{
    public partial class PortraitWindow : BaseWindow, GlobalArrange.IGlobalArrageWindow
	{
		/// <summary>
		/// These element fields are null until InitializeComponent assigns them, so code that
		/// touches them needs it to have run first.
		/// </summary>
		internal PortraitWindow WinScreen;
		internal System.Windows.Shell.TaskbarItemInfo taskBarItemInfo1;
		internal Grid GridMain;
		internal Grid SPGrid;
		internal Grid ContentGrid;
		internal TextBox PhoneInput;
		internal PopupEx InputPopup;
		internal Grid TBRoot;
		internal TextBlock InputLabel;
		internal Viewbox VB;
		internal WindowsFormsHost wfhtp;
		internal System.Windows.Forms.PictureBox VideoCtrl1;
		internal WindowsFormsHost RightMenu;
		internal ElementHost RightMenuIn;
		internal Grid HpBottmGrid;
		internal Image HpImCastNaBack;
		internal Image HpImCastNaMain;
		internal Image HpImCastNaApp;
		internal Grid BackgroundBG;
		internal TextBlock txtbox;
		internal Grid TopGrid;
		internal Grid LeftTip;
		internal ToolTip TipPop;
		internal WrapPanel wrapPanel1;
		internal Image ImKeep1;
		internal TextBlock TxtAppName;
		internal Viewbox ImKeep;
		internal TextBlock txtLogo;
		internal Button NewWinButton;
		internal Grid MinWin;
		internal Image ImMin;
		internal Grid MaxWin;
		internal Image Immax;
		internal Grid GrColse;
		internal Image ImColse;
		internal Grid BottomGrid;
		internal Image ImCastNaApp;
		internal Image ImCastNaMain;
		internal Image ImCastNaBack;
		internal Grid BottomGridMask;
		internal Grid ReconnectGrid;
		internal Image DragFile;
		internal Grid MaskGrid;

		/// <summary>
		/// Only the four right angles are keys; any other angle has no entry.
		/// </summary>
		private static readonly Dictionary<short, System.Windows.Media.Imaging.Rotation> angleToRotationMap = new Dictionary<short, System.Windows.Media.Imaging.Rotation>
		{
			{ 0, System.Windows.Media.Imaging.Rotation.Rotate0 },
			{ 90, System.Windows.Media.Imaging.Rotation.Rotate90 },
			{ 180, System.Windows.Media.Imaging.Rotation.Rotate180 },
			{ 270, System.Windows.Media.Imaging.Rotation.Rotate270 }
		};

		/// <summary>
		/// In a WPF Grid, later children draw on top. ReconnectGrid is added last to SPGrid, so it
		/// covers the video, and MaskGrid covers everything in GridMain. Mouse input over the video
		/// reaches the WinForms PictureBox rather than ContentGrid, so its handlers are attached to
		/// VideoCtrl1 itself.
		/// </summary>
		public void InitializeComponent()
		{
			WinScreen = this;
			taskBarItemInfo1 = new System.Windows.Shell.TaskbarItemInfo();
			TaskbarItemInfo = taskBarItemInfo1;

			GridMain = new Grid();
			SPGrid = new Grid();
			GridMain.Children.Add(SPGrid);

			ContentGrid = new Grid();
			ContentGrid.MouseLeftButtonDown += ContentGrid_MouseLeftButtonDown;
			ContentGrid.MouseLeftButtonUp += ContentGrid_MouseLeftButtonUp;
			ContentGrid.MouseRightButtonDown += ContentGrid_MouseRightButtonDown;
			ContentGrid.MouseWheel += ContentGrid_MouseWheel;
			ContentGrid.MouseMove += ContentGrid_MouseMove;
			ContentGrid.MouseEnter += ContentGrid_MouseEnter;
			ContentGrid.MouseLeave += ContentGrid_MouseLeave;
			SPGrid.Children.Add(ContentGrid);

			PhoneInput = new TextBox();
			PhoneInput.PreviewKeyDown += PhoneInput2_PreviewKeyDown;
			PhoneInput.PreviewKeyUp += PhoneInput_PreviewKeyUp;
			PhoneInput.PreviewTextInput += PhoneInput2_PreviewTextInput;
			ContentGrid.Children.Add(PhoneInput);

			InputLabel = new TextBlock();
			TBRoot = new Grid();
			TBRoot.Children.Add(InputLabel);
			InputPopup = new PopupEx();
			InputPopup.Child = TBRoot;
			ContentGrid.Children.Add(InputPopup);

			VideoCtrl1 = new System.Windows.Forms.PictureBox();
			VideoCtrl1.MouseDown += VideoCtrl1_MouseDown;
			VideoCtrl1.MouseUp += VideoCtrl1_MouseUp;
			VideoCtrl1.MouseWheel += VideoCtrl1_MouseWheel;
			VideoCtrl1.MouseMove += VideoCtrl1_MouseMove;
			VideoCtrl1.MouseLeave += rightBtnMouseLeave;
			VideoCtrl1.MouseEnter += VideoCtrl1_MouseEnter;
			VideoCtrl1.SizeChanged += VideoCtrl1_SizeChanged;
			VideoCtrl1.ClientSizeChanged += VideoCtrl1_ClientSizeChanged;
			wfhtp = new WindowsFormsHost();
			wfhtp.Child = VideoCtrl1;
			VB = new Viewbox();
			VB.Child = wfhtp;
			ContentGrid.Children.Add(VB);

			RightMenuIn = new ElementHost();
			RightMenu = new WindowsFormsHost();
			RightMenu.Child = RightMenuIn;
			RightMenu.MouseEnter += RightMenu_MouseEnter;
			RightMenu.MouseMove += RightMenu_MouseMove;
			RightMenu.MouseLeave += RightMenu_MouseLea;
			ContentGrid.Children.Add(RightMenu);

			HpBottmGrid = new Grid();
			HpBottmGrid.MouseEnter += RightMenu_MouseEnter;
			HpBottmGrid.MouseMove += RightMenu_MouseMove;
			HpBottmGrid.MouseLeave += RightMenu_MouseLea;
			HpImCastNaBack = new Image();
			HpBottmGrid.Children.Add(CreateNavButton(HpImCastNaBack, ImCastNaBack_MouseLeftButtonDown, ImCastNaBack_MouseLeftButtonUp, Grid_MouseEnter_H, Grid_MouseLeave_H));
			HpImCastNaMain = new Image();
			HpBottmGrid.Children.Add(CreateNavButton(HpImCastNaMain, ImCastNaMain_MouseLeftButtonDown, ImCastNaMain_MouseLeftButtonUp, Grid_MouseEnter_H, Grid_MouseLeave_H));
			HpImCastNaApp = new Image();
			HpBottmGrid.Children.Add(CreateNavButton(HpImCastNaApp, ImCastNaApp_MouseLeftButtonDown, ImCastNaApp_MouseLeftButtonUp, Grid_MouseEnter_H, Grid_MouseLeave_H));
			ContentGrid.Children.Add(HpBottmGrid);

			BackgroundBG = new Grid();
			txtbox = new TextBlock();
			BackgroundBG.Children.Add(txtbox);
			SPGrid.Children.Add(BackgroundBG);

			TopGrid = new Grid();
			TopGrid.MouseEnter += TopGrid_MouseEnter;
			TopGrid.MouseLeave += TopGrid_MouseLeave;
			TopGrid.MouseMove += TopGrid_MouseMove;

			LeftTip = new Grid();
			TipPop = new ToolTip();
			LeftTip.ToolTip = TipPop;
			wrapPanel1 = new WrapPanel();
			wrapPanel1.MouseEnter += ImKeepGrid_MouseEnter;
			wrapPanel1.MouseLeave += ImKeepGrid_MouseLeave;
			ImKeep1 = new Image();
			wrapPanel1.Children.Add(ImKeep1);
			TxtAppName = new TextBlock();
			TxtAppName.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("AppName") { Source = this });
			wrapPanel1.Children.Add(TxtAppName);
			txtLogo = new TextBlock();
			ImKeep = new Viewbox();
			ImKeep.Child = txtLogo;
			wrapPanel1.Children.Add(ImKeep);
			LeftTip.Children.Add(wrapPanel1);
			NewWinButton = new Button();
			NewWinButton.Click += NewWinButton_Click;
			LeftTip.Children.Add(NewWinButton);
			TopGrid.Children.Add(LeftTip);

			ImMin = new Image();
			// The title-bar images start as their mouse-leave handlers set them, so that they have a size and take the mouse.
			ImMin.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/CastMin.png"));
			MinWin = new Grid();
			MinWin.Children.Add(ImMin);
			MinWin.MouseLeftButtonDown += ImMin_MouseLeftButtonDown;
			MinWin.MouseLeftButtonUp += Grid_MouseLeftButtonUp_1;
			MinWin.MouseEnter += Grid_MouseEnter2;
			MinWin.MouseLeave += Grid_MouseLeave2;
			MinWin.MouseMove += Grid_MouseMove;
			TopGrid.Children.Add(MinWin);

			Immax = new Image();
			Immax.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/CastMax.png"));
			MaxWin = new Grid();
			MaxWin.Children.Add(Immax);
			MaxWin.MouseLeftButtonDown += Immax_MouseLeftButtonDown;
			MaxWin.MouseLeftButtonUp += Grid_MouseLeftButtonUp_2;
			MaxWin.MouseEnter += Grid_MouseEnter3;
			MaxWin.MouseLeave += Grid_MouseLeave3;
			MaxWin.MouseMove += Grid_MouseMove;
			TopGrid.Children.Add(MaxWin);

			ImColse = new Image();
			ImColse.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/CastColse.png"));
			GrColse = new Grid();
			GrColse.Children.Add(ImColse);
			GrColse.MouseLeftButtonDown += ImColse_MouseLeftButtonDown;
			GrColse.MouseLeftButtonUp += Grid_MouseLeftButtonUp_3;
			GrColse.MouseEnter += Grid_MouseEnter4;
			GrColse.MouseLeave += Grid_MouseLeave4;
			GrColse.MouseMove += Grid_MouseMove;
			TopGrid.Children.Add(GrColse);
			SPGrid.Children.Add(TopGrid);

			BottomGrid = new Grid();
			ImCastNaApp = new Image();
			BottomGrid.Children.Add(CreateNavButton(ImCastNaApp, ImCastNaApp_MouseLeftButtonDown, ImCastNaApp_MouseLeftButtonUp, Grid_MouseEnter, Grid_MouseLeave));
			ImCastNaMain = new Image();
			BottomGrid.Children.Add(CreateNavButton(ImCastNaMain, ImCastNaMain_MouseLeftButtonDown, ImCastNaMain_MouseLeftButtonUp, Grid_MouseEnter, Grid_MouseLeave));
			ImCastNaBack = new Image();
			BottomGrid.Children.Add(CreateNavButton(ImCastNaBack, ImCastNaBack_MouseLeftButtonDown, ImCastNaBack_MouseLeftButtonUp, Grid_MouseEnter, Grid_MouseLeave));
			BottomGridMask = new Grid();
			BottomGrid.Children.Add(BottomGridMask);
			SPGrid.Children.Add(BottomGrid);

			ReconnectGrid = new Grid();
			SPGrid.Children.Add(ReconnectGrid);

			DragFile = new Image();
			GridMain.Children.Add(DragFile);
			MaskGrid = new Grid();
			GridMain.Children.Add(MaskGrid);

			Content = GridMain;

			// The window's own events: life cycle, keys to the phone, double-click on the title
			// bar and dragging the window.
			Loaded += PortraitWindow_Loaded;
			Unloaded += PortraitWindow_Unloaded;
			Activated += PortraitWindow_Activated;
			Deactivated += PortraitWindow_Deactivated;
			StateChanged += PortraitWindow_StateChanged;
			Closing += PortraitWindow_Closing;
			Closed += PortraitWindow_Closed;
			KeyDown += WinScreen_KeyDown;
			KeyUp += WinScreen_KeyUp;
			MouseDoubleClick += WinScreen_MouseDoubleClick;
			MouseMove += Window_MouseMove;
		}

		/// <summary>
		/// Both navigation bars build their cells through this method and share the click handlers,
		/// but each bar passes its own enter and leave handlers. HpBottmGrid adds its cells as
		/// Back, Main, App; BottomGrid adds them as App, Main, Back.
		/// </summary>
		private static Grid CreateNavButton(Image image, MouseButtonEventHandler down, MouseButtonEventHandler up, MouseEventHandler enter, MouseEventHandler leave)
		{
			// Transparent, as the mouse-leave handler sets it, so that the cell takes the mouse from the start.
			Grid grid = new Grid() { Background = System.Windows.Media.Brushes.Transparent };
			grid.Children.Add(image);
			grid.MouseLeftButtonDown += down;
			grid.MouseLeftButtonUp += up;
			grid.MouseEnter += enter;
			grid.MouseLeave += leave;
			return grid;
		}

		/// <summary>
		/// Stamps a fresh start time and a zero negotiation time on the event record.
		/// Dispatcher.Invoke then blocks the calling thread until StartSendStartMirro(false)
		/// finishes on the UI thread.
		/// </summary>
		private void InitCastInfo4Reconnect(Entity.ConMessage.ReConnectMessage obj)
		{
			log.Debug("received ReConnectMessage StartSendStartMirro");
			subReqEvent29CastParam.startTime = DateTime.Now;
			subReqEvent29CastParam.p2pNegoTime = "0";
			Dispatcher.Invoke(delegate
			{
				StartSendStartMirro(false);
			});
		}

		private void InitCastInfo4Reconnect()
		{
			// While one initialisation is inside the guarded block, a second call returns at once
			// without doing anything.
			if (lockReInist)
			{
				return;
			}
			lockReInist = true;
			// This is the same port that AutoReconnOKAct passes to Notify_HeySynergy_Start_Mirror.
			ushort pPort = 7236;
			try
			{
			// Each callback is created once and stored, so every reconnect passes the same
			// delegate instances.
			if (mulitSizeCB == null)
			{
				mulitSizeCB = SizeCallback;
			}
			if (mulitRotaCB == null)
			{
				mulitRotaCB = RotationCallback;
			}
			if (uibcDataCB == null)
			{
				uibcDataCB = UIBCDataCallback;
			}
			if (hcb == null)
			{
				hcb = HeyCastInitMethond;
			}
			log.Debug("M1-M7Log:回链握手之前");
			// With no peer IP, CurrentHandler keeps its previous value, and the socket step below
			// is skipped.
			if (!string.IsNullOrEmpty(Global.Strpeerip))
			{
				CurrentHandler = CommSynergy.MulitHeyCast_Mulit_Init(Global.Strpeerip, pPort, hcb, mulitSizeCB, mulitRotaCB, uibcDataCB);
				try
				{
					CurrentObj.CurrentHandler = CurrentHandler;
				}
				catch
				{
				}
			}
			else
			{
				log.Debug("IP is null");
			}
			}
			finally
			{
				// The guard is released before the socket step, so that step runs outside it.
				lockReInist = false;
			}
			try
			{
				// The socket step needs both a non-zero handle and a peer IP; any exception from
				// it is discarded.
				if (CurrentHandler != IntPtr.Zero && !string.IsNullOrEmpty(Global.Strpeerip))
				{
					CommSynergy.HeyCast_Mulit_InitSocket(CurrentHandler, Global.Strpeerip, pPort);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Global.Strpeerip, set here, is the address InitCastInfo4Reconnect connects to. If
		/// CurrentDeviceInfo is null, the exception is logged and Strpeerip keeps its old value.
		/// </summary>
		private void ShowCast()
		{
			Global.ConnedState = ConnState.conned;
			ConstDefine.ConningState = ConnState.conned;
			try
			{
				string wifiip = ConstDefine.CurrentDeviceInfo.Wifiip;
				if (string.IsNullOrEmpty(wifiip))
				{
					Global.Strpeerip = "";
					log.Debug("IP is null");
				}
				else
				{
					Global.Strpeerip = wifiip;
				}
			}
			catch (Exception ex)
			{
				log.Error(ex.ToString());
			}
		}

		private void StopReconndispatcherT()
		{
			if (ReconndispatcherT != null)
			{
				try
				{
					// Exceptions from Abort are discarded, and the field still refers to the old
					// thread.
					ReconndispatcherT.Abort();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Shows the loading control, marks the link connected, and stops any earlier worker. It
		/// then starts a new worker that picks one of three reconnect paths. AutoReconnecting is
		/// cleared as soon as that worker starts, not when it finishes.
		/// </summary>
		private void AutoReconnOKAct(Entity.ConMessage.ConnectOkMessage obj)
		{
			log.Debug(string.Format("AutoReconnOKAct action type->[{0}]", obj.ConType));
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				if (connectSuccess == null)
				{
					connectSuccess = new NewConnectionUserCtrl();
				}
				ReconnectGrid.Children.Clear();
				ReconnectGrid.Children.Add(connectSuccess);
			});
			Dispatcher.Invoke(delegate
			{
				ShowCast();
				Messenger.Default.Send(new DisableFranMessage
				{
					Isable = true,
					IsBable = true
				});
				// The flag is cleared before the worker starts, so the 500 ms check below only
				// sees an end signal that arrives after this point.
				ReconnectEndMessage = false;
				StopReconndispatcherT();
			});
			ReconndispatcherT = new Thread((ThreadStart)delegate
			{
				try
				{
					// With OAF pairing outside QR mode, a non-P2P link first opens P2P. A result
					// of -1 reports the failure, falls back to the break screen and stops. A
					// result of -2 reports the failure but continues.
					if (ConstDefine.OAFPairType != OAFPairType.NONE && !ConstDefine.ConnectByQR)
					{
						if (obj.ConType != ConnectType.P2P && !ConstDefine.IsP2P_Connect)
						{
							// A record that has already been reported is replaced, so this
							// attempt's times go into a fresh one.
							if (subReqEvent29CastParam.IsReported)
							{
								CreateSubReqEvent29CastParam();
							}
							subReqEvent29CastParam.p2pStartTime = DateTime.Now;
							log.Debug("btconnected start p2p connect");
							int num = LoadDll.GetInstance().StartConnectP2P(true);
							if (num == -1)
							{
								ReportCastFailByP2pTimeout();
								log.Info($"AutoReconnecting fail! wait P2P timeout！ConstDefine.CurrentDeviceInfo is{ConstDefine.CurrentDeviceInfo}");
								IsWaitStartMirror = false;
								AcceptAutoReConnectAct(new Entity.ConMessage.AutoReConnectingMessage());
								return;
							}
							if (num == -2)
							{
								Messenger.Default.Send(new CloseCastDisMessages());
								ReportCastFailByP2pTimeout();
							}
						}
						// Mirroring is requested only when the link itself is P2P.
						if (obj.ConType == ConnectType.P2P)
						{
							subReqEvent29CastParam.CalP2pNegoTime();
							LoadDll.GetInstance().Notify_HeySynergy_Start_Mirror(true, ConstDefine.LocalDeviceId, 7236, "", false);
							IsWaitStartMirror = true;
						}
					}
					else if (ConstDefine.IsBradaviaPhone && ConstDefine.IsApiLevelLowerThanTarget(1200))
					{
						InitCastInfo4Reconnect();
						Thread.Sleep(2000);
					}
					else
					{
						// The wait gives an end-of-reconnect signal time to arrive. If one came,
						// it is consumed and no reinitialisation happens.
						Thread.Sleep(500);
						if (ReconnectEndMessage)
						{
							ReconnectEndMessage = false;
							log.Debug("reconnect start mirro have been back!!");
							return;
						}
						else
						{
							InitCastInfo4Reconnect();
							Thread.Sleep(2000);
						}
					}
					// Files are resent only on the paths without OAF pairing, or when connected by
					// QR.
					if (ConstDefine.OAFPairType == OAFPairType.NONE || ConstDefine.ConnectByQR)
					{
						Messenger.Default.Send(new ResendFileMessage());
					}
				}
				catch
				{
				}
			});
			ReconndispatcherT.IsBackground = true;
			ReconndispatcherT.Start();
			ConstDefine.AutoReconnecting = false;
		}

		private void ShowLoading()
		{
			if (connectSuccess == null)
			{
				connectSuccess = new NewConnectionUserCtrl();
			}
			ReconnectGrid.Children.Clear();
			ReconnectGrid.Children.Add(connectSuccess);
			ReconnectGrid.Visibility = Visibility.Visible;
			ContentGrid.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// The fail control is created once and reused on later failures.
		/// </summary>
		private void ShowReconnectFailAct(AutoReConnectTimeoutMessage obj)
		{
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				if (reconnectFail == null)
				{
					reconnectFail = new ConnectionFailUserCtrl();
				}
				ReconnectGrid.Children.Clear();
				ReconnectGrid.Children.Add(reconnectFail);
			});
		}

		private void ShowStartBroUIAct(AutoReStartShowBroMessage obj)
		{
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				// A new control is created every time, unlike the other reconnect screens, which
				// are cached.
				startReconnect = new ConnectionReturnUserCtrl();
				ReconnectGrid.Children.Clear();
				ReconnectGrid.Children.Add(startReconnect);
			});
		}

		/// <summary>
		/// Ignored when DisconnectFromPC is set. Otherwise it clears the current app and title tip,
		/// closes sub-windows, and undoes rotation. It then queues the break screen, whose
		/// ShowReconnect call stops playback.
		/// </summary>
		private void AcceptAutoReConnectAct(Entity.ConMessage.AutoReConnectingMessage obj)
		{
			if (ConstDefine.DisconnectFromPC)
			{
				return;
			}
			ConstDefine.AutoReconnectStart = false;
			FirstSizeCB = true;
			ConstDefine.CurrentAppInfo = null;
			ShowLauncherTip(null);
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				Messenger.Default.Send(new MinCloseSubWindow
				{
					CloseRelay = true
				});
			});
			ConfigDataInfoHelper.UpdateRemeber("1");
			ConstDefine.AutoReconnecting = true;
			DisbledIME();
			// Rotation state 1 is reset to 0, and the navigation bar is redrawn without keeping
			// its position.
			if (VideoRotation == 1)
			{
				isMax = false;
				VideoRotation = 0;
				ShowVirtualNavigationMessageThread(new VirtualNavigationMessage
				{
					Bar_state = ConstDefine.objXNState,
					NotKeepPosition = true
				});
			}
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				base.Cursor = Cursors.Arrow;
				if (connectAutoBreak == null)
				{
					connectAutoBreak = new ConnectionBreakUserCtrl();
				}
				ShowReconnect();
				ReconnectGrid.Children.Clear();
				ReconnectGrid.Children.Add(connectAutoBreak);
			});
			try
			{
				// This disconnect runs on the calling thread and may run before the queued UI work
				// above.
				LoadDll.GetInstance().CS_API_ICDF_Input_DisConnect();
			}
			catch
			{
			}
		}

		private void AutoConnectCancelAct(AutoReConnectCancelMessage obj)
		{
			// BLE cancellation runs on a background thread. When the request came from a BLE
			// cancel, CancelBleConn is skipped and StopOAFAdvertise gets 0 instead of 1000.
			Thread thread = new Thread((ThreadStart)delegate
			{
				if (!obj.FromCancelBle)
				{
					LoadDll.GetInstance().CS_API_CancelBleConn();
					LoadDll.GetInstance().StopOAFAdvertise(unexpected: true, 1000);
				}
				else
				{
					LoadDll.GetInstance().StopOAFAdvertise(unexpected: true, 0);
				}
			});
			thread.IsBackground = true;
			thread.Start();
			if (VideoRotation == 1)
			{
				VideoRotation = 0;
				ShowVirtualNavigationMessageThread(new VirtualNavigationMessage
				{
					Bar_state = ConstDefine.objXNState,
					NotKeepPosition = true
				});
			}
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				if (connectAutoBreak == null)
				{
					connectAutoBreak = new ConnectionBreakUserCtrl();
				}
				ReconnectGrid.Children.Clear();
				ReconnectGrid.Children.Add(connectAutoBreak);
			});
		}

		/// <summary>
		/// The loading control is made visible before the video parts are hidden. The forced layout
		/// pass and the 50 ms sleep both block the UI thread. ShowSwitchCatAgain reverses these
		/// steps.
		/// </summary>
		private void ShowSwitchLoading()
		{
			if (connectSuccess == null)
			{
				connectSuccess = new NewConnectionUserCtrl();
			}
			ReconnectGrid.Children.Clear();
			ReconnectGrid.Children.Add(connectSuccess);
			UpdateLayout();
			ReconnectGrid.Visibility = Visibility.Visible;
			Thread.Sleep(50);
			VB.Visibility = Visibility.Collapsed;
			ContentGrid.Visibility = Visibility.Collapsed;
			wfhtp.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Only saved backgrounds are restored. Each saved value is nulled afterwards, so a second
		/// call changes nothing.
		/// </summary>
		private void ResetSwitchLoadingBG()
		{
			if (oldWfBg != null)
			{
				wfhtp.Background = oldWfBg;
			}
			oldWfBg = null;
			if (contentOldBg != null)
			{
				ContentGrid.Background = contentOldBg;
			}
			contentOldBg = null;
			if (maincontentBg != null)
			{
				GridMain.Background = maincontentBg;
				SPGrid.Background = maincontentBg;
			}
			maincontentBg = null;
			UpdateLayout();
		}

		private void ShowSwitchCatAgain()
		{
			ResetSwitchLoadingBG();
			UpdateLayout();
			ReconnectGrid.Visibility = Visibility.Collapsed;
			wfhtp.Visibility = Visibility.Visible;
			ContentGrid.Visibility = Visibility.Visible;
			VB.Visibility = Visibility.Visible;
			SetInputFocus();
		}

		private void ShowCatAgain()
		{
			// Unlike ShowSwitchCatAgain, this drops the reconnect control and leaves the
			// backgrounds and the video host untouched.
			ReconnectGrid.Children.Clear();
			ReconnectGrid.Visibility = Visibility.Collapsed;
			ContentGrid.Visibility = Visibility.Visible;
			SetInputFocus();
		}

		/// <summary>
		/// With keepconnect true, the native session stays open and only the visible state changes.
		/// </summary>
		private void ShowReconnect(bool keepconnect = false)
		{
			StreamIsOK = false;
			if (!keepconnect)
			{
				StopRetryConnectThread();
				Thread thread = new Thread((ThreadStart)delegate
				{
					// Without sub-windows, playback quits with mode 1 and UIBC is closed;
					// otherwise it quits with mode 0.
					if (ConstDefine.subPortraitWindowslist.Count == 0)
					{
						CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(1);
						CurrentObj.HeyCast_Mulit_CloseUibc();
					}
					else
					{
						CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(0);
					}
					CurrentObj.MulitHeyCast_Close_Mulit();
					// The handle is zeroed on the worker thread, so it can still be non-zero for a
					// moment after ShowReconnect returns.
					CurrentHandler = IntPtr.Zero;
					try
					{
						CurrentObj.CurrentHandler = IntPtr.Zero;
					}
					catch
					{
					}
				});
				thread.IsBackground = true;
				thread.Start();
			}
			isplay = false;
			CurrentObj.IsPlaying = false;
			ReconnectGrid.Visibility = Visibility.Visible;
			ContentGrid.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// The change notification updates TxtAppName, which binds to AppName with this window as
		/// its source.
		/// </summary>
		public string AppName
		{
			get
			{
				return appName;
			}
			set
			{
				appName = value;
				NotifyPropertyChanged("AppName");
			}
		}

		private void ShowTipAppInfo(TipShowMessge obj)
		{
			// The app info is captured before queuing because AcceptAutoReConnectAct sets
			// CurrentAppInfo to null. If it is already null, the visibility changes still apply
			// and the exception is discarded.
			CAppInfo tmpAppinfo = ConstDefine.CurrentAppInfo;
			Dispatcher.BeginInvoke((Action)delegate
			{
				try
				{
					ImKeep.Visibility = Visibility.Hidden;
					ImKeep1.Visibility = Visibility.Visible;
					TxtAppName.Visibility = Visibility.Visible;
					// The new-window button is enabled only when close is enabled and CanNewWin is
					// set. It also stays disabled for FoldDeviceType 1 with FoldMode 0.
					if (ImColse.IsEnabled && CanNewWin && (ConstDefine.FoldDeviceType != 1 || ConstDefine.FoldMode != 0))
					{
						NewWinButton.IsEnabled = true;
						NewWinButton.Opacity = 1.0;
						TipPop.Content = Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_0045");
					}
					AppName = tmpAppinfo.app_name;
					System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
					// OnLoad caching reads the whole image before the stream closes, and Freeze
					// makes the bitmap usable from other threads.
					using (FileStream stream = new FileStream(tmpAppinfo.iconpath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					{
						bitmapImage.BeginInit();
						bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
						bitmapImage.StreamSource = stream;
						bitmapImage.EndInit();
						bitmapImage.Freeze();
					}
					ImKeep1.Source = bitmapImage;
				}
				catch
				{
				}
			});
		}

		/// <summary>
		/// This undoes ShowTipAppInfo. Invoke runs it synchronously, and the message argument is
		/// not read.
		/// </summary>
		private void ShowLauncherTip(TipShowSrcIconMessage obj)
		{
			Dispatcher.Invoke((Action)delegate
			{
				ImKeep.Visibility = Visibility.Visible;
				ImKeep1.Visibility = Visibility.Hidden;
				TxtAppName.Visibility = Visibility.Hidden;
				NewWinButton.IsEnabled = false;
				NewWinButton.Opacity = 0.15;
				TipPop.Content = Commonlib.LANBETECMethod.GetLanguageText("OS121NEWSTRING_0061");
			});
		}

		private void Sw_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Asks every nested dispatcher frame, such as a modal loop, to exit.
			System.Windows.Threading.Dispatcher.ExitAllFrames();
		}
	}
}
