/*
 * Runs the cast window from construction to teardown. The constructor registers messenger
 * handlers, reads screen and DPI metrics and hooks window messages. Loaded creates the cast owner
 * window, takes a P2P reference, shows the opening animation and runs InitOnLoaded at once and
 * InitOnShown after the animation. Location, visibility and state handlers keep the owner frame
 * around the window in step and reshape the rounded region, while a display change re-reads the
 * metrics and prompts the native layer. CloseCast, Closing, Closed and Unloaded then report, close
 * popups, dispose views, stop threads and release the P2P reference; isclose tells Closed whether
 * CloseCast started the close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Slogan;
using Slogan.CommManager;
using Slogan.Entity;
using Slogan.Dll;
using Slogan.View.ViewControl;
using Commonlib;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using log4net.Appender;
using Slogan.Model;
using LottieSharp.WPF;
using Slogan.Entity.Message;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Slogan.View.View_OS13;
using static Slogan.ConstDefine;
using System.Diagnostics.PerformanceData;
using System.Management;
using System.Windows.Threading;
using System.Threading;
using Slogan.View.MaskWindows;
using System.Threading.Tasks;
using Slogan.View.GlobalArrange;
using Slogan.Entity.OS13Message;
using System.Windows.Interop;

namespace Slogan.View
{
    /// <summary>
    /// PortraitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// Starts a new report record with castType "0" and the current time as its start,
        /// replacing any earlier record, so later timing in ReportCastFailByP2pTimeout is measured
        /// from the most recent call.
        /// </summary>
        public void CreateSubReqEvent29CastParam()
        {
            this.subReqEvent29CastParam = new SubReqEvent29CastParam();
            this.subReqEvent29CastParam.castType = "0";
            this.subReqEvent29CastParam.startTime = DateTime.Now;
        }

        /// <summary>
        /// Works out the P2P negotiation time and the total cast time on the record, marks the
        /// result "1" and sends it as an S016 report; any exception, including one from a record
        /// that was never created, is logged instead of reaching the caller.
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

        /// <summary>
        /// Corner radius passed to SetFormRoundRectRgn for the normal window; the
        /// landscape-maximised region uses 0 instead.
        /// </summary>
        private int radius = 18;

        /// <summary>
        /// Starts at 1080 in the constructor; ChangeNewSizeAct subtracts it from ActualHeight to
        /// find how much of the window is not video.
        /// </summary>
        private double screenVedioHeight;//当前视频显示区域的高

        /// <summary>
        /// While true, each 0x0216 message seen by Hook injects a left-button-up, which ends a drag
        /// that is in progress.
        /// </summary>
        private bool isChangeRotation;

        private bool isMove;
        private bool isGragging;

        private double _maxHeight = 0;
        private double _maxWidth;
        private bool isMax;
        private bool isClick;//为了使single/double切换正确

        private object lockHelper = new object();//处理omx和ffmpeg切换时，丢帧的处理

        /// <summary>
        /// Logger named "WinForm", used by every log call in this class.
        /// </summary>
        protected ILog log = LogManager.GetLogger("WinForm");
        /// <summary>
        /// Filled in the constructor from ConstDefine.ScreenState through IfUseGestureControl.
        /// </summary>
        int screenstate;//0,3button,2 gesture,5,newgesture

        bool isLock;//分辨率变更保持画面锁定状态
        /// <summary>
        /// 小键盘是否大写
        /// </summary>
        bool isnumlock;
        int num;//第三方键盘个数

        /// <summary>
        /// System DPI factor read in the constructor, from the same call that fills dpixishu.
        /// </summary>
        public double dpi;

        public Commonlib.Navigationbar_state objState;

        private bool isplay;
        /// <summary>
        /// Set by CloseCast and cleared when the window returns to Normal; PortraitWindow_Closed
        /// broadcasts MinCloseSubWindow and CloseCastDisMessages only while it is false, so a close
        /// begun by CloseCast does not announce itself again.
        /// </summary>
        private bool isclose;
        #region LifeCycle

        /// <summary>
        /// Does all setup that must exist before Loaded: messenger handlers, screen metrics, the
        /// screen state, a per-window mask token and the message hook, which needs the window
        /// handle and is therefore attached in SourceInitialized.
        /// </summary>
        public PortraitWindow()
        {
            IsOnloaded = false;
            InitializeComponent();
            // AnswerPhoneMsg can arrive on any thread, so the handler runs synchronously on the UI
            // thread and closes the phone popup only if one is open.
            Messenger.Default.Register<AnswerPhoneMsg>(this, (param) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (MessagePopBoxPhone.self != null)
                    {
                        MessagePopBoxPhone.self.ClosePhoneWin(param);
                    }
                });
            });
            // Singleton through which this window makes its native cast calls.
            CurrentObj = CommSynergy.GetInstance();

            dpi = LANBETECMethod.GetSystemDPI();
            try
            {
                // Removing any CloseCastDisMessages registration for this recipient before adding
                // one keeps a single ExitCast handler; an exception from either call is ignored.
                Messenger.Default.Unregister<CloseCastDisMessages>(this);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<Slogan.Entity.Message.CloseCastDisMessages>(this, (m) =>
                            {
                                ExitCast();
                            });
            }
            catch { };


            // Unloaded measures the H003 report duration from this moment.
            startTime = System.DateTime.Now;
            // Default video size until size information arrives.
            screenVedioWidth = 1920;
            screenVedioHeight = 1080;

            isChangeRotation = false;

            // The window gets a taskbar button here only when INSTANCE is 1;
            // PortraitWindow_LocationChanged sets ShowInTaskbar true on every move.
            if (ConstDefine.INSTANCE == 1) this.ShowInTaskbar = true;
            this.GridMain.Background = new SolidColorBrush(Colors.Transparent);
            // The video host starts fully transparent.
            VB.Opacity = 0;
            this.Title = Commonlib.SystemInfoes.PCMODEL;
            canBeMax = false;
            // Falls back to ConstDefine.AppName when no current app info is set.
            AppName = ConstDefine.CurrentAppInfo != null ? ConstDefine.CurrentAppInfo.app_name : ConstDefine.AppName;

            // Work area, not full screen; ChangeNewSizeAct scales the video against these values,
            // e.g. s = newHeight / H.
            W = SystemParameters.WorkArea.Width;
            H = SystemParameters.WorkArea.Height;
            maxHeight = SystemParameters.PrimaryScreenHeight;

            maxWidth = SystemParameters.PrimaryScreenWidth;



            // Bounds of the virtual screen spanning all monitors; VL and VT are negative when a
            // monitor lies left of or above the primary one.
            VW = SystemParameters.VirtualScreenWidth;
            VH = SystemParameters.VirtualScreenHeight;
            VL = SystemParameters.VirtualScreenLeft;
            VT = SystemParameters.VirtualScreenTop;

            dpixishu = LANBETECMethod.GetSystemDPI();

            screenstate = IfUseGestureControl();

            // A new GUID for each window instance.
            MaskToken = Guid.NewGuid().ToString();

            this.SourceInitialized += (object s, EventArgs ea) =>
            {

                try
                {
                    // A failure to attach the hook is ignored so that currentHwnd is still
                    // captured.
                    HwndSource source = (HwndSource)HwndSource.FromVisual((Visual)this);
                    source?.AddHook(Hook);
                }
                catch (Exception) { }
                // 要得到窗口句柄必须先执行这句
                currentHwnd = new WindowInteropHelper(this).Handle;
            };
        }

        /// <summary>
        /// The constructor NewHomeWindow opens the cast window with. isCastFromPhone tells that
        /// the phone started the cast, and InitOnLoaded then connects P2P without notifying the
        /// phone. The report parameters of this cast start here.
        /// </summary>
        public PortraitWindow(bool isCastFromPhone) : this()
        {
            IsCastFromPhone = isCastFromPhone;
            CreateSubReqEvent29CastParam();
        }
        /// <summary>
        /// Only logs, so the log shows when the garbage collector actually reclaims a window.
        /// </summary>
        ~PortraitWindow()
        {
            log.Debug("dispose PortraitWindow");
        }

        /// <summary>
        /// The window's own handle, known once the window is initialised.
        /// </summary>
        private IntPtr currentHwnd;

        /// <summary>
        /// The screen state the window starts from: the phone's as last reported, until
        /// ShowVirtualNavigationMessage brings a new one.
        /// </summary>
        private int IfUseGestureControl()
        {
            return Convert.ToInt32(ConstDefine.ScreenState);
        }

        /// <summary>
        /// CloseCastDisMessages ends the cast; it may come from any thread, so the window closes on
        /// its own.
        /// </summary>
        private void ExitCast()
        {
            // Queues CloseCast on the UI thread and returns at once, so the sender of
            // CloseCastDisMessages does not wait for the window to close.
            this.Dispatcher.BeginInvoke(new Action(() => CloseCast()));
        }

        /// <summary>
        /// While edge-hidden, an activation by the user leaves the hide through ResetHide, but one
        /// relayed by CastOwnerWindow_Activated keeps it; the relay flag is cleared after each
        /// activation so it applies only once.
        /// </summary>
        private void PortraitWindow_Activated(object sender, EventArgs e)
        {
            log.Debug("===Activated");

            if (hideType != HideType.None)
            {
                var extraText = isCastOwnerWindowActivated ? ", keep edge-hide" : ", call ResetHide() to exit edge-hide";
                log.Debug(string.Format("[UX], {0} activated in edge-hide: {1}={2}, {3}={4}{5}", 
                    nameof(PortraitWindow), 
                    nameof(hideType), hideType, 
                    nameof(isCastOwnerWindowActivated), isCastOwnerWindowActivated,
                    extraText));
                if (!isCastOwnerWindowActivated)
                {
                    ResetHide();
                }
                isCastOwnerWindowActivated = false;
            }
        }

        private void PortraitWindow_Deactivated(object sender, EventArgs e)
        {
            log.Debug("===Deactivated");
        }

        /// <summary>
        /// Tells the native layer the screen-operation status 1, asks sub windows to close, resets
        /// the display entry for port 7236, hides and detaches the owner, and closes the effect
        /// window.
        /// </summary>
        private void PortraitWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Slogan.CommManager.LoadDll.GetInstance().ResScreenOperationStatus(1);
            Messenger.Default.Send(new MinCloseSubWindow());

            if (ConstDefine.DisplayIds != null)
            {
                // Only the first entry with that port is reset; when the list has none, nothing
                // changes.
                var d = (from s in ConstDefine.DisplayIds where s.port == 7236 select s).FirstOrDefault();
                if (d != null)
                {
                    d.displayId = 0;
                }
            }

            // The owner is collapsed before it is detached, so it does not stay visible once this
            // window is gone.
            if (this.Owner != null)
            {
                Owner.Visibility = Visibility.Collapsed;
                this.Owner = null;
            }
            try
            {
                // A failure to close the effect window is ignored so that closing goes on.
                if (effectOwner != null)
                {
                    effectOwner.Close();

                }
            }
            catch { }
        }

        /// <summary>
        /// Mirrors this window's visibility onto the owner, except while StopChangeOwner is set
        /// after minimising.
        /// </summary>
        private void PortraitWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Owner != null && !StopChangeOwner)
            {

                try
                {
                    this.Owner.Visibility = this.Visibility;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Places the owner frame 10 units outside each edge: left and top minus 10, width plus 20,
        /// height plus 20 minus tempH. For a window at (100, 200), 400 by 800, with tempH 0, the
        /// owner goes to (90, 190), 420 by 820. The owner is hidden while it moves and shown again
        /// afterwards.
        /// </summary>
        private void PortraitWindow_LocationChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.Owner != null && !StopChangeOwner && this.WindowState != WindowState.Minimized)
                {
                    this.Owner.Visibility = Visibility.Hidden;
                    Owner.Left = Left - 10;
                    Owner.Top = this.Top - 10;
                    Owner.Width = this.ActualWidth + 20;

                    Owner.Height = this.ActualHeight + 20 - tempH;
                    try
                    {
                        // Pinning Min and Max to one value keeps the owner at exactly this size;
                        // if setting them from Width and Height throws, ActualWidth and
                        // ActualHeight are used instead.
                        Owner.MaxHeight = Owner.MinHeight = this.Height + 20 - tempH;
                        Owner.MaxWidth = Owner.MinWidth = this.Width + 20;
                    }
                    catch
                    {
                        Owner.MaxHeight = Owner.MinHeight = this.ActualHeight + 20 - tempH;
                        Owner.MaxWidth = Owner.MinWidth = this.ActualWidth + 20;
                    }
                    Owner.Visibility = Visibility.Visible;
                }
                this.ShowInTaskbar = true;
            }
            catch { }
        }
        /// <summary>
        /// Moves the resize window to the same top-left corner first, then runs the owner sync.
        /// </summary>
        private void PortraitWindow_LocationChangedEntery(object sender, EventArgs e)
        {
            if (resizeW != null && !StopChangeOwner)
            {
                try
                {
                    resizeW.Top = Top;
                    resizeW.Left = Left;
                }
                catch { }
            }
            PortraitWindow_LocationChanged(sender, e);
        }
        /// <summary>
        /// 窗口关闭后，关闭子窗口
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (this.Owner != null)
                        this.Owner.Close();
                }));
            }

        }

        /// <summary>
        /// 窗口状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PortraitWindow_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                if (this.Owner != null)
                {
                    this.Owner.WindowState = WindowState.Normal;
                    this.Owner.Visibility = Visibility.Visible;
                }
                SendWindowStat(false);
                this.WindowState = WindowState.Normal;
                // Landscape while isMax uses square corners and two extra units of height.
                if (VideoRotation == 1 && isMax)
                {
                    //横屏
                    WindowUIHelper.SetFormRoundRectRgn(this, 0, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32((this.Height + 2) / dpixishu));
                }
                else
                {
                    WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32(this.Height / dpixishu));
                }
            }
            else if (this.WindowState == WindowState.Normal)
            {
                // Coming back to Normal lets the owner follow again, clears isclose, restarts
                // auto-hide, reshapes the region and tells the native layer the window is exposed;
                // an exception from that last call is ignored.
                StopChangeOwner = false;
                this.isclose = false;
                if (this.Owner != null)
                {
                    this.Owner.WindowState = WindowState.Normal;
                    this.Owner.Visibility = Visibility.Visible;
                }
                SendWindowStat(false);
                SetAutoHide();
                if (VideoRotation == 1 && isMax)
                {
                    //横屏
                    WindowUIHelper.SetFormRoundRectRgn(this, 0, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32((this.Height + 2) / dpixishu));
                }
                else
                {
                    WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32(this.Height / dpixishu));
                }
                try
                {
                    CurrentObj.HeyCast_Mulit_WindowExposed();
                }
                catch
                {

                }
            }
            else if (this.WindowState == WindowState.Minimized)
            {
                // Minimising hides the owner, stops auto-hide, leaves any edge-hide, reports the
                // minimised state and stops the visibility and location handlers from touching the
                // owner.
                if (this.Owner != null)
                {
                    this.Owner.Visibility = Visibility.Collapsed;
                }
                StopAutoHide();
                ResetHide();
                SendWindowStat(true);
                this.StopChangeOwner = true;
            }
        }
        /// <summary>
        /// Attaches Hook once more after the base initialisation; any exception is swallowed.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            try
            {
                base.OnSourceInitialized(e);
                var source = PresentationSource.FromVisual(this);
                var src = source as HwndSource;
                src?.AddHook(new HwndSourceHook(Hook));
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// 0x020E is the Win32 horizontal wheel message, whose high word of wParam is a signed
        /// delta; casting HIWORD to short recovers the sign, so a high word of 0xFF88 becomes -120
        /// before it reaches OnMouseTilt.
        /// </summary>
        private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x020E:
                    int val = (short)HIWORD(wParam);

                    OnMouseTilt(val);

                    return (IntPtr)1;
                // 0x0216 is WM_MOVING, sent while the window is being dragged; mouse_event with
                // flag 0x0004, left button up, ends the drag while the rotation changes.
                case 0x0216://位移消息
                    if (isChangeRotation)
                    {
                        mouse_event((int)(0x0004), 0, 0, 0, 0);
                    }
                    break;
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Returns bits 16 to 31 as an unsigned value from 0 to 65535, e.g. 0x00780000 gives 120;
        /// callers needing a sign must cast to short.
        /// </summary>
        private static int HIWORD(IntPtr ptr)
        {
            var val = Convert.ToInt32((ptr.ToInt64() >> 16) & 0xFFFF);
            return val;
        }

        // Return the low-order word from a long.
        private static int LOWORD(IntPtr ptr)
        {
            var val = Convert.ToInt32(ptr.ToInt64() & 0xFFFF);
            return val;
        }
        /// <summary>
        /// 窗口摆放的方位、倾斜检测
        /// </summary>
        /// <param name="tilt"></param>
        private void OnMouseTilt(int tilt)
        {
            CheckDownMove(mousePoint, this, tilt);
        }

        //分辨率、dpi等改变方法
        double _W, _H;
        /// <summary>
        /// Virtual screen bounds, filled in the constructor and again on each display settings
        /// change.
        /// </summary>
        double VW, VH, VL, VT;
        /// <summary>
        /// DPI factor by which WPF sizes are divided before SetFormRoundRectRgn.
        /// </summary>
        double dpixishu;
        private bool firstscrennstate = false;
        /// <summary>
        /// Stopped in Unloaded and disposed in DisposeView.
        /// </summary>
        private System.Windows.Forms.Timer timerBar = null;
        private int TopHight = 28;
        private int bottomHeight = 48;
        private int rotationtype;
        private string MaskToken;
        private CommSynergy CurrentObj;
        /// <summary>
        /// False from construction and again after PortraitWindow_Closed.
        /// </summary>
        public bool IsOnloaded;
        /// <summary>
        /// On a resolution or DPI change, re-reads the same metrics as the constructor, then does
        /// the rest on a pool thread so the UI is not blocked: after 1 s it redoes the navigation
        /// bar layout; if the switch loading was shown, after another second it calls
        /// ShowSwitchCatAgain, asks the native layer to copy the screen again and reports a window
        /// move 20 times at 16 ms intervals, about 320 ms in all.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            ConstDefine.ResetScreenInfo();
            W = SystemParameters.WorkArea.Width;
            H = SystemParameters.WorkArea.Height;
            VW = SystemParameters.VirtualScreenWidth;
            VH = SystemParameters.VirtualScreenHeight;
            VL = SystemParameters.VirtualScreenLeft;
            VT = SystemParameters.VirtualScreenTop;
            dpixishu = LANBETECMethod.GetSystemDPI();

            maxHeight = SystemParameters.PrimaryScreenHeight;
            maxWidth = SystemParameters.PrimaryScreenWidth;
            bool showSwitch = false;
            // The switch loading is skipped while the safe-screen mask is active; showSwitch
            // carries that choice to the pool thread.
            if (!ConstDefine.IsSafeMask)
            {
                //不是投屏保护中
                ShowSwitchLoading();
                showSwitch = true;
            }
            ThreadPool.QueueUserWorkItem((o) =>
            {
                Thread.Sleep(1000);
                ShowVirtualNavigationMessageThread(new VirtualNavigationMessage()
                {
                    Bar_state = ConstDefine.objXNState,
                });
                if (showSwitch)
                {
                    Thread.Sleep(1000);
                    this.Dispatcher.BeginInvoke((Action)(() =>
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
                            int i = 0;
                            // The finally keeps the 16 ms pause even when a call throws, but the
                            // exception then leaves the loop and is swallowed by the outer catch,
                            // so no further moves are reported.
                            while (i < 20)
                            {
                                try
                                {
                                    CurrentObj.HeyCast_Mulit_WindowMoved();
                                }
                                finally
                                {
                                    Thread.Sleep(16);
                                }
                                i++;
                            }
                        }
                        catch
                        {

                        }
                    });
                }
            });
        }
        /// <summary>
        /// Becomes true at the end of PortraitWindow_Closed.
        /// </summary>
        public bool IsClosed { get; private set; }
        /// <summary>
        /// 窗口关闭时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PortraitWindow_Closed(object sender, EventArgs e)
        {

            DisposeView();
            DataReportHelper.ReportH005();
            if (!isclose)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Slogan.Entity.Message.MinCloseSubWindow>(new Slogan.Entity.Message.MinCloseSubWindow());
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Slogan.Entity.Message.CloseCastDisMessages>(new Slogan.Entity.Message.CloseCastDisMessages());
            }

            try
            {
                ConstDefine.ClearCall();
                if (MessagePopBoxMultiPartyCall.self != null)
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CloseMultCallMessage());
                }
                // Sent with the "ClosePhoneCallWin" token, so only handlers registered with that
                // token receive it.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new ClosePhoneCallMsg() { Flag = 1, IsNeedDelay = false }, "ClosePhoneCallWin");
                if (MessagePopBoxPhoneCalling.self != null)
                {
                    MessagePopBoxPhoneCalling.self?.Close();
                }
            }
            catch { }
            IsOnloaded = false;
            IsClosed = true;
        }
        /// <summary>
        /// 窗口已卸载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PortraitWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (castOwnerWindow != null)
            {
                castOwnerWindow.Activated -= CastOwnerWindow_Activated;
            }
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= this.SystemEvents_DisplaySettingsChanged;
            try
            {
                // Duration in minutes as a decimal, so a 90 s session is reported as "1.5".
                double timeLong = DateTime.Now.Subtract(startTime).TotalMinutes;
                DataReportHelper.ReportH003(timeLong.ToString());
            }
            catch { }
            // Removes every messenger registration this window holds.
            Messenger.Default.Unregister(this);
            Messenger.Default.Unregister<Slogan.Entity.Message.CloseCastDisMessages>(new Slogan.Entity.Message.CloseCastDisMessages());
            try
            {
                this.timerBar?.Stop();
                if (maskWindows != null)
                {
                    maskWindows.Close();
                }
            }
            catch { }
            try
            {
                StopAutoHide();
                StopShowAgain();
            }
            catch
            {
            }
            try
            {
                StopdispatcherT();
                StopReconndispatcherT();
            }
            catch
            {
            }
            try
            {
                if (checkTT != null)
                {
                    try
                    {
                        this.checkTT.Abort();
                    }
                    catch { }
                }

            }
            catch
            {
            }
            if (checkWifiThread != null)
            {
                try
                {
                    this.checkWifiThread.Abort();
                }
                catch
                {
                }
            }
            try
            {
                // DFM is uninitialised only when supported; a failure is logged and teardown goes
                // on.
                if (ConstDefine.IsSupportDFM)
                {
                    LoadDll.GetInstance().HeyCast_Mulit_UninitDfm();
                    log.Info("HeyCast_Mulit_UninitDfm");
                }
            }
            catch (Exception ex)
            {
                log.Info("HeyCast_Mulit_UninitDfm error:" + ex.Message);
            }

            LoadDll.GetInstance().DecP2pRefCnt(300000);
        }
        /// <summary>
        /// Marks the close as intentional before anything else, so PortraitWindow_Closed does not
        /// broadcast the close messages again. A background thread tells the native layer to quit
        /// playback: with 1, plus closing UIBC, when no sub windows remain; otherwise with 0.
        /// Meanwhile the UI thread closes the window, clears CaseWindow, reports that the window is
        /// hidden, allows relay again and restarts advertising after 1.5 s.
        /// </summary>
        public void CloseCast()
        {
            isclose = true;
            ConstDefine.AutoReconnecting = false;
            ConstDefine.CurrentAppActivity = Commonlib.AppActivity.None;
            DisbledIME();
            StopRetryConnectThread();
            Thread thread = new Thread(new ThreadStart(() =>
            {
                CurrentClosed = true;
                if (ConstDefine.subPortraitWindowslist.Count == 0)
                {
                    //最后一个窗口退出，关闭投屏            
                    CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(1);
                    CurrentObj.HeyCast_Mulit_CloseUibc();
                }
                else
                {
                    //通知关闭视频投屏和sleep定时器
                    CurrentObj.MulitHeyCast_Mulit_FFPlay_Quit(0);
                }

                // A new IntPtr() is zero, clearing the handle both here and on CurrentObj.
                CurrentHandler = new IntPtr();

                try
                {
                    if (CurrentObj != null)
                    {
                        CurrentObj.CurrentHandler = new IntPtr();
                    }
                }
                catch { }
            }));
            thread.Start();

            // Sub windows still open are told, on a pool thread, that not all casts have dropped.
            if (ConstDefine.subPortraitWindowslist.Count > 0)
            {
                Task.Run(() =>
                    Messenger.Default.Send(new AllDropStateMessage() { AllDrop = false }));
            }
            Close();
            ConstDefine.CaseWindow = null;
            Messenger.Default.Send(new CastWindowShownMsg { IsShow = false });
            Task.Run(() =>
            {
                Messenger.Default.Send(new AllowStartRelayMsg() { IsAllow = true });
            });
            Task.Run(() =>
            {
                Thread.Sleep(1500);
                LoadDll.GetInstance().StartSenselessAdvertise();
            });
        }

        /// <summary>
        /// Releases the hosted WinForms controls and video control, then forces two garbage
        /// collections. Each host's child is detached before the host is disposed, and RightMenu is
        /// removed from its panel before disposal. All steps share one try, so an exception stops
        /// the remaining steps and is swallowed.
        /// </summary>
        private void DisposeView()
        {
            try
            {
                //释放WinformHost，一定要先抽销Host parent：因为WindfomsHost是win的workerView的子控件。当windfomsHost释放时，会引用win的flowautoscroller异常
                wfhtp.Child = null;
                wfhtp.Dispose();
                wfhtp = null;

                RightMenuIn.Child = null;
                RightMenuIn.Dispose();
                RightMenuIn = null;

                this.timerBar?.Dispose();
                this.timerBar = null;
                //释放子控件资源
                VideoCtrl1.Dispose();
                VideoCtrl1 = null;
                VB.Child = null;

                (RightMenu.Parent as System.Windows.Controls.Panel).Children.Remove(RightMenu);

                RightMenu.Dispose();
                RightMenu = null;
                GridMain.Children.Clear();
            }
            catch
            {

            }
            try
            {
                GC.Collect();
                GC.Collect();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Aborts dispatcherT if it exists; errors from the abort are ignored.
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
        /// Order matters: the cast owner window exists and relays activation before the window is
        /// used, the P2P reference taken here is released in Unloaded, and the rounded region is
        /// shaped from the laid-out ActualWidth and ActualHeight.
        /// </summary>
        private void PortraitWindow_Loaded(object sender, RoutedEventArgs e)
        {

            castOwnerWindow = new CastOwnerWindow(this);
            castOwnerWindow.Activated += CastOwnerWindow_Activated;
            castOwnerWindow.Show();

            LoadDll.GetInstance().IncP2pRefCnt();
            Messenger.Default.Send(new CastWindowShownMsg { IsShow = true });
            //以下为自定义窗口圆角化
            WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.ActualWidth / dpixishu) + tempW, Convert.ToInt32(this.ActualHeight / dpixishu));

            // The animation window covers the top and reconnect areas. InitOnShown runs only
            // after the opening animation completes, while InitOnLoaded runs right away.
            animationForPortraitWindow = new AnimationForPortraitWindow(this, TopGrid, ReconnectGrid, TopGrid.Height);
            animationForPortraitWindow.Show();
            animationForPortraitWindow.OpenWithAnimation(() =>
            {
                InitOnShown();
            });

            InitOnLoaded();
        }

        /// <summary>
        /// When the last sub window has closed, fps improvement is allowed again with
        /// SetAllowImproveFps(1).
        /// </summary>
        private void OnSubPortraitWindowClosed(SubWindowClosedMsg obj)
        {
            if (ConstDefine.subPortraitWindowslist.Count == 0)
            {
                //最后一个窗口退出时还原，以免影响展开面板显示
                log.Info("SetAllowImproveFps to 1");
                CurrentObj.SetAllowImproveFps(1);
            }
        }

        /// <summary>
        /// Acts only while edge-hidden: it marks the activation as relayed, then activates this
        /// window, so PortraitWindow_Activated keeps the hide instead of resetting it.
        /// </summary>
        private void CastOwnerWindow_Activated(object sender, EventArgs e)
        {
            if (hideType != HideType.None)
            {
                isCastOwnerWindowActivated = true;
                this.Activate();
            }
        }

        /// <summary>
        /// WMI watcher whose events go to BT_Devices_Watcher_EventArrived.
        /// </summary>
        private ManagementEventWatcher btEventWatcher;
        /// <summary>
        /// For each event property holding a device object, finds the matching Win32_PnPEntity,
        /// reads its DEVPKEY_Device_Parent, and shows a Bluetooth-connected toast when the parent
        /// ID starts with a Bluetooth enumerator prefix. Any exception is logged and the event is
        /// dropped.
        /// </summary>
        private void BT_Devices_Watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {

            try
            {
                foreach (PropertyData pd in e.NewEvent.Properties)
                {
                    ManagementBaseObject mbo = pd.Value as ManagementBaseObject;
                    if (mbo != null)
                    {
                        var deviceId = mbo.Properties["DeviceID"].Value.ToString();
                        log.Debug($"BT_Devices_Watcher_EventArrived :Caption is {mbo.Properties["Caption"].Value} ,DeviceID is {deviceId}");
                        // Backslashes are doubled and single quotes escaped so the device ID stays
                        // inside the WQL string literal.
                        var searcher = new ManagementObjectSearcher("Select * From Win32_PnPEntity Where DeviceID = '" + deviceId.Replace("\\", "\\\\").Replace("'", "\\'") + "'");
                        var obs = searcher.Get().OfType<ManagementObject>();
                        foreach (var device in obs)
                        {
                            // GetDeviceProperties fills its output into the second slot of the
                            // argument array, which is read back as temp[1].
                            object[] temp = { new string[] { "DEVPKEY_Device_Parent" }, null };
                            device.InvokeMethod("GetDeviceProperties", temp);
                            ManagementBaseObject[] properties = temp[1] as ManagementBaseObject[];
                            if (properties != null)
                            {
                                // Takes the first property of the first returned object as the
                                // parent ID.
                                var pairingDeviceId = properties[0].Properties.OfType<PropertyData>().FirstOrDefault();
                                if (pairingDeviceId != null)
                                {
                                    var pid = pairingDeviceId.Value.ToString();
                                    log.Debug($"BT_Devices_Watcher_EventArrived :Caption is {mbo.Properties["Caption"].Value} parent is {pid}");

                                    //蓝牙插入事件
                                    if (!string.IsNullOrWhiteSpace(pid))
                                    {
                                        if (pid.StartsWith(@"BTH\")
                                            || pid.StartsWith(@"BTHENUM\")
                                            || pid.StartsWith(@"BTHHFENUM\")
                                            || pid.StartsWith(@"BTHLE\")
                                            || pid.StartsWith(@"BTHLEDevice\"))
                                        {
                                            //蓝牙连接成功
                                            if (btLastTipTime.AddSeconds(15) < DateTime.Now)
                                            {
                                                btLastTipTime = DateTime.Now;
                                                Messenger.Default.Send(new CloseToastMessage());
                                                // The toast is built on the UI thread; creating it
                                                // is all that is done with it, and its errors are
                                                // ignored.
                                                this.Dispatcher.BeginInvoke((Action)(() =>
                                                {
                                                    try
                                                    {
                                                        ShowDisplayLagMsgWin win = new ShowDisplayLagMsgWin(ContentGrid, LANBETECMethod.GetLanguageText("OS121NEWSTRING_0025"),
                                                            null, false, 80);
                                                    }
                                                    catch
                                                    { }
                                                }));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread, so the sender's thread waits until the dialog
        /// closes and can read the answer from obj.Result. ErrorType 0 and 1 choose the text; any
        /// other type shows nothing and leaves Result unchanged. While the animation window is
        /// visible, the dialog is centred on it instead of on this window.
        /// </summary>
        private void ShowP2PConfictConfirmWin(P2PConfictConfirmMsg obj)
        {
            this.Dispatcher.Invoke(() =>
            {
                string showText = null;
                if (obj.ErrorType == 0)
                {
                    showText = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0216");
                }
                else if (obj.ErrorType == 1)
                {
                    showText = string.Format(LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0217"), LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT"));
                }
                if (!string.IsNullOrEmpty(showText))
                {
                    Slogan.View.View_OS13._1.ShowDialogMsgWin win = new Slogan.View.View_OS13._1.ShowDialogMsgWin()
                    {
                        Title_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0155"),
                        Content_Text = showText,
                        Cancel_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0162"),
                        Confirm_Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0167"),
                        LeftOffset = 233
                    };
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

        /// <summary>
        /// Runs on a new above-normal-priority thread. The flag is checked and cleared under
        /// startMirrorLocker before InitCastInfo runs, so concurrent start messages run it at most
        /// once for each time the window begins waiting.
        /// </summary>
        private void ReceivedStartMirrorMessage(StartMirrorMessage obj)
        {
            log.Debug("wait startmirror end!");
            var t = new Thread(new ThreadStart(() =>
            {
                lock (startMirrorLocker)
                {
                    if (IsWaitStartMirror)
                    {
                        IsWaitStartMirror = false;
                        InitCastInfo();
                    }
                }
            }))
            {
                Priority = ThreadPriority.AboveNormal
            };
            t.Start();

        }


        /// <summary>
        /// With current app info set, renames only when the package name matches; otherwise accepts
        /// updates for display 0 or for this window's display. The name is set on the UI thread.
        /// </summary>
        private void AppInfoUpdateAct(AppInfoUpdateMessage obj)
        {
            if (ConstDefine.CurrentAppInfo != null)
            {
                if (obj.PackageName == ConstDefine.CurrentAppInfo.packagename)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.AppName = obj.NewAppName;
                    }));
                }
            }
            else
            {
                if (obj.DisplayId == 0 || obj.DisplayId == this.CurrentDisplayId)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.AppName = obj.NewAppName;
                    }));
                }
            }
        }
        /// <summary>
        /// Works out the non-video height as ActualHeight minus screenVedioHeight and takes it off
        /// the requested height. In portrait, s = newHeight / H is capped at defaultS: with H 1040,
        /// ActualHeight 800, video height 720 and a request of 900, the video part is 820, s is
        /// about 0.79, so it is capped to 0.7, giving height 728 and, for widthWin 1080 and
        /// heightWin 2340, width 336. In landscape, h = newWidth / W is not capped.
        /// </summary>
        private void ChangeNewSizeAct(SizeChangedMessage obj)
        {
            try
            {
                double newWidth = obj.NewWidth;
                double newHeight = obj.NewHeight;
                double tempH = this.ActualHeight - screenVedioHeight;
                newHeight = newHeight - tempH;

                if (VideoRotation == 0)
                {
                    s = newHeight / H;
                    if (s > defaultS)
                    {
                        newHeight = H * defaultS;
                        s = defaultS;
                    }
                    screenVedioHeight = H * s;
                    screenVedioWidth = screenVedioHeight * widthWin / heightWin;
                }
                else if (VideoRotation == 1)
                {
                    h = newWidth / W;
                    screenVedioWidth = W * h;
                    screenVedioHeight = screenVedioWidth * heightWin / widthWin;
                }
                // Moves to the resize window's corner, then relays out the navigation bar without
                // keeping the old position and reports the move to the native layer.
                this.Top = resizeW.Top;
                this.Left = resizeW.Left;
                ShowVirtualNavigationMessage(new VirtualNavigationMessage()
                {
                    Bar_state = ConstDefine.objXNState,
                    NotKeepPosition = false
                });

                try
                {
                    CurrentObj.HeyCast_Mulit_WindowMoved();
                    log.Debug("ChangeNewSizeAct");
                }
                catch { }





            }
            catch (Exception ex)
            {
                log.Error("视频尺寸回调失败：" + ex.ToString());
            }
            // The owner sync runs even when resizing failed.
            PortraitWindow_LocationChanged(this, new EventArgs());
        }


        /// <summary>
        /// Builds the safe-screen mask on the UI thread for this window's content, keyed by its
        /// hash code and display ID.
        /// </summary>
        private void ShowSafeScreenMaskAct(ShowSafeScreenMaskWindowMessage obj)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                SafeScreenMaskWindow win = new SafeScreenMaskWindow(ContentGrid, VB, GetHashCode(), CurrentDisplayId);
            }));
        }

        /// <summary>
        /// Handles only PhoneCallPrivacy. It closes any open mask of that type through the
        /// "CloseMaskWin" token, then shows the privacy popup with language type 0 for Simplified
        /// Chinese and 1 otherwise. When the mask closes, the popup's Tag decides the answer:
        /// "vdc_audio_enable" gives 0, any other value gives 1, and a null Tag sends no answer.
        /// </summary>
        private void ShowPhoneCallPrivacyWin(ShowPrivacyWinMsg param)
        {
            if (param == null)
            {
                return;
            }
            if (param.MaskType == MaskType.PhoneCallPrivacy)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(param.MaskType, "CloseMaskWin");
                    int languageType = 0;
                    if (string.IsNullOrEmpty(Commonlib.SystemInfoes.CurrentLanguageName) || Commonlib.SystemInfoes.CurrentLanguageName != "SimplifiedChinese")
                    {
                        languageType = 1;
                    }
                    MessagePopBoxPhonePrivacy MessagePopBox = new MessagePopBoxPhonePrivacy(languageType, param.MaskType);

                    var phoneCallMaskWindow = new PhoneCallMaskWindow(MessagePopBox, Brushes.Black, 0.4, param.MaskType, ContentGrid, VB, GetHashCode());

                    phoneCallMaskWindow.Closing += (sender, e) =>
                    {
                        if (MessagePopBox.Tag == null)
                        {
                            return;
                        }
                        var t = MessagePopBox.Tag.ToString();
                        var answerType = "vdc_audio_enable".Equals(t) ? 0 : 1;
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new AnswerPhoneMsg(answerType, param.AcceptType, param.MsgSource), "AnswerPhone");
                    };
                }));
            }
            else
            {
                return;
            }
        }
        #endregion

        #region Data members

        public object lockUIObj = new object();

        /// <summary>
        /// Closed in PortraitWindow_Closing.
        /// </summary>
        EffectOwnerWindow effectOwner;

        /// <summary>
        /// Set by CastOwnerWindow_Activated and cleared by the next PortraitWindow_Activated.
        /// </summary>
        private bool isCastOwnerWindowActivated;

        /// <summary>
        /// True while minimised, which stops the visibility and location handlers from moving or
        /// showing the owner.
        /// </summary>
        private bool StopChangeOwner;

        private bool AutoSizeChange = false;//true,表示是设置程序动态改变宽高的

        /// <summary>
        /// Set on CloseCast's background thread.
        /// </summary>
        private bool CurrentClosed = false;

        /// <summary>
        /// Read and cleared only under startMirrorLocker in ReceivedStartMirrorMessage.
        /// </summary>
        private bool IsWaitStartMirror;
        private object startMirrorLocker = new object();

        /// <summary>
        /// Kept at this window's top-left corner by PortraitWindow_LocationChangedEntery;
        /// ChangeNewSizeAct moves this window back to it.
        /// </summary>
        private ResizeWindow resizeW;

        private bool StartEndMessage;
        private int EndMessageCount;

        private bool ReconnectEndMessage;

        public bool canBeMax;

        public bool SafeMaskShowed;
        #endregion

        #region 分辨率、宽高回调

        public LoadDll.GetSizeCallBack callBack;

        public LoadDll.GetRotationCallBack RotationcallBack;
        public bool SDLInited = false;
        private bool isWaiting = false;


        private bool ReceivedStream = false;
        private int retryTime = 0;
        private int restartMirror = 0;
        private bool lockInist = false;
        private double preRatio = 1;
        private int preRotation = -1;


        private bool FirstSizeCB = false;
        private bool dll = false;




        #endregion
        #region 鼠标事件
        private double endLeft;
        private double endTop;
        private bool MainuMaxChange;//res为true时，全屏窗口按单键表现也为单键
        private DateTime downTime;

        #region input

        private long eventcount = 0;

        private bool UibcChanged = false;


        /// <summary>
        /// 判断多指操作
        /// </summary>
        private bool inputIng;

        private bool LeftKeyDown = false;

        private bool IsSend;//判断左右键

        private int oldTimetamp;

        private int currentTotaleVlaue;
        private int currentTotalhValue;

        private bool HaveSend1001 = false;
        #endregion
        #endregion

        #region DragInApp

        private bool RealLeaved = false;

        /// <summary>
        /// 本次执行拖拽的标记。投屏窗口收到drag flag后，赋值给本changRef
        /// 后续所有x12 应用端响应拖拽动作，都会带此标记4
        /// </summary>
        private string executeFlag;

        private double DragOldLeft;
        private double DragOldTop;

        private List<Slogan.Model.FileTranInfo.FilesContent> LFCC;
        #endregion

        /// <summary>
        /// HideType.None means not edge-hidden; activation handlers check it before anything else.
        /// </summary>
        private int hideType = HideType.None;
        public bool OldTopMost = false;

        #region Member
        private bool _CanNewWin = true;//标记第二次投屏时，从隐藏转为显示时，不需要再做位置动画
        private bool AutoHide;

        private bool AutoTopmost;
        #endregion

        #region 多指离开屏幕时，模拟单指拖动windows窗口问题
        private object inputLockObj = new object();
        private bool isKeyDown;
        private int tempInput;

        private bool isWhelling;

        private bool lockReInist;//防止主窗口点击多次重新初始化，导致的连接失败

        private bool StreamIsOK;
        #endregion

        private int _temp = Commonlib.CommonUIConstDefine.BAR_WIDTH;//inner.width: controlbar.width; 右键菜单项宽度
        int _tempH = Commonlib.CommonUIConstDefine.BAR_HEIGHT;//inner.height: controlbar.height == 44;右键菜单顶部状态条高度

        /// <summary>
        /// 点击菜单保持置顶后，在最小化还原isTopMost=false
        /// </summary>
        bool isTopMost = false;

        /// <summary>
        /// Video aspect ratio used by ChangeNewSizeAct to derive one side from the other.
        /// </summary>
        int widthWin, heightWin;

        /// <summary>
        /// 默认的初始宽度，用于和当前默认初始宽度对比
        /// </summary>
        double defaultW = 1080;
        double _maxTop;
        double _maxLeft;
        double _minTop;
        double _minLeft;

        /// <summary>
        /// Upper bound for s in portrait resizing.
        /// </summary>
        double defaultS = 0.7;//默认初始化比例，一般为0.7
        /// <summary>
        /// s is the video-to-work-area height ratio in portrait; h is the width ratio in landscape.
        /// </summary>
        double s = 0.7, h = 0.7;//屏的高/窗口高

        #region bt connect
        /// <summary>
        /// Time of the last Bluetooth toast, used for the 15 s throttle.
        /// </summary>
        private DateTime btLastTipTime;
        #endregion




        #region 按键区域总message中获得value

        private Object ffplayLocker = new object();
        #endregion
    }
}
