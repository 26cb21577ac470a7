/*
 * Handles a rotation message for the cast window: it records the new rotation and, unless the
 * window is being moved, queues one UI-thread pass that rebuilds the layout. The pass branches on
 * rotation (0 or 1), on isMax and on the navigation bar state. Each branch sizes the WPF grids and
 * the hosted WinForms video control from shared fields (H, W, maxWidth, maxHeight, widthWin,
 * heightWin, dpixishu), sets the window region and stores the end position in endLeft/endTop.
 * preRatio and preRotation decide whether the change is animated by an EffectOwnerWindow owner or
 * finished at once through CompAct. CurrentObj.ffplay_change brackets each resize, and
 * AutoSizeChange stays raised for about a second after the pass.
 */
using log4net;
using NAudio.Wave;
using Slogan.Dll;
using Slogan.Entity;
using Slogan.Entity.Message;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Application = System.Windows.Forms.Application;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using Timer = System.Timers.Timer;
using Image = System.Windows.Controls.Image;

namespace Slogan.View
{
    public partial class PortraitWindow : BaseWindow, GlobalArrange.IGlobalArrageWindow
    {
        /// <summary>
        /// Called with the new rotation; the caller's thread only records the value and queues the
        /// work. All layout changes run later on this window's dispatcher, so the method returns
        /// before any of them are applied.
        /// </summary>
        public void ShowGetRotationMessage(Slogan.Entity.Message.GetRotationMessage obj)
        {

            // VideoRotation is stored even when the pass is deferred below, so the later pass uses
            // the latest rotation.
            VideoRotation = obj.rotation;
            bool showStory = true;
            log.Info("VideoRotation:" + VideoRotation);
            // While isMove is set, nothing is laid out; isChangeRotation records that a rotation
            // arrived. Because this path returns early, it skips the reset of isChangeRotation at
            // the end of the method.
            if (isMove)
            {
                isChangeRotation = true;
                return;
            }

            // BeginInvoke queues the lambda and returns at once. Every access to WPF and WinForms
            // members below therefore runs on the UI thread, in the order calls arrive.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {

                StopChangeOwner = true;
                // The first rotation creates the EffectOwnerWindow, shows it and makes it this
                // window's Owner. Later passes reuse it, and the animated paths depend on it
                // because they cast Owner to EffectOwnerWindow.
                if (Owner == null)
                {
                    effectOwner = new EffectOwnerWindow();
                    effectOwner.Show();
                    Owner = effectOwner;
                    effectOwner.CastWindow = this;
                }
                hideType = 0;
                Cursor = System.Windows.Input.Cursors.Arrow;
                lock (lockUIObj)
                {
                    // The animation is skipped only when both the aspect ratio and the rotation
                    // are unchanged. Example: the previous ratio is 1080/1920 = 0.5625 and the new
                    // one is 1088/1920 ≈ 0.5667. The difference, about 0.0042, is not below 0.002,
                    // so showStory stays true.
                    if (Math.Abs(preRatio - (VideoWidth / (double)VideoHeight)) < 0.002 && obj.rotation == preRotation) showStory = false;
                    preRotation = obj.rotation;
                    // preRatio and preRotation are updated inside the lock before any layout work,
                    // so the next call compares against this pass even if this pass animates.
                    preRatio = VideoWidth / (double)VideoHeight;

                    // -10000 is the off-screen spot this method parks the window at while
                    // animating. If the previous pass left it there, its stored endLeft/endTop are
                    // used as the real position, not the parked coordinate.
                    double leftmostX = Left == -10000 ? endLeft : Left;
                    double m_top = Top == -10000 ? endTop : Top;
                    // Parking the window off screen before resizing keeps the intermediate sizes
                    // out of view. The owner window shows the transition instead.
                    if (showStory)
                    {
                        Left = -10000;
                        Top = -10000;
                    }


                    // Raised for the whole pass; a background thread started after the lock clears
                    // it about one second later.
                    AutoSizeChange = true;
                    // In the rotation 0 branch the host wfhtp gets widthWin by heightWin. The
                    // rotation 1 branch below swaps the two.
                    if (VideoRotation == 0)//竖屏
                    {


                        wfhtp.Width = widthWin;
                        wfhtp.Height = heightWin;
                        // The WinForms video control stops laying out while its size is changed.
                        // ResumeLayout is called inside the general and small branches once the
                        // final size is known.
                        VideoCtrl1.SuspendLayout();

                        // FindResource throws when the key is missing, so the "globalBackground"
                        // resource must exist in this window's resource scope.
                        ContentGrid.Background = FindResource("globalBackground") as System.Windows.Media.Brush;
                        SPGrid.Background = FindResource("globalBackground") as System.Windows.Media.Brush;
                        // With isMax false, the window keeps its current center. hpLeft/hpTop
                        // record that center before the size changes, so the new size can be
                        // placed around it.
                        if (isMax == false)
                        {

                            double hpLeft = leftmostX + ActualWidth / 2;
                            double hpTop = m_top + ActualHeight / 2;

                            Immax.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastMax.png"));
                            RightMenu.Visibility = Visibility.Hidden;
                            HpBottmGrid.Visibility = Visibility.Hidden;
                            // Both navigation bar states are tested with separate if statements. A
                            // state that is neither general nor small gets no sizing and no
                            // ResumeLayout in this branch.
                            if (objState == Commonlib.Navigationbar_state.general)
                            {
                                // With the bottom bar hidden in the general state, the reconnect
                                // overlay spans two grid rows. The small state, where BottomGrid
                                // is visible, uses one row.
                                Grid.SetRowSpan(ReconnectGrid, 2);
                                // ffplay_change is called before the resize with heightWin,
                                // widthWin and a final 0, and after it with the pair swapped and a
                                // final 1. DontStopPlay on the message suppresses both calls.
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(heightWin, widthWin, 0, 0);
                                BottomGrid.Visibility = Visibility.Hidden;
                                // The video height is a fraction s of H, and the width follows the
                                // stream's ratio. Example: H = 1000 and s = 0.85 give 850; with
                                // widthWin = 1080 and heightWin = 1920 the width is floor(850 ×
                                // 1080 / 1920) = floor(478.125) = 478.
                                screenVedioHeight = Math.Floor(H * s);
                                screenVedioWidth = Math.Floor(screenVedioHeight * widthWin / heightWin);
                                // Bar heights scale by maxHeight / defaultW. Example: TopHight =
                                // 40, maxHeight = 1440 and defaultW = 1080 give 53.33, which
                                // Convert.ToInt32 rounds to 53.
                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);
                                // The region covers the video plus the top bar, converted with
                                // dpixishu. Example: width 478 with dpixishu = 1.25 gives 382.4,
                                // rounded to 382, then tempW is added. The region is set again
                                // from the final Width and Height after this branch.
                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(screenVedioWidth / dpixishu) + tempW, Convert.ToInt32(Convert.ToInt32(screenVedioHeight + TopGrid.Height) / dpixishu));

                                // The title bar icons use the same maxHeight / defaultW scale on a
                                // base of 24. Example: maxHeight = 1440 and defaultW = 1080 give
                                // 32.
                                ImKeep.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Height = Convert.ToInt32(24 * maxHeight / defaultW);



                                // These keep the size from before SetWidthHeight recomputes it.
                                // They are the start values given to ChangeUIWithStoryBoard, and
                                // Width and Height read after the resize are its end values.
                                double startWidth = Width;
                                double startHeight = Height;

                                // The grids are sized before SetWidthHeight runs, so the window
                                // size it produces reflects the new content.
                                ContentGrid.Width = screenVedioWidth;
                                ContentGrid.Height = screenVedioHeight;

                                // With ConstDefine.IsHighOpen set, the viewbox gets one extra unit
                                // of width and two of height beyond tempW and tempH.
                                if (ConstDefine.IsHighOpen)
                                {
                                    VB.Width = (screenVedioWidth + tempW + 1);
                                    VB.Height = (screenVedioHeight + tempH + 2);
                                }
                                else
                                {
                                    VB.Width = (screenVedioWidth + tempW);
                                    VB.Height = (screenVedioHeight + tempH);
                                }
                                WinScreen.Width = screenVedioWidth;
                                WinScreen.Height = (screenVedioHeight + TopGrid.Height);
                                // After this call Width and Height hold the new window size. The
                                // animation reads them as its end values and the clamp below reads
                                // Width.
                                SetWidthHeight(this, MinWidth, MinHeight);

                                // UpdateLayout forces a measure and arrange so ActualWidth and
                                // ActualHeight reflect the new size before the position is
                                // computed from them.
                                UpdateLayout();

                                // The new top-left keeps the old center. Example: center x 700 and
                                // new ActualWidth 480 give l = 460.
                                double l = hpLeft - ActualWidth / 2;
                                double t = hpTop - ActualHeight / 2;
                                // Only the top edge is bounded (not above VT). The left edge is
                                // clamped on both sides into [VL, VW − Width].
                                endTop = (t < VT ? VT : t);
                                // Example: VL = 0, VW = 1920 and Width = 480 give endLeft = 0 when
                                // l = −50, 1440 when l = 1600, and l unchanged for 460. Left and
                                // Top themselves are not assigned from endLeft/endTop in this
                                // method.
                                if (l < VL)
                                {
                                    endLeft = VL;
                                }
                                else if (l > VW - Width)
                                {
                                    endLeft = VW - Width;
                                }
                                else
                                {
                                    endLeft = l;
                                }

                                // A second layout pass makes VB.ActualWidth/ActualHeight current
                                // before they are copied to the WinForms control.
                                UpdateLayout();


                                // The WinForms control is sized from the viewbox's laid-out size
                                // divided by dpixishu. Example: VB.ActualWidth = 480 and dpixishu
                                // = 1.25 give 384.
                                VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);

                                log.Debug(string.Format("3788 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                log.Debug(string.Format("3789 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                // Layout resumes with the control already at its target size, and
                                // Update forces the repaint before WPF lays out again.
                                VideoCtrl1.ResumeLayout(true);
                                VideoCtrl1.Update();
                                int VideoCtrl1Width = VideoCtrl1.Width, VideoCtrl1Height = VideoCtrl1.Height;
                                log.Debug(string.Format("3791 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));

                                // After another WPF layout pass the hosted control's size can
                                // differ from the target. The check below compares it to the same
                                // VB-derived value and reapplies it when either dimension differs.
                                UpdateLayout();

                                if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                {
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                }

                                // The call after the resize carries the final 1 and widthWin
                                // before heightWin, the reverse of the call that opened this
                                // branch.
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(widthWin, heightWin, 0, 1);
                                if (showStory)
                                {
                                    // The window is hidden, and the owner window animates from
                                    // startWidth/startHeight to the new Width/Height with CompAct
                                    // handed to it. When showStory is false, CompAct is called
                                    // straight away instead.
                                    Visibility = Visibility.Hidden;
                                    (Owner as EffectOwnerWindow).ChangeUIWithStoryBoard(startWidth, Width, startHeight, Height, CompAct);
                                }
                                else
                                {
                                    CompAct();
                                }
                            }

                            // The small state sizes the same parts and also the bottom navigation
                            // bar. Its height is added to the region and to WinScreen.
                            if (objState == Commonlib.Navigationbar_state.small)
                            {
                                Grid.SetRowSpan(ReconnectGrid, 1);
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(heightWin, widthWin, 0, 0);
                                RightMenu.Visibility = Visibility.Hidden;
                                BottomGrid.Visibility = Visibility.Visible;
                                screenVedioHeight = Math.Floor(H * s);
                                screenVedioWidth = Math.Floor(screenVedioHeight * widthWin / heightWin);
                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);
                                // BottomGrid's height uses the same scale as the top bar. Example:
                                // bottomHeight = 48 with maxHeight/defaultW = 1440/1080 gives 64.
                                BottomGrid.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                // The region height here is video + top bar + bottom bar. It is
                                // replaced by the region set from the final Width and Height after
                                // the branch.
                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(screenVedioWidth / dpixishu) + tempW, Convert.ToInt32(Convert.ToInt32(screenVedioHeight + TopGrid.Height + BottomGrid.Height) / dpixishu));
                                ImKeep.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                // The three bottom navigation icons are square, sized to the
                                // scaled bottom bar height rather than the 24-unit base of the
                                // title bar icons.
                                ImCastNaBack.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                ImCastNaBack.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                ImCastNaMain.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                ImCastNaMain.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                ImCastNaApp.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                ImCastNaApp.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                ContentGrid.Width = screenVedioWidth;
                                ContentGrid.Height = screenVedioHeight;

                                // Captured after the grids are sized but before SetWidthHeight, so
                                // they still hold the size the window had before this pass.
                                double startWidth = Width;
                                double startHeight = Height;

                                if (ConstDefine.IsHighOpen)
                                {
                                    VB.Width = (screenVedioWidth + tempW + 1);
                                    VB.Height = (screenVedioHeight + tempH + 2);
                                }
                                else
                                {
                                    VB.Width = (screenVedioWidth + tempW);
                                    VB.Height = (screenVedioHeight + tempH);
                                }
                                WinScreen.Width = screenVedioWidth;
                                // WinScreen includes both bars in the small state, so the window
                                // grows by the bottom bar compared with the general state.
                                WinScreen.Height = (screenVedioHeight + BottomGrid.Height + TopGrid.Height);
                                SetWidthHeight(this, MinWidth, MinHeight);

                                UpdateLayout();
                                // Same center-preserving placement and clamp as the general state,
                                // applied to the taller window.
                                double l = hpLeft - ActualWidth / 2;
                                double t = hpTop - ActualHeight / 2;
                                endTop = (t < VT ? VT : t);
                                if (l < VL)
                                {
                                    endLeft = VL;
                                }
                                else if (l > VW - Width)
                                {
                                    endLeft = VW - Width;
                                }
                                else
                                {
                                    endLeft = l;
                                }

                                UpdateLayout();


                                // As in the general state, the video control is sized twice: once
                                // before ResumeLayout and once more if WPF layout moved it off
                                // target.
                                VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);

                                log.Debug(string.Format("3902 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                log.Debug(string.Format("3903 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                VideoCtrl1.ResumeLayout(true);
                                VideoCtrl1.Update();
                                log.Debug(string.Format("3905 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                UpdateLayout();
                                if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                {
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                }


                                // The second ffplay_change call again follows the resize, so the
                                // player is told the new orientation only once the control has its
                                // final size.
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(widthWin, heightWin, 0, 1);
                                // The animate-or-complete choice is made per branch from the
                                // showStory value computed under the lock.
                                if (showStory)
                                {
                                    Visibility = Visibility.Hidden;
                                    (Owner as EffectOwnerWindow).ChangeUIWithStoryBoard(startWidth, Width, startHeight, Height, CompAct);
                                }
                                else
                                {
                                    CompAct();
                                }
                            }


                            // This branch is entered only when isMax is already false, so the flag
                            // keeps that value.
                            isMax = false;
                        }
                        else//还原
                        {

                            // With isMax true, the max button gets the CastBack image, and the
                            // layout fills the height H instead of the fraction s of it.
                            Immax.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastBack.png"));
                            BottomGrid.Visibility = Visibility.Hidden;
                            RightMenu.Visibility = Visibility.Hidden;
                            HpBottmGrid.Visibility = Visibility.Hidden;
                            // In the general state the video takes H minus the scaled top bar.
                            // This branch does not change isMax, so it stays true.
                            if (objState == Commonlib.Navigationbar_state.general)
                            {
                                Grid.SetRowSpan(ReconnectGrid, 2);
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(heightWin, widthWin, 0, 0);
                                HpBottmGrid.Visibility = Visibility.Hidden;
                                TopGrid.Visibility = Visibility.Visible;
                                // Example: H = 1040, TopHight = 40 and maxHeight = defaultW give
                                // 1000. The width is 1000 × 1080 / 1920 = 562.5, and
                                // Convert.ToInt32 rounds the half to even, giving 562.
                                screenVedioHeight = Convert.ToInt32(H - TopHight * maxHeight / defaultW);
                                screenVedioWidth = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);

                                // The width is recomputed from the height rather than read from
                                // screenVedioWidth; the two are the same Convert.ToInt32 of the
                                // same product.
                                ContentGrid.Height = Convert.ToInt32(screenVedioHeight);
                                ContentGrid.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);
                                // Here screenVedioHeight goes through Convert.ToInt32 before the
                                // top bar is added, so the region uses the rounded video height.
                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(screenVedioWidth / dpixishu) + tempW, Convert.ToInt32((Convert.ToInt32(screenVedioHeight) + TopGrid.Height) / dpixishu));


                                ImKeep.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Height = Convert.ToInt32(24 * maxHeight / defaultW);


                                double startWidth = Width;
                                double startHeight = Height;

                                // The viewbox keeps the tempW/tempH padding but has no IsHighOpen
                                // adjustment in this branch.
                                VB.Height = (Convert.ToInt32(screenVedioHeight) + tempH);
                                VB.Width = (Convert.ToInt32(screenVedioHeight * widthWin / heightWin) + tempW);
                                // WinScreen takes the full H, which already includes the top bar
                                // because the video height was H minus it.
                                WinScreen.Height = H;
                                WinScreen.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                SetWidthHeight(this, MinWidth, MinHeight);
                                // The vertical end position comes from maxTop rather than from the
                                // old center. Horizontally, endLeft is maxLeft unless maxLeft is
                                // at or left of VL; then it is (VW − Width)/2. Example: VW = 1920
                                // and Width = 562 give 679.
                                endTop = maxTop;
                                //左右不能超出
                                if (maxLeft <= VL)
                                {
                                    endLeft = Convert.ToInt32((VW - Width) / 2);
                                }
                                else
                                {
                                    endLeft = maxLeft;
                                }

                                // Layout runs once here; the position does not depend on the new
                                // ActualWidth, so no separate pass is needed before the video
                                // control is sized.
                                UpdateLayout();

                                VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);

                                log.Debug(string.Format("3999 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                log.Debug(string.Format("4000 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                VideoCtrl1.ResumeLayout(true);
                                VideoCtrl1.Update();
                                log.Debug(string.Format("4002 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                UpdateLayout();

                                if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                {
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                }
                                // The post-resize ffplay_change follows the same width-first order
                                // as the other rotation 0 branches.
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(widthWin, heightWin, 0, 1);



                                if (showStory)
                                {
                                    Visibility = Visibility.Hidden;
                                    (Owner as EffectOwnerWindow).ChangeUIWithStoryBoard(startWidth, Width, startHeight, Height, CompAct);
                                }
                                else
                                {
                                    CompAct();
                                }
                            }

                            // The small state subtracts both scaled bars from H. Example: H =
                            // 1040, TopHight = 40, bottomHeight = 48 and maxHeight = defaultW give
                            // 952 for the video.
                            if (objState == Commonlib.Navigationbar_state.small)
                            {
                                Grid.SetRowSpan(ReconnectGrid, 1);
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(heightWin, widthWin, 0, 0);
                                BottomGrid.Visibility = Visibility.Visible;
                                TopGrid.Visibility = Visibility.Visible;
                                screenVedioHeight = Convert.ToInt32(H - (TopHight + bottomHeight) * maxHeight / defaultW);
                                screenVedioWidth = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);

                                ContentGrid.Height = Convert.ToInt32(screenVedioHeight);
                                ContentGrid.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);
                                BottomGrid.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                // The region adds both bar heights to the rounded video height
                                // before dividing by dpixishu.
                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(screenVedioWidth / dpixishu) + tempW, Convert.ToInt32((Convert.ToInt32(screenVedioHeight) + TopGrid.Height + BottomGrid.Height) / dpixishu));

                                // Captured here, ahead of the icon sizing; it is still before
                                // SetWidthHeight, so it holds the size the window had before this
                                // pass.
                                double startWidth = Width;
                                double startHeight = Height;

                                ImKeep.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImCastNaBack.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                ImCastNaBack.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                ImCastNaMain.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                ImCastNaMain.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                ImCastNaApp.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                ImCastNaApp.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                // WinScreen again takes the full H, which covers video plus both
                                // bars by the subtraction above.
                                VB.Height = (Convert.ToInt32(screenVedioHeight) + tempH);
                                VB.Width = (Convert.ToInt32(screenVedioHeight * widthWin / heightWin) + tempW);
                                WinScreen.Height = H;
                                WinScreen.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                SetWidthHeight(this, MinWidth, MinHeight);
                                // The placement rule is the same as the general restore state:
                                // maxTop, and maxLeft or (VW − Width)/2 when maxLeft is at or left
                                // of VL.
                                endTop = maxTop;
                                //左右不能超出
                                if (maxLeft <= VL)
                                {
                                    endLeft = Convert.ToInt32((VW - Width) / 2);
                                }
                                else
                                {
                                    endLeft = maxLeft;
                                }



                                // From here the video control gets the same resize, ResumeLayout
                                // and correction sequence as the other branches.
                                UpdateLayout();

                                VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);

                                log.Debug(string.Format("4090 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                log.Debug(string.Format("4091 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                VideoCtrl1.ResumeLayout(true);
                                VideoCtrl1.Update();
                                log.Debug(string.Format("4093 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                UpdateLayout();

                                // The correction runs only if a dimension drifted during the last
                                // layout pass; otherwise the sizes set before ResumeLayout stand.
                                if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                {
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);

                                }
                                // Skipped, like the pre-resize call, when the stream is not ready
                                // or the message asks not to stop playback.
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(widthWin, heightWin, 0, 1);

                                // When animating, the owner gets the start size captured before
                                // SetWidthHeight and the current size as the end.
                                if (showStory)
                                {
                                    Visibility = Visibility.Hidden;

                                    (Owner as EffectOwnerWindow).ChangeUIWithStoryBoard(startWidth, Width, startHeight, Height, CompAct);
                                }
                                else
                                {
                                    CompAct();
                                }


                            }
                        }
                        // Applied after whichever rotation 0 branch ran, this region is computed
                        // from the final Width and Height, so it replaces the regions set inside
                        // the branches.
                        WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(Width / dpixishu) + tempW, Convert.ToInt32(Height / dpixishu));
                    }
                    // The rotation 1 branch swaps the host's dimensions and shows BottomGrid. The
                    // inner branches may hide it again.
                    if (VideoRotation == 1)
                    {//横屏
                        // In this rotation the reconnect overlay spans two rows in both navigation
                        // bar states.
                        Grid.SetRowSpan(ReconnectGrid, 2);

                        wfhtp.Width = heightWin;
                        wfhtp.Height = widthWin;
                        VideoCtrl1.SuspendLayout();
                        RightMenu.Visibility = Visibility.Hidden;
                        HpBottmGrid.Visibility = Visibility.Hidden;
                        BottomGrid.Visibility = Visibility.Visible;

                        // For isMax false, the backgrounds are reset to the global brush, since
                        // the isMax true branch of this rotation paints them black.
                        if (isMax == false)
                        {
                            ContentGrid.Background = FindResource("globalBackground") as System.Windows.Media.Brush;
                            SPGrid.Background = FindResource("globalBackground") as System.Windows.Media.Brush;
                            // fl/ft keep the window's current center, as hpLeft/hpTop do in the
                            // rotation 0 branch.
                            double fl = leftmostX + ActualWidth / 2;
                            double ft = m_top + ActualHeight / 2;
                            Immax.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastMax.png"));
                            if (objState == Commonlib.Navigationbar_state.general)
                            {
                                // For this rotation the pre-resize ffplay_change passes widthWin
                                // first and the post-resize call passes heightWin first, the
                                // reverse of rotation 0.
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(widthWin, heightWin, 0, 0);
                                RightMenu.Visibility = Visibility.Hidden;
                                HpBottmGrid.Visibility = Visibility.Hidden;
                                BottomGrid.Visibility = Visibility.Hidden;
                                // Here the width drives the size: a fraction h of W, with the
                                // height derived from it. Example: W = 1600 and h = 0.5 give 800;
                                // with widthWin = 1080 and heightWin = 1920 the height is 800 ×
                                // 1080 / 1920 = 450.
                                screenVedioWidth = Convert.ToInt32(W * h);
                                screenVedioHeight = Convert.ToInt32(screenVedioWidth * widthWin / heightWin);


                                // The region height is computed from the formula for the video
                                // height plus the scaled top bar, not from TopGrid.Height, which
                                // is only set on the next line.
                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(screenVedioWidth / dpixishu) + tempW, Convert.ToInt32((screenVedioWidth * widthWin / heightWin + TopHight * maxHeight / defaultW) / dpixishu));
                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);


                                ImKeep.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                                // From here on, the sizing, placement and video control steps
                                // match the rotation 0 general state with these dimensions.
                                ContentGrid.Width = screenVedioWidth;
                                ContentGrid.Height = screenVedioHeight;

                                double startWidth = Width;
                                double startHeight = Height;

                                // The IsHighOpen padding on the viewbox is the same as in rotation
                                // 0.
                                if (ConstDefine.IsHighOpen)
                                {
                                    VB.Width = (screenVedioWidth + tempW + 1);
                                    VB.Height = (screenVedioHeight + tempH + 2);
                                }
                                else
                                {
                                    VB.Width = (screenVedioWidth + tempW);
                                    VB.Height = (screenVedioHeight + tempH);
                                }
                                WinScreen.Width = screenVedioWidth;
                                WinScreen.Height = (screenVedioHeight + TopGrid.Height);
                                // SetWidthHeight produces the end size that the clamp and the
                                // animation read.
                                SetWidthHeight(this, MinWidth, MinHeight);

                                UpdateLayout();
                                // Same center-preserving placement, with the left edge clamped
                                // into [VL, VW − Width] and the top edge kept at or below VT.
                                double l = fl - ActualWidth / 2;
                                double t = ft - ActualHeight / 2;
                                endTop = (t < VT ? VT : t);
                                if (l < VL)
                                {
                                    endLeft = VL;
                                }
                                else if (l > VW - Width)
                                {
                                    endLeft = VW - Width;
                                }
                                else
                                {
                                    endLeft = l;
                                }
                                UpdateLayout();
                                // The video control takes the viewbox's laid-out size divided by
                                // dpixishu, then the same resume and drift check follow.
                                VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);

                                log.Debug(string.Format("4230 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                log.Debug(string.Format("4231 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                VideoCtrl1.ResumeLayout(true);
                                VideoCtrl1.Update();
                                log.Debug(string.Format("4233 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                UpdateLayout();
                                if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                {
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                }
                                // In this rotation the final call passes heightWin first, the
                                // reverse of the call that opened the branch.
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(heightWin, widthWin, 0, 1);
                                // The same showStory choice between animating through the owner
                                // and calling CompAct directly.
                                if (showStory)
                                {
                                    Visibility = Visibility.Hidden;

                                    (Owner as EffectOwnerWindow).ChangeUIWithStoryBoard(startWidth, Width, startHeight, Height, CompAct);
                                }
                                else
                                {
                                    CompAct();
                                }
                            }

                            // In the small state of this rotation, BottomGrid is visible only when
                            // IsHighOpen is set; otherwise it is hidden.
                            if (objState == Commonlib.Navigationbar_state.small)
                            {
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(widthWin, heightWin, 0, 0);
                                if (ConstDefine.IsHighOpen)
                                {
                                    BottomGrid.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    BottomGrid.Visibility = Visibility.Hidden;
                                }


                                // The video size uses the same W × h rule as the general state of
                                // this rotation.
                                screenVedioWidth = Convert.ToInt32(W * h);
                                screenVedioHeight = Convert.ToInt32(screenVedioWidth * widthWin / heightWin);


                                // This region reads TopGrid.Height as it stands before the next
                                // line reassigns it. The region set from the final Width and
                                // Height after this branch replaces it.
                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(screenVedioWidth / dpixishu) + tempW, Convert.ToInt32((screenVedioWidth * widthWin / heightWin + TopGrid.Height) / dpixishu));
                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);


                                ImKeep.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Height = Convert.ToInt32(24 * maxHeight / defaultW);


                                // HpBottmGrid and RightMenu are sized as a column, the scaled
                                // bottom bar height wide and as tall as the video. Both were
                                // hidden at the start of this rotation branch and are not shown
                                // here.
                                HpBottmGrid.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                HpBottmGrid.Height = Convert.ToInt32(screenVedioWidth * widthWin / heightWin);

                                RightMenu.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                RightMenu.Height = Convert.ToInt32(screenVedioWidth * widthWin / heightWin);

                                // The three column icons use a base of 48 on the same scale.
                                // Example: maxHeight/defaultW = 1440/1080 gives 64.
                                HpImCastNaBack.Width = Convert.ToInt32(48 * maxHeight / defaultW);
                                HpImCastNaBack.Height = Convert.ToInt32(48 * maxHeight / defaultW);
                                HpImCastNaMain.Width = Convert.ToInt32(48 * maxHeight / defaultW);
                                HpImCastNaMain.Height = Convert.ToInt32(48 * maxHeight / defaultW);
                                HpImCastNaApp.Width = Convert.ToInt32(48 * maxHeight / defaultW);
                                HpImCastNaApp.Height = Convert.ToInt32(48 * maxHeight / defaultW);
                                ContentGrid.Width = screenVedioWidth;
                                ContentGrid.Height = screenVedioHeight;
                                // Captured before SetWidthHeight, like the other start values.
                                double startWidth = Width;
                                double startHeight = Height;

                                if (ConstDefine.IsHighOpen)
                                {
                                    VB.Width = (screenVedioWidth + tempW + 1);
                                    VB.Height = (screenVedioHeight + tempH + 2);
                                }
                                else
                                {
                                    VB.Width = (screenVedioWidth + tempW);
                                    VB.Height = (screenVedioHeight + tempH);
                                }
                                WinScreen.Width = screenVedioWidth;
                                WinScreen.Height = (screenVedioHeight + TopGrid.Height);
                                // WinScreen leaves out the column and bottom bar, so
                                // SetWidthHeight sizes the window to video plus top bar.
                                SetWidthHeight(this, MinWidth, MinHeight);

                                UpdateLayout();
                                // Same placement and clamp as the general state of this rotation.
                                double l = fl - ActualWidth / 2;
                                double t = ft - ActualHeight / 2;
                                endTop = (t < VT ? VT : t);
                                if (l < VL)
                                {
                                    endLeft = VL;
                                }
                                else if (l > VW - Width)
                                {
                                    endLeft = VW - Width;
                                }
                                else
                                {
                                    endLeft = l;
                                }


                                // Second layout pass before the video control is sized from VB.
                                UpdateLayout();
                                VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);

                                log.Debug(string.Format("4343 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                log.Debug(string.Format("4344 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                VideoCtrl1.ResumeLayout(true);
                                VideoCtrl1.Update();
                                log.Debug(string.Format("4346 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                UpdateLayout();
                                if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                {
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                }
                                // The post-resize ffplay_change again passes heightWin first.
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(heightWin, widthWin, 0, 1);
                                if (showStory)
                                {
                                    Visibility = Visibility.Hidden;

                                    (Owner as EffectOwnerWindow).ChangeUIWithStoryBoard(startWidth, Width, startHeight, Height, CompAct);
                                }
                                else
                                {
                                    CompAct();
                                }
                            }
                            // isMax is already false on entry to this branch, so it keeps that
                            // value.
                            isMax = false;

                            Thread th = new Thread(() =>
                            {
                                try
                                {
                                    Thread.Sleep(500);
                                    Dispatcher.BeginInvoke((Action)(() =>
                                    {

                                    }));
                                }
                                catch { }
                            });
                            th.IsBackground = true;
                            th.Start();
                            // Set after the non-max branches of this rotation, this region is
                            // computed from the final Width and Height, so it replaces the
                            // per-state regions.
                            WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(Width / dpixishu) + tempW, Convert.ToInt32(Height / dpixishu));
                        }
                        else//还原
                        {
                            // With isMax true in this rotation, the window fills maxWidth with
                            // square corners, and the video surfaces get black backgrounds.
                            Immax.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastBack.png"));

                            // Black is set on the video surfaces, and only the outer GridMain
                            // keeps the global brush.
                            WinScreen.Background = System.Windows.Media.Brushes.Black;
                            GridMain.Background = FindResource("globalBackground") as System.Windows.Media.Brush;
                            SPGrid.Background = System.Windows.Media.Brushes.Black;
                            ContentGrid.Background = System.Windows.Media.Brushes.Black;
                            wfhtp.Background = System.Windows.Media.Brushes.Black;
                            // The general state hides every bar, including the top one, so the
                            // video has the whole maxWidth by maxHeight area.
                            if (objState == Commonlib.Navigationbar_state.general)
                            {
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(widthWin, heightWin, 0, 0);
                                RightMenu.Visibility = Visibility.Hidden;
                                HpBottmGrid.Visibility = Visibility.Hidden;
                                BottomGrid.Visibility = Visibility.Hidden;
                                TopGrid.Visibility = Visibility.Hidden;
                                // The width is maxWidth and the height follows from it. Example:
                                // maxWidth = 1920 with widthWin = 1080 and heightWin = 1920 gives
                                // 1080.
                                screenVedioWidth = maxWidth;
                                // Radius 0 gives the region square corners, sized from maxWidth
                                // and maxHeight rather than from the video.
                                WindowUIHelper.SetFormRoundRectRgn(this, 0, Convert.ToInt32(maxWidth / dpixishu) + tempW, Convert.ToInt32(maxHeight / dpixishu));

                                // The top bar and title icons are still sized in this state,
                                // though TopGrid is hidden above.
                                screenVedioHeight = Convert.ToInt32(maxWidth * widthWin / heightWin);
                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);

                                ImKeep.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                                double startWidth = Width;
                                double startHeight = Height;

                                // WinScreen takes the full maxHeight while the viewbox takes the
                                // video height, and the viewbox gets no tempW/tempH padding here.
                                WinScreen.Width = screenVedioWidth;
                                WinScreen.Height = maxHeight;
                                ContentGrid.Width = screenVedioWidth;
                                ContentGrid.Height = screenVedioHeight;
                                // SetWidthHeight is not called in this branch, so Width and
                                // Height, read below as the animation's end values, are whatever
                                // the window has after layout.
                                VB.Width = screenVedioWidth;
                                VB.Height = screenVedioHeight;
                                // The end position comes from GetCurrentWindowRect, scaled by
                                // multiplying with dpixishu. Example: r.Y = 40 with dpixishu =
                                // 1.25 gives endTop = 50.
                                Rectangle r = GetCurrentWindowRect();
                                endTop = Convert.ToDouble(r.Y) * dpixishu;
                                endLeft = Convert.ToDouble(r.X) * dpixishu;

                                // One layout pass, then the video control is sized from VB as
                                // elsewhere.
                                UpdateLayout();
                                VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);

                                log.Debug(string.Format("4444 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                log.Debug(string.Format("4445 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                VideoCtrl1.ResumeLayout(true);
                                VideoCtrl1.Update();
                                log.Debug(string.Format("4447 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                UpdateLayout();
                                // The same drift check after the WPF layout pass following
                                // ResumeLayout.
                                if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                {
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                }
                                // The post-resize call passes heightWin first, as in the other
                                // rotation 1 branches.
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(heightWin, widthWin, 0, 1);

                                // The animated path hides the window and lets the owner animate;
                                // otherwise CompAct completes the change now.
                                if (showStory)
                                {
                                    Visibility = Visibility.Hidden;

                                    (Owner as EffectOwnerWindow).ChangeUIWithStoryBoard(startWidth, Width, startHeight, Height, CompAct);
                                }
                                else
                                {
                                    CompAct();
                                }

                            }
                            else if (objState == Commonlib.Navigationbar_state.small)
                            {
                                // This branch is an else-if, so it is skipped when the general
                                // state matched. BottomGrid again depends on IsHighOpen.
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(widthWin, heightWin, 0, 0);
                                if (ConstDefine.IsHighOpen)
                                {
                                    BottomGrid.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    BottomGrid.Visibility = Visibility.Hidden;
                                }

                                // The top bar is hidden, and the region is square-cornered at
                                // maxWidth by maxHeight, as in the general state.
                                TopGrid.Visibility = Visibility.Hidden;
                                WindowUIHelper.SetFormRoundRectRgn(this, 0, Convert.ToInt32(maxWidth / dpixishu) + tempW, Convert.ToInt32(maxHeight / dpixishu));

                                // The video size follows the same maxWidth rule as the general
                                // state.
                                screenVedioWidth = maxWidth;
                                screenVedioHeight = Convert.ToInt32(maxWidth * widthWin / heightWin);
                                double startWidth = Width;
                                double startHeight = Height;

                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);

                                ImKeep.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                                NewWinButton.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                                // In this state the side column is a fixed 64-unit base on the
                                // scale, and as tall as the video. Example: maxWidth = 1920 with
                                // 1080/1920 gives 1080.
                                HpBottmGrid.Width = Convert.ToInt32(64 * maxHeight / defaultW);
                                HpBottmGrid.Height = Convert.ToInt32(maxWidth * widthWin / heightWin);

                                RightMenu.Width = Convert.ToInt32(64 * maxHeight / defaultW);
                                RightMenu.Height = Convert.ToInt32(maxWidth * widthWin / heightWin);

                                HpImCastNaBack.Width = Convert.ToInt32(48 * maxHeight / defaultW);
                                HpImCastNaBack.Height = Convert.ToInt32(48 * maxHeight / defaultW);
                                HpImCastNaMain.Width = Convert.ToInt32(48 * maxHeight / defaultW);
                                HpImCastNaMain.Height = Convert.ToInt32(48 * maxHeight / defaultW);
                                HpImCastNaApp.Width = Convert.ToInt32(48 * maxHeight / defaultW);
                                HpImCastNaApp.Height = Convert.ToInt32(48 * maxHeight / defaultW);

                                // WinScreen and the viewbox are sized like the general state,
                                // again without tempW/tempH padding and without calling
                                // SetWidthHeight.
                                WinScreen.Width = screenVedioWidth;
                                WinScreen.Height = maxHeight;
                                ContentGrid.Width = screenVedioWidth;
                                ContentGrid.Height = screenVedioHeight;
                                VB.Width = screenVedioWidth;
                                VB.Height = screenVedioHeight;
                                // The end position comes from the current window rectangle,
                                // multiplied by dpixishu.
                                Rectangle r = GetCurrentWindowRect();
                                endTop = Convert.ToDouble(r.Y) * dpixishu;
                                endLeft = Convert.ToDouble(r.X) * dpixishu;
                                // Layout runs before the video control is sized from the viewbox.
                                UpdateLayout();
                                VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);

                                log.Debug(string.Format("4526 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                log.Debug(string.Format("4527 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                VideoCtrl1.ResumeLayout(true);
                                VideoCtrl1.Update();
                                log.Debug(string.Format("4529 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                UpdateLayout();
                                // The drift correction reapplies the VB-derived size if the last
                                // layout pass changed the control.
                                if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                {
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                }
                                // The final ffplay_change of this branch, again with heightWin
                                // first.
                                if (StreamIsOK && !obj.DontStopPlay) CurrentObj.ffplay_change(heightWin, widthWin, 0, 1);
                                // The same animate-or-complete step as the other branches.
                                if (showStory)
                                {
                                    Visibility = Visibility.Hidden;

                                    (Owner as EffectOwnerWindow).ChangeUIWithStoryBoard(startWidth, Width, startHeight, Height, CompAct);
                                }
                                else
                                {
                                    CompAct();
                                }
                            }
                            // Only this branch sets isMax to true.
                            isMax = true;
                            // The final region for this rotation's isMax branch has square corners
                            // and is computed from Width with tempW and Height + 2.
                            WindowUIHelper.SetFormRoundRectRgn(this, 0, Convert.ToInt32(Width / dpixishu) + tempW, Convert.ToInt32((Height + 2) / dpixishu));
                        }
                    }



                    // When the message asks for ResetPos, endLeft is brought back on screen after
                    // the branch chose it. endLeft is capped at VW − Width. Failing that, a window
                    // whose previous left edge was at most VL − Width + 3 snaps to VL. Example: VL
                    // = 0 and Width = 400 snap a window from a left of −397 or less.
                    if (obj.ResetPos)
                    {
                        double VL_Width = (VW - Width);
                        if (endLeft > VL_Width)
                        {
                            endLeft = VL_Width;
                        }
                        else if (leftmostX <= VL - Width + 3)
                        {
                            endLeft = VL;
                        }
                        // InitPicSource runs only on this reset path.
                        InitPicSource();

                    }

                    // A last layout pass under the lock, after all branches and the reset have
                    // run.
                    UpdateLayout();
                }

                // Started after the lock is released. The thread sleeps one second and then clears
                // AutoSizeChange. Each call starts its own thread.
                Thread autoSizeThread = new Thread(() =>
                {
                    Thread.Sleep(1000);
                    AutoSizeChange = false;
                });
                autoSizeThread.IsBackground = true;
                autoSizeThread.Start();
            }));
            // This runs on the caller's thread right after BeginInvoke queues the work, so
            // isChangeRotation is cleared before the queued layout has run.
            isChangeRotation = false;
        }

    }


}
