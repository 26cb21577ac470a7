/*
 * Sets up the portrait cast window when it loads and when it is first shown, and ends the cast
 * when the window closes to the icon. InitOnLoaded subscribes the window to Messenger messages. It
 * then starts two background threads: one checks the socket after a delay, and the other starts
 * P2P, asks the phone to start mirroring, or waits for the phone screen size, depending on how the
 * window was opened and on the pairing mode. InitOnShown brings the window to the front, attaches
 * drag-and-drop handlers, registers the view messages and lays the resize helper window over this
 * one. CloseCastToIcon reports the close, marks the window as closing and broadcasts the messages
 * that close the sub-windows and the cast.
 */
namespace Slogan.View
{
    using CefSharp;
    using CefSharp.Wpf;
    using Commonlib;
    using GalaSoft.MvvmLight.Messaging;
    using log4net;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using Slogan.CommManager;
    using Slogan.Entity;
    using Slogan.Entity.ConMessage;
    using Slogan.Entity.FileTranMessages;
    using Slogan.Entity.Message;
    using Slogan.Entity.newUIMessage;
    using Slogan.Entity.OS13Message;
    using Slogan.Model;
    using Slogan.Model.FileTranInfo;
    using Slogan.Model.JsonMedol;
    using Slogan.View.DragMask;
    using Slogan.View.GlobalArrange;
    using Slogan.View.MaskWindows;
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media.Effects;
    using System.Windows.Threading;

