/*
 * Turns gestures and key presses on the portrait mirror window into commands for the connected
 * phone. CheckDownMove and LongTouchEvent each run on a background thread, where they map a window
 * point into video coordinates, pack touch events into byte buffers and pass them to
 * CurrentObj.PhoneControl. Both methods share the isWhelling busy flag, the cached
 * ScreenVedioWidth and screenVedioHeight, and the last coordinates kept in xz and yz. Key presses
 * go from WinScreen_KeyDown to UibcKeyDown unless they are character keys meant for the visible
 * input label. Key commands are wrapped as nested JSON, throttled in SendKeyDataCMDICDF, and sent
 * through SendPCInfo or through SendKeyDataCMD over the WebSocket, depending on
 * ConstDefine.IsApiLevelLowerThanTarget(1210).
 */
using Commonlib;
using log4net;
using Newtonsoft.Json.Linq;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.View;
using Slogan.View.GlobalArrange;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Slogan.View
{
    /// <summary>
    /// SubPortraitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SubPortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        #region 手机操作小方块和事件触发
        /// <summary>
        /// PC-->端指令集
        /// </summary>
        private void CheckDownMove(Point point, object draggableElement, int types)
        {
            //创建一个新的线程去处理复杂的操作
            Thread th = new Thread(new ThreadStart(() =>
            {
                //如果正在滑动就停止,让下一个命令执行
                if (isWhelling)
                {
                    // A gesture that starts while another is running is dropped here, not queued
                    // or retried. Only the finally block below clears the flag, so a gesture that
                    // fails part way still lets the next one run.
                    return;
                }
                else
                {
                    //正在执行
                    isWhelling = true;

                    // The empty catch swallows every exception. Events already sent before a
                    // failure stay sent, and the rest of the gesture is skipped without any log
                    // entry.
                    try
                    {
                        // msg only carries the event for the debug log. The bytes that reach the
                        // phone are written field by field into buffer further down.
                        control_msg msg = new control_msg();

                        //创建ite
                        inject_touch_event_msg ite = new inject_touch_event_msg();

                        // The swipe has three phases, sent in this order: one DOWN at the start
                        // point, three MOVE steps, then one UP at the final point. Each phase uses
                        // the same pointer id, button and pressure.
                        ite.action = android_motionevent_action.AMOTION_EVENT_ACTION_DOWN;
                        log.Debug("fangkong:ite.action:" + Convert.ToInt32(ite.action).ToString());

                        ite.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                        log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(ite.buttons).ToString());

                        // Ends up as an 8-byte field at offset 2 of the packet.
                        ite.pointer_id = -1;
                        log.Debug("fangkong:ite.pointer_id:" + ite.pointer_id.ToString());

                        // Ends up as a 2-byte field at offset 26 of the packet.
                        ite.pressure = 256;
                        log.Debug("fangkong:ite.pressure:" + ite.pressure.ToString());


                        //创建 位置
                        position p = new position();
                        // The rotation test picks which window dimension becomes the cached width.
                        // firstscrennstate then picks the axis scaling. The four cases reduce to
                        // two mappings: X scales by VideoWidth when (VideoRotation == 0) equals
                        // firstscrennstate, and by VideoHeight otherwise, with Y and the
                        // width/height fields following the same choice.
                        if (VideoRotation == 0)
                        {
                            // The sizes are computed only when both are zero, so once set they are
                            // shared with LongTouchEvent and with the later phases, and no code
                            // here resets them. Example: widthWin 360, dpi 1.5, maxHeight 1920 and
                            // DefaultScreeenWidth 1080 give 360*1.5*1920/1080 = 960.
                            if (ScreenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                ScreenVedioWidth = Convert.ToInt32(widthWin * dpi * maxHeight / BaseWindow.DefaultScreeenWidth);
                                screenVedioHeight = Convert.ToInt32(heightWin * dpi * maxHeight / BaseWindow.DefaultScreeenWidth);
                            }
                            // In this case X scales by VideoWidth and Y by VideoHeight, while the
                            // width and height fields carry VideoHeight and VideoWidth in
                            // exchanged order.
                            if (firstscrennstate)
                            {
                                // Example: point.X 240, VideoWidth 1080, ScreenVedioWidth 960 and
                                // dpixishu 1 give 240*1080/960 = 270. Convert.ToInt32 rounds
                                // halves to the nearest even integer. The division is in double,
                                // so a zero divisor gives infinity or NaN, Convert.ToInt32 throws,
                                // and the gesture ends in the empty catch.
                                p.x = (Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu));
                                log.Debug("fangkong:p.y:" + p.y.ToString());
                                // Each phase overwrites xz and yz, so after a gesture they hold
                                // the UP point.
                                xz = p.x;
                                yz = p.y;

                                // Width and height are later written as 2-byte fields, height at
                                // offset 18 and width at offset 20.
                                p.width = (short)VideoHeight;
                                log.Debug("fangkong:p.width:" + p.width.ToString());

                                p.height = (short)VideoWidth;
                                log.Debug("fangkong: p.height:" + p.height.ToString());

                                // ite.position only feeds the logged message; the packet reads
                                // coordinates straight from p.
                                ite.position = p;
                            }
                            else
                            {
                                // With firstscrennstate false the axes swap relative to the branch
                                // above. X scales by VideoHeight, Y by VideoWidth, and
                                // width/height report VideoWidth/VideoHeight in plain order.
                                p.x = (Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu));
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
                            // In a rotated video the cached width comes from heightWin and the
                            // cached height from widthWin. The same scale factor is applied to
                            // both.
                            if (ScreenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                ScreenVedioWidth = Convert.ToInt32(heightWin * dpi * maxHeight / BaseWindow.DefaultScreeenWidth);
                                screenVedioHeight = Convert.ToInt32(widthWin * dpi * maxHeight / BaseWindow.DefaultScreeenWidth);
                            }
                            // This mapping is the same as the unrotated case with firstscrennstate
                            // false.
                            if (firstscrennstate)
                            {
                                p.x = (Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu));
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
                                // This mapping is the same as the unrotated case with
                                // firstscrennstate true.
                                p.x = (Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu));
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

                        // Logging only; the outgoing bytes are built independently below.
                        msg.inject_Touch_Event = ite;
                        log.Debug(msg.inject_Touch_Event);

                        // length counts the bytes placed in the packet. It reaches 2 after the
                        // type and action bytes, then adds whatever each buffer_writebe call
                        // returns.
                        int length = 0;
                        //创建消息缓存
                        byte[] buffer = new byte[1024];
                        // Byte 0 is the message type 2 and byte 1 is the action value.
                        // Convert.ToByte throws OverflowException for values outside 0 to 255.
                        buffer[0] = Convert.ToByte(2);
                        log.Debug("fangkong:type:" + buffer[0].ToString());
                        length++;

                        buffer[1] = Convert.ToByte(ite.action);
                        length++;

                        // Each offset is the previous offset plus the previous size: 2+8=10,
                        // 10+4=14, 14+4=18, 18+2=20, 20+2=22, 22+4=26, 26+2=28. The fields
                        // therefore lie back to back and end at byte 28 of the 1024-byte buffer,
                        // and moving or resizing one field means shifting every later offset.
                        length += buffer_writebe(buffer, 2, 8, ite.pointer_id);

                        length += buffer_writebe(buffer, 10, 4, p.x);

                        length += buffer_writebe(buffer, 14, 4, p.y);

                        // Height goes before width in the packet, the reverse of the order in
                        // which they are set above.
                        length += buffer_writebe(buffer, 18, 2, p.height);

                        length += buffer_writebe(buffer, 20, 2, p.width);

                        // The button enum is sent as a 4-byte integer.
                        length += buffer_writebe(buffer, 22, 4, Convert.ToInt32(ite.buttons));

                        length += buffer_writebe(buffer, 26, 2, ite.pressure);

                        // 发送消息
                        CurrentObj.PhoneControl(buffer, length);

                        log.Debug(buffer);
                        log.Debug("length:" + length.ToString());
                        // A 50 ms pause follows every DOWN and MOVE. A swipe therefore sleeps 200
                        // ms in total before its UP and keeps isWhelling set for at least that
                        // long.
                        Thread.Sleep(50);


                        #region 移动变换

                        // Three steps of 100 window units move point.X by 300 in total before
                        // scaling. point is a local copy of the struct argument, so the caller's
                        // Point is unchanged. Example: start X 500 with types 1 gives moves at
                        // 400, 300 and 200 and the UP at 200, while types 0 gives 600, 700 and
                        // 800. Y never changes, so the swipe is always horizontal.
                        for (int i = 0; i < 3; i++)
                        {
                            // types above zero moves left (decreasing X); zero or negative moves
                            // right.
                            if (types > 0)
                            {
                                point.X = point.X - 100;
                            }
                            else
                            {
                                point.X = point.X + 100;
                            }

                            // Each step builds a new event object so its fields are set afresh.
                            control_msg msgmove = new control_msg();

                            //创建ite
                            inject_touch_event_msg itemove = new inject_touch_event_msg();

                            // Same fields as the DOWN event except the action, which is MOVE.
                            itemove.action = android_motionevent_action.AMOTION_EVENT_ACTION_MOVE;
                            log.Debug("fangkong:ite.action:" + Convert.ToInt32(itemove.action).ToString());

                            itemove.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                            log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(itemove.buttons).ToString());

                            itemove.pointer_id = -1;
                            log.Debug("fangkong:ite.pointer_id:" + itemove.pointer_id.ToString());

                            itemove.pressure = 256;
                            log.Debug("fangkong:ite.pressure:" + itemove.pressure.ToString());


                            //创建 位置
                            p = new position();
                            // The MOVE steps use the same four-way mapping but skip the lazy size
                            // computation. They rely on the DOWN phase above having filled
                            // ScreenVedioWidth and screenVedioHeight.
                            if (VideoRotation == 0)
                            {
                                // Same mapping as the DOWN phase's unrotated,
                                // firstscrennstate-true case: X by VideoWidth, Y by VideoHeight,
                                // with width and height exchanged.
                                if (firstscrennstate)
                                {
                                    p.x = (Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu));
                                    log.Debug("fangkong:p.x:" + p.x.ToString());

                                    p.y = (Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu));
                                    log.Debug("fangkong:p.y:" + p.y.ToString());
                                    xz = p.x;
                                    yz = p.y;
                                    p.width = (short)VideoHeight;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());

                                    p.height = (short)VideoWidth;
                                    log.Debug("fangkong: p.height:" + p.height.ToString());
                                }
                                else
                                {
                                    p.x = (Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu));
                                    log.Debug("fangkong:p.x:" + p.x.ToString());

                                    p.y = (Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu));
                                    log.Debug("fangkong:p.y:" + p.y.ToString());
                                    xz = p.x;
                                    yz = p.y;
                                    p.width = (short)VideoWidth;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());

                                    p.height = (short)VideoHeight;
                                    log.Debug("fangkong: p.height:" + p.height.ToString());
                                }
                            }
                            else
                            {
                                // Rotated with firstscrennstate true scales X by VideoHeight and Y
                                // by VideoWidth, matching the unrotated false case.
                                if (firstscrennstate)
                                {
                                    p.x = (Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu));
                                    log.Debug("fangkong:p.x:" + p.x.ToString());

                                    p.y = (Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu));
                                    log.Debug("fangkong:p.y:" + p.y.ToString());

                                    p.width = (short)VideoWidth;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());

                                    p.height = (short)VideoHeight;
                                    log.Debug("fangkong: p.height:" + p.height.ToString());
                                    xz = p.x;
                                    yz = p.y;
                                }
                                else
                                {
                                    p.x = (Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu));
                                    log.Debug("fangkong:p.x:" + p.x.ToString());

                                    p.y = (Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu));
                                    log.Debug("fangkong:p.y:" + p.y.ToString());

                                    p.width = (short)VideoHeight;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());

                                    p.height = (short)VideoWidth;
                                    log.Debug("fangkong: p.height:" + p.height.ToString());
                                    xz = p.x;
                                    yz = p.y;
                                }
                            }


                            // Logging only; the packet is built from itemove's action and p.
                            msgmove.inject_Touch_Event = itemove;
                            log.Debug(msgmove.inject_Touch_Event);

                            // A new buffer and a reset length for each event give every packet the
                            // same independent 28-byte layout.
                            length = 0;
                            //创建消息缓存
                            buffer = new byte[1024];
                            buffer[0] = Convert.ToByte(2);
                            log.Debug("fangkong:type:" + buffer[0].ToString());
                            length++;

                            // The action byte now carries MOVE instead of DOWN.
                            buffer[1] = Convert.ToByte(itemove.action);
                            length++;

                            length += buffer_writebe(buffer, 2, 8, itemove.pointer_id);

                            length += buffer_writebe(buffer, 10, 4, p.x);

                            length += buffer_writebe(buffer, 14, 4, p.y);

                            length += buffer_writebe(buffer, 18, 2, p.height);

                            length += buffer_writebe(buffer, 20, 2, p.width);

                            length += buffer_writebe(buffer, 22, 4, Convert.ToInt32(itemove.buttons));

                            length += buffer_writebe(buffer, 26, 2, itemove.pressure);

                            //发送消息
                            CurrentObj.PhoneControl(buffer, length);

                            log.Debug(buffer);
                            log.Debug("length:" + length.ToString());
                            // This pause also spaces the last MOVE from the UP that follows.
                            Thread.Sleep(50);
                        }
                        #endregion



                        // The UP uses point after the third step, so it lands 300 window units
                        // from where the DOWN started.
                        control_msg msgup = new control_msg();

                        //创建ite
                        inject_touch_event_msg iteup = new inject_touch_event_msg();

                        // The UP action ends the gesture that the DOWN opened.
                        iteup.action = android_motionevent_action.AMOTION_EVENT_ACTION_UP;
                        log.Debug("fangkong:ite.action:" + Convert.ToInt32(iteup.action).ToString());

                        iteup.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                        log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(iteup.buttons).ToString());

                        iteup.pointer_id = -1;
                        log.Debug("fangkong:ite.pointer_id:" + iteup.pointer_id.ToString());

                        iteup.pressure = 256;
                        log.Debug("fangkong:ite.pressure:" + iteup.pressure.ToString());


                        //创建 位置
                        p = new position();
                        // The lazy size check repeats here. In the normal path the DOWN phase has
                        // already filled the cache, so it changes nothing within one gesture.
                        if (VideoRotation == 0)
                        {
                            if (ScreenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                ScreenVedioWidth = Convert.ToInt32(widthWin * dpi * maxHeight / BaseWindow.DefaultScreeenWidth);
                                screenVedioHeight = Convert.ToInt32(heightWin * dpi * maxHeight / BaseWindow.DefaultScreeenWidth);
                            }
                            if (firstscrennstate)
                            {
                                p.x = (Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu));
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
                                p.x = (Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu));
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
                            if (ScreenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                ScreenVedioWidth = Convert.ToInt32(heightWin * dpi * maxHeight / BaseWindow.DefaultScreeenWidth);
                                screenVedioHeight = Convert.ToInt32(widthWin * dpi * maxHeight / BaseWindow.DefaultScreeenWidth);
                            }
                            if (firstscrennstate)
                            {
                                p.x = (Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu));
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
                                p.x = (Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu));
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

                        // Logging only; the sent bytes come from iteup's action and p's
                        // coordinates.
                        msgup.inject_Touch_Event = iteup;
                        log.Debug(msgup.inject_Touch_Event);

                        length = 0;
                        //创建消息缓存
                        buffer = new byte[1024];
                        buffer[0] = Convert.ToByte(2);
                        log.Debug("fangkong:type:" + buffer[0].ToString());
                        length++;

                        // The action byte now carries UP.
                        buffer[1] = Convert.ToByte(iteup.action);
                        length++;

                        // Same 28-byte layout and offsets as the DOWN and MOVE packets.
                        length += buffer_writebe(buffer, 2, 8, iteup.pointer_id);

                        length += buffer_writebe(buffer, 10, 4, p.x);

                        length += buffer_writebe(buffer, 14, 4, p.y);

                        length += buffer_writebe(buffer, 18, 2, p.height);

                        length += buffer_writebe(buffer, 20, 2, p.width);

                        length += buffer_writebe(buffer, 22, 4, Convert.ToInt32(iteup.buttons));

                        length += buffer_writebe(buffer, 26, 2, iteup.pressure);

                        // 发送消息
                        CurrentObj.PhoneControl(buffer, length);

                        log.Debug(buffer);
                        log.Debug("length:" + length.ToString());

                    }
                    catch
                    {

                    }
                    finally
                    {
                        //执行完成，使下一条命令执行
                        isWhelling = false;
                    }
                }

            }));
            // A background thread does not keep the process alive. A swipe still in progress when
            // the application exits can be cut off before its UP is sent.
            th.IsBackground = true;
            //启动子线程
            th.Start();
        }

        //长按事件
        private void LongTouchEvent(Point point, object draggableElement)
        {
            //创建一个新的线程去处理复杂的操作
            Thread th = new Thread(new ThreadStart(() =>
            {
                //如果正在滑动就停止,让下一个命令执行
                if (isWhelling)
                {
                    // LongTouchEvent shares the isWhelling flag with CheckDownMove. A long press
                    // requested during a swipe is dropped, and a swipe requested during a long
                    // press is dropped too.
                    return;
                }
                else
                {
                    //正在执行
                    isWhelling = true;

                    // A long press is one DOWN, a 500 ms hold, then one UP at the same point, with
                    // no MOVE events. The empty catch swallows failures just as in CheckDownMove.
                    try
                    {
                        // Used only for the debug log; the packet is written separately into
                        // buffer.
                        control_msg msg = new control_msg();

                        //创建ite
                        inject_touch_event_msg ite = new inject_touch_event_msg();

                        // Same pointer id -1, primary button and pressure 256 as the swipe events.
                        ite.action = android_motionevent_action.AMOTION_EVENT_ACTION_DOWN;
                        log.Debug("fangkong:ite.action:" + Convert.ToInt32(ite.action).ToString());

                        ite.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                        log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(ite.buttons).ToString());

                        ite.pointer_id = -1;
                        log.Debug("fangkong:ite.pointer_id:" + ite.pointer_id.ToString());

                        ite.pressure = 256;
                        log.Debug("fangkong:ite.pressure:" + ite.pressure.ToString());


                        //创建 位置
                        position p = new position();
                        if (VideoRotation == 0)
                        {
                            // This path divides by the literal 1080, while CheckDownMove divides
                            // by BaseWindow.DefaultScreeenWidth. The cache is shared and filled
                            // only when both sizes are zero, so whichever method runs first fixes
                            // the cached sizes that the other then reuses.
                            if (ScreenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                ScreenVedioWidth = Convert.ToInt32(widthWin * dpi * maxHeight / 1080);
                                screenVedioHeight = Convert.ToInt32(heightWin * dpi * maxHeight / 1080);
                            }
                            // Same four-way mapping as CheckDownMove: X scales by VideoWidth when
                            // (VideoRotation == 0) equals firstscrennstate, otherwise by
                            // VideoHeight.
                            if (firstscrennstate)
                            {
                                // Example: point.X 300, VideoWidth 1080, ScreenVedioWidth 960 and
                                // dpixishu 1 give 300*1080/960 = 337.5, which Convert.ToInt32
                                // rounds to the even value 338.
                                p.x = (Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu));
                                log.Debug("fangkong:p.y:" + p.y.ToString());

                                // Updated on every phase, so xz and yz end with the long-press
                                // point.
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
                                p.x = (Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu));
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
                            // The rotated case exchanges widthWin and heightWin before scaling, as
                            // in CheckDownMove.
                            if (ScreenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                ScreenVedioWidth = Convert.ToInt32(heightWin * dpi * maxHeight / 1080);
                                screenVedioHeight = Convert.ToInt32(widthWin * dpi * maxHeight / 1080);
                            }
                            if (firstscrennstate)
                            {
                                p.x = (Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu));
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
                                p.x = (Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu));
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
                        // Logging only; the packet below is built from ite's action and p.
                        msg.inject_Touch_Event = ite;
                        log.Debug(msg.inject_Touch_Event);

                        int length = 0;
                        //创建消息缓存
                        byte[] buffer = new byte[1024];
                        // Byte 0 is type 2 and byte 1 is the action, as in the swipe packets.
                        buffer[0] = Convert.ToByte(2);
                        log.Debug("fangkong:type:" + buffer[0].ToString());
                        length++;

                        buffer[1] = Convert.ToByte(ite.action);
                        length++;

                        // Same field offsets 2, 10, 14, 18, 20, 22 and 26, ending at byte 28.
                        length += buffer_writebe(buffer, 2, 8, ite.pointer_id);

                        length += buffer_writebe(buffer, 10, 4, p.x);

                        length += buffer_writebe(buffer, 14, 4, p.y);

                        length += buffer_writebe(buffer, 18, 2, p.height);

                        length += buffer_writebe(buffer, 20, 2, p.width);

                        length += buffer_writebe(buffer, 22, 4, Convert.ToInt32(ite.buttons));

                        length += buffer_writebe(buffer, 26, 2, ite.pressure);

                        // 发送消息
                        CurrentObj.PhoneControl(buffer, length);
                        log.Debug(buffer);
                        log.Debug("length:" + length.ToString());
                        // The 500 ms sleep is the hold time between DOWN and UP. The thread keeps
                        // isWhelling set throughout, so any other gesture in that time is dropped.
                        Thread.Sleep(500);


                        // point is never changed in this method, so the UP goes to the same
                        // coordinates as the DOWN.
                        control_msg msgup = new control_msg();

                        //创建ite
                        inject_touch_event_msg iteup = new inject_touch_event_msg();

                        iteup.action = android_motionevent_action.AMOTION_EVENT_ACTION_UP;
                        log.Debug("fangkong:ite.action:" + Convert.ToInt32(iteup.action).ToString());

                        iteup.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                        log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(iteup.buttons).ToString());

                        iteup.pointer_id = -1;
                        log.Debug("fangkong:ite.pointer_id:" + iteup.pointer_id.ToString());

                        iteup.pressure = 256;
                        log.Debug("fangkong:ite.pressure:" + iteup.pressure.ToString());


                        //创建 位置
                        p = new position();
                        if (VideoRotation == 0)
                        {
                            // Already filled by the DOWN phase in the normal path, so this check
                            // normally changes nothing.
                            if (ScreenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                ScreenVedioWidth = Convert.ToInt32(widthWin * dpi * maxHeight / 1080);
                                screenVedioHeight = Convert.ToInt32(heightWin * dpi * maxHeight / 1080);
                            }
                            if (firstscrennstate)
                            {
                                p.x = (Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu));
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
                                p.x = (Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu));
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
                            if (ScreenVedioWidth == 0 && screenVedioHeight == 0)
                            {
                                ScreenVedioWidth = Convert.ToInt32(heightWin * dpi * maxHeight / 1080);
                                screenVedioHeight = Convert.ToInt32(widthWin * dpi * maxHeight / 1080);
                            }
                            if (firstscrennstate)
                            {
                                p.x = (Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu));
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
                                p.x = (Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu));
                                log.Debug("fangkong:p.x:" + p.x.ToString());

                                p.y = (Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu));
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

                        // Logging only; the sent bytes come from iteup's action and p.
                        msgup.inject_Touch_Event = iteup;
                        log.Debug(msgup.inject_Touch_Event);

                        length = 0;
                        //创建消息缓存
                        buffer = new byte[1024];
                        buffer[0] = Convert.ToByte(2);
                        log.Debug("fangkong:type:" + buffer[0].ToString());
                        length++;

                        // The action byte now carries UP.
                        buffer[1] = Convert.ToByte(iteup.action);
                        length++;

                        // Same layout as the DOWN packet; only the action byte differs when the
                        // mapping is unchanged.
                        length += buffer_writebe(buffer, 2, 8, iteup.pointer_id);

                        length += buffer_writebe(buffer, 10, 4, p.x);

                        length += buffer_writebe(buffer, 14, 4, p.y);

                        length += buffer_writebe(buffer, 18, 2, p.height);

                        length += buffer_writebe(buffer, 20, 2, p.width);

                        length += buffer_writebe(buffer, 22, 4, Convert.ToInt32(iteup.buttons));

                        length += buffer_writebe(buffer, 26, 2, iteup.pressure);

                        // 发送消息
                        CurrentObj.PhoneControl(buffer, length);

                        log.Debug(buffer);
                        log.Debug("length:" + length.ToString());
                    }
                    catch
                    {

                    }
                    finally
                    {
                        //执行完成，使下一条命令执行
                        isWhelling = false;
                    }
                }

            }));
            // Background thread, so a hold in progress does not block application exit.
            th.IsBackground = true;
            //启动子线程
            th.Start();
        }
        #endregion

        #region 物理按键'
        /// <summary>
        /// Shifts a key code by a fixed offset with no range check, so any int is accepted and the
        /// result can be negative. Example: 50 becomes 35.
        /// </summary>
        private int AToZ(int key)
        {
            int num = key - 15;
            return num;
        }
        /// <summary>
        /// Fixed offset with no range check. Example: 40 becomes 13.
        /// </summary>
        private int ZeroToNine(int key)
        {
            int num = key - 27;
            return num;
        }
        /// <summary>
        /// Fixed offset with no range check. Example: 10 becomes 51.
        /// </summary>
        private int FKey(int key)
        {
            int num = key + 41;
            return num;
        }
        /// <summary>
        /// Fixed offset with no range check. Example: 5 becomes 75.
        /// </summary>
        private int keyshuzi(int key)
        {
            int num = key + 70;
            return num;
        }
        /// <summary>
        /// Forwards key presses to UibcKeyDown with Environment.TickCount, the milliseconds since
        /// system start, which wraps to negative after about 24.9 days. Forwarded keys are marked
        /// handled so WPF stops routing them. Character keys typed while ShowInputLb is true are
        /// left unhandled for the window's other handlers.
        /// </summary>
        private void WinScreen_KeyDown(object sender, KeyEventArgs e)
        {
            // The new-input mode also leaves any modifier set containing Shift, even Ctrl+Shift,
            // to the input label. The old mode leaves only keys with no modifier. Example: with
            // ShowInputLb true and IsCharcode true, Shift plus a letter goes to the phone in the
            // old mode but stays in the window in the new mode.
            if (ConstDefine.UseNewInput)
            {
                if (!(ShowInputLb && (e.KeyboardDevice.Modifiers == ModifierKeys.None || (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) && IsCharcode(e)))
                {
                    // Handled is set before forwarding, so the key is consumed even if UibcKeyDown
                    // fails.
                    e.Handled = true;
                    UibcKeyDown(e, Environment.TickCount);
                }
            }
            else
            {
                // The old mode is stricter: any modifier, including Shift alone, sends the key to
                // the phone.
                if (!(ShowInputLb && e.KeyboardDevice.Modifiers == ModifierKeys.None && IsCharcode(e)))
                {
                    e.Handled = true;
                    UibcKeyDown(e, Environment.TickCount);
                }
            }
        }

        /// <summary>
        /// Builds a two-level JSON message. KeyInfoData is serialised to a string and placed in
        /// cmd_body, so the receiver gets the key details as an escaped JSON string inside the
        /// outer object, not as a nested object.
        /// </summary>
        private void SendKeyDataCMD(int type, string keyname)
        {
            KeyInfoData info = new KeyInfoData();
            info.type = type;
            info.keyname = keyname;
            // The key is tagged with CurrentDisplayId as it is at the moment of the call.
            info.displayid = CurrentDisplayId;
            CmdDevData data = new CmdDevData();
            data.cmd_body = JsonHelper.SerializeObject(info);
            // cmd_type, msg_type, src_role and category are fixed strings that mark this as a key
            // command from the PC side.
            data.cmd_type = "key_events";

            CmdDataJson cmddatajson = new CmdDataJson();
            cmddatajson.msg_type = "cmd";
            cmddatajson.msg_body = data;
            cmddatajson.src_role = "pc";
            cmddatajson.category = "synergy";
            // The timestamp comes from LANBETECMethod.GetTimeStamp and has nothing to do with the
            // tick-count throttle in SendKeyDataCMDICDF.
            cmddatajson.timestamp = LANBETECMethod.GetTimeStamp();

            var json = JsonHelper.SerializeObject(cmddatajson);
            // The serialised text goes out through LoadDll's WebSocketSendMessage with its
            // character length and a third argument of 1. This method does no throttling of its
            // own.
            log.Debug("C# SendKeyDataCMD" + json);
            //发送给安卓端


            LoadDll.GetInstance().WebSocketSendMessage(json, json.Length, 1);
        }

        //C#->cdf->android
        private void SendKeyDataCMDICDF(int type, string keyname,int newtimestamp)
        {
            // && binds tighter than ||, so this reads as type == 1, or a previous send exists and
            // less than 50 ms have passed. Type 1 events never get past here and never update
            // oldTimetamp. Example: last send at 1000, a call at 1030 is dropped (30 < 50), and a
            // call at 1060 passes. A newtimestamp below the stored one gives a negative difference
            // and is dropped as well.
            if (type == 1 || oldTimetamp != 0 && newtimestamp - oldTimetamp < 50)
            {
                return;
            }
            else
            {
                // Only calls that pass update the stored time, so the 50 ms window is measured
                // from the last sent key, not from the last attempt. While oldTimetamp is 0, the
                // first non-type-1 call always passes.
                oldTimetamp = newtimestamp;
            }
            // The API level check picks the transport. When it is true, the JSON is built inline
            // and sent through SendPCInfo; otherwise SendKeyDataCMD builds the same text and sends
            // it over the WebSocket.
            if (ConstDefine.IsApiLevelLowerThanTarget(1210))
            {
                // This construction matches SendKeyDataCMD field for field, so any change to the
                // key message format has to be made in both places.
                KeyInfoData info = new KeyInfoData();
                info.type = type;
                info.keyname = keyname;
                info.displayid = CurrentDisplayId;
                CmdDevData data = new CmdDevData();
                data.cmd_body = JsonHelper.SerializeObject(info);
                data.cmd_type = "key_events";

                CmdDataJson cmddatajson = new CmdDataJson();
                cmddatajson.msg_type = "cmd";
                cmddatajson.msg_body = data;
                cmddatajson.src_role = "pc";
                cmddatajson.category = "synergy";
                cmddatajson.timestamp = LANBETECMethod.GetTimeStamp();

                var json = JsonHelper.SerializeObject(cmddatajson);
                log.Debug("C# SendKeyDataCMD" + json);
                //发送给安卓端
                LoadDll.GetInstance().SendPCInfo(json);
            }
            else
            {
                // The throttle above has already run, and SendKeyDataCMD adds none of its own.
                SendKeyDataCMD(type, keyname);
            }
        }
        #endregion

    }
}
