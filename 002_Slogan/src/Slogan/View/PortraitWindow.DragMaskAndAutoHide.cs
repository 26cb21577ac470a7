/*
 * Manages dragging phone files out of the list onto the desktop, the drag mask window shown while
 * a drag crosses displays, the window's auto-hide at screen edges, hover display of the landscape
 * side menu, and key events injected into the phone. On release, Lv_QueryContinueDrag starts
 * CheckWinDraging to watch for cancels, broadcasts the mask messages, moves the window off-screen,
 * reads the files on a pool task, and then blocks until ConstDefine.IsDrog turns false.
 * ShowDragMask opens the mask window on its own STA thread with its own dispatcher, and
 * HideDragMask later sends it positions through the Messenger, keyed by MaskToken. The UI thread,
 * the reading task and the checker thread share state through static ConstDefine flags: IsDrog,
 * IsDrogTransfing, DragCancelByUser and CurrentFile. Auto-hide uses hidetimer, hideType and the
 * VL/VT/VW bounds, and ShowWindowFromShell brings a hidden window back and re-arms auto-hide after
 * five seconds.
 */
using DragMaskHelper.DragMask;
using GalaSoft.MvvmLight.Messaging;
using Google.Protobuf;
using InTheHand.Net.Bluetooth;
using log4net;
using Newtonsoft.Json;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Model;
using Slogan.Model.FileTranInfo;
using Slogan.View;
using Slogan.View.DragMask;
using Slogan.View.GlobalArrange;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Xml.Linq;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Color = System.Windows.Media.Color;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataFormat = System.Windows.DataFormat;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragAction = System.Windows.DragAction;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using GiveFeedbackEventArgs = System.Windows.GiveFeedbackEventArgs;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using ListView = System.Windows.Controls.ListView;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;
using QueryContinueDragEventArgs = System.Windows.QueryContinueDragEventArgs;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using Size = System.Drawing.Size;
using Timer = System.Windows.Forms.Timer;
using Commonlib;
using WmPoint = System.Drawing.Point;

