/*
 * Handles the sub window's title-bar buttons and clicks on its video area. Each button acts on
 * mouse-up only if IsDownKey confirms that the press began on it, as marked through
 * SetDownEventTag on mouse-down. SetMaxEvent switches between the restored and enlarged layouts,
 * branching on VideoRotation, isMax and objState. Under lockUIObj it resizes the bars, icons,
 * hosted video control and window region, then notifies the player and other listeners. Closing
 * comes in two forms: a click that hides the display's safe mask and animates into CloseSubWindow,
 * and CloseWithSendCmd, which sends a close command over the WebSocket on a background thread
 * before closing the cast on the UI thread.
 */
using log4net;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Commonlib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity;
using Slogan.Entity.Message;
using Slogan.View.GlobalArrange;
using static Slogan.CommManager.LoadDll;

namespace Slogan.View
{
    public partial class SubPortraitWindow : BaseWindow,IGlobalArrageWindow
    {
        #region 关闭放大缩小按钮
        /// <summary>
        /// Minimize button release. It acts only when IsDownKey confirms the press started on this
        /// element. A Minimized window goes back to Normal, and any other state, Maximized
        /// included, becomes Minimized.
        /// </summary>
        private void Grid_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender))
            {
                // The report is sent on every accepted click, before the state changes.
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
        /// Marks the press on the maximize button so that Grid_MouseLeftButtonUp_2 acts on the
        /// release.
        /// </summary>
        private void Immax_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }
        /// <summary>
        /// Toggles between restored and enlarged layouts. isMax true means the window is currently
        /// enlarged, so that branch restores it, while isMax false enlarges it. Each branch
        /// recomputes the video size from the screen sizes and the widthWin/heightWin ratio, sizes
        /// the grids and icons, and sets isMax to the new state.
        /// </summary>
        private void SetMaxEvent()
        {
            // This is set on every call, before the lock is taken, and this method never clears
            // it.
            MainuMaxChange = true;
            DataReportHelper.ReportH007();
            // The whole layout switch runs inside lockUIObj, so other code that takes the same
            // lock sees isMax and the video sizes either entirely before or entirely after the
            // switch.
            lock (lockUIObj)
            {
                // Auto-hide is stopped for the whole switch and restarted by SetAutoHide at the
                // end.
                StopAutoHide();
                #region 横屏
                if (VideoRotation == 0)
                {
                    ContentGrid.Background = this.FindResource("globalBackground") as Brush;
                    SPGrid.Background = this.FindResource("globalBackground") as Brush;
                    // Only the Hide and Simple navigation states are handled here. In any other
                    // state the sizes and isMax stay unchanged, though the region is still reset
                    // after this block.
                    if (isMax)
                    {
                        Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastMax.png"));
                        //不显示导航栏
                        if (objState == Navigationbar_state.Hide)
                       {                       
                            BottomGrid.Visibility = Visibility.Hidden;
                            RightMenu.Visibility = Visibility.Hidden;
                            HpBottmGrid.Visibility = Visibility.Hidden;
                            // Restored height is the floored fraction s of H, and width follows
                            // the ratio. For example, H 1000 and s 0.8 give 800, and with widthWin
                            // 1920 and heightWin 1080 the width is 800*1920/1080 = 1422.2, floored
                            // to 1422.
                            screenVedioHeight = Math.Floor(H * s);
                            ScreenVedioWidth  = Math.Floor(screenVedioHeight*widthWin/heightWin);
                            // Bar and icon sizes are design values for a height of 1080, scaled by
                            // maxHeight/1080. Convert.ToInt32 rounds to nearest, with ties to
                            // even, so TopHight 40 with maxHeight 1440 gives 53.33, which becomes
                            // 53.
                            TopGrid.Height = Convert.ToInt32(((double)TopHight * maxHeight) / 1080f);
                            // The window region uses sizes divided by dpixishu, the inverse of the
                            // factor applied to monitor coordinates below, plus tempW. Its height
                            // here includes the top bar.
                            Slogan.Dll.WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(ScreenVedioWidth/dpixishu) + tempW, Convert.ToInt32((Convert.ToInt32(screenVedioHeight + TopHight * maxHeight / 1080f))/dpixishu));
                            ContentGrid.Width = ScreenVedioWidth;
                            ContentGrid.Height = screenVedioHeight;

                            ImKeep.Height = Convert.ToInt32(32 * maxHeight / 1080f);
                            ImMin.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImMin.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                            Immax.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            Immax.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImColse.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImColse.Height = Convert.ToInt32(24 * maxHeight / 1080f);

                            // The hosted control is padded by tempW and tempH around the video
                            // area.
                            wfhtp.Width = ScreenVedioWidth + tempW;
                            wfhtp.Height = screenVedioHeight + tempH;
                            System.Drawing.Rectangle tmpRect = GetCurrentWindowRect();
                            // Centres the window vertically on the monitor rectangle from
                            // GetCurrentWindowRect, whose coordinates are multiplied by dpixishu.
                            // this.Height is whatever height the window has at this point, because
                            // SetWidthHeight runs afterwards.
                            Top = Convert.ToDouble(tmpRect.Y) * dpixishu + Convert.ToInt32((tmpRect.Height * dpixishu -this.Height)/2);
                            // The restored position is kept in minTop and minLeft. Left is not
                            // changed, so the horizontal position stays as it was.
                            minTop = this.Top;
                            minLeft = this.Left;
                            WinScreen.Width = ScreenVedioWidth;
                            WinScreen.Height = screenVedioHeight + TopGrid.Height;
                            
                            SetWidthHeight(this, this.MinWidth, this.MinHeight);
                            // objState is unchanged, so the Simple branch below does not also run
                            // after this one.
                            isMax = false;
                        }
                        if (objState == Navigationbar_state.Simple)
                        {
                            BottomGrid.Visibility = Visibility.Hidden;
                            // After these two assignments the bottom navigation bar ends up
                            // visible.
                            BottomGrid.Visibility = Visibility.Visible;
                            RightMenu.Visibility = Visibility.Hidden;
                            HpBottmGrid.Visibility = Visibility.Hidden;
                            screenVedioHeight = Math.Floor(H * s);
                            ScreenVedioWidth = Math.Floor(screenVedioHeight * widthWin / heightWin);
                            TopGrid.Height = Convert.ToInt32(((double)TopHight * maxHeight) / 1080f);
                            BottomGrid.Height = Convert.ToInt32(((double)bottomHeight * maxHeight) / 1080f);
                            ContentGrid.Width = ScreenVedioWidth;
                            ContentGrid.Height = screenVedioHeight;
                            // In Simple mode the region height adds both the top and the bottom
                            // bar heights to the video height.
                            Slogan.Dll.WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(ScreenVedioWidth/dpixishu) + tempW, Convert.ToInt32(Convert.ToInt32(screenVedioHeight + BottomGrid.Height + TopGrid.Height)/dpixishu));

                            ImKeep.Height = Convert.ToInt32(32 * maxHeight / 1080f);
                            ImMin.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImMin.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                            Immax.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            Immax.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImColse.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImColse.Height = Convert.ToInt32(24 * maxHeight / 1080f);

                            // The bottom navigation icons are squares whose side equals the scaled
                            // bottom bar height.
                            ImCastNaBack.Width = Convert.ToInt32(bottomHeight * maxHeight / 1080f);
                            ImCastNaBack.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080f);
                            ImCastNaMain.Width = Convert.ToInt32(bottomHeight * maxHeight / 1080f);
                            ImCastNaMain.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080f);
                            ImCastNaApp.Width = Convert.ToInt32(bottomHeight * maxHeight / 1080f);
                            ImCastNaApp.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080f);

                            
                            wfhtp.Width = ScreenVedioWidth + tempW;
                            wfhtp.Height = screenVedioHeight + tempH;
                            System.Drawing.Rectangle tmpRect = GetCurrentWindowRect();
                            Top = Convert.ToDouble(tmpRect.Y) * dpixishu + Convert.ToInt32((tmpRect.Height * dpixishu - this.Height) / 2);
                            this.minTop = this.Top;
                            this.minLeft = this.Left;

                            WinScreen.Width = ScreenVedioWidth;
                            WinScreen.Height = screenVedioHeight + BottomGrid.Height + TopGrid.Height;
                            SetWidthHeight(this, this.MinWidth, this.MinHeight);
                            isMax = false;
                        }
                    }
                    else
                    {
                        // Enlarging: the button image switches to the back icon.
                        Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastBack.png"));
                        //不显示导航栏
                        if (objState == Navigationbar_state.Hide)
                        {
                            BottomGrid.Visibility = Visibility.Hidden;
                            RightMenu.Visibility = Visibility.Hidden;
                            HpBottmGrid.Visibility = Visibility.Hidden;
                            // The video fills the monitor height H minus the scaled top bar. For
                            // example, H 1040, TopHight 40 and maxHeight 1080 give 1000, and with
                            // widthWin 1920 and heightWin 1080 the width is 1777.8, rounded to
                            // 1778.
                            screenVedioHeight = Convert.ToInt32(H - TopHight * maxHeight / 1080f);
                            ScreenVedioWidth = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                            ContentGrid.Height = Convert.ToInt32(screenVedioHeight);
                            ContentGrid.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                            // In the enlarged layout the region is the full monitor height H.
                            Slogan.Dll.WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(Convert.ToInt32(screenVedioHeight * widthWin / heightWin)/ dpixishu) + tempW, Convert.ToInt32(H/ dpixishu));

                            TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / 1080f);

                            ImKeep.Height = Convert.ToInt32(32 * maxHeight / 1080f);
                            ImMin.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImMin.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                            Immax.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            Immax.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImColse.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImColse.Height = Convert.ToInt32(24 * maxHeight / 1080f);

                            wfhtp.Height = Convert.ToInt32(screenVedioHeight) + tempH;
                            wfhtp.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin) + tempW;
                            WinScreen.Height = H;
                            WinScreen.Width = Convert.ToInt32(Convert.ToInt32(screenVedioHeight * widthWin / heightWin));
                            SetWidthHeight(this, this.MinWidth, this.MinHeight);
                            
                            System.Drawing.Rectangle tempr = GetCurrentWindowRect();
                            // Only the top edge moves, to the monitor's top. Left is kept.
                            Top = Convert.ToDouble(tempr.Y) * dpixishu;
                            // The enlarged position is kept in maxTop and maxLeft, separate from
                            // the restored minTop and minLeft.
                            this.maxTop = this.Top;
                            this.maxLeft = this.Left;
                            isMax = true;
                        }
                        if (objState == Navigationbar_state.Simple)
                        {
                            BottomGrid.Visibility = Visibility.Visible;
                            RightMenu.Visibility = Visibility.Hidden;
                            HpBottmGrid.Visibility = Visibility.Hidden;
                            // Both bars are subtracted. For example, H 1040, TopHight 40,
                            // bottomHeight 48 and maxHeight 1080 give toph 40 and bottomh 48, so
                            // the video height is 952.
                            int toph = Convert.ToInt32((TopHight * maxHeight) / 1080f);
                            int bottomh = Convert.ToInt32((bottomHeight * maxHeight) / 1080f);
                            screenVedioHeight = Convert.ToInt32(H - toph - bottomh);
                            ScreenVedioWidth =  Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                            Slogan.Dll.WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(Convert.ToInt32(screenVedioHeight * widthWin / heightWin)/ dpixishu) + tempW, Convert.ToInt32(H/ dpixishu));
                            ContentGrid.Height = Convert.ToInt32(screenVedioHeight);
                            ContentGrid.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                            
                            TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / 1080f);
                            BottomGrid.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080f);

                            ImKeep.Height = Convert.ToInt32(32 * maxHeight / 1080f);
                            ImMin.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImMin.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                            Immax.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            Immax.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImColse.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImColse.Height = Convert.ToInt32(24 * maxHeight / 1080f);

                            ImCastNaBack.Width = Convert.ToInt32(bottomHeight * maxHeight / 1080f);
                            ImCastNaBack.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080f);
                            ImCastNaMain.Width = Convert.ToInt32(bottomHeight * maxHeight / 1080f);
                            ImCastNaMain.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080f);
                            ImCastNaApp.Width = Convert.ToInt32(bottomHeight * maxHeight / 1080f);
                            ImCastNaApp.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080f);

                            wfhtp.Height = Convert.ToInt32(screenVedioHeight) + tempH;
                            wfhtp.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin) + tempW;

                            WinScreen.Height = H;
                            WinScreen.Width = Convert.ToInt32(Convert.ToInt32(screenVedioHeight * widthWin / heightWin));
                            SetWidthHeight(this, this.MinWidth, this.MinHeight);
                            System.Drawing.Rectangle tempr = GetCurrentWindowRect();
                            Top = Convert.ToDouble(tempr.Y) * dpixishu;
                            this.maxTop = this.Top;
                            this.maxLeft = this.Left;
                            isMax = true;
                        }

                    }
                    // This runs after either landscape branch and replaces the region set inside
                    // it with one built from the window's final Width and Height.
                    Slogan.Dll.WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32(this.Height / dpixishu));

                }
                #endregion
                #region 竖屏
                // Portrait video. All side and bottom bars are hidden first, and the sub-branches
                // make visible again only the ones they need.
                if (this.VideoRotation == 1)
                {
                    RightMenu.Visibility = Visibility.Hidden;
                    HpBottmGrid.Visibility = Visibility.Hidden;
                    BottomGrid.Visibility = Visibility.Hidden;
                    if (isMax)
                    {

                        // Restoring brings back the themed backgrounds that the enlarged portrait
                        // layout painted black.
                        ContentGrid.Background = this.FindResource("globalBackground") as Brush;
                        SPGrid.Background = this.FindResource("globalBackground") as Brush;
                        this.Cursor = Cursors.Arrow;
                        Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastMax.png"));
                        //不显示导航栏
                        if (objState == Navigationbar_state.Hide)
                        {
                            RightMenu.Visibility = Visibility.Hidden;
                            HpBottmGrid.Visibility = Visibility.Hidden;
                            BottomGrid.Visibility = Visibility.Hidden;
                            TopGrid.Visibility = Visibility.Visible;
                            TopMenu.Visibility = Visibility.Hidden;
                            // In portrait the width comes first and the height is
                            // width*widthWin/heightWin, the ratio applied the other way round from
                            // landscape. For example, a width of 600 with widthWin 1920 and
                            // heightWin 1080 gives 1066.67, floored to 1066.
                            ScreenVedioWidth = Math.Floor(W * h);
                            screenVedioHeight = Math.Floor(ScreenVedioWidth * widthWin / heightWin);
                            TopGrid.Height = Convert.ToInt32(((double)TopHight * maxHeight) / 1080f);
                            ImKeep.Height = Convert.ToInt32(32 * maxHeight / 1080f);
                            ImMin.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImMin.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                            Immax.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            Immax.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImColse.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImColse.Height = Convert.ToInt32(24 * maxHeight / 1080f);

                            ContentGrid.Width = ScreenVedioWidth;
                            ContentGrid.Height = screenVedioHeight;
                            
                            wfhtp.Width = ScreenVedioWidth + tempW;
                            wfhtp.Height = screenVedioHeight + tempH;
                            WinScreen.Width = ScreenVedioWidth;
                            WinScreen.Height = screenVedioHeight + TopGrid.Height;

                            System.Drawing.Rectangle tmpRect = GetCurrentWindowRect();
                            Top = Convert.ToDouble(tmpRect.Y) * dpixishu + Convert.ToInt32((tmpRect.Height * dpixishu - this.Height) / 2);
                            // Both axes are centred on the monitor. Left uses the video width
                            // rather than the window width.
                            Left = Convert.ToDouble(tmpRect.X) * dpixishu + Convert.ToInt32((tmpRect.Width * dpixishu - ScreenVedioWidth) / 2);
                            SetWidthHeight(this, this.MinWidth, this.MinHeight);
                        }
                        if (objState == Navigationbar_state.Simple)
                        {
                            BottomGrid.Visibility = Visibility.Visible;
                            TopGrid.Visibility = Visibility.Visible;
                            TopMenu.Visibility = Visibility.Hidden;
                            // Collapsed, unlike Hidden, also removes these bars from layout space.
                            RightMenu.Visibility = Visibility.Collapsed;
                            HpBottmGrid.Visibility = Visibility.Collapsed;
                            ScreenVedioWidth = Math.Floor(W * h);
                            screenVedioHeight = Math.Floor(ScreenVedioWidth * widthWin / heightWin);
                            TopGrid.Height = Convert.ToInt32(((double)TopHight * maxHeight) / 1080f);
                            ImKeep.Height = Convert.ToInt32(32 * maxHeight / 1080f);
                            ImMin.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImMin.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                            Immax.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            Immax.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImColse.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                            ImColse.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                            BottomGrid.Height = Convert.ToInt32(((double)bottomHeight * maxHeight) / 1080f);
                            ContentGrid.Width = ScreenVedioWidth;
                            ContentGrid.Height = screenVedioHeight;

                            wfhtp.Width = ScreenVedioWidth + tempW;
                            wfhtp.Height = screenVedioHeight + tempH;
                            WinScreen.Width = ScreenVedioWidth;
                            WinScreen.Height = screenVedioHeight + TopGrid.Height + BottomGrid.Height;

                            System.Drawing.Rectangle tmpRect = GetCurrentWindowRect();
                            Top = Convert.ToDouble(tmpRect.Y) * dpixishu + Convert.ToInt32((tmpRect.Height * dpixishu - this.Height) / 2);
                            Left = Convert.ToDouble(tmpRect.X) * dpixishu + Convert.ToInt32((tmpRect.Width * dpixishu - ScreenVedioWidth) / 2);
                            SetWidthHeight(this, this.MinWidth, this.MinHeight);
                        }
                        // Unlike the landscape path, isMax is cleared here for any objState, not
                        // only Hide or Simple.
                        isMax = false;
                        Slogan.Dll.WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width/ dpixishu) + tempW, Convert.ToInt32(this.Height/ dpixishu));
                    }
                    else
                    {
                        // Enlarged portrait fills the whole screen on black. The visible title bar
                        // is removed and its copy, TopMenu, is prepared but left hidden.
                        TopMenuInImmax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastBack.png"));
                        WinScreen.Background = Brushes.Black;
                        GridMain.Background = Brushes.Black;
                        SPGrid.Background = Brushes.Black;
                        ContentGrid.Background = Brushes.Black;
                        wfhtp.Background = Brushes.Black;

                        // A zero height for the top bar lets the video area start at the top of
                        // the window.
                        TopGrid.Height = 0;
                        BottomGrid.Visibility = Visibility.Hidden;
                        TopGrid.Visibility = Visibility.Hidden;
                        TopMenu.Width = maxWidth;
                        TopMenu.Height = Convert.ToInt32(((double)TopHight * maxHeight) / 1080f);
                        TopMenu.Visibility = Visibility.Hidden;
                        TopMenuInImKeep.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                        TopMenuInImKeep.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                        TopMenuInImMin.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                        TopMenuInImMin.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                        TopMenuInImmax.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                        TopMenuInImmax.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                        TopMenuInImColse.Width = Convert.ToInt32(24 * maxHeight / 1080f);
                        TopMenuInImColse.Height = Convert.ToInt32(24 * maxHeight / 1080f);
                        // TopMenu's icon and app name are copied from the window and the main
                        // title text.
                        TopMenuInImKeep.Source = this.Icon;
                        TopMenuInTxtAppName.Text = TxtAppName.Text;

                        // The side bars are 64 design units wide, scaled, and span the full
                        // height. Their icons are 48 units, scaled.
                        HpBottmGrid.Width = Convert.ToInt32(64 * maxHeight / 1080f);
                        HpBottmGrid.Height = maxHeight;
                        RightMenu.Width = Convert.ToInt32(64 * maxHeight / 1080f);
                        RightMenu.Height = maxHeight;
                        HpImCastNaBack.Width = Convert.ToInt32(48 * maxHeight / 1080f);
                        HpImCastNaBack.Height = Convert.ToInt32(48 * maxHeight / 1080f);
                        HpImCastNaMain.Width = Convert.ToInt32(48 * maxHeight / 1080f);
                        HpImCastNaMain.Height = Convert.ToInt32(48 * maxHeight / 1080f);
                        HpImCastNaApp.Width = Convert.ToInt32(48 * maxHeight / 1080f);
                        HpImCastNaApp.Height = Convert.ToInt32(48 * maxHeight / 1080f);


                        // The fit is chosen from the current video aspect against W/H. For
                        // example, a 600 by 1066 video (0.56) against 1920 by 1040 (1.85) takes
                        // the else branch: height becomes maxHeight, and with maxHeight 1080 the
                        // width is 1080*1080/1920 = 607.5, rounded to 608.
                        if ((ScreenVedioWidth / screenVedioHeight) > (W / H))
                        {
                            ScreenVedioWidth = maxWidth;
                            // Both branches keep the same height-to-width ratio of
                            // widthWin/heightWin that the restored portrait layout uses.
                            screenVedioHeight = Convert.ToInt32(maxWidth * widthWin / heightWin);
                        }
                        else
                        {
                            screenVedioHeight = maxHeight;
                            ScreenVedioWidth = Convert.ToInt32(screenVedioHeight * heightWin / widthWin);
                        }
                        ContentGrid.Width = ScreenVedioWidth;
                        ContentGrid.Height = screenVedioHeight;

                        // In full screen the hosted control gets no tempW or tempH padding.
                        wfhtp.Width = ScreenVedioWidth;
                        wfhtp.Height = screenVedioHeight;
                        WinScreen.Width = maxWidth;
                        WinScreen.Height = maxHeight;
                        // The window is pinned to the origin and made Topmost. This branch does
                        // not reset the region.
                        Top = 0d;
                        Left = 0d;
                        Topmost = true;
                        isMax = true;

                    }
                }
                #endregion
                //这里刷新一次大小
                if (this.WindowState != WindowState.Minimized) PortraitWindow_LocationChanged(this, new EventArgs());
                // Forces a layout pass so that the new sizes take effect before the player is told
                // about them.
                this.UpdateLayout();
                // When the stream is up, the player gets the video size divided by dpixishu, the
                // same conversion the region uses.
                if( StreamIsOK)CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth/ dpixishu), Convert.ToInt32(screenVedioHeight/ dpixishu), 1, 1);
                // Restarts the auto-hide that was stopped at the start.
                SetAutoHide();
                // Broadcasts through the MvvmLight messenger to any registered recipients that the
                // sub window's size changed.
                Messenger.Default.Send(new ResetSubSizeMessage());
            }
        }
        /// <summary>
        /// Maximize button release. The layout switch runs only when the press began on this
        /// element.
        /// </summary>
        private void Grid_MouseLeftButtonUp_2(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender))
            {
                SetMaxEvent();
            }
        }
        #endregion
        #region MyRegion
        /// <summary>
        /// Marks the press on the close button.
        /// </summary>
        private void ImColse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }
        private void Grid_MouseLeftButtonUp_3(object sender, MouseButtonEventArgs e)
        {
            // Without the animation object the close click does nothing. The safe mask for this
            // display is hidden before the close animation starts, and CloseSubWindow runs once the animation
            // completes.
            if (animationForPortraitWindow != null)
            {
                // Auto-hide is stopped so that it does not run while the close animation plays.
                StopAutoHide();
                Messenger.Default.Send(new HideSafeMaskMessage() { DisplayId = CurrentDisplayId });
                // CloseSubWindow is passed as the completion callback of the animation.
                this.animationForPortraitWindow.CloseWithAnimation(() => this.CloseSubWindow());
            }
        }
        /// <summary>
        /// Sends the close command and closes the cast without blocking the caller, returning as
        /// soon as the worker thread starts. CallBack may be null.
        /// </summary>
        public void CloseWithSendCmd(Action CallBack)
        {
            Thread closeThread = new Thread(() =>
            {
                DataReportHelper.ReportH005();
                this.isclose = true;
                // The command body is the current display id as text, and the command is wrapped
                // in a cmd message from the pc role.
                CmdDevData mySend = new CmdDevData();
                mySend.cmd_body = CurrentDisplayId.ToString();
                mySend.cmd_type = "close_mirage_window";
                CmdDataJson value = new CmdDataJson();
                value.msg_type = "cmd";
                value.msg_body = mySend;
                value.src_role = "pc";
                value.category = "synergy";
                value.timestamp = LANBETECMethod.GetTimeStamp();
                string json = JsonHelper.SerializeObject(value);
                log.Info("close_mirage_window" + json + "   " + AppName);
                // The length passed is the string's character count, followed by the argument 1.
                LoadDll.GetInstance().WebSocketSendMessage(json, json.Length, 1);
                // This flag is set after the command is sent and before CloseCast runs.
                IsCloseAnimateWindow = true;
                // Dispatcher.Invoke is synchronous, so the worker waits until CloseCast has
                // finished on the UI thread before it moves on.
                this.Dispatcher.Invoke(() =>
                {
                    CloseCast();
                });
                if (CallBack != null)
                {
                    // The callback runs on this background thread, not on the UI thread, so any UI
                    // work inside it has to be marshalled by the callback itself.
                    CallBack();
                }
            });
            // As a background thread, it does not keep the process alive if the application exits
            // first.
            closeThread.IsBackground = true;
            closeThread.Start();
        }
        #endregion
        /// <summary>
        /// A click on the video area resets both hide timers and passes the click position,
        /// relative to ContentGrid, to ViewMouseLeftButtonDown.
        /// </summary>
        private void ContentGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ResetHideTimer(false);
            this.ResetTopHideTimer(false);
            this.ViewMouseLeftButtonDown(e.GetPosition(ContentGrid));
        }
    }
}