    /// <summary>
    /// PortraitWindow.xaml 的交互逻辑
    /// </summary>   
    public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// Load-time setup. The message subscriptions are made before either background thread
        /// starts, so handlers such as StartMirrorMessage are already in place when those threads
        /// trigger phone traffic.
        /// </summary>
        private void InitOnLoaded()
        {
            this.IsOnloaded = true;
            this.EndMessageCount = 0;
            // Stores the video control's native window handle once the control exists at load
            // time.
            this.sdlhandle = this.VideoCtrl1.Handle;
            this.RegisterReBackMessage();
            // Each registration uses this window as the recipient. MvvmLight calls the handler on
            // the sender's thread unless the handler dispatches the work itself.
            Messenger.Default.Register<PhoneControlByBackButtonClickMessage>(this, new Action<PhoneControlByBackButtonClickMessage>(this.OnRecvBackBtnClickMsg));
            Messenger.Default.Register<AppInfoUpdateMessage>(this, new Action<AppInfoUpdateMessage>(this.AppInfoUpdateAct));
            Messenger.Default.Register<BeginDoubleAnimMessage>(this, new Action<BeginDoubleAnimMessage>(this.BeginDoubleAnimMessageAct));
            Messenger.Default.Register<GetRotationMessage>(this, new Action<GetRotationMessage>(this.ShowGetRotationMessage));
            Messenger.Default.Register<VirtualNavigationMessage>(this, new Action<VirtualNavigationMessage>(this.ShowVirtualNavigationMessageThread));
            // Sent on the native library's thread; the window is read on its own, as in SubPortraitWindow.
            Messenger.Default.Register<FilePreviewMessage>(this, "DragPhone", new Action<FilePreviewMessage>(m => this.Dispatcher.BeginInvoke(new Action(() => this.FilePreviewDialog(m)))));
            Messenger.Default.Register<ShowErrorInfoMessage4Cast>(this, new Action<ShowErrorInfoMessage4Cast>(this.ShowErrorInfoMsg));
            Messenger.Default.Register<DoubleAnimMessage>(this, new Action<DoubleAnimMessage>(this.DoubleAnimMessageAct));
            Messenger.Default.Register<AllDropStateMessage>(this, new Action<AllDropStateMessage>(this.ChangeDropState));
            Messenger.Default.Register<AllDropStateMessageSameThread>(this, new Action<AllDropStateMessageSameThread>(this.ChangeDropSameThreadState));
            Messenger.Default.Register<OSUnlockMessage>(this, new Action<OSUnlockMessage>(this.OSUnlockMessageAct));
            Messenger.Default.Register<OSLockMessage>(this, new Action<OSLockMessage>(this.OSLockMessageAct));
            Messenger.Default.Register<InputMethodStatusMessage>(this, new Action<InputMethodStatusMessage>(this.InputMethodAct));
            Messenger.Default.Register<ChangeDialogDragMessage>(this, new Action<ChangeDialogDragMessage>(this.ChangeDragStatusAct));
            Messenger.Default.Register<StartMirroEndMessage>(this, new Action<StartMirroEndMessage>(this.StartMirroEndAct));
            Messenger.Default.Register<DisableFranMessage>(this, new Action<DisableFranMessage>(this.DisableFranAct));
            Messenger.Default.Register<DisableSubSupportMessage>(this, new Action<DisableSubSupportMessage>(this.DisableSubSupport));
            Messenger.Default.Register<CanNewWinMessage>(this, new Action<CanNewWinMessage>(this.CanNewWinAct));
            Messenger.Default.Register<GetLevelMessage>(this, new Action<GetLevelMessage>(this.GetLevelAct));
            Messenger.Default.Register<TipShowMessge>(this, new Action<TipShowMessge>(this.ShowTipAppInfo));
            Messenger.Default.Register<TipShowSrcIconMessage>(this, new Action<TipShowSrcIconMessage>(this.ShowLauncherTip));
            // Because of the token, only CommonNoParamMessage sends made with
            // CommonMVVMToken.InitDFM reach ReStartInitDfm; the same message type sent with any
            // other token is not delivered here.
            Messenger.Default.Register<CommonNoParamMessage>(this, CommonMVVMToken.InitDFM, new Action<CommonNoParamMessage>(this.ReStartInitDfm));
            Messenger.Default.Register<SubWindowClosedMsg>(this, new Action<SubWindowClosedMsg>(this.OnSubPortraitWindowClosed));
            // StartMirror and P2P-conflict messages are subscribed only when the cast connects P2P
            // itself. With pair type 0 (P2P) or QR this window never receives them.
            if (ConstDefine.OAFPairType != OAFPairType.UsbOnly && !ConstDefine.ConnectByQR)
            {
                Messenger.Default.Register<StartMirrorMessage>(this, new Action<StartMirrorMessage>(this.ReceivedStartMirrorMessage));
                Messenger.Default.Register<P2PConfictConfirmMsg>(this, new Action<P2PConfictConfirmMsg>(this.ShowP2PConfictConfirmWin));
            }
            // Any earlier dispatcher thread is stopped and StartEndMessage is cleared before the
            // new thread starts, so the new thread's check only sees a start-mirror reply that
            // arrives after this reset.
            this.StopdispatcherT();
            this.StartEndMessage = false;
            // A window opened from the icon starts mirroring right away, unless the API level is
            // below target 1200, in which case only InitCastInfo runs.
            if (this.FromIcon)
            {
                if (!ConstDefine.IsApiLevelLowerThanTarget(1200))
                {
                    log.Debug("PortraitWindow_Loaded and FromIcon StartSendStartMirro");
                    this.StartSendStartMirro(true);
                }
                else
                {
                    this.InitCastInfo();
                }
            }
            // Waits 2000 ms and then calls CheckSocket(true). Any exception is swallowed, so the
            // thread just ends. As a background thread, it does not keep the process alive.
            this.checkTT = new Thread(delegate ()
            {
                try
                {
                    Thread.Sleep(0x7d0);
                    this.CheckSocket(true);
                }
                catch
                {
                }
            });
            this.checkTT.IsBackground = true;
            this.checkTT.Start();
            // The work here is chosen by FromIcon and the pairing mode. Exceptions are swallowed,
            // as in the socket-check thread.
            this.dispatcherT = new Thread(delegate ()
            {
                try
                {
                    // For a window opened from the icon, the thread waits 500 ms and consumes a
                    // StartEndMessage that has already arrived. On a Bradavia phone below API
                    // target 1200 it skips this wait. When FromIcon is true, nothing after this
                    // block runs, so in that case the thread only does this check.
                    if ((!ConstDefine.IsBradaviaPhone || !ConstDefine.IsApiLevelLowerThanTarget(1200)) && this.FromIcon)
                    {
                        Thread.Sleep(500);
                        if (this.StartEndMessage)
                        {
                            this.StartEndMessage = false;
                            log.Debug("start mirro have been back!!");
                            return;
                        }
                    }
                    // A window not opened from the icon drives the connection itself. With P2P
                    // pairing it either connects P2P or asks for mirroring; with USB-only pairing
                    // or a QR connection it waits for the screen size.
                    if (!this.FromIcon)
                    {
                        if (ConstDefine.OAFPairType != OAFPairType.UsbOnly && !ConstDefine.ConnectByQR)
                        {
                            // There is no P2P link yet, so one is started. The argument is the
                            // inverse of IsCastFromPhone.
                            if (!ConstDefine.IsP2P_Connect)
                            {
                                // The start time is recorded just before the connect call, which
                                // blocks this background thread rather than the UI.
                                this.subReqEvent29CastParam.p2pStartTime = new DateTime?(DateTime.Now);
                                log.Debug("first portraitwindow connect p2p start");
                                int result = LoadDll.GetInstance().StartConnectP2P(!this.IsCastFromPhone);
                                // A result of -1 is handled as a P2P timeout: the failure is
                                // reported, auto-reconnect is triggered, the negotiation time is
                                // computed and the thread returns. For example, a result of -1
                                // never reaches the -2 check.
                                if (result == -1)
                                {
                                    this.ReportCastFailByP2pTimeout();
                                    log.Info($"wait P2P timeout,Start_Mirror return！ConstDefine.CurrentDeviceInfo is{ConstDefine.CurrentDeviceInfo}");
                                    this.AcceptAutoReConnectAct(new AutoReConnectingMessage());
                                    this.subReqEvent29CastParam.CalP2pNegoTime();
                                    return;
                                }
                                // A result of -2 closes the cast display and reports a timeout
                                // failure. For -2 and any other value, nothing else follows in
                                // this thread.
                                if (result == -2)
                                {
                                    Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());
                                    this.ReportCastFailByP2pTimeout();
                                }
                            }
                            else
                            {
                                // P2P is already connected, so no negotiation took place and the
                                // negotiation time is recorded as "0". The start-mirror
                                // notification is sent at once, and IsWaitStartMirror marks that
                                // its reply is still pending.
                                this.subReqEvent29CastParam.p2pNegoTime = "0";
                                LoadDll.GetInstance().Notify_HeySynergy_Start_Mirror(true, ConstDefine.LocalDeviceId, 0x1c44, "", false);
                                this.IsWaitStartMirror = true;
                                log.Debug("first portraitwindow wait StartMirror start!");
                            }
                        }
                        else
                        {
                            // Polls every 100 ms with no timeout until PhoneScreen is positive,
                            // and only then calls InitCastInfo. If the value never arrives, the
                            // loop runs until the process exits.
                            log.Debug("first portraitwindow wait resolution start!");
                            while (ConstDefine.PhoneScreen <= 0L)
                            {
                                Thread.Sleep(100);
                            }
                            this.InitCastInfo();
                        }
                    }
                }
                catch
                {
                }
            });
            this.dispatcherT.IsBackground = true;
            this.dispatcherT.Start();
        }

        /// <summary>
        /// Setup that runs once the window is shown, when its Win32 handle exists.
        /// </summary>
        private void InitOnShown()
        {
            // Activate is followed by SetForegroundWindow on the native handle to bring the window
            // to the front.
            this.Activate();
            IntPtr handler = new WindowInteropHelper(this).Handle;
            SetForegroundWindow(handler);
            // Dropping is enabled only while connected or casting. In any other state AllowDrop
            // keeps its current value.
            if ((ConstDefine.ConningState == ConnState.Connected) || (ConstDefine.ConningState == ConnState.Castting))
            {
                base.AllowDrop = true;
            }
            this.txtbox.Text = LANBETECMethod.GetLanguageText("UnLock_Screen");
            this.TSetting = ConstDefine.ExeCName;
            // Each drag handler is removed before it is added. Removing a handler that is not
            // attached does nothing, so repeated calls leave exactly one subscription.
            this.PreviewDragEnter -= new DragEventHandler(this.PortraitWindow_PreviewDragEnter);
            this.PreviewDragEnter += new DragEventHandler(this.PortraitWindow_PreviewDragEnter);
            base.DragEnter -= new DragEventHandler(this.Window_DragEnter);
            base.DragEnter += new DragEventHandler(this.Window_DragEnter);
            base.DragLeave -= new DragEventHandler(this.HomeWin_DragLeave);
            base.DragLeave += new DragEventHandler(this.HomeWin_DragLeave);
            base.DragOver -= new DragEventHandler(this.Window_DragOver);
            base.DragOver += new DragEventHandler(this.Window_DragOver);
            base.Drop -= new DragEventHandler(this.Window_Drop);
            base.Drop += new DragEventHandler(this.Window_Drop);
            // Moves the window down if its top edge is above zero.
            if (base.Top < 0.0)
            {
                base.Top = 0.0;
            }
            this.ResetHideTimer(false);
            DataReportHelper.ReportH002();
            this.startTime = DateTime.Now;
            this.IntView();
            Messenger.Default.Register<StartDragMessage>(this, new Action<StartDragMessage>(this.StartDragAct));
            Messenger.Default.Register<UpdateSettingMessage>(this, new Action<UpdateSettingMessage>(this.UpdateSettingAct));
            Messenger.Default.Register<ShowToastMessage>(this, new Action<ShowToastMessage>(this.ShowToastAct));
            Messenger.Default.Register<ShowDisplayLagMsg>(this, new Action<ShowDisplayLagMsg>(this.ShowDisplayLagMsgWinAct));
            Messenger.Default.Register<NewFiletransMessage>(this, new Action<NewFiletransMessage>(this.NewFiletransAct));
            Messenger.Default.Register<GetNewAppInfoMessage>(this, new Action<GetNewAppInfoMessage>(this.NewAppAct));
            Messenger.Default.Register<ShowCastingMaskMessage>(this, new Action<ShowCastingMaskMessage>(this.ShowCastingMaskAct));
            Messenger.Default.Register<ShowSafeScreenMaskWindowMessage>(this, new Action<ShowSafeScreenMaskWindowMessage>(this.ShowSafeScreenMaskAct));
            Messenger.Default.Register<ShowHeycastErrorMaskMessage>(this, new Action<ShowHeycastErrorMaskMessage>(this.ShowHeycastErrorMaskAct));
            // Only ShowPrivacyWinMsg sends made with the "ShowPhoneCallPrivacy" token reach this
            // handler.
            Messenger.Default.Register<ShowPrivacyWinMsg>(this, "ShowPhoneCallPrivacy", new Action<ShowPrivacyWinMsg>(this.ShowPhoneCallPrivacyWin));
            if (base.Owner != null)
            {
                base.Owner.Opacity = 1.0;
            }
            // Unlike the drag handlers, these are added without a prior removal. The direct call
            // below runs the size and location handler once, so the initial placement is applied
            // without waiting for a move.
            base.LocationChanged += new EventHandler(this.PortraitWindow_LocationChangedEntery);
            base.SizeChanged += new SizeChangedEventHandler(this.PortraitWindow_LocationChanged);
            base.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.PortraitWindow_IsVisibleChanged);
            this.PortraitWindow_LocationChanged(this, new EventArgs());
            // If InitOnLoaded has already registered ShowTipAppInfo, this window also receives its
            // own tip message.
            if (ConstDefine.CurrentAppInfo != null)
            {
                Messenger.Default.Send<TipShowMessge>(new TipShowMessge());
            }
            // Runs the same handler the CanNewWinMessage subscription uses, with the current
            // global flag, so the window starts in the right state.
            this.CanNewWinAct(new CanNewWinMessage { IsCanNewWin = ConstDefine.IsCanNewWin });
            // After 1000 ms on a pool thread, ResizeMode is set through the Dispatcher, because
            // WPF properties can only be changed on the window's own thread.
            Task.Run(delegate ()
            {
                Thread.Sleep(0x3e8);
                base.Dispatcher.Invoke(delegate ()
                {
                    base.ResizeMode = ResizeMode.CanMinimize;
                });
            });
            Messenger.Default.Register<SizeChangedMessage>(this, new Action<SizeChangedMessage>(this.ChangeNewSizeAct));
            Messenger.Default.Register<ShowOtherMaskMessage>(this, new Action<ShowOtherMaskMessage>(this.ShowDragMaskOtherAct));
            Messenger.Default.Register<OpenSubWindowByPhoneMessage>(this, new Action<OpenSubWindowByPhoneMessage>(this.OpenSubWindowByPhoneAct));
            // The resize helper window is given this window's position and actual size and then
            // owned by it. In WPF, an owned window stays above its owner and minimizes with it.
            // Exceptions here are ignored.
            try
            {
                if (this.resizeW != null)
                {
                    this.resizeW.Left = base.Left;
                    this.resizeW.Top = base.Top;
                    this.ResetResizeWindow();
                    this.resizeW.Width = base.ActualWidth;
                    this.resizeW.Height = base.ActualHeight;
                    this.resizeW.Owner = this;
                    this.resizeW.Show();
                }
            }
            catch
            {
            }
            // The NewWinButton visibility and the LeftTip enabled state both follow the same multi-window
            // check.
            this.NewWinButton.Visibility = ConstDefine.CheckIsMultiWindow() ? Visibility.Visible : Visibility.Collapsed;
            this.LeftTip.IsEnabled = ConstDefine.CheckIsMultiWindow();
            // The tooltip text depends on whether NewWinButton's Opacity equals 0.15 exactly; any
            // other value selects the second string.
            if (this.NewWinButton.Opacity == 0.15)
            {
                this.TipPop.Content = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0061");
            }
            else
            {
                this.TipPop.Content = LANBETECMethod.GetLanguageText("NEWSTRING_0045");
            }
        }

        /// <summary>
        /// Sets isclose before sending the close messages. The sends are synchronous, so handlers
        /// that read isclose while they run already see the window as closing. Sub-windows are
        /// closed first, then the cast display.
        /// </summary>
        private void CloseCastToIcon()
        {
            DataReportHelper.ReportH005();
            this.isclose = true;
            Messenger.Default.Send<MinCloseSubWindow>(new MinCloseSubWindow());
            Messenger.Default.Send<CloseCastDisMessages>(new CloseCastDisMessages());
            log.Debug("close caset to icon!");
        }
    }
}
