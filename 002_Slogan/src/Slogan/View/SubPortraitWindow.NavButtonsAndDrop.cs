/*
 * Drives the mouse and drag-and-drop side of the portrait casting window. Mouse moves over the
 * video host reveal the top and right menus. The back, home and app-switch buttons each send one
 * key-down packet on press and one key-up packet on release, built on a background thread and
 * passed to CurrentObj.PhoneControl. During a file drag, DragOver lays maskWindows over the video
 * area, while DragLeave and Drop hide it, post a WM_COPYDATA notice to any window titled
 * "DragWindow" and restore topmost state. Drop then queues the files into FiletransWindow with the
 * drop point scaled to phone-video pixels. The ConstDefine.IsDrog flag and RealLeaved are shared
 * across these handlers.
 */
using CefSharp.Wpf;
using Commonlib;
using Google.Protobuf;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Slogan.CommManager;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Control = System.Windows.Controls.Control;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Timer = System.Timers.Timer;
using Window = System.Windows.Window;

namespace Slogan.View
{
	/// <summary>
	///     SubPortraitWindow.xaml 的交互逻辑
	/// </summary>
	public partial class SubPortraitWindow : BaseWindow, GlobalArrange.IGlobalArrageWindow
	{
		private void VideoCtrl1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Menu reveal only applies when VideoRotation is 1 and the window is maximised.
			if (VideoRotation == 1 && isMax)
			{
				if (objState == Commonlib.Navigationbar_state.Show_title)
				{
					// The top menu appears only when the video fills the full height and the
					// pointer is inside the top band of TopHight pixels; ResetTopHideTimer
					// restarts its auto-hide countdown.
					if (screenVedioHeight == maxHeight)
						if (e.Location.Y < TopHight)
						{
							TopMenu.Visibility = Visibility.Visible;
							ResetTopHideTimer(true);
						}

					// The right hot zone is a 64-pixel strip at 1080 height, scaled to maxHeight.
					// For example, maxHeight 1440 gives 64*1440/1080 = 85.33, which rounds to 85,
					// so x must exceed ScreenVedioWidth - 85.
					if (ScreenVedioWidth == maxWidth 
						&& e.Location.X > ScreenVedioWidth - Convert.ToInt32(64 * maxHeight / 1080.0))
					{
						// In the top-right corner the right menu stays closed while the top menu
						// is visible, so both menus do not open from one pointer position.
						if (e.Location.Y > TopHight || TopMenu.Visibility != Visibility.Visible)
						{
							HpBottmGrid.Visibility = Visibility.Visible;
							RightMenuIn.Show();
							RightMenu.Visibility = Visibility.Visible;
							ResetHideTimer(true);
						}
					}
				}
			}
			// The last WinForms pointer position is stored in mousePoint, then forwarded as a WPF
			// Point to the shared ViewMouseMove handler.
			mousePoint = new System.Windows.Point(e.Location.X,e.Location.Y);
			System.Windows.Point point = new System.Windows.Point();
			point.X = (double)e.Location.X;
			point.Y = (double)e.Location.Y;
			ViewMouseMove(point, sender);
			return;
		}

		private void ImCastNaBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The packet is built and sent off the UI thread; any exception is only logged, so a
			// failed send leaves the button unchanged.
			ThreadStart childref = () =>
			{
				try
				{
					inject_keycode_msg key = new inject_keycode_msg();
					key.action = key_type.AKEY_EVENT_ACTION_DOWN;
					key.keycode = android_keycode.AKEYCODE_BACK;
					key.metastate = android_metastate.AMETA_NONE;
					int l = 0;
					byte[] b = new byte[1024];
					// Packet layout: byte 0 is the message type (0), byte 1 is the key action,
					// offset 2 holds the 4-byte keycode and offset 6 the 4-byte metastate. l ends
					// as 2 plus the counts returned by buffer_writebe.
					b[0] = 0;
					log.Debug("fangkong:type:" + b[0]);
					l = l + 1;
					b[1] = Convert.ToByte(key.action);
					l = l + 1;
					l = l + buffer_writebe(b, 2, 4, Convert.ToInt64(key.keycode));
					l = l + buffer_writebe(b, 6, 4, Convert.ToInt64(key.metastate));

					// Only the first l bytes of the 1024-byte buffer are meant to be sent.
					CurrentObj.PhoneControl(b,l, false);

					log.Debug(b);
					log.Debug("length:" + l);
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			};
			Thread thread = new Thread(childref);
			thread.IsBackground = true;
			// The usage report runs on the UI thread before the thread starts; the matching
			// button-up handlers report nothing.
			DataReportHelper.ReportH010();
			thread.Start();
		}

