/*
 * Re-sizes the casting window and its video host for a VirtualNavigationMessage, or swaps
 * background brushes when ConstDefine.ScreenState is screen_off, strict_screen_encryption or
 * screen_on. When the message has no Screen_state, isMax, VideoRotation and the bar state pick one
 * of several layouts. Each layout sizes the grids, icons, rounded region and VideoCtrl1, then
 * records the window position. BACK_OPEN hides the bottom navigation bar and BACK_CLOSE can show
 * it. Both paths run under lockUIObj. Afterwards the window is pulled back inside the work area,
 * resizeW is aligned to it, and a ResetSubSizeMessage is broadcast.
 */
using Commonlib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Newtonsoft.Json;
using Slogan.Dll;
using Slogan.Entity.Message;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using Microsoft.Win32;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using Slogan.View.GlobalArrange;
using CefSharp;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using System.Threading;
using System.Windows.Media.Animation;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;

namespace Slogan.View
{
    public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// 显示手机全屏按键
        /// </summary>
        /// <param name="obj"></param>
        private void ShowVirtualNavigationMessage(VirtualNavigationMessage obj)
        {
            // Logging and the objState update are wrapped so that any exception here is swallowed,
            // including one from a null obj, and the locked layout block below still runs.
            try
            {
                this.Cursor = Cursors.Arrow;
                // Bar_state is nullable, and ToString on an empty Nullable returns an empty string
                // rather than throwing, so this logs even when no bar state was sent.
                log.Debug("obj.Bar_state:" + obj.Bar_state.ToString());
                if (obj.Screen_state != null)
                {
                    log.Debug("obj.Screen_state:" + obj.Screen_state.ToString());
                }
                // objState changes only when the message carries a bar state. The maximized,
                // rotated layout below reads objState rather than obj.Bar_state, so there a
                // message without a bar state reuses the previous one.
                if (obj.Bar_state != null)
                {
                    objState = obj.Bar_state.Value;
                }

            }
            catch (Exception ex)
            {
            }
            // Holds lockUIObj for the whole layout or background change, so it cannot interleave
            // with other code that locks the same object. Every exception inside is swallowed,
            // which leaves the layout partly applied if a step throws.
            lock (lockUIObj)
            {
                try
                {
                    // A null Screen_state selects a navigation-bar layout change. A non-null one
                    // selects the background swap further down, and that swap reads
                    // ConstDefine.ScreenState rather than the value in the message.
                    if (obj.Screen_state == null)
                    {
                        // Maximized path: sizes are derived from H, maxHeight and maxWidth, and
                        // the final position is stored in maxTop and maxLeft.
                        if (isMax)
                        {
                            Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastBack.png"));
                            // VideoRotation 0 lays the video out with widthWin as its width and
                            // heightWin as its height. Any other value takes the else branch,
                            // where the two are swapped.
                            if (VideoRotation == 0)
                            {
                                RightMenu.Visibility = Visibility.Hidden;
                                HpBottmGrid.Visibility = Visibility.Hidden;

                                // FindResource throws if the globalBackground key cannot be found.
                                // That exception lands in the empty catch below and stops the rest
                                // of the layout.
                                ContentGrid.Background = this.FindResource("globalBackground") as Brush;
                                SPGrid.Background = this.FindResource("globalBackground") as Brush;

                                wfhtp.Width = widthWin;
                                wfhtp.Height = heightWin;
                                TopGrid.Visibility = Visibility.Visible;

                                // BACK_OPEN: the bottom bar is hidden, so the video takes the
                                // whole height below the top bar and the reconnect overlay spans
                                // two rows.
                                if (obj.Bar_state == Navigationbar_state.BACK_OPEN)
                                {
                                    Grid.SetRowSpan(ReconnectGrid, 2);
                                    // DataReportHelper.ReportH008 is called on every BACK_OPEN
                                    // layout, and ReportH009 on every BACK_CLOSE one, in all four
                                    // size branches of this method.
                                    DataReportHelper.ReportH008();
                                    BottomGrid.Visibility = Visibility.Hidden;
                                    RightMenu.Visibility = Visibility.Hidden;
                                    HpBottmGrid.Visibility = Visibility.Hidden;
                                   
                                    // Video height is H less the scaled top-bar height, and the
                                    // width keeps the widthWin:heightWin ratio. Example: H 1000,
                                    // TopHight 40, maxHeight 1080 and defaultW 1080 give 1000 - 40
                                    // = 960. With widthWin 1080 and heightWin 2400 the width is
                                    // 960 * 1080 / 2400 = 432.
                                    screenVedioHeight = Math.Floor(H - TopHight * maxHeight / defaultW);
                                    screenVedioWidth = Math.Floor(screenVedioHeight * widthWin / heightWin);

                                    // Convert.ToInt32 on a double rounds to the nearest integer,
                                    // with ties going to even. ContentGrid's width is taken from
                                    // the unfloored ratio, so it can differ by one from the
                                    // floored screenVedioWidth: 432.5 becomes 432 but 433.5
                                    // becomes 434.
                                    ContentGrid.Height = Convert.ToInt32(screenVedioHeight);
                                    ContentGrid.Width = Convert.ToInt32((screenVedioHeight * widthWin) / heightWin);

                                    ContentGrid.Height = Convert.ToInt32(screenVedioHeight);
                                    ContentGrid.Width = Convert.ToInt32((screenVedioHeight * widthWin) / heightWin);
                                    // TopGrid uses the same maxHeight / defaultW scale as the
                                    // subtraction above, so the top bar plus the video comes to
                                    // about H.
                                    TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);
                                    
                                    //根据窗体大小设置圆角范围
                                    WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(screenVedioWidth / dpixishu) + tempW, Convert.ToInt32((Convert.ToInt32(screenVedioHeight) + TopGrid.Height) / dpixishu));
                                    
                                    // Title-bar icons are 24 units at the defaultW reference and
                                    // scale by maxHeight / defaultW. For example, maxHeight 1440
                                    // and defaultW 1080 give 24 * 1440 / 1080 = 32. ImKeep only
                                    // has its height set.
                                    ImKeep.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    NewWinButton.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    NewWinButton.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    // VB is padded by tempH and tempW beyond the video size.
                                    // WinScreen takes the unpadded width and the VB height plus
                                    // the top bar.
                                    VB.Height = Convert.ToInt32(screenVedioHeight) + tempH;
                                    VB.Width = Convert.ToInt32((screenVedioHeight * widthWin) / heightWin) + tempW;
                                    WinScreen.Height = VB.Height + TopGrid.Height;
                                    WinScreen.Width = Convert.ToInt32((screenVedioHeight * widthWin) / heightWin);
                                    // With NotKeepPosition the window moves to the top of the
                                    // GetCurrentWindowRect rectangle and is centered horizontally.
                                    // For example, p.X 0, p.Width 1920, dpixishu 1 and
                                    // screenVedioWidth 432 give Left = 0 + round((1920 - 432) / 2)
                                    // = 744. Without the flag, Top and Left stay as they are.
                                    if (obj.NotKeepPosition)
                                    {
                                        var p = GetCurrentWindowRect();
                                        Top = Convert.ToDouble(p.Y) * dpixishu;
                                        Left = Convert.ToDouble(p.X) * dpixishu + Convert.ToInt32((p.Width * dpixishu - screenVedioWidth) / 2);
                                    }
                                    // The resulting position is saved in maxTop and maxLeft
                                    // whether or not it was just moved.
                                    maxTop = Top;
                                    maxLeft = Left;
                                    // ActualWidth and ActualHeight reflect new Width and Height
                                    // values only after a layout pass, so layout is forced here
                                    // before VB's actual size is read.
                                    this.UpdateLayout();
                                    // VideoCtrl1 is sized from VB's measured size divided by
                                    // dpixishu rather than from the computed numbers, so the tempW
                                    // and tempH padding and the rounding are included. For
                                    // example, VB.ActualWidth 442.5 with dpixishu 1.25 gives 354.
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    log.Debug(string.Format("391 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight ));
                                    log.Debug(string.Format("392 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    // ResumeLayout(true) and Update make VideoCtrl1 lay out and
                                    // repaint at the new size before the window layout is forced a
                                    // second time.
                                    VideoCtrl1.ResumeLayout(true);
                                    VideoCtrl1.Update();
                                    log.Debug(string.Format("395 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    // The second layout pass can change VB's actual size. The
                                    // check below reapplies the size only when VideoCtrl1 no
                                    // longer matches VB divided by dpixishu.
                                    this.UpdateLayout();
                                    if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                    {
                                        VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                        VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    }

                                    // The stream is told about the new size only when the change
                                    // came from the phone and StreamIsOK is set. widthWin is
                                    // passed before heightWin, matching the unrotated wfhtp size.
                                    if (obj.FromPhoneCMD && StreamIsOK)
                                    {
                                        CurrentObj.ffplay_change(widthWin, heightWin, 1, 1);
                                    }

                                }
                                // BACK_CLOSE: the bottom navigation bar is shown, so the video
                                // gets H minus both bars and the reconnect overlay drops to one
                                // row. If Bar_state is null, neither this branch nor BACK_OPEN
                                // runs.
                                if (obj.Bar_state == Navigationbar_state.BACK_CLOSE)
                                {

                                    Grid.SetRowSpan(ReconnectGrid, 1);
                                    DataReportHelper.ReportH009();
                                    BottomGrid.Visibility = Visibility.Visible;
                                    // Both bar heights are scaled by maxHeight / defaultW and
                                    // rounded before they are subtracted. For example, H 1000,
                                    // bottomHeight 48 and TopHight 40 at scale 1 give a video
                                    // height of 1000 - 48 - 40 = 912.
                                    int btmHeight = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                    int topHeight = Convert.ToInt32(TopHight * maxHeight / defaultW);
                                    screenVedioHeight = Math.Floor(H - btmHeight - topHeight);
                                    screenVedioWidth = Math.Floor(screenVedioHeight * widthWin / heightWin);

                                    ContentGrid.Height = Convert.ToInt32(screenVedioHeight);
                                    ContentGrid.Width = Convert.ToInt32((screenVedioHeight * widthWin) / heightWin);


                                    //根据窗体大小设置圆角范围
                                    WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(screenVedioWidth / dpixishu) + tempW, Convert.ToInt32((Convert.ToInt32(screenVedioHeight) + topHeight + topHeight) / dpixishu));                               
                                    // Unlike BACK_OPEN, which only hides BottomGrid, this branch
                                    // gives BottomGrid an explicit scaled height.
                                    TopGrid.Height = topHeight;
                                    BottomGrid.Height = btmHeight;

                                    ImKeep.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    NewWinButton.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    NewWinButton.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    // The three bottom navigation icons are square, with each side
                                    // equal to the scaled bottom-bar height.
                                    ImCastNaBack.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                    ImCastNaBack.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                    ImCastNaMain.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                    ImCastNaMain.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                    ImCastNaApp.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                    ImCastNaApp.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);

                                    VB.Height = Convert.ToInt32(screenVedioHeight) + tempH;
                                    VB.Width = Convert.ToInt32((screenVedioHeight * widthWin) / heightWin) + tempW;

                                    // WinScreen stacks VB, including its tempH padding, with both
                                    // bars.
                                    WinScreen.Height = VB.Height + TopGrid.Height + BottomGrid.Height;
                                    WinScreen.Width = Convert.ToInt32((screenVedioHeight * widthWin) / heightWin);
                                    if (obj.NotKeepPosition)
                                    {
                                        var p = GetCurrentWindowRect();
                                        Top = Convert.ToDouble(p.Y) * dpixishu;
                                        Left = Convert.ToDouble(p.X * dpixishu) + Convert.ToInt32((p.Width * dpixishu - screenVedioWidth) / 2);
                                    }
                                    maxTop = Top;
                                    maxLeft = Left;
                                    // SetWidthHeight is given the window's own MinWidth and
                                    // MinHeight before the forced layout, so the size it sets is
                                    // in place when VB is measured.
                                    SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                    this.UpdateLayout();
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    log.Debug(string.Format("493 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                    log.Debug(string.Format("494 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                  
                                    VideoCtrl1.ResumeLayout(true);
                                    VideoCtrl1.Update();
                                    log.Debug(string.Format("496 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    this.UpdateLayout();
                                    // This is the same post-layout check as in BACK_OPEN:
                                    // VideoCtrl1 is resized again only if the second layout pass
                                    // moved VB's actual size.
                                    if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                    {
                                        VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                        VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    }
                                    // As in BACK_OPEN, only a change from the phone with
                                    // StreamIsOK set resizes the player here.
                                    if (obj.FromPhoneCMD && StreamIsOK)
                                    {
                                        CurrentObj.ffplay_change(widthWin, heightWin, 1, 1);
                                    }
                                }
                                // Runs after whichever bar branch applied, and also when Bar_state
                                // is null. It sizes the rounded region from the window's current
                                // Width and Height, with tempW added to the width.
                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32(this.Height / dpixishu));
                            }
                            else
                            {
                                // Rotated maximized layout: the host becomes heightWin wide by
                                // widthWin tall, and every background in the chain is set to
                                // black.
                                wfhtp.Width = heightWin;
                                wfhtp.Height = widthWin;

                                Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastBack.png"));
                                WinScreen.Background = Brushes.Black;
                                GridMain.Background = Brushes.Black;
                                SPGrid.Background = Brushes.Black;
                                ContentGrid.Background = Brushes.Black;

                                wfhtp.Background = Brushes.Black;

                                // This branch tests objState, so a message without Bar_state
                                // reuses the last bar state received. A state other than BACK_OPEN
                                // or BACK_CLOSE skips both sub-branches.
                                if (objState == Navigationbar_state.BACK_OPEN)
                                {
                                    Grid.SetRowSpan(ReconnectGrid, 2);
                                    DataReportHelper.ReportH008();
                                    
                                    RightMenu.Visibility = Visibility.Hidden;
                                    HpBottmGrid.Visibility = Visibility.Hidden;                                   

                                    BottomGrid.Visibility = Visibility.Hidden;
                                    // Both the top bar and the bottom bar are hidden here, so
                                    // neither takes a row from WinScreen.
                                    TopGrid.Visibility = Visibility.Hidden;
                                  
                                    // The video fills maxWidth, and its height follows the
                                    // widthWin:heightWin ratio. For example, maxWidth 1920,
                                    // widthWin 1080 and heightWin 2400 give 1920 * 1080 / 2400 =
                                    // 864.
                                    screenVedioWidth = maxWidth;
                                    screenVedioHeight = Convert.ToInt32(maxWidth * widthWin / heightWin);

                                    //根据窗体大小设置圆角范围
                                    WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(maxWidth / dpixishu) + tempW, Convert.ToInt32((maxHeight + 2) / dpixishu));
         
                                    // TopGrid is hidden but is still given its scaled height,
                                    // along with the title-bar icons.
                                    TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);
                                    ImKeep.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    NewWinButton.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    NewWinButton.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    // Unlike the unrotated path, VB gets no tempW or tempH
                                    // padding, and WinScreen's height is maxHeight rather than the
                                    // video plus the bars.
                                    ContentGrid.Width = screenVedioWidth;
                                    ContentGrid.Height = screenVedioHeight;
                                    VB.Width = screenVedioWidth;
                                    VB.Height = screenVedioHeight;
                                    WinScreen.Width = screenVedioWidth;
                                    WinScreen.Height = maxHeight;
                                    // In rotated maximized layouts, NotKeepPosition moves the
                                    // window to the rectangle's top-left corner without centering,
                                    // and maxTop and maxLeft are not updated.
                                    if (obj.NotKeepPosition)
                                    {
                                        var p = GetCurrentWindowRect();
                                        Top = Convert.ToDouble(p.Y) * dpixishu;
                                        Left = Convert.ToDouble(p.X) * dpixishu;
                                    }
                                    this.UpdateLayout();
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    log.Debug(string.Format("587 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                    log.Debug(string.Format("588 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    VideoCtrl1.ResumeLayout(true);
                                    VideoCtrl1.Update();
                                    log.Debug(string.Format("590 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    // Here too, VideoCtrl1 is measured after a forced layout and
                                    // rechecked after the control update.
                                    this.UpdateLayout();
                                    if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                    {
                                        VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                        VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    }
                                    // Rotated output passes heightWin first, matching the swapped
                                    // wfhtp size.
                                    if (obj.FromPhoneCMD && StreamIsOK)
                                    {
                                        CurrentObj.ffplay_change(heightWin, widthWin, 1, 1);
                                    }

                                }
                                else if (objState == Navigationbar_state.BACK_CLOSE)
                                {
                                    // Rotated layouts keep the reconnect overlay across two rows
                                    // even when the bar is closed.
                                    Grid.SetRowSpan(ReconnectGrid, 2);
                                    DataReportHelper.ReportH009();

                                    // With ConstDefine.IsHighOpen set, the bottom bar stays hidden
                                    // even in BACK_CLOSE.
                                    if (ConstDefine.IsHighOpen)
                                    {
                                        BottomGrid.Visibility = Visibility.Hidden;
                                    }
                                    else
                                    {
                                        BottomGrid.Visibility = Visibility.Visible;
                                    }

                                    // The top bar is hidden in both rotated maximized states.
                                    TopGrid.Visibility = Visibility.Hidden;
                                    screenVedioWidth = maxWidth;
                                    screenVedioHeight = Convert.ToInt32(maxWidth * widthWin / heightWin);

                                    //根据窗体大小设置圆角范围
                                    WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(maxWidth / dpixishu) + tempW, Convert.ToInt32((maxHeight + 2) / dpixishu));

                                    TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);
                                    ImKeep.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    NewWinButton.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    NewWinButton.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    //竖屏右侧按键
                                    HpBottmGrid.Width = Convert.ToInt32(64.0 * maxHeight / defaultW);
                                    // The side button columns are 64 scaled units wide and as tall
                                    // as the video. Their height uses the same maxWidth * widthWin
                                    // / heightWin expression as screenVedioHeight.
                                    HpBottmGrid.Height = Convert.ToInt32((maxWidth * widthWin / heightWin));
                                    RightMenu.Width = Convert.ToInt32(64.0 * maxHeight / defaultW);
                                    RightMenu.Height = Convert.ToInt32((maxWidth * widthWin / heightWin));

                                    // The side navigation icons are 48 scaled units square. At
                                    // maxHeight 1080 and defaultW 1080 each one is 48 by 48.
                                    HpImCastNaBack.Width = Convert.ToInt32(48.0 * maxHeight / defaultW);
                                    HpImCastNaBack.Height = Convert.ToInt32(48.0 * maxHeight / defaultW);
                                    HpImCastNaMain.Width = Convert.ToInt32(48.0 * maxHeight / defaultW);
                                    HpImCastNaMain.Height = Convert.ToInt32(48.0 * maxHeight / defaultW);
                                    HpImCastNaApp.Width = Convert.ToInt32(48.0 * maxHeight / defaultW);
                                    HpImCastNaApp.Height = Convert.ToInt32(48.0 * maxHeight / defaultW);

                                    // ContentGrid, VB and WinScreen get the same sizes as in
                                    // rotated BACK_OPEN. What differs is the side button columns
                                    // and the bottom-bar visibility.
                                    ContentGrid.Width = screenVedioWidth;
                                    ContentGrid.Height = screenVedioHeight;
                                    VB.Width = screenVedioWidth;
                                    VB.Height = screenVedioHeight;
                                    WinScreen.Width = screenVedioWidth;
                                    WinScreen.Height = maxHeight;
                                    if (obj.NotKeepPosition)
                                    {
                                        var p = GetCurrentWindowRect();
                                        Top = Convert.ToDouble(p.Y) * dpixishu;
                                        Left = Convert.ToDouble(p.X) * dpixishu;
                                    }
                                    this.UpdateLayout();
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    log.Debug(string.Format("685 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                    log.Debug(string.Format("686 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    VideoCtrl1.ResumeLayout(true);
                                    VideoCtrl1.Update();
                                    log.Debug(string.Format("688 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    this.UpdateLayout();
                                    if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                    {
                                        VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                        VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    }
                                    if (obj.FromPhoneCMD && StreamIsOK)
                                    {
                                        CurrentObj.ffplay_change(heightWin, widthWin, 1, 1);
                                    }


                                   
                                  }
                                // The region is recomputed from the window's final Width and
                                // Height, with 2 added to the height, as in the region calls
                                // inside both sub-branches.
                                WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32((this.Height + 2) / dpixishu));
                            }


                        }
                        else
                        {
                            // Non-maximized path: backgrounds go back to the globalBackground
                            // resource, and positions are recorded in minTop and minLeft instead.
                            ContentGrid.Background = this.FindResource("globalBackground") as Brush;
                            SPGrid.Background = this.FindResource("globalBackground") as Brush;
                            if (VideoRotation == 0)
                            {
                                
                                RightMenu.Visibility = Visibility.Hidden;
                                HpBottmGrid.Visibility = Visibility.Hidden;

                                wfhtp.Width = widthWin;
                                wfhtp.Height = heightWin;

                                TopGrid.Visibility = Visibility.Visible;

                                // BACK_OPEN here takes the video height from the floored product
                                // of H and s, instead of subtracting the bar heights as the
                                // maximized path does.
                                if (obj.Bar_state == Navigationbar_state.BACK_OPEN)
                                {
                                    Grid.SetRowSpan(ReconnectGrid, 2);
                                    DataReportHelper.ReportH008();

                                    BottomGrid.Visibility = Visibility.Hidden;
                                    RightMenu.Visibility = Visibility.Hidden;
                                    HpBottmGrid.Visibility = Visibility.Hidden;
                                    // For example, if H * s is 800.7 the height is 800. With
                                    // widthWin 1080 and heightWin 2400 the width is then floor(800
                                    // * 1080 / 2400) = 360.
                                    screenVedioHeight = Math.Floor(H * s);                                 
                                    screenVedioWidth = Math.Floor(screenVedioHeight * widthWin / heightWin);

                                    TopGrid.Height = Convert.ToInt32((TopHight * maxHeight / defaultW));

                                    //根据窗体大小设置圆角范围
                               WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(screenVedioWidth / dpixishu) + tempW, Convert.ToInt32(Convert.ToInt32(screenVedioHeight + TopHight * maxHeight / defaultW) / dpixishu));
                                    ImKeep.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    NewWinButton.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    NewWinButton.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ContentGrid.Width = screenVedioWidth;
                                    ContentGrid.Height = screenVedioHeight;

                                    // Here ContentGrid takes the floored numbers directly, and VB
                                    // adds tempW and tempH on top of them.
                                    VB.Width = screenVedioWidth + tempW;
                                    VB.Height = screenVedioHeight + tempH;

                                    // NotKeepPosition centers the window both ways in the
                                    // GetCurrentWindowRect rectangle. With p at 0,0, a size of
                                    // 1920 by 1080, dpixishu 1, this.Height 700 and
                                    // screenVedioWidth 360, Top becomes 190 and Left becomes 780.
                                    // this.Height is read before SetWidthHeight runs below.
                                    if (obj.NotKeepPosition)
                                    {
                                        
                                        var p = GetCurrentWindowRect();
                                        Top = Convert.ToDouble(p.Y) * dpixishu + Convert.ToInt32((p.Height * dpixishu - this.Height) / 2.0);
                                        Left = Convert.ToDouble(p.X) * dpixishu + Convert.ToInt32((p.Width * dpixishu - screenVedioWidth) / 2.0);
                                    }
                                    // The non-maximized position is saved in minTop and minLeft,
                                    // apart from the maxTop and maxLeft kept by the maximized
                                    // layout.
                                    minTop = Top;
                                    minLeft = Left;
                                    SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                    WinScreen.Width = screenVedioWidth;
                                    // WinScreen gets the video height plus the top bar. This
                                    // unrotated non-maximized branch never calls ffplay_change.
                                    WinScreen.Height = screenVedioHeight + TopGrid.Height;

                                    this.UpdateLayout();
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    log.Debug(string.Format("807 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                    log.Debug(string.Format("808 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    VideoCtrl1.ResumeLayout(true);
                                    VideoCtrl1.Update();
                                    log.Debug(string.Format("810 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    this.UpdateLayout();

                                    if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                    {
                                        VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                        VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    }
                                }
                                // BACK_CLOSE keeps the same H * s video height as BACK_OPEN. The
                                // bottom bar is added to the window instead of being taken out of
                                // the video.
                                if (obj.Bar_state == Navigationbar_state.BACK_CLOSE)
                                {

                                    Grid.SetRowSpan(ReconnectGrid, 1);
                                    DataReportHelper.ReportH009();
                                    BottomGrid.Visibility = Visibility.Visible;

                                    screenVedioHeight = Math.Floor(H * s);
                                    screenVedioWidth = Math.Floor(screenVedioHeight * widthWin / heightWin);

                                    TopGrid.Height = Convert.ToInt32((TopHight * maxHeight / defaultW));
                                    // The bottom bar height uses the same scale as the icons. For
                                    // example, bottomHeight 48 at maxHeight 1440 and defaultW 1080
                                    // gives 64.
                                    BottomGrid.Height = Convert.ToInt32((bottomHeight * maxHeight / defaultW));

                                    //根据窗体大小设置圆角范围
                                    WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(screenVedioWidth / dpixishu) + tempW, Convert.ToInt32(Convert.ToInt32(screenVedioHeight + TopGrid.Height + BottomGrid.Height) / dpixishu));
                                    ImKeep.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    NewWinButton.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    NewWinButton.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    ImCastNaBack.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                    ImCastNaBack.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                    ImCastNaMain.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                    ImCastNaMain.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                    ImCastNaApp.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                    ImCastNaApp.Height = Convert.ToInt32(bottomHeight * maxHeight / defaultW);

                                    ContentGrid.Width = screenVedioWidth;
                                    ContentGrid.Height = screenVedioHeight;
                                    VB.Width = screenVedioWidth + tempW;
                                    VB.Height = screenVedioHeight + tempH;

                                    WinScreen.Width = screenVedioWidth;
                                    // The window content grows by both bars around the unchanged
                                    // video height.
                                    WinScreen.Height = screenVedioHeight + BottomGrid.Height + TopGrid.Height;
                                    if (obj.NotKeepPosition)
                                    {
                                        var p = GetCurrentWindowRect();
                                        Top = Convert.ToDouble(p.Y) * dpixishu + Convert.ToInt32((p.Height * dpixishu - this.Height) / 2.0);
                                        Left = Convert.ToDouble(p.X) * dpixishu + Convert.ToInt32((p.Width * dpixishu - screenVedioWidth) / 2.0);
                                    }
                                    minTop = Top;
                                    minLeft = Left;
                                    SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                    this.UpdateLayout();
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    log.Debug(string.Format("901 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                    log.Debug(string.Format("902 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    VideoCtrl1.ResumeLayout(true);
                                    VideoCtrl1.Update();
                                    log.Debug(string.Format("904 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    this.UpdateLayout();
                                    if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                    {
                                        VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                        VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    }
                                }
                                // firstscrennstate is set to true after the unrotated
                                // non-maximized layout, whatever the bar state was, null included.
                                firstscrennstate = true;
                            }
                            else
                            {
                                // Rotated non-maximized layout: the host is heightWin wide by
                                // widthWin tall, and the video width is derived first, then its
                                // height.
                                wfhtp.Width = heightWin;
                                wfhtp.Height = widthWin;
                                
                                if (obj.Bar_state == Navigationbar_state.BACK_OPEN)
                                {
                                    Grid.SetRowSpan(ReconnectGrid, 2);
                                    DataReportHelper.ReportH008();
                                    RightMenu.Visibility = Visibility.Hidden;
                                    HpBottmGrid.Visibility = Visibility.Hidden;
                                    BottomGrid.Visibility = Visibility.Hidden;
                                    // The video width is the floored product of W and h, and the
                                    // height follows the widthWin:heightWin ratio. For example, a
                                    // width of 600 with widthWin 1080 and heightWin 2400 gives
                                    // floor(600 * 1080 / 2400) = 270.
                                    screenVedioWidth = Math.Floor((W * h));
                                    screenVedioHeight = Math.Floor(screenVedioWidth * widthWin / heightWin);

                                    TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);
                                    //根据窗体大小设置圆角范围
                                    WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(screenVedioWidth / dpixishu) + tempW, Convert.ToInt32(Convert.ToInt32((W * h * widthWin / heightWin)) + Convert.ToInt32(TopHight * maxHeight / defaultW) / dpixishu));
                                    ImKeep.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    NewWinButton.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    NewWinButton.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    ContentGrid.Width = screenVedioWidth;
                                    ContentGrid.Height = screenVedioHeight;
                                    VB.Width = screenVedioWidth + tempW;
                                    VB.Height = screenVedioHeight + tempH;
                                    WinScreen.Width = screenVedioWidth;
                                    // Only the top bar is added to WinScreen's height, because the
                                    // bottom bar is hidden in this state.
                                    WinScreen.Height = screenVedioHeight + TopGrid.Height;
                                    if (obj.NotKeepPosition)
                                    {
                                        var p = GetCurrentWindowRect();
                                        Top = Convert.ToDouble(p.Y) * dpixishu + Convert.ToInt32((p.Height * dpixishu - this.Height) / 2.0);
                                        Left = Convert.ToDouble(p.X) * dpixishu + Convert.ToInt32((p.Width * dpixishu - screenVedioWidth) / 2.0);
                                    }
                                    minTop = Top;
                                    minLeft = Left;
                                    SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                    this.UpdateLayout();
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    log.Debug(string.Format("997 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                    log.Debug(string.Format("998 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    VideoCtrl1.ResumeLayout(true);
                                    VideoCtrl1.Update();
                                    log.Debug(string.Format("1000 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    this.UpdateLayout();
                                    if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                    {
                                        VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                        VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    }
                                    // Rotated non-maximized changes from the phone do resize the
                                    // player, with heightWin passed first.
                                    if (obj.FromPhoneCMD && StreamIsOK)
                                    {
                                        CurrentObj.ffplay_change(heightWin, widthWin, 1, 1);
                                    }

                                }
                                // In BACK_CLOSE the reconnect overlay still spans two rows.
                                // WinScreen's height still leaves out the bottom bar, even when
                                // that bar is made visible.
                                if (obj.Bar_state == Navigationbar_state.BACK_CLOSE)
                                {
                                    Grid.SetRowSpan(ReconnectGrid, 2);
                                    DataReportHelper.ReportH009();
              
                                    // Bottom-bar visibility here depends on
                                    // ConstDefine.IsHighMachine(): true shows it. This is the
                                    // opposite sense of the IsHighOpen test in the maximized
                                    // rotated layout, where true hides it.
                                    if (ConstDefine.IsHighMachine())
                                    {
                                        BottomGrid.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        BottomGrid.Visibility = Visibility.Hidden;
                                    }
                                    screenVedioWidth = Math.Floor((W * h));
                                    screenVedioHeight = Math.Floor(screenVedioWidth * widthWin / heightWin);

                                    TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / defaultW);
                                    //根据窗体大小设置圆角范围
                                    WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(screenVedioWidth / dpixishu) + tempW, Convert.ToInt32(Convert.ToInt32(screenVedioWidth * widthWin / heightWin) + Convert.ToInt32(TopGrid.Height) / dpixishu));
                                    ImKeep.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImMin.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    Immax.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    ImColse.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    NewWinButton.Width = Convert.ToInt32(24.0 * maxHeight / defaultW);
                                    NewWinButton.Height = Convert.ToInt32(24.0 * maxHeight / defaultW);

                                    //竖屏右侧按键
                                    HpBottmGrid.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                    // These side columns are as wide as the scaled bottom bar.
                                    // Their height is screenVedioWidth * widthWin / heightWin,
                                    // which is the unfloored video height.
                                    HpBottmGrid.Height = Convert.ToInt32((screenVedioWidth * widthWin / heightWin));
                                    RightMenu.Width = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                                    RightMenu.Height = Convert.ToInt32((screenVedioWidth * widthWin / heightWin));

                                    HpImCastNaBack.Width = Convert.ToInt32(48.0 * maxHeight / defaultW);
                                    HpImCastNaBack.Height = Convert.ToInt32(48.0 * maxHeight / defaultW);
                                    HpImCastNaMain.Width = Convert.ToInt32(48.0 * maxHeight / defaultW);
                                    HpImCastNaMain.Height = Convert.ToInt32(48.0 * maxHeight / defaultW);
                                    HpImCastNaApp.Width = Convert.ToInt32(48.0 * maxHeight / defaultW);
                                    HpImCastNaApp.Height = Convert.ToInt32(48.0 * maxHeight / defaultW);

                                    ContentGrid.Width = screenVedioWidth;
                                    ContentGrid.Height = screenVedioHeight;
                                    VB.Width = screenVedioWidth + tempW;
                                    VB.Height = screenVedioHeight + tempH;
                                    WinScreen.Width = screenVedioWidth;
                                    WinScreen.Height = screenVedioHeight + TopGrid.Height ;
                                    if (obj.NotKeepPosition)
                                    {
                                        var p = GetCurrentWindowRect();
                                        Top = Convert.ToDouble(p.Y) * dpixishu + Convert.ToInt32((p.Height * dpixishu - this.Height) / 2.0);
                                        Left = Convert.ToDouble(p.X) * dpixishu + Convert.ToInt32((p.Width * dpixishu - screenVedioWidth) / 2.0);
                                    }
                                    minTop = Top;
                                    minLeft = Left;
                                    SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                    this.UpdateLayout();
                                    VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                    VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    log.Debug(string.Format("1099 wfhtp:w:{0},h:{1}  ", VB.ActualWidth, VB.ActualHeight));
                                    log.Debug(string.Format("1100 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    VideoCtrl1.ResumeLayout(true);
                                    VideoCtrl1.Update();
                                    log.Debug(string.Format("1102 wfhtp:w:{0},h:{1}  ", VideoCtrl1.Width, VideoCtrl1.Height));
                                    this.UpdateLayout();

                                    if (VideoCtrl1.Width != Convert.ToInt32(VB.ActualWidth / dpixishu) || VideoCtrl1.Height != Convert.ToInt32(VB.ActualHeight / dpixishu))
                                    {
                                        VideoCtrl1.Width = Convert.ToInt32(VB.ActualWidth / dpixishu);
                                        VideoCtrl1.Height = Convert.ToInt32(VB.ActualHeight / dpixishu);
                                    }
                                    if (obj.FromPhoneCMD && StreamIsOK)
                                    {
                                        CurrentObj.ffplay_change(heightWin, widthWin, 1, 1);
                                    }
                                }

                                // firstscrennstate is set after the rotated non-maximized layout
                                // as well.
                                firstscrennstate = true;
                            }

                            // The region for the whole non-maximized window comes from its current
                            // Width and Height after SetWidthHeight.
                            WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32(this.Height / dpixishu));

                        }
                        // Forces layout once more before deciding on the delayed player update.
                        this.UpdateLayout();
                        // The delayed resize is skipped only for the non-maximized unrotated
                        // layout. Every maximized layout and every rotated one can schedule it.
                        if (!isMax && VideoRotation == 0)
                        {

                        }
                        else
                        {
                            // Without SDLInited, nothing is scheduled.
                            if (SDLInited)
                            {
                                // A worker thread waits one second and then posts to the window's
                                // Dispatcher. The player resize therefore happens after this
                                // handler returns, and the UI thread is not blocked while waiting.
                                Thread thdlj = new Thread(() =>
                                {
                                    System.Threading.Thread.Sleep(1000);

                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        log.Debug("TW===========2:" + heightWin.ToString() + ";" + widthWin.ToString());
                                        // StreamIsOK is read on the UI thread when the posted
                                        // action runs, not when it was scheduled, so a stream that
                                        // stopped in the meantime is left alone.
                                        if (StreamIsOK)
                                        {
                                            // With IsNewCast the size follows VideoRotation: 1
                                            // passes heightWin first, and any other value passes
                                            // widthWin first. Unlike the direct calls above, the
                                            // third argument here is 0.
                                            if (ConstDefine.IsNewCast)
                                            {

                                                if (VideoRotation == 1)
                                                    CurrentObj.ffplay_change(heightWin, widthWin, 0, 1);
                                                else
                                                {
                                                    CurrentObj.ffplay_change(widthWin, heightWin, 0, 1);
                                                }
                                                
                                            }
                                            else
                                            {
                                                // Otherwise the size comes from
                                                // ConstDefine.PhoneScreen split by 10000. The
                                                // quotient is the first argument and the remainder
                                                // the second, so an integer 12345678 gives 1234 and
                                                // 5678.
                                                CurrentObj.ffplay_change(Convert.ToInt32((ConstDefine.PhoneScreen / 10000)), Convert.ToInt32((ConstDefine.PhoneScreen % 10000)), 1, 1);
                                            }
                                        }
                                    }));
                                });
                                // IsBackground lets the process exit without waiting for this
                                // thread.
                                thdlj.IsBackground = true;
                                thdlj.Start();
                            }
                        }
                       

                    }
                    else
                    {
                        // screen_report makes no change here and falls through to the final layout
                        // pass and the clamp after the lock.
                        if (ConstDefine.ScreenState == screen_state.screen_report)
                        {
                            
                        }
                        else if (ConstDefine.ScreenState == screen_state.screen_off || ConstDefine.ScreenState == screen_state.strict_screen_encryption)
                        {
                            // The screenstate guard stops a repeated screen-off from being applied
                            // twice; strict_screen_encryption also records screen_off. The return
                            // releases the lock and also skips the work-area clamp and
                            // ResetSubSizeMessage at the end of the method.
                            if (screenstate == (int)screen_state.screen_off) {
                                return;
                            }
                            screenstate = Convert.ToInt32(screen_state.screen_off);
                            // SetBackground runs and BackgroundBG is shown before the current
                            // brushes are captured.
                            SetBackground();
                            //备份投影背景
                            BackgroundBG.Visibility = Visibility.Visible;
                            this.UpdateLayout();
                            // Each of the three backups is taken only if it is empty, so a backup
                            // already held is kept. A missing brush is backed up as solid black,
                            // so the restore always has something to set.
                            if (oldWfBg == null)
                            {
                                if (wfhtp.Background == null)
                                {
                                    oldWfBg = new SolidColorBrush(Colors.Black);
                                }
                                else
                                {
                                    oldWfBg = wfhtp.Background;
                                }
                            }

                            if (contentOldBg == null)
                            {
                                if (ContentGrid.Background == null)
                                {
                                    contentOldBg = new SolidColorBrush(Colors.Black);
                                }
                                else
                                {
                                    contentOldBg = ContentGrid.Background;
                                }
                            }
                            if (maincontentBg == null)
                            {
                                if (GridMain.Background == null)
                                {
                                    maincontentBg = new SolidColorBrush(Colors.Black);
                                }
                                else
                                {
                                    maincontentBg = GridMain.Background;
                                }
                            }

                            // The rotated maximized layout keeps black content backgrounds, and
                            // every other layout uses globalBackground.
                            if (VideoRotation == 1 && isMax) {
                                ContentGrid.Background = new SolidColorBrush(Colors.Black);
                                SPGrid.Background = new SolidColorBrush(Colors.Black);
                            } else {
                                ContentGrid.Background = this.FindResource("globalBackground") as Brush;
                                SPGrid.Background = this.FindResource("globalBackground") as Brush;
                            }

                            wfhtp.Background = new SolidColorBrush(Colors.Black);
                            GridMain.Background = this.FindResource("globalBackground") as Brush;
                            // wfhtp stays hidden while the screen is off, and the screen_on branch
                            // shows it again.
                            wfhtp.Visibility = Visibility.Hidden;
                            this.UpdateLayout();
                        }
                        else if (ConstDefine.ScreenState == screen_state.screen_on)
                        {
                            // The same guard applies here, so repeated screen_on messages return
                            // early without touching the layout.
                            if (screenstate == (int)screen_state.screen_on)
                            {
                                return;
                            }
                            screenstate = Convert.ToInt32(screen_state.screen_on);
                            // Each backed-up brush is restored and then cleared, so the next
                            // screen-off captures fresh brushes. The GridMain backup is applied to
                            // SPGrid as well.
                            if (oldWfBg != null)
                            {
                                wfhtp.Background = oldWfBg;
                            }
                            oldWfBg = null;
                            if (contentOldBg != null)
                            {
                                ContentGrid.Background = contentOldBg;
                            }
                            contentOldBg = null;
                            if (maincontentBg != null)
                            {
                                GridMain.Background = maincontentBg;
                                SPGrid.Background = maincontentBg;
                            }
                            maincontentBg = null;
                            wfhtp.Visibility = Visibility.Visible;
                            BackgroundBG.Visibility = Visibility.Hidden;
                            this.UpdateLayout();
                        }
                    }


                    // A final layout pass runs for whichever branch ran, including screen_report,
                    // which changed nothing.
                    this.UpdateLayout();
                }
                catch
                {
                }
            }

            // Post-processing outside the lock. Its exceptions are swallowed as well.
            try
            {
                // Keeps the right edge within the work-area width; only horizontal overflow is
                // checked. For example, a WorkArea width of 1920, ActualWidth 500 and Left 1600
                // give Left = 1920 - 500 = 1420.
                if (Left + this.ActualWidth > System.Windows.SystemParameters.WorkArea.Width)
                {
                    Left = System.Windows.SystemParameters.WorkArea.Width - this.ActualWidth;
                }
                //联动
                if (resizeW != null)
                {
                    // resizeW is moved onto this window first, then reset, then given this
                    // window's actual size, in that order.
                    resizeW.Left = Left;
                    resizeW.Top = Top;
                    ResetResizeWindow();
                    resizeW.Width = this.ActualWidth;
                    resizeW.Height = this.ActualHeight;
                }
                // Sent on the MVVM Light default Messenger to every recipient registered for
                // ResetSubSizeMessage, unless an exception earlier in this block stops it.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new ResetSubSizeMessage());
            }
            catch
            {
            }
        }
    }
}
