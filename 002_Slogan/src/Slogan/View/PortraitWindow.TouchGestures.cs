/*
 * Turns pointer gestures on the mirrored phone view into binary touch packets and hands them to
 * CurrentObj.PhoneControl; it also reports the window's minimized state and drives the taskbar
 * progress bar. CheckDownMove and LongTouchEvent each run on their own background thread. Each
 * maps a window point to device coordinates, then sends a DOWN packet, then either MOVE packets or
 * a pause, then an UP packet. Both share the isWhelling flag, the cached on-screen video size in
 * screenVedioWidth and screenVedioHeight (filled on first use), and the xz and yz fields that
 * receive every coordinate they send. SendWindowStat serializes a JSON command and sends it over
 * the WebSocket, while SetProcess and StopProcess switch the taskbar progress indicator on and
 * off.
 */
using CefSharp.Wpf;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Newtonsoft.Json;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.View.GlobalArrange;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Management;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using static System.Net.Mime.MediaTypeNames;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace Slogan.View
{
    /// <summary>
    /// PortraitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// 备用方法
        /// </summary>
        /// <param name="types">滑动方向</param>
        void CheckDownMove(Point point, object draggableElement, int types)
        {
            // Runs a three-step horizontal swipe on a new thread, so the Sleep pauses never block
            // the UI thread. It sends a DOWN at point, then three MOVE packets each shifted 100
            // window units, then an UP at the last shifted point. With types greater than 0 the
            // finger moves left; otherwise, zero included, it moves right. For example, a start X
            // of 500 with types 1 gives MOVE X values 400, 300 and 200 before scaling, and the UP
            // at 200. Y never changes, and draggableElement is not read.
            Thread thread = new Thread(() =>
            {
                // The flag is tested inside the worker thread. A swipe or long press that finds it
                // set returns at once without sending anything.
                if (isWhelling)
                    return;
                try
                {
                    // Set before any packet is built. The finally block below clears it even when
                    // the body throws, so one failed gesture does not block the ones after it.
                    isWhelling = true;
                    // Any exception from the coordinate math, the conversions or the send is
                    // swallowed here. A failed gesture stops silently partway, possibly after its
                    // DOWN has already been sent.
                    try
                    {
                        control_msg cmg = new control_msg();
                        inject_touch_event_msg ite = new inject_touch_event_msg();
                        // The bytes actually sent are written from this message's action, buttons,
                        // pointer_id and pressure plus the local pi. The control_msg wrapper is
                        // only passed to the log.
                        ite.action = android_motionevent_action.AMOTION_EVENT_ACTION_DOWN;
                        log.Debug("fangkong:ite.action:" + Convert.ToInt32(ite.action));
                        ite.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                        log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(ite.buttons));
                        // The pointer id and the pressure are fixed values shared by every packet
                        // in this file. They are packed as 8 and 2 bytes at offsets 2 and 26.
                        ite.pointer_id = -1;
                        log.Debug("fangkong:ite.pointer_id:" + ite.pointer_id);
                        ite.pressure = 256;
                        log.Debug("fangkong:ite.pressure:" + ite.pressure);
                        position pi = new position();
                        // VideoRotation 0 takes this branch and any other value the landscape
                        // branch. Inside each branch, firstscrennstate decides whether X is scaled
                        // by VideoWidth or VideoHeight, which gives four combinations in total.
                        if (VideoRotation == 0)
                        {
                            // Fills the cached on-screen video size only while both values are
                            // still zero, and then reuses it for every later gesture. Here the
                            // width comes from widthWin; for example, widthWin 360, dpi 1.5,
                            // maxHeight 1280 and defaultW 1280 give 540.
                            if (screenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                screenVedioWidth = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                                screenVedioHeight = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                            }
                            if (firstscrennstate)
                            {
                                // Maps a window coordinate to a device pixel: multiply by the
                                // device extent, divide by the on-screen extent, multiply by
                                // dpixishu, then round with Convert.ToInt32 (nearest, ties to
                                // even). For example, X 150 with VideoWidth 1080, screenVedioWidth
                                // 540 and dpixishu 1 gives 300. Because point.X is a double, a
                                // zero screenVedioWidth yields infinity or NaN here, and
                                // Convert.ToInt32 throws OverflowException, which the catch
                                // swallows.
                                pi.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                // Y is mapped the same way against the height pair. For example, Y
                                // 400 with VideoHeight 2340 and screenVedioHeight 1170 gives 800.
                                pi.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                // xz and yz are overwritten at every step of a gesture, so once it
                                // finishes they hold the device coordinates of the last packet
                                // sent.
                                xz = pi.x;
                                yz = pi.y;
                                // The Int16 casts narrow the device size into the two-byte fields
                                // at offsets 18 and 20. Here width receives VideoHeight and height
                                // receives VideoWidth. Since height is packed first, the packet
                                // carries VideoWidth then VideoHeight, which matches the
                                // VideoWidth used to scale X.
                                pi.width = (System.Int16)(VideoHeight);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoWidth);
                                log.Debug("fangkong: p.height:" + pi.height);
                                ite.position = pi;

                            }
                            else
                            {
                                // Swapped mapping: X scales by VideoHeight and Y by VideoWidth.
                                // Width and height are assigned so that the first packed size is
                                // again the extent X was scaled by, here VideoHeight.
                                pi.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                xz = pi.x;
                                yz = pi.y;
                                pi.width = (System.Int16)(VideoWidth);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoHeight);
                                log.Debug("fangkong: p.height:" + pi.height);
                                ite.position = pi;
                            }
                        }
                        else//横屏
                        {
                            // In the landscape branch the cached on-screen width comes from
                            // heightWin and the height from widthWin, the reverse of the portrait
                            // branch.
                            if (screenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                screenVedioWidth = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                                screenVedioHeight = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                            }
                            if (firstscrennstate)
                            {
                                // In all four branches, the size packed at offset 18 is the extent
                                // X was scaled by, and the size at offset 20 is the extent Y was
                                // scaled by. With landscape and firstscrennstate set, that is
                                // VideoHeight then VideoWidth.
                                pi.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                pi.width = (System.Int16)(VideoWidth);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoHeight);
                                log.Debug("fangkong: p.height:" + pi.height);
                                xz = pi.x;
                                yz = pi.y;
                                ite.position = pi;

                            }
                            else
                            {
                                // Landscape without firstscrennstate uses the same mapping as
                                // portrait with it set: X by VideoWidth, Y by VideoHeight. For
                                // example, X 100 with VideoWidth 1080, screenVedioWidth 360 and
                                // dpixishu 1 gives 300.
                                pi.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                pi.width = (System.Int16)(VideoHeight);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoWidth);
                                log.Debug("fangkong: p.height:" + pi.height);
                                xz = pi.x;
                                yz = pi.y;
                                ite.position = pi;
                            }
                        }
                        cmg.inject_Touch_Event = ite;
                        // Only logs the message object. It is not what gets sent.
                        log.Debug(cmg.inject_Touch_Event);
                        int buflen = 0;
                        // Fixed-offset layout: byte 0 type, byte 1 action, bytes 2–9 pointer id,
                        // 10–13 x, 14–17 y, 18–19 and 20–21 the two sizes, 22–25 buttons, 26–27
                        // pressure. That uses 28 bytes of the 1024-byte buffer. The offsets are
                        // hard-coded, so the layout does not depend on what buffer_writebe
                        // returns.
                        byte[] buf = new byte[1024];

                        // The type byte is the same in every packet this file builds. Only the
                        // action byte at offset 1 distinguishes DOWN, MOVE and UP.
                        buf[0] = 2;
                        log.Debug("fangkong:type:" + buf[0]);
                        buflen = buflen + 1;

                        // The action enum's numeric value is stored in a single byte.
                        // Convert.ToByte throws OverflowException for values outside 0–255.
                        buf[1] = Convert.ToByte(ite.action);
                        buflen = buflen + 1;
                        // buflen starts at 2 for the type and action bytes, then adds each
                        // buffer_writebe return value. That total is the length handed to
                        // PhoneControl.
                        buflen += (buffer_writebe(buf, 2, 8, ite.pointer_id));//long
                        buflen += (buffer_writebe(buf, 10, 4, pi.x));//int
                        buflen += (buffer_writebe(buf, 14, 4, pi.y));//int
                        // The height field is written before the width field. The branches above
                        // assign the two so that offset 18 always gets the X-scaling extent.
                        buflen += (buffer_writebe(buf, 18, 2, pi.height));//short
                        buflen += (buffer_writebe(buf, 20, 2, pi.width));//short
                        // The buttons enum is widened to a four-byte int for offsets 22–25.
                        buflen += (buffer_writebe(buf, 22, 4, Convert.ToInt32(ite.buttons)));//int
                        buflen += (buffer_writebe(buf, 26, 2, ite.pressure));//short
                        // Sends the DOWN packet. Every packet in this file is sent with false as
                        // the third argument.
                        CurrentObj.PhoneControl(buf, buflen, false);
                        log.Debug(buf);
                        log.Debug("length:" + buflen);

                        // Waits 50 ms after the DOWN, and the loop waits another 50 ms after each
                        // MOVE. The swipe therefore takes about 200 ms before its UP.
                        Thread.Sleep(50);
                        // Exactly three MOVE steps, giving a total horizontal travel of 300 window
                        // units before scaling.
                        for (int i = 0; i < 3; i++)
                        {
                            if (types > 0)
                            {
                                // point is the lambda's captured copy of the struct parameter, so
                                // the caller's Point is unchanged. Each shift builds on the
                                // previous one.
                                point.X = point.X - 100;
                            }
                            else
                            {
                                // Any types value of zero or below moves right.
                                point.X = point.X + 100;
                            }
                            control_msg cm = new control_msg();
                            inject_touch_event_msg ite1 = new inject_touch_event_msg();
                            // Each MOVE gets new message and position objects. The same fixed
                            // pointer id, buttons and pressure are reused.
                            ite1.action = android_motionevent_action.AMOTION_EVENT_ACTION_MOVE;
                            log.Debug("fangkong:ite.action:" + Convert.ToInt32(ite1.action));
                            ite1.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                            log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(ite1.buttons));
                            ite1.pointer_id = -1;
                            log.Debug("fangkong:ite.pointer_id:" + ite1.pointer_id);
                            ite1.pressure = 256;
                            log.Debug("fangkong:ite.pressure:" + ite1.pressure);
                            pi = new position();
                            // The MOVE steps use the same four-way mapping as the DOWN, but
                            // without the zero check on the cached size; the DOWN step has already
                            // run that fill.
                            if (VideoRotation == 0)
                            {
                                if (firstscrennstate)
                                {
                                    // Same scaling as the DOWN. For example, with VideoWidth 1080
                                    // and screenVedioWidth 540, each 100-unit window shift moves
                                    // the device X by 200 when dpixishu is 1.
                                    pi.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + pi.x);
                                    pi.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + pi.y);
                                    xz = pi.x;
                                    yz = pi.y;
                                    pi.width = (System.Int16)(VideoHeight);
                                    log.Debug("fangkong:p.width:" + pi.width);
                                    pi.height = (System.Int16)(VideoWidth);
                                    log.Debug("fangkong: p.height:" + pi.height);

                                }
                                else
                                {
                                    // Swapped axes, as in the DOWN branch without
                                    // firstscrennstate.
                                    pi.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + pi.x);
                                    pi.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + pi.y);
                                    xz = pi.x;
                                    yz = pi.y;
                                    pi.width = (System.Int16)(VideoWidth);
                                    log.Debug("fangkong:p.width:" + pi.width);
                                    pi.height = (System.Int16)(VideoHeight);
                                    log.Debug("fangkong: p.height:" + pi.height);
                                }
                            }
                            else//横屏
                            {
                                if (firstscrennstate)
                                {
                                    // Landscape with firstscrennstate: X scales by VideoHeight and
                                    // Y by VideoWidth.
                                    pi.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + pi.x);
                                    pi.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + pi.y);
                                    pi.width = (System.Int16)(VideoWidth);
                                    log.Debug("fangkong:p.width:" + pi.width);
                                    pi.height = (System.Int16)(VideoHeight);
                                    log.Debug("fangkong: p.height:" + pi.height);
                                    xz = pi.x;
                                    yz = pi.y;

                                }
                                else
                                {
                                    // Landscape without firstscrennstate: X scales by VideoWidth
                                    // and Y by VideoHeight.
                                    pi.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + pi.x);
                                    pi.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + pi.y);
                                    pi.width = (System.Int16)(VideoHeight);
                                    log.Debug("fangkong:p.width:" + pi.width);
                                    pi.height = (System.Int16)(VideoWidth);
                                    log.Debug("fangkong: p.height:" + pi.height);
                                    xz = pi.x;
                                    yz = pi.y;
                                }
                            }
                            cm.inject_Touch_Event = ite1;
                            log.Debug(cm.inject_Touch_Event);
                            buflen = 0;
                            // A fresh buffer for each packet. The same 28 bytes at the same
                            // offsets are written every time.
                            buf = new byte[1024];

                            buf[0] = 2;
                            log.Debug("fangkong:type:" + buf[0]);
                            buflen = buflen + 1;

                            // The action byte marks this packet as a MOVE. All other fields follow
                            // the DOWN layout.
                            buf[1] = Convert.ToByte(ite1.action);
                            buflen = buflen + 1;
                            buflen += (buffer_writebe(buf, 2, 8, ite1.pointer_id));//long
                            buflen += (buffer_writebe(buf, 10, 4, pi.x));//int
                            buflen += (buffer_writebe(buf, 14, 4, pi.y));//int
                            buflen += (buffer_writebe(buf, 18, 2, pi.height));//short
                            buflen += (buffer_writebe(buf, 20, 2, pi.width));//short
                            buflen += (buffer_writebe(buf, 22, 4, Convert.ToInt32(ite1.buttons)));//int
                            buflen += (buffer_writebe(buf, 26, 2, ite1.pressure));//short
                            // Sends each MOVE packet, with the shifted point mapped exactly as the
                            // DOWN point was.
                            CurrentObj.PhoneControl(buf, buflen, false);
                            log.Debug(buf);
                            log.Debug("length:" + buflen);

                            // Paces the moves 50 ms apart, so the device sees the drag spread over
                            // time rather than as a single jump.
                            Thread.Sleep(50);
                        }
                        // The UP is sent at the point left by the third move, 300 window units
                        // from the start. It follows the last 50 ms pause directly.
                        control_msg cmgg = new control_msg();
                        inject_touch_event_msg itee = new inject_touch_event_msg();
                        // Only the action differs from the DOWN and MOVE packets. Pointer id,
                        // buttons and pressure keep the same fixed values.
                        itee.action = android_motionevent_action.AMOTION_EVENT_ACTION_UP;
                        log.Debug("fangkong:ite.action:" + Convert.ToInt32(itee.action));
                        itee.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                        log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(itee.buttons));
                        itee.pointer_id = -1;
                        log.Debug("fangkong:ite.pointer_id:" + itee.pointer_id);
                        itee.pressure = 256;
                        log.Debug("fangkong:ite.pressure:" + itee.pressure);
                        pi = new position();
                        if (VideoRotation == 0)
                        {
                            // Repeats the lazy fill of the cached size. It has an effect only if
                            // both values are still zero at this point.
                            if (screenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                screenVedioWidth = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                                screenVedioHeight = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                            }
                            // Same four-way mapping again, so the UP lands where the last MOVE did
                            // unless VideoRotation, firstscrennstate or the sizes changed during
                            // the swipe.
                            if (firstscrennstate)
                            {
                                pi.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                xz = pi.x;
                                yz = pi.y;
                                pi.width = (System.Int16)(VideoHeight);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoWidth);
                                log.Debug("fangkong: p.height:" + pi.height);
                                ite.position = pi;

                            }
                            else
                            {
                                pi.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                xz = pi.x;
                                yz = pi.y;
                                pi.width = (System.Int16)(VideoWidth);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoHeight);
                                log.Debug("fangkong: p.height:" + pi.height);
                                ite.position = pi;
                            }
                        }
                        else//横屏
                        {
                            if (screenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                screenVedioWidth = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                                screenVedioHeight = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                            }
                            if (firstscrennstate)
                            {
                                // Landscape with firstscrennstate, as in the DOWN step.
                                pi.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                pi.width = (System.Int16)(VideoWidth);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoHeight);
                                log.Debug("fangkong: p.height:" + pi.height);
                                xz = pi.x;
                                yz = pi.y;
                                ite.position = pi;

                            }
                            else
                            {
                                // Landscape without firstscrennstate, as in the DOWN step.
                                pi.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                pi.width = (System.Int16)(VideoHeight);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoWidth);
                                log.Debug("fangkong: p.height:" + pi.height);
                                xz = pi.x;
                                yz = pi.y;
                                ite.position = pi;
                            }
                        }
                        cmgg.inject_Touch_Event = itee;
                        log.Debug(cmgg.inject_Touch_Event);
                        // buflen is reset to zero and rebuilt for the UP packet, so it again
                        // counts 2 plus the buffer_writebe returns.
                        buflen = 0;
                        buf = new byte[1024];

                        buf[0] = 2;
                        log.Debug("fangkong:type:" + buf[0]);
                        buflen = buflen + 1;

                        buf[1] = Convert.ToByte(itee.action);
                        buflen = buflen + 1;
                        // The UP packet uses the same offsets, 2 through 27, as the other packets.
                        buflen += (buffer_writebe(buf, 2, 8, itee.pointer_id));//long
                        buflen += (buffer_writebe(buf, 10, 4, pi.x));//int
                        buflen += (buffer_writebe(buf, 14, 4, pi.y));//int
                        buflen += (buffer_writebe(buf, 18, 2, pi.height));//short
                        buflen += (buffer_writebe(buf, 20, 2, pi.width));//short
                        buflen += (buffer_writebe(buf, 22, 4, Convert.ToInt32(itee.buttons)));//int
                        buflen += (buffer_writebe(buf, 26, 2, itee.pressure));//short
                        // Sends the UP that ends the swipe.
                        CurrentObj.PhoneControl(buf, buflen, false);
                        log.Debug(buf);
                        log.Debug("length:" + buflen);
                    }
                    catch
                    { }
                }

                finally
                {
                    // Cleared on every exit path, so the next swipe or long press is accepted even
                    // after an exception.
                    isWhelling = false;
                }

            });
            // A background thread, so a gesture still sleeping does not keep the process alive at
            // shutdown.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 长按屏幕
        /// </summary>
        void LongTouchEvent(Point point, object draggableElement)
        {
            // Long press: sends a DOWN at point, waits 500 ms, then sends an UP at the same point.
            // It runs on a background thread with the same isWhelling guard and swallow-all error
            // handling as CheckDownMove. draggableElement is not read.
            Thread thread = new Thread(() =>
            {
                // Shares the flag with CheckDownMove, so a long press requested while a swipe is
                // still sending is dropped, and the reverse also holds.
                if (isWhelling)
                    return;
                try
                {
                    isWhelling = true;
                    // Exceptions from mapping or sending are swallowed. A failure after the DOWN
                    // leaves the UP unsent.
                    try
                    {
                        control_msg cmg = new control_msg();
                        inject_touch_event_msg ite = new inject_touch_event_msg();
                        // The DOWN starts the press. Pointer id, buttons and pressure are the same
                        // fixed values the swipe uses.
                        ite.action = android_motionevent_action.AMOTION_EVENT_ACTION_DOWN;
                        log.Debug("fangkong:ite.action:" + Convert.ToInt32(ite.action));
                        ite.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                        log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(ite.buttons));
                        ite.pointer_id = -1;
                        log.Debug("fangkong:ite.pointer_id:" + ite.pointer_id);
                        ite.pressure = 256;
                        log.Debug("fangkong:ite.pressure:" + ite.pressure);
                        position pi = new position();
                        if (VideoRotation == 0)
                        {
                            // Fills the cached on-screen size on first use, exactly as the swipe
                            // does. The result is shared by both gesture methods.
                            if (screenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                screenVedioWidth = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                                screenVedioHeight = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                            }
                            if (firstscrennstate)
                            {
                                // Same mapping as the swipe. For example, X 200 with VideoWidth
                                // 1080, screenVedioWidth 540 and dpixishu 1 gives device X 400.
                                pi.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                xz = pi.x;
                                yz = pi.y;
                                pi.width = (System.Int16)(VideoHeight);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoWidth);
                                log.Debug("fangkong: p.height:" + pi.height);
                                ite.position = pi;

                            }
                            else
                            {
                                pi.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                xz = pi.x;
                                yz = pi.y;
                                pi.width = (System.Int16)(VideoWidth);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoHeight);
                                log.Debug("fangkong: p.height:" + pi.height);
                                ite.position = pi;
                            }
                        }
                        else//横屏
                        {
                            // Landscape again derives the cached width from heightWin and the
                            // height from widthWin.
                            if (screenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                screenVedioWidth = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                                screenVedioHeight = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                            }
                            // The first packed size at offset 18 again equals the extent X was
                            // scaled by, here VideoHeight.
                            if (firstscrennstate)
                            {
                                pi.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                pi.width = (System.Int16)(VideoWidth);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoHeight);
                                log.Debug("fangkong: p.height:" + pi.height);
                                xz = pi.x;
                                yz = pi.y;
                                ite.position = pi;

                            }
                            else
                            {
                                pi.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                pi.width = (System.Int16)(VideoHeight);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoWidth);
                                log.Debug("fangkong: p.height:" + pi.height);
                                xz = pi.x;
                                yz = pi.y;
                                ite.position = pi;
                            }
                        }
                        // The message object is only logged. The packet below is built from ite
                        // and pi.
                        cmg.inject_Touch_Event = ite;
                        log.Debug(cmg.inject_Touch_Event);
                        int buflen = 0;
                        // Same 28-byte layout as the swipe packets, in a 1024-byte buffer.
                        byte[] buf = new byte[1024];

                        // The same type byte as in every other packet in this file.
                        buf[0] = 2;
                        log.Debug("fangkong:type:" + buf[0]);
                        buflen = buflen + 1;

                        buf[1] = Convert.ToByte(ite.action);
                        buflen = buflen + 1;
                        // buflen is 2 for the type and action bytes plus each buffer_writebe
                        // return value.
                        buflen += (buffer_writebe(buf, 2, 8, ite.pointer_id));//long
                        buflen += (buffer_writebe(buf, 10, 4, pi.x));//int
                        buflen += (buffer_writebe(buf, 14, 4, pi.y));//int
                        buflen += (buffer_writebe(buf, 18, 2, pi.height));//short
                        buflen += (buffer_writebe(buf, 20, 2, pi.width));//short
                        buflen += (buffer_writebe(buf, 22, 4, Convert.ToInt32(ite.buttons)));//int
                        buflen += (buffer_writebe(buf, 26, 2, ite.pressure));//short
                        // Sends the DOWN that begins the press.
                        CurrentObj.PhoneControl(buf, buflen, false);
                        log.Debug(buf);
                        log.Debug("length:" + buflen);

                        // The finger stays at the same position for 500 ms between DOWN and UP;
                        // that hold is what turns a tap into a long press.
                        Thread.Sleep(500);
                        control_msg cmgg = new control_msg();
                        inject_touch_event_msg itee = new inject_touch_event_msg();
                        // The UP action byte releases the press. The other fields are the same as
                        // in the DOWN.
                        itee.action = android_motionevent_action.AMOTION_EVENT_ACTION_UP;
                        log.Debug("fangkong:ite.action:" + Convert.ToInt32(itee.action));
                        itee.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                        log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(itee.buttons));
                        itee.pointer_id = -1;
                        log.Debug("fangkong:ite.pointer_id:" + itee.pointer_id);
                        itee.pressure = 256;
                        log.Debug("fangkong:ite.pressure:" + itee.pressure);
                        pi = new position();
                        // The UP recomputes the mapping from the unchanged point. It matches the
                        // DOWN coordinates unless VideoRotation, firstscrennstate or the sizes
                        // changed during the hold.
                        if (VideoRotation == 0)
                        {
                            if (screenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                screenVedioWidth = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                                screenVedioHeight = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                            }
                            // Portrait with firstscrennstate: X by VideoWidth, Y by VideoHeight,
                            // and VideoWidth packed first.
                            if (firstscrennstate)
                            {
                                pi.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                xz = pi.x;
                                yz = pi.y;
                                pi.width = (System.Int16)(VideoHeight);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoWidth);
                                log.Debug("fangkong: p.height:" + pi.height);
                                ite.position = pi;

                            }
                            else
                            {
                                pi.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                xz = pi.x;
                                yz = pi.y;
                                pi.width = (System.Int16)(VideoWidth);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoHeight);
                                log.Debug("fangkong: p.height:" + pi.height);
                                ite.position = pi;
                            }
                        }
                        else//横屏
                        {
                            // Runs only if both cached sizes are still zero.
                            if (screenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                screenVedioWidth = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                                screenVedioHeight = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                            }
                            if (firstscrennstate)
                            {
                                pi.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                pi.width = (System.Int16)(VideoWidth);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoHeight);
                                log.Debug("fangkong: p.height:" + pi.height);
                                xz = pi.x;
                                yz = pi.y;
                                ite.position = pi;

                            }
                            else
                            {
                                pi.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
                                log.Debug("fangkong:p.x:" + pi.x);
                                pi.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
                                log.Debug("fangkong:p.y:" + pi.y);
                                pi.width = (System.Int16)(VideoHeight);
                                log.Debug("fangkong:p.width:" + pi.width);
                                pi.height = (System.Int16)(VideoWidth);
                                log.Debug("fangkong: p.height:" + pi.height);
                                xz = pi.x;
                                yz = pi.y;
                                ite.position = pi;
                            }
                        }
                        // Logged only; the bytes come from itee and pi.
                        cmgg.inject_Touch_Event = itee;
                        log.Debug(cmgg.inject_Touch_Event);
                        buflen = 0;
                        // A fresh buffer so the UP packet is built independently of the DOWN.
                        buf = new byte[1024];

                        buf[0] = 2;
                        log.Debug("fangkong:type:" + buf[0]);
                        buflen = buflen + 1;

                        // The UP action in byte 1 is the only header difference from the DOWN.
                        buf[1] = Convert.ToByte(itee.action);
                        buflen = buflen + 1;
                        buflen += (buffer_writebe(buf, 2, 8, itee.pointer_id));//long
                        buflen += (buffer_writebe(buf, 10, 4, pi.x));//int
                        buflen += (buffer_writebe(buf, 14, 4, pi.y));//int
                        buflen += (buffer_writebe(buf, 18, 2, pi.height));//short
                        buflen += (buffer_writebe(buf, 20, 2, pi.width));//short
                        buflen += (buffer_writebe(buf, 22, 4, Convert.ToInt32(itee.buttons)));//int
                        buflen += (buffer_writebe(buf, 26, 2, itee.pressure));//short
                        // Sends the UP that ends the long press.
                        CurrentObj.PhoneControl(buf, buflen, false);
                        log.Debug(buf);
                        log.Debug("length:" + buflen);
                    }
                    catch
                    { }
                }

                finally
                {
                    // Cleared on every exit path, so later gestures are not blocked.
                    isWhelling = false;
                }

            });
            // A background thread, so it does not hold the process open at exit.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Reports the window's minimized state as a JSON command over the WebSocket through
        /// LoadDll. true sends body "0" and false sends "1".
        /// </summary>
        private void SendWindowStat(bool ismini)
        {
            CmdDevData gWindowSize = new CmdDevData();
            if (ismini)
            {
                gWindowSize.cmd_body = "0";
            }
            else
            {
                gWindowSize.cmd_body = "1";
            }

            // cmd_value and cmd_type are fixed for this command; only cmd_body changes with
            // ismini.
            gWindowSize.cmd_value = 7236;
            gWindowSize.cmd_type = "minimize_window";
            CmdDataJson cmdDataJson2 = new CmdDataJson();
            // The envelope fields are constant strings. Only the body and the timestamp vary
            // between calls.
            cmdDataJson2.msg_type = "cmd";
            cmdDataJson2.msg_body = gWindowSize;
            cmdDataJson2.src_role = "pc";
            cmdDataJson2.category = "synergy";
            // Each call stamps the envelope with LANBETECMethod.GetTimeStamp at the moment it is
            // built.
            cmdDataJson2.timestamp = LANBETECMethod.GetTimeStamp();
            // The whole envelope, nested body included, becomes a single JSON string.
            string json2 = JsonHelper.SerializeObject(cmdDataJson2);
            log.Info("C# SendWindowStat" + json2);
            // The length argument is json2.Length, the string's count of UTF-16 characters. The
            // third argument is the fixed value 1.
            LoadDll.GetInstance().WebSocketSendMessage(json2, json2.Length, 1);
        }

        /// <summary>
        /// Shows the taskbar progress indicator in the normal state at the given value; WPF's
        /// TaskbarItemInfo expects values from 0 to 1, so 0.5 shows half. Every exception is
        /// ignored, including a NullReferenceException when taskBarItemInfo1 is null and WPF's
        /// cross-thread access error when called off the UI thread.
        /// </summary>
        public void SetProcess(double value)
        {
            try
            {
                // Setting the state to Normal first makes the bar visible again after StopProcess
                // has hidden it.
                taskBarItemInfo1.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
                taskBarItemInfo1.ProgressValue = value;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Hides the taskbar progress indicator. ProgressValue keeps its last value, and the next
        /// SetProcess overwrites it. Exceptions are ignored, as in SetProcess.
        /// </summary>
        public void StopProcess()
        {
            try
            {
                taskBarItemInfo1.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Logs CanNewWin and then calls OpenSubView unconditionally. This handler does not itself
        /// test CanNewWin.
        /// </summary>
        private void NewWinButton_Click(object sender, RoutedEventArgs e)
        {
            log.Debug("GrNewWin_MouseLeftButtonUp CanNewWin:" + CanNewWin);
            OpenSubView();
        }
    }
}