		/// <summary>
		/// Same packet as the back button, but with the HOME keycode and report H011.
		/// </summary>
		private void ImCastNaMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			ThreadStart childref = () =>
			{
				try
				{
					inject_keycode_msg key = new inject_keycode_msg();
					key.action = key_type.AKEY_EVENT_ACTION_DOWN;
					key.keycode = android_keycode.AKEYCODE_HOME;
					key.metastate = android_metastate.AMETA_NONE;
					int l = 0;
					byte[] b = new byte[1024];
					b[0] = 0;
					log.Debug("fangkong:type:" + b[0]);
					l = l + 1;
					b[1] = Convert.ToByte(key.action);
					l = l + 1;
					l = l + buffer_writebe(b, 2, 4, Convert.ToInt64(key.keycode));
					l = l + buffer_writebe(b, 6, 4, Convert.ToInt64(key.metastate));
					CurrentObj.PhoneControl(b, l, false);
					log.Debug(b);
					log.Debug("length:" + l);
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			};
			Thread thread = new Thread(childref);
			thread.IsBackground = true;
			DataReportHelper.ReportH011();
			thread.Start();
		}

		/// <summary>
		/// Same packet again with the APP_SWITCH keycode and report H012.
		/// </summary>
		private void ImCastNaApp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			ThreadStart childref = () =>
			{
				try
				{
					inject_keycode_msg key = new inject_keycode_msg();
					key.action = key_type.AKEY_EVENT_ACTION_DOWN;
					key.keycode = android_keycode.AKEYCODE_APP_SWITCH;
					key.metastate = android_metastate.AMETA_NONE;
					int l = 0;
					byte[] b = new byte[1024];
					b[0] = 0;
					log.Debug("fangkong:type:" + b[0]);
					l = l + 1;
					b[1] = Convert.ToByte(key.action);
					l = l + 1;
					l = l + buffer_writebe(b, 2, 4, Convert.ToInt64(key.keycode));
					l = l + buffer_writebe(b, 6, 4, Convert.ToInt64(key.metastate));
					CurrentObj.PhoneControl(b, l, false);
					log.Debug(b);
					log.Debug("length:" + l);
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			};
			Thread thread = new Thread(childref);
			thread.IsBackground = true;
			DataReportHelper.ReportH012();
			thread.Start();
		}

