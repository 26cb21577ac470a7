/*
 * Reacts to the video player's orientation and resolution callbacks for the cast window, and
 * handles dragging it by its top strip. ShowGetRotationMessage stores the rotation, then queues
 * the rest of the work on the UI dispatcher. That work detaches and closes an EffectOwnerWindow
 * owner, resizes the video area, bars and icons for rotation 0 or 1, and for normal or maximized
 * layout with a top or bottom navigation bar. It then repositions the window and creates a new
 * EffectOwnerWindow as owner. Each resize is framed by ffplay_change calls whose last argument is
 * 0 before and 1 after. Window_MouseMove drags the window, saves the new position into the max or
 * min slots that the maximized layout reads back, and reveals the overlay menus of the portrait
 * full-screen layout.
 */
using Commonlib;
using log4net;

using Slogan.Dll;

using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Drawing;
using System.Windows.Interop;
using System.Management;
using System.Diagnostics;
using System.Windows.Media.Effects;

using Application = System.Windows.Application;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using CornerRadius = System.Windows.CornerRadius;
using Cursors = System.Windows.Input.Cursors;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using Image = System.Windows.Controls.Image;
using ImageSource = System.Windows.Media.ImageSource;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Key = System.Windows.Input.Key;
using MessageBox = System.Windows.MessageBox;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Slogan.View.GlobalArrange;

