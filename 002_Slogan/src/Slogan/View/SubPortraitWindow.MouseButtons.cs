/*
 * Turns mouse input on the mirrored phone video into touch packets for the phone, and turns a held
 * left press into a file-open point message. A left press and a left release each build a 28-byte
 * touch packet (down or up) from the pointer position, scaled to the video size. Each packet is
 * queued on touchSendTask so packets leave in order through CurrentObj.PhoneControl, and only
 * while screenstate is nonzero and ConstDefine.AcceptPCControl is set. The press also starts a
 * one-shot 200 ms timer; when it fires, _timer_Tick shows a toast or calls SendDrag1001, which
 * rescales the last touch point (xz, yz) and broadcasts it. Right presses are passed to
 * LongTouchEvent.
 */
using GalaSoft.MvvmLight.Messaging;
using Google.Protobuf;
using log4net;
using Newtonsoft.Json;
using Slogan.CommManager;
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using System;
using System.Diagnostics;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
namespace Slogan.View
{
    /// <summary>
    /// SubPortraitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SubPortraitWindow : BaseWindow, Slogan.View.GlobalArrange.IGlobalArrageWindow
    {
        #region 手机控制电脑的方法绑定

        /// <summary>
        /// Sends a touch-down for a left press at a point in the video control's coordinates, and
        /// arms the 200 ms timer that may later send a file-open point.
        /// </summary>
        private void ViewMouseLeftButtonDown(Point point)
        {
            // downTime lets the release report how long the button was held; eventcount is reset
            // so that report counts only events since this press.
            downTime = DateTime.Now;
            eventcount = 0;
            UibcChanged = true;
            isGragging = true;
            // The packet is queued after the touch packets before it and sent on a pool thread, so
            // the mouse handler returns at once.
            touchSendTask = touchSendTask.ContinueWith(_ =>
            {
                try
                {
                    // With no screen or no permission for PC control, nothing is sent and no timer
                    // is started.
                    if (screenstate == 0 || !ConstDefine.AcceptPCControl)
                    {
                        log.Debug("not accept pc conntrol");
                    }
                    else
                    {
                        // Due time 200 ms with period 0 makes the timer fire once; each press
                        // replaces _timer with a new one.
                        _timer = new System.Threading.Timer(_timer_Tick, _timer, 200, 0);
                        log.Debug("IsDrog=" + ConstDefine.IsDrog);
                        // The press is sent unless a drag is in progress that did not start from a
                        // new file.
                        if (!ConstDefine.IsDrog || (ConstDefine.IsDrog && ConstDefine.IsDrogFromNewFile))
                        {
                            control_msg msg = new control_msg();
                            inject_touch_event_msg ite = new inject_touch_event_msg();
                            ite.action = android_motionevent_action.AMOTION_EVENT_ACTION_DOWN;
                            log.Debug("fangkong:ite.action:" + Convert.ToInt32(ite.action));
                            ite.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                            log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(ite.buttons));
                            // buffer_writebe turns -1 into eight 0xFF bytes.
                            ite.pointer_id = -1L;
                            log.Debug("fangkong:ite.pointer_id:" + ite.pointer_id);
                            // 256 goes out in two bytes as 0x01 0x00.
                            ite.pressure = 256;
                            log.Debug("fangkong:ite.pressure:" + ite.pressure);
                            position p = new position();
                            // Only two mappings exist: when (VideoRotation == 0) equals
                            // firstscrennstate, x is scaled by VideoWidth and y by VideoHeight.
                            // Otherwise the two video sizes are swapped, and the width and height
                            // fields swap with them.
                            if (VideoRotation == 0)
                            {
                                // The on-screen video size is computed only while both values are
                                // still zero, then reused. For example, widthWin 540, dpi 1 and
                                // maxHeight 1080 give 540 * 1 * 1080 / 1080 = 540.
                                if(ScreenVedioWidth==0 && screenVedioHeight==0)
                                {
                                    ScreenVedioWidth = Convert.ToInt32((this.widthWin * this.dpi * this.maxHeight) / 1080);
                                    screenVedioHeight = Convert.ToInt32((this.heightWin * this.dpi * this.maxHeight) / 1080);
                                }
                                if (this.firstscrennstate)
                                {
                                    
                                    // Example with dpixishu 1: point.X 100, VideoWidth 1080,
                                    // ScreenVedioWidth 540 gives 100 * 1080 / 540 = 200.
                                    p.x = Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth *this.dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x);
                                    p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * this.dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y);
                                    // xz and yz keep the last sent point for SendDrag1001, which
                                    // runs later on the timer thread.
                                    xz = p.x; yz = p.y;
                                    // In this mapping the width field carries VideoHeight and the
                                    // height field carries VideoWidth.
                                    p.width = (short)VideoHeight;
                                    log.Debug("fangkong:p.width:" + p.width);
                                    p.height = (short)VideoWidth;
                                    log.Debug("fangkong: p.height:" + p.height);
                                    ite.position = p;
                                }
                                else
                                {
                            
                                    // Swapped mapping: x is scaled by VideoHeight and y by
                                    // VideoWidth.
                                    p.x = Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * this.dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x);
                                    p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * this.dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y);
                                    xz = p.x; yz = p.y;
                                    p.width = (short)VideoWidth;
                                    log.Debug("fangkong:p.width:" + p.width);
                                    p.height = (short)VideoHeight;
                                    log.Debug("fangkong: p.height:" + p.height);
                                    ite.position = p;


                                }

                           }
                            else
                            {
                                // With the video rotated, widthWin and heightWin trade places in
                                // the lazy size calculation.
                                if (ScreenVedioWidth == 0 && screenVedioHeight == 0)
                                {
                                    ScreenVedioWidth = Convert.ToInt32((this.heightWin * this.dpi * this.maxHeight) / 1080);
                                    screenVedioHeight = Convert.ToInt32((this.widthWin * this.dpi * this.maxHeight) / 1080);
                                }
                                if (this.firstscrennstate)
                                {
                                    // Same mapping as the rotation-0 case without
                                    // firstscrennstate.
                                    p.x = Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * this.dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x);
                                    p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * this.dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y);
                                    p.width = (short)VideoWidth;
                                    log.Debug("fangkong:p.width:" + p.width);
                                    p.height = (short)VideoHeight;
                                    log.Debug("fangkong: p.height:" + p.height);
                                    xz = p.x; yz = p.y;
                                    ite.position = p;
                                }
                                else
                                {

                                    // Same mapping as the rotation-0 case with firstscrennstate.
                                    p.x = Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * this.dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x);
                                    p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * this.dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y);
                                    p.width = (short)VideoHeight;
                                    log.Debug("fangkong:p.width:" + p.width);
                                    p.height = (short)VideoWidth;
                                    log.Debug("fangkong: p.height:" + p.height);
                                    xz = p.x; yz = p.y;
                                    ite.position = p;
                                }

                            }
                            msg.inject_Touch_Event = ite;
                            log.Debug(msg.inject_Touch_Event);
                            // The layout is type (1 byte), action (1), pointer id (8), x (4), y
                            // (4), height field (2), width field (2), buttons (4), pressure (2),
                            // all big-endian, so m_l ends at 28.
                            int m_l = 0;
                            byte[] buffer = new byte[1024];
                            // Type byte 2 opens every touch packet built here.
                            buffer[0] = 2;
                            log.Debug("fangkong:type:" + buffer[0]);
                            m_l += 1;
                            buffer[1] = Convert.ToByte(ite.action);
                            m_l += 1;
                            m_l += buffer_writebe(buffer, 2, 8, (long)ite.pointer_id);
                            m_l += buffer_writebe(buffer, 10, 4, p.x);
                            m_l += buffer_writebe(buffer, 14, 4, p.y);
                            // The height field is written at offset 18, before the width field at
                            // 20.
                            m_l += buffer_writebe(buffer, 18, 2, p.height);
                            m_l += buffer_writebe(buffer, 20, 2, p.width);
                            m_l += buffer_writebe(buffer, 22, 4, (int)ite.buttons);
                            m_l += buffer_writebe(buffer, 26, 2, (int)ite.pressure);
                            // Only the first m_l bytes (28) of the 1024-byte buffer carry data.
                            CurrentObj.PhoneControl(buffer, m_l, false);
                            log.Debug(buffer);
                            log.Debug("length:" + m_l);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged rather than rethrown, so the task completes and
                    // later continuations on touchSendTask still run.
                    log.Error(ex);
            }
            });
        }

        /// <summary>
        /// Logs every assignment before storing it in inputIng.
        /// </summary>
        public bool InputIng
        {
            get { return inputIng; }
            set
            {
                log.Debug("change v:" + value);
                inputIng = value;
            }
        }
        #region 按下双击

        /// <summary>
        /// Handler for the WinForms video control; the location is copied into a WPF Point so the
        /// shared press handlers can use it.
        /// </summary>
        private void VideoCtrl1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            Point point = new Point();
            point.X = e.Location.X;
            point.Y = e.Location.Y;
            switch (e.Button)
            {
              
                case System.Windows.Forms.MouseButtons.Left:
                    // downP and moveP start equal, so the horizontal distance checked in
                    // _timer_Tick starts at zero for each press.
                    downP = point;
                    moveP = point;
                    ViewMouseLeftButtonDown(point);
             

                    break;
                // A right press becomes a long touch; other buttons are ignored.
                case System.Windows.Forms.MouseButtons.Right:
                    ViewMouseRightButtonDown(point);
                    break;
            }

        }
        /// <summary>
        /// Only a left release is forwarded; clickPosition keeps where it happened.
        /// </summary>
        private void VideoCtrl1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Point point = new Point();
            point.X = e.Location.X;
            point.Y = e.Location.Y;
            switch (e.Button)
            {

                case System.Windows.Forms.MouseButtons.Left:
                    clickPosition = point;
                    ViewMouseLeftButtonUp(point);
                    break;
            }

        }
        #endregion



        /// <summary>
        /// Runs on a thread-pool thread 200 ms after a press, unless the release has disposed the
        /// timer first. UI work is therefore posted through the Dispatcher.
        /// </summary>
        private void _timer_Tick(object state)
        {

           
            // While a file transfer is running, only a localized toast is shown and no point is
            // sent.
            if (ConstDefine.IsDrogTransfing)
            {
                this.Dispatcher.BeginInvoke(
                    new System.Action(delegate
                    {
                        ShowToastMessage mess = new ShowToastMessage();
                        mess.ContentStr = Commonlib.LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_ING");
                        ShowToastAct(mess);


                    }));

            }
            else
            {
                // canincOrnt is true when the view is SHARE. For a display id above zero the view
                // type comes from ViewTypeDic, and a missing key leaves it false; otherwise the
                // global CurrentAppActivity decides.
                bool canincOrnt = false;
                if(CurrentDisplayId>0)
                {
                    if (ConstDefine.ViewTypeDic.ContainsKey(CurrentDisplayId))
                    {
                        canincOrnt = Commonlib.AppActivity.SHARE == ConstDefine.ViewTypeDic[CurrentDisplayId];
                    }
                }
                else
                {
                    canincOrnt = ConstDefine.CurrentAppActivity == Commonlib.AppActivity.SHARE;
                }
                if (canincOrnt)
                {
                    log.Debug("moveP.X：" + moveP.X + ";downP.X：" + downP.X);
                
                   
                    // Only horizontal movement is checked, by its square: a 10 px move gives 100
                    // and still sends, while 11 px gives 121 and returns without sending.
                    if ((moveP.X - downP.X) * (moveP.X - downP.X) > 100)
                        return;

                }


                // Clears OpenFile and flags the send before the point message goes out.
                ConstDefine.OpenFile = false;
                IsSend = true;
                if (IsSend)
                {
                    SendDrag1001();
                }
            }



        }
        /// <summary>
        /// Broadcasts the last touch point (xz, yz) as a FileOpenPointMessage for the current
        /// display, then ends the press's timer.
        /// </summary>
        private void SendDrag1001()
        {
            if (ConstDefine.PhoneScreen > 0)
            {
                try
                {
                    // PhoneScreen packs width * 10000 + height. For example, 10802340 gives width
                    // 1080 and height 2340.
                    int reswidth = ConstDefine.PhoneScreen == 0 ? this.VideoWidth : Convert.ToInt32(ConstDefine.PhoneScreen / 10000);
                    int resheight = ConstDefine.PhoneScreen == 0 ? this.VideoHeight : Convert.ToInt32(ConstDefine.PhoneScreen % 10000);
                    // Rescales from the video size to that resolution. For example, xz 360 with
                    // VideoWidth 720 and reswidth 1080 gives 540. A VideoWidth of 0 yields
                    // infinity or NaN, Convert.ToInt32 throws, and the catch sends the point
                    // unscaled.
                    int xxz = Convert.ToInt32(xz * 1.0 / VideoWidth * reswidth);
                    int yyz = Convert.ToInt32(yz * 1.0 / VideoHeight * resheight);
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<FileOpenPointMessage>(new FileOpenPointMessage() { point_x = xxz, point_y = yyz, DisplayId = this.CurrentDisplayId });
                }
                catch
                {
                    // Fallback: the point goes out in video coordinates, unscaled.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<FileOpenPointMessage>(new FileOpenPointMessage() { point_x = xz, point_y = yz, DisplayId = this.CurrentDisplayId });
                }

            }
            else
            {
                // With no phone resolution known, the point also goes out in video coordinates.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<FileOpenPointMessage>(new FileOpenPointMessage() { point_x = xz, point_y = yz, DisplayId = this.CurrentDisplayId });
            }
            // Timer.Dispose may be called more than once, so the release disposing it again is
            // harmless.
            _timer.Dispose();
            IsSend = false;
            // Reports the J001 event after every sent point.
            DataReportHelper.ReportJ001();




        }

        /// <summary>
        /// Writes value big-endian into length bytes starting at startpos and returns length, so
        /// callers can add it to a running packet length. Bits above length bytes are dropped. An
        /// index past the array throws.
        /// </summary>
        public int buffer_writebe(byte[] pData, int startpos, int length, long value)
        {
            for (int i = 0; i < length; i++)
            {
                // Byte i takes bits from (length - i - 1) * 8 upward; value 0x0102 with length 2
                // writes 0x01 then 0x02.
                pData[startpos + i] = (byte)(value >> (length - i - 1) * 8);
            }
            return length;
        }
        /// <summary>
        /// WPF release handler for ContentGrid; it sends the touch-up and then releases the mouse
        /// capture held by the sender.
        /// </summary>
        private void ContentGrid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            UIElement ui = sender as UIElement;


            // clickPosition and the sent point both use ContentGrid coordinates.
            clickPosition = e.GetPosition(this.ContentGrid);
            Point p = e.GetPosition(this.ContentGrid);
            ViewMouseLeftButtonUp(p);

            ui.ReleaseMouseCapture();
        }
        
        /// <summary>
        /// Sends a touch-up for a left release, after reporting the press statistics. checkCanecl
        /// keeps the pending timer alive and forces the packet to be sent even during a drag.
        /// </summary>
        private void ViewMouseLeftButtonUp(Point point, bool checkCanecl = false)
        {
            // P001 is reported only when eventcount counted events since the press; it takes the
            // count and the hold time in milliseconds.
            if(this.eventcount>0)
            {
                try
                {
                    // Example: a press at 10:00:00.000 released at 10:00:00.350 reports 350.
                    long downTimenow = Convert.ToInt64(DateTime.Now.Subtract(downTime).TotalMilliseconds);
                    DataReportHelper.ReportP001(this.eventcount, downTimenow);

                }
                catch
                {

                }
            }
            // Clears the drag flag at once on the calling thread, before the queued packet goes
            // out.
            isGragging = false;
            if (!checkCanecl)
            {
                try
                {
                    // Disposing before the 200 ms tick fires cancels the file-open point, so a
                    // short click only produces down and up packets. The catch also absorbs a
                    // _timer that was never created.
                    _timer.Dispose();
                }
                catch
                {

                }
            }
            // Queued behind the press and any earlier packets, so the up packet never overtakes
            // the down packet.
            touchSendTask = touchSendTask.ContinueWith(_ =>
            {
                try
                {
                    if (screenstate == 0 || !ConstDefine.AcceptPCControl)
                    {

                    }
                    else
                    {
                        log.Debug("IsDrog=" + ConstDefine.IsDrog);
                        // Unlike the press, checkCanecl sends the release even while a drag that
                        // did not start from a new file is in progress.
                        if (!ConstDefine.IsDrog || checkCanecl || (ConstDefine.IsDrog && ConstDefine.IsDrogFromNewFile))
                        {
                            // The release is queued after the press and moves before it; this
                            // short sleep keeps a gap between the last of them and the release.
                            Thread.Sleep(5);
                            control_msg msg = new control_msg();
                            inject_touch_event_msg ite = new inject_touch_event_msg();
                            // Everything but the action byte matches the press packet.
                            ite.action = android_motionevent_action.AMOTION_EVENT_ACTION_UP;
                            log.Debug("fangkong:ite.action:" + Convert.ToInt32(ite.action));
                            ite.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                            log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(ite.buttons));
                            ite.pointer_id = -1L;
                            log.Debug("fangkong:ite.pointer_id:" + ite.pointer_id);
                            ite.pressure = 256;
                            log.Debug("fangkong:ite.pressure:" + ite.pressure);
                            position p = new position();
                            // Same two mappings as in ViewMouseLeftButtonDown, chosen by whether
                            // (VideoRotation == 0) equals firstscrennstate.
                            if (VideoRotation == 0)
                            {
                                if (ScreenVedioWidth == 0 && screenVedioHeight == 0)
                                {
                                    ScreenVedioWidth = Convert.ToInt32((this.widthWin * this.dpi * this.maxHeight) / 1080);
                                    screenVedioHeight = Convert.ToInt32((this.heightWin * this.dpi * this.maxHeight) / 1080);
                                }
                                if (this.firstscrennstate)
                                {

                                    p.x = Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * this.dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x);
                                    p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * this.dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y);
                                    // The release position overwrites xz and yz, which a later
                                    // SendDrag1001 would read.
                                    xz = p.x; yz = p.y;
                                    p.width = (short)VideoHeight;
                                    log.Debug("fangkong:p.width:" + p.width);
                                    p.height = (short)VideoWidth;
                                    log.Debug("fangkong: p.height:" + p.height);
                                    ite.position = p;
                                }
                                else
                                {

                                    p.x = Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * this.dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x);
                                    p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * this.dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y);
                                    xz = p.x; yz = p.y;
                                    p.width = (short)VideoWidth;
                                    log.Debug("fangkong:p.width:" + p.width);
                                    p.height = (short)VideoHeight;
                                    log.Debug("fangkong: p.height:" + p.height);
                                    ite.position = p;


                                }

                            }
                            else
                            {
                                if (ScreenVedioWidth == 0 && screenVedioHeight == 0)
                                {
                                    ScreenVedioWidth = Convert.ToInt32((this.heightWin * this.dpi * this.maxHeight) / 1080);
                                    screenVedioHeight = Convert.ToInt32((this.widthWin * this.dpi * this.maxHeight) / 1080);
                                }

                                if (this.firstscrennstate)
                                {
                                    p.x = Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * this.dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x);
                                    p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * this.dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y);
                                    p.width = (short)VideoWidth;
                                    log.Debug("fangkong:p.width:" + p.width);
                                    p.height = (short)VideoHeight;
                                    log.Debug("fangkong: p.height:" + p.height);
                                    xz = p.x; yz = p.y;
                                    ite.position = p;
                                }
                                else
                                {
                                    p.x = Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * this.dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x);
                                    p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * this.dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y);
                                    p.width = (short)VideoHeight;
                                    log.Debug("fangkong:p.width:" + p.width);
                                    p.height = (short)VideoWidth;
                                    log.Debug("fangkong: p.height:" + p.height);
                                    xz = p.x; yz = p.y;
                                    ite.position = p;
                                }
                            }
                            msg.inject_Touch_Event = ite;
                            log.Debug(msg.inject_Touch_Event);
                            int m_l = 0;
                            byte[] buffer = new byte[1024];
                            // Same 28-byte layout as the press packet, now with the up action in
                            // byte 1.
                            buffer[0] = 2;
                            log.Debug("fangkong:type:" + buffer[0]);
                            m_l += 1;
                            buffer[1] = Convert.ToByte(ite.action);
                            m_l += 1;
                            m_l += buffer_writebe(buffer, 2, 8, (long)ite.pointer_id);
                            m_l += buffer_writebe(buffer, 10, 4, p.x);
                            m_l += buffer_writebe(buffer, 14, 4, p.y);
                            m_l += buffer_writebe(buffer, 18, 2, p.height);
                            m_l += buffer_writebe(buffer, 20, 2, p.width);
                            m_l += buffer_writebe(buffer, 22, 4, (int)ite.buttons);
                            m_l += buffer_writebe(buffer, 26, 2, (int)ite.pressure);
                            // Sent through the same CurrentObj.PhoneControl call as the press,
                            // again with false.
                            CurrentObj.PhoneControl(buffer, m_l, false);
                            log.Debug(buffer);
                            log.Debug("length:" + m_l);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged and swallowed, as in the press, so touchSendTask keeps running.
                    log.Error(ex);
                }
            });
        }

        //右键down事件
        private void ContentGrid_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The position is taken relative to ContentGrid, as for the left release.
            ViewMouseRightButtonDown(e.GetPosition(this.ContentGrid));
        }
        private void ViewMouseRightButtonDown(Point p)
        {
            // The right press is passed to LongTouchEvent with this window, and no touch packet is
            // built here.
            LongTouchEvent(p, this);
        }
    }
    #endregion
}
