/*
 * Switches the portrait window between its smaller and enlarged layouts, and handles the title-bar
 * and content clicks that trigger the switch, close the window or reset the hide timer.
 * SetMaxEvent does the main work under lockUIObj. It stops auto-hide and picks a layout from
 * VideoRotation (0 or 1), the isMax flag and objState (Not_H or H). It then sizes the grids,
 * buttons and VB from screen metrics scaled by maxHeight / defaultW, reshapes the window region
 * and moves the window. Finally it passes the video size to CurrentObj.ffplay_change and re-arms
 * auto-hide. Messages are broadcast so other windows can follow the new size, and resizeW is moved
 * onto the window.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Microsoft.Win32;
using CefSharp;
using CefSharp.Wpf;
using Slogan.Dll;
using Slogan.Entity;
using Slogan.Entity.Message;
using Slogan.View.GlobalArrange;

namespace Slogan.View
{
    public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// 大小按钮点击事件，大小窗体切换
        /// </summary>
        private void SetMaxEvent()
        {
            // MainuMaxChange is set before the lock is taken, so it becomes true on every call
            // whichever branch runs later; nothing in this method clears it again.
            MainuMaxChange = true;

            // The report call runs once per toggle, outside lockUIObj and before any layout value
            // changes.
            DataReportHelper.ReportH007();

            // Every layout write, the ffplay_change call and the UpdateTransWindowMessage send
            // happen while lockUIObj is held. ResetSubSizeMessage and the resizeW update run only
            // after the lock is released.
            lock (lockUIObj)
            {
                // StopAutoHide here pairs with SetAutoHide near the end of the lock block, so the
                // whole resize runs with auto-hide stopped.
                StopAutoHide();

                // Rotation 0 is handled here and rotation 1 in the next block. Both are plain ifs,
                // so any other VideoRotation value changes no sizes but still reaches
                // UpdateLayout, ffplay_change and SetAutoHide below.
                if (VideoRotation == 0)
                {
                    // Both grids are reset to the globalBackground resource in either direction
                    // for rotation 0. Only the rotation 1 enlarge branch paints them black
                    // instead.
                    ContentGrid.Background = FindResource("globalBackground") as Brush;
                    SPGrid.Background = FindResource("globalBackground") as Brush;
                    // For rotation 0, wfhtp takes widthWin by heightWin as they are; the rotation
                    // 1 block swaps the two.
                    wfhtp.Width = widthWin;
                    wfhtp.Height = heightWin;
                    // When isMax is true the enlarged layout is showing, so this branch shrinks
                    // the window and ends with isMax false; the else branch enlarges it and ends
                    // with isMax true. If objState is neither Not_H nor H, neither inner block
                    // runs and isMax keeps its value, so only the button image changes.
                    if (isMax)
                    {
                        // CastMax is the image shown while the window sits in its smaller layout;
                        // CastBack is shown while it is enlarged.
                        Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastMax.png"));

                        // Not_H keeps only the top bar: the bottom bar, RightMenu and HpBottmGrid
                        // are collapsed, and only the top bar height counts toward the region and
                        // WinScreen.
                        if (objState == Navigationbar_state.Not_H)
                        {
                            //初始化尺寸
                            BottomGrid.Visibility = Visibility.Collapsed;
                            RightMenu.Visibility = Visibility.Collapsed;
                            HpBottmGrid.Visibility = Visibility.Collapsed;

                            // The video height is H * s rounded down, and the width keeps the
                            // widthWin:heightWin ratio. For example, H = 1080, s = 0.5, widthWin =
                            // 1080 and heightWin = 1920 give a height of 540 and a width of
                            // Floor(540 * 1080 / 1920) = 303.
                            screenVedioHeight = Math.Floor(H * s);
                            screenVedioWidth = Math.Floor(screenVedioHeight * widthWin / heightWin);

                            // All chrome sizes are scaled by maxHeight / defaultW. With TopHight
                            // 40 and maxHeight equal to defaultW, the bar stays 40; with maxHeight
                            // twice defaultW, it becomes 80.
                            TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);
                            // The region width is the video width divided by dpixishu plus tempW.
                            // The region height is the video plus the scaled top bar, converted to
                            // an int first and then divided by dpixishu.
                            WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(screenVedioWidth / dpixishu) + tempW, Convert.ToInt32(Convert.ToInt32(screenVedioHeight + TopHight * maxHeight / defaultW) / dpixishu));

                            ContentGrid.Width = screenVedioWidth;
                            ContentGrid.Height = screenVedioHeight;

                            // The title-bar icons are all 24 units scaled by the same factor;
                            // ImKeep only has its height set, in this and every other branch.
                            ImKeep.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                            ImMin.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                            ImMin.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                            Immax.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                            Immax.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                            ImColse.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                            ImColse.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                            NewWinButton.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                            NewWinButton.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                            // With ConstDefine.IsHighOpen, VB gets one extra unit of width and two
                            // of height on top of tempW and tempH; without it, only tempW and
                            // tempH are added.
                            if (ConstDefine.IsHighOpen)
                            {
                                VB.Width = screenVedioWidth + tempW + 1;
                                VB.Height = screenVedioHeight + tempH + 2;
                            }
                            else
                            {
                                VB.Width = screenVedioWidth + tempW;
                                VB.Height = screenVedioHeight + tempH;
                            }

                            // Top centres the window vertically in the GetCurrentWindowRect
                            // rectangle, whose values are multiplied by dpixishu. For example, Y
                            // 0, Height 1080, dpixishu 1 and a window Height of 600 give Top 240.
                            // Height is read before SetWidthHeight runs below, and Left is not
                            // changed.
                            System.Drawing.Rectangle bounds = GetCurrentWindowRect();
                            Top = Convert.ToDouble(bounds.Y) * dpixishu + Convert.ToInt32(((bounds.Height * dpixishu) - Height) / 2);
                            // The resulting position is kept in minTop and minLeft; the enlarge
                            // branches store theirs in maxTop and maxLeft instead.
                            minTop = Top;
                            minLeft = Left;

                            // WinScreen is the video area plus the scaled top bar, matching the
                            // height used for the window region above.
                            WinScreen.Width = screenVedioWidth;
                            WinScreen.Height = screenVedioHeight + TopGrid.Height;

                            // SetWidthHeight is called with the window's MinWidth and MinHeight in
                            // every rotation 0 branch and in both rotation 1 shrink branches, but
                            // not in the rotation 1 enlarge branches.
                            SetWidthHeight(this, MinWidth, MinHeight);
                            isMax = false;
                        }

                        // This is a separate if, but Not_H above leaves objState unchanged, so at
                        // most one of the two blocks runs. In H the bottom bar is shown, and its
                        // scaled height is added to both the window region and WinScreen.
                        if (objState == Navigationbar_state.H)
                        {
                            BottomGrid.Visibility = Visibility.Visible;
                            RightMenu.Visibility = Visibility.Collapsed;
                            HpBottmGrid.Visibility = Visibility.Collapsed;

                            screenVedioHeight = Math.Floor(H * s);
                            screenVedioWidth = Math.Floor(screenVedioHeight * widthWin / heightWin);

                            TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);
                            BottomGrid.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);

                            WindowUIHelper.SetFormRoundRectRgn(this, radius,
                                Convert.ToInt32(screenVedioWidth / dpixishu) + tempW,
                                Convert.ToInt32(Convert.ToInt32(screenVedioHeight + BottomGrid.Height + TopGrid.Height) / dpixishu));

                            ImKeep.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                            ImMin.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                            ImMin.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                            Immax.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                            Immax.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                            ImColse.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                            ImColse.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                            NewWinButton.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                            NewWinButton.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                            // The three bottom-bar icons are square, with a side of bottomHeight
                            // scaled by the same maxHeight / defaultW factor as the bar itself.
                            ImCastNaBack.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                            ImCastNaBack.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);

                            ImCastNaMain.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                            ImCastNaMain.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);

                            ImCastNaApp.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                            ImCastNaApp.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);

                            ContentGrid.Width = screenVedioWidth;
                            ContentGrid.Height = screenVedioHeight;

                            if (ConstDefine.IsHighOpen)
                            {
                                VB.Width = screenVedioWidth + tempW + 1;
                                VB.Height = screenVedioHeight + tempH + 2;
                            }
                            else
                            {
                                VB.Width = screenVedioWidth + tempW;
                                VB.Height = screenVedioHeight + tempH;
                            }

                            System.Drawing.Rectangle bounds = GetCurrentWindowRect();
                            Top = Convert.ToDouble(bounds.Y) * dpixishu + Convert.ToInt32(((bounds.Height * dpixishu) - Height) / 2);
                            minTop = Top;
                            minLeft = Left;

                            WinScreen.Width = screenVedioWidth;
                            WinScreen.Height = screenVedioHeight + BottomGrid.Height + TopGrid.Height;

                            SetWidthHeight(this, MinWidth, MinHeight);
                            // Only this branch calls UpdateLayout before isMax changes; a common
                            // UpdateLayout also runs after both rotation blocks.
                            this.UpdateLayout();
                            isMax = false;
                        }
                    }
                    else
                    {
                        // This branch enlarges the window. The video height fills what H leaves
                        // after the bars, so the window's height comes from H rather than from s.
                        Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastBack.png"));
                        if (objState == Navigationbar_state.Not_H)
                        {
                            BottomGrid.Visibility = Visibility.Collapsed;
                            RightMenu.Visibility = Visibility.Collapsed;
                            HpBottmGrid.Visibility = Visibility.Collapsed;

                            // The enlarged height is H minus the scaled top bar, and the width
                            // follows the ratio. For example, H 1080, TopHight 40 at scale 1,
                            // widthWin 1080 and heightWin 1920 give a height of 1040 and a width
                            // of 1040 * 1080 / 1920 = 585.
                            screenVedioHeight = Convert.ToInt32(H - TopHight * maxHeight / defaultW);
                            screenVedioWidth = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);

                            ContentGrid.Height = Convert.ToInt32(screenVedioHeight);
                            ContentGrid.Width = Convert.ToInt32((screenVedioHeight * widthWin) / heightWin);

                            // The region width is the ratio width divided by dpixishu plus tempW,
                            // and the region height is the full H divided by dpixishu.
                            WindowUIHelper.SetFormRoundRectRgn(this, radius,
                                Convert.ToInt32(Convert.ToInt32((screenVedioHeight * widthWin) / heightWin) / dpixishu) + tempW,
                                Convert.ToInt32(H / dpixishu));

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


                            // In the enlarged rotation 0 layouts, VB gets only tempW and tempH;
                            // the IsHighOpen padding is not applied here.
                            VB.Height = Convert.ToInt32(screenVedioHeight) + tempH;
                            VB.Width = Convert.ToInt32((screenVedioHeight * widthWin) / heightWin) + tempW;

                            // WinScreen takes the full H, unlike the shrink branches, which add
                            // bar heights to the video height.
                            WinScreen.Height = H;
                            WinScreen.Width = Convert.ToInt32((screenVedioHeight * widthWin) / heightWin);

                            SetWidthHeight(this, MinWidth, MinHeight);

                            // Top snaps to the top of the current window rectangle and Left is
                            // left as it is; both are recorded in maxTop and maxLeft.
                            System.Drawing.Rectangle bounds = GetCurrentWindowRect();
                            Top = Convert.ToDouble(bounds.Y) * dpixishu;
                            maxTop = Top;
                            maxLeft = Left;
                            isMax = true;
                        }
                        if (objState == Navigationbar_state.H)
                        {
                            BottomGrid.Visibility = Visibility.Visible;
                            RightMenu.Visibility = Visibility.Collapsed;
                            HpBottmGrid.Visibility = Visibility.Collapsed;

                            // TopHeight and BottomHeight are the scaled bar heights, and the video
                            // gets what remains of H. For example, H 1080 with bars of 40 and 64
                            // at scale 1 leaves 976.
                            int TopHeight = Convert.ToInt32(TopHight * maxHeight / defaultW);
                            int BottomHeight = Convert.ToInt32(bottomHeight * maxHeight / defaultW);

                            screenVedioHeight = Convert.ToInt32(H - TopHeight - BottomHeight);
                            screenVedioWidth = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);

                            WindowUIHelper.SetFormRoundRectRgn(this, radius,
                                    Convert.ToInt32(Convert.ToInt32((screenVedioHeight * widthWin) / heightWin) / dpixishu) + tempW,
                                    Convert.ToInt32(H / dpixishu));


                            ContentGrid.Height = Convert.ToInt32(screenVedioHeight);
                            ContentGrid.Width = Convert.ToInt32((screenVedioHeight * widthWin) / heightWin);

                            TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);
                            BottomGrid.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);

                            ImKeep.Height = Convert.ToInt32(24 * maxHeight / defaultW);
                            ImMin.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                            ImMin.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                            Immax.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                            Immax.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                            ImColse.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                            ImColse.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                            NewWinButton.Width = Convert.ToInt32(24 * maxHeight / defaultW);
                            NewWinButton.Height = Convert.ToInt32(24 * maxHeight / defaultW);

                            ImCastNaBack.Width = Convert.ToInt32((bottomHeight * maxHeight / defaultW));
                            ImCastNaBack.Height = Convert.ToInt32((bottomHeight * maxHeight / defaultW));

                            ImCastNaMain.Width = Convert.ToInt32((bottomHeight * maxHeight / defaultW));
                            ImCastNaMain.Height = Convert.ToInt32((bottomHeight * maxHeight / defaultW));

                            ImCastNaApp.Width = Convert.ToInt32((bottomHeight * maxHeight / defaultW));
                            ImCastNaApp.Height = Convert.ToInt32((bottomHeight * maxHeight / defaultW));

                            VB.Height = Convert.ToInt32(screenVedioHeight) + tempH;
                            VB.Width = Convert.ToInt32((screenVedioHeight * widthWin) / heightWin) + tempW;

                            WinScreen.Height = H;
                            WinScreen.Width = Convert.ToInt32((screenVedioHeight * widthWin) / heightWin);

                            SetWidthHeight(this, MinWidth, MinHeight);

                            System.Drawing.Rectangle bounds = GetCurrentWindowRect();
                            Top = Convert.ToDouble(bounds.Y) * dpixishu;
                            maxTop = Top;
                            maxLeft = Left;

                            isMax = true;
                        }
                    }

                    // After either rotation 0 branch, the region is set again using the window's
                    // Width and Height as they stand after SetWidthHeight. The radius is the same
                    // as in the branch calls.
                    WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(Width / dpixishu) + tempW, Convert.ToInt32(Height / dpixishu));
                }
                // Rotation 1 swaps widthWin and heightWin for wfhtp and collapses all three side
                // bars first; the branches below re-show only what they need.
                if (VideoRotation == 1)
                {
                    wfhtp.Width = heightWin;
                    wfhtp.Height = widthWin;

                    RightMenu.Visibility = Visibility.Collapsed;
                    HpBottmGrid.Visibility = Visibility.Collapsed;
                    BottomGrid.Visibility = Visibility.Collapsed;

                    // This branch shrinks the window for rotation 1 and restores the
                    // globalBackground brushes that the enlarge branch replaces with black.
                    if (isMax)
                    {
                        ContentGrid.Background = FindResource("globalBackground") as Brush;
                        SPGrid.Background = FindResource("globalBackground") as Brush;

                        Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastMax.png"));

                        if (objState == Navigationbar_state.Not_H)
                        {
                            RightMenu.Visibility = Visibility.Collapsed;
                            HpBottmGrid.Visibility = Visibility.Collapsed;
                            BottomGrid.Visibility = Visibility.Collapsed;
                            // TopGrid is made visible again because the rotation 1 enlarge branch
                            // collapses it.
                            TopGrid.Visibility = Visibility.Visible;

                            // Rotation 1 derives the width first, as W * h, and then the height
                            // through widthWin / heightWin. For example, W 1920 and h 0.3 give
                            // 576, and with widthWin 1080 and heightWin 1920 the height is 324.
                            screenVedioWidth = Convert.ToInt32(W * h);
                            screenVedioHeight = Convert.ToInt32(screenVedioWidth * widthWin / heightWin);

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

                            ContentGrid.Width = screenVedioWidth;
                            ContentGrid.Height = screenVedioHeight;

                            if (ConstDefine.IsHighOpen)
                            {
                                VB.Width = screenVedioWidth + tempW + 1;
                                VB.Height = screenVedioHeight + tempH + 2;

                            }
                            else
                            {
                                VB.Width = screenVedioWidth + tempW;
                                VB.Height = screenVedioHeight + tempH;
                            }

                            WinScreen.Width = screenVedioWidth;
                            WinScreen.Height = screenVedioHeight + TopGrid.Height;

                            System.Drawing.Rectangle bounds = GetCurrentWindowRect();
                            // The window is centred on both axes: vertically using its Height
                            // before SetWidthHeight, and horizontally using the video width. For
                            // example, X 0, Width 1920, dpixishu 1 and width 576 give Left 672.
                            Top = Convert.ToDouble(bounds.Y) * dpixishu + Convert.ToInt32(((bounds.Height * dpixishu) - this.Height) / 2);
                            Left = Convert.ToDouble(bounds.X) * dpixishu + Convert.ToInt32(((bounds.Width * dpixishu) - screenVedioWidth) / 2);

                            SetWidthHeight(this, this.MinWidth, this.MinHeight);
                        }

                        if (objState == Navigationbar_state.H)
                        {
                            // In H the bottom bar is shown only when IsHighOpen. RightMenu and
                            // HpBottmGrid are sized below but stay collapsed from the start of
                            // this rotation block.
                            if (ConstDefine.IsHighOpen) BottomGrid.Visibility = Visibility.Visible;
                            else BottomGrid.Visibility = Visibility.Collapsed;

                            TopGrid.Visibility = Visibility.Visible;

                            screenVedioWidth = Convert.ToInt32(W * h);
                            screenVedioHeight = Convert.ToInt32(screenVedioWidth * widthWin / heightWin);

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

                            // Both side strips are bottomHeight wide, scaled by the same factor,
                            // and as tall as the video height computed with the same ratio
                            // expression.
                            HpBottmGrid.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                            HpBottmGrid.Height = Convert.ToInt32(screenVedioWidth * widthWin / heightWin);

                            RightMenu.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                            RightMenu.Height = Convert.ToInt32(screenVedioWidth * widthWin / heightWin);

                            // The side-strip icons use a scaled side of 48, in both the shrink and
                            // enlarge branches.
                            HpImCastNaBack.Width = Convert.ToInt32(48 * maxHeight / defaultW);
                            HpImCastNaBack.Height = Convert.ToInt32(48 * maxHeight / defaultW);

                            HpImCastNaMain.Width = Convert.ToInt32(48 * maxHeight / defaultW);
                            HpImCastNaMain.Height = Convert.ToInt32(48 * maxHeight / defaultW);

                            HpImCastNaApp.Width = Convert.ToInt32(48 * maxHeight / defaultW);
                            HpImCastNaApp.Height = Convert.ToInt32(48 * maxHeight / defaultW);

                            ContentGrid.Width = screenVedioWidth;
                            ContentGrid.Height = screenVedioHeight;

                            if (ConstDefine.IsHighOpen)
                            {
                                VB.Width = screenVedioWidth + tempW + 1;
                                VB.Height = screenVedioHeight + tempH + 2;
                            }
                            else
                            {
                                VB.Width = screenVedioWidth + tempW;
                                VB.Height = screenVedioHeight + tempH;
                            }

                            WinScreen.Width = screenVedioWidth;
                            WinScreen.Height = screenVedioHeight + TopGrid.Height;

                            System.Drawing.Rectangle bounds = GetCurrentWindowRect();
                            Top = Convert.ToDouble(bounds.Y) * dpixishu + Convert.ToInt32(((bounds.Height * dpixishu) - this.Height) / 2);
                            Left = Convert.ToDouble(bounds.X) * dpixishu + Convert.ToInt32(((bounds.Width * dpixishu) - screenVedioWidth) / 2);

                            SetWidthHeight(this, this.MinWidth, this.MinHeight);
                        }

                        // isMax is cleared after both state blocks, so for rotation 1 it flips
                        // even when objState matches neither of them.
                        isMax = false;
                        // The region uses the normal radius and the window's current Width and
                        // Height.
                        WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(Width / dpixishu) + tempW, Convert.ToInt32(Height / dpixishu));
                    }
                    else
                    {
                        // This branch enlarges the window for rotation 1 and paints every layer
                        // black, so any area not covered by the video shows black instead of the
                        // global background.
                        Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastBack.png"));

                        WinScreen.Background = Brushes.Black;
                        GridMain.Background = Brushes.Black;
                        SPGrid.Background = Brushes.Black;
                        ContentGrid.Background = Brushes.Black;
                        wfhtp.Background = Brushes.Black;

                        if (objState == Navigationbar_state.Not_H)
                        {
                            RightMenu.Visibility = Visibility.Collapsed;
                            HpBottmGrid.Visibility = Visibility.Collapsed;
                            BottomGrid.Visibility = Visibility.Collapsed;
                            // TopGrid is collapsed here, so the video can take the full height.
                            // Its scaled height is still assigned, as in every other branch.
                            TopGrid.Visibility = Visibility.Collapsed;

                            // The width is maxWidth itself and the height follows the ratio. For
                            // example, maxWidth 1920 with widthWin 1080 and heightWin 1920 gives a
                            // height of 1080.
                            screenVedioWidth = maxWidth;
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

                            ContentGrid.Width = screenVedioWidth;
                            ContentGrid.Height = screenVedioHeight;

                            // VB matches the video exactly, with no tempW, tempH or IsHighOpen
                            // padding.
                            VB.Width = screenVedioWidth;
                            VB.Height = screenVedioHeight;

                            WinScreen.Width = screenVedioWidth;
                            // WinScreen is maxHeight tall, while the video height comes from the
                            // ratio.
                            WinScreen.Height = maxHeight;

                            System.Drawing.Rectangle bounds = GetCurrentWindowRect();
                            // Top goes to the top of the rectangle and Left centres the video
                            // width. Unlike rotation 0, neither value is stored in maxTop or
                            // maxLeft.
                            Top = Convert.ToDouble(bounds.Y) * dpixishu;
                            Left = Convert.ToDouble(bounds.X * dpixishu) + Convert.ToInt32(((bounds.Width * dpixishu) - screenVedioWidth) / 2);
                        }
                        if (objState == Navigationbar_state.H)
                        {
                            // As in the shrink branch, the bottom bar depends on IsHighOpen, and
                            // the side strips stay collapsed while being sized.
                            if (ConstDefine.IsHighOpen) BottomGrid.Visibility = Visibility.Visible;
                            else BottomGrid.Visibility = Visibility.Collapsed;
                            TopGrid.Visibility = Visibility.Collapsed;

                            screenVedioWidth = maxWidth;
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

                            // Here the side strips use a fixed 64 scaled by maxHeight / defaultW,
                            // where the shrink branch uses bottomHeight, and their height follows
                            // the maxWidth ratio.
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

                            ContentGrid.Width = screenVedioWidth;
                            ContentGrid.Height = screenVedioHeight;

                            VB.Width = screenVedioWidth;
                            VB.Height = screenVedioHeight;

                            WinScreen.Width = screenVedioWidth;
                            WinScreen.Height = maxHeight;

                            System.Drawing.Rectangle bounds = GetCurrentWindowRect();
                            Top = Convert.ToDouble(bounds.Y) * dpixishu;
                            Left = Convert.ToDouble(bounds.X * dpixishu) + Convert.ToInt32(((bounds.Width * dpixishu) - screenVedioWidth) / 2);
                        }

                        // isMax is set after both state blocks, whatever objState is. The region
                        // is built with a radius of 0 instead of radius, and 2 is added to Height
                        // before dividing by dpixishu.
                        isMax = true;
                        WindowUIHelper.SetFormRoundRectRgn(this, 0, Convert.ToInt32(Width / dpixishu) + tempW, Convert.ToInt32((Height + 2) / dpixishu));
                    }
                }

                // Layout is updated once here for every branch, before the player receives the new
                // size.
                this.UpdateLayout();
                // The else belongs to the inner if, so both ffplay_change calls depend on
                // StreamIsOK. Rotation 1 passes heightWin and widthWin swapped, in line with the
                // swapped wfhtp size.
                if (StreamIsOK) if (VideoRotation == 1) CurrentObj.ffplay_change(heightWin, widthWin, 1, 1); else CurrentObj.ffplay_change(widthWin, heightWin, 1, 1);

                // Auto-hide is re-armed only after layout and the player update, still inside the
                // lock.
                SetAutoHide();

                //通知安全窗口 位置改变
                Messenger.Default.Send<UpdateTransWindowMessage>(new UpdateTransWindowMessage());
            }

            // The resize message is sent after lockUIObj is released, once per toggle, whichever
            // branch ran.
            Messenger.Default.Send<ResetSubSizeMessage>(new ResetSubSizeMessage());

            // resizeW is moved to this window's Left and Top, ResetResizeWindow runs, and then it
            // takes the window's ActualWidth and ActualHeight. Any exception from these steps is
            // swallowed, so the toggle still counts as complete.
            try
            {
                if (resizeW != null)
                {
                    resizeW.Left = this.Left;
                    resizeW.Top = this.Top;
                    ResetResizeWindow();
                    resizeW.Width = this.ActualWidth;
                    resizeW.Height = this.ActualHeight;
                }
            }
            catch { }

        }

        /// <summary>
        /// Releasing the mouse over the maximize control runs SetMaxEvent only when
        /// IsDownKey(sender) returns true.
        /// </summary>
        private void Grid_MouseLeftButtonUp_2(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender))
            {
                SetMaxEvent();
            }
        }

        /// <summary>
        /// A press on the close control tags sender through SetDownEventTag and sends
        /// CloseFailedProcessViewMessage at once, before any release.
        /// </summary>
        private void ImColse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
            Messenger.Default.Send<CloseFailedProcessViewMessage>(new CloseFailedProcessViewMessage());
        }

        /// <summary>
        /// The close runs only when animationForPortraitWindow is set, and this handler does not
        /// check IsDownKey; without the animation object, the release does nothing.
        /// </summary>
        private void Grid_MouseLeftButtonUp_3(object sender, MouseButtonEventArgs e)//关闭视频窗口
        {
            if (animationForPortraitWindow != null)
            {
                // Auto-hide is stopped and the toast and safe mask for CurrentDisplayId are
                // dismissed before the close animation starts. CloseCastToIcon is passed to
                // CloseWithAnimation as its callback.
                StopAutoHide();

                Messenger.Default.Send<CloseToastMessage>(new CloseToastMessage());
                Messenger.Default.Send<HideSafeMaskMessage>(new HideSafeMaskMessage() { DisplayId = CurrentDisplayId });
                animationForPortraitWindow.CloseWithAnimation(() => CloseCastToIcon());
            }
        }

        /// <summary>
        /// A press on the content resets the hide timer with false. It then passes the cursor
        /// position relative to ContentGrid, not to the window, to ViewMouseLeftButtonDown.
        /// </summary>
        private void ContentGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ResetHideTimer(false);

            ViewMouseLeftButtonDown(e.GetPosition(this.ContentGrid));
        }

    }

}
