/*
 * Forwards mouse presses and keys from the portrait mirroring window to the connected phone. A
 * left press or release is mapped from window pixels into video coordinates and packed into a
 * 28-byte big-endian touch packet. The packet is handed to CurrentObj.PhoneControl from a task
 * chained on touchSendTask, so presses and releases are sent one after another, in call order, off
 * the UI thread. A left press also starts a 300 ms one-shot timer; a release disposes it, and if
 * it fires first SendDrag1001 publishes the last mapped point (xz, yz) as a file-open position.
 * Keys are either left to normal WPF text input or forwarded, and key commands are wrapped as JSON
 * and throttled to one every 50 ms.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using SetUp.Models;
using Slogan.View.GlobalArrange;

namespace Slogan.View
{
    /// <summary>
    /// PortraitWindow.xaml 的交互逻辑
    /// </summary>
    /// 竖屏投屏界面
    public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// Sends the touch-down for a left press. downTime and eventcount are reset here because
        /// ViewMouseLeftButtonUp uses them to report how many events the gesture had and how long
        /// it lasted.
        /// </summary>
        private void ViewMouseLeftButtonDown(Point point)
        {
            downTime = DateTime.Now;
            eventcount = 0;
            UibcChanged = true;
            isGragging = true;
            // A continuation made with default options runs when the earlier task ends, even if
            // that task failed. This keeps each press behind every release queued before it.
            touchSendTask = touchSendTask.ContinueWith(_ =>
            {
                try
                {
                    // Nothing is sent unless screenstate is non-zero, PC control is accepted and
                    // IsSafeMask is off; the long-press timer is also only started when this gate
                    // passes.
                    if (screenstate != 0 && ConstDefine.AcceptPCControl && !ConstDefine.IsSafeMask)
                    { // 事件命中



                        // A due time of 300 ms with a period of 0 fires _timer_Tick once.
                        // ViewMouseLeftButtonUp disposes the timer, so only a press held longer
                        // than that reaches SendDrag1001.
                        _timer = new System.Threading.Timer(_timer_Tick, _timer, 300, 0);
                        log.Debug("IsDrog=" + ConstDefine.IsDrog.ToString());



                        // While IsDrog is set, the touch-down is skipped unless IsDrogFromNewFile
                        // is also set. The timer above is started in either case.
                        if (!ConstDefine.IsDrog || (ConstDefine.IsDrog && ConstDefine.IsDrogFromNewFile))
                        {
                            control_msg controlTouch = new control_msg();

                            inject_touch_event_msg ite = new inject_touch_event_msg();
                            ite.action = android_motionevent_action.AMOTION_EVENT_ACTION_DOWN;
                            log.Debug("fangkong:ite.action:" + Convert.ToInt32(ite.action).ToString());
                            ite.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                            log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(ite.buttons).ToString());
                            // As an 8-byte big-endian field, -1 is written as eight 0xFF bytes.
                            ite.pointer_id = -1;
                            log.Debug("fangkong:ite.pointer_id:" + ite.pointer_id.ToString());

                            // A fixed value, written later as a 2-byte field at offset 26.
                            ite.pressure = 256;
                            log.Debug("fangkong:ite.pressure:" + ite.pressure.ToString());

                            position p = new position();
                            if (VideoRotation == 0)
                            {
                                // The on-screen video size is derived from the window size only
                                // while both values are still zero. Once set, it is reused by
                                // every later press and release. In the rotated branch below,
                                // widthWin and heightWin swap roles.
                                if (screenVedioWidth == 0 && screenVedioHeight == 0)
                                {
                                    screenVedioWidth = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                                    screenVedioHeight = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                                }
                                if (firstscrennstate)
                                {
                                    // The arithmetic runs in double and Convert.ToInt32 rounds
                                    // half to even. Example: point.X 200, VideoWidth 1080,
                                    // screenVedioWidth 540, dpixishu 1 gives 200*1080/540*1 = 400.
                                    p.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x.ToString());
                                    p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y.ToString());
                                    // xz and yz keep the last mapped point for SendDrag1001, which
                                    // may run later on the timer thread.
                                    xz = p.x;
                                    yz = p.y;
                                    p.width = (short)VideoHeight;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());
                                    p.height = (short)VideoWidth;
                                    log.Debug("fangkong: p.height:" + p.height.ToString());
                                    ite.position = p;
                                }
                                else
                                {
                                    // When firstscrennstate is false, the horizontal ratio uses
                                    // VideoHeight and the vertical ratio uses VideoWidth. The
                                    // width and height fields swap to match.
                                    p.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x.ToString());
                                    p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y.ToString());
                                    xz = p.x;
                                    yz = p.y;
                                    p.width = (short)VideoWidth;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());
                                    p.height = (short)VideoHeight;
                                    log.Debug("fangkong: p.height:" + p.height.ToString());
                                    ite.position = p;
                                }
                            }
                            else
                            {
                                // With a non-zero VideoRotation, the window dimensions are swapped
                                // when the size is derived. The firstscrennstate branches use the
                                // opposite ratio pairing to the unrotated case.
                                if (screenVedioWidth == 0 && screenVedioHeight == 0)
                                {
                                    screenVedioWidth = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                                    screenVedioHeight = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                                }
                                if (firstscrennstate)
                                {
                                    p.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x.ToString());
                                    p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y.ToString());
                                    p.width = (short)VideoWidth;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());
                                    p.height = (short)VideoHeight;

                                    log.Debug("fangkong: p.height:" + p.height.ToString());
                                    xz = p.x;
                                    yz = p.y;
                                    ite.position = p;
                                }
                                else
                                {
                                    p.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x.ToString());
                                    p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y.ToString());
                                    p.width = (short)VideoHeight;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());
                                    p.height = (short)VideoWidth;
                                    log.Debug("fangkong: p.height:" + p.height.ToString());
                                    xz = p.x;
                                    yz = p.y;
                                    ite.position = p;
                                }

                            }

                            log.Debug("fangkong:point.X:" + point.X.ToString());
                            log.Debug("fangkong:point.Y:" + point.Y.ToString());
                            log.Debug("fangkong:dpixishu:" + dpixishu.ToString());
                            log.Debug("fangkong:screenVedioWidth:" + screenVedioWidth.ToString());
                            log.Debug("fangkong:screenVedioHeight:" + screenVedioHeight.ToString());







                            controlTouch.inject_Touch_Event = ite;
                            log.Debug(controlTouch.inject_Touch_Event);







                            // Packet layout: [0] type 2, [1] action, [2..9] pointer_id, [10..13]
                            // x, [14..17] y, [18..19] p.height, [20..21] p.width, [22..25]
                            // buttons, [26..27] pressure. len1 adds up to 28, and the rest of the
                            // 1024-byte buffer stays zero.
                            int len1 = 0;
                            byte[] inData = new byte[1024];
                            inData[0] = 2;
                            log.Debug("fangkong:type:" + inData[0].ToString());
                            len1++;
                            // Convert.ToByte throws OverflowException if the action value is
                            // outside 0..255. The catch below would only log it.
                            inData[1] = Convert.ToByte(ite.action);
                            len1++;

                            len1 += buffer_writebe(inData, 2, 8, ite.pointer_id);
                            len1 += buffer_writebe(inData, 10, 4, p.x);
                            len1 += buffer_writebe(inData, 14, 4, p.y);
                            len1 += buffer_writebe(inData, 18, 2, p.height);
                            len1 += buffer_writebe(inData, 20, 2, p.width);

                            len1 += buffer_writebe(inData, 22, 4, Convert.ToInt32(ite.buttons));
                            len1 += buffer_writebe(inData, 26, 2, ite.pressure);

                            // Only the length len1 (28) is passed along with the buffer.
                            CurrentObj.PhoneControl(inData, len1);
                            log.Debug(inData);
                            log.Debug("length:" + len1.ToString());
                        }



                    }
                    else
                    {
                        log.Debug("not accept pc conntrol");
                    }




                }
                catch (Exception e)
                {
                    // A failure is logged and the continuation completes normally, so later queued
                    // touches still run.
                    log.Error(e);
                }
            });

            
            return;
        }

        /// <summary>
        /// 鼠标按下标识
        /// </summary>
        public bool InputIng
        {
            // The setter logs every assignment, including ones that do not change the value.
            get { return inputIng; }
            set
            {
                log.Debug("change v:" + value.ToString());
                inputIng = value;
            }
        }

        /// <summary>
        /// Handler for the WinForms video control. Its pixel location is copied as is into a WPF
        /// Point. Left and right presses are dispatched, and any other button is ignored.
        /// </summary>
        private void VideoCtrl1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {


            System.Windows.Point point = new System.Windows.Point();
            point.X = e.Location.X;
            point.Y = e.Location.Y;
            switch (e.Button)
            {
                case System.Windows.Forms.MouseButtons.Left:
                    // downP and moveP both start at the press point.
                    downP = point;
                    moveP = point;
                    LeftKeyDown = true;
                    ViewMouseLeftButtonDown(point);
                    break;
                case System.Windows.Forms.MouseButtons.Right:
                    ViewMouseRightButtonDown(point);
                    break;
            }
        }

        /// <summary>
        /// Only the left button produces a release; right presses have no matching release here.
        /// </summary>
        private void VideoCtrl1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            System.Windows.Point point = new System.Windows.Point();
            point.X = e.Location.X;
            point.Y = e.Location.Y;
            switch (e.Button)
            {
                case System.Windows.Forms.MouseButtons.Left:
                    clickPosition = point;
                    LeftKeyDown = false;
                    ViewMouseLeftButtonUp(point);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when the 300 ms press timer expires.
        /// </summary>
        private void _timer_Tick(object state)
        {
            // 事件命中
            
            if (ConstDefine.IsDrogTransfing)
            {
                // Showing the toast goes through the window's Dispatcher, because this callback is
                // not on the UI thread.
                Dispatcher.BeginInvoke(new Action(() => {

                    Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_ING") });
                }));


                // During a file transfer the toast is shown and no file-open point is sent.
                return;
            }
            bool canDrag = false;

            if (CurrentDisplayId > 0)
            {
                if(ConstDefine.ViewTypeDic.ContainsKey(CurrentDisplayId))
                {
                    canDrag = (int)Commonlib.AppActivity.ScreenRecordM2me == (int)ConstDefine.ViewTypeDic[CurrentDisplayId];
                }
                else
                {
                    canDrag = Commonlib.AppActivity.ScreenRecordM2me == ConstDefine.CurrentAppActivity;
                }
            }
            else
            {
                canDrag = Commonlib.AppActivity.ScreenRecordM2me == ConstDefine.CurrentAppActivity;
            }

            // OpenFile is cleared before the file-open point is published.
            ConstDefine.OpenFile = false;
            IsSend = true;
            if (IsSend)
            {


                SendDrag1001();

            }
        }

        /// <summary>
        /// Publishes the last mapped touch point as a FileOpenPointMessage for CurrentDisplayId,
        /// then disposes the press timer and reports the event.
        /// </summary>
        void SendDrag1001()
        {
            if (ConstDefine.PhoneScreen > 0)
            {
                try
                {
                    // PhoneScreen packs width and height as width*10000+height. Example: 10802400
                    // gives 1080 and 2400. The == 0 alternatives apply only outside the enclosing
                    // > 0 check.
                    int phoneWidth = ConstDefine.PhoneScreen == 0 ? VideoWidth : Convert.ToInt32(ConstDefine.PhoneScreen / 10000);
                    int phoneHeight = ConstDefine.PhoneScreen == 0 ? VideoHeight : Convert.ToInt32(ConstDefine.PhoneScreen % 10000);
                    // The point is rescaled from video size to phone size. Example: xz 540,
                    // VideoWidth 720, phoneWidth 1080 gives 540/720*1080 = 810.
                    int x = Convert.ToInt32(xz * 1.0 / VideoWidth * phoneWidth);
                    int y = Convert.ToInt32(yz * 1.0 / VideoHeight * phoneHeight);
                    Messenger.Default.Send(new FileOpenPointMessage() { point_x = x, point_y = y, DisplayId = CurrentDisplayId });

                }
                catch
                {
                    Messenger.Default.Send(new FileOpenPointMessage() { point_x = xz, point_y = yz, DisplayId = CurrentDisplayId });

                }
            }
            else
            {
                // With no phone screen size known, the video coordinates are sent unscaled.
                Messenger.Default.Send(new FileOpenPointMessage() { point_x = xz, point_y = yz, DisplayId = CurrentDisplayId });

            }
            // Exceptions from Dispose are swallowed.
            if (_timer != null)
            {
                try
                {
                    _timer.Dispose();
                }
                catch { }
            }
            // IsSend is cleared once the message has been sent.
            IsSend = false;
            DataReportHelper.ReportJ001();
        }

        /// <summary>
        /// WPF path for a left release on the content grid. The position is taken relative to
        /// ContentGrid, and the sender's mouse capture is released after the release is queued.
        /// </summary>
        private void ContentGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            clickPosition = e.GetPosition(ContentGrid);
            UIElement parent = sender as UIElement;
            Point p = e.GetPosition(ContentGrid);
            ViewMouseLeftButtonUp(p);
            parent.ReleaseMouseCapture();
        }

        /// <summary>
        /// Sends the touch-up for a left release. When checkCanecl is true, the press timer is left
        /// running and the release is sent even while a drag is in progress.
        /// </summary>
        private void ViewMouseLeftButtonUp(Point point, bool checkCanecl = false)
        {
            // A gesture with at least one counted event is reported with that count and the
            // milliseconds since downTime. Reporting failures are ignored.
            if (eventcount > 0)
            {
                try
                {
                    long timestamp = Convert.ToInt64(DateTime.Now.Subtract(downTime).TotalMilliseconds);
                    DataReportHelper.ReportP001(eventcount, timestamp);
                }
                catch { }
            }
            isGragging = false;
            // Disposing the timer here keeps presses shorter than 300 ms from reaching
            // SendDrag1001.
            if (!checkCanecl)
            {
                try
                {
                    if (_timer != null)
                    {
                        try
                        {
                            _timer.Dispose();
                        }
                        catch { }
                    }
                }
                catch
                {

                }
            }
            // The release is chained on the same touchSendTask, so it is sent after the queued
            // press and uses the same mapping state.
            touchSendTask = touchSendTask.ContinueWith(_ =>
            {
                try
                {
                    if (screenstate != 0 && ConstDefine.AcceptPCControl && !ConstDefine.IsSafeMask)
                    { // 事件命中
                        log.Debug("IsDrog=" + ConstDefine.IsDrog.ToString());
                        // Unlike the press, checkCanecl forces the release through while IsDrog is
                        // set.
                        if (!ConstDefine.IsDrog || checkCanecl || (ConstDefine.IsDrog  && ConstDefine.IsDrogFromNewFile))
                        {
                            // The release is queued after the press and moves before it; this
                            // short sleep keeps a gap between the last of them and the release.
                            Thread.Sleep(5);
                            control_msg controlTouch = new control_msg();

                            inject_touch_event_msg ite = new inject_touch_event_msg();
                            ite.action = android_motionevent_action.AMOTION_EVENT_ACTION_UP;
                            log.Debug("fangkong:ite.action:" + Convert.ToInt32(ite.action).ToString());
                            ite.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                            log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(ite.buttons).ToString());
                            ite.pointer_id = -1;
                            log.Debug("fangkong:ite.pointer_id:" + ite.pointer_id.ToString());

                            ite.pressure = 256;
                            log.Debug("fangkong:ite.pressure:" + ite.pressure.ToString());

                            // The release is mapped with the same rules as the press, and xz and
                            // yz are overwritten with the release point.
                            position p = new position();
                            if (VideoRotation == 0)
                            {
                                if (screenVedioWidth == 0 && screenVedioHeight == 0)
                                {
                                    screenVedioWidth = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                                    screenVedioHeight = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                                }
                                if (firstscrennstate)
                                {
                                    p.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x.ToString());
                                    p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y.ToString());
                                    xz = p.x;
                                    yz = p.y;
                                    p.width = (short)VideoHeight;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());
                                    p.height = (short)VideoWidth;
                                    log.Debug("fangkong: p.height:" + p.height.ToString());
                                    ite.position = p;
                                }
                                else
                                {
                                    p.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x.ToString());
                                    p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y.ToString());
                                    xz = p.x;
                                    yz = p.y;
                                    p.width = (short)VideoWidth;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());
                                    p.height = (short)VideoHeight;
                                    log.Debug("fangkong: p.height:" + p.height.ToString());
                                    ite.position = p;
                                }
                            }
                            else
                            {
                                if (screenVedioWidth == 0 && screenVedioHeight == 0)
                                {
                                    screenVedioWidth = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                                    screenVedioHeight = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                                }
                                if (firstscrennstate)
                                {
                                    p.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x.ToString());
                                    p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y.ToString());
                                    p.width = (short)VideoWidth;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());
                                    p.height = (short)VideoHeight;

                                    log.Debug("fangkong: p.height:" + p.height.ToString());
                                    xz = p.x;
                                    yz = p.y;
                                    ite.position = p;
                                }
                                else
                                {
                                    p.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x.ToString());
                                    p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y.ToString());
                                    p.width = (short)VideoHeight;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());
                                    p.height = (short)VideoWidth;
                                    log.Debug("fangkong: p.height:" + p.height.ToString());
                                    xz = p.x;
                                    yz = p.y;
                                    ite.position = p;
                                }

                            }


                            controlTouch.inject_Touch_Event = ite;
                            log.Debug(controlTouch.inject_Touch_Event);

                            // The packet has the same 28-byte layout as the press; only the action
                            // byte differs.
                            int len1 = 0;
                            byte[] inData = new byte[1024];
                            inData[0] = (byte)2;
                            log.Debug("fangkong:type:" + inData[0].ToString());
                            len1++;
                            inData[1] = Convert.ToByte(ite.action);
                            len1++;

                            len1 += buffer_writebe(inData, 2, 8, ite.pointer_id);
                            len1 += buffer_writebe(inData, 10, 4, p.x);
                            len1 += buffer_writebe(inData, 14, 4, p.y);
                            len1 += buffer_writebe(inData, 18, 2, p.height);
                            len1 += buffer_writebe(inData, 20, 2, p.width);
                            len1 += buffer_writebe(inData, 22, 4, Convert.ToInt32(ite.buttons));
                            len1 += buffer_writebe(inData, 26, 2, ite.pressure);

                            CurrentObj.PhoneControl(inData, len1);
                            log.Debug(inData);
                            log.Debug("length:" + len1.ToString());
                        }


                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                }




            });
        }
        /// <summary>
        /// Writes the low length bytes of value into pData starting at startpos, most significant
        /// first. It returns length so callers can add up the packet size. Example: value 0x1234
        /// with length 2 writes 0x12 then 0x34. An index past the end of the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int buffer_writebe(byte[] pData, int startpos, int length, long value)
        {
            int i;
            for (i = 0; i < length; i++)
            {
                // Byte i takes value shifted right by (length-i-1)*8 bits, and the cast keeps its
                // lowest 8 bits.
                pData[startpos + i] = (byte)(value >> (((length - i - 1) * 8)));
            }
            return length;
        }
        /// <summary>
        /// WPF right press on the grid, with the position relative to ContentGrid.
        /// </summary>
        private void ContentGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewMouseRightButtonDown(e.GetPosition(ContentGrid));
        }

        /// <summary>
        /// A right press is handed to LongTouchEvent together with this window.
        /// </summary>
        void ViewMouseRightButtonDown(Point p)
        {

            LongTouchEvent(p, this);

        }

        /// <summary>
        /// Subtracts a fixed offset of 15. For 44, the value of WPF's Key.A, it returns 29.
        /// </summary>
        private int AToZ(int key)
        {
            int ap = key - 15;
            return ap;
        }
        /// <summary>
        /// Subtracts a fixed offset of 27. For 34, the value of WPF's Key.D0, it returns 7.
        /// </summary>
        private int ZeroToNine(int key)
        {
            int ap = key - 27;
            return ap;
        }
        /// <summary>
        /// Adds a fixed offset of 41. For 90, the value of WPF's Key.F1, it returns 131.
        /// </summary>
        private int FKey(int key)
        {
            int ap = key + 41;
            return ap;
        }
        /// <summary>
        /// Adds a fixed offset of 70. For 74, the value of WPF's Key.NumPad0, it returns 144.
        /// </summary>
        private int keyshuzi(int key)
        {
            int ap = key + 70;
            return ap;
        }
        /// <summary>
        /// Decides whether a key is left for normal WPF text input or forwarded through UibcKeyDown
        /// with the current tick count.
        /// </summary>
        private void WinScreen_KeyDown(object sender, KeyEventArgs e)
        {

            // The two paths differ only in which modifiers still count as typing into the input
            // box.
            if (ConstDefine.UseNewInput)
            {
                // With the new input, a character key typed into the shown input box passes
                // through if there are no modifiers or Shift is among them. Because only the Shift
                // bit is tested, Ctrl+Shift plus a character also passes through.
                if ((ShowInputLb && (
                    e.KeyboardDevice.Modifiers == ModifierKeys.None ||
                    (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
                    && IsCharcode(e))
                {

                }
                else
                {
                    // Marking the event handled stops WPF from processing the key any further once
                    // it is forwarded.
                    e.Handled = true;
                    UibcKeyDown(e, Environment.TickCount);



                }
            }
            else
            {
                // With the old input, a character key passes through only when no modifier is
                // held.
                if (ShowInputLb && e.KeyboardDevice.Modifiers == ModifierKeys.None && IsCharcode(e))
                {

                }
                else
                {
                    e.Handled = true;
                    UibcKeyDown(e, Environment.TickCount);



                }
            }
        }

        /// <summary>
        /// Builds the key command JSON and sends it over the WebSocket. KeyInfoData is serialized
        /// into a string and stored in cmd_body, so the key data ends up as JSON nested inside a
        /// JSON string.
        /// </summary>
        private void SendKeyDataCMD(int type, string keyname)
        {
            var a = new KeyInfoData();

            a.type = type;
            a.keyname = keyname;
            var b = new CmdDevData();
            b.cmd_body = JsonHelper.SerializeObject(a);
            b.cmd_type = "key_events";
            var c = new CmdDataJson();
            c.msg_type = "cmd";
            c.msg_body = b;
            c.src_role = "pc";
            c.category = "synergy";
            c.timestamp = LANBETECMethod.GetTimeStamp();
            var send_msg = JsonHelper.SerializeObject(c);
            log.Debug("C# SendKeyDataCMD" + send_msg);
            // The length passed is send_msg.Length, which counts UTF-16 characters, not encoded
            // bytes.
            LoadDll.GetInstance().WebSocketSendMessage(send_msg, send_msg.Length,1);
        }
        
        /// <summary>
        /// ICDF
        /// </summary>
        private void SendKeyDataCMDICDF(int type, string keyname,int newtimestamp)
        {
            // Calls with type 1 are dropped before the throttle, so they never update oldTimetamp.
            if(type == 1)
            {
                return;
            }
            // A call less than 50 ticks after the last sent one is dropped. Example: last sent at
            // 1000, a call at 1030 is ignored, and a call at 1060 is sent and becomes the new
            // reference.
            if (oldTimetamp != 0)
            {
                if (newtimestamp - oldTimetamp < 50)
                {
                    return;
                }
            }

            oldTimetamp = newtimestamp;
            // When the API-level check passes, the command carries the display id and goes through
            // SendPCInfo. Otherwise SendKeyDataCMD sends it over the WebSocket without a display
            // id.
            if (ConstDefine.IsApiLevelLowerThanTarget(1210))
            {
                var a = new KeyInfoData();

                a.type = type;
                a.keyname = keyname;
                a.displayid = CurrentDisplayId;
                var b = new CmdDevData();
                b.cmd_body = JsonHelper.SerializeObject(a);
                b.cmd_type = "key_events";
                var c = new CmdDataJson();
                c.msg_type = "cmd";
                c.msg_body = b;
                c.src_role = "pc";
                c.category = "synergy";
                c.timestamp = LANBETECMethod.GetTimeStamp();
                var send_msg = JsonHelper.SerializeObject(c);
                log.Debug("C# SendKeyDataCMD" + send_msg);
                LoadDll.GetInstance().SendPCInfo(send_msg,null);
            }
            else
            {
                // Here the throttle has already stored the new timestamp.
                SendKeyDataCMD(type, keyname);
            }
        }
    }
}