namespace Slogan.View {
	public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow {

		/// <summary>
		/// Tunnelling check that runs before the bubbling QueryContinueDrag handlers. When it sets
		/// Handled, those handlers normally do not see that check.
		/// </summary>
		private void Lv_PreviewQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{

			log.Debug("Lv_PreviewQueryContinueDrag");
			log.Debug("Lv_PreviewQueryContinueDrag KeyStates:" + e.KeyStates.ToString());
			log.Debug("Lv_PreviewQueryContinueDrag action:" + e.Action.ToString());
			// Escape cancels the drag and notifies DragOutCancedByESC. Topmost is restored to
			// isTopMost on the window and its owner, and auto-hide starts again. The switch below
			// still runs afterwards.
			if (e.EscapePressed)
			{
				e.Action = DragAction.Cancel;
				DragOutCancedByESC();
				log.Debug("Lv_PreviewQueryContinueDrag e.EscapePressed");
				e.Handled = true;
				if (this.Owner != null)
				{
					this.Owner.Topmost = isTopMost;
				}
				this.Topmost = isTopMost;
				this.SetAutoHide();

			}
			switch (e.KeyStates)
			{
				// None means no mouse button or modifier key is held, which is the release moment.
				// A release over this window cancels the drop, so the files are never dropped back
				// onto it, and both drag flags are cleared.
				case DragDropKeyStates.None:
					if (MouseOnWindow())
					{
						e.Action = DragAction.Cancel;
						ConstDefine.IsDrogTransfing = false;
						ConstDefine.IsDrog = false;
						e.Handled = true;
						if (this.Owner != null)
						{
							this.Owner.Topmost = isTopMost;
						}
						this.Topmost = isTopMost;
						this.SetAutoHide();
					}
					
					log.Debug("drag window show!...");
					break;
			}
		}
		/// <summary>
		/// Records the latest effect so Lv_QueryContinueDrag can tell at release whether any target
		/// accepted the drop. DragDropEffects.None there means none did.
		/// </summary>
		private void Lv_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			log.Debug("Lv_GiveFeedback");
			LastEffect = e.Effects;
		}
		/// <summary>
		/// Captures header and footer images and opens the mask window on a new STA thread. Nothing
		/// happens while minimized. For another display, the frame buttons are disabled, a capture
		/// is saved as MaskToken.png in the temp TempDirectory, with failures ignored, and the
		/// current position goes into DragOldLeft/DragOldTop so HideDragMask can restore it.
		/// </summary>
		protected override void ShowDragMask(bool needSetMastFr, int curDisplayID, string tag) {
			HideIME();
			if (this.WindowState == WindowState.Minimized)
			{
				return;
			}
			if (curDisplayID != this.CurrentDisplayId)
			{
				DisableFranAct(new DisableFranMessage()
				{
					Isable = false,
					IsBable = false,
					IsMiniButSet = true
				});
				try
				{
					string tempSavePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TempDirectory");
					BitmapSource source = GetCap();
					SaveImageToFile(source, tempSavePath + "\\" + MaskToken + ".png");
				}
				catch
				{

				}
				DragOldLeft = this.Left;
				DragOldTop = this.Top;
			}
			// TopGrid is rendered at 96 dpi, with its size truncated to whole pixels. The bitmap
			// is frozen so the mask window's thread can read it, since only frozen Freezables may
			// cross threads.
			RenderTargetBitmap headerBitmap = null;
			if (TopGrid.Visibility == Visibility.Visible)
			{
				headerBitmap = new RenderTargetBitmap((int)TopGrid.ActualWidth, (int)TopGrid.ActualHeight, 96, 96, PixelFormats.Pbgra32);
				headerBitmap.Render(TopGrid);
				if (headerBitmap.CanFreeze)
				{
					headerBitmap.Freeze();
				}
			}
			RenderTargetBitmap footerBitmap = null;
			if (BottomGrid.Visibility == Visibility.Visible)
			{
				 footerBitmap = new RenderTargetBitmap((int)BottomGrid.ActualWidth, (int)BottomGrid.ActualHeight, 96, 96, PixelFormats.Pbgra32);

				// Painting BottomGrid through a VisualBrush into a rectangle at 0,0 draws the
				// grid's content at the bitmap origin, wherever the grid sits in its parent.
				DrawingVisual colorVisual = new DrawingVisual();
				using (DrawingContext colorContext = colorVisual.RenderOpen())
				{
					VisualBrush backgroundBrush = new VisualBrush(BottomGrid);
					colorContext.DrawRectangle(backgroundBrush, null, new Rect(0, 0, BottomGrid.ActualWidth, BottomGrid.ActualHeight));
				}
				footerBitmap.Render(colorVisual);
				if (footerBitmap.CanFreeze)
				{
					footerBitmap.Freeze();
				}
			}

			// The mask window is constructed on this thread, so it belongs to that thread's
			// dispatcher. UpdateOldDragDropLocation is passed as the mask's callback into this
			// window.
			Thread t = new Thread(new ParameterizedThreadStart((p) =>
			{
				MainWindow dragMaskMain = new MainWindow(this.MaskToken, new Action<double, double>(this.UpdateOldDragDropLocation));
				dragMaskMain.Windowtag = tag;
				// Runs on the mask's own thread and completes before Dispatcher.Run starts. The
				// window is therefore configured and shown before the message loop begins.
				dragMaskMain.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
				{
					Slogan.CommManager.PosMessageArgs initArg = new Slogan.CommManager.PosMessageArgs();
					initArg.arg1 = "F001";
					// Reads p in the order given at t.Start: top, left, width, height, header
					// height and footer height.
					initArg.top = Convert.ToDouble(((object[])p)[0]);
					initArg.left = Convert.ToDouble(((object[])p)[1]);
					initArg.width = Convert.ToDouble(((object[])p)[2]);
					initArg.height = Convert.ToDouble(((object[])p)[3]);
					initArg.header = Convert.ToDouble(((object[])p)[4]);
					initArg.footer = Convert.ToDouble(((object[])p)[5]);
					initArg.MainView = 1;
					dragMaskMain.HeaderBitmap = headerBitmap;
					dragMaskMain.FooterBitamp = footerBitmap;
					dragMaskMain.IsHardDecode = ConstDefine.IsHardDecode;
					// True only for a maximized landscape window.
					dragMaskMain.IsLandscapeAndMax = !IsPotrait && isMax;
					dragMaskMain.ActioinInfo(initArg, tag);
					dragMaskMain.Show();
				});
				try
				{
					// Keeps this thread pumping messages for the mask window until its dispatcher
					// shuts down. An abort of the thread is swallowed.
					System.Windows.Threading.Dispatcher.Run();
				}
				catch (ThreadAbortException)
				{

				}
			}));
			// WPF windows need an STA thread. This must be set before Start.
			t.SetApartmentState(ApartmentState.STA);
			// Argument order is top, left, width, height, header height, footer height, and the
			// footer is 0 when BottomGrid is hidden. DragOldTop and DragOldLeft are used when the
			// display differs; otherwise the window's current Top and Left are sent.
			t.Start(new object[] { curDisplayID != this.CurrentDisplayId ? DragOldTop : this.Top, curDisplayID != this.CurrentDisplayId ? DragOldLeft : this.Left, this.ActualWidth, this.ActualHeight, TopGrid.ActualHeight, BottomGrid.IsVisible ? BottomGrid.ActualHeight : 0 });
		}

		/// <summary>
		/// For another display, this re-enables the frame buttons and moves the window back to
		/// DragOldLeft/DragOldTop, but only when both are nonzero, because 0 marks nothing saved. A
		/// saved Left or Top of exactly 0 is therefore not restored. Auto-hide then restarts.
		/// </summary>
		protected override void HideDragMask(bool needSetMastFr, int curDisplayID, string tag) {
			if (curDisplayID != this.CurrentDisplayId)
			{
				DisableFranAct(new DisableFranMessage()
				{
					Isable = true,
					IsBable = true,
					IsMiniButSet = true
				});
				if (this.DragOldLeft != 0 && this.DragOldTop != 0)
				{
					// Reset to 0 after use, so a later call for another display does not move the
					// window again.
					this.Left = DragOldLeft;
					this.Top = DragOldTop;
					DragOldLeft = 0;
					DragOldTop = 0;
				}
				this.SetAutoHide();
			}
			// The position sent is the snapshot taken at t.Start, after any restore above, not the
			// position one second later.
			Thread t = new Thread(new ParameterizedThreadStart((p) =>
			{
				Thread.Sleep(1000);
				Slogan.CommManager.PosMessageArgs upArg = new Slogan.CommManager.PosMessageArgs();
				upArg.arg1 = "F002";
				upArg.top = Convert.ToDouble(((object[])p)[0]);
				upArg.left = Convert.ToDouble(((object[])p)[1]);
				upArg.width = Convert.ToDouble(((object[])p)[2]);
				upArg.height = Convert.ToDouble(((object[])p)[3]);
				DragMaskMessage frame = new DragMaskMessage() { UpdateMessageInfo = upArg,WindowTag=tag };
				// Only mask windows registered with this MaskToken receive the update.
				Messenger.Default.Send<DragMaskMessage>(frame, this.MaskToken);
			}));
			t.Start(new object[] { this.Top, this.Left, this.ActualWidth, this.ActualHeight });

		}
		/// <summary>
		/// Handles ShowOtherMaskMessage for a window on a display other than the target: auto-hide
		/// stops, and after 500 ms the window moves far off-screen. The sleep blocks this window's
		/// UI thread. The sender's own window has a matching id, so it stays put.
		/// </summary>
		private void ShowDragMaskOtherAct(ShowOtherMaskMessage obj)
		{
			if (this.WindowState == WindowState.Minimized)
			{
				return;
			}
			if (obj.TargetDisplayId != this.CurrentDisplayId)
			{
				this.StopAutoHide();
				System.Threading.Thread.Sleep(500);
				this.Left = -10000;
				this.Top = -10000;
			}
		}

		/// <summary>
		/// Broadcasts both messages with this window's display id. Other windows then hide through
		/// ShowDragMaskOtherAct.
		/// </summary>
		protected void SetformDragMask()
		{
			Messenger.Default.Send<DragMaskShowMessage>(new DragMaskShowMessage() { TargetDisplayId = this.CurrentDisplayId });
			Messenger.Default.Send<ShowOtherMaskMessage>(new ShowOtherMaskMessage() { TargetDisplayId = this.CurrentDisplayId });
		}
		/// <summary>
		/// Runs the actual drag out when the mouse is released. If LastEffect is None, no target
		/// accepted the files; IsDrog is cleared and the system finishes the drag without any file
		/// being read.
		/// </summary>
		private void Lv_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			log.Debug("Lv_QueryContinueDrag");
			log.Debug("Lv_QueryContinueDrag KeyStates:" + e.KeyStates.ToString());
			log.Debug("Lv_QueryContinueDrag action:" + e.Action.ToString());
			switch (e.KeyStates)
			{
				case DragDropKeyStates.None:
					if (this.LastEffect == DragDropEffects.None)
					{
						ConstDefine.IsDrog = false;
						return;//长时间拖放不放MASK,不传
					}
					// Started before reading so a cancel that comes during the read is seen.
					Thread winDragingCheck = new Thread(this.CheckWinDraging);
					winDragingCheck.IsBackground = true;
					//此线程检查有没有拖出父窗口
					winDragingCheck.Start();

					this.SetformDragMask();
					// The window moves off-screen after the mask messages and a 500 ms pause on
					// the UI thread.
					System.Threading.Thread.Sleep(500);
					this.Left = -10000;
					this.Top = -10000;


					// The ListView's Tag must be an object[] holding the phone file list at index
					// 0 and the matching placeholder paths at index 1. Any other shape throws
					// here.
					List<FilesContentFormPhone> FS = (((sender as ListView).Tag as object[])[0] as List<Slogan.Model.FileTranInfo.FilesContentFormPhone>);
					List<string> paths = (((sender as ListView).Tag as object[])[1] as List<string>);
					// i is never changed, so the read starts from 0 and a user cancel deletes only
					// paths[0].
					int i = 0;
					Task task = Task.Run(() =>
					{
						SendFileToLanbeTecApp(FS, i);
					});

					// Polls on the UI thread every 50 ms until ConstDefine.IsDrog is cleared, when
					// the read ends or is cancelled. The drop, which copies the placeholders, waits
					// for it; this handler and the window's input stay blocked until then, and
					// UpdateLayout forces layout passes meanwhile.
					while (ConstDefine.IsDrog)
					{ 
						this.UpdateLayout();
						Thread.Sleep(50);
					}
					// After a cancel, the current target stream is closed and its placeholder
					// deleted, and the drop is cancelled. Exceptions from these steps are
					// swallowed, and the drop is cancelled either way. Without a cancel, e.Action
					// is left for the system to continue the drop.
					if (ConstDefine.DragCancelByUser)
					{
						try
						{
							ConstDefine.CurrentFile.TargetStream.Close();
							ConstDefine.CurrentFile.TargetStream.Dispose();
							ConstDefine.CurrentFile.TargetStream = null;
							File.Delete(paths[i]);
						}
						catch (Exception)
						{

						}
						e.Action = DragAction.Cancel;
						e.Handled = true;
						if (this.Owner != null)
						{
							this.Owner.Topmost = isTopMost;
						}
						this.Topmost = isTopMost;
						this.SetAutoHide();
					}

					break;
			}
		}
		/// <summary>
		/// The drag out of the window (newDrag not 2): while Lv_QueryContinueDrag holds the drop,
		/// reads the phone's files, from index i on, each with ReadDragFile. The drop then copies them
		/// whole to where the user let go. A cancel stops the reading; the drag ends (IsDrog false)
		/// when it returns.
		/// </summary>
		private void SendFileToLanbeTecApp(List<FilesContentFormPhone> FS, int i)
		{
			// The loop stops between files as soon as DragCancelByUser is set. The file in
			// progress is ended by CheckWinDraging through the native cancel.
			string outFileTag = Path.Combine(Path.GetTempPath(), "TempDirectory");
			for (; i < FS.Count && !ConstDefine.DragCancelByUser; i++)
			{
				ReadDragFile(FS[i], ResolveTempFilePath(outFileTag, FS[i].fileName), this.MaskToken, new DragFileInfo());
				// Cleared after each file so the cancel path never sees a finished file's target.
				ConstDefine.CurrentFile = null;
			}
			// Releases the polling loop in Lv_QueryContinueDrag and stops CheckWinDraging. It is
			// cleared whether the read finished or was cancelled.
			ConstDefine.IsDrog = false;
		}

		/// <summary>
		/// Reads one phone file of a drag out with ReadFileV3Info into its placeholder at path, through
		/// target as ConstDefine.CurrentFile, and shows it on the drag mask of maskToken. A placeholder
		/// that already holds the whole file is kept. Returns whether the whole file is there.
		/// </summary>
		internal static bool ReadDragFile(FilesContentFormPhone file, string path, string maskToken, DragFileInfo target)
		{
			// Returns true at once, with nothing read and nothing sent to the mask, when path is
			// null, the size is 0 or less, or the placeholder already has the expected length. For
			// example, a fileSize of 1024 with an existing 1024-byte file keeps the file.
			if (path == null || file.fileSize <= 0 || (File.Exists(path) && new System.IO.FileInfo(path).Length == file.fileSize))
			{
				return true;
			}
			// The mask receives the path as Base64 of its UTF-8 bytes and the size as a decimal
			// string.
			Slogan.CommManager.PosMessageArgs posinfo = new Slogan.CommManager.PosMessageArgs() { arg1 = "F003", arg2 = Convert.ToBase64String(Encoding.UTF8.GetBytes(path)), arg3 = file.fileSize.ToString() };
			Messenger.Default.Send(new DragMaskMessage() { UpdateMessageInfo = posinfo }, maskToken);
			LoadDll.GetInstance().SendStartDragFile();
			// OpenOrCreate followed by SetLength(0) discards any partial content from an earlier
			// attempt. The sharing flags let other code open, write or delete the file while this
			// stream is open.
			using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete))
			{
				stream.SetLength(0);
				target.fileSize = file.fileSize;
				target.fileName = file.fileName;
				target.currentSize = 0;
				target.TargetStream = stream;
				target.CurrentActionReulst = new ActionResult();
				// Published before the read call, so updates made during ReadFileV3Info can reach
				// this target and its stream. Once the call returns, TargetStream is null and the
				// using block closes the stream.
				ConstDefine.CurrentFile = target;
				Slogan.CommManager.MessageIntefaces.FileInfo fileInfo = new Slogan.CommManager.MessageIntefaces.FileInfo() { Length = file.fileSize, Uri = file.fileUri };
				ConstDefine.IsDrogTransfing = true;
				// The FileInfo message is serialized with Google.Protobuf, and its Length goes
				// along as the size.
				LoadDll.GetInstance().ReadFileV3Info(fileInfo.ToByteArray(), fileInfo.Length);
				ConstDefine.IsDrogTransfing = false;
				target.TargetStream = null;
			}
			// currentSize is not advanced in this method, so the result depends on updates made
			// during the read. For example, 1024 of 1024 bytes gives true, and 512 after a cancel
			// gives false.
			return target.currentSize >= target.fileSize;
		}

		/// <summary>
		/// Runs beside a drag out of the window until ConstDefine.IsDrog turns false. A cancel (a
		/// cancle.tag in the temp folder, written by the drag mask, or a failed drag) stops the native
		/// read, clears the drag state and puts the window back where the drag started.
		/// </summary>
		private void CheckWinDraging()
		{
			// executeFlag is captured when the watcher starts, so the message sent on cancel
			// carries the flag from the start of the drag.
			string tmpFlag = executeFlag;
			string cancleFileName = Path.Combine(Path.GetTempPath(), "TempDirectory") + "\\cancle.tag";
			while (true)
			{
				// The check runs every 100 ms. The tag file is deleted after it is seen, so the
				// next drag does not start out cancelled.
				if (File.Exists(cancleFileName) || ConstDefine.DragFailed)
				{
					ConstDefine.DragCancelByUser = true;
					LoadDll.GetInstance().ICDF_ReadFile_Cancle();
					ConstDefine.IsDrogTransfing = false;
					File.Delete(cancleFileName);
					ConstDefine.DragTotalNum = 0;
					ConstDefine.DragDoneNum = 0;
					ConstDefine.DragZeroNum = 0;
					ConstDefine.IsDrog = false;
					// DragOldLeft and DragOldTop are read here on the watcher thread, when
					// BeginInvoke is called, and the move runs later on the UI thread.
					Dispatcher.BeginInvoke((Action<double, double>)((double oldLeft, double oldTop) =>
					{
						this.Left = oldLeft;
						this.Top = oldTop;
						try
						{
							FiletransDragPhoneWindow.Instance.LfileInfos.Clear();
						}
						catch
						{
						}
						Messenger.Default.Send(new ChangeHitEventStatusMessage() { IsHitEvent = true, CurDisplayID = this.CurrentDisplayId, ExecuteFlag = tmpFlag });
					}), this.DragOldLeft, this.DragOldTop);
				}
				// The loop ends right after a cancel, because the cancel clears IsDrog, or when
				// the reader finishes normally.
				if (!ConstDefine.IsDrog)
				{
					break;
				}
				Thread.Sleep(100);
			}
		}
		/// <summary>
		/// A COMException from the drag is swallowed, so the method returns as if the drag had
		/// ended.
		/// </summary>
		private static void DoDragDropOrClipboardSetDataObject(DependencyObject dragSource, TempFileDataLanbetecObject virtualFileDataObject, DragDropEffects allowedEffects) {
			try {
				TempFileDataLanbetecObject.DoDragDrop(dragSource, virtualFileDataObject, allowedEffects);
			} catch (COMException) {
			}
		}
		/// <summary>
		/// The pool task only posts back to the UI dispatcher, so InitDfm itself runs on the UI
		/// thread. A nonzero result is logged.
		/// </summary>
		private void ReStartInitDfm(CommonNoParamMessage obj) {
			System.Threading.Tasks.Task.Run(() => {
				this.Dispatcher.BeginInvoke(new Action(() => {
					if (ConstDefine.InitDfm(ConstDefine.DfmPath) != 0)
						log.Info("RestartInitDFM");
				}));
			});
		}
		/// <summary>
		/// Gives the native layer the store directory, with a trailing backslash, as UTF-8 bytes,
		/// ignoring errors. It then sends a SEND_FILE_TO_PC command over the websocket, carrying
		/// the session code and the request's file count and type, wrapped in a cmd envelope from
		/// the pc role.
		/// </summary>
		private void TransferFileFromPhone(string Dirname, FilePreviewMessage obj) {
			try {
				byte[] buf = Encoding.UTF8.GetBytes(Dirname + "\\");
				LoadDll.GetInstance().CS_API_PC_Store_Path(buf, buf.Length);
			} catch {
			}
			FileOpenPcddJson previewJson = new FileOpenPcddJson();
			previewJson.cmd = FileTran.SEND_FILE_TO_PC;
			previewJson.fileServerIp = "192.168.137.1";
			previewJson.fileServerPort = 8080;
			previewJson.sessionCode = ConstDefine.SessionCode;
			previewJson.FileNum = obj.FOPJ.FileNum;
			previewJson.FileType = obj.FOPJ.FileType;
			CmdDevData cmd_body = new CmdDevData();
			cmd_body.cmd_body = JsonHelper.SerializeObject(previewJson);
			cmd_body.cmd_type = "file_transfer";
			CmdDataJson cmdDataJson = new CmdDataJson();
			cmdDataJson.msg_type = "cmd";
			cmdDataJson.msg_body = cmd_body;
			cmdDataJson.src_role = "pc";
			cmdDataJson.category = "synergy";
			cmdDataJson.timestamp = LANBETECMethod.GetTimeStamp();
			string tcpDescriptor = JsonHelper.SerializeObject(cmdDataJson);
			log.Debug("C# FilePreviewDialog" + tcpDescriptor);
			LoadDll.GetInstance().WebSocketSendMessage(tcpDescriptor, tcpDescriptor.Length, 1);
		}
		/// <summary>
		/// Only in fullscreen with VideoRotation 1. The fade always starts from a fixed 0, so an
		/// interrupted fade-out jumps back to transparent before fading in.
		/// </summary>
		private void ContentGrid_MouseEnter(object sender, MouseEventArgs e)
		{
			if (VideoRotation == 1)
			{
				if (objState == Commonlib.Navigationbar_state.FULLSCREEN)
				{
					DoubleAnimation animatio = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(1)));
					this.RightMenu.BeginAnimation(OpacityProperty, animatio);
				}
			}
		}

		/// <summary>
		/// Mirror of ContentGrid_MouseEnter. It always starts from full opacity.
		/// </summary>
		private void ContentGrid_MouseLeave(object sender, MouseEventArgs e)
		{
			if (VideoRotation == 1)
			{
				if (objState == Commonlib.Navigationbar_state.FULLSCREEN)
				{
					DoubleAnimation animatio = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(1)));
					this.RightMenu.BeginAnimation(OpacityProperty, animatio);
				}
			}
		}

		/// <summary>
		/// Hides the side menu and bottom grid in rotation 1 unless ismouseOver is still set. With
		/// software decoding, WindowMoved is called five times, 16 ms apart, on a pool thread. An
		/// exception stops the remaining calls after the finally sleep.
		/// </summary>
		private void rightBtnMouseLeave(object sender, EventArgs e)
		{
			if (VideoRotation == 1 && !ismouseOver)
			{
				this.HpBottmGrid.Visibility = Visibility.Hidden;
				this.RightMenuIn.Hide();
				this.RightMenu.Visibility = Visibility.Hidden;
				if(!CommSynergy.IsHardDecode())
                {
					log.Debug("rightBtnMouseLeave::softdecode");
					Task.Run(() => {
						for (int i = 0; i < 5; i++) {
							try {
								CurrentObj.HeyCast_Mulit_WindowMoved();
							} finally {
								Thread.Sleep(16);
							}
						}
					});
				}
                else
                {
					log.Debug("rightBtnMouseLeave::harddecode");
				}
				
			}
			// With false, ResetHideTimer runs even outside rotation 1.
			this.ResetHideTimer(false);
			// A window drag still in progress is ended as a left button release at 0,0.
			if (isGragging)
			{
				Point clickp = default(Point);
				clickp.X = 0; 
				clickp.Y= 0;
				this.clickPosition = clickp;
				ViewMouseLeftButtonUp(clickp, false);
			}
		}

		private void RightMenu_MouseMove(object sender, MouseEventArgs e)
		{
			// rightBtnMouseLeave reads this flag to keep the menu visible while the pointer is
			// over it. RightMenu_MouseLea clears it.
			ismouseOver = true;
			if (VideoRotation == 1 && !ConstDefine.IsHighOpen)
			{
				this.HpBottmGrid.Visibility = Visibility.Visible;
				this.RightMenuIn.Show();
				this.RightMenu.Visibility = Visibility.Visible;
				this.ResetHideTimer(true);
			}
		}

		private void RightMenu_MouseLea(object sender, MouseEventArgs e)
		{
			ismouseOver = false;
			if (VideoRotation == 1)
			{
				this.ResetHideTimer(false);
			}
		}

		/// <summary>
		/// The controls only appear in fullscreen, rotation 1, and when IsHighOpen is false.
		/// </summary>
		private void VideoCtrl1_MouseEnter(object sender, System.EventArgs e)
		{	
			if (VideoRotation == 1 && objState == Commonlib.Navigationbar_state.FULLSCREEN && !ConstDefine.IsHighOpen)
			{
				this.TopGrid.Visibility = Visibility.Visible;
				this.RightMenu.Visibility = Visibility.Visible;
				this.HpBottmGrid.Visibility = Visibility.Visible;
			}
		}
		/// <summary>
		/// Hover highlight for a Grid sender; any other sender throws. ResetHideTimer(true) is
		/// called while hovering, and false on leave.
		/// </summary>
		private void Grid_MouseEnter(object sender, MouseEventArgs e)
		{
			Grid gd = sender as Grid;
			gd.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E6E6E6"));
			this.ResetHideTimer(true);
		}
		private void Grid_MouseLeave(object sender, MouseEventArgs e)
		{
			Grid gd = sender as Grid;
			gd.Background = Brushes.Transparent;
			this.ResetHideTimer(false);
		}
		/// <summary>
		/// Same timer handling as Grid_MouseEnter, without the highlight.
		/// </summary>
		private void Grid_MouseEnter_H(object sender, MouseEventArgs e)
		{ 
			
			this.ResetHideTimer(true);
		}
		private void Grid_MouseLeave_H(object sender, MouseEventArgs e)
		{ 
			
			this.ResetHideTimer(false);
		}
		/// <summary>
		/// The background is 1.5 times the size of VB and heavily blurred. The phone wallpaper at
		/// PhoneBgPath is used if building its brush succeeds; otherwise, or when the path is
		/// empty, the packaged defaultwall.png is used. If that also fails, the background stays as
		/// it was.
		/// </summary>
		void SetBackground()
		{
			this.BackgroundBG.Width = this.VB.Width * 1.5;
			this.BackgroundBG.Height = this.VB.Height * 1.5;
			this.BackgroundBG.Effect =
				new BlurEffect() {
				Radius = 1000,
				KernelType = KernelType.Gaussian
			,
				RenderingBias = RenderingBias.Performance
			};
			if (!string.IsNullOrEmpty(ConstDefine.PhoneBgPath))
			{
				try
				{
					BitmapImage jpg = new BitmapImage(new Uri(ConstDefine.PhoneBgPath));
					ImageBrush objib = new ImageBrush(jpg);
					objib.Stretch = Stretch.Fill;
					BackgroundBG.Background = objib;
				}
				catch
				{

					BitmapImage jpg = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/defaultwall.png"));
					ImageBrush objib = new ImageBrush(jpg);
					objib.Stretch = Stretch.Fill;
					BackgroundBG.Background = objib;
				}
	
			}
			else
			{
				try {
					BitmapImage jpg = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/defaultwall.png"));
					ImageBrush objib = new ImageBrush(jpg);
					objib.Stretch = Stretch.Fill;
					BackgroundBG.Background = objib;
				}
				catch
                {

                }
			}
		}
		/// <summary>
		/// Sends a volume-down key press to the phone on a background thread: key down, 100 ms,
		/// then key up. Each packet's errors are logged separately, so the up is still sent if the
		/// down fails.
		/// </summary>
		private void SetVolumeDown()
		{
			Thread downthead = new Thread(() =>
			{
				try
				{
					control_msg msgdown = new control_msg();
					inject_keycode_msg inject_keycode_msg = new inject_keycode_msg();
					inject_keycode_msg.action = key_type.AKEY_EVENT_ACTION_DOWN;
					inject_keycode_msg.keycode = android_keycode.AKEYCODE_VOLUME_DOWN;
					inject_keycode_msg.metastate = android_metastate.AMETA_NONE;
					msgdown.inject_Keycode = inject_keycode_msg;
					int keyDownLength = 0;
					byte[] keyDownPacket = new byte[1024];
					keyDownPacket[0] = 0;
					log.Debug("type:" + keyDownPacket[0].ToString());
					keyDownLength += 1;
					// Packet layout: byte 0 is message type 0, byte 1 is the action, bytes 2–5 the
					// keycode and bytes 6–9 the metastate. keyDownLength is passed as the length to send.
					keyDownLength += buffer_writebe(keyDownPacket, 1, 1, Convert.ToInt64(inject_keycode_msg.action));
					keyDownLength += buffer_writebe(keyDownPacket, 2, 4, Convert.ToInt64(inject_keycode_msg.keycode));
					keyDownLength += buffer_writebe(keyDownPacket, 6, 4, Convert.ToInt64(inject_keycode_msg.metastate));
					CurrentObj.PhoneControl(keyDownPacket, keyDownLength);
					log.Debug(keyDownPacket);
					log.Debug("length:" + keyDownLength.ToString());
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
				Thread.Sleep(100);
				try
				{
					control_msg msgup = new control_msg();
					inject_keycode_msg inject_keycode_msgup = new inject_keycode_msg();
					inject_keycode_msgup.action = key_type.AKEY_EVENT_ACTION_UP;
					inject_keycode_msgup.keycode = android_keycode.AKEYCODE_VOLUME_DOWN;
					inject_keycode_msgup.metastate = android_metastate.AMETA_NONE;
					msgup.inject_Keycode = inject_keycode_msgup;

					int keyUpLength = 0;
					byte[] keyUpPacket = new byte[1024];
					keyUpPacket[0] = 0;
					log.Debug("type:" + keyUpPacket[0].ToString());
					keyUpLength += 1;
					keyUpLength += buffer_writebe(keyUpPacket, 1, 1, Convert.ToInt64(inject_keycode_msgup.action));
					keyUpLength += buffer_writebe(keyUpPacket, 2, 4, Convert.ToInt64(inject_keycode_msgup.keycode));
					keyUpLength += buffer_writebe(keyUpPacket, 6, 4, Convert.ToInt64(inject_keycode_msgup.metastate));

					CurrentObj.PhoneControl(keyUpPacket, keyUpLength);
					log.Debug(keyUpPacket);
					log.Debug("length:" + keyUpLength.ToString());
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			});
			downthead.IsBackground = true;
			downthead.Start();
		}
		/// <summary>
		/// Same as SetVolumeDown, but with the volume-up keycode.
		/// </summary>
		private void SetVolumeUp()
		{
			Thread downthead = new Thread(() =>
			{
				try
				{
					control_msg msgdown = new control_msg();
					inject_keycode_msg inject_keycode_msg = new inject_keycode_msg();
					inject_keycode_msg.action = key_type.AKEY_EVENT_ACTION_DOWN;
					inject_keycode_msg.keycode = android_keycode.AKEYCODE_VOLUME_UP;
					inject_keycode_msg.metastate = android_metastate.AMETA_NONE;
					msgdown.inject_Keycode = inject_keycode_msg;
					int keyDownLength = 0;
					byte[] keyDownPacket = new byte[1024];
					keyDownPacket[0] = 0;
					log.Debug("type:" + keyDownPacket[0].ToString());
					keyDownLength += 1;
					keyDownLength += buffer_writebe(keyDownPacket, 1, 1, Convert.ToInt64(inject_keycode_msg.action));
					keyDownLength += buffer_writebe(keyDownPacket, 2, 4, Convert.ToInt64(inject_keycode_msg.keycode));
					keyDownLength += buffer_writebe(keyDownPacket, 6, 4, Convert.ToInt64(inject_keycode_msg.metastate));
					CurrentObj.PhoneControl(keyDownPacket, keyDownLength);
					log.Debug(keyDownPacket);
					log.Debug("length:" + keyDownLength.ToString());
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
				Thread.Sleep(100);
				try
				{
					control_msg msgup = new control_msg();
					inject_keycode_msg inject_keycode_msgup = new inject_keycode_msg();
					inject_keycode_msgup.action = key_type.AKEY_EVENT_ACTION_UP;
					inject_keycode_msgup.keycode = android_keycode.AKEYCODE_VOLUME_UP;
					inject_keycode_msgup.metastate = android_metastate.AMETA_NONE;
					msgup.inject_Keycode = inject_keycode_msgup;

					int keyUpLength = 0;
					byte[] keyUpPacket = new byte[1024];
					keyUpPacket[0] = 0;
					log.Debug("type:" + keyUpPacket[0].ToString());
					keyUpLength += 1;
					keyUpLength += buffer_writebe(keyUpPacket, 1, 1, Convert.ToInt64(inject_keycode_msgup.action));
					keyUpLength += buffer_writebe(keyUpPacket, 2, 4, Convert.ToInt64(inject_keycode_msgup.keycode));
					keyUpLength += buffer_writebe(keyUpPacket, 6, 4, Convert.ToInt64(inject_keycode_msgup.metastate));

					CurrentObj.PhoneControl(keyUpPacket, keyUpLength);
					log.Debug(keyUpPacket);
					log.Debug("length:" + keyUpLength.ToString());
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			});
			downthead.IsBackground = true;
			downthead.Start();
		}
		/// <summary>
		/// Reports H021, then sends only the back key-down. SendBackUp sends the up. Each runs on
		/// its own background thread, so nothing here fixes their order.
		/// </summary>
		private void SendBackDown()
		{
			DataReportHelper.ReportH021();
			Thread downthead = new Thread(() =>
			{
				try
				{
					control_msg msgdown = new control_msg();
					inject_keycode_msg inject_keycode_msg = new inject_keycode_msg();
					inject_keycode_msg.action = key_type.AKEY_EVENT_ACTION_DOWN;
					inject_keycode_msg.keycode = android_keycode.AKEYCODE_BACK;
					inject_keycode_msg.metastate = android_metastate.AMETA_NONE;
					msgdown.inject_Keycode = inject_keycode_msg;
					int keyDownLength = 0;
					byte[] keyDownPacket = new byte[1024];
					keyDownPacket[0] = 0;
					log.Debug("type:" + keyDownPacket[0].ToString());
					keyDownLength += 1;
					keyDownLength += buffer_writebe(keyDownPacket, 1, 1, Convert.ToInt64(inject_keycode_msg.action));
					keyDownLength += buffer_writebe(keyDownPacket, 2, 4, Convert.ToInt64(inject_keycode_msg.keycode));
					keyDownLength += buffer_writebe(keyDownPacket, 6, 4, Convert.ToInt64(inject_keycode_msg.metastate));
					CurrentObj.PhoneControl(keyDownPacket, keyDownLength);
					log.Debug(keyDownPacket);
					log.Debug("length:" + keyDownLength.ToString());
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			});
			downthead.IsBackground = true;
			downthead.Start();
		}
		/// <summary>
		/// Sends only the back key-up, with the same packet layout as SendBackDown.
		/// </summary>
		private void SendBackUp()
		{
			Thread downthead = new Thread(() =>
			{
				try
				{
					control_msg msgup = new control_msg();
					inject_keycode_msg inject_keycode_msgup = new inject_keycode_msg();
					inject_keycode_msgup.action = key_type.AKEY_EVENT_ACTION_UP;
					inject_keycode_msgup.keycode = android_keycode.AKEYCODE_BACK;
					inject_keycode_msgup.metastate = android_metastate.AMETA_NONE;
					msgup.inject_Keycode = inject_keycode_msgup;

					int keyUpLength = 0;
					byte[] keyUpPacket = new byte[1024];
					keyUpPacket[0] = 0;
					log.Debug("type:" + keyUpPacket[0].ToString());
					keyUpLength += 1;
					keyUpLength += buffer_writebe(keyUpPacket, 1, 1, Convert.ToInt64(inject_keycode_msgup.action));
					keyUpLength += buffer_writebe(keyUpPacket, 2, 4, Convert.ToInt64(inject_keycode_msgup.keycode));
					keyUpLength += buffer_writebe(keyUpPacket, 6, 4, Convert.ToInt64(inject_keycode_msgup.metastate));
					CurrentObj.PhoneControl(keyUpPacket, keyUpLength);
					log.Debug(keyUpPacket);
					log.Debug("length:" + keyUpLength.ToString());
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			});
			downthead.IsBackground = true;
			downthead.Start();
		}



		/// <summary>
		/// Does nothing unless AutoHide is set. The 100 ms timer is created once, so timerDealy is
		/// attached only once, and repeated calls only start it if it is stopped.
		/// </summary>
		private void SetAutoHide()
		{
			if (AutoHide)
			{
				if (hidetimer == null)
				{
					hidetimer = new DispatcherTimer();
					hidetimer.Interval = TimeSpan.FromMilliseconds(100);
					hidetimer.Tick += timerDealy;
				}
				if (!hidetimer.IsEnabled)
				{
					hidetimer.Start();
				}
			}



		}
		/// <summary>
		/// Stops the timer but keeps it for SetAutoHide to restart.
		/// </summary>
		private void StopAutoHide()
		{
			if (hidetimer != null)
			{
				hidetimer.Stop();
			}
		}
		/// <summary>
		/// GetCursorPos gives screen pixels, and PointFromScreen converts them to this window's
		/// units. There is a 3-unit margin: with ActualWidth 400, X passes from -3 to 403, both
		/// ends excluded. When inside, the mask window is also brought to the foreground. Any
		/// exception yields false.
		/// </summary>
		private bool NewCheckMouseOnWindow()
		{
			try
			{
				WmPoint pAbs;
				GetCursorPos(out pAbs);
				Point pRel = this.PointFromScreen(new Point(pAbs.X, pAbs.Y));
				int offsetv = 3;
				int offseth = 3;
				if ((pRel.X > -offseth) && (pRel.X < (this.ActualWidth + offseth)) && (pRel.Y > -offsetv) && (pRel.Y < (this.ActualHeight + offsetv)))
				{
					if (maskWindows != null)
					{
						WindowInteropHelper helper = new WindowInteropHelper(maskWindows);
						IntPtr sourceHandle = helper.Handle;
						SetForegroundWindow(sourceHandle);
					}
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Cursor position relative to ContentGrid. On failure it returns 0,0, which looks the same
		/// as a real top-left position.
		/// </summary>
		private Point GetNewMousePosition()
		{
			try
			{
				WmPoint pAbs;
				GetCursorPos(out pAbs);
				Point pRel = this.ContentGrid.PointFromScreen(new Point(pAbs.X, pAbs.Y));
				return pRel;
			}
			catch (Exception)
			{
				Point p = default(Point);
				return p;
			}

		}
		/// <summary>
		/// Stops auto-hide and, according to hideType, pulls the window back inside the top, left
		/// or right bound, restoring OldTopMost when it moved.
		/// </summary>
		public void ShowWindowFromShell()
		{
			StopAutoHide();
			// Largest allowed Left; with VL 0, VW 1920 and Width 400 it is 1520.
			double WLeft = VW + VL - this.Width;
			if (hideType != 0)
			{
				//1的话为区域右上移动进来，2左，3右  0表示没有移入
				if (hideType == 1)
				{
					if (this.Top < VT)
					{
						this.Top = VT;
						if (this.Owner != null)
						{
							this.Owner.Topmost = OldTopMost;
						}
						this.Topmost = OldTopMost;
					}
				}
				else if (hideType == 2)
				{
					if (this.Left < VL)
					{
						this.Left = VL;
						if (this.Owner != null)
						{
							this.Owner.Topmost = OldTopMost;
						}
						this.Topmost = OldTopMost;
					}
				}
				else if (hideType == 3)
				{
					if (this.Left > WLeft)
					{
						this.Left = WLeft;
						if (this.Owner != null)
						{
							this.Owner.Topmost = OldTopMost;
						}
						this.Topmost = OldTopMost;
					}
				}
				// Reset even when the window was already inside the bounds.
				hideType = 0;
			}
			// Aborts any earlier countdown, so only the latest five-second wait re-arms auto-hide.
			StopShowAgain();
			goonT = new Thread(() => {
				try {
					Thread.Sleep(5000);
					this.Dispatcher.BeginInvoke(new Action(() => {
						SetAutoHide();
					}));
				} catch {
				}
			});
			goonT.IsBackground = true;
			goonT.Start();
			WindowInteropHelper helper = new WindowInteropHelper(this);
			IntPtr sourceHandle = helper.Handle;
			SetForegroundWindow(sourceHandle);
		}
		/// <summary>
		/// Exceptions from aborting, for example on a thread that already ended, are ignored.
		/// </summary>
		private void StopShowAgain() {
			if (goonT != null) {
				try {
					goonT.Abort();
				} catch {
				}
			}
		}
		/// <summary>
		/// Clamps the window inside the bounds without touching Topmost. Top is only clamped
		/// upward, and nothing bounds the bottom. For example, with VL 1920, VW 1920 and Width 500,
		/// a Left of 3500 becomes 3340.
		/// </summary>
		private void ResetHide()
		{
			double WLeft = VW + VL - this.Width;
			if (this.Top < VT)
			{
				this.Top = VT;
			}
			if (this.Left < VL)
			{
				this.Left = VL;
			}
			else if (this.Left > WLeft)
			{
				this.Left = WLeft;
			}

			hideType = 0;
		}
	}
}
