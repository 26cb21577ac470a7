/*
 * Manages the extra mirror windows (SubPortraitWindow) that this portrait window opens for phone
 * apps, and handles screenshots, window sizing and connection messages. OpenSubView,
 * OpenSubWindowByPhoneAct and NewAppAct each take a free port from ConstDefine.GetCanUsedPort(),
 * build a SubPortraitWindow and load the app icon into it. The first two also enforce a limit on
 * open sub-windows and send a JSON "cmd" message over the WebSocket. GetCap captures this window
 * through GDI and replaces the result with a hardware-decoded video frame when one can be fetched.
 * RegisterReBackMessage subscribes the reconnect, drag, hide and connect-OK handlers to MvvmLight
 * messages; the handlers move UI work onto this window's Dispatcher.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using InTheHand.Net.Bluetooth;
using log4net;
using Slogan.CommManager;
using ScreenGrabInfo = Slogan.CommManager.CommSynergy.ScreenGrabInfo;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity;
using Slogan.Entity.ConMessage;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Model;
using Slogan.Model.JsonMedol;
using Slogan.Model.Notice;
using Slogan.View.GlobalArrange;
using Slogan.View.ViewControl;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using RECT = Slogan.View.SubPortraitWindow.RECT;

namespace Slogan.View
{
	/// <summary>
	/// PortraitWindow.xaml 的交互逻辑
	/// </summary>
	public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
		{
         /// <summary>
         /// Opens a mirror window for the app held in ConstDefine.CurrentAppInfo. It checks the
         /// limits and a free port first, then sends the "open_mirage_window" command, and only
         /// then creates the local window. Every early return leaves CurrentAppInfo unchanged, so
         /// the same app can be tried again.
         /// </summary>
         private void OpenSubView()
         {
            if (!ConstDefine.CheckIsMultiWindow()) return;
            if (!CanNewWin)
            {
                return;
            }

            // Counts the SubPortraitWindow instances among all of the application's windows. A
            // count of exactly two triggers the limit handling below.
            int count = 0;

            foreach (Window w in System.Windows.Application.Current.Windows)
            {
                if (w is SubPortraitWindow)
                {
                    count++;
                }
            }

            if (count == 2)
            {
                // When this check returns true, the method shows a localized toast and stops.
                // Otherwise the user is asked to confirm in a dialog.
                if (ConstDefine.IsApiLevelLowerThanTarget(1300))
                {
                    Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0044") });

                    return;
                }

                try
                {
                    // 目前手机端最多同时投 2 个应用
                    var popup = new SetUp.Windows.PopUpTipWindowMultiCast();
                    popup.Owner = this;
                    // ShowDialog blocks until the popup closes. A false result cancels the open. A
                    // true or null result, or an exception while showing the popup, lets the
                    // method continue.
                    var dialogResult = popup.ShowDialog();
                    if (dialogResult == false)
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("show PopUpTipWindowMultiCast error:" + ex);
                }
            }


            // The app may have been cleared, or the close button disabled, while the dialog was
            // open. Either condition stops the method here, after the limit check.
            if (ConstDefine.CurrentAppInfo == null || !ImColse.IsEnabled)
            {
                log.Debug("CurrentAppInfo == null");
                return;
            }

            log.Debug("CurrentAppInfo != null");

            // A null port means every port in the pool is taken. The user sees the same localized
            // toast as when the window limit is reached.
            PortDefineClass portdeftemp = ConstDefine.GetCanUsedPort();

            if (portdeftemp == null)
            {
                Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0044") });
                log.Debug(" port used full");
                return;
            }

            // The command carries the package name in cmd_body and the reserved port in cmd_value.
            // It is wrapped as msg_type "cmd", category "synergy", src_role "pc", with a current
            // timestamp.
            CmdDevData cddata = new CmdDevData();
            cddata.cmd_body = ConstDefine.CurrentAppInfo.packagename;
            cddata.cmd_type = "open_mirage_window";
            cddata.cmd_value = portdeftemp.Port;
            CmdDataJson newSubMsg = new CmdDataJson();
            newSubMsg.msg_type = "cmd";
            newSubMsg.msg_body = cddata;
            newSubMsg.src_role = "pc";
            newSubMsg.category = "synergy";
            newSubMsg.timestamp = LANBETECMethod.GetTimeStamp();
            string jsonstr = JsonHelper.SerializeObject(newSubMsg);
            log.Info("open_mirage_window" + jsonstr);
            // The length argument is the string's character count (jsonstr.Length), not a byte
            // count.
            LoadDll.GetInstance().WebSocketSendMessage(jsonstr, jsonstr.Length, 1);
            log.Debug("send new app!");

            if (ConstDefine.CurrentAppInfo != null)
            {
               try
               {
                  double left = this.Left;
                  double Top = this.Top;
                  double width = this.Width;
                  // The sub-window is built with the reserved port and this window's current
                  // VideoRotation, so it starts with the same orientation.
                  SubPortraitWindow subForm = new SubPortraitWindow(portdeftemp, VideoRotation);
                  subForm.AppName = ConstDefine.CurrentAppInfo.app_name;

                  // This queues Show and records the window in ConstDefine.subPortraitWindowslist.
                  // On the UI thread, the properties set below are therefore in place before the
                  // window first appears.
                  SetFormLocationAndShow(subForm, left, Top, width);

                  BitmapImage bit = new BitmapImage();
                  // FileShare.ReadWrite lets the icon open even if another writer holds the file.
                  // OnLoad reads all the pixels during EndInit, so the stream can be closed when
                  // the using block ends.
                  using (FileStream stream = new System.IO.FileStream(ConstDefine.CurrentAppInfo.iconpath, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
                  {
                     bit.BeginInit();
                     bit.CacheOption = BitmapCacheOption.OnLoad;
                     bit.StreamSource = stream;
                     bit.EndInit();
                     // Freezing makes the bitmap read-only. Two properties can then share it:
                     // ImKeep.Source and the window Icon.
                     bit.Freeze();
                  }
                  subForm.ImKeep.Source = bit;
                  subForm.Icon = bit;
                  subForm.Displayid = ConstDefine.CurrentAppInfo.displayid;
                  subForm.PackageName = ConstDefine.CurrentAppInfo.packagename;
                  log.Info("open_mirage_window SubPortraitWindow" + ConstDefine.CurrentAppInfo.app_name + "     " + ConstDefine.CurrentAppInfo.displayid.ToString());
                  // Clearing the selected app means a second trigger does not open the same app
                  // again. ShowLauncherTip(null) then refreshes the launcher tip to reflect that
                  // nothing is selected.
                  ConstDefine.CurrentAppInfo = null;
                  ShowLauncherTip(null);

                  Messenger.Default.Send("Notice_AppRelay", "CloseNoticeMsg");
                  Messenger.Default.Send(new AppRelayRev(), "RevAppRelayMsg");
                  // Topmost passes through false before taking the configured value. This makes
                  // the assignment a real change even when the configured value is true.
                  Topmost = false;
                  Topmost = ConfigDataInfoHelper.getAutoTopmost();
                  subForm.Focus();

                  // Runs after the new window exists, so a change to a multi-screen mode can lower
                  // the stream quality.
                  CheckResetQulity();
               }
               catch
               { }
            }
         }
         /// <summary>
         /// Set to true by CheckResetQulity when it forces the lower quality profile; not reset
         /// anywhere in this file.
         /// </summary>
         public bool IsResetQuality { get; set; }
         /// <summary>
         /// Acts only when ConstDefine.MulityScreenType is 2. It saves quality index 0, disables
         /// the quality selector showing entry 0, and asks the player for 720p at 30 fps. It also
         /// disallows raising the frame rate.
         /// </summary>
         public void CheckResetQulity()
         {
            if (ConstDefine.MulityScreenType == 2)
            {
               ConfigDataInfoHelper.UpdateQuality(0);



               Messenger.Default.Send(new SetQualityChangeStatusMessage()
               {
                  EnableControl = false,
                  ShowIndex = 0
               });
               log.Debug("ConstDefine.MulityScreenType == 2, call CommSynergy.HeyCast_Mulit_FFPlay_Change_Pixels() to lower fps to 30, quality to 720p");
               IsResetQuality = true;
               // "& 0xff" keeps only the low 8 bits of VideoRotation, so Convert.ToByte cannot
               // overflow. For example, 3 passes through as 3, while 256 would become 0.
               CurrentObj.HeyCast_Mulit_FFPlay_Change_Pixels(0, Convert.ToByte(VideoRotation & 0xff), 30);//720p 30fps 投屏画面 
               log.Info("SetAllowImproveFps to 0");
               CurrentObj.SetAllowImproveFps(0);
            }
         }
         /// <summary>
         /// The phone asks to open an app window. All work runs synchronously on this window's
         /// Dispatcher, because the code reads controls and creates windows. Unlike OpenSubView, it
         /// does not check CanNewWin and does not send the Notice/AppRelay messages.
         /// </summary>
         private void OpenSubWindowByPhoneAct(OpenSubWindowByPhoneMessage obj)
         {
            this.Dispatcher.Invoke(new Action(() => {
               if (!ConstDefine.CheckIsMultiWindow()) return;
               if (obj.AppInfo == null || !ImColse.IsEnabled)
               {
                  log.Debug("CurrentAppInfo == null");
                  return;
               }

               try
               {
                  int count = 0;
                  foreach (Window w in System.Windows.Application.Current.Windows)
                  {
                     if (w is SubPortraitWindow)
                     {
                        SubPortraitWindow subWindow = w as SubPortraitWindow;
                        // If a sub-window for this package is already open, it is restored from
                        // minimized and brought forward. No new port is reserved and no command is
                        // sent.
                        if (subWindow.PackageName == obj.PackageName)
                        {
                           if (subWindow.WindowState == WindowState.Minimized)
                           {
                              subWindow.WindowState = WindowState.Normal;
                           }
                           subWindow.ShowWindowFromShell();
                           return;
                        }

                        // Only windows for other packages reach this point, so the count excludes
                        // any match. The limit logic below mirrors OpenSubView.
                        count++;
                     }
                  }

                  if (count == 2)
                  {
                     if (ConstDefine.IsApiLevelLowerThanTarget(1300))
                     {
                        Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0044") });

                        return;
                     }

                     try
                     {
                        // 目前手机端最多同时投 2 个应用
                        var popup = new SetUp.Windows.PopUpTipWindowMultiCast();
                        popup.Owner = this;
                        var dialogResult = popup.ShowDialog();
                        if (dialogResult == false)
                        {
                           return;
                        }
                     }
                     catch (Exception ex)
                     {
                        log.Error("show PopUpTipWindowMultiCast error2:" + ex);
                     }
                  }
               }
               catch
               {
               }

               // The port is reserved outside the try above. A failure while scanning windows
               // therefore still lets the open go ahead.
               PortDefineClass portdeftemp = ConstDefine.GetCanUsedPort();

               if (portdeftemp == null)
               {
                  Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0044") });
                  log.Debug(" port used full");
                  return;
               }
               CmdDevData cddata = new CmdDevData();
               // The package name sent in cmd_body comes from obj.PackageName. The window's own
               // PackageName is taken from obj.AppInfo.packagename further down.
               cddata.cmd_body = obj.PackageName;
               // Differs from OpenSubView only in cmd_type, which tells the receiver the request
               // came from the phone.
               cddata.cmd_type = "open_mirage_window_by_phone";
               cddata.cmd_value = portdeftemp.Port;
               CmdDataJson newSubMsg = new CmdDataJson();
               newSubMsg.msg_type = "cmd";
               newSubMsg.msg_body = cddata;
               newSubMsg.src_role = "pc";
               newSubMsg.category = "synergy";
               newSubMsg.timestamp = LANBETECMethod.GetTimeStamp();
               string jsonstr = JsonHelper.SerializeObject(newSubMsg);
               log.Info("open_mirage_window_by_phone " + jsonstr);
               LoadDll.GetInstance().WebSocketSendMessage(jsonstr, jsonstr.Length, 1);
               log.Debug("send new app!");
               if (obj.AppInfo != null)
               {
                  try
                  {

                     double left = this.Left;
                     double Top = this.Top;
                     double width = this.Width;
                     SubPortraitWindow subForm = new SubPortraitWindow(portdeftemp, VideoRotation);
                     subForm.AppName = obj.AppInfo.app_name;

                     SetFormLocationAndShow(subForm, left, Top, width);

                     BitmapImage bit = new BitmapImage();
                     using (FileStream stream = new System.IO.FileStream(obj.AppInfo.iconpath, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
                     {
                        bit.BeginInit();
                        bit.CacheOption = BitmapCacheOption.OnLoad;
                        bit.StreamSource = stream;
                        bit.EndInit();
                        bit.Freeze();
                     }
                     subForm.ImKeep.Source = bit;
                     subForm.Icon = bit;
                     subForm.Displayid = obj.AppInfo.displayid;
                     subForm.PackageName = obj.AppInfo.packagename;
                     log.Info("open_mirage_window SubPortraitWindow" + obj.AppInfo.app_name + "     " + obj.AppInfo.displayid.ToString());
                     // CurrentAppInfo is cleared here as well, even though this path took its app
                     // from the message rather than from CurrentAppInfo.
                     ConstDefine.CurrentAppInfo = null;
                     ShowLauncherTip(null);
                     Topmost = false;
                     Topmost = ConfigDataInfoHelper.getAutoTopmost();
                     subForm.Focus();

                     CheckResetQulity();
                  }
                  catch
                  { }
               }
            }));
         }
         /// <summary>
         /// The left, Top and width parameters are not read. Show is queued on the Dispatcher with
         /// InvokeAsync. The window is added to ConstDefine.subPortraitWindowslist immediately, so
         /// the list contains it before it is visible.
         /// </summary>
         private void SetFormLocationAndShow(SubPortraitWindow subWindow, double left, double Top, double width)
         {
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
               subWindow.Show();
            }));
            ConstDefine.subPortraitWindowslist.Add(subWindow);
         }
         /// <summary>
         /// Handles a new-app notice asynchronously through BeginInvoke. It needs only a free port:
         /// there is no window limit, no command is sent, and the window is shown at once instead
         /// of through SetFormLocationAndShow.
         /// </summary>
         private void NewAppAct(GetNewAppInfoMessage obj)
         {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
               log.Debug("accept new app!");
               if (obj.NewApp != null)
               {
                  PortDefineClass portdeftemp = ConstDefine.GetCanUsedPort();

                  // With no free port it returns silently, without the toast used by the other two
                  // paths.
                  if (portdeftemp == null)
                  {
                     log.Debug(" port used full");
                     return;
                  }

                  try
                  {
                     SubPortraitWindow subForm = new SubPortraitWindow(portdeftemp, VideoRotation);
                     subForm.AppName = obj.NewApp.app_name;
                     subForm.Show();
                     subForm.Focus();

                     BitmapImage bit = new BitmapImage();
                     using (FileStream stream = new System.IO.FileStream(obj.NewApp.iconpath, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
                     {
                        bit.BeginInit();
                        bit.CacheOption = BitmapCacheOption.OnLoad;
                        bit.StreamSource = stream;
                        bit.EndInit();
                        bit.Freeze();
                     }
                     subForm.ImKeep.Source = bit;
                     subForm.Icon = bit;
                     subForm.Displayid = obj.NewApp.displayid;
                     subForm.PackageName = obj.NewApp.packagename;
                     log.Info("open_mirage_window SubPortraitWindow" + obj.NewApp.app_name + "     " + obj.NewApp.displayid.ToString());
                  }
                  catch
                  {
                  }
               }
            }));
         }

         /// <summary>
         /// Tries to grab the current frame from the hardware decoder. It returns null when there
         /// is no video handle or the player is not playing. It also returns null when the native
         /// call reports a non-zero type. As a side effect, it records in ConstDefine.IsHardDecode
         /// whether hardware decoding answered.
         /// </summary>
         private BitmapSource GetVideoPicWhenHardDecode()
         {
            if (CurrentHandler == IntPtr.Zero)
            {
               return null;
            }
            if (!CurrentObj.IsPlaying)
            {
               return null;
            }
            // 获取视频截图
            ScreenGrabInfo videoPic = CommSynergy.CreateVideoPic(CurrentHandler, 0);

            // Type -2 marks hardware decoding as off, and the method returns null. Any other
            // non-zero type is logged and also returns null, but leaves IsHardDecode as it was.
            if (videoPic.type == -2)
            {
               ConstDefine.IsHardDecode = false;
               return null;
            }

            if (videoPic.type != 0)
            {
               log.Debug(string.Format("{0}() execute error, code:[{1}]", "CreateVideoPic", videoPic.type));
               return null;
            }
            ConstDefine.IsHardDecode = true;

            // Copies videoPic.size bytes out of native memory before the native picture is
            // released at the end of the method.
            byte[] image_data = new byte[videoPic.size];
            Marshal.Copy(videoPic.stream, image_data, 0, image_data.Length);

            int videoPicWidth = (int)videoPic.width;
            int videoPicHeight = (int)videoPic.height;
            short rotateAngle = videoPic.rotateAngle;
            Rotation rotation = Rotation.Rotate0;
            // An angle that is not in angleToRotationMap falls back to Rotate0, so an unknown
            // value shows the image unrotated.
            if (angleToRotationMap.ContainsKey(rotateAngle))
            {
               rotation = angleToRotationMap[rotateAngle];
            }

            log.Debug(string.Format("{0}() execute success, pic.w:[{1}], pic.h:[{2}], pic.rotateAngle:[{3}], map image rotation = [{4}]",
                "CreateVideoPic", videoPicWidth, videoPicHeight, rotateAngle, rotation));

            BitmapImage bm = new BitmapImage();
            using (var ms = new MemoryStream(image_data))
            {
               // OnLoad decodes the image inside EndInit, which lets the MemoryStream be disposed
               // straight after. Rotation must be set between BeginInit and EndInit to take
               // effect.
               bm.BeginInit();
               bm.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
               bm.StreamSource = ms;
               bm.Rotation = rotation;
               bm.EndInit();
            }

            // 释放截图对象
            CommSynergy.DisposeVideoPic();
            // DisposeVideoPic is called only on this success path, after the bytes have been
            // copied and decoded.
            return bm;
         }

         /// <summary>
         /// Screenshot of this window. It first captures the window through GDI. If
         /// GetVideoPicWhenHardDecode supplies a frame, that frame is returned in place of the
         /// window capture. Any exception returns null.
         /// </summary>
         public BitmapSource GetCap()
         {


            // 使用 GDI 截取窗口截图
            var source = (HwndSource)PresentationSource.FromVisual(this);
            // The HwndSource is null when the window has no native handle yet, for example before
            // it has been shown.
            if (source == null)
            {
               return null;
            }

            var hwnd = source.Handle;
            Bitmap frame = null;
            try
            {
               // 截图
               frame = GetWindowCapture(hwnd);

               // 转为WPF的图片对象
               BitmapSource bitmapSource = GetMapSource(frame);

               // try to grab and overwrite
               BitmapSource videoFrame = GetVideoPicWhenHardDecode();
               // The hardware frame holds only the video picture, while bitmapSource is the whole
               // window including its frame. The window capture is kept only when no video frame
               // could be fetched.
               if (videoFrame == null)
               {
                  return bitmapSource;
               }

               return videoFrame;
            }
            catch (Exception ex)
            {
               log.Debug("GetCap() error, exception:", ex);
               return null;
            }
            finally
            {
               try
               {
                  // Frees the GDI+ bitmap. The BitmapSource built from it already holds its own
                  // copy of the pixels.
                  frame.Dispose();
                  frame = null;
               }
               catch
               {
               }
            }
         }

         /// <summary>
         /// 获取窗口截图
         /// </summary>
         /// <param name="hWnd"></param>
         /// <returns></returns>
         public System.Drawing.Bitmap GetWindowCapture(IntPtr hWnd)
         {
            // The three handles start at zero so that the finally block can release them whichever
            // step fails.
            IntPtr hscrdc = IntPtr.Zero;
            IntPtr hbitmap = IntPtr.Zero;
            IntPtr hmemdc = IntPtr.Zero;

            try
            {
               hscrdc = GetWindowDC(hWnd);
               RECT _rect = new RECT();

               //获取位置大小信息
               GetWindowRect(hWnd, ref _rect);

               // Width and height come from the window rectangle on screen, so they include the
               // non-client frame. For example, left 100, right 500, top 50 and bottom 850 give a
               // 400×800 bitmap.
               int width = _rect.right - _rect.left;
               int height = _rect.bottom - _rect.top;

               hbitmap = CreateCompatibleBitmap(hscrdc, width, height);
               hmemdc = CreateCompatibleDC(hscrdc);
               SelectObject(hmemdc, hbitmap);
               // Flag 0 asks the window to draw its whole area, frame included, into the memory DC
               // that holds hbitmap.
               PrintWindow(hWnd, hmemdc, 0);

               // FromHbitmap creates a separate GDI+ bitmap. This lets the finally block delete
               // the GDI bitmap and the DCs without affecting the returned image.
               return System.Drawing.Image.FromHbitmap(hbitmap);
            }
            catch (Exception)
            {
               return null;
            }
            finally
            {
               ReleaseWindowDC(hWnd, hscrdc);//删除用过的对象
               DeleteDC(hmemdc);//删除用过的对象
               DeleteObject(hbitmap);
            }
         }

         /// <summary>
         /// user32 ReleaseDC imported under a different managed name. It pairs with GetWindowDC in
         /// GetWindowCapture.
         /// </summary>
         [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
         private static extern int ReleaseWindowDC(IntPtr hWnd, IntPtr hDC);

         /// <summary>
         /// Converts a GDI+ bitmap to a WPF BitmapSource. GetHbitmap creates a new GDI bitmap owned
         /// by the caller. CreateBitmapSourceFromHBitmap copies its pixels, so the handle is
         /// deleted straight afterwards to avoid leaking a GDI object on each call.
         /// </summary>
         public BitmapSource GetMapSource(Bitmap pic)
         {
            IntPtr hbitmap = pic.GetHbitmap();
            BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                         hbitmap,
                         IntPtr.Zero,
                         Int32Rect.Empty,
                         BitmapSizeOptions.FromEmptyOptions());

            DeleteObject(hbitmap);
            return bitmapSource;
         }


         /// <summary>
         /// 保存图片对象到本地
         /// </summary>
         /// <param name="filePath"></param>
         private void SaveImageToFile(BitmapSource image, string filePath)
         {
            // The encoder is chosen from the file name. The frame is added before the file is
            // opened, so a bad image fails before anything is written.
            BitmapEncoder encoder = GetBitmapEncoder(filePath);
            encoder.Frames.Add(BitmapFrame.Create(image));

            try
            {
               // FileMode.Create overwrites an existing file. Errors while writing are ignored and
               // the method returns normally.
               using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, FileShare.ReadWrite))
               {
                  encoder.Save(fs);
               }
            }
            catch (Exception)
            {
            }
         }

         private BitmapEncoder GetBitmapEncoder(string filePath)
         {
            // The extension is lowercased, so "shot.PNG" also gets PNG. Every other extension,
            // such as ".jpg" or ".bmp", gets JPEG data.
            string extension = System.IO.Path.GetExtension(filePath).ToLower();

            if (extension.Equals(".png"))
            {
               return new PngBitmapEncoder();
            }
            else
               return new JpegBitmapEncoder();
         }

         /// <summary>
         /// Sets the hover tip only when multi-window mode is on, new windows are allowed, an app
         /// is selected and a port is free. Which text is used depends on whether the close button
         /// is enabled.
         /// </summary>
         private void ImKeepGrid_MouseEnter(object sender, MouseEventArgs e)
         {
            if (!ConstDefine.CheckIsMultiWindow()) return;
            if (!CanNewWin)
            {
               return;
            }

            if (ConstDefine.CurrentAppInfo == null)
            {
               return;
            }

            PortDefineClass portdeftemp = ConstDefine.GetCanUsedPort();

            if (portdeftemp == null)
            {
               return;
            }


            if (ImColse.IsEnabled)
            {
               TipPop.Content = LANBETECMethod.GetLanguageText("NEWSTRING_0045");
            }
            else
            {
               TipPop.Content = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0061");
            }
         }

         /// <summary>
         /// Resets the left tip background to white and clears the pressed-state tag for the
         /// control the mouse left.
         /// </summary>
         private void ImKeepGrid_MouseLeave(object sender, MouseEventArgs e)
         {
            if (!ConstDefine.CheckIsMultiWindow()) return;
            LeftTip.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
            SetDownEventTag(sender, false);
         }

         /// <summary>
         /// Double-clicking in the title area maximizes the window through SetMaxEvent.
         /// Double-clicks on the images named "img" or "ImSet" are ignored so they do not trigger
         /// it.
         /// </summary>
         private void WinScreen_MouseDoubleClick(object sender, MouseButtonEventArgs e)
         {
            if (e.OriginalSource is System.Windows.Controls.Image)
            {
               try
               {
                  System.Windows.Controls.Image originalSource = e.OriginalSource as System.Windows.Controls.Image;
                  if (originalSource.Name == "img" || originalSource.Name == "ImSet")
                     return;
               }
               catch { }
            }
            {
               // Only clicks less than TopHight pixels from the window top count, and only when
               // canBeMax allows maximizing.
               if (e.GetPosition(this).Y < TopHight)
               {
                  if (canBeMax)
                  {
                     SetMaxEvent();
                  }
               }
            }
         }

         /// <summary>
         /// Applies size limits to resizeW to match the current window state. Maximized, the size
         /// is locked to one value; otherwise the window may shrink to 90% of its largest size.
         /// Nothing happens when resizeW is null.
         /// </summary>
         private void ResetResizeWindow()
         {
            if (resizeW != null)
            {
               try
               {
                  if (isMax)
                  {
                     // The top and bottom bar heights are scaled by maxHeight / defaultW. For
                     // example, TopHight 40 with maxHeight 1000 and defaultW 800 gives 50.
                     int realTopHight = Convert.ToInt32(TopHight * maxHeight / defaultW);
                     int realDownHight = Convert.ToInt32(bottomHeight * maxHeight / defaultW);
                     double realHeightTemp = 0;
                     if (BottomGrid.Visibility == Visibility.Visible)
                     {
                        realHeightTemp = Convert.ToInt32(H - realTopHight - realDownHight);
                     }
                     else
                     {
                        realHeightTemp = Convert.ToInt32(H - realTopHight);
                     }

                     // The video width follows the widthWin:heightWin ratio from the remaining
                     // height. For example, 900 high at a 9:19.5 ratio gives about 415.
                     double realWidthTemp = Convert.ToInt32(realHeightTemp * widthWin / heightWin);

                     resizeW.MaxHeight = H;
                     resizeW.MaxWidth = realWidthTemp;

                     // Setting the minimums equal to the maximums stops any resizing while
                     // maximized.
                     resizeW.MinHeight = resizeW.MaxHeight;
                     resizeW.MinWidth = resizeW.MaxWidth;
                  }
                  else
                  {
                     // The video may take a defaultS share of H. sub adds back the window chrome
                     // (ActualHeight minus the video height). For example, H 1000, defaultS 0.8,
                     // video 1080×2340 and sub 60 give max 860×369 and min 774×332.
                     double windowMaxHeightNoTopDown = H * defaultS;
                     double windowMaxWidthNoTopDown = windowMaxHeightNoTopDown * VideoWidth / VideoHeight;
                     double sub = this.ActualHeight - screenVedioHeight;
                     double windowMaxHeight = windowMaxHeightNoTopDown + sub;
                     resizeW.MaxHeight = windowMaxHeight;
                     resizeW.MaxWidth = windowMaxWidthNoTopDown;
                     resizeW.MinHeight = resizeW.MaxHeight * 0.9;
                     resizeW.MinWidth = resizeW.MaxWidth * 0.9;
                  }
               }
               catch
               {
               }
            }
         }

         private void VideoCtrl1_SizeChanged(object sender, EventArgs e)
         {
            // Only logs when the video control is exactly 214 wide; the size change is not
            // otherwise handled.
            if (VideoCtrl1.Width == 214)
            {
               log.Debug("error 214");
            }
         }

         private void VideoCtrl1_ClientSizeChanged(object sender, EventArgs e)
         {
            if (VideoCtrl1.Width == 214)
            {
               log.Debug("error 214");
            }
         }
         #region 移动和全局定位窗口

         /// <summary>
         /// Counts as visible for global arrangement only when the window is shown, not minimized
         /// and not in an auto-hidden state.
         /// </summary>
         bool IGlobalArrageWindow.IsVisible()
         {
            return Visibility == Visibility.Visible && WindowState != WindowState.Minimized && hideType == HideType.hideNo;
         }
         #endregion
         /// <summary>
         /// 接的广播消息
         /// </summary>
         private void RegisterReBackMessage()
         {
            // Registers this window as recipient for each message type. MvvmLight calls the
            // handler on the sender's thread, which is why the UI-touching handlers go through the
            // Dispatcher.
            Messenger.Default.Register<AutoReConnectingMessage>(this, AcceptAutoReConnectAct);
            Messenger.Default.Register<ReConnectMessage>(this, InitCastInfo4Reconnect);
            Messenger.Default.Register<AutoReStartShowBroMessage>(this, ShowStartBroUIAct);
            Messenger.Default.Register<AutoReConnectTimeoutMessage>(this, ShowReconnectFailAct);
            Messenger.Default.Register<AutoReConnectCancelMessage>(this, AutoConnectCancelAct);
            Messenger.Default.Register<ConnectOkMessage>(this, AutoReconnOKAct);
            Messenger.Default.Register<ConnectOKStartM7Message>(this, ConnectOkM17Act);
            Messenger.Default.Register<ConnectOKEndM17Message>(this, ConnectOkM17EndAct);
            Messenger.Default.Register<HideCastMessage>(this, HideCastAct);
            Messenger.Default.Register<CancelBleConnectMessage>(this, CancelBleAct);
            Messenger.Default.Register<DragEnterEscCancelMessage>(this, DragEscCancelAct);
            Messenger.Default.Register<ResetAutohideMessage>(this, ResetAutoHideAct);
            Messenger.Default.Register<ShowFileTransferMaskMessage>(this, ShowMaskAct);
            Messenger.Default.Register<NewDisplayIdComingMessage>(this, NewDisplayIdComingAct);
         }

         private void NewDisplayIdComingAct(NewDisplayIdComingMessage obj)
         {
            if (ConstDefine.DisplayIds != null)
            {
               // Picks the first display-id entry whose port is 7236. If none matches,
               // CurrentDisplayId keeps its previous value, and that value is still passed to
               // CurrentObj below.
               var displayIdInfo = ConstDefine.DisplayIds.Where(s => s.port == 7236).FirstOrDefault();
               if (displayIdInfo != null)
               {
                  CurrentDisplayId = displayIdInfo.displayId;
               }
            }

            try
            {
               CurrentObj.DisplayId = CurrentDisplayId;
            }
            catch { }
         }

         private void ShowMaskAct(ShowFileTransferMaskMessage obj)
         {
         }

         /// <summary>
         /// Brings the window back from auto-hide. Auto-hide is stopped and reset before the window
         /// is activated and restored, and it is re-armed last, so the timer starts from the
         /// restored state.
         /// </summary>
         private void ResetAutoHideAct(ResetAutohideMessage obj)
         {
            this.Dispatcher.BeginInvoke(new Action(() =>
             {
                StopAutoHide();
                ResetHide();
                Activate();
                if (WindowState == WindowState.Minimized)
                {
                   WindowState = WindowState.Normal;
                }
                SetAutoHide();
             }));
         }

         private void DragEscCancelAct(DragEnterEscCancelMessage obj)
         {
            try
            {
               // The drag window is found by its title. It is notified with message 74
               // (WM_COPYDATA) carrying an XML-serialized MessageArgs.
               IntPtr dragHwnd = FindWindow(null, "DragWindow");
               if (dragHwnd != IntPtr.Zero)
               {
                  MessageArgs args = new MessageArgs();
                  args.arg1 = "002";
                  string xml = XmlHelper.Serialize<MessageArgs>(args);
                  COPYDATASTRUCT cds = new COPYDATASTRUCT();
                  cds.dwData = (IntPtr)100;
                  byte[] bytes = System.Text.Encoding.Default.GetBytes(xml);
                  // cbData counts the encoded bytes plus one, so the terminating null of the
                  // marshalled string is included.
                  cds.cbData = bytes.Length + 1;
                  cds.lpdata = xml;
                  SendMessage(dragHwnd, 74, IntPtr.Zero, ref cds);
               }
            }
            catch
            {
            }

            // Restores the topmost setting saved in isTopMost on the owner and on this window.
            // Auto-hide is then re-armed and the mask window hidden.
            if (Owner != null)
            {
               Owner.Topmost = isTopMost;
            }
            Topmost = isTopMost;
            //遮罩层
            SetAutoHide();
            if (maskWindows != null)
            {
               maskWindows.Hide();
            }
         }

         /// <summary>
         /// Same drag-window notification and topmost restore as DragEscCancelAct. It also clears
         /// the drag flags first and leaves the mask window alone.
         /// </summary>
         private void DragOutCancedByESC()
         {
            ConstDefine.IsDrogTransfing = false;
            ConstDefine.IsDrog = false;
            try
            {
               IntPtr dragHwnd = FindWindow(null, "DragWindow");
               if (dragHwnd != IntPtr.Zero)
               {
                  MessageArgs args = new MessageArgs();
                  args.arg1 = "002";
                  string xml = XmlHelper.Serialize<MessageArgs>(args);
                  COPYDATASTRUCT cds = new COPYDATASTRUCT();
                  cds.dwData = (IntPtr)100;
                  byte[] bytes = System.Text.Encoding.Default.GetBytes(xml);
                  cds.cbData = bytes.Length + 1;
                  cds.lpdata = xml;
                  SendMessage(dragHwnd, 74, IntPtr.Zero, ref cds);
               }
            }
            catch
            {
            }

            if (Owner != null)
            {
               Owner.Topmost = isTopMost;
            }
            Topmost = isTopMost;
            //遮罩层
            SetAutoHide();
         }

         private void CancelBleAct(CancelBleConnectMessage obj)
         {
            // A cancelled BLE connection follows the auto-reconnect cancel path, flagged with
            // FromCancelBle so that handler can tell the two apart.
            AutoConnectCancelAct(new AutoReConnectCancelMessage()
            {
               FromCancelBle = true
            }
             );
         }

         private void HideCastAct(HideCastMessage obj)
         {
            HideCastWindow();
         }

         /// <summary>
         /// Minimizes and removes the window from the taskbar, so the only ways back are other UI
         /// or messages such as ResetAutohideMessage.
         /// </summary>
         private void HideCastWindow()
         {
            WindowState = System.Windows.WindowState.Minimized;
            this.ShowInTaskbar = false;
         }
         
         /// <summary>
         /// Runs once the stream is confirmed. The UI work is queued to the Dispatcher, while the
         /// rest runs on a background thread so the 1-second wait does not block the UI.
         /// </summary>
         private void ConnectOkM17EndAct(ConnectOKEndM17Message obj)
         {
            StreamIsOK = true;
            Thread upThread = new Thread(new ThreadStart(() =>
            {
               this.Dispatcher.BeginInvoke(new Action(() =>
               {
                  ShowCatAgain();
                  // ConstDefine.IsSafeMask decides whether the safety mask is shown or hidden once
                  // the stream is up.
                  if (ConstDefine.IsSafeMask)
                  {
                     log.Debug("connect ok show!");
                     Messenger.Default.Send<ShowSafeMaskMessage>(new ShowSafeMaskMessage());

                  }
                  else
                  {
                     log.Debug("connect ok hide!");
                     Messenger.Default.Send<HideSafeMaskMessage>(new HideSafeMaskMessage());
                  }

                  Messenger.Default.Send<RetopmostSetFialMessage>(new RetopmostSetFialMessage());
               }));

               // Sent from the background thread, not the Dispatcher, so its handlers run on that
               // thread.
               Messenger.Default.Send<RegisterICDFMessage>(new RegisterICDFMessage());
               
               Thread.Sleep(1000);
               try
               {
                  // The lower-PC toast appears only on the first run. The first-run flag is set to
                  // "0" after the check either way, so the check happens once per configuration.
                  if (ConfigDataInfoHelper.getIsFirst())
                  {
                     if (ConstDefine.IsLowerPC())
                     {
                        Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0017") });
                     }
                  }
                  ConfigDataInfoHelper.UpdateIsFirst("0");
               }
               catch { }
            }));

            // As a background thread it does not keep the process alive if the app exits during
            // the sleep.
            upThread.IsBackground = true;
            upThread.Start();
         }

         /// <summary>
         /// Runs synchronously on the UI thread. The success control is created once and reused.
         /// </summary>
         private void ConnectOkM17Act(ConnectOKStartM7Message obj)
         {
            this.Dispatcher.Invoke(new Action(() =>
            {
               if (connectSuccess == null)
               {
                  connectSuccess = new NewConnectionUserCtrl();
               }

               ShowReconnect(obj.KeepConnectFirst);

               // Clearing the grid before adding matters because a WPF element can have only one
               // parent; re-adding the reused control while it is still a child would throw.
               ReconnectGrid.Children.Clear();
               ReconnectGrid.Children.Add(connectSuccess);
            }));
         }
      }
}
