/*
 * Handles three jobs for the portrait window: mirroring it as a drag mask on another display,
 * letting phone files be dragged out as local files, and tucking the window into a screen edge
 * when idle. ShowDragMask renders the header and footer, then hosts the DragMaskHelper window on
 * its own STA thread. HideDragMask and the drag-out worker talk to that mask through Messenger
 * under MaskToken. On a drop, Lv_QueryContinueDrag posts the files one by one to ReadDragFileAct
 * and blocks until ConstDefine.IsDrog turns false, while CheckWinDraging polls for a cancel; the
 * three share IsDrog, DragCancelByUser, CurrentFile and DragOldLeft/DragOldTop. Auto-hide is a 100
 * ms DispatcherTimer running timerDealy, which keeps hideType (0 none, 1 top, 2 left, 3 right)
 * against the VL/VT/VW bounds; ShowWindowFromShell pulls the window back out and rearms hiding
 * after 5 s.
 */
using CefSharp;
using CefSharp.Wpf;
using DragMaskHelper.DragMask;
using Google.Protobuf;
using GalaSoft.MvvmLight.Messaging;
using InTheHand.Net.Bluetooth;
using LottieSharp.WPF;
using log4net;
using NAudio.Wave;
using Newtonsoft.Json;
using Slogan;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.newUIMessage;
using Slogan.Model.FileTranInfo;
using Slogan.View;
using Slogan.View.DragMask;
using Slogan.View.GlobalArrange;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Commonlib;
using System.Windows.Interop;
using static Commonlib.LANBETECMethod;
using static Slogan.CommManager.LoadDll;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static Slogan.ConstDefine;
using Slogan.Model;
using PointF = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Slogan.View
{
    /// <summary>
    /// Interaction logic for SubPortraitWindow.xaml
    /// </summary>
    public partial class SubPortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// 显示Mask，同时，如果在别的设备上显示了，就隐藏这个控件。
        /// </summary>
        protected override void ShowDragMask(bool needSetMastFr, int curDisplayID, string tag)
        {
            //获取当前窗口的位置，生成Bitmap，然后将Bitmap传递给DragMask项目。
            HideIME();
            // Nothing is captured or shown for a minimized window.
            if (this.WindowState == WindowState.Minimized)
                return;

            // Only when the drag targets another display is the full window captured to
            // MaskToken.png in the temp TempDirectory folder and its position saved; HideDragMask
            // later returns the window to that saved position.
            if (curDisplayID != CurrentDisplayId)//将大窗口截屏后显示在小窗口
            {
                // HideDragMask sets Isable and IsBable back to true in the same other-display
                // case.
                DisableFranAct(new DisableFranMessage
                {
                    Isable = false,
                    IsBable = false,
                    IsMiniButSet = true
                });
                // Capture and save errors are swallowed, so a failed screenshot does not stop the
                // mask from opening.
                try
                {
                    string zoomDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), @"TempDirectory");
                    BitmapSource source = GetCap();
                    SaveImageToFile(source, zoomDirectory + "\\" + MaskToken + ".png");
                }
                catch { }
                // UpdateOldDragDropLocation, handed to the mask window below, can overwrite these
                // saved values.
                DragOldLeft = this.Left;
                DragOldTop = this.Top;
            }

            /****************
             * 尝试制作头尾区域，并且添加手机的背景等等。
             *****************/
            // Header: TopGrid
            RenderTargetBitmap headerBitmap = null;
            // The header is rendered at 96 DPI from its actual size, so a 400x60 TopGrid gives a
            // 400x60 pixel bitmap.
            if (TopGrid.Visibility == Visibility.Visible)
            {
                headerBitmap = new RenderTargetBitmap(
                    (int)TopGrid.ActualWidth, (int)TopGrid.ActualHeight,
                    96, 96, PixelFormats.Pbgra32);

                // 渲染 header
                headerBitmap.Render(TopGrid);

                // 冻结位图，避免跨线程访问问题
                if (headerBitmap.CanFreeze)
                {
                    // A frozen bitmap can be read from the mask's own thread; an unfrozen one
                    // stays bound to this UI thread and throws when accessed there.
                    headerBitmap.Freeze();
                }
            }
            //Footer: BottomGrid
            RenderTargetBitmap footerBitmap = null;
            if (BottomGrid.Visibility == Visibility.Visible)
            {
                // BottomGrid is painted through a VisualBrush into a rectangle of its own size at
                // (0,0), and that drawing is then rendered into the bitmap.
                footerBitmap = new RenderTargetBitmap(
                (int)BottomGrid.ActualWidth, (int)BottomGrid.ActualHeight,
                96, 96, PixelFormats.Pbgra32);

                // 创建一个 DrawingVisual 来修饰背景
                var drawingVisual = new DrawingVisual();
                using (DrawingContext ctx = drawingVisual.RenderOpen())
                {
                    // 绘制原始 BottomGrid 的虚拟笔刷
                    VisualBrush brush = new VisualBrush(BottomGrid);
                    ctx.DrawRectangle(brush, null, new Rect(0, 0, BottomGrid.ActualWidth, BottomGrid.ActualHeight));
                }

                // 渲染 footer，包括文本和背景
                footerBitmap.Render(drawingVisual);

                // 冻结位图，避免跨线程访问问题
                if (footerBitmap.CanFreeze)
                {
                    footerBitmap.Freeze();
                }
            }


            // The mask window gets its own STA thread and dispatcher loop, so it runs apart from
            // this window's UI thread; its parameter is the object array given to th.Start.
            Thread th = new Thread(new ParameterizedThreadStart((object p) =>
               {
                   // MaskToken ties this mask to this window, because HideDragMask and the
                   // drag-out worker send their messages under the same token.
                   DragMaskHelper.DragMask.MainWindow dragMaskMain = new DragMaskHelper.DragMask.MainWindow(MaskToken, UpdateOldDragDropLocation);
                   dragMaskMain.Windowtag = tag;
                   // The mask's properties are set and Show is called inside its dispatcher, which
                   // belongs to this new thread.
                   dragMaskMain.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                   {

                       PosMessageArgs msg = new PosMessageArgs();
                       msg.arg1 = "F001";
                       msg.top = Convert.ToDouble(((object[])p)[0]);
                       msg.left = Convert.ToDouble(((object[])p)[1]);
                       msg.width = Convert.ToDouble(((object[])p)[2]);
                       msg.height = Convert.ToDouble(((object[])p)[3]);
                       msg.header = Convert.ToDouble(((object[])p)[4]);
                       msg.footer = Convert.ToDouble(((object[])p)[5]);
                       // F001 is the show request; HideDragMask sends F002 with the same position
                       // fields.
                       msg.MainView = 1;
                       dragMaskMain.HeaderBitmap = headerBitmap;
                       dragMaskMain.FooterBitamp = footerBitmap;
                       dragMaskMain.IsHardDecode = ConstDefine.IsHardDecode;
                       dragMaskMain.ActioinInfo(msg, tag);
                       dragMaskMain.Show();

                   }));
                   try
                   {
                       // Dispatcher.Run blocks this thread and pumps the mask's messages until its
                       // dispatcher shuts down; an abort of the thread is swallowed.
                       System.Windows.Threading.Dispatcher.Run();
                   }
                   catch (ThreadAbortException)
                   {

                   }
               }));
            // WPF windows need an STA thread, and the apartment state can only be set before
            // Start.
            th.SetApartmentState(ApartmentState.STA);
            // The order must match the indexes read in the lambda: top, left, width, height,
            // header height, footer height. The footer height is 0 when BottomGrid is not visible.
            // Top and left come from the saved drag position when the display differs, otherwise
            // from the current one.
            th.Start(new object[] { curDisplayID != CurrentDisplayId ? DragOldTop : this.Top, curDisplayID != CurrentDisplayId ? DragOldLeft : this.Left, this.ActualWidth, this.ActualHeight,TopGrid.ActualHeight,(BottomGrid.IsVisible ? BottomGrid.ActualHeight : 0) });
        }

        /// <summary>
        /// Callback given to the mask window, so it can replace the position that HideDragMask
        /// restores.
        /// </summary>
        private void UpdateOldDragDropLocation(double left, double top)
        {
            DragOldLeft = left;
            DragOldTop = top;
        }
        /// <summary>
        /// 隐藏DragMask
        /// </summary>
        protected override void HideDragMask(bool needSetMastFr, int curDisplayID, string tag)
        {
            // Only the other-display case undoes what ShowDragMask did there: it re-enables the
            // controls, moves the window back to its saved position and restarts edge auto-hide.
            if (curDisplayID != CurrentDisplayId)
            {
                DisableFranAct(new DisableFranMessage
                {
                    Isable = true,
                    IsBable = true,
                    IsMiniButSet = true
                });
                // A zero in either coordinate counts as no saved position. Both are cleared after
                // use, so a second hide leaves the window where it is.
                if (DragOldLeft != 0 && DragOldTop != 0)
                {
                    this.Left = DragOldLeft;
                    this.Top = DragOldTop;
                    DragOldLeft = 0;
                    DragOldTop = 0;
                }
                SetAutoHide();
            }
            // The hide is posted from a short-lived thread as an F002 DragMaskMessage carrying the
            // current position, delivered to recipients registered under MaskToken.
            Thread th = new Thread(new ParameterizedThreadStart((object p) =>
            {
                PosMessageArgs msg = new PosMessageArgs();
                msg.arg1 = "F002";
                msg.top = Convert.ToDouble(((object[])p)[0]);
                msg.left = Convert.ToDouble(((object[])p)[1]);
                msg.width = Convert.ToDouble(((object[])p)[2]);
                msg.height = Convert.ToDouble(((object[])p)[3]);
                DragMaskMessage dmmsg = new DragMaskMessage
                {
                    UpdateMessageInfo = msg,
                    WindowTag = tag
                };
                Messenger.Default.Send(dmmsg, MaskToken);
            }));
            // Four values here, matching indexes 0–3 read above.
            th.Start(new object[] { this.Top, this.Left, this.ActualWidth, this.ActualHeight });
        }

        /// <summary>
        /// Windows not on the target display stop auto-hide and move to (-10000, -10000), out of
        /// view; the 500 ms sleep blocks the thread that delivered the message before the move.
        /// </summary>
        private void ShowDragMaskOtherAct(ShowOtherMaskMessage obj)
        {
            if (this.WindowState == WindowState.Minimized)
                return;
            if (obj.TargetDisplayId != CurrentDisplayId)
            {
                StopAutoHide();
                System.Threading.Thread.Sleep(500);
                this.Left = -10000;
                this.Top = -10000;
            }
        }

        /// <summary>
        /// Both messages carry this window's display id and no token; ShowDragMaskOtherAct ignores
        /// a message whose id equals its own CurrentDisplayId.
        /// </summary>
        protected void SetformDragMask()
        {

            Messenger.Default.Send(new DragMaskShowMessage { TargetDisplayId = CurrentDisplayId });
            Messenger.Default.Send(new ShowOtherMaskMessage { TargetDisplayId = CurrentDisplayId });
        }

        /// <summary>
        /// Runs on the UI thread for each step of a drag out of a file ListView. Work starts only
        /// once no key or button is held, which is the drop. It then hides the window, streams the
        /// phone files one at a time and blocks until IsDrog is false.
        /// </summary>
        private void Lv_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            log.Debug("Lv_QueryContinueDrag");

            log.Debug("Lv_QueryContinueDrag KeyStates:" + e.KeyStates.ToString());
            log.Debug("Lv_QueryContinueDrag action:" + e.Action.ToString());
            // Any held button or modifier means the drag is still going, so the handler returns
            // without changing the event.
            if (e.KeyStates != DragDropKeyStates.None)
                return;

            // CheckWinDraging watches for a cancel on its own thread, because this handler blocks
            // the UI thread further down.
            Thread loadPicThread = new Thread(new ThreadStart(CheckWinDraging));
            loadPicThread.IsBackground = true;
            loadPicThread.Start();
            // Other windows are moved away first; after 500 ms this one follows.
            SetformDragMask();
            Thread.Sleep(500);
            this.Left = -10000;
            this.Top = -10000;
            // The ListView's Tag must be an object[] with the phone file list at [0] and the
            // matching local paths at [1], in the same order; any other shape throws here.
            List<FilesContentFormPhone> FS = (((object[])((ListView)sender).Tag)[0] as List<FilesContentFormPhone>);
            List<string> paths = ((object[])((ListView)sender).Tag)[1] as List<string>;
            int i = 0;
            // One entry per phone file, set while ReadDragFileAct reads that file.
            CurrentFile = new DragFileInfo() { CheckboxStates = new bool[FS.Count], PaNum = FS.Count };
            // Worker that feeds ReadDragFileAct: it marks entry i true, posts FS[i] under
            // MaskToken, then polls every 50 ms until the entry is cleared (done), IsError is set,
            // or a cancel arrives. With 3 files, i goes 0, 1, 2 and stays at 2; the loop then ends
            // because ReadDragFileAct sets IsDrog false before clearing the last entry.
            Thread thread = new Thread(() =>
            {
                while (IsDrog && i < CurrentFile.PaNum)
                {
                    // A cancel seen between files closes the open stream, deletes the partial file
                    // at paths[i] and skips to the next index. Cleanup errors are swallowed,
                    // including a TargetStream that is already null.
                    if (DragCancelByUser)
                    {
                        try
                        {
                            CurrentFile.TargetStream.Close();
                            CurrentFile.TargetStream.Dispose();
                            CurrentFile.TargetStream = null;
                            File.Delete(paths[i]);
                        }
                        catch { }
                        CurrentFile.CheckboxStates[i] = false;
                        i++;
                        continue;
                    }
                    // Only one entry is true at a time, and ReadDragFileAct finds the index of the
                    // file it was sent from that entry.
                    CurrentFile.CheckboxStates[i] = true;
                    Messenger.Default.Send(FS[i], MaskToken);
                    while (true)
                    {
                        // A cancel during a read deletes the partial file without advancing i; if
                        // IsDrog is still true, the outer cancel branch handles the same i again
                        // and moves on.
                        if (DragCancelByUser)
                        {
                            try
                            {
                                CurrentFile.TargetStream.Close();
                                CurrentFile.TargetStream.Dispose();
                                CurrentFile.TargetStream = null;
                                File.Delete(paths[i]);
                            }
                            catch { }
                            CurrentFile.CheckboxStates[i] = false;
                            break;
                        }
                        // A cleared entry means ReadDragFileAct received the whole file.
                        if (CurrentFile.CheckboxStates[i] == false)
                        {
                            // The last index is not advanced, which keeps i in range so paths[i]
                            // after the loop still names the last file.
                            if (i != CurrentFile.PaNum - 1)
                            {
                                i++;
                            }
                            break;
                        }
                        // A failed read deletes its partial file and moves on to the next file
                        // instead of ending the drag.
                        if (CurrentFile.IsError)
                        {
                            try
                            {
                                CurrentFile.TargetStream.Close();
                                CurrentFile.TargetStream.Dispose();
                                CurrentFile.TargetStream = null;
                                File.Delete(paths[i]);
                            }
                            catch { }
                            CurrentFile.CheckboxStates[i] = false;
                            i++;
                            break;
                        }
                        Thread.Sleep(50);
                    }

                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Blocks the UI thread, and with it the drop, until all files are read or the drag is
            // cancelled; an UpdateLayout every 50 ms is the only UI work done meanwhile.
            while (IsDrog)
            {
                this.UpdateLayout();
                Thread.Sleep(50);
            }
            // On a cancel, the drag is reported as cancelled, the file being read is removed, and
            // Topmost and auto-hide are restored. The move back queued by CheckWinDraging runs
            // once this handler frees the UI thread.
            if (DragCancelByUser)
            {
                try
                {
                    CurrentFile.TargetStream.Close();
                    CurrentFile.TargetStream.Dispose();
                    CurrentFile.TargetStream = null;
                    File.Delete(paths[i]);
                }
                catch { }
                e.Action = DragAction.Cancel;
                e.Handled = true;
                this.Topmost = isTopMost;
                SetAutoHide();
            }
        }

        /// <summary>
        /// Receives the phone file that the drag-out worker in Lv_QueryContinueDrag posts under
        /// MaskToken and reads it into its placeholder on its own thread, as the cast window does
        /// (PortraitWindow.ReadDragFile). Its CheckboxStates entry is cleared when the whole file is
        /// there, else IsError is set; after the last file or a cancel the drop is let go (IsDrog
        /// false).
        /// </summary>
        private void ReadDragFileAct(FilesContentFormPhone file)
        {
            // The state object is captured now, so the task keeps working on this drag's
            // DragFileInfo even if CurrentFile is replaced.
            DragFileInfo state = CurrentFile;
            // The file's index is the single true entry that the worker set before posting; the
            // result is -1 when no entry is true.
            int index = Array.IndexOf(state.CheckboxStates, true);
            // IsError is cleared before the read, so a flag left by an earlier file does not make
            // the worker drop this one.
            state.IsError = false;
            System.Threading.Tasks.Task.Run(() =>
            {
                // ResolveTempFilePath chooses the target under the temp TempDirectory folder from
                // the phone's file name; ReadDragFile returns true only when the whole file
                // arrived.
                bool whole = PortraitWindow.ReadDragFile(file, ResolveTempFilePath(Path.Combine(Path.GetTempPath(), "TempDirectory"), file.fileName), MaskToken, state);
                // IsDrog goes false before the entry is cleared, so the worker loop stops instead
                // of posting the last file again.
                if (DragCancelByUser || index == state.PaNum - 1)
                {
                    IsDrog = false;
                }
                if (whole)
                {
                    state.CheckboxStates[index] = false;
                }
                else
                {
                    state.IsError = true;
                }
            });
        }

        /// <summary>
        /// Runs beside a drag out of the window until ConstDefine.IsDrog turns false. A cancel (a
        /// cancle.tag in the temp folder, written by the drag mask, or a failed drag) stops the native
        /// read, clears the drag state and puts the window back where the drag started.
        /// </summary>
        private void CheckWinDraging()
        {
            // executeFlag is read once at the start, so the message sent on a cancel carries the
            // value it had when the drag began.
            string tmpFlag = executeFlag;
            // This marker file is the cancel signal, and it is deleted once handled.
            string cancleFileName = Path.Combine(Path.GetTempPath(), "TempDirectory") + "\\cancle.tag";
            while (true)
            {
                // On a cancel, every drag flag and counter in ConstDefine is reset and IsDrog is
                // set false. This also ends the worker and the blocking loop in
                // Lv_QueryContinueDrag.
                if (File.Exists(cancleFileName) || ConstDefine.DragFailed)
                {
                    ConstDefine.DragCancelByUser = true;
                    // The native read is told to stop before the flags are cleared.
                    LoadDll.GetInstance().ICDF_ReadFile_Cancle();
                    ConstDefine.IsDrogTransfing = false;
                    File.Delete(cancleFileName);
                    ConstDefine.DragTotalNum = 0;
                    ConstDefine.DragDoneNum = 0;
                    ConstDefine.DragZeroNum = 0;
                    ConstDefine.IsDrog = false;
                    // DragOldLeft and DragOldTop are read on this watcher thread and passed as
                    // arguments; the move itself runs on the UI thread once that thread is free.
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
                        Messenger.Default.Send(new Slogan.Entity.Message.ChangeHitEventStatusMessage() { IsHitEvent = true, CurDisplayID = this.CurrentDisplayId, ExecuteFlag = tmpFlag });
                    }), this.DragOldLeft, this.DragOldTop);
                }
                // The IsDrog check comes after the cancel check, so a cancel is still handled on
                // the pass where IsDrog has just turned false.
                if (!ConstDefine.IsDrog)
                {
                    break;
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Starts the shell drag with the given data object. A COMException from the drag is
        /// swallowed, so the caller cannot tell a failed drag from a finished one.
        /// </summary>
        private static void DoDragDropOrClipboardSetDataObject(DependencyObject dragSource, TempFileDataLanbetecObject virtualFileDataObject, DragDropEffects allowedEffects)
        {
            try
            {
                TempFileDataLanbetecObject.DoDragDrop(dragSource, virtualFileDataObject, allowedEffects);
            }
            catch (COMException)
            {
            }
        }

        /// <summary>
        /// First hands the native layer the folder to store received files in, then sends the
        /// file_transfer command over the WebSocket.
        /// </summary>
        private void TransferFileFromPhone(string Dirname, FilePreviewMessage obj)
        {
            try
            {
                // The trailing backslash turns the folder into a path prefix (C:\Temp becomes
                // C:\Temp\). Errors from the native call are ignored, and the command is still
                // sent.
                byte[] data = Encoding.UTF8.GetBytes(Dirname + "\\");
                LoadDll.GetInstance().CS_API_PC_Store_Path(data, data.Length);
            }
            catch { }
            FileOpenPcddJson fileOpenJson = new FileOpenPcddJson();
            fileOpenJson.cmd = FileTran.SEND_FILE_TO_PC;
            fileOpenJson.fileServerIp = "192.168.137.1";
            fileOpenJson.fileServerPort = 8080;
            fileOpenJson.sessionCode = ConstDefine.SessionCode;
            fileOpenJson.FileNum = obj.FOPJ.FileNum;
            fileOpenJson.FileType = obj.FOPJ.FileType;//文件类型
            var da = new CmdDevData();
            // cmd_body holds the inner command as a JSON string, so after the outer serialization
            // it appears as an escaped string value, not a nested object.
            da.cmd_body = JsonHelper.SerializeObject(fileOpenJson);
            da.cmd_type = "file_transfer";
            CmdDataJson paramData = new CmdDataJson();
            paramData.msg_type = "cmd";
            paramData.msg_body = da;
            paramData.src_role = "pc";
            paramData.category = "synergy";
            paramData.timestamp = GetTimeStamp();
            string inputStr = JsonHelper.SerializeObject(paramData);
            log.Debug("C# FilePreviewDialog" + inputStr);
            LoadDll.GetInstance().WebSocketSendMessage(inputStr, inputStr.Length, 1);
        }

        //显示播放视频的工具栏，需要启动一个自动隐藏的事件
        private void ContentGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            // The fade runs only when VideoRotation is 1 and the navigation bar state is Show.
            if (VideoRotation == 1)
            {
                if(objState==Commonlib.Navigationbar_state.Show)
                {
                    // Each BeginAnimation replaces the running opacity animation and starts from
                    // its fixed From value, so a quick leave and re-enter makes RightMenu jump to
                    // 0 and fade in again.
                    DoubleAnimation doubleAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(1)));
                    RightMenu.BeginAnimation(UIElement.OpacityProperty, doubleAnimation);
                }
        
            }
        }

        //隐藏播放视频的工具栏，需要取消启动自动隐藏的事件
        private void ContentGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            //隐藏工具条
            if (VideoRotation == 1)
            {
                if (objState == Commonlib.Navigationbar_state.Show)
                {
                    DoubleAnimation doubleAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(1)));
                    RightMenu.BeginAnimation(UIElement.OpacityProperty, doubleAnimation);
                }
            }
        }

        /// <summary>
        /// 视频窗口右键，左键鼠标离开，要隐藏按键，初始化值为0，0等操作.
        /// </summary>
        private void VideoCtrl1_MouseLeave(object sender, EventArgs e)
        {
            // The side controls stay visible while the mouse is over the right menu (ismouseOver),
            // and the top menu stays while the mouse is over the top one (ismouseOverTop).
            if (VideoRotation == 1 && !ismouseOver)
            {
                HpBottmGrid.Visibility = System.Windows.Visibility.Hidden;
                RightMenuIn.Hide();
                RightMenu.Visibility = System.Windows.Visibility.Hidden;
            }
            if (VideoRotation == 1 && !ismouseOverTop)
            {
                TopMenu.Visibility = System.Windows.Visibility.Hidden;
            }
            if (!ismouseOver)
            {
                ResetHideTimer(false);
            }
            if (!ismouseOverTop)
            {
                ResetTopHideTimer(false);
            }
            // A drag of the view still in progress is ended as a button-up at (0,0) when the mouse
            // leaves the video.
            if (isGragging)
            {
                clickPosition = new System.Windows.Point(0, 0);
                ViewMouseLeftButtonUp(clickPosition, false);
            }
        }

        /// <summary>
        ///  视频窗口,右键，鼠标进来，要显示按键，初始化值为1，1 ，等操作
        /// </summary>
        private void RightMenu_MouseMove(object sender, MouseEventArgs e)
        {
            // ismouseOver is set before the checks, so VideoCtrl1_MouseLeave keeps the menus even
            // when they are not shown here.
            ismouseOver = true;
            if (VideoRotation == 1 && isMax)
            {
                //侧边工具条
                HpBottmGrid.Visibility = System.Windows.Visibility.Visible;
                RightMenuIn.Show();
                RightMenu.Visibility = System.Windows.Visibility.Visible;
                ResetHideTimer(true);
                //是否显示上方工具条
                if (e.GetPosition(this).Y < TopHight)
                {
                    // The top menu also appears when the pointer is within TopHight of the
                    // window's top edge, for example Y = 20 with TopHight 40.
                    TopMenu.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        ///  视频窗口,右键菜单条，鼠标离开，要隐藏按键，初始化值为0，0 ，等操作
        /// </summary>
        private void RightMenu_MouseLea(object sender, MouseEventArgs e)
        {
            // Clearing ismouseOver lets VideoCtrl1_MouseLeave hide the side controls on the next
            // leave.
            ismouseOver = false;
            if (VideoRotation == 1)
            {
                ResetHideTimer(false);
            }
        }

        private void TopMenu_MouseMove(object sender, MouseEventArgs e)
        {
            ismouseOverTop = true;
            if (VideoRotation == 1 && isMax)
            {
                TopMenu.Visibility = System.Windows.Visibility.Visible;
                ResetTopHideTimer(true);
            }
        }

        private void TopMenu_MouseLea(object sender, MouseEventArgs e)
        {
            ismouseOverTop = false;
            if (VideoRotation == 1)
            {
                ResetTopHideTimer(false);
            }
        }
        private void TopMenu_MouseEnter(object sender, MouseEventArgs e)
        {
            // Unlike TopMenu_MouseMove, entering rearms the top timer whatever VideoRotation and
            // isMax are.
            ismouseOverTop = true;
            ResetTopHideTimer(true);
        }
        private void VideoCtrl1_MouseEnter(object sender, EventArgs e)
        {
        }


        /// <summary>
        ///  视频窗口除了菜单条，其他任何地方，鼠标进来，要启动自动隐藏事件
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // sender must be a Grid; the hover background set here is cleared to transparent in
            // Grid_MouseLeave.
            Grid grid = sender as Grid;
            grid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E6E6E6"));
            ResetHideTimer(true);
            ResetTopHideTimer(true);
        }


        /// <summary>
        ///  视频窗口除了菜单条，其他任何地方，鼠标离开，要取消启动自动隐藏事件
        /// </summary>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid grid = sender as Grid;
            grid.Background = Brushes.Transparent;
            // Only the side timer is rearmed on leave; the top timer keeps the state set on enter.
            ResetHideTimer(false);
        }

        /// <summary>
        /// 视频窗口上方状态条有效区域，除了按键，鼠标进入，要启动自动隐藏事件
        /// </summary>
        private void Grid_MouseEnter_H(object sender, MouseEventArgs e)
        {
            ResetHideTimer(true);
            ResetTopHideTimer(true);
        }

        /// <summary>
        /// 视频窗口上方有效区域，除了按键，鼠标离开，要取消启动自动隐藏事件
        /// </summary>
        private void Grid_MouseLeave_H(object sender, MouseEventArgs e)
        {
            ResetHideTimer(false);
        }

        /// <summary>
        /// 设置目标的背景，和主窗口完全一致
        /// </summary>
        private void SetTargetBG(Panel ele)
        {
            // The configured phone wallpaper is preferred, and if loading it throws, the bundled
            // defaultwall.png is used. When no path is set, the default is tried, and a failure
            // leaves the background unchanged.
            if (!String.IsNullOrEmpty(ConstDefine.PhoneBgPath))
            {
                try
                {
                    BitmapImage bit = new BitmapImage(new Uri(ConstDefine.PhoneBgPath));
                    ele.Background = new ImageBrush(bit) { Stretch = Stretch.Fill };
                }
                catch
                {
                    BitmapImage bit = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/defaultwall.png"));
                    ele.Background = new ImageBrush(bit) { Stretch = Stretch.Fill };
                }
            }
            else
            {
                try
                {
                    BitmapImage bit = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/defaultwall.png"));
                    ele.Background = new ImageBrush(bit) { Stretch = Stretch.Fill };
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 设置背景到BackgroundBG上
        /// </summary>
        private void SetBackground()
        {

            // The blurred backdrop is 1.5 times ContentGrid's set size, so 360x640 becomes
            // 540x960. An unset Width or Height is NaN, and so is the product, which WPF treats as
            // auto size.
            BackgroundBG.Width = ContentGrid.Width * 1.5;
            BackgroundBG.Height = ContentGrid.Height * 1.5;
            // Performance bias trades blur quality for rendering speed.
            BackgroundBG.Effect = new BlurEffect()
            {
                Radius = 1000,
                KernelType = KernelType.Gaussian,
                RenderingBias = RenderingBias.Performance
            };
            //背景横屏设置
            if (!String.IsNullOrEmpty(ConstDefine.PhoneBgPath))
            {
                // Same fallback order as SetTargetBG, applied to BackgroundBG.
                try
                {
                    BitmapImage bit = new BitmapImage(new Uri(ConstDefine.PhoneBgPath));
                    BackgroundBG.Background = new ImageBrush(bit) { Stretch = Stretch.Fill };
                }
                catch
                {
                    BitmapImage bit = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/defaultwall.png"));
                    BackgroundBG.Background = new ImageBrush(bit) { Stretch = Stretch.Fill };
                }
            }
            else
            {
                try
                {
                    BitmapImage bit = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/defaultwall.png"));
                    BackgroundBG.Background = new ImageBrush(bit) { Stretch = Stretch.Fill };
                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// 音量减小
        /// </summary>
        private void SetVolumeDown()
        {
            // A key press is sent as a down event, then an up event 100 ms later, on a background
            // thread so PhoneControl never blocks the UI. If the down send fails, the error is
            // logged and the up is still sent.
            Thread th = new Thread(() =>
            {
                try
                {
                    control_msg msg = new control_msg();
                    inject_keycode_msg keycandata = new inject_keycode_msg();
                    keycandata.action = key_type.AKEY_EVENT_ACTION_DOWN;
                    keycandata.keycode = android_keycode.AKEYCODE_VOLUME_DOWN;
                    keycandata.metastate = android_metastate.AMETA_NONE;
                    msg.inject_Keycode = keycandata;
                    int length = 0;
                    // Message layout in the 1024-byte buffer: type 0 at byte 0, then the action at
                    // byte 1 (width 1), the key code at byte 2 (width 4) and the meta state at
                    // byte 6 (width 4). length is the one type byte plus what buffer_writebe
                    // returns for each field.
                    byte[] bt = new byte[1024];
                    bt[0] = (byte)0;
                    log.Debug("type:" + bt[0]);
                    length++;
                    length += buffer_writebe(bt, 1, 1, Convert.ToInt64(keycandata.action));
                    length += buffer_writebe(bt, 2, 4, Convert.ToInt64(keycandata.keycode));
                    length += buffer_writebe(bt, 6, 4, Convert.ToInt64(keycandata.metastate));
                    //调用C# DLL发送至其他终端上
                    CurrentObj.PhoneControl(bt, length, false);
                    log.Debug(bt);
                    log.Debug("length:" + length);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
                Thread.Sleep(100);
                try
                {
                    control_msg msg = new control_msg();
                    inject_keycode_msg keycandata = new inject_keycode_msg();
                    keycandata.action = key_type.AKEY_EVENT_ACTION_UP;
                    keycandata.keycode = android_keycode.AKEYCODE_VOLUME_DOWN;
                    keycandata.metastate = android_metastate.AMETA_NONE;
                    msg.inject_Keycode = keycandata;
                    int length = 0;
                    byte[] bt = new byte[1024];
                    bt[0] = (byte)0;
                    log.Debug("type:" + bt[0]);
                    length++;
                    length += buffer_writebe(bt, 1, 1, Convert.ToInt64(keycandata.action));
                    length += buffer_writebe(bt, 2, 4, Convert.ToInt64(keycandata.keycode));
                    length += buffer_writebe(bt, 6, 4, Convert.ToInt64(keycandata.metastate));
                    //调用C# DLL发送至其他终端上
                    CurrentObj.PhoneControl(bt, length, false);
                    log.Debug(bt);
                    log.Debug("length:" + length);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }

            });
            th.IsBackground = true;
            th.Start();
        }

        /// <summary>
        /// 音量增大
        /// </summary>
        private void SetVolumeUp()
        {
            // Same down, wait 100 ms, up sequence as SetVolumeDown, with the volume-up key code.
            Thread th = new Thread(() =>
            {
                try
                {
                    control_msg msg = new control_msg();
                    inject_keycode_msg keycandata = new inject_keycode_msg();
                    keycandata.action = key_type.AKEY_EVENT_ACTION_DOWN;
                    keycandata.keycode = android_keycode.AKEYCODE_VOLUME_UP;
                    keycandata.metastate = android_metastate.AMETA_NONE;
                    msg.inject_Keycode = keycandata;
                    int length = 0;
                    byte[] bt = new byte[1024];
                    bt[0] = (byte)0;
                    log.Debug("type:" + bt[0]);
                    length++;
                    length += buffer_writebe(bt, 1, 1, Convert.ToInt64(keycandata.action));
                    length += buffer_writebe(bt, 2, 4, Convert.ToInt64(keycandata.keycode));
                    length += buffer_writebe(bt, 6, 4, Convert.ToInt64(keycandata.metastate));
                    //调用C# DLL发送至其他终端上
                    CurrentObj.PhoneControl(bt, length, false);
                    log.Debug(bt);
                    log.Debug("length:" + length);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
                Thread.Sleep(100);
                try
                {
                    control_msg msg = new control_msg();
                    inject_keycode_msg keycandata = new inject_keycode_msg();
                    keycandata.action = key_type.AKEY_EVENT_ACTION_UP;
                    keycandata.keycode = android_keycode.AKEYCODE_VOLUME_UP;
                    keycandata.metastate = android_metastate.AMETA_NONE;
                    msg.inject_Keycode = keycandata;
                    int length = 0;
                    byte[] bt = new byte[1024];
                    bt[0] = (byte)0;
                    log.Debug("type:" + bt[0]);
                    length++;
                    length += buffer_writebe(bt, 1, 1, Convert.ToInt64(keycandata.action));
                    length += buffer_writebe(bt, 2, 4, Convert.ToInt64(keycandata.keycode));
                    length += buffer_writebe(bt, 6, 4, Convert.ToInt64(keycandata.metastate));
                    //调用C# DLL发送至其他终端上
                    CurrentObj.PhoneControl(bt, length, false);
                    log.Debug(bt);
                    log.Debug("length:" + length);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }

            });
            th.IsBackground = true;
            th.Start();
        }

        /// <summary>
        /// 发送返回按键，down状态
        /// </summary>
        private void SendBackDown()
        {
            DataReportHelper.ReportH021();
            // Sends only the down event; SendBackUp sends the matching up event separately.
            Thread th = new Thread(() =>
             {
                 try
                 {
                     control_msg msg = new control_msg();
                     inject_keycode_msg keycandata = new inject_keycode_msg();
                     keycandata.action = key_type.AKEY_EVENT_ACTION_DOWN;
                     keycandata.keycode = android_keycode.AKEYCODE_BACK;
                     keycandata.metastate = android_metastate.AMETA_NONE;
                     msg.inject_Keycode = keycandata;
                     int length = 0;
                     byte[] bt = new byte[1024];
                        bt[0] = (byte)0;
                     log.Debug("type:" + bt[0]);
                     length++;
                     length += buffer_writebe(bt, 1, 1, Convert.ToInt64(keycandata.action));
                     length += buffer_writebe(bt, 2, 4, Convert.ToInt64(keycandata.keycode));
                     length += buffer_writebe(bt, 6, 4, Convert.ToInt64(keycandata.metastate));
                        //调用C# DLL发送至其他终端上

                        CurrentObj.PhoneControl(bt, length, false);
                     log.Debug(bt);
                     log.Debug("length:" + length);
                 }
                 catch (Exception ex)
                 {
                     log.Error(ex);
                 }
             });
            th.IsBackground = true;
            th.Start();
        }

        /// <summary>
        /// 发送返回按键，up状态
        /// </summary>

        private void SendBackUp()
        {
            // Second half of the Back press started by SendBackDown, with no report call and no
            // delay.
            Thread th = new Thread(() =>
            {
                try
                {
                    control_msg msg = new control_msg();
                    inject_keycode_msg keycandata = new inject_keycode_msg();
                    keycandata.action = key_type.AKEY_EVENT_ACTION_UP;
                    keycandata.keycode = android_keycode.AKEYCODE_BACK;
                    keycandata.metastate = android_metastate.AMETA_NONE;
                    msg.inject_Keycode = keycandata;
                    int length = 0;
                    byte[] bt = new byte[1024];
                    bt[0] = (byte)0;
                    log.Debug("type:" + bt[0]);
                    length++;
                    length += buffer_writebe(bt, 1, 1, Convert.ToInt64(keycandata.action));
                    length += buffer_writebe(bt, 2, 4, Convert.ToInt64(keycandata.keycode));
                    length += buffer_writebe(bt, 6, 4, Convert.ToInt64(keycandata.metastate));
                    //调用C# DLL发送至其他终端上
                    CurrentObj.PhoneControl(bt, length, false);
                    log.Debug(bt);
                    log.Debug("length:" + length);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }

            });
            th.IsBackground = true;
            th.Start();

        }

        /// <summary>
        /// Does nothing when AutoHide is false. The timer is created on first use on the calling
        /// thread's dispatcher, so the first call must come from the UI thread; later calls only
        /// restart it if it is stopped.
        /// </summary>
        private void SetAutoHide()
        {
            if (AutoHide)
            {
                if (hidetimer == null)
                {
                    hidetimer = new DispatcherTimer();
                    // Every 100 ms, timerDealy checks the pointer against the window and screen
                    // edges.
                    hidetimer.Interval = TimeSpan.FromMilliseconds(100);
                    hidetimer.Tick += new EventHandler(timerDealy);
                }
                if (!hidetimer.IsEnabled)
                {
                    hidetimer.Start();
                }
            }
        }
        /// <summary>
        /// Stops the timer but keeps it, so SetAutoHide can restart the same instance.
        /// </summary>
        private void StopAutoHide()
        {
            if (hidetimer != null)
            {
                hidetimer.Stop();
            }
        }

        /// <summary>
        /// Reports whether the pointer is on the window, with a 3-unit margin: for a 400-wide
        /// window, X between -3 and 403 (exclusive) counts. When the pointer is on the window it
        /// also brings maskWindows to the foreground; any exception counts as off the window.
        /// </summary>
        private bool NewCheckMouseOnWindow()
        {
            try
            {
                System.Drawing.Point p;
                // GetCursorPos gives screen pixels, and PointFromScreen turns them into this
                // window's coordinates.
                GetCursorPos(out p);
                System.Windows.Point P1 = this.PointFromScreen(new System.Windows.Point(p.X, p.Y));
                if (P1.X > -3 && P1.X < this.ActualWidth + 3 && P1.Y > -3 && P1.Y < this.ActualHeight + 3)
                {
                    IntPtr han = new WindowInteropHelper(maskWindows).Handle;
                    SetForegroundWindow(han);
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
        /// Returns the pointer position relative to ContentGrid; on an error it returns (0,0),
        /// which looks the same as the top-left corner.
        /// </summary>
        private System.Windows.Point GetNewMousePosition()
        {
            System.Drawing.Point CurrentMousePoint;
            try
            {
               
                GetCursorPos(out CurrentMousePoint);
                System.Windows.Point wpfPoint = ContentGrid.PointFromScreen(new System.Windows.Point(CurrentMousePoint.X, CurrentMousePoint.Y));
                return wpfPoint;
            }
            catch (Exception)
            {
                return new System.Windows.Point();
            }
        }
        /// <summary>
        /// 隐藏状态下新消息出现，重现显示当前窗体，停止缩进动画。
        /// </summary>
        public void ShowWindowFromShell()
        {
            // The timer is stopped so it cannot hide the window again while it is being brought
            // back.
            StopAutoHide();
            // Right limit for Left: with VL 0, VW 1920 and Width 400, mWidth is 1520.
            double mWidth = VW + VL - this.Width;
            // The window is snapped out of the edge hideType names (1 top, 2 left, 3 right),
            // without animation, and its saved Topmost is restored.
            if (hideType != 0)
            {
                if (hideType == 1)
                {
                    if (Top < VT)
                    {
                        Top = VT;
                        Topmost = OldTopMost;
                    }
                }
                else if (hideType == 2)
                {
                    if (Left < VL)
                    {
                        Left = VL;
                        Topmost = OldTopMost;
                    }
                }
                else if (hideType == 3)
                {
                    if (Left > mWidth)
                    {
                        Left = mWidth;
                        Topmost = OldTopMost;
                    }
                }
                hideType = 0;
            }
            // Any earlier 5-second wait is aborted first, so only the latest one restarts hiding.
            StopShowAgain();//停止再次执行的线程

            // After 5 s the thread restarts auto-hide through the dispatcher, because the timer
            // belongs to the UI thread.
            goonT = new Thread(() =>
            {
                try
                {
                    Thread.Sleep(5000);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SetAutoHide();
                    }));
                }
                catch { }
            });
            goonT.IsBackground = true;
            goonT.Start();
            // The window comes to the foreground right away; only the restart of hiding waits.
            var He =
            new WindowInteropHelper(this).Handle;
            SetForegroundWindow(He);
        }
        /// <summary>
        ///  隐藏状态下新消息出现，停止再次执行的线程
        /// </summary>
        private void StopShowAgain()
        {
            if (goonT != null)
            {
                try
                {
                    // Errors from Abort are swallowed.
                    goonT.Abort();
                }
                catch { }
            }
        }

        /// <summary>
        /// 把窗体显示到安全区域。
        /// </summary>
        private void ResetHide()
        {
            // Clamps the window into the work area's top, left and right without animation; the
            // bottom is not checked.
            double mWidth = VW + VL - this.Width;
            if (Top < VT)
            {
                Top = VT;
            }
            if (Left < VL)
            {
                Left = VL;
            }
            else if (Left > mWidth)
            {
                Left = mWidth;
            }
            hideType = 0;
        }


        /// <summary>
        /// 判断当前鼠标是否在窗体外面
        /// </summary>
        public void timerDealy(object sender, EventArgs e)
        {
            // Nothing happens while hit testing is off for the window.
            if (!this.IsHitTestVisible) return;
            // This right-edge limit includes VL, like those of ResetHide and ShowWindowFromShell.
            double mWidth = VW + VL - this.Width;
            // The window is neither hidden nor shown during maximized rotated video.
            if (VideoRotation == 1 && isMax)
            {
                return;
            }
            // With the pointer on the window, it slides back out of the edge it is tucked into and
            // Topmost is restored.
            if (NewCheckMouseOnWindow() == true)
            {
                if (hideType == 1)
                {
                    if (Top < VT)
                    {
                        // ChangeTopAni animates Top from its current value to VT, and TopCompl
                        // runs when it ends.
                        AnimationWindowEx.ChangeTopAni(Top, VT, this, new EventHandler(TopCompl));
                        Topmost = OldTopMost;
                    }
                }
                else if (hideType == 2)
                {
                    if (Left < VL)
                    {
                        AnimationWindowEx.ChangeLeftAni(Left, VL, this, new EventHandler(LeftCompl));
                        Topmost = OldTopMost;
                    }
                }
                else if (hideType == 3)
                {
                    if (Left > mWidth)
                    {
                        AnimationWindowEx.ChangeLeftAni(Left, mWidth, this, new EventHandler(LeftCompl));
                        Topmost = OldTopMost;
                    }
                }
                hideType = 0;                           //这个地方是为了显示窗口。
            }
            else
            {
                // Pointer away and window active: nothing is animated; a window already mostly off
                // screen is only marked as hidden, so the next pointer visit slides it back.
                if (IsActive)                           //鼠标没有在窗口上，窗口是激活的
                {
                    if (hideType != 0)                  //是正在缩进的动作。不能再缩进
                    {
                        return;
                    }
                    else if (Top <= VT - ActualHeight + 100 && Left > VL && Left < mWidth) //如果是鼠标没在窗口上，Left大于VL小于mWidth,为1
                    {
                        // Top case: at most 100 units still visible (with VT 0 and ActualHeight
                        // 700, Top at or below -600), and Left strictly inside the side limits.
                        hideType = 1;
                    }
                    else if (Left <= VL - ActualWidth + 100)  //放左边，为2，就要缩进。
                    {
                        // Left case: at most 100 units on screen, so with VL 0 and ActualWidth
                        // 400, Left is at or below -300.
                        hideType = 2;
                    }
                    else if (Left >= mWidth + ActualWidth - 100)//放右边，为3，就要缩进
                    {
                        // Right case: Left at or beyond mWidth + ActualWidth - 100, so Left ≥ 1820
                        // with mWidth 1520 and width 400.
                        hideType = 3;
                    }
                }
                else                                    //鼠标没有在窗口上，窗口不是激活的
                {
                    // Pointer away and window inactive: a window within 3 units of an edge slides
                    // out until 3 units remain, and becomes Topmost with its old value kept in
                    // OldTopMost. The top case needs Left strictly between the side limits, so a
                    // window in a corner tucks into the side.
                    if (Top <= VT + 3 && Left > VL && Left < mWidth)
                    {                                  //是否放顶
                        // A later tick for the same edge returns early, so the animation is not
                        // restarted every 100 ms.
                        if (hideType == 1)              //是否隐藏后需要缩进
                        {
                            return;
                        }
                        hideType = 1;
                        // The target Top is VT - Height + 3, which is -697 for VT 0 and Height
                        // 700.
                        AnimationWindowEx.ChangeTopAni(Top, VT - this.Height + 3, this, new EventHandler(TopCompl));
                        OldTopMost = Topmost;
                        Topmost = true;
                    }
                    else if (Left <= VL + 3)
                    {                              //是否放左边
                        if (hideType == 2)          //是否隐藏后需要缩进
                        {
                            return;
                        }
                        hideType = 2;
                        // The target Left is VL - Width + 3, which is -397 for VL 0 and Width 400.
                        AnimationWindowEx.ChangeLeftAni(Left, -this.Width + VL + 3, this, new EventHandler(LeftCompl));
                        OldTopMost = Topmost;
                        Topmost = true;
                    }
                    else if (Left >= mWidth - 3)
                    {                              //是否放右边
                        if (hideType == 3)          //是否隐藏后需要缩进
                        {
                            return;
                        }
                        hideType = 3;
                        // The target Left is VW + VL - 3, which is 1917 for VL 0 and VW 1920,
                        // leaving 3 units at the right edge.
                        AnimationWindowEx.ChangeLeftAni(Left, VW + VL - 3, this, new EventHandler(LeftCompl));
                        OldTopMost = Topmost;
                        Topmost = true;
                    }
                    else
                    {
                        // Away from every edge, the window counts as not hidden.
                        hideType = 0;                          //隐藏类型=0
                    }
                }
            }
        }
    }

}
