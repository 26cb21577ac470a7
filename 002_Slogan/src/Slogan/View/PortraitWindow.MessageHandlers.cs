/*
 * Handles messenger messages for the portrait cast window. These cover stopping playback and
 * showing error, casting, safe-screen and lag masks, toasts, setting changes, enabling the
 * title-bar and new-window buttons, starting cast setup threads, topmost changes during drags,
 * session lock and unlock, and file drops that are passed to a separate drag-icon helper process.
 * The handlers share state on this window (CurrentObj, CanNewWin, isTopMost, SafeMaskShowed,
 * EndMessageCount, RealLeaved, timerBar) and the static ConstDefine settings. Most UI work is
 * queued through the Dispatcher, while native calls on CurrentObj run on the caller's thread.
 * ResetHideTimer and HideBar together form the auto-hide cycle for the control bars.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using NAudio.CoreAudioApi;
using GalaSoft.MvvmLight.Messaging;
using System.Threading.Tasks;

using Commonlib;
using Slogan.Entity;
using Slogan.CommManager;
using Slogan.Entity.Message;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.newUIMessage;
using Slogan.View.GlobalArrange;
using Slogan.View.MaskWindows;
namespace Slogan.View
{
    /// <summary>
    /// PortraitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// 处理终止相关消息
        /// </summary>
        /// <param name="obj"></param>
        private void ShowHeycastErrorMaskAct(ShowHeycastErrorMaskMessage obj)
        {
            // Native playback teardown runs first, and its exceptions are swallowed, so the error
            // mask and loading view are still queued even if teardown throws.
            try
            {
                // With no sub portrait windows listed, quit is called with 1 and UIBC is closed as
                // well; otherwise quit is called with 0 and UIBC is left alone.
                if (ConstDefine.subPortraitWindowslist.Count == 0)
                {
                    CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(1);
                    CurrentObj.HeyCast_Mulit_CloseUibc();
                }
                else
                {
                    CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(0);
                }
                // The window's handle and the one held by CurrentObj are both cleared together,
                // after the quit calls have used them.
                CurrentHandler = IntPtr.Zero;
                CurrentObj.CurrentHandler = IntPtr.Zero;
            }
            catch
            {
            }
            Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    // The mask is only constructed and the reference is dropped, so everything it
                    // shows comes from its constructor; ShowLoading then runs in the same
                    // delegate.
                    HeycastErrorMaskWindow shmw = new HeycastErrorMaskWindow(ContentGrid, VB, -1);
                    ShowLoading();//reconnect
                }
                catch
                {
                }
            });


        }

        /// <summary>
        /// 开始投屏
        /// </summary>
        /// <param name="obj"></param>
        private void ShowCastingMaskAct(ShowCastingMaskMessage obj)
        {
            // Queued to the UI thread because the message may arrive on another thread; the mask
            // is built over ContentGrid and VB and not kept.
            Dispatcher.BeginInvoke(() =>
            {
                CastingMaskWindow cmw = new CastingMaskWindow(ContentGrid, VB);
            });
        }

        private void NewFiletransAct(NewFiletransMessage obj)
        {
            // The transfer window gets the message's tile and file names with false as the last
            // argument; any construction error is swallowed.
            Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    NewFiletransWindow nfw = new NewFiletransWindow(ContentGrid, obj.Tile, obj.Filenames, false);
                }
                catch { }
            });
        }

        private void ShowToastAct(ShowToastMessage obj)
        {
            // A close-toast message goes out synchronously first, before the new toast is queued,
            // so an open toast is asked to close ahead of the replacement.
            Messenger.Default.Send<CloseToastMessage>(new CloseToastMessage());
            Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    // The bar sizes are read when the queued delegate runs on the UI thread, not
                    // when the message was received.
                    ShowToastWindow stw = new ShowToastWindow(ContentGrid, obj.ContentStr, obj.AutoClose, TopGrid.ActualHeight, BottomGrid.ActualHeight, HpBottmGrid.ActualWidth);
                }
                catch { }
            });
        }
        private void ShowDisplayLagMsgWinAct(ShowDisplayLagMsg msg)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                // Returns without any notice while any of the three file-transfer windows exists,
                // is shown and has not failed; && binds tighter than ||, so each window is tested
                // as its own group.
                if (FiletransWindow.Instance != null && FiletransWindow.Instance.IsShow && !FiletransWindow.Instance.IsFail || FiletransPhoneWindow.Instance != null && FiletransPhoneWindow.Instance.IsShow && !FiletransPhoneWindow.Instance.IsFail || FiletransDragPhoneWindow.Instance != null && FiletransDragPhoneWindow.Instance.IsShow && !FiletransDragPhoneWindow.Instance.IsFail) { return; }
                // The time is recorded before the quality branch, so it is updated whether a toast
                // or the lag window is shown.
                ConstDefine.LastNoticeNetBadTime = DateTime.Now;
                int q = ConfigDataInfoHelper.getQuality();
                // Quality 0 or 1 gets only a toast whose text depends on CurrentOn5G, and then
                // returns; every other quality value closes toasts and shows the lag window
                // instead.
                if (q == 0 || q == 1)
                {
                    if (!ConstDefine.CurrentOn5G)
                    {
                        Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0025") });
                    }
                    else
                    {
                        Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0024") });
                    }
                    return;
                }
                Messenger.Default.Send<CloseToastMessage>(new CloseToastMessage());
                // The lag window is built in a second queued delegate, so it runs after this one
                // finishes and after anything already queued ahead of it.
                this.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        if (!ConstDefine.CurrentOn5G)
                        {
                            ShowDisplayLagMsgWin sdlmw = new ShowDisplayLagMsgWin(ContentGrid, LANBETECMethod.GetLanguageText("OS121NEWSTRING_0026"), LANBETECMethod.GetLanguageText("OS121NEWSTRING_0027"), true, 40.0);
                        }
                        else
                        {
                            ShowDisplayLagMsgWin sdlmw = new ShowDisplayLagMsgWin(ContentGrid, LANBETECMethod.GetLanguageText("OS121NEWSTRING_0021"), LANBETECMethod.GetLanguageText("OS121NEWSTRING_0022"), true, 40.0);
                        }
                    }
                    catch
                    {
                    }
                });
            });

        }

        private void UpdateSettingAct(UpdateSettingMessage obj)
        {
            try
            {
                // ChangeType 0 updates auto-hide and 1 updates topmost, both from ChangeBoolValue;
                // 2 changes quality from ChangeIntValue; any other value does nothing, and
                // exceptions from the updates are swallowed.
                switch (obj.ChangeType)
                {
                    case 0:
                        UpdateAutoHide(obj.ChangeBoolValue);
                        break;
                    case 1:
                        UpdateTopMost(obj.ChangeBoolValue);
                        break;

                    case 2:
                        ChangeQuality(obj.ChangeIntValue, obj.IsNeedShowNewTips, 60);
                        break;

                    default:
                        break;
                }
            }
            catch
            {
            }

        }

        private void StartDragAct(StartDragMessage obj)
        {
            try
            {
                // Path.GetTempPath ends with a separator, so this gives "<temp>\TempDirectory" and
                // the image goes to "<temp>\TempDirectory\cast.png"; a capture or save failure is
                // swallowed.
                string Dir = Path.Combine(Path.GetTempPath(), "TempDirectory");
                BitmapSource bmp = GetCap();
                SaveImageToFile(bmp, Dir + "\\cast.png");
            }
            catch
            {
            }
        }

        public void CanNewWinAct(CanNewWinMessage obj)
        {
            // The flag is stored even when multi-window mode is off, so DisableSubSupport later
            // reads the latest value.
            CanNewWin = obj.IsCanNewWin;

            // The multi-window check runs again inside the UI delegate, so visibility and LeftTip
            // follow the state at the time the delegate runs.
            if (ConstDefine.CheckIsMultiWindow())
            {
                Dispatcher.Invoke(() =>
                {
                    NewWinButton.Visibility = (ConstDefine.CheckIsMultiWindow() ? Visibility.Visible : Visibility.Collapsed);

                    LeftTip.IsEnabled = ConstDefine.CheckIsMultiWindow();

                    // When new windows are not allowed, the button is dimmed to 0.15 with the
                    // unavailable tip; when allowed, it only looks active if ImColse is enabled
                    // and app info exists.
                    if (!CanNewWin)
                    {

                        TipPop.Content = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0061");
                        NewWinButton.Opacity = 0.15;
                    }
                    else
                    {
                        // Only the opacity and tip change here; NewWinButton.IsEnabled is left as it is.
                        if (ImColse.IsEnabled && ConstDefine.CurrentAppInfo != null)
                        {
                            TipPop.Content = LANBETECMethod.GetLanguageText("NEWSTRING_0045");
                            NewWinButton.Opacity = 1;
                        }
                        else
                        {
                            TipPop.Content = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0061");
                            NewWinButton.Opacity = 0.15;
                        }
                    }
                });
            }
        }
        public void GetLevelAct(GetLevelMessage obj)
        {
            // Invoke blocks the sender until the button visibility and LeftTip have been updated.
            this.Dispatcher.Invoke(() =>
            {
                NewWinButton.Visibility = (ConstDefine.CheckIsMultiWindow() ? Visibility.Visible : Visibility.Collapsed);

                LeftTip.IsEnabled = ConstDefine.CheckIsMultiWindow();
            });
        }

        /// <summary>
        /// Touches controls directly without the Dispatcher, so the message must be sent from the
        /// UI thread.
        /// </summary>
        private void DisableFranAct(DisableFranMessage obj)
        {
            // IsBable true hides the bottom mask; false shows it only while BottomGrid is visible,
            // and otherwise leaves the mask as it was.
            if (obj.IsBable)
            {
                BottomGridMask.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                if (BottomGrid.Visibility == System.Windows.Visibility.Visible)
                {
                    BottomGridMask.Visibility = System.Windows.Visibility.Visible;
                }


            }
            // Isable turns on maximize, close and canBeMax. NewWinButton is enabled only with app
            // info, multi-window mode and not the fold case FoldDeviceType 1 with FoldMode 0; for
            // example FoldDeviceType 1 with FoldMode 0 leaves the button unchanged.
            if (obj.Isable)
            {
                MaxWin.Opacity = 1;
                GrColse.Opacity = 1;
                MaxWin.IsEnabled = true;
                canBeMax = true;
                GrColse.IsEnabled = true;
                if (ConstDefine.CurrentAppInfo != null && ConstDefine.CheckIsMultiWindow() &&
                    (ConstDefine.FoldDeviceType != 1 || ConstDefine.FoldMode != 0))
                {
                    NewWinButton.IsEnabled = true;
                    NewWinButton.Opacity = 1;
                    TipPop.Content = LANBETECMethod.GetLanguageText("NEWSTRING_0045");
                }
                // The minimize button is changed only when IsMiniButSet is true, in both the
                // enable and the disable branch.
                if (obj.IsMiniButSet)
                {
                    MinWin.Opacity = 1;
                    MinWin.IsEnabled = true;
                }
            }
            else
            {
                // Disabling sets every button to 0.15 opacity and switches off the new-window
                // button whatever its earlier state was.
                MaxWin.Opacity = 0.15;
                GrColse.Opacity = 0.15;
                NewWinButton.Opacity = 0.15;
                TipPop.Content = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0061");
                MaxWin.IsEnabled = false;
                canBeMax = false;
                GrColse.IsEnabled = false;
                NewWinButton.IsEnabled = false;
                if (obj.IsMiniButSet)
                {
                    MinWin.Opacity = 0.15;
                    MinWin.IsEnabled = false;
                }
            }
        }
        private void DisableSubSupport(DisableSubSupportMessage obj)
        {
            Dispatcher.BeginInvoke(() =>
            {
                // Nothing changes without app info or multi-window mode; enabling needs both
                // obj.isEnable and CanNewWin, and any other combination dims and disables the
                // button.
                if (ConstDefine.CurrentAppInfo != null && ConstDefine.CheckIsMultiWindow())
                {
                    if (obj.isEnable && CanNewWin)
                    {
                        NewWinButton.IsEnabled = true;
                        NewWinButton.Opacity = 1;
                        TipPop.Content = LANBETECMethod.GetLanguageText("NEWSTRING_0045");
                    }
                    else
                    {
                        NewWinButton.Opacity = 0.15;
                        NewWinButton.IsEnabled = false;
                        TipPop.Content = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0061");
                    }
                }
            });
        }


        private void StartMirroEndAct(StartMirroEndMessage obj)
        {
            // EndMessageCount is incremented only at the end, so the first message sees 0 and
            // starts InitCastInfo; every later message starts InitCastInfo4Reconnect. For example,
            // call one runs InitCastInfo and sets the count to 1, and call two takes the reconnect
            // path.
            if (EndMessageCount > 0)
            {
                ReconnectEndMessage = true;
                // The earlier reconnect thread is stopped before a new one is assigned, so the
                // field only refers to the latest worker.
                StopReconndispatcherT();
                // A background thread does not keep the process alive on exit, and the setup's
                // exceptions are swallowed inside it.
                ReconndispatcherT = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        InitCastInfo4Reconnect();
                    }
                    catch
                    {
                    }
                }))
                { IsBackground = true };
                ReconndispatcherT.Start();
            }
            else
            {
                StartEndMessage = true;
                // Same pattern for the first-start thread: stop the previous one, then replace
                // dispatcherT.
                StopdispatcherT();
                dispatcherT = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        InitCastInfo();
                    }
                    catch
                    {
                    }
                }))
                { IsBackground = true };
                dispatcherT.Start();
            }

            EndMessageCount++;
        }
        private void ChangeDragStatusAct(ChangeDialogDragMessage obj)
        {
            // A drag start saves the current Topmost in isTopMost, stops auto-hide and clears
            // topmost on the owner and this window so dialogs can appear above them.
            if (obj.DoDrag)
            {
                StopAutoHide();
                isTopMost = Topmost;
                if (this.Owner != null)
                {
                    Owner.Topmost = false;
                }
                Topmost = false;
            }
            else
            {
                // The restore waits 300 ms on a background thread rather than blocking the UI,
                // then on the UI thread puts back the saved topmost value and turns auto-hide on
                // again.
                System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    System.Threading.Thread.Sleep(300);
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        if (this.Owner != null)
                        {
                            Owner.Topmost = isTopMost;
                        }
                        Topmost = isTopMost;
                        SetAutoHide();
                    });

                }));
                t.IsBackground = true;
                t.Start();
            }
        }

        private void HideSafeMaskAct(HideSafeMaskMessage obj)
        {
            // DisplayId -1 or 0 applies to every window; any other id is handled only by the
            // window whose CurrentDisplayId matches. For example, DisplayId 3 is ignored by a
            // window with id 2.
            if (obj.DisplayId != -1 && obj.DisplayId != 0)
            {
                if (obj.DisplayId != CurrentDisplayId)
                {
                    return;
                }
            }
            // The close message carries this window's display id and hash code, the same hash
            // given to SafeScreenMaskWindow when the mask was shown.
            SafeMaskShowed = false;
            log.Debug("receive hide message currentid:" + CurrentDisplayId);
            ConstDefine.IsSafeMask = false;
            Messenger.Default.Send<CloseSafeScreenMaskWindowMessage>(new CloseSafeScreenMaskWindowMessage() { DisplayId = CurrentDisplayId, ParentHash = this.GetHashCode() });
        }

        private void ShowSafeMaskAct(ShowSafeMaskMessage obj)
        {
            if (obj.DisplayId != -1 && obj.DisplayId != 0)
            {
                if (obj.DisplayId != CurrentDisplayId)
                {
                    return;
                }
            }
            // SafeMaskShowed stops a second mask while one is up; only HideSafeMaskAct clears it.
            if (SafeMaskShowed) return;
            SafeMaskShowed = true;
            log.Debug("receive show message currentid:" + CurrentDisplayId);
            ConstDefine.IsSafeMask = true;

            // Invoke runs synchronously, so the mask exists before the handler returns;
            // construction errors are swallowed.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    SafeScreenMaskWindow ssmw = new SafeScreenMaskWindow(ContentGrid, VB, this.GetHashCode(), CurrentDisplayId);
                }
                catch
                {
                }
            });

        }

        private void OSUnlockMessageAct(OSUnlockMessage obj)
        {
            log.Debug("unlock os with ffplay_change:" + ConstDefine.CurrentChangeType);
            // A negative CurrentChangeType skips the resize. With VideoRotation 1, width and
            // height are swapped; for example widthWin 1080 and heightWin 1920 pass 1920, 1080.
            if (ConstDefine.CurrentChangeType >= 0)
            {
                if (VideoRotation == 1)
                    CurrentObj.ffplay_change(heightWin, widthWin, ConstDefine.CurrentChangeType, 1);
                else
                {
                    CurrentObj.ffplay_change(widthWin, heightWin, ConstDefine.CurrentChangeType, 1);
                }
            }
            try
            {
                // The session-unlock call runs even when the resize was skipped, and its
                // exceptions are swallowed.
                CurrentObj.HeyCast_Mulit_OnSessionUnlock();

                log.Debug("unlock os with HeyCast_Mulit_OnSessionUnlock");
            }
            catch
            {
            }
        }

        private void OSLockMessageAct(OSLockMessage obj)
        {
            try
            {
                CurrentObj.HeyCast_Mulit_OnSessionUnlock();
                log.Debug("lock os with HeyCast_Mulit_OnSessionUnlock");
            }
            catch
            {
            }

        }



        private void ChangeDropState(AllDropStateMessage obj)
        {
            // Marshals the AllowDrop change to the UI thread; the same-thread variant below sets
            // it directly for senders that are already on the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.AllowDrop = obj.AllDrop;
            }));
        }
        private void ChangeDropSameThreadState(AllDropStateMessageSameThread obj)
        {
            this.AllowDrop = obj.AllDrop;
        }
        private void ShowErrorInfoMsg(ShowErrorInfoMessage4Cast obj)
        {

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The error text is re-sent as a toast message, so it shows through the normal
                // toast path with default auto-close.
                Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage() { ContentStr = obj.ErrorMsg });
            }));

            
        }
        #region 置顶事件
        /// <summary>
        /// 置顶事件
        /// </summary>
        private void SetTopmostStatus(object sender, EventArgs e)
        {
            SetCurrentWindows();
        }

        void SetForegroundWindow(object o)
        {
            // This overload resolves the window's native handle and passes it to the IntPtr
            // overload.
            IntPtr value = new WindowInteropHelper(this).Handle;
            SetForegroundWindow(value);
        }

        /// <summary>
        /// 拖入事件
        /// </summary>
        private void PortraitWindow_PreviewDragEnter(object sender, DragEventArgs e)
        {
            log.Debug("PortraitWindow_PreviewDragEnter");
            // Returns early during a drag that did not start from a new file, or when the
            // connection is neither casting nor Mirror_finish; e.Effects is not set on these
            // returns.
            if (ConstDefine.IsDrog && !ConstDefine.IsDrogFromNewFile)
            {
                return;
            }
            if (ConstDefine.ConningState != Commonlib.ConnState.casting && ConstDefine.ConningState != Commonlib.ConnState.Mirror_finish) return;
            try
            {
                // All three transfer windows lose topmost inside one try, so an exception on any
                // of them is swallowed.
                FiletransWindow.Instance.Topmost = false;
                FiletransPhoneWindow.Instance.Topmost = false;
                FiletransDragPhoneWindow.Instance.Topmost = false;
            }
            catch
            {
            }
            Messenger.Default.Send<CloseFailedProcessViewMessage>(new CloseFailedProcessViewMessage());

            try
            {
                // A failed FiletransWindow is closed before the new drop is handled.
                if (FiletransWindow.instance != null && FiletransWindow.Instance.IsFail)
                {
                    try
                    {

                        FiletransWindow.instance.Close();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {

            }
            // Auto-hide stops and topmost is cleared while dragging; the old value is saved in
            // isTopMost for ChangeDragStatusAct to restore.
            StopAutoHide();
            ResetHide();
            isTopMost = Topmost;
            if (this.Owner != null)
            {
                Owner.Topmost = false;
            }
            Topmost = false;



            // The window is brought to the foreground only while the mask window exists and is not
            // yet visible.
            if (maskWindows != null)
            {
                if (maskWindows.Visibility != Visibility.Visible)
                {
                    IntPtr hwnd = new WindowInteropHelper(this).Handle;
                    SetForegroundWindow(hwnd);
                }
            }

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {

                string[] filenames = e.Data.GetData(DataFormats.FileDrop) as string[];


                e.Effects = DragDropEffects.Link;

                // Reporting sends the file count and the first file's extension, or "unknowtype"
                // when the array is empty.
                if (filenames != null)
                {
                    DataReportHelper.ReportI001();
                    if (filenames.Length > 0)
                    {
                        DataReportHelper.ReportI002(filenames.Length, Path.GetExtension(filenames[0]));
                    }
                    else
                    {
                        DataReportHelper.ReportI002(filenames.Length, "unknowtype");
                    }
                    // The mask covers the window and is one pixel taller. Its top offset is the
                    // window height minus the video box and bottom bar. For example, height 800,
                    // VB 600 and bottom bar 60 give ChangeTop(139, 60).
                    if (maskWindows != null)
                    {
                        maskWindows.Top = Top;
                        maskWindows.Left = Left;
                        maskWindows.Width = this.ActualWidth;
                        maskWindows.Height = this.ActualHeight + 1;
                        maskWindows.IsHitTestVisible = false;
                        if (BottomGrid.Visibility == Visibility.Visible)
                        {
                            maskWindows.ChangeTop(this.ActualHeight - VB.ActualHeight - BottomGrid.ActualHeight - 1, BottomGrid.ActualHeight);
                        }
                        else
                        {

                            maskWindows.ChangeTop(this.ActualHeight - VB.ActualHeight - 1, 0);
                        }
                        maskWindows.Show();
                    }

                    string strPaht = Thread.GetDomain().BaseDirectory + "\\DragIconWindow.exe";
                    string exiName = Thread.GetDomain().BaseDirectory;

                    // The helper is found by its window title; a zero handle means it is not
                    // running.
                    IntPtr win = FindWindow(null, "DragWindow");
                    // With RealLeaved set and the helper found, a "002" message with the raw path
                    // is sent here, and the "001" message below is sent as well, so the helper
                    // gets two messages.
                    if (RealLeaved)
                    {
                        try
                        {
                            if (win != IntPtr.Zero)
                            {
                                Messenger.Default.Send<CloseToastMessage>(new CloseToastMessage());
                                MessageArgs CustomClass = new MessageArgs();
                                CustomClass.arg1 = "002";

                                // Only the first dropped file is forwarded, here and in both paths
                                // below, so an empty array would throw at this index.
                                CustomClass.arg2 = filenames[0];
                                CustomClass.arg3 = LANBETECMethod.GetLanguageText("NEWSTRING_0018");
                                string SerialStr;
                                SerialStr = Commonlib.XmlHelper.Serialize(CustomClass);

                                COPYDATASTRUCT copyData;
                                copyData = new COPYDATASTRUCT();
                                copyData.dwData = new IntPtr(100);
                                // cbData counts the serialized text's bytes in the system default
                                // encoding, plus one.
                                byte[] sarr = System.Text.Encoding.Default.GetBytes(SerialStr);
                                copyData.cbData = sarr.Length + 1;
                                copyData.lpdata = SerialStr;
                                SendMessage(win, 0x4A, IntPtr.Zero, ref copyData);
                            }
                        }
                        catch (Exception ea)
                        {
                            log.Error(ea.Message);
                        }

                    }
                    // If the helper is not running, it is started with the first file path and the
                    // prompt text as two quoted arguments.
                    if (win == IntPtr.Zero)
                    {
                        Commonlib.ExecCommand.RunTargetAppDebug(strPaht, "\"" + filenames[0] + "\" \"" + LANBETECMethod.GetLanguageText("NEWSTRING_0018") + "\"", "", false);
                    }
                    else
                    {
                        MessageArgs CustomClass = new MessageArgs();
                        CustomClass.arg1 = "001";
                        // In the "001" message the path is sent as Base64 of its UTF-8 bytes
                        // rather than as raw text.
                        CustomClass.arg2 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(filenames[0]));
                        CustomClass.arg3 = LANBETECMethod.GetLanguageText("NEWSTRING_0018");
                        AppActivity CurrentAppActivity;
                        // The app activity comes from ViewTypeDic when this window has a positive
                        // display id listed there; otherwise the global CurrentAppActivity is
                        // used. It selects which toast appears, and that toast stays until closed.
                        if (CurrentDisplayId > 0)
                        {
                            if (ConstDefine.ViewTypeDic.ContainsKey(CurrentDisplayId))
                            {
                                CurrentAppActivity = ConstDefine.ViewTypeDic[CurrentDisplayId];
                            }
                            else
                            {
                                CurrentAppActivity = ConstDefine.CurrentAppActivity;
                            }
                        }
                        else
                        {
                            CurrentAppActivity = ConstDefine.CurrentAppActivity;
                        }
                        switch (CurrentAppActivity)
                        {
                            case AppActivity.QQ:
                                Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                                {
                                    ContentStr = LANBETECMethod.GetLanguageText("New_FILE_TRANS_SEND_PHONE_QQ"),
                                    AutoClose = false
                                });
                                break;
                            case AppActivity.WeChat:
                                Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                                {
                                    ContentStr = LANBETECMethod.GetLanguageText("New_FILE_TRANS_SEND_PHONE_WEICHAT"),
                                    AutoClose = false
                                });
                                break;
                            case AppActivity.None:
                            default:
                                Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                                {
                                    ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0018"),
                                    AutoClose = false
                                });
                                break;
                        }
                        string SerialStr;
                        SerialStr = Commonlib.XmlHelper.Serialize(CustomClass);

                        COPYDATASTRUCT copyData;
                        copyData = new COPYDATASTRUCT();
                        copyData.dwData = new IntPtr(100);
                        byte[] sarr = System.Text.Encoding.Default.GetBytes(SerialStr);
                        copyData.cbData = sarr.Length + 1;
                        copyData.lpdata = SerialStr;
                        SendMessage(win, 0x4A, IntPtr.Zero, ref copyData);
                    }
                    // RealLeaved is cleared after each file drop, so the "002" message is sent
                    // again only after something sets it back.
                    RealLeaved = false;
                    try
                    {
                        if (window != null)
                        {
                            // A synthetic left-button-down event is raised on the window field so
                            // its handlers run as if clicked.
                            MouseButtonEventArgs e1 = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
                            e1.RoutedEvent = MouseLeftButtonDownEvent;
                            window.RaiseEvent(e1);
                        }
                    }
                    catch
                    {
                    }
                }
                // A file drop returns with Effects set to Link and Handled left false; any other
                // data gets None and is marked handled.
                return;
            }
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
        #endregion

        #region 计时器处理函数
        /// <summary>
        /// The old timer is always stopped, disposed and nulled. Then, unless isStop is set, a new
        /// 2000 ms WinForms timer is started, which raises HideBar on the thread that created it.
        /// </summary>
        private void ResetHideTimer(bool isStop = false)
        {
            try
            {
                try
                {
                    if (timerBar != null)
                    {
                        timerBar.Stop();
                        timerBar.Dispose();
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    timerBar = null;
                }
                if (!isStop)
                {
                    if (timerBar == null)
                    {
                        timerBar = new System.Windows.Forms.Timer();
                    }
                    timerBar.Interval = 2000;
                    // Removing the handler before adding it keeps a single HideBar subscription.
                    timerBar.Tick -= HideBar;
                    timerBar.Tick += HideBar;
                    timerBar.Start();
                }
            }
            catch
            {
            }
        }



        /// <summary>自动隐藏处理函数
        /// 
        /// </summary>
        public void HideBar(object sender, EventArgs e)
        {
            // Bars auto-hide only when VideoRotation is 1; the check is repeated inside the lock
            // because the value can change while waiting.
            if (VideoRotation != 1)
            {
                return;
            }
            lock (lockUIObj)
            {
                try
                {
                    if (VideoRotation != 1)
                    {
                        return;
                    }
                    // When maximized, the top bar collapses and the cursor is hidden as well.
                    if (isMax)
                    {
                        TopGrid.Visibility = Visibility.Collapsed;
                        this.Cursor = Cursors.None;
                    }
                    // dohide records whether RightMenu was visible before it is collapsed, so the
                    // render nudge runs only when the menu actually disappears.
                    bool dohide = RightMenu.Visibility == Visibility.Visible;

                    HpBottmGrid.Visibility = Visibility.Collapsed;
                    RightMenu.Visibility = Visibility.Collapsed;
                    if (dohide)
                    {
                        // With soft decoding, a task calls WindowMoved five times 16 ms apart,
                        // about 80 ms in all. An exception still sleeps, then ends the loop.
                        if (!CommSynergy.IsHardDecode())
                        {
                            log.Debug("HideBar::softdecode");
                            Task.Run(() =>
                            {
                                int times = 0;
                                while (times < 5)
                                {
                                    try
                                    {
                                        CurrentObj.HeyCast_Mulit_WindowMoved();
                                    }
                                    finally
                                    {
                                        Thread.Sleep(16);
                                    }
                                    times++;
                                }
                            });

                        }
                        else
                        {
                            log.Debug("HideBar::harddecode");
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("HideBar error:" + ex.ToString());
                }
            }
        }
        #endregion
        #region 代码优化处理函数

        /// <summary>
        /// 外边距调整
        /// </summary> 
        /// <param name="ctr"></param>
        /// <param name="dpi"></param>
        /// <returns></returns>
        public Thickness MarginChange(System.Windows.Controls.Image ctr, double dpi)
        {
            // Each margin side is scaled by dpi and rounded with Convert.ToInt32, which rounds
            // halves to even. For example, 5 × 1.25 = 6.25 gives 6 and 10 × 1.25 = 12.5 gives 12.
            // The control itself is not changed.
            Thickness adjustMargin = new Thickness
            {
                Left = Convert.ToInt32(ctr.Margin.Left * dpi),
                Top = Convert.ToInt32(ctr.Margin.Top * dpi),
                Right = Convert.ToInt32(ctr.Margin.Right * dpi),
                Bottom = Convert.ToInt32(ctr.Margin.Bottom * dpi)
            };
            return adjustMargin;
        }

        /// <summary>
        /// 图片宽高调整
        /// </summary>
        /// <param name="ctr"></param>
        /// <param name="dpi"></param>
        /// <returns></returns>
        public System.Windows.Controls.Image WHChange(System.Windows.Controls.Image ctr, double dpi)
        {
            // Changes the given control in place and returns the same instance. Width and Height
            // must be numeric, since an unset (NaN) size makes Convert.ToInt32 throw.
            ctr.Width = Convert.ToInt32(ctr.Width * dpi);
            ctr.Height = Convert.ToInt32(ctr.Height * dpi);
            return ctr;
        }



        #endregion
    }
}
