/*
 * Manages a screen-mirroring window: it docks the window to a screen edge or brings it back, sets
 * up localized menu text and always-on-top state, and changes stream quality. It also places and
 * drives a phone text-input popup and sends command messages over the web socket. A timer handler
 * compares the window position with VT, VL and VW and slides the window by animation. The field
 * hideType records which edge the window is docked to, and OldTopMost saves the Topmost value to
 * restore later. Quality changes, text sending and connection retries run on background threads,
 * which pass UI work back through the Dispatcher. Key-down and key-up handlers share the isKeyDown
 * flag, and text-input events share the tempInput counter.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity;
using Slogan.Entity.Message;
using SetUp.Models;
using Slogan.View.GlobalArrange;
using Slogan.View.MaskWindows;
using System;
using System.Collections.Concurrent;
using System.Management;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Slogan.View
{
    public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        #region 横屏关联

        //移动鼠标自动显示隐藏
        public void timerDealy(object sender, EventArgs e)
        {
            // When the window ignores hit tests, the handler does nothing, so no docking or reveal
            // happens in that state.
            if (!this.IsHitTestVisible)
            {
                return;
            }

            // This is the Left value at which the window's right edge meets VW + VL, used as the
            // right-edge threshold. For example, VW 1920, VL 0 and Width 400 give 1520.
            double left = VW + VL - this.Width;

            // With VideoRotation 1 and the window maximized, auto-hide is skipped entirely.
            if (VideoRotation == 1 && isMax)
            {
                return;
            }
            // The mouse being over the window reveals a docked window. Otherwise the code decides
            // whether to dock it. hideType is 1 for the top edge, 2 for the left, 3 for the right
            // and 0 for not docked.
            if (NewCheckMouseOnWindow())
            {
                if (hideType == 1)
                {
                    if (this.Top < VT)
                    {
                        // Slides back down to VT and puts back the Topmost value saved when the
                        // window was docked, for both the owner and this window.
                        AnimationWindowEx.ChangeTopAni(this.Top, VT, this, TopCompl);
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
                        // Slides back in from the left edge so that Left becomes VL again.
                        AnimationWindowEx.ChangeLeftAni(this.Left, VL, this, LeftCompl);
                        if (this.Owner != null)
                        {
                            this.Owner.Topmost = OldTopMost;
                        }
                        this.Topmost = OldTopMost;
                    }
                }
                else if (hideType == 3)
                {
                    if (this.Left > left)
                    {
                        // Slides back in from the right edge so that the right side of the window
                        // lines up with VW + VL.
                        AnimationWindowEx.ChangeLeftAni(this.Left, left, this, LeftCompl);
                        if (this.Owner != null)
                        {
                            this.Owner.Topmost = OldTopMost;
                        }
                        this.Topmost = OldTopMost;
                    }
                }
                // After a reveal, resizeW is reset and placed at this window's Top and Left as
                // they are when this line runs, then shown again.
                if (hideType != 0 && resizeW != null)
                {
                    ResetResizeWindow();
                    resizeW.Top = this.Top;
                    resizeW.Left = this.Left;
                    resizeW.Visibility = Visibility.Visible;
                }
                // Resetting to 0 makes the next tick treat the window as visible, so it can be
                // docked again.
                hideType = 0;
            }
            else
            {
                // An active window is never slid away. Only hideType is recorded, and only when
                // the window has already been dragged until at most 100 px stay on screen. For
                // example, with VT 0 and ActualHeight 600, Top must be -500 or less.
                if (this.IsActive)
                {
                    // A docked state is kept as is until the mouse comes back over the window.
                    if (hideType != 0)
                    {
                        return;
                    }
                    // The top-edge check needs Left strictly between VL and left, so a window in a
                    // corner goes to the side checks instead.
                    if (this.Top <= VT - ActualHeight + 100 && this.Left > VL && this.Left < left)
                    {
                        hideType = 1;
                    }
                    else if (this.Left <= VL - ActualWidth + 100)
                    {
                        hideType = 2;
                    }
                    else if (this.Left >= left + ActualWidth - 100)
                    {
                        hideType = 3;
                    }
                }
                else
                {
                    #region 菜单自动隐藏

                    //隐藏窗口
                    if (this.Top <= VT + 3 && this.Left > VL && this.Left < left)
                    {
                        //已经隐藏了就返回
                        if (hideType == 1)
                        {
                            return;
                        }
                        // Top edge: the window is within 3 px of VT and inside horizontally. It
                        // slides up so that only 3 px stay visible, for example VT 0 and Height
                        // 600 give a Top of -597.
                        hideType = 1;
                        AnimationWindowEx.ChangeTopAni(this.Top, VT - this.Height + 3, this, TopCompl);

                        // The current Topmost value is saved before the window is forced topmost,
                        // so a reveal can restore it. The owner is raised too, so the 3 px strip
                        // stays above other windows.
                        OldTopMost = this.Topmost;
                        if (this.Owner != null)
                        {
                            this.Owner.Topmost = true;
                        }
                        this.Topmost = true;
                    }
                    else if (this.Left <= VL + 3)
                    {
                        //已经隐藏了就返回
                        if (hideType == 2)
                        {
                            return;
                        }
                        // Left edge: the target -Width + VL + 3 leaves a 3 px strip at the left
                        // side of the screen.
                        hideType = 2;
                        AnimationWindowEx.ChangeLeftAni(this.Left, -this.Width + VL + 3, this, LeftCompl);

                        OldTopMost = this.Topmost;
                        if (this.Owner != null)
                        {
                            this.Owner.Topmost = true;
                        }
                        this.Topmost = true;
                    }
                    else if (this.Left >= left - 3)
                    {
                        //已经隐藏了就返回
                        if (hideType == 3)
                        {
                            return;
                        }
                        // Right edge: the target VW + VL - 3 leaves a 3 px strip. For example, VW
                        // 1920 and VL 0 give a Left of 1917.
                        hideType = 3;
                        AnimationWindowEx.ChangeLeftAni(this.Left, VW + VL - 3, this, LeftCompl);

                        OldTopMost = this.Topmost;
                        if (this.Owner != null)
                        {
                            this.Owner.Topmost = true;
                        }
                        this.Topmost = true;

                    }
                    else
                    {
                        // No edge is close enough, so the window counts as not docked.
                        hideType = 0;
                    }
                    // The resize window is hidden while this window is docked, and it is shown
                    // again by the reveal branch.
                    if (hideType > 0 && resizeW != null)
                    {
                        resizeW.Visibility = Visibility.Hidden;
                    }

                    #endregion
                }
            }
        }

        /// <summary>
        /// Called when a Left animation completes. Passing null to BeginAnimation removes the
        /// animation from LeftProperty, so later animations and drags are no longer overridden by
        /// it.
        /// </summary>
        private void LeftCompl(object sender, EventArgs e)
        {
            DoubleAnimation doubleAnimation = sender as DoubleAnimation;
            doubleAnimation = null;
            this.BeginAnimation(Window.LeftProperty, null);
        }

        /// <summary>
        /// Same as LeftCompl, but it removes the animation on TopProperty after a top-edge slide.
        /// </summary>
        private void TopCompl(object sender, EventArgs e)
        {
            DoubleAnimation doubleAnimation = sender as DoubleAnimation;
            doubleAnimation = null;
            this.BeginAnimation(Window.TopProperty, null);
        }

        #endregion
        /// <summary>
        /// This property and the ones below store a backing field and raise NotifyPropertyChanged
        /// under their own name, so bound menu labels refresh; IntView fills the text ones from the
        /// language table.
        /// </summary>
        public bool CanNewWin
        {
            get { return _CanNewWin; }
            set
            {
                _CanNewWin = value;
                NotifyPropertyChanged("CanNewWin");
            }
        }

        public string TxtMenu
        {
            get { return _TxtMenu; }
            set
            {
                _TxtMenu = value;
                NotifyPropertyChanged("TxtMenu");
            }
        }
        public string TxtMenuTop
        {
            get { return _TxtMenuTop; }
            set
            {
                _TxtMenuTop = value;
                NotifyPropertyChanged("TxtMenuTop");
            }
        }
        public string TxtMenuauto
        {
            get { return _TxtMenuauto; }
            set
            {
                _TxtMenuauto = value;
                NotifyPropertyChanged("TxtMenuauto");
            }
        }

        public string TxtMenufluent
        {
            get { return _TxtMenufluent; }
            set
            {
                _TxtMenufluent = value;
                NotifyPropertyChanged("TxtMenufluent");
            }
        }
        public string TxtmenuhighDef
        {
            get { return _TxtmenuhighDef; }
            set
            {
                _TxtmenuhighDef = value;
                NotifyPropertyChanged("TxtmenuhighDef");
            }
        }
        public string TxtmenuhighQ
        {
            get { return _TxtmenuhighQ; }
            set
            {
                _TxtmenuhighQ = value;
                NotifyPropertyChanged("TxtmenuhighQ");
            }
        }

        public string TWinTop
        {
            get { return _TWinTop; }
            set
            {
                _TWinTop = value;
                NotifyPropertyChanged("TWinTop");
            }
        }
        public string TNotNotice
        {
            get { return _TNotNotice; }
            set
            {
                _TNotNotice = value;
                NotifyPropertyChanged("TNotNotice");
            }
        }

        public string TWinRight
        {
            get { return _TWinRight; }
            set
            {
                _TWinRight = value;
                NotifyPropertyChanged("TWinRight");
            }
        }

        public string TClipBoar
        {
            get { return _TClipBoar; }
            set
            {
                _TClipBoar = value;
                NotifyPropertyChanged("TClipBoar");
            }
        }
        public string TBrokeCon
        {
            get { return _TBrokeCon; }
            set
            {
                _TBrokeCon = value;
                NotifyPropertyChanged("TBrokeCon");
            }
        }

        /// <summary>
        /// Only the logo text is refreshed. Any exception from the lookup or from txtLogo is
        /// swallowed, and the text stays as it was.
        /// </summary>
        public void InitPicSource()
        {
            try
            {
                txtLogo.Text = LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills every menu label first, then applies the AutoHide and AutoTopmost settings to the
        /// window. The method ends with isClick reset to false.
        /// </summary>
        public void IntView()
        {
            TxtMenu = LANBETECMethod.GetLanguageText("POWI_MENU_ONE");
            TxtMenuTop = LANBETECMethod.GetLanguageText("POWI_MENU_ONE_O");
            TxtMenuauto = LANBETECMethod.GetLanguageText("POWI_MENU_ONE_O");
            TxtMenufluent = LANBETECMethod.GetLanguageText("POWI_MENU_ONE_T");
            TxtmenuhighDef = LANBETECMethod.GetLanguageText("POWI_MENU_ONE_TH");
            TxtmenuhighQ = LANBETECMethod.GetLanguageText("POWI_MENU_ONE_HQ");
            TBrokeCon = LANBETECMethod.GetLanguageText("POWI_MENU_SIX");
            TClipBoar = LANBETECMethod.GetLanguageText("POWI_MENU_FOUR");
            TWinRight = LANBETECMethod.GetLanguageText("POWI_MENU_FIVE");
            TNotNotice = LANBETECMethod.GetLanguageText("POWI_MENU_THREE");
            TWinTop = LANBETECMethod.GetLanguageText("POWI_MENU_TWO");
            try
            {
                txtLogo.Text = LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT");
            }
            catch
            {
            }
            // When auto-hide is on, SetAutoHide starts it. When it is off, nothing is stopped
            // here; UpdateAutoHide handles that case.
            if (AutoHide)
            {
                SetAutoHide();
            }
            // Owner, window, isTopMost and OldTopMost are set together. A later reveal in
            // timerDealy restores OldTopMost, so all four must agree or the setting would be
            // undone.
            if (AutoTopmost)
            {
                if (Owner != null)
                {
                    Owner.Topmost = true;
                }
                this.Topmost = true;
                isTopMost = true;
                OldTopMost = true;

                log.Debug("AutoTopmost check :true");
            }
            else
            {
                if (Owner != null)
                {
                    Owner.Topmost = false;
                }
                this.Topmost = false;
                isTopMost = false;
                OldTopMost = false;

                log.Debug("AutoTopmost check :false");
            }
            isClick = false;
        }

        /// <summary>
        /// Set to true by the quality-change thread before the pixel change call; this file never
        /// sets it back.
        /// </summary>
        private bool IsChangingQuality { get; set; } = false;

        /// <summary>
        /// Works only while ConningState is Casting or HeyCasting. It updates the label, may show a
        /// mask, then switches on a background thread and reports success on the UI thread. Quality
        /// 0 to 3 picks a label; any other value keeps the label but is still passed to the change
        /// call.
        /// </summary>
        public void ChangeQuality(int quality, bool isNeedShowNewTips, int framrate = 60)
        {
            bool showSwitch = false;
            if (ConstDefine.ConningState != Commonlib.ConnState.Casting && ConstDefine.ConningState != Commonlib.ConnState.HeyCasting)
            {
                return;
            }

            try
            {
                // Focus is moved to ImKeep before switching. A failure is only logged and does not
                // stop the switch.
                ImKeep.Focus();
            }
            catch (Exception focusEx)
            {
                log.Error(focusEx.StackTrace);
            }

            switch (quality.ToString())
            {
                case "0":
                    TxtMenuTop = LANBETECMethod.GetLanguageText("POWI_MENU_ONE_O");
                    break;
                case "1":
                    TxtMenuTop = LANBETECMethod.GetLanguageText("POWI_MENU_ONE_T");
                    break;
                case "2":
                    TxtMenuTop = LANBETECMethod.GetLanguageText("POWI_MENU_ONE_th");
                    break;
                case "3":
                    TxtMenuTop = LANBETECMethod.GetLanguageText("POWI_MENU_ONE_HQ");
                    break;
                default:
                    break;
            }

            // Without the safe mask, a CastingMaskWindow is built over ContentGrid and VB.
            // showSwitch tells the worker to close it later with CloseCastingMaskMessage.
            if (!ConstDefine.IsSafeMask)
            {
                try
                {
                    CastingMaskWindow maskWindow = new CastingMaskWindow(this.ContentGrid, this.VB);
                }
                catch { }

                showSwitch = true;
            }

            // The thread receives quality and frame rate packed in the object array passed to
            // Start below. It waits 200 ms before switching.
            Thread changeQualityThread = new Thread(new ParameterizedThreadStart((object o) =>
            {
                Thread.Sleep(200);
                try
                {
                    try
                    {
                        int qualityL = Convert.ToInt32((o as object[])[0]);
                        int framR = Convert.ToInt32((o as object[])[1]);
                        IsChangingQuality = true;
                        log.Debug($"{nameof(ChangeQuality)}(), set {nameof(IsChangingQuality)} = [{IsChangingQuality}]");
                        // VideoRotation is masked to its low 8 bits so it fits in a byte. For
                        // example, 1 stays 1 and 257 also becomes 1.
                        CurrentObj.HeyCast_Mulit_FFPlay_Change_Pixels(qualityL, Convert.ToByte(VideoRotation & 0xFF), framR);
                        // Only a 30 fps switch turns off frame-rate improvement, through
                        // SetAllowImproveFps(0).
                        if (framR == 30)
                        {
                            log.Info("SetAllowImproveFps to 0");
                            CurrentObj.SetAllowImproveFps(0);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Debug("ffplay_changePixels ex");
                    }
                }
                finally
                {

                    // This runs in finally, so the success tip shows even if the pixel change
                    // threw. With a mask, the code waits 1600 ms and closes the mask before the
                    // tip. The tip goes through the Dispatcher because this is a background
                    // thread.
                    if (showSwitch)
                    {
                        Thread.Sleep(1600);
                        Messenger.Default.Send(new CloseCastingMaskMessage());

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            SwitchSuccessTip(isNeedShowNewTips);
                        }));
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            SwitchSuccessTip(isNeedShowNewTips);
                        }));
                    }

                    //切换流畅度后五秒检查网速
                    Task.Run(new Action(() =>
                    {
                        System.Threading.Thread.Sleep(5000);
                        try
                        {
                            // Five seconds after the switch, a display-lag message is sent when
                            // not on 5G or when MccType is positive. Otherwise a toast is sent
                            // only if the Wi-Fi speed check reports low. Any exception here is
                            // swallowed.
                            if (!ConstDefine.CurrentOn5G || ConstDefine.MccType > 0)
                            {
                                Messenger.Default.Send<ShowDisplayLagMsg>(new ShowDisplayLagMsg());
                            }
                            else if (SetupVerCheckHelper.CheckWifiSpeedIsLow())
                            {
                                Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                                {
                                    ContentStr = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0024")
                                });
                            }
                        }
                        catch
                        {

                        }
                    }));
                }
            }))
            {
                // Marked as a background thread, so a pending switch does not keep the process
                // alive on exit.
                IsBackground = true
            };
            changeQualityThread.Start(new object[] { quality, framrate });

        }

        /// <summary>
        /// Mouse leave clears the pressed tag that the button-down handlers set on the same sender.
        /// </summary>
        private void menufluent_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }
        private void menufluent_MouseLeave1(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // This variant also resets the switch-loading background before clearing the pressed
            // tag.
            this.ResetSwitchLoadingBG();
            SetDownEventTag(sender, false);
        }

        /// <summary>
        /// Marks the press as handled so it does not bubble to parent handlers, and tags the sender
        /// as pressed until the mouse leaves.
        /// </summary>
        private void GrClipBoar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            SetDownEventTag(sender, true);
        }

        private void GrWinRight_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            SetDownEventTag(sender, true);
        }

        /// <summary>
        /// Turning auto-hide off stops it and then calls ResetHide. Turning it on only sets the
        /// flag and starts it.
        /// </summary>
        public void UpdateAutoHide(bool autohide)
        {
            if (autohide)
            {
                AutoHide = true;
                SetAutoHide();
            }
            else
            {
                AutoHide = false;
                StopAutoHide();
                ResetHide();
            }
        }

        private void GrNotNotice_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            SetDownEventTag(sender, true);
        }

        private void GrWinTop_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            SetDownEventTag(sender, true);
        }

        /// <summary>
        /// Keeps Owner, window, isTopMost and OldTopMost in step, as IntView does. isClick is
        /// always set to the opposite of top.
        /// </summary>
        public void UpdateTopMost(bool top)
        {
            if (top)
            {
                isClick = false;
                if (Owner != null)
                {
                    Owner.Topmost = true;
                }
                this.Topmost = true;
                isTopMost = true;
                OldTopMost = true;
            }
            else
            {
                isClick = true;
                if (Owner != null)
                {
                    Owner.Topmost = false;
                }
                this.Topmost = false;
                isTopMost = false;
                OldTopMost = false;
            }
        }

        private void Grid_MouseEnter2(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The image path joins ThemeName directly with the file name, so ThemeName has to
            // carry its own trailing separator if it needs one.
            ImMin.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/CastMinHover.png"));
        }

        private void Grid_MouseLeave2(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ImMin.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/CastMin.png"));
            SetDownEventTag(sender, false);
        }

        private void Grid_MouseEnter3(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The maximize button shows the back icon while maximized and the maximize icon
            // otherwise; the leave handler uses the same rule.
            if (isMax)
            {
                Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/CastBackHover.png"));
            }
            else
            {
                Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/CastMaxHover.png"));
            }
        }

        private void Grid_MouseLeave3(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isMax)
            {
                Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/CastBack.png"));
            }
            else
            {
                Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/CastMax.png"));
            }
            SetDownEventTag(sender, false);
        }

        private void Grid_MouseLeave4(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving the close button restores its normal image and clears its pressed tag.
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/CastColse.png"));
            SetDownEventTag(sender, false);
        }

        private void Grid_MouseEnter4(object sender, System.Windows.Input.MouseEventArgs e)
        {

            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/CastCloseHover.png"));
        }

        /// <summary>
        /// Setting this also opens or closes InputPopup, so assigning it shows or hides the popup
        /// and must happen on the UI thread.
        /// </summary>
        public bool ShowInputLb
        {
            get { return showInputLb; }
            set
            {
                showInputLb = value;
                InputPopup.IsOpen = value;
                NotifyPropertyChanged("ShowInputLb");
            }
        }
        /// <summary>
        /// Reports this window to the arrange logic as a MirrorWindow.
        /// </summary>
        ArrangeWindowType IGlobalArrageWindow.WindowType => ArrangeWindowType.MirrorWindow;

        private void InputMethodAct(InputMethodStatusMessage obj)
        {
            // Display filter: DisplayId 0 and any negative id are always accepted, and a positive
            // id must equal CurrentDisplayId. For example, id 2 with CurrentDisplayId 1 is
            // dropped.
            if (obj.DisplayId != 0)
            {
                if (obj.DisplayId > -1 && obj.DisplayId != CurrentDisplayId)
                {
                    return;
                }
            }
            if (obj.IMEEnabled)
            {
                // While IsDrog is set, an enable request hides the input instead of showing it.
                if (ConstDefine.IsDrog)
                {
                    HideIME();
                    return;
                }
                log.Debug("update enable ime!");
                // The popup work is passed to the UI thread, and inputLockObj stops two messages
                // from moving the input at the same time.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    lock (inputLockObj)
                    {
                        try
                        {
                            log.Debug("ShowInputLb:" + ShowInputLb + ";InputIng:" + InputIng);
                            // When the popup is open and typing is in progress, the box is only
                            // moved and not reopened, so the text being composed is kept.
                            if (ShowInputLb && InputIng)
                            {
                                // 不切框框
                                UibcChanged = false;
                                #region 输入
                                // A non-zero PhoneScreen packs width times 10000 plus height, for
                                // example 10802400 gives 1080 by 2400; otherwise VideoWidth and
                                // VideoHeight are used. Phone coordinates are then scaled to the
                                // shown video: X 540 of 1080 with screenVedioWidth 360 gives 180.
                                int newRectWidth = ConstDefine.PhoneScreen == 0 ? VideoWidth : Convert.ToInt32(ConstDefine.PhoneScreen / 10000);
                                int newRectHeight = ConstDefine.PhoneScreen == 0 ? VideoHeight : Convert.ToInt32(ConstDefine.PhoneScreen % 10000);
                                int newX = Convert.ToInt32((obj.X * 1.0 / newRectWidth) * screenVedioWidth);
                                int newY = Convert.ToInt32((obj.Y * 1.0 / newRectHeight) * screenVedioHeight);

                                // The box is disabled while its margin changes, then enabled and
                                // focused again.
                                PhoneInput.IsEnabled = false;
                                PhoneInput.Margin = new Thickness(newX, newY, 0, 0);
                                PhoneInput.IsEnabled = true;
                                PhoneInput.Focus();
                                log.Debug("===PhoneInput nothing to do");
                                this.UpdateLayout();
                                try
                                {
                                    // Calls the non-public Popup.UpdatePosition through reflection
                                    // so the open popup follows the moved box. A missing method or
                                    // a failed call is swallowed.
                                    MethodInfo mi = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.Instance | BindingFlags.NonPublic);
                                    if (InputPopup.IsOpen)
                                    {
                                        mi.Invoke(InputPopup, null);
                                    }
                                }
                                catch
                                {

                                }
                                #endregion
                            }
                            else
                            {
                                #region 非输入，弹出 set  无操作其他计划
                                // When the popup is not in use, it is closed first, the box is
                                // moved and shown, and then the popup is reopened. This way it
                                // opens at the new spot. The window gets focus before the box
                                // does.
                                ShowInputLb = false;
                                this.UpdateLayout();
                                int newRectWidth = ConstDefine.PhoneScreen == 0 ? VideoWidth : Convert.ToInt32(ConstDefine.PhoneScreen / 10000);
                                int newRectHeight = ConstDefine.PhoneScreen == 0 ? VideoHeight : Convert.ToInt32(ConstDefine.PhoneScreen % 10000);
                                int newX = Convert.ToInt32((obj.X * 1.0 / newRectWidth) * screenVedioWidth);
                                int newY = Convert.ToInt32((obj.Y * 1.0 / newRectHeight) * screenVedioHeight);

                                PhoneInput.Margin = new Thickness(newX, newY, 0, 0);
                                this.UpdateLayout();
                                PhoneInput.Visibility = Visibility.Visible;

                                log.Debug("ime x:" + newX + ";y:" + newY);
                                PhoneInput.IsEnabled = true;
                                ShowInputLb = true;
                                this.UpdateLayout();
                                this.Focus();
                                PhoneInput.Focus();
                                InputPopup.UpdateLayout();
                                this.UpdateLayout();
                                #endregion
                            }

                        }
                        catch { }
                    }
                }));
            }
            else
            {
                // A disable request only acts when the popup is showing.
                if (ShowInputLb)
                {
                    log.Debug("disable ime!");
                    DisbledIME();
                }
            }
        }

        /// <summary>
        /// Resets the input state right away on the calling thread. The box is cleared so stale
        /// text cannot be sent later.
        /// </summary>
        private void HideIME()
        {
            InputIng = false;
            ShowInputLb = false;
            PhoneInput.Visibility = Visibility.Collapsed;
            log.Debug(" HideIME(): PhoneInput Collapsed");
            PhoneInput.Clear();
            PhoneInput.IsEnabled = false;
        }

        /// <summary>
        /// Does the same reset as HideIME, but on the UI thread, and gives focus to Owner first.
        /// When isTopMost is set, Topmost is turned off and on again to put the window back on top.
        /// </summary>
        private void DisbledIME()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (Owner != null)
                    {
                        Owner.Focus();
                    }

                    InputIng = false;
                    ShowInputLb = false;
                    PhoneInput.Visibility = Visibility.Collapsed;
                    log.Debug("PhoneInput Collapsed");
                    PhoneInput.Clear();
                    PhoneInput.IsEnabled = false;
                    if (isTopMost)
                    {
                        if (Owner != null)
                        {
                            Owner.Topmost = true;
                        }
                        this.Topmost = false;
                        this.Topmost = true;
                    }
                    this.Focus();
                }
                catch { }
            }));
        }

        /// <summary>
        /// Gives focus back to the phone input box only while the popup is shown.
        /// </summary>
        private void SetInputFocus()
        {
            if (ShowInputLb)
            {
                PhoneInput.Focus();
            }
        }


        private void PhoneInput2_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (ConstDefine.UseNewInput && ShowInputLb)
            {
                log.Debug("==================PhoneInput_PreviewKeyDown down key:" + e.Key);

                // A key is forwarded as a key event and marked handled unless it looks like typed
                // text. Typed text is left to the box and sets InputIng. In this mode Shift
                // combinations also count as text. Ctrl+C is forwarded; a plain letter, or Shift
                // with a letter, goes to the box; Enter is forwarded because it fails IsCharcode.
                if (!(e.Key == System.Windows.Input.Key.ImeProcessed || e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None || (e.KeyboardDevice.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift) || !IsCharcode(e))
                {
                    e.Handled = true;
                    UibcKeyDown(e, Environment.TickCount);
                    // isKeyDown lets the matching key-up pass through PhoneInput_PreviewKeyUp.
                    isKeyDown = true;
                }
                else
                {
                    InputIng = true;
                }
            }
            else
            {
                log.Debug("==================PhoneInput_PreviewKeyDown down key:" + e.Key);
                // The older mode has no Shift exception, so any modifier makes a character key be
                // forwarded instead of typed.
                if (!(e.Key == System.Windows.Input.Key.ImeProcessed || e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None) || !IsCharcode(e))
                {
                    e.Handled = true;
                    UibcKeyDown(e, Environment.TickCount);
                    isKeyDown = true;
                }
                else
                {
                    InputIng = true;
                }
            }
        }


        /// <summary>
        /// A key-up is swallowed unless a forwarded key-down came before it. In that case the flag
        /// is cleared and the key-up passes.
        /// </summary>
        private void PhoneInput_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!isKeyDown)
            {
                e.Handled = true;
            }
            else
            {
                isKeyDown = false;
            }
        }

        /// <summary>
        /// ImeProcessed always counts as a character. Any other key counts only if its integer Key
        /// value lies in one of five fixed ranges.
        /// </summary>
        private bool IsCharcode(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.ImeProcessed)
            {
                return true;
            }
            else
            {
                if ((Convert.ToInt32(e.Key) >= (int)44 && Convert.ToInt32(e.Key) <= 69) || (Convert.ToInt32(e.Key) >= (int)34 && Convert.ToInt32(e.Key) <= 43) || (Convert.ToInt32(e.Key) >= 74 && Convert.ToInt32(e.Key) <= 83) || (Convert.ToInt32(e.Key) >= 140 && Convert.ToInt32(e.Key) <= 154) || (Convert.ToInt32(e.Key) >= 84 && Convert.ToInt32(e.Key) <= 89))
                {
                    return true;
                }
                else
                {

                    return false;
                }
            }
        }

        /// <summary>
        /// The input label is hidden while text is handled. When PC control is not accepted, or the
        /// safe mask is on, the label is shown again and nothing is sent.
        /// </summary>
        private void PhoneInput2_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            InputLabel.Visibility = Visibility.Hidden;
            InputLabel.Text = string.Empty;
            if (!ConstDefine.AcceptPCControl || ConstDefine.IsSafeMask)
            {
                log.Debug("ConstDefine.AcceptPCControl:" + ConstDefine.AcceptPCControl + " ConstDefine.IsSafeMask" + ConstDefine.IsSafeMask);
                InputLabel.Visibility = Visibility.Visible;
                return;
            }
            InputIng = true;
            // Each text event bumps tempInput, and the worker sends only if its captured value is
            // still the latest. For example, with events 5 and 6 close together, the worker for 5
            // sees 6 and drops its text.
            this.tempInput++;
            log.Debug("==================PhoneInput2_PreviewTextInput：" + this.tempInput + ";time:" + e.Timestamp);
            if (PhoneInput.IsEnabled && !string.IsNullOrEmpty(e.Text))
            {
                string str = e.Text;
                ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {
                        string text = (o as object[])[0].ToString();
                        int v = Convert.ToInt32((o as object[])[1]);
                        Thread.Sleep(1);
                        if (v != tempInput)
                        {
                            return;
                        }
                        log.Debug("==================PhoneInput2_PreviewTextInput send：targetV:" + v + ";tempInput:" + this.tempInput);

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(text))
                                {
                                    // Text is sent through LoadDll on the UI thread, and then the
                                    // box is cleared so the next input starts empty.
                                    LoadDll.GetInstance().SendInputStr(text);
                                }
                                PhoneInput.Clear();
                            }
                            catch
                            {

                            }
                        }));
                    }
                    catch
                    {

                    }
                }, new object[] { str, this.tempInput });
            }
            // The label is made visible again once the send has been queued, without waiting for
            // it.
            InputLabel.Visibility = Visibility.Visible;
        }

        private void TopGrid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Entering the top bar calls ResetHideTimer with true, and leaving it calls
            // ResetHideTimer with false.
            ResetHideTimer(true);
            e.Handled = true;
        }

        private void TopGrid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ResetHideTimer(false);
            e.Handled = true;
        }

        private void TopGrid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // While the left button is held, the timer is reset and the event handled only when
            // the window is maximized with VideoRotation 1. Otherwise the move bubbles on.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                if (isMax && VideoRotation == 1)
                {
                    ResetHideTimer(true);
                    e.Handled = true;
                }
            }
            else
            {
                ResetHideTimer(true);
                e.Handled = true;
            }
        }

        private void RightMenu_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Entering the right menu resets the hide timer, just as entering the top bar does.
            ResetHideTimer(true);
        }

        private void Grid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Marks mouse moves as handled so they stop here and do not bubble.
            e.Handled = true;
        }

        /// <summary>
        /// 检查web端是否和pc端建立连接
        /// </summary>
        /// <param name="checkResult">如果为true，则在exe启动的情况下指定时间后再检查一次，如果还是没读到则认为连接失败，如果为true，则在exe空闲且无设备连接的情况下，加入WIFI修复升级逻辑</param>
        private void CheckSocket(bool checkResult = false)
        {
            // Sends a check_web_socket command carrying ClientVersion, wrapped in the cmd/synergy
            // envelope that StartSendStartMirro also uses.
            CmdDevData data = new CmdDevData();
            data.cmd_body = ConstDefine.ClientVersion;
            data.cmd_type = "check_web_socket";
            CmdDataJson item = new CmdDataJson
            {
                msg_type = "cmd",
                msg_body = data,
                src_role = "pc",
                category = "synergy",
                timestamp = LANBETECMethod.GetTimeStamp()
            };
            string jsonCmds = Commonlib.JsonHelper.SerializeObject(item);
            log.Info("C# FilePreviewDialog" + jsonCmds);
            bool success = LoadDll.GetInstance().WebSocketSendMessage(jsonCmds, jsonCmds.Length, 1);

            // Only with checkResult and a failed first send, a background thread retries once
            // after 2 s. If the retry fails too and the Wi-Fi driver check fails, it shows a
            // warning. Each call replaces checkWifiThread.
            if (checkResult && !success)
            {
                checkWifiThread = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        Thread.Sleep(2000);
                        success = LoadDll.GetInstance().WebSocketSendMessage(jsonCmds, jsonCmds.Length, 1);
                        if (success)
                        {
                            return;
                        }

                        try
                        {
                            if (!SetupVerCheckHelper.CheckWifiDriverOK())
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    SetUp.Windows.PopUpWindow popWin = new SetUp.Windows.PopUpWindow(LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP"),
                                        LANBETECMethod.GetLanguageText("WIFI_DRIVER_OLDER_TIP"), LANBETECMethod.GetLanguageText("WIFI_DIRECT_ERROR_BUT_TEXT"), null, Visibility.Collapsed, false);
                                    popWin.Topmost = true;
                                    // ShowDialog blocks until the dialog closes, so the disconnect
                                    // messages are sent only after the user dismisses it.
                                    popWin.ShowDialog();

                                    #region 断开连接
                                    try
                                    {
                                        Messenger.Default.Send<DisconnectWithNetWrokMessage>(new DisconnectWithNetWrokMessage());
                                        Messenger.Default.Send<DisconnectOAFPeerMessage>(new DisconnectOAFPeerMessage());
                                    }
                                    catch { }
                                    #endregion
                                }));

                            }

                        }
                        catch
                        { }
                    }
                    catch
                    { }
                }));
                checkWifiThread.IsBackground = true;
                checkWifiThread.Start();
            }

        }

        private bool StartSendStartMirro(bool checkResult = false)
        {
            // Sends a start_mirror command with an empty body in the same envelope and returns
            // whether the web socket send succeeded.
            CmdDevData data = new CmdDevData();
            data.cmd_body = "";
            data.cmd_type = "start_mirror";

            CmdDataJson item = new CmdDataJson
            {
                msg_type = "cmd",
                msg_body = data,
                src_role = "pc",
                category = "synergy",
                timestamp = LANBETECMethod.GetTimeStamp()
            };
            string jsonCmds = Commonlib.JsonHelper.SerializeObject(item);
            log.Info("C# FilePreviewDialog" + jsonCmds);
            bool success = LoadDll.GetInstance().WebSocketSendMessage(jsonCmds, jsonCmds.Length, 1);
            return success;
        }
    }
}