namespace Slogan.View
{
    /// <summary>
    /// SubPortraitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SubPortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// 处理视频方向（回调函数）
        /// </summary>
        /// <param name="obj"></param>
        public void ShowGetRotationMessage(Slogan.Entity.Message.GetRotationMessage obj)
        {
            // Stored on the calling thread before dispatch. The queued delegate reads the field
            // when it runs, so a newer message that arrives first decides which layout is built.
            VideoRotation = obj.rotation;
            log.Info("VideoRotation:" + VideoRotation);
            // BeginInvoke only queues the work, so this method returns before any layout change
            // has happened.
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                // In WPF, closing an owner also closes the windows it owns. Owner is therefore
                // cleared first, so closing the effect window leaves this window open. A fresh
                // effect owner is created near the end of this delegate.
                if (Owner is EffectOwnerWindow eo)
                {
                    Owner = null;
                    eo.Close();
                    effectOwner = null;
                }
                hideType = 0;
                this.Cursor = Cursors.Arrow;
                // All layout below runs while lockUIObj is held, so any other code that takes this
                // lock waits until the new layout is fully applied.
                lock (lockUIObj)
                {
                    // Stays true during the change. A background thread started near the end of
                    // this delegate resets it to false about one second later.
                    AutoSizeChange = true;
                    //横屏
                    if (VideoRotation == 0)
                    {
                        // Restores the themed background from the "globalBackground" resource,
                        // replacing the black backgrounds set by the portrait full-screen branch.
                        // FindResource throws if that key cannot be found.
                        ContentGrid.Background = FindResource("globalBackground") as Brush;
                        SPGrid.Background = FindResource("globalBackground") as Brush;
                        if (!isMax)
                        {
                            // Records the centre of the current window before any resize, so the
                            // resized window can be centred on the same point.
                            double LocationX = Left + this.ActualWidth / 2;
                            double LocationY = Top + this.ActualHeight / 2;

                            Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastMax.png"));
                            RightMenu.Visibility = Visibility.Hidden;
                            HpBottmGrid.Visibility = Visibility.Hidden;
                            // Only the Top and Bottom bar states are handled. For any other
                            // objState, this branch changes the icon and menus but no sizes.
                            if (objState == Navigationbar_state.Top)
                            {
                                if (StreamIsOK)
                                    CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 0);
                                BottomGrid.Visibility = Visibility.Hidden;
                                // The video height is floored, and the width follows the
                                // widthWin:heightWin ratio. Example: if H*s is 720.6, the height
                                // is 720, and at 16:9 the width is floor(1280) = 1280.
                                screenVedioHeight = Math.Floor(H * s);
                                ScreenVedioWidth = Math.Floor(screenVedioHeight * widthWin / heightWin);
                                // Bar and icon sizes are defined for a 1080-high reference and
                                // scaled by maxHeight/1080. For example, with maxHeight 2160 the
                                // 24-unit icons become 48 and ImKeep's 32 becomes 64.
                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / 1080);
                                // Clips the window to a rounded rectangle. Its width is the video
                                // width divided by dpixishu plus tempW, and its height is video
                                // plus top bar, rounded to an int before the division by dpixishu.
                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(ScreenVedioWidth / dpixishu) + tempW, Convert.ToInt32(Convert.ToInt32(screenVedioHeight + TopGrid.Height) / dpixishu));

                                ImKeep.Height = Convert.ToInt32(32 * maxHeight / 1080);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / 1080);

                                // ContentGrid holds exactly the video size, wfhtp adds tempW/tempH
                                // padding, and WinScreen adds the top bar's height.
                                ContentGrid.Width = ScreenVedioWidth;
                                ContentGrid.Height = screenVedioHeight;
                                wfhtp.Width = ScreenVedioWidth + tempW;
                                wfhtp.Height = screenVedioHeight + tempH;
                                WinScreen.Width = ScreenVedioWidth;
                                WinScreen.Height = screenVedioHeight + TopGrid.Height;

                                SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                // UpdateLayout forces a measure and arrange pass, so
                                // ActualWidth/ActualHeight below hold the new size rather than the
                                // old one.
                                this.UpdateLayout();
                                // Re-centres the window on the saved point. Top is kept at or
                                // above VT, and Left is kept between VL and VW - Width. Example:
                                // centre 1000 and new width 800 give X = 600; if VW - Width is
                                // 500, Left becomes 500. The VL test comes first, so VL wins when
                                // the two limits cross.
                                double X = LocationX - this.ActualWidth / 2;
                                double Y = LocationY - this.ActualHeight / 2;
                                Top = (Y < VT) ? VT : Y;
                                if (X < VL)
                                {
                                    Left = VL;
                                }
                                else if (X > VW - Width)
                                {
                                    Left = VW - Width;
                                }
                                else
                                {
                                    Left = X;
                                }
                                if (StreamIsOK) CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 1);
                            }
                            // Same steps as the Top case, except that BottomGrid is shown and its
                            // scaled height is added to the window region and to WinScreen.
                            if (objState == Navigationbar_state.Bottom)
                            {
                                if (StreamIsOK) CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 0);
                                RightMenu.Visibility = Visibility.Hidden;
                                BottomGrid.Visibility = Visibility.Visible;
                                screenVedioHeight = Math.Floor(H * s);
                                ScreenVedioWidth = Math.Floor(screenVedioHeight * widthWin / heightWin);
                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / 1080);
                                BottomGrid.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080);
                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(ScreenVedioWidth / dpixishu) + tempW, Convert.ToInt32(Convert.ToInt32(screenVedioHeight + TopGrid.Height + BottomGrid.Height) / dpixishu));

                                ImKeep.Height = Convert.ToInt32(32 * maxHeight / 1080);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                // The three bottom navigation icons are square, with sides equal
                                // to the scaled bottomHeight.
                                ImCastNaBack.Width = Convert.ToInt32(bottomHeight * maxHeight / 1080);
                                ImCastNaBack.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080);
                                ImCastNaMain.Width = Convert.ToInt32(bottomHeight * maxHeight / 1080);
                                ImCastNaMain.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080);
                                ImCastNaApp.Width = Convert.ToInt32(bottomHeight * maxHeight / 1080);
                                ImCastNaApp.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080);

                                ContentGrid.Width = ScreenVedioWidth;
                                ContentGrid.Height = screenVedioHeight;
                                wfhtp.Width = ScreenVedioWidth + tempW;
                                wfhtp.Height = screenVedioHeight + tempH;
                                WinScreen.Width = ScreenVedioWidth;
                                WinScreen.Height = screenVedioHeight + BottomGrid.Height + TopGrid.Height;

                                SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                this.UpdateLayout();
                                double X = LocationX - this.ActualWidth / 2;
                                double Y = LocationY - this.ActualHeight / 2;
                                Top = (Y < VT) ? VT : Y;
                                if (X < VL)
                                {
                                    Left = VL;
                                }
                                else if (X > VW - Width)
                                {
                                    Left = VW - Width;
                                }
                                else
                                {
                                    Left = X;
                                }
                                if (StreamIsOK) CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 1);
                            }
                            isMax = false;
                        }
                        else
                        {

                            // Maximized landscape: the button shows the CastBack image, both menus
                            // stay hidden, and the window goes to the stored maxTop/maxLeft
                            // instead of being re-centred. isMax is left true.
                            Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastBack.png"));
                            BottomGrid.Visibility = Visibility.Hidden;
                            RightMenu.Visibility = Visibility.Hidden;
                            HpBottmGrid.Visibility = Visibility.Hidden;
                            if (objState == Navigationbar_state.Top)
                            {
                                if (StreamIsOK) CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 0);
                                HpBottmGrid.Visibility = Visibility.Hidden;
                                TopGrid.Visibility = Visibility.Visible;
                                TopMenu.Visibility = Visibility.Hidden;
                                // Height is what H leaves after the scaled top bar, rounded by
                                // Convert.ToInt32 rather than floored. Example at maxHeight 1080
                                // with H 1080 and TopHight 40: height 1040, and at 16:9 the width
                                // is 1848.9, which becomes 1849.
                                screenVedioHeight = Convert.ToInt32(H - TopHight * maxHeight / 1080);
                                ScreenVedioWidth = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                ContentGrid.Height = Convert.ToInt32(screenVedioHeight);
                                ContentGrid.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / 1080);
                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(ScreenVedioWidth / dpixishu) + tempW, Convert.ToInt32((Convert.ToInt32(screenVedioHeight) + TopGrid.Height) / dpixishu));

                                ImKeep.Height = Convert.ToInt32(32 * maxHeight / 1080);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / 1080);

                                wfhtp.Height = (Convert.ToInt32(screenVedioHeight)) + tempH;
                                wfhtp.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin) + tempW;
                                WinScreen.Height = wfhtp.Height + TopGrid.Height;
                                WinScreen.Width = (Convert.ToInt32(screenVedioHeight * widthWin / heightWin));
                                SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                // maxTop/maxLeft are the position saved by Window_MouseMove after
                                // a drag in maximized mode. When maxLeft is at or left of VL, the
                                // window is centred horizontally with (VW - Width) / 2 instead.
                                Top = maxTop;
                                if (maxLeft <= VL)
                                {
                                    Left = Convert.ToInt32((VW - this.Width) / 2);
                                }
                                else
                                {
                                    Left = maxLeft;
                                }
                                this.UpdateLayout();
                                if (StreamIsOK) CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 1);
                            }
                            if (objState == Navigationbar_state.Bottom)
                            {
                                if (StreamIsOK) CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 0);
                                BottomGrid.Visibility = Visibility.Visible;
                                TopGrid.Visibility = Visibility.Visible;
                                TopMenu.Visibility = Visibility.Hidden;
                                // With a bottom bar, the heights of both scaled bars are
                                // subtracted from H before the width is derived from the ratio.
                                screenVedioHeight = Convert.ToInt32(H - (TopHight + bottomHeight) * maxHeight / 1080);
                                ScreenVedioWidth = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                ContentGrid.Height = Convert.ToInt32(screenVedioHeight);
                                ContentGrid.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / 1080);
                                BottomGrid.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080);
                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(ScreenVedioWidth / dpixishu) + tempW, Convert.ToInt32((Convert.ToInt32(screenVedioHeight) + TopGrid.Height + BottomGrid.Height) / dpixishu));

                                ImKeep.Height = Convert.ToInt32(32 * maxHeight / 1080);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                ImCastNaBack.Width = Convert.ToInt32(bottomHeight * maxHeight / 1080);
                                ImCastNaBack.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080);
                                ImCastNaMain.Width = Convert.ToInt32(bottomHeight * maxHeight / 1080);
                                ImCastNaMain.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080);
                                ImCastNaApp.Width = Convert.ToInt32(bottomHeight * maxHeight / 1080);
                                ImCastNaApp.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080);

                                wfhtp.Height = (Convert.ToInt32(screenVedioHeight)) + tempH;
                                wfhtp.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin) + tempW;
                                WinScreen.Height = wfhtp.Height + TopGrid.Height + BottomGrid.Height;
                                WinScreen.Width = (Convert.ToInt32(screenVedioHeight * widthWin / heightWin));
                                SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                Top = maxTop;
                                if (maxLeft <= VL)
                                {
                                    Left = Convert.ToInt32((VW - this.Width) / 2);
                                }
                                else
                                {
                                    Left = maxLeft;
                                }
                                this.UpdateLayout();
                                if (StreamIsOK) CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 1);
                            }
                        }
                        // A background thread waits 500 ms, then queues SetAutoHide on the
                        // dispatcher. Because this delegate is still running on the UI thread,
                        // SetAutoHide can only run after the whole layout change has finished. Any
                        // exception in the thread is swallowed.
                        Thread t = new Thread(new ThreadStart(() =>
                        {
                            try
                            {
                                System.Threading.Thread.Sleep(500);
                                Dispatcher.BeginInvoke((Action)delegate
                                {
                                    SetAutoHide();
                                });
                            }
                            catch
                            {
                            }
                        }));
                        t.IsBackground = true;
                        t.Start();
                        // The final clip region uses the window's resulting Width and Height, so
                        // it replaces whichever region the branch above set.
                        WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32(this.Height / dpixishu));
                    }
                    //竖屏
                    if (VideoRotation == 1)
                    {
                        // Both side menus start hidden in portrait. In full screen they reappear
                        // only when Window_MouseMove sees the pointer near the right edge.
                        RightMenu.Visibility = Visibility.Hidden;
                        HpBottmGrid.Visibility = Visibility.Hidden;
                        if (!isMax)
                        {
                            // The themed backgrounds are restored only when leaving or skipping
                            // full screen. The maximized portrait branch sets them all to black.
                            ContentGrid.Background = FindResource("globalBackground") as Brush;
                            SPGrid.Background = FindResource("globalBackground") as Brush;
                            double LocationX = Left + this.ActualWidth / 2;
                            double LocationY = Top + this.ActualHeight / 2;
                            Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastMax.png"));
                            if (objState == Navigationbar_state.Top)
                            {
                                if (StreamIsOK) CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 0);
                                RightMenu.Visibility = Visibility.Hidden;
                                HpBottmGrid.Visibility = Visibility.Hidden;
                                BottomGrid.Visibility = Visibility.Hidden;

                                // Portrait sizing starts from the width. It is floor(W*h), and the
                                // height follows from the ratio. Example: W*h = 540.4 gives width
                                // 540, and a 16:9 widthWin:heightWin gives height 960.
                                ScreenVedioWidth = Math.Floor(W * h);
                                screenVedioHeight = Math.Floor(ScreenVedioWidth * widthWin / heightWin);
                                // Here the region height is computed from the width formula and
                                // the scaled top bar, not from TopGrid.Height.
                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(ScreenVedioWidth / dpixishu) + tempW, Convert.ToInt32((ScreenVedioWidth * widthWin / heightWin + TopHight * maxHeight / 1080) / dpixishu));
                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / 1080);
                                ImKeep.Height = Convert.ToInt32(32 * maxHeight / 1080);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / 1080);



                                ContentGrid.Width = ScreenVedioWidth;
                                ContentGrid.Height = screenVedioHeight;
                                // Unlike landscape, wfhtp gets no tempW/tempH padding in portrait
                                // and matches the video size exactly.
                                wfhtp.Width = ScreenVedioWidth;
                                wfhtp.Height = screenVedioHeight;
                                WinScreen.Width = ScreenVedioWidth;
                                WinScreen.Height = screenVedioHeight + TopGrid.Height;
                                SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                this.UpdateLayout();
                                double X = LocationX - this.ActualWidth / 2;
                                double Y = LocationY - this.ActualHeight / 2;
                                Top = (Y < VT) ? VT : Y;
                                if (X < VL)
                                {
                                    Left = VL;
                                }
                                else if (X > VW - Width)
                                {
                                    Left = VW - Width;
                                }
                                else
                                {
                                    Left = X;
                                }
                                if (StreamIsOK) CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 1);
                            }


                            if (objState == Navigationbar_state.Bottom)
                            {
                                if (StreamIsOK) CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 0);
                                BottomGrid.Visibility = Visibility.Visible;
                                // Collapsed, unlike Hidden, gives these menus no layout space
                                // while the bottom bar is shown.
                                RightMenu.Visibility = Visibility.Collapsed;
                                HpBottmGrid.Visibility = Visibility.Collapsed;
                                ScreenVedioWidth = Math.Floor(W * h);
                                screenVedioHeight = Math.Floor(ScreenVedioWidth * widthWin / heightWin);

                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(ScreenVedioWidth / dpixishu) + tempW, Convert.ToInt32((ScreenVedioWidth * widthWin / heightWin + TopGrid.Height + BottomGrid.Height) / dpixishu));
                                TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / 1080);
                                ImKeep.Height = Convert.ToInt32(32 * maxHeight / 1080);
                                ImMin.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                ImMin.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                Immax.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                Immax.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                ImColse.Width = Convert.ToInt32(24 * maxHeight / 1080);
                                ImColse.Height = Convert.ToInt32(24 * maxHeight / 1080);
                                BottomGrid.Height = Convert.ToInt32(bottomHeight * maxHeight / 1080);



                                ContentGrid.Width = ScreenVedioWidth;
                                ContentGrid.Height = screenVedioHeight;
                                wfhtp.Width = ScreenVedioWidth;
                                wfhtp.Height = screenVedioHeight;
                                WinScreen.Width = ScreenVedioWidth;
                                WinScreen.Height = screenVedioHeight + TopGrid.Height + BottomGrid.Height;
                                SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                this.UpdateLayout();
                                double X = LocationX - this.ActualWidth / 2;
                                double Y = LocationY - this.ActualHeight / 2;
                                Top = (Y < VT) ? VT : Y;
                                if (X < VL)
                                {
                                    Left = VL;
                                }
                                else if (X > VW - Width)
                                {
                                    Left = VW - Width;
                                }
                                else
                                {
                                    Left = X;
                                }

                                if (StreamIsOK) CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 1);

                            }
                            isMax = false;
                            // The deferred SetAutoHide is scheduled only for the non-maximized
                            // portrait layout. The full-screen branch below schedules none.
                            Thread t = new Thread(new ThreadStart(() =>
                            {
                                try
                                {
                                    System.Threading.Thread.Sleep(500);
                                    Dispatcher.BeginInvoke((Action)delegate
                                    {
                                        SetAutoHide();
                                    });
                                }
                                catch
                                {
                                }
                            }));
                            t.IsBackground = true;
                            t.Start();
                            // As in landscape, the clip region is set again from the final window
                            // size.
                            WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32(this.Height / dpixishu));
                        }
                        else
                        {
                            // Portrait full screen: black backgrounds, no title or bottom bar, and
                            // overlay menus (TopMenu, RightMenu, HpBottmGrid) that are sized here
                            // but left hidden until the pointer approaches an edge.
                            if (StreamIsOK)
                                CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 0);
                            TopMenuInImmax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastBack.png"));
                            WinScreen.Background = Brushes.Black;
                            GridMain.Background = Brushes.Black;
                            SPGrid.Background = Brushes.Black;
                            ContentGrid.Background = Brushes.Black;
                            wfhtp.Background = Brushes.Black;
                            // A top bar height of 0 lets the video and WinScreen take the full
                            // maxHeight.
                            TopGrid.Height = 0;
                            BottomGrid.Visibility = Visibility.Hidden;
                            TopGrid.Visibility = Visibility.Hidden;
                            TopMenu.Width = maxWidth;
                            TopMenu.Height = Convert.ToInt32(TopHight * maxHeight / 1080);
                            TopMenu.Visibility = Visibility.Hidden;
                            TopMenuInImKeep.Width = Convert.ToInt32(24 * maxHeight / 1080);
                            TopMenuInImKeep.Height = Convert.ToInt32(24 * maxHeight / 1080);
                            TopMenuInImMin.Width = Convert.ToInt32(24 * maxHeight / 1080);
                            TopMenuInImMin.Height = Convert.ToInt32(24 * maxHeight / 1080);
                            TopMenuInImmax.Width = Convert.ToInt32(24 * maxHeight / 1080);
                            TopMenuInImmax.Height = Convert.ToInt32(24 * maxHeight / 1080);
                            TopMenuInImColse.Width = Convert.ToInt32(24 * maxHeight / 1080);
                            TopMenuInImColse.Height = Convert.ToInt32(24 * maxHeight / 1080);
                            // The overlay top menu copies its icon and app name from the normal
                            // title bar, so it matches the hidden TopGrid.
                            TopMenuInImKeep.Source = Icon;
                            TopMenuInTxtAppName.Text = TxtAppName.Text;

                            // The side menus span the full height and are 64 reference units wide.
                            // At maxHeight 2160 that is 128, with 96-square icons.
                            HpBottmGrid.Width = Convert.ToInt32(64 * maxHeight / 1080);
                            HpBottmGrid.Height = maxHeight;
                            RightMenu.Width = Convert.ToInt32(64 * maxHeight / 1080);
                            RightMenu.Height = maxHeight;
                            HpImCastNaBack.Width = Convert.ToInt32(48 * maxHeight / 1080);
                            HpImCastNaBack.Height = Convert.ToInt32(48 * maxHeight / 1080);
                            HpImCastNaMain.Width = Convert.ToInt32(48 * maxHeight / 1080);
                            HpImCastNaMain.Height = Convert.ToInt32(48 * maxHeight / 1080);
                            HpImCastNaApp.Width = Convert.ToInt32(48 * maxHeight / 1080);
                            HpImCastNaApp.Height = Convert.ToInt32(48 * maxHeight / 1080);

                            // Fits the video into maxWidth × maxHeight. The W-based ratio is
                            // compared with W / H. If it is wider, the width fills maxWidth;
                            // otherwise the height fills maxHeight. Example with W 1920, H 1080,
                            // maxHeight 1080 and widthWin:heightWin 16:9: the candidate is 1920 ×
                            // 3413, a ratio of 0.56, which is below 1.78. So the height is 1080
                            // and the width is 1080*9/16 = 607.5, which Convert.ToInt32 rounds to
                            // 608.
                            ScreenVedioWidth = W;
                            screenVedioHeight = Convert.ToInt32(W * widthWin / heightWin);
                            if (ScreenVedioWidth / screenVedioHeight > W / H)
                            {
                                ScreenVedioWidth = maxWidth;
                                screenVedioHeight = Convert.ToInt32(maxWidth * widthWin / heightWin);
                            }
                            else
                            {
                                screenVedioHeight = maxHeight;
                                ScreenVedioWidth = Convert.ToInt32(screenVedioHeight * heightWin / widthWin);
                            }

                            ContentGrid.Width = ScreenVedioWidth;
                            ContentGrid.Height = screenVedioHeight;
                            wfhtp.Width = ScreenVedioWidth;
                            wfhtp.Height = screenVedioHeight;
                            // WinScreen takes the whole max area, while ContentGrid and wfhtp keep
                            // the fitted video size.
                            WinScreen.Width = maxWidth;
                            WinScreen.Height = maxHeight;


                            // Full screen pins the window at 0,0 and makes it topmost. Leaving
                            // full screen goes through the !isMax branches above, which set isMax
                            // back to false.
                            Top = 0;
                            Left = 0;
                            Topmost = true;
                            isMax = true;
                            if (StreamIsOK) CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 0, 1);
                        }
                    }

                    // Owner was cleared at the top of the delegate when it was an
                    // EffectOwnerWindow, so in that case a new one is shown, made the owner, given
                    // a back-reference through CastWindow, and activated. If Owner is a window of
                    // another type, no effect window is created.
                    if (Owner == null)
                    {
                        effectOwner = new EffectOwnerWindow();
                        effectOwner.Show();
                        Owner = effectOwner;
                        effectOwner.CastWindow = this;
                        Owner.Activate();
                    }
                    // Calls the location-changed handler directly, because the position has been
                    // set in code and dependent state must follow it.
                    PortraitWindow_LocationChanged(this, new EventArgs());
                    // With ResetPos, Left is limited to VW - Width, and a window lying almost
                    // wholly left of VL snaps back to VL. Example with VL 0 and Width 800: Left at
                    // or below -797 becomes 0, while Left -500 is kept.
                    if (obj.ResetPos)
                    {
                        var maximumLeft = VW - Width;
                        if (Left > maximumLeft)
                        {
                            Left = maximumLeft;
                        }
                        else if (Left <= VL - Width + 3)
                        {
                            Left = VL;
                        }
                    }

                    this.UpdateLayout();
                    // The one-second delay keeps AutoSizeChange true while the resize settles. The
                    // flag is reset from this background thread, not through the dispatcher.
                    Thread thread = new Thread(new ThreadStart(() =>
                    {
                        System.Threading.Thread.Sleep(1000);
                        AutoSizeChange = false;
                    }));
                    thread.IsBackground = true;
                    thread.Start();
                    try
                    {
                        // Tells the player the window has been exposed again. Any exception from
                        // the call is ignored, so a failure here does not undo the layout.
                        CurrentObj.HeyCast_Mulit_WindowExposed();
                    }
                    catch
                    {
                    }
                }
            }));
        }

        /// <summary>
        /// 处理视频分辨率（回调函数）
        /// </summary>
        /// <param name="obj"></param>
        private void ShowGetWidthandHeight(Slogan.Entity.Message.GetWidthandHeight obj)
        {
            // Only stores the reported size. Nothing here triggers a relayout, and the rotation
            // callback reads its own sizes.
            VideoWidth = obj.width;
            VideoHeight = obj.height;
            log.Debug("VideoWidth111:" + VideoWidth);
            log.Debug("VideoHeight111:" + VideoHeight);           
        }

        #region 窗体移动


        /// <summary>
        /// 在顶部处移动cast窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Every mouse move restarts the hide timer. The top-bar timer is restarted only while
            // the pointer is not over the top area.
            ResetHideTimer(false);
            if (!ismouseOverTop)
            {
                ResetTopHideTimer(false);
            }
            int height = (int)this.Height;
            // Dragging starts only when the pointer is within TopHight (unscaled) of the window's
            // top edge and the left button is down.
            if (e.GetPosition(this).Y < TopHight)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // The portrait full-screen window cannot be dragged.
                    if (isMax && VideoRotation == 1)
                    {
                        return;
                    }

                    try
                    {
                        // The player is notified both before and after the drag. Failures of
                        // either call are ignored.
                        CurrentObj.HeyCast_Mulit_WindowMoved();
                        log.Debug("HeyCast_Mulit_WindowMoved before");
                    }
                    catch
                    {
                    }
                    // Resizing is switched off for the drag and the previous ResizeMode is
                    // restored afterwards, whatever it was.
                    ResizeMode resizeMode = this.ResizeMode;
                    ResizeMode = ResizeMode.NoResize;
                    this.UpdateLayout();
                    // Pending show-again and auto-hide actions are stopped, so the window cannot
                    // hide in the middle of a drag.
                    StopShowAgain();
                    StopAutoHide();
                    hideType = 0;
                    // The effect owner window is hidden during the drag and shown again
                    // afterwards.
                    if (Owner != null && Owner is EffectOwnerWindow)
                    {
                        try
                        {
                            Owner.Visibility = Visibility.Hidden;
                        }
                        catch
                        {
                        }
                    }
                    // DragMove runs until the mouse button is released, so everything after it
                    // sees the final position.
                    DragMove();
                    try
                    {
                        CurrentObj.HeyCast_Mulit_WindowMoved();
                        log.Debug("HeyCast_Mulit_WindowMoved after");
                    }
                    catch
                    {
                    }
                    // The final position goes into the slot for the current mode. maxLeft/maxTop
                    // are the values the maximized landscape layout restores.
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
                    // Auto-hide is armed again only when AutoHide is set, because it was stopped
                    // before the drag.
                    if (AutoHide)
                    {
                        SetAutoHide();
                    }
                    ResizeMode = resizeMode;
                    // Unlike the rotation handler, this call passes null as the EventArgs.
                    PortraitWindow_LocationChanged(this, null);
                    if (Owner != null && Owner is EffectOwnerWindow)
                    {
                        try
                        {
                            Owner.Visibility = Visibility.Visible;
                        }
                        catch
                        {
                        }
                    }
                    this.UpdateLayout();
                }
            }
            // In portrait full screen, TopMenu appears when the pointer nears the top, and the
            // right menus appear within the scaled 64 units of the right edge (128 at maxHeight
            // 2160). Nothing in this method hides them again.
            if (VideoRotation == 1 && isMax)
            {
                if (e.GetPosition(this).Y < TopHight)
                {
                    TopMenu.Visibility = Visibility.Visible;
                }
                if (e.GetPosition(this).X > maxWidth - Convert.ToInt32(64 * maxHeight / 1080))
                {
                    HpBottmGrid.Visibility = Visibility.Visible;
                    RightMenu.Visibility = Visibility.Visible;
                    this.Cursor = Cursors.Arrow;
                }
            }
            #region 缩放判断实现
            // Within 10 pixels of the bottom or right edge in portrait, the hide timers are
            // restarted again and the method returns.
            if (e.GetPosition(this).Y > maxHeight - 10 || e.GetPosition(this).X > maxWidth - 10)
            {
                if (VideoRotation == 1)
                {
                    ResetHideTimer(false);
                    if (!ismouseOverTop)
                    {
                        ResetTopHideTimer(false);
                    }
                    return;
                }
            }
            #endregion
        } 
        #endregion
        
        /// <summary>
        /// 以模拟拖动投屏窗口的方式将窗口置顶
        /// </summary>
        private void SetTopForDrag()
        {
            // isClick is cleared first. A synthetic MouseLeftButtonDown from the primary mouse
            // device, with timestamp 0, is then raised on ImKeep, so its handlers run as if it had
            // been pressed.
            isClick = false;
            MouseButtonEventArgs arg = new MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, 0, MouseButton.Left);
            arg.RoutedEvent = MouseLeftButtonDownEvent;
            ImKeep.RaiseEvent(arg);
        }
        

        /// <summary>
        /// On button down this handler only tags the sender through SetDownEventTag; nothing else
        /// happens here.
        /// </summary>
        private void ImMin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {            
            SetDownEventTag(sender, true);
        }
    }
}
