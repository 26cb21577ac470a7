/*
 * Restores, drags and minimizes the portrait window, and shows its control grids as the pointer
 * moves. CompAct puts the window back at its stored end position, makes it visible and active,
 * reapplies the rounded clip region and auto-hide, and realigns resizeW. Window_MouseMove restarts
 * the hide timer on every move. A press in the top strip suspends resizing, auto-hide and owner
 * changes, runs DragMove, saves the new position in the max or min slot, and then restores what it
 * suspended. The minimize button acts on release only if its own press was tagged first.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using Slogan.Dll;
using Slogan.Entity;
using Slogan.Entity.Message;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Slogan.View
{
    /// <summary>
    /// 竖屏界面
    /// </summary>
    public partial class PortraitWindow : BaseWindow,GlobalArrange.IGlobalArrageWindow
    {        
        /// <summary>
        /// 确保窗口正常显示
        /// </summary>
        public void CompAct()
        {
            // Returns at once for a closed window, so nothing below touches it.
            if (IsClosed)
            { log.Debug($"enter {nameof(CompAct)}(), {nameof(IsClosed)} = [{IsClosed}], return"); return; }
            Left = endLeft;
            Top = endTop;
            Visibility = Visibility.Visible;
            StopChangeOwner = false;
            Visibility=Visibility.Visible;
            try
            {
                // The exposed notification is sent only when IsHighMachine is false, and any
                // exception is swallowed so showing continues.
                if (!ConstDefine.IsHighMachine())
                {
                    CurrentObj.HeyCast_Mulit_WindowExposed();
                }
            }
            catch { }
            // The location handler is called directly, with a new EventArgs, only when the window
            // is not minimized.
            if (WindowState != System.Windows.WindowState.Minimized)
                PortraitWindow_LocationChanged(this, new EventArgs());
            try
            {
                // The native handle is brought to the foreground first, then WPF activation and
                // focus follow.
                IntPtr handler = new WindowInteropHelper(this).Handle;
                SetForegroundWindow(handler);
                this.Activate();
                this.Focus();
            }
            catch { }
                     
            // A maximized window with VideoRotation 1 gets radius 0 and a height of (Height + 2) /
            // dpixishu; otherwise radius corners are used. For example, Width 400, dpixishu 1.25
            // and tempW 2 give a region width of 320 + 2 = 322.
            if (VideoRotation == 1 && isMax)
            {
                WindowUIHelper.SetFormRoundRectRgn(this, 0, Convert.ToInt32(Convert.ToInt32(this.Width / dpixishu) + tempW), Convert.ToInt32((this.Height + 2) / dpixishu));
            }
            else
            {
                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(Convert.ToInt32(this.Width / dpixishu) + tempW), Convert.ToInt32(Convert.ToInt32(this.Height / dpixishu)));
            }
            SetAutoHide();//设置自动隐藏
            Messenger.Default.Send<UpdateTransWindowMessage>(new UpdateTransWindowMessage());
            try
            {
                // resizeW is moved to this window's position, reset, and then sized to its
                // ActualWidth and ActualHeight.
                if (resizeW != null)
                {
                    resizeW.Left = Left;
                    resizeW.Top = Top;
                    ResetResizeWindow();
                    resizeW.Width = this.ActualWidth;
                    resizeW.Height = this.ActualHeight;
                }
            }
            catch { }
        }

        /// <summary>
        /// 竖屏，W, H
        /// </summary>
        /// <param name="obj"></param>
        private void ShowGetWidthandHeight(GetWidthandHeight obj)
        {
            // Stores the width and height carried by the message.
            VideoWidth = obj.width;
            VideoHeight = obj.height;
            log.Debug("VideoWidth111:" + VideoWidth.ToString());
            log.Debug("VideoHeight111:" + VideoHeight.ToString());
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Any pointer movement over the window restarts the hide timer.
            ResetHideTimer(false);

            // Setting Topmost to false before the configured value makes the setting be applied
            // again even when it is already true.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Topmost = false;
                Topmost = ConfigDataInfoHelper.getAutoTopmost();
            }
            // Only presses within the top TopHight pixels start a drag; all other moves go to the
            // else branch.
            if (e.GetPosition(this).Y < TopHight)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // A maximized window with VideoRotation 1 cannot be dragged.
                    if (isMax && VideoRotation == 1)
                    {
                        return;
                    }
                    try
                    {
                        CurrentObj.HeyCast_Mulit_WindowMoved();
                        log.Debug("HeyCast_Mulit_WindowMoved before");
                    }
                    catch { }
                    // The current ResizeMode is kept here and put back after the drag.
                    var b = ResizeMode;
                    ResizeMode = System.Windows.ResizeMode.NoResize;
                    this.UpdateLayout();
                    // Show-again, auto-hide and owner changes are stopped, so nothing hides or
                    // reparents the window during the drag.
                    StopShowAgain();
                    StopAutoHide();
                    hideType = 0;
                    StopChangeOwner = true;
                    // An EffectOwnerWindow owner is hidden for the drag and shown again
                    // afterwards.
                    if (Owner != null && Owner is EffectOwnerWindow)
                    {
                        try
                        {
                            Owner.Visibility = Visibility.Hidden;
                        }
                        catch { }
                    }
                    // DragMove returns only when the button is released, so isMove stays true for
                    // the whole drag and the code after it runs once the drag has ended.
                    isMove = true;
                    DragMove();
                    try
                    {
                        CurrentObj.HeyCast_Mulit_WindowMoved();
                        log.Debug("HeyCast_Mulit_WindowMoved after");
                    }
                    catch { }
                    // Each size state keeps its own last position, chosen by isMax.
                    if (isMax)
                    {
                        maxLeft = Left;
                        maxTop = Top;
                    }
                    else
                    {
                        minLeft = Left;
                        minTop = Top;
                    }
                    if (AutoHide) SetAutoHide();
                    ResizeMode = b;
                    StopChangeOwner = false;
                    PortraitWindow_LocationChanged(this, null);
                    if (Owner != null && Owner is EffectOwnerWindow)
                    {
                        try
                        {
                            Owner.Visibility = Visibility.Visible;
                            Owner.Topmost = false;
                            Topmost = false;
                            Owner.Topmost = ConfigDataInfoHelper.getAutoTopmost();
                            Topmost = ConfigDataInfoHelper.getAutoTopmost();
                        }
                        catch { }
                    }
                    // Unlike CompAct, this always uses the rounded radius, whatever the rotation.
                    WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(Convert.ToInt32(this.Width / dpixishu) + tempW), Convert.ToInt32(Convert.ToInt32(this.Height / dpixishu)));
                    try
                    {
                        if (resizeW != null)
                        {
                            resizeW.Left = Left;
                            resizeW.Top = Top;
                        }                        
                    }
                    catch { }
                    this.UpdateLayout();
                    isMove = false;
                    // A pending rotation flag is cleared, and the current VideoRotation is
                    // broadcast once the move is complete.
                    if (isChangeRotation)
                    {
                        isChangeRotation = false;
                        Messenger.Default.Send<GetRotationMessage>(new GetRotationMessage { rotation = VideoRotation });
                    }

                }
            }
            else
            {
                // Either test alone makes this true. With maxWidth 300 and maxHeight 500, a
                // pointer at (295, 480) passes because 480 < 490, and it also passes the next
                // check because 295 > 290, so both blocks run.
                if (e.GetPosition(this).Y < maxHeight - 10 || e.GetPosition(this).X < maxWidth - 10)
                {
                    if (VideoRotation == 1)
                    {
                        if (isMax)
                        {
                            TopGrid.Visibility = Visibility.Visible;
                            HpBottmGrid.Visibility = Visibility.Visible;
                            this.Cursor = Cursors.Arrow;
                        }
                        
                        // RightMenu replaces BottomGrid when IsHighOpen is false; otherwise
                        // BottomGrid is shown and RightMenu collapsed.
                        if (!ConstDefine.IsHighOpen && VideoRotation == 1)
                        {
                            RightMenu.Visibility = Visibility.Visible;
                            BottomGrid.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            BottomGrid.Visibility = Visibility.Visible;
                            RightMenu.Visibility = Visibility.Collapsed;
                        }
                    }
                }

                // Near the right or bottom edge, the hide timer is restarted again, only for
                // VideoRotation 1.
                if (e.GetPosition(this).Y > maxHeight - 10 || e.GetPosition(this).X > maxWidth - 10)
                {
                    if(VideoRotation == 1)
                    ResetHideTimer(false);
                }
            }

        }

        private void ImMin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tags the sender as pressed, so the release handler acts only when the click both
            // starts and ends on this element.
            SetDownEventTag(sender, true);
        }

        /// <summary>
        /// Each accepted click reports the statistic and toggles between minimized and normal.
        /// </summary>
        private void Grid_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender))
            {
                //最小化功能统计
                DataReportHelper.ReportH006();
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }
                else
                {
                    WindowState = WindowState.Minimized;
                }
            }
        }

        /// <summary>
        /// Tags the press the same way as the minimize button.
        /// </summary>
        private void Immax_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }

        public void SetOpacity(bool over)
        {
        }
    }
}