		/// <summary>
		/// Release half of the back key: identical layout with the UP action, so the phone sees a
		/// full press and release.
		/// </summary>
		private void ImCastNaBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ThreadStart childref = () =>
			{
				try
				{
					inject_keycode_msg key = new inject_keycode_msg();
					key.action = key_type.AKEY_EVENT_ACTION_UP;
					key.keycode = android_keycode.AKEYCODE_BACK;
					key.metastate = android_metastate.AMETA_NONE;
					int l = 0;
					byte[] b = new byte[1024];
					b[0] = 0;
					log.Debug("fangkong:type:" + b[0]);
					l = l + 1;
					b[1] = Convert.ToByte(key.action);
					l = l + 1;
					l = l + buffer_writebe(b, 2, 4, Convert.ToInt64(key.keycode));
					l = l + buffer_writebe(b, 6, 4, Convert.ToInt64(key.metastate));
					CurrentObj.PhoneControl(b, l, false);
					log.Debug(b);
					log.Debug("length:" + l);
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			};
			Thread thread = new Thread(childref);
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Release half of the home key, sent with the UP action.
		/// </summary>
		private void ImCastNaMain_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ThreadStart childref = () =>
			{
				try
				{
					inject_keycode_msg key = new inject_keycode_msg();
					key.action = key_type.AKEY_EVENT_ACTION_UP;
					key.keycode = android_keycode.AKEYCODE_HOME;
					key.metastate = android_metastate.AMETA_NONE;
					int l = 0;
					byte[] b = new byte[1024];
					b[0] = 0;
					log.Debug("fangkong:type:" + b[0]);
					l = l + 1;
					b[1] = Convert.ToByte(key.action);
					l = l + 1;
					l = l + buffer_writebe(b, 2, 4, Convert.ToInt64(key.keycode));
					l = l + buffer_writebe(b, 6, 4, Convert.ToInt64(key.metastate));
					CurrentObj.PhoneControl(b, l, false);
					log.Debug(b);
					log.Debug("length:" + l);
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			};
			Thread thread = new Thread(childref);
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Release half of the app-switch key, sent with the UP action.
		/// </summary>
		private void ImCastNaApp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ThreadStart childref = () =>
			{
				try
				{
					inject_keycode_msg key = new inject_keycode_msg();
					key.action = key_type.AKEY_EVENT_ACTION_UP;
					key.keycode = android_keycode.AKEYCODE_APP_SWITCH;
					key.metastate = android_metastate.AMETA_NONE;
					int l = 0;
					byte[] b = new byte[1024];
					b[0] = 0;
					log.Debug("fangkong:type:" + b[0]);
					l = l + 1;
					b[1] = Convert.ToByte(key.action);
					l = l + 1;
					l = l + buffer_writebe(b, 2, 4, Convert.ToInt64(key.keycode));
					l = l + buffer_writebe(b, 6, 4, Convert.ToInt64(key.metastate));
					CurrentObj.PhoneControl(b, l, false);
					log.Debug(b);
					log.Debug("length:" + l);
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			};
			Thread thread = new Thread(childref);
			thread.IsBackground = true;
			thread.Start();
		}

		private void Window_DragEnter(object sender, DragEventArgs e)
		{
			log.Debug("Window_DragEnter");
		}

		private void Window_DragOver(object sender, DragEventArgs e)
		{
			// Anything other than a file list is refused, so no drop cursor or mask appears.
			if (!e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				e.Effects = System.Windows.DragDropEffects.None;
				e.Handled = true;
			}
			else
			{
				// RealLeaved is cleared on every file DragOver and set again by HomeWin_DragLeave.
				RealLeaved = false;
				// If the pointer is outside the window, or a drag started in this program
				// (IsDrog), the mask is removed. Note that MouseOnWindow also foregrounds the mask
				// each time it returns true.
				if (!MouseOnWindow() || ConstDefine.IsDrog)
				{
					maskWindows.Hide();
					CloasAndBuild();
				}
				else if (MouseOnWindow() && !ConstDefine.IsDrog)
				{
					maskWindows.Top = Top;
					maskWindows.Left = Left;
					maskWindows.Width = ActualWidth;
					// The mask copies the window bounds, with one extra pixel of height, and
					// ignores hit testing so drag events keep reaching this window.
					maskWindows.Height = ActualHeight + 1;
					maskWindows.IsHitTestVisible = false;

					if (BottomGrid.Visibility == Visibility.Visible)
					{
						// The highlighted area starts above the wfhtp host, the bottom grid and
						// one pixel; the bottom grid's height is passed only when that grid is
						// shown.
						maskWindows.ChangeTop(ActualHeight - wfhtp.ActualHeight - BottomGrid.ActualHeight - 1, BottomGrid.ActualHeight);
					}
					else
					{
						maskWindows.ChangeTop(ActualHeight - wfhtp.ActualHeight - 1, 0);
					}
					maskWindows.Show();
				}
			}
		}

		private void HomeWin_DragLeave(object sender, DragEventArgs e)
		{
			RealLeaved = true;
			if (!ConstDefine.IsDrog)
			{
				try
				{
					// Any window titled "DragWindow" receives WM_COPYDATA (0x4A) carrying
					// XML-serialised MessageArgs with arg1 "002" and dwData 100. cbData counts one
					// byte beyond the encoded text, for its terminator. Failures are ignored.
					IntPtr dragWin = FindWindow(null, "DragWindow");
					if (dragWin != IntPtr.Zero)
					{
						COPYDATASTRUCT cds;
						MessageArgs args = new MessageArgs();
						args.arg1 = "002";
						string str = Commonlib.XmlHelper.Serialize(args);
						cds.dwData = (IntPtr)100;
						byte[] data = System.Text.Encoding.Default.GetBytes(str);
						cds.cbData = data.Length + 1;
						cds.lpdata = str;
						SendMessage(dragWin, 0x4A, IntPtr.Zero, ref cds);
					}
				}
				catch
				{

				}
				// Topmost and auto-hide are restored only for drags from outside the program.
				Topmost = isTopMost;
				SetAutoHide();
			}
			try
			{
				// The three file-transfer windows are forced topmost whether or not the drag was
				// internal; errors are swallowed.
				FiletransWindow.Instance.Topmost = true;
				FiletransPhoneWindow.Instance.Topmost = true;
				FiletransDragPhoneWindow.Instance.Topmost = true;
			}
			catch
			{

			}
			maskWindows.Hide();
			CloasAndBuild();
		}

		private bool MouseOnWindow()
		{
			System.Drawing.Point p;
			GetCursorPos(out p);
			System.Windows.Point point = this.PointFromScreen(new System.Windows.Point(p.X, p.Y));
			// The bounds test uses strict inequalities, so a pointer exactly on the window edge
			// counts as outside. A hit also brings the mask window to the foreground.
			if (point.X > 0 && point.X < this.ActualWidth && point.Y > 0 && point.Y < this.ActualHeight)
			{
				var maskHandle = new WindowInteropHelper(maskWindows).Handle;
				SetForegroundWindow(maskHandle);
				return true;
			}
			else return false;
		}

		private void Window_Drop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
			{
				string[] filenames = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
				IntPtr dragWin = FindWindow(null, "DragWindow");
				if (dragWin != IntPtr.Zero)
				{
					COPYDATASTRUCT cds;
					MessageArgs args = new MessageArgs();
					args.arg1 = "002";
					string str = Commonlib.XmlHelper.Serialize(args);
					cds.dwData = (IntPtr)100;
					byte[] data = System.Text.Encoding.Default.GetBytes(str);
					cds.cbData = data.Length + 1;
					cds.lpdata = str;
					SendMessage(dragWin, 0x4A, IntPtr.Zero, ref cds);
				}
				// A file drop cleans up the same way as DragLeave: notify DragWindow, restore
				// topmost, raise the transfer windows.
				Topmost = isTopMost;
				SetAutoHide();

				try
				{
					FiletransWindow.Instance.Topmost = true;
					FiletransPhoneWindow.Instance.Topmost = true;
					FiletransDragPhoneWindow.Instance.Topmost = true;
				}
				catch
				{

				}

				// A drop that began inside the program only clears the flag; no transfer starts.
				if (ConstDefine.IsDrog)
				{
					ConstDefine.IsDrog = false;
				}
				else
				{
					// If any dropped path contains the temp "TempDirectory" folder, the whole drop
					// is ignored.
					var tempStr = Path.Combine(Path.GetTempPath(), "TempDirectory");
					bool istempFile = false;
					foreach (var file in filenames)
					{
						if (file.Contains(tempStr))
						{
							istempFile = true;
							break;
						}
					}
					if (istempFile)
					{
						return;
					}
					// Files are sent only for the PipeConn and PCWLAN connection states; other
					// states silently drop the files.
					if (ConstDefine.ConningState == Commonlib.ConnState.PipeConn || ConstDefine.ConningState == Commonlib.ConnState.PCWLAN)
					{
						System.Windows.Point tf = e.GetPosition(this);
						// The drop point is scaled from screen pixels to video pixels. For
						// example, tf.X 200, VideoWidth 1080, ScreenVedioWidth 540 and dpixishu 1
						// give dropx 400.
						int dropx = Convert.ToInt32(tf.X * VideoWidth / ScreenVedioWidth * dpixishu);
						int dropy = Convert.ToInt32(tf.Y * VideoHeight / screenVedioHeight * dpixishu);
						ConstDefine.IsHomeDrop = false;
						// The work is posted to the dispatcher, so the modal ShowDialog below runs
						// after the drop handler has returned.
						Dispatcher.BeginInvoke(new Action(() =>
						{
							if (NewHomeWindow.Instance.window != null)
							{
								NewHomeWindow.Instance.window.Close();
								NewHomeWindow.Instance.window = null;
							}
							maskWindows.Hide();
							CloasAndBuild();
							// While a transfer window is already showing, only a busy toast is
							// shown and the new files are discarded.
							if (FiletransWindow.instance != null && FiletransWindow.instance.IsShow)
							{
								ShowToastAct(new Entity.Message.ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_ING") });
								return;
							}

							try
							{
								for (int i = 0; i < filenames.Length; i++)
								{
									var fileInfo = new FileInfo(filenames[i]);
									// One folder in the selection aborts the whole batch, and
									// resetting Instance to null also discards files already added
									// in this loop.
									if ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
									{
										ShowToastAct(new Entity.Message.ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_ERROR_DIC") });
										FiletransWindow.Instance = null;
										return;
									}
									// When VideoRotation is not 0, castwidth and castheight swap
									// VideoWidth and VideoHeight.
									FiletransWindow.Instance.LfileInfos.Add(new Model.AppDefineFileInfo()
									{
										TargetFileInfo = fileInfo, pointx = dropx, pointy = dropy, castwidth = VideoRotation == 0 ? VideoWidth : VideoHeight, castheight = VideoRotation == 0 ? VideoHeight : VideoWidth
									});
								}

								// The dialog is owned by ConstDefine.CaseWindow when one exists,
								// otherwise by NewHomeWindow.Instance.
								if (ConstDefine.CaseWindow!=null)
								{
									FiletransWindow.Instance.Owner = ConstDefine.CaseWindow;
								}
								else
								{
									FiletransWindow.Instance.Owner = NewHomeWindow.Instance;
								}
								FiletransWindow.Instance.ShowDialog();
							}
							catch (Exception ex)
							{
								log.Debug(ex.ToString());
							}
						}));
					}
				}
			}
			else
			{

				// When a non-file drop lands, only the mask is removed.
				try
				{
					maskWindows.Hide();
					CloasAndBuild();
				}
				catch
				{

				}
			}
		}

		/// <summary>
		/// GetAsyncKeyState(1) queries the left mouse button. Zero means released, and the method
		/// returns true. When the window is topmost, it also takes focus and raises a synthetic
		/// MouseLeftButtonDown on ImKeep, with isClick set first. A pressed button returns false
		/// with no other effect.
		/// </summary>
		private bool SetCurrentWindows()
		{
			// 判断是否为左键

			short s = GetAsyncKeyState(1);
			if (s == 0)
			{
				log.Debug("MouseButtonState.Released");
				if (isTopMost == true)
				{
					try
					{
						Focus();
						ImKeep.Focus();
						isClick = true;
						var arg = new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, 0, System.Windows.Input.MouseButton.Left) { RoutedEvent = UIElement.MouseLeftButtonDownEvent };
						ImKeep.RaiseEvent(arg);
					}
					catch
					{

					}
				}
				return true;
			}
			else
			{
				log.Debug("MouseButtonState.Pressed");
				return false;
			}
		}
	}
}
