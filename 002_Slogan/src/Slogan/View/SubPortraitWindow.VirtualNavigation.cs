/*
 * Re-lays out the window's video view or switches it between a darkened and a normal appearance,
 * depending on a VirtualNavigationMessage. The handler logs the message, sets objState, then
 * queues all UI work onto the dispatcher under lockUIObj. When the message has no Screen_state, it
 * picks a layout by isMax, VideoRotation and objState. It then sizes ContentGrid, the wfhtp host
 * and WinScreen from a computed video size, clips the window with a rounded region, and may ask
 * CurrentObj to resize playback through ffplay_change. When Screen_state is set, it reads the
 * global ConstDefine.ScreenState instead, hiding the video host and saving backgrounds for black
 * or dim, or restoring them for bright.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Newtonsoft.Json;
using Slogan;
using Slogan.Dll;
using Slogan.Entity;
using Slogan.Entity.Message;
using Slogan.View.GlobalArrange;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;

namespace Slogan.View
{
    /// <summary>
    /// SubPortraitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SubPortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// Handles one VirtualNavigationMessage. The method body only logs and sets objState, and
        /// every UI change runs later on the dispatcher, so a caller on any thread returns before
        /// the layout has changed.
        /// </summary>
        private void ShowVirtualNavigationMessage(VirtualNavigationMessage obj)
        {
            // Both message fields are logged before anything else, so the log shows the raw
            // message even when the queued work later returns early.
            log.Debug("obj.Bar_state:" + obj.Bar_state);
            log.Debug("obj.Screen_state:" + obj.Screen_state);
            try
            {
                // objState is a field that the queued action reads when it runs, not a captured
                // copy, so the branches below follow its value at that moment. Any exception from
                // this assignment is swallowed by the empty catch.
                objState = Commonlib.Navigationbar_state.Hide;
            }
            catch (Exception)
            {
            }
            // BeginInvoke queues the action and returns at once. The named WPF elements may only
            // be touched on the dispatcher thread, which is why all layout work lives inside this
            // delegate.
            Dispatcher.BeginInvoke(new Action(delegate ()
           {
               // lockUIObj serializes this block against other code in the class that locks the
               // same object. The early returns further down leave through the lock statement, so
               // the lock is released on those paths too.
               lock (lockUIObj)
               {
                   // No Screen_state means a layout change. A value means a brightness change,
                   // handled in the else part, which tests ConstDefine.ScreenState rather than the
                   // value carried in obj.Screen_state.
                   if (!obj.Screen_state.HasValue)
                   {
                       // isMax selects the maximized layouts, which are sized from H, maxWidth and
                       // maxHeight. The non-maximized layouts instead scale H by s or W by h.
                       if (isMax)
                       {
                           // Maximized layouts show the CastBack image on the Immax button, and
                           // the rotated branch below does the same.
                           Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastBack.png"));
                           // VideoRotation 0 fits the video to the height left over by the bars.
                           // Any other value fits it to maxWidth and paints the surroundings
                           // black.
                           if (VideoRotation == 0)
                           {
                               // FindResource throws if the globalBackground key cannot be found.
                               // The as cast gives null when the resource is not a Brush.
                               ContentGrid.Background = this.FindResource("globalBackground") as System.Windows.Media.Brush;
                               SPGrid.Background = this.FindResource("globalBackground") as System.Windows.Media.Brush;

                               // The title bar is visible and TopMenu hidden for both
                               // navigation-bar states of this layout.
                               TopGrid.Visibility = Visibility.Visible;
                               TopMenu.Visibility = Visibility.Hidden;
                               // Show hides the bottom navigation bar and both side menus, so the
                               // video gets all of H except the title bar.
                               if (objState == Navigationbar_state.Show)
                               {
                                   DataReportHelper.ReportH008();
                                   BottomGrid.Visibility = Visibility.Hidden;
                                   RightMenu.Visibility = Visibility.Hidden;
                                   HpBottmGrid.Visibility = Visibility.Hidden;


                                   // TopHight is a size for a 1080-pixel-tall design and is scaled
                                   // by maxHeight/1080; the rest of H goes to the video. Example:
                                   // H 1440, TopHight 40 and maxHeight 1440 give a bar of 53.33,
                                   // so the video height is 1386.67, rounded to 1387.
                                   screenVedioHeight = Convert.ToInt32(H - TopHight * maxHeight / Convert.ToDouble(1080));
                                   // The width keeps the widthWin:heightWin ratio. Convert.ToInt32
                                   // rounds halves to even, so a height of 1000 at a 9:16 ratio
                                   // gives 562.5 and becomes 562.
                                   ScreenVedioWidth = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                   ContentGrid.Height = Convert.ToInt32(screenVedioHeight);
                                   ContentGrid.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                   // TopGrid.Height has to be set before the region call that
                                   // follows, because that call adds TopGrid.Height to the video
                                   // height.
                                   TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / Convert.ToDouble(1080));
                                   // Sizes are divided by dpixishu before going to the rounded
                                   // region, while window positions are multiplied by it. tempW
                                   // widens the region by the same margin that wfhtp gets.
                                   WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32((ScreenVedioWidth / dpixishu)) + tempW, Convert.ToInt32((Convert.ToInt32(screenVedioHeight) + TopGrid.Height) / dpixishu));

                                   #region change Title height

                                   // The title icons use the same 1080-based scale: ImKeep is 32
                                   // high and the three buttons are 24 square. For example, 24 at
                                   // maxHeight 1440 becomes 32.
                                   ImKeep.Height = Convert.ToInt32(32 * maxHeight / Convert.ToDouble(1080));

                                   ImMin.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImMin.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   #endregion
                                   #region 改变视频窗口和wfhtp
                                   // wfhtp gets the video size plus the tempW and tempH margins,
                                   // while ContentGrid and WinScreen keep the bare video width.
                                   wfhtp.Height = Convert.ToInt32(screenVedioHeight) + tempH;
                                   wfhtp.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin) + tempW;
                                   // WinScreen's height stacks the host height and the title bar
                                   // only, since the bottom bar is hidden in this state.
                                   WinScreen.Height = wfhtp.Height + TopGrid.Height;
                                   WinScreen.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                   // NotKeepPosition moves the window to the rectangle from
                                   // GetCurrentWindowRect, with its top at the rectangle's top and
                                   // centered horizontally. Example with dpixishu 1, rec.X 0,
                                   // rec.Width 1920 and a 562-wide video: Left = (1920 - 562) / 2
                                   // = 679.
                                   if (obj.NotKeepPosition)
                                   {
                                       System.Drawing.Rectangle rec = GetCurrentWindowRect();
                                       Top = Convert.ToDouble(rec.Y) * dpixishu;
                                       Left = (Convert.ToDouble(rec.X)) * dpixishu + Convert.ToInt32((rec.Width * dpixishu - ScreenVedioWidth) / 2);
                                   }
                                   // The maximized position is stored in maxTop and maxLeft
                                   // whether or not the window was just moved.
                                   maxTop = Top;
                                   maxLeft = Left;
                                   this.UpdateLayout();
                                   // Only messages marked FromPhoneCMD resize playback here, and
                                   // only while StreamIsOK. The size passed to ffplay_change is
                                   // the video size divided by dpixishu.
                                   if (obj.FromPhoneCMD && StreamIsOK)
                                   {
                                       CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 1, 1);
                                   }
                                   #endregion
                               }
                               // Hide shows the bottom navigation bar, so both bar heights are
                               // taken out of H before the video is sized.
                               if (objState == Navigationbar_state.Hide)
                               {
                                   DataReportHelper.ReportH009();
                                   BottomGrid.Visibility = Visibility.Visible;
                                   // Both bar heights use the maxHeight/1080 scale. For example,
                                   // bottomHeight 60 stays 60 at maxHeight 1080 and becomes 80 at
                                   // 1440.
                                   int tempBottom = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   int tempTop = Convert.ToInt32(TopHight * maxHeight / Convert.ToDouble(1080));

                                   // Example: H 1080 with bars of 40 and 60 leaves a video height
                                   // of 980. At a 9:16 ratio that gives a width of 551.25, rounded
                                   // to 551.
                                   screenVedioHeight = System.Convert.ToInt32(H - tempBottom - tempTop);
                                   ScreenVedioWidth = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                   ContentGrid.Height = Convert.ToInt32(screenVedioHeight);
                                   ContentGrid.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                   WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32((ScreenVedioWidth / dpixishu)) + tempW, Convert.ToInt32((Convert.ToInt32(screenVedioHeight) + tempTop + tempTop) / dpixishu));
                                   // The bar heights are assigned after the region call, which
                                   // uses the local tempTop value rather than reading the grids.
                                   TopGrid.Height = tempTop;
                                   BottomGrid.Height = tempBottom;

                                   #region change Title height

                                   ImKeep.Height = Convert.ToInt32(32 * maxHeight / Convert.ToDouble(1080));

                                   ImMin.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImMin.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   #endregion
                                   #region change BottomGrid height
                                   // The three bottom-bar icons are square, each side being
                                   // bottomHeight scaled by maxHeight/1080.
                                   ImCastNaBack.Width = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   ImCastNaBack.Height = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   ImCastNaMain.Width = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   ImCastNaMain.Height = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   ImCastNaApp.Width = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   ImCastNaApp.Height = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   #endregion
                                   #region

                                   wfhtp.Height = Convert.ToInt32(screenVedioHeight) + tempH;
                                   wfhtp.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin) + tempW;
                                   // In this state WinScreen stacks the host, the title bar and
                                   // the bottom bar.
                                   WinScreen.Height = wfhtp.Height + TopGrid.Height + BottomGrid.Height;
                                   WinScreen.Width = Convert.ToInt32(screenVedioHeight * widthWin / heightWin);
                                   if (obj.NotKeepPosition)
                                   {
                                       System.Drawing.Rectangle rec = GetCurrentWindowRect();
                                       Top = Convert.ToDouble(rec.Y) * dpixishu;
                                       Left = (Convert.ToDouble(rec.X)) * dpixishu + Convert.ToInt32((rec.Width * dpixishu - ScreenVedioWidth) / 2);
                                   }
                                   maxTop = Top;
                                   maxLeft = Left;
                                   // SetWidthHeight receives the window's MinWidth and MinHeight
                                   // as they stand before the layout pass that follows.
                                   SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                   this.UpdateLayout();
                                   if (obj.FromPhoneCMD && StreamIsOK)
                                   {
                                       CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 1, 1);
                                   }
                                   #endregion
                               }
                               // After either navigation state, the region is reapplied from the
                               // window's current Width and Height. This replaces the region that
                               // was set inside the branch.
                               WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32(this.Height / dpixishu));
                           }
                           else
                           {
                               Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/images/CastBack.png"));
                               #region 横屏
                               // Every container behind the video is painted black in the rotated
                               // maximized layout, so any area around the video shows black.
                               WinScreen.Background = System.Windows.Media.Brushes.Black;
                               GridMain.Background = System.Windows.Media.Brushes.Black;
                               SPGrid.Background = System.Windows.Media.Brushes.Black;
                               ContentGrid.Background = System.Windows.Media.Brushes.Black;
                               wfhtp.Background = System.Windows.Media.Brushes.Black;

                               #endregion
                               // Show and Hide compute the same video size here. They differ in
                               // which grids they hide and whether the side menus are resized.
                               if (objState == Navigationbar_state.Show)
                               {
                                   DataReportHelper.ReportH008();
                                   RightMenu.Visibility = Visibility.Hidden;
                                   HpBottmGrid.Visibility = Visibility.Hidden;
                                   BottomGrid.Visibility = Visibility.Hidden;
                                   TopGrid.Visibility = Visibility.Hidden;

                                   // The video fills maxWidth and the height follows the ratio.
                                   // For example, maxWidth 1920 with widthWin 9 and heightWin 16
                                   // gives 1080.
                                   ScreenVedioWidth = maxWidth;
                                   screenVedioHeight = Convert.ToInt32(maxWidth * widthWin / heightWin);

                                   // The region height is maxHeight plus 2, divided by dpixishu,
                                   // independent of the video height. TopGrid is hidden but still
                                   // sized so that it fits if it is shown later.
                                   WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(maxWidth / dpixishu) + tempW, Convert.ToInt32((maxHeight + 2) / dpixishu));
                                   TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / Convert.ToDouble(1080));
                                   #region change TopGrid height

                                   ImKeep.Height = Convert.ToInt32(32 * maxHeight / Convert.ToDouble(1080));

                                   ImMin.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImMin.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   #endregion
                                   ContentGrid.Width = ScreenVedioWidth;
                                   ContentGrid.Height = screenVedioHeight;

                                   wfhtp.Width = ScreenVedioWidth;
                                   wfhtp.Height = screenVedioHeight;
                                   WinScreen.Width = ScreenVedioWidth;
                                   // WinScreen takes the full maxHeight even when the video
                                   // computed above is shorter.
                                   WinScreen.Height = maxHeight;
                                   // Unlike the unrotated layouts, the window is placed at the
                                   // rectangle's top-left without centering, and maxTop and
                                   // maxLeft are not updated here.
                                   if (obj.NotKeepPosition)
                                   {
                                       System.Drawing.Rectangle rec = GetCurrentWindowRect();
                                       Top = Convert.ToDouble(rec.Y) * dpixishu;
                                       Left = (Convert.ToDouble(rec.X)) * dpixishu;
                                   }
                                   if (obj.FromPhoneCMD && StreamIsOK)
                                   {
                                       CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 1, 1);
                                   }
                               }
                               // Hide also hides both the title and bottom bars. What it adds over
                               // Show is sizing the side menus and their icons.
                               if (objState == Navigationbar_state.Hide)
                               {
                                   DataReportHelper.ReportH009();
                                   #region bottom switch

                                   BottomGrid.Visibility = Visibility.Hidden;
                                   TopGrid.Visibility = Visibility.Hidden;
                                   #endregion

                                   ScreenVedioWidth = maxWidth;
                                   screenVedioHeight = Convert.ToInt32(maxWidth * widthWin / heightWin);

                                   WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(maxWidth / dpixishu) + tempW, Convert.ToInt32((maxHeight + 2) / dpixishu));
                                   TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / Convert.ToDouble(1080));

                                   #region change TopGrid height

                                   ImKeep.Height = Convert.ToInt32(32 * maxHeight / Convert.ToDouble(1080));

                                   ImMin.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImMin.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   #endregion
                                   #region change BottomGrid height

                                   // The side menus are 64 design pixels wide and as tall as the
                                   // video, and their icons are 48 square, all scaled by
                                   // maxHeight/1080. The visibility of RightMenu and HpBottmGrid
                                   // is left as it was.
                                   HpBottmGrid.Width = Convert.ToInt32(64 * maxHeight / Convert.ToDouble(1080));
                                   HpBottmGrid.Height = Convert.ToInt32(maxWidth * widthWin / heightWin);
                                   RightMenu.Width = Convert.ToInt32(64 * maxHeight / Convert.ToDouble(1080));
                                   RightMenu.Height = Convert.ToInt32(maxWidth * widthWin / heightWin);
                                   HpImCastNaBack.Width = Convert.ToInt32(48 * maxHeight / Convert.ToDouble(1080));
                                   HpImCastNaBack.Height = Convert.ToInt32(48 * maxHeight / Convert.ToDouble(1080));
                                   HpImCastNaMain.Width = Convert.ToInt32(48 * maxHeight / Convert.ToDouble(1080));
                                   HpImCastNaMain.Height = Convert.ToInt32(48 * maxHeight / Convert.ToDouble(1080));
                                   HpImCastNaApp.Width = Convert.ToInt32(48 * maxHeight / Convert.ToDouble(1080));
                                   HpImCastNaApp.Height = Convert.ToInt32(48 * maxHeight / Convert.ToDouble(1080));

                                   #endregion

                                   // ContentGrid and wfhtp take the bare video size here, with no
                                   // tempW or tempH margin.
                                   ContentGrid.Width = ScreenVedioWidth;
                                   ContentGrid.Height = screenVedioHeight;

                                   wfhtp.Width = ScreenVedioWidth;
                                   wfhtp.Height = screenVedioHeight;
                                   WinScreen.Width = ScreenVedioWidth;
                                   WinScreen.Height = maxHeight;
                                   if (obj.NotKeepPosition)
                                   {
                                       System.Drawing.Rectangle rec = GetCurrentWindowRect();
                                       Top = Convert.ToDouble(rec.Y) * dpixishu;
                                       Left = (Convert.ToDouble(rec.X)) * dpixishu;
                                   }
                                   if (obj.FromPhoneCMD && StreamIsOK)
                                   {
                                       CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 1, 1);
                                   }
                               }
                               // This reapplies the rotated layout's region from the window's
                               // current Width, and from its Height plus 2.
                               WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32((this.Height + 2) / dpixishu));
                           }
                       }
                       else
                       {
                           // Non-maximized layouts put the globalBackground brush behind the video
                           // whatever the rotation.
                           ContentGrid.Background = this.FindResource("globalBackground") as System.Windows.Media.Brush;
                           SPGrid.Background = this.FindResource("globalBackground") as System.Windows.Media.Brush;
                           if (VideoRotation == 0)
                           {
                               // Show hides the bottom bar and both side menus, leaving the title
                               // bar above the video.
                               if (objState == Navigationbar_state.Show)
                               {
                                   DataReportHelper.ReportH008();
                                   BottomGrid.Visibility = Visibility.Hidden;
                                   RightMenu.Visibility = Visibility.Hidden;
                                   HpBottmGrid.Visibility = Visibility.Hidden;
                                   // Math.Floor truncates instead of rounding. Example: H 1080 and
                                   // s 0.75 give 810, and a 9:16 ratio gives floor(455.625) = 455.
                                   screenVedioHeight = Math.Floor(H * s);
                                   ScreenVedioWidth = Math.Floor(screenVedioHeight * widthWin / heightWin);

                                   TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / Convert.ToDouble(1080));
                                   // The region height adds the scaled title bar to the video
                                   // height before dividing by dpixishu, plus tempW on the width
                                   // as elsewhere.
                                   WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32((ScreenVedioWidth / dpixishu)) + tempW, Convert.ToInt32(Convert.ToInt32(screenVedioHeight + TopHight * maxHeight / Convert.ToDouble(1080)) / dpixishu));
                                   #region change Title height

                                   ImKeep.Height = Convert.ToInt32(32 * maxHeight / Convert.ToDouble(1080));

                                   ImMin.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImMin.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   #endregion
                                   #region 改变视频窗口和wfhtp
                                   ContentGrid.Width = ScreenVedioWidth;
                                   ContentGrid.Height = screenVedioHeight;

                                   // In non-maximized layouts wfhtp is the only element that gets
                                   // the tempW and tempH margins.
                                   wfhtp.Width = ScreenVedioWidth + tempW;
                                   wfhtp.Height = screenVedioHeight + tempH;
                                   // Here NotKeepPosition centers both ways: vertically with
                                   // this.Height as it is before SetWidthHeight and layout,
                                   // horizontally with the video width. Example with rec
                                   // 0,0,1920,1080, dpixishu 1, Height 900 and width 455: Top is
                                   // 90, and Left is 732.5, rounded to 732.
                                   if (obj.NotKeepPosition)
                                   {
                                       System.Drawing.Rectangle rec = GetCurrentWindowRect();
                                       Top = (Convert.ToDouble(rec.Y)) * dpixishu + Convert.ToInt32((rec.Height * dpixishu - this.Height) / 2);
                                       Left = (Convert.ToDouble(rec.X)) * dpixishu + Convert.ToInt32((rec.Width * dpixishu - ScreenVedioWidth) / 2);
                                   }
                                   // minTop and minLeft keep the non-maximized position, separate
                                   // from maxTop and maxLeft.
                                   minTop = Top;
                                   minLeft = Left;
                                   SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                   WinScreen.Width = ScreenVedioWidth;
                                   WinScreen.Height = screenVedioHeight + TopGrid.Height;
                                   this.UpdateLayout();
                                   #endregion
                               }
                               // Hide adds the bottom bar to WinScreen and the region but not to
                               // the video. The video stays at floor(H * s) and the window grows
                               // taller, unlike the maximized layout, where the video shrinks.
                               if (objState == Navigationbar_state.Hide)
                               {
                                   DataReportHelper.ReportH009();
                                   BottomGrid.Visibility = Visibility.Visible;
                                   screenVedioHeight = Math.Floor(H * s);
                                   ScreenVedioWidth = Math.Floor(screenVedioHeight * widthWin / heightWin);

                                   TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / Convert.ToDouble(1080));

                                   // BottomGrid.Height must be set before the region call below,
                                   // because that call adds both bar heights to the video height.
                                   BottomGrid.Height = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32((ScreenVedioWidth / dpixishu)) + tempW, Convert.ToInt32(Convert.ToInt32(screenVedioHeight + TopGrid.Height + BottomGrid.Height) / dpixishu));
                                   #region change Title height

                                   ImKeep.Height = Convert.ToInt32(32 * maxHeight / Convert.ToDouble(1080));

                                   ImMin.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImMin.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   #endregion

                                   #region change BottomGrid height
                                   ImCastNaBack.Width = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   ImCastNaBack.Height = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   ImCastNaMain.Width = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   ImCastNaMain.Height = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   ImCastNaApp.Width = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   ImCastNaApp.Height = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   #endregion
                                   #region 改变视频窗口和wfhtp
                                   ContentGrid.Width = ScreenVedioWidth;
                                   ContentGrid.Height = screenVedioHeight;

                                   wfhtp.Width = ScreenVedioWidth + tempW;
                                   wfhtp.Height = screenVedioHeight + tempH;
                                   WinScreen.Width = ScreenVedioWidth;
                                   // WinScreen here stacks the video, the bottom bar and the title
                                   // bar, without wfhtp's tempH margin.
                                   WinScreen.Height = screenVedioHeight + BottomGrid.Height + TopGrid.Height;
                                   if (obj.NotKeepPosition)
                                   {
                                       System.Drawing.Rectangle rec = GetCurrentWindowRect();
                                       Top = (Convert.ToDouble(rec.Y)) * dpixishu + Convert.ToInt32((rec.Height * dpixishu - this.Height) / 2);
                                       Left = (Convert.ToDouble(rec.X)) * dpixishu + Convert.ToInt32((rec.Width * dpixishu - ScreenVedioWidth) / 2);
                                   }
                                   minTop = Top;
                                   minLeft = Left;
                                   SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                   this.UpdateLayout();
                                   #endregion
                               }
                               // firstscrennstate is set after either unrotated non-maximized
                               // state, and likewise after the rotated ones below.
                               firstscrennstate = true;
                           }
                           else
                           {
                               // Rotated non-maximized layouts start from the width, W times h.
                               // The height is that width times widthWin/heightWin, the same ratio
                               // the unrotated layouts use to go from height to width.
                               if (objState == Navigationbar_state.Show)
                               {
                                   DataReportHelper.ReportH008();
                                   RightMenu.Visibility = Visibility.Hidden;
                                   HpBottmGrid.Visibility = Visibility.Hidden;
                                   BottomGrid.Visibility = Visibility.Hidden;

                                   // Example: W 1920 and h 0.5 give a width of 960. With widthWin
                                   // 9 and heightWin 16 the height is 540.
                                   ScreenVedioWidth = System.Convert.ToInt32(W * h);
                                   screenVedioHeight = Convert.ToInt32(ScreenVedioWidth * widthWin / heightWin);
                                   // TopGrid.Height is set before the region call because that
                                   // call reads it.
                                   TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / Convert.ToDouble(1080));
                                   WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32((ScreenVedioWidth / dpixishu)) + tempW, Convert.ToInt32(Convert.ToInt32(((W) * h) * widthWin / heightWin) + TopGrid.Height / dpixishu));
                                   #region change TopGrid height

                                   ImKeep.Height = Convert.ToInt32(32 * maxHeight / Convert.ToDouble(1080));

                                   ImMin.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImMin.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   #endregion
                                   #region 改变视频窗口和wfhtp
                                   ContentGrid.Width = ScreenVedioWidth;
                                   ContentGrid.Height = screenVedioHeight;

                                   wfhtp.Width = ScreenVedioWidth + tempW;
                                   wfhtp.Height = screenVedioHeight + tempH;
                                   WinScreen.Width = ScreenVedioWidth;
                                   WinScreen.Height = screenVedioHeight + TopGrid.Height;
                                   if (obj.NotKeepPosition)
                                   {
                                       System.Drawing.Rectangle rec = GetCurrentWindowRect();
                                       Top = (Convert.ToDouble(rec.Y)) * dpixishu + Convert.ToInt32((rec.Height * dpixishu - this.Height) / 2);
                                       Left = (Convert.ToDouble(rec.X)) * dpixishu + Convert.ToInt32((rec.Width * dpixishu - ScreenVedioWidth) / 2);
                                   }
                                   minTop = Top;
                                   minLeft = Left;
                                   SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                   this.UpdateLayout();
                                   // In the rotated non-maximized states FromPhoneCMD resizes
                                   // playback immediately, as the maximized states do, whereas the
                                   // unrotated non-maximized states do not.
                                   if (obj.FromPhoneCMD && StreamIsOK)
                                   {
                                       CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 1, 1);
                                   }
                                   #endregion
                               }
                               if (objState == Navigationbar_state.Hide)
                               {
                                   DataReportHelper.ReportH009();
                                   // Hide collapses the side menus so they take no layout space,
                                   // while Show only hides them.
                                   RightMenu.Visibility = Visibility.Collapsed;
                                   HpBottmGrid.Visibility = Visibility.Collapsed;
                                   BottomGrid.Visibility = Visibility.Visible;
                                   ScreenVedioWidth = System.Convert.ToInt32(W * h);
                                   screenVedioHeight = Convert.ToInt32(ScreenVedioWidth * widthWin / heightWin);
                                   TopGrid.Height = Convert.ToInt32(TopHight * maxHeight / Convert.ToDouble(1080));
                                   WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32((ScreenVedioWidth / dpixishu)) + tempW, Convert.ToInt32(Convert.ToInt32(((ScreenVedioWidth)) * widthWin / heightWin) + TopGrid.Height / dpixishu));
                                   #region change Title height

                                   ImKeep.Height = Convert.ToInt32(32 * maxHeight / Convert.ToDouble(1080));

                                   ImMin.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImMin.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   Immax.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Width = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   ImColse.Height = Convert.ToInt32(24 * maxHeight / Convert.ToDouble(1080));
                                   #endregion
                                   #region change BottomGrid height
                                   // Only BottomGrid's height is set here; its icons keep the
                                   // sizes from earlier calls.
                                   BottomGrid.Height = Convert.ToInt32(bottomHeight * maxHeight / Convert.ToDouble(1080));
                                   #endregion
                                   #region 改变视频窗口和wfhtp
                                   ContentGrid.Width = ScreenVedioWidth;
                                   ContentGrid.Height = screenVedioHeight;

                                   wfhtp.Width = ScreenVedioWidth + tempW;
                                   wfhtp.Height = screenVedioHeight + tempH;
                                   WinScreen.Width = ScreenVedioWidth;
                                   // WinScreen includes the bottom bar, so the window grows by its
                                   // height while the video size stays W times h.
                                   WinScreen.Height = screenVedioHeight + TopGrid.Height + BottomGrid.Height;
                                   if (obj.NotKeepPosition)
                                   {
                                       System.Drawing.Rectangle rec = GetCurrentWindowRect();
                                       Top = (Convert.ToDouble(rec.Y)) * dpixishu + Convert.ToInt32((rec.Height * dpixishu - this.Height) / 2);
                                       Left = (Convert.ToDouble(rec.X)) * dpixishu + Convert.ToInt32((rec.Width * dpixishu - ScreenVedioWidth) / 2);
                                   }
                                   minTop = Top;
                                   minLeft = Left;
                                   SetWidthHeight(this, this.MinWidth, this.MinHeight);
                                   this.UpdateLayout();
                                   if (obj.FromPhoneCMD && StreamIsOK)
                                   {
                                       CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 1, 1);
                                   }
                                   #endregion
                               }
                               firstscrennstate = true;
                           }
                           // This reapplies the region from the window's current Width and Height
                           // for both non-maximized rotations.
                           WindowUIHelper.SetFormRoundRectRgn(this, radius, Convert.ToInt32(this.Width / dpixishu) + tempW, Convert.ToInt32((this.Height) / dpixishu));

                       }
                       this.UpdateLayout();
                       // Maximized or rotated layouts schedule a second playback resize, but only
                       // once SDLInited is true.
                       if (isMax || VideoRotation != 0)
                       {
                           if (SDLInited)
                           {
                               // The worker waits one second and then queues the resize back onto
                               // the dispatcher. The call reads ScreenVedioWidth and
                               // screenVedioHeight when it runs, so a layout applied within that
                               // second determines the size passed.
                               System.Threading.Thread td_thread = new System.Threading.Thread(new ThreadStart(() =>
                               {
                                   Thread.Sleep(1000);
                                   this.Dispatcher.BeginInvoke(new Action(() =>
                                   {
                                       // StreamIsOK and CurrentObj are checked again because
                                       // either may have changed during the wait.
                                       if (StreamIsOK && CurrentObj != null)
                                       {
                                           CurrentObj.ffplay_change(Convert.ToInt32(ScreenVedioWidth / dpixishu), Convert.ToInt32(screenVedioHeight / dpixishu), 1, 1);
                                       }
                                   }));
                               }));
                               // IsBackground lets the process exit without waiting for this
                               // sleeping thread.
                               td_thread.IsBackground = true;
                               td_thread.Start();
                           }
                       }
                   }
                   else
                   {
                       // Off_screen changes nothing here and still reaches the final UpdateLayout.
                       if (ConstDefine.ScreenState == Commonlib.screen_state.Off_screen)
                       {
                           // 锁屏时不做处理
                       }
                       else if (ConstDefine.ScreenState == Commonlib.screen_state.Black_screen || ConstDefine.ScreenState == Commonlib.screen_state.Dim_screen)
                       {
                           // screenstate is an int. This branch returns when it holds 0, which
                           // also skips the final UpdateLayout; otherwise it stores Black_screen's
                           // integer value.
                           if (screenstate == 0)
                           {
                               return;
                           }
                           screenstate = Convert.ToInt32(Commonlib.screen_state.Black_screen);
                           // SetBackground runs first, then BackgroundBG is made visible and laid
                           // out before the brushes are swapped.
                           SetBackground();
                           BackgroundBG.Visibility = System.Windows.Visibility.Visible;
                           this.UpdateLayout();
                           #region 背景颜色切换
                           // Each original brush is saved only while its field is null, so a
                           // repeated black or dim message does not overwrite the saved brushes
                           // with the black ones set below. A null background is saved as a black
                           // brush so that restoring gives a defined result.
                           if (oldWfBg == null)
                           {
                               if (wfhtp.Background == null)
                               {
                                   oldWfBg = new SolidColorBrush(System.Windows.Media.Colors.Black);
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
                                   contentOldBg = new SolidColorBrush(System.Windows.Media.Colors.Black);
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
                                   maincontentBg = new SolidColorBrush(System.Windows.Media.Colors.Black);
                               }
                               else
                               {
                                   maincontentBg = GridMain.Background;
                               }
                           }
                           // Only the maximized layout with VideoRotation 1 gets black behind the
                           // video; every other case gets globalBackground.
                           if (VideoRotation == 1 && isMax)
                           {
                               //横屏时候
                               ContentGrid.Background = new SolidColorBrush(System.Windows.Media.Colors.Black);
                               SPGrid.Background = new SolidColorBrush(System.Windows.Media.Colors.Black);
                           }
                           else
                           {
                               ContentGrid.Background = this.FindResource("globalBackground") as System.Windows.Media.Brush;
                               SPGrid.Background = this.FindResource("globalBackground") as System.Windows.Media.Brush;
                           }
                           // wfhtp and GridMain are blackened before the host is hidden, so the
                           // area stays black while the overlay is shown.
                           wfhtp.Background = new SolidColorBrush(System.Windows.Media.Colors.Black);
                           GridMain.Background = new SolidColorBrush(System.Windows.Media.Colors.Black);
                           #endregion
                           wfhtp.Visibility = System.Windows.Visibility.Hidden;
                           this.UpdateLayout();
                       }
                       else if (ConstDefine.ScreenState == Commonlib.screen_state.Bright_screen)
                       {
                           // This returns when screenstate is 2, which also skips the final
                           // UpdateLayout; otherwise it stores Bright_screen's integer value.
                           if (screenstate == 2)
                           {
                               return;
                           }
                           screenstate = Convert.ToInt32(Commonlib.screen_state.Bright_screen);
                           #region 亮屏背景切换
                           // Only brushes that were saved are restored. Each field is then cleared
                           // so that the next black or dim message saves fresh values.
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
                               // SPGrid receives GridMain's saved brush, because no separate brush
                               // was saved for SPGrid.
                               SPGrid.Background = maincontentBg;
                           }
                           maincontentBg = null;
                           // The video host is shown again and the BackgroundBG overlay hidden,
                           // reversing the black or dim state.
                           wfhtp.Visibility = System.Windows.Visibility.Visible;
                           BackgroundBG.Visibility = System.Windows.Visibility.Hidden;
                           this.UpdateLayout();
                           #endregion
                       }
                   }
                   // This final layout pass runs for every path that did not return early,
                   // including Off_screen.
                   this.UpdateLayout();
               }
           }));
        }
    }
}
