/*
 * Turns mouse, button and drag input on the cast window into control packets sent to a phone
 * through CurrentObj.PhoneControl, and routes files dropped from the PC into FiletransWindow.
 * Touch move and touch release packets are queued one after another on touchSendTask, and their
 * coordinates are scaled from window points to video coordinates using VideoRotation,
 * firstscrennstate, the video and on-screen sizes and dpixishu. Back, home and app-switch buttons
 * send key down and key up packets from background threads. Drag handlers show, place and hide
 * maskWindows and restore Topmost state. They also tell a window titled "DragWindow" to close with
 * a WM_COPYDATA message. Window_Drop then hands the files and the mapped drop point to
 * FiletransWindow on the UI thread.
 */
using CefSharp;
using CefSharp.Wpf;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Microsoft.Win32;
using NAudio.Wave;
using Newtonsoft.Json;
using SetUp.Windows;
using Slogan.CommManager;
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Model;
using Slogan.Model.FileTranInfo;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shell;
using System.Windows.Threading;
using CursorHelper = Commonlib.LANBETECMethod;
using Point = System.Drawing.Point;
using Screen = System.Windows.Forms.Screen;
using Slogan.View.GlobalArrange;

namespace Slogan.View
{
    /// <summary>
    /// PortraitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        #region Mouse

        /// <summary>
        /// The last queued touch packet. Press, move and release packets run one after another
        /// after it, in the order of the mouse events.
        /// </summary>
        private Task touchSendTask = Task.FromResult(0);

        /// <summary>
        /// Delivering mouse move.
        /// </summary>
        private void ViewMouseMove(System.Windows.Point point, object draggableElement)
        {
            // These two fields are set at once on the caller's thread; the packet itself is built
            // later inside the queued task from the captured point.
            eventcount++;
            moveP = point;
            // Each move is queued after the touch packets before it, so the packets reach
            // PhoneControl in the order of the mouse events.
            touchSendTask = touchSendTask.ContinueWith(_ =>
            {
                // ContinueWith with no options runs even when the earlier packet task faulted, so
                // one failed packet does not stop later moves; this try/catch logs this packet's
                // error instead of leaving it unobserved in the task.
                try
                {
                    // isGragging, the rotation and all the size fields are read when the task
                    // runs, not when the mouse moved, so values changed in between are the ones
                    // used.
                    if (isGragging)
                    {
                        if (isGragging && draggableElement != null)
                        {
                            // controlMsgData only carries the event for the debug log below; the
                            // bytes actually sent are built separately in buf.
                            control_msg controlMsgData = new control_msg();

                            inject_touch_event_msg ite = new inject_touch_event_msg();
                            ite.action = android_motionevent_action.AMOTION_EVENT_ACTION_MOVE;
                            log.Debug("fangkong:ite.action:" + Convert.ToInt32(ite.action).ToString());

                            ite.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                            log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(ite.buttons).ToString());

                            // The pointer id -1 is written as 8 bytes at offset 2 of the packet.
                            ite.pointer_id = -1;
                            log.Debug("fangkong:ite.pointer_id:" + ite.pointer_id.ToString());

                            ite.pressure = 256;
                            log.Debug("fangkong:ite.pressure:" + ite.pressure.ToString());

                            // Four branches pick how to scale: VideoRotation chooses between
                            // unrotated and rotated, and firstscrennstate chooses whether
                            // VideoWidth or VideoHeight scales the x axis; xz and yz keep the last
                            // mapped point.
                            position p = new position();
                            if (VideoRotation == 0)
                            {
                                if (firstscrennstate)
                                {
                                    // Worked example: point.X = 100, VideoWidth = 1080,
                                    // screenVedioWidth = 360, dpixishu = 1 gives 100 * 1080 / 360
                                    // * 1 = 300.
                                    p.x = Convert.ToInt32((point.X * VideoWidth) / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x.ToString());

                                    p.y = Convert.ToInt32((point.Y * VideoHeight) / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y.ToString());

                                    xz = p.x;
                                    yz = p.y;

                                    // In this branch the width field carries VideoHeight and the
                                    // height field carries VideoWidth, the opposite of the other
                                    // unrotated branch below.
                                    p.width = (short)VideoHeight;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());

                                    p.height = (short)VideoWidth;
                                    log.Debug("fangkong: p.height:" + p.height.ToString());

                                }
                                else
                                {
                                    // When firstscrennstate is false the axes swap roles: x is
                                    // scaled by VideoHeight and y by VideoWidth, and width and
                                    // height are written unswapped.
                                    p.x = Convert.ToInt32((point.X * VideoHeight) / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x.ToString());

                                    p.y = Convert.ToInt32((point.Y * VideoWidth / screenVedioHeight) * dpixishu);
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
                                // The rotated branches repeat the two unrotated formulas with the
                                // choices reversed, so this firstscrennstate branch matches the
                                // unrotated non-first branch.
                                if (firstscrennstate)
                                {
                                    p.x = Convert.ToInt32((point.X * VideoHeight) / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x.ToString());

                                    p.y = Convert.ToInt32((point.Y * VideoWidth) / screenVedioHeight * dpixishu);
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
                                    p.x = Convert.ToInt32((point.X * VideoWidth) / screenVedioWidth * dpixishu);
                                    log.Debug("fangkong:p.x:" + p.x.ToString());

                                    p.y = Convert.ToInt32((point.Y * VideoHeight) / screenVedioHeight * dpixishu);
                                    log.Debug("fangkong:p.y:" + p.y.ToString());

                                    p.width = (short)VideoHeight;
                                    log.Debug("fangkong:p.width:" + p.width.ToString());

                                    p.height = (short)VideoWidth;
                                    log.Debug("fangkong: p.height:" + p.height.ToString());
                                    xz = p.x;
                                    yz = p.y;
                                }
                            }
                            controlMsgData.inject_Touch_Event = ite;
                            log.Debug(controlMsgData.inject_Touch_Event);
                            // Touch packet layout: type byte, action byte, then fields written by
                            // buffer_writebe at fixed offsets up to byte 28; j sums what each
                            // write returns and is passed on as the packet length.
                            int j = 0;
                            byte[] buf = new byte[1024];
                            // Type byte 2 marks a touch packet; the key packets below use 0.
                            buf[0] = 2;
                            log.Debug("fangkong:type:" + buf[0].ToString());
                            j += 1;
                            buf[1] = Convert.ToByte(ite.action);
                            j += 1;
                            // Offsets must stay contiguous: 8-byte pointer id at 2, 4-byte x at 10
                            // and y at 14, 2-byte height at 18 and width at 20, 4-byte buttons at
                            // 22, 2-byte pressure at 26.
                            j += buffer_writebe(buf, 2, 8, ite.pointer_id);//element.pointerid
                            j += buffer_writebe(buf, 10, 4, p.x);//element.x
                            j += buffer_writebe(buf, 14, 4, p.y);//element.y
                            j += buffer_writebe(buf, 18, 2, p.height);//element.screenHeight
                            j += buffer_writebe(buf, 20, 2, p.width);//(element.screenWidth)
                            j += buffer_writebe(buf, 22, 4, Convert.ToInt32(ite.buttons));//ite.button element.buttonState onclick
                            j += buffer_writebe(buf, 26, 2, ite.pressure);//ite.pressure ele
                            // Touch packets pass false as the third argument, while every key
                            // packet in this file passes true.
                            CurrentObj.PhoneControl(buf, j, false);
                            log.Debug(buf);
                            log.Debug("length:" + j.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            });
        }

        /// <summary>
        /// The WinForms event gives the location in control pixels; the sender is passed as
        /// draggableElement, so the null check in ViewMouseMove passes for events from this
        /// control.
        /// </summary>
        private void VideoCtrl1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            System.Windows.Point p = new System.Windows.Point();
            p.X = e.Location.X;
            p.Y = e.Location.Y;
            mousePoint = p;
            ViewMouseMove(p, sender);
        }

        /// <summary>
        /// The ?. lets a null message still be logged with an empty MsgID.
        /// </summary>
        private void OnRecvBackBtnClickMsg(PhoneControlByBackButtonClickMessage msg)
        {
            log.Debug(string.Format("recv {0}, MsgID: [{1}]", nameof(PhoneControlByBackButtonClickMessage), msg?.MsgID));
            // Down and up run in the same task one after the other, so the phone always gets the
            // back press before its release.
            Task.Run(() =>
            {
                PhoneControlByBackButtonDown();
                PhoneControlByBackButtonUp();
            });
        }

        /// <summary>
        /// Sends one back key press: a key packet with type byte 0, the action byte, then keycode
        /// and metastate as 4-byte fields, 10 bytes by offset.
        /// </summary>
        private void PhoneControlByBackButtonDown()
        {
            try
            {
                //按下
                inject_keycode_msg keycodeMsgData = new inject_keycode_msg();
                keycodeMsgData.action = key_type.AKEY_EVENT_ACTION_DOWN;
                keycodeMsgData.keycode = android_keycode.AKEYCODE_BACK;
                keycodeMsgData.metastate = android_metastate.AMETA_NONE;

                // Key packet layout: type at 0, action at 1, keycode at 2 and metastate at 6, each
                // 4 bytes; j totals the written lengths.
                int j = 0;
                byte[] buf = new byte[1024];
                buf[0] = 0;
                log.Debug("fangkong:type:" + buf[0].ToString());
                j += 1;
                buf[1] = Convert.ToByte(keycodeMsgData.action);
                j += 1;
                // The enum is widened to Int64 before writing, but only 4 bytes are written at
                // this offset.
                j += buffer_writebe(buf, 2, 4, Convert.ToInt64(keycodeMsgData.keycode));
                j += buffer_writebe(buf, 6, 4, Convert.ToInt64(keycodeMsgData.metastate));
                CurrentObj.PhoneControl(buf, j, true);

                log.Debug(buf);
                log.Debug("length:" + j.ToString());
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Same packet as PhoneControlByBackButtonDown, differing only in the action byte, which
        /// here is the up action.
        /// </summary>
        private void PhoneControlByBackButtonUp()
        {
            try
            {
                //弹起
                inject_keycode_msg up_keycodeMsgData = new inject_keycode_msg();
                up_keycodeMsgData.action = key_type.AKEY_EVENT_ACTION_UP;
                up_keycodeMsgData.keycode = android_keycode.AKEYCODE_BACK;
                up_keycodeMsgData.metastate = android_metastate.AMETA_NONE;

                int j = 0;
                byte[] buf = new byte[1024];
                buf[0] = 0;
                log.Debug("fangkong:type:" + buf[0].ToString());
                j += 1;
                buf[1] = Convert.ToByte(up_keycodeMsgData.action);
                j += 1;
                j += buffer_writebe(buf, 2, 4, Convert.ToInt64(up_keycodeMsgData.keycode));
                j += buffer_writebe(buf, 6, 4, Convert.ToInt64(up_keycodeMsgData.metastate));
                CurrentObj.PhoneControl(buf, j, true);

                log.Debug(buf);
                log.Debug("length:" + j.ToString());
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Sends only the back press here; the release comes from ImCastNaBack_MouseLeftButtonUp,
        /// started on its own thread by a separate handler.
        /// </summary>
        private void ImCastNaBack_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataReportHelper.ReportH010();
            Thread t = new Thread(() =>
            {
                #region 实体返回键,按下返回
                PhoneControlByBackButtonDown();
                #endregion
            });
            // A background thread does not keep the process alive if the app exits while the
            // packet is being sent.
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Builds and sends a home key press on a background thread, with the same 10-byte key
        /// layout as the back button; the release is sent by ImCastNaMain_MouseLeftButtonUp.
        /// </summary>
        private void ImCastNaMain_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataReportHelper.ReportH011();
            Thread t = new Thread(() =>
            {
                try
                {
                    //按下
                    inject_keycode_msg keycodeMsgData = new inject_keycode_msg();
                    keycodeMsgData.action = key_type.AKEY_EVENT_ACTION_DOWN;
                    keycodeMsgData.keycode = android_keycode.AKEYCODE_HOME;
                    keycodeMsgData.metastate = android_metastate.AMETA_NONE;

                    int j = 0;
                    byte[] buf = new byte[1024];
                    buf[0] = 0;
                    log.Debug("fangkong:type:" + buf[0].ToString());
                    j += 1;
                    buf[1] = Convert.ToByte(keycodeMsgData.action);
                    j += 1;
                    j += buffer_writebe(buf, 2, 4, Convert.ToInt64(keycodeMsgData.keycode));
                    j += buffer_writebe(buf, 6, 4, Convert.ToInt64(keycodeMsgData.metastate));
                    CurrentObj.PhoneControl(buf, j, true);

                    log.Debug(buf);
                    log.Debug("length:" + j.ToString());
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Builds and sends an app-switch key press on a background thread; the matching release
        /// comes from ImCastNaApp_MouseLeftButtonUp.
        /// </summary>
        private void ImCastNaApp_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataReportHelper.ReportH012();
            Thread t = new Thread(() =>
            {
                try
                {
                    //按下
                    inject_keycode_msg keycodeMsgData = new inject_keycode_msg();
                    keycodeMsgData.action = key_type.AKEY_EVENT_ACTION_DOWN;
                    keycodeMsgData.keycode = android_keycode.AKEYCODE_APP_SWITCH;
                    keycodeMsgData.metastate = android_metastate.AMETA_NONE;

                    int j = 0;
                    byte[] buf = new byte[1024];
                    buf[0] = 0;
                    log.Debug("fangkong:type:" + buf[0].ToString());
                    j += 1;
                    buf[1] = Convert.ToByte(keycodeMsgData.action);
                    j += 1;
                    j += buffer_writebe(buf, 2, 4, Convert.ToInt64(keycodeMsgData.keycode));
                    j += buffer_writebe(buf, 6, 4, Convert.ToInt64(keycodeMsgData.metastate));
                    CurrentObj.PhoneControl(buf, j, true);

                    log.Debug(buf);
                    log.Debug("length:" + j.ToString());
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Sends the back release that pairs with the press from ImCastNaBack_MouseLeftButtonDown.
        /// </summary>
        private void ImCastNaBack_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Thread t = new Thread(() =>
            {
                PhoneControlByBackButtonUp();
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Sends the home release; apart from the action byte the packet matches the press in
        /// ImCastNaMain_MouseLeftButtonDown.
        /// </summary>
        private void ImCastNaMain_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Thread t = new Thread(() =>
            {
                try
                {
                    //弹起
                    inject_keycode_msg up_keycodeMsgData = new inject_keycode_msg();
                    up_keycodeMsgData.action = key_type.AKEY_EVENT_ACTION_UP;
                    up_keycodeMsgData.keycode = android_keycode.AKEYCODE_HOME;
                    up_keycodeMsgData.metastate = android_metastate.AMETA_NONE;

                    int j = 0;
                    byte[] buf = new byte[1024];
                    buf[0] = 0;
                    log.Debug("fangkong:type:" + buf[0].ToString());
                    j += 1;
                    buf[1] = Convert.ToByte(up_keycodeMsgData.action);
                    j += 1;
                    j += buffer_writebe(buf, 2, 4, Convert.ToInt64(up_keycodeMsgData.keycode));
                    j += buffer_writebe(buf, 6, 4, Convert.ToInt64(up_keycodeMsgData.metastate));
                    CurrentObj.PhoneControl(buf, j, true);

                    log.Debug(buf);
                    log.Debug("length:" + j.ToString());
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Sends the app-switch release; apart from the action byte it matches
        /// ImCastNaApp_MouseLeftButtonDown.
        /// </summary>
        private void ImCastNaApp_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Thread t = new Thread(() =>
            {
                try
                {
                    //弹起
                    inject_keycode_msg up_keycodeMsgData = new inject_keycode_msg();
                    up_keycodeMsgData.action = key_type.AKEY_EVENT_ACTION_UP;
                    up_keycodeMsgData.keycode = android_keycode.AKEYCODE_APP_SWITCH;
                    up_keycodeMsgData.metastate = android_metastate.AMETA_NONE;

                    int j = 0;
                    byte[] buf = new byte[1024];
                    buf[0] = 0;
                    log.Debug("fangkong:type:" + buf[0].ToString());
                    j += 1;
                    buf[1] = Convert.ToByte(up_keycodeMsgData.action);
                    j += 1;
                    j += buffer_writebe(buf, 2, 4, Convert.ToInt64(up_keycodeMsgData.keycode));
                    j += buffer_writebe(buf, 6, 4, Convert.ToInt64(up_keycodeMsgData.metastate));
                    CurrentObj.PhoneControl(buf, j, true);

                    log.Debug(buf);
                    log.Debug("length:" + j.ToString());
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        #region handle phonefile drag to pcdrop
        //Handle the Drag Enter
        private void Window_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // Only logs; the drop effect and the mask are handled in Window_DragOver, which runs
            // repeatedly while the drag stays over the window.
            log.Debug("Window_DragEnter");
        }
        //Handle the Drag Over
        private void Window_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // Anything other than a file list is refused here and marked handled, so the cursor
            // shows no drop.
            if (!e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                e.Effects = System.Windows.DragDropEffects.None;
                e.Handled = true;
            }
            else
            {
                // Each DragOver with files clears RealLeaved, which HomeWin_DragLeave sets again.
                RealLeaved = false;
                // The mask is hidden when the cursor is outside the window or ConstDefine.IsDrog
                // is set; MouseOnWindow also brings the mask to the foreground when the cursor is
                // inside.
                if (!MouseOnWindow() || ConstDefine.IsDrog)
                {
                    if (maskWindows != null)
                    {
                        maskWindows.Hide();
                    }
                }
                else if (MouseOnWindow() && !ConstDefine.IsDrog)
                {
                    if (maskWindows != null)
                    {
                        // The mask is laid exactly over this window, one pixel taller, so it
                        // covers the window while it is shown.
                        maskWindows.Top = this.Top;
                        maskWindows.Left = this.Left;
                        maskWindows.Width = this.ActualWidth;
                        maskWindows.Height = this.ActualHeight + 1;
                        // With hit testing off the mask does not take the drag itself, so DragOver
                        // and Drop keep reaching this window.
                        maskWindows.IsHitTestVisible = false;
                        // Example: ActualHeight 800, VB 700 and a visible BottomGrid of 50 pass
                        // 800 - 700 - 50 - 1 = 49 and 50; with BottomGrid hidden they pass 99 and
                        // 0.
                        if (BottomGrid.Visibility == Visibility.Visible)
                            maskWindows.ChangeTop(this.ActualHeight - VB.ActualHeight - BottomGrid.ActualHeight - 1, BottomGrid.ActualHeight);
                        else
                            maskWindows.ChangeTop(this.ActualHeight - VB.ActualHeight - 1, 0);
                        maskWindows.Show();
                    }
                }
            }
        }

        //Handle Drag Leave
        private void HomeWin_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            // isOuter is always false here, so the condition below always holds and RealLeaved is
            // always set.
            bool isOuter = false;
            if (!(isOuter && !ConstDefine.IsDrog) || this.IsFocused)
            {
                if (!isOuter)
                {
                    RealLeaved = true;
                }
                if (!ConstDefine.IsDrog)
                {
                    try
                    {
                        // FindWindow looks the window up by title only and returns IntPtr.Zero
                        // when none exists, which skips the message.
                        IntPtr dlg = FindWindow(null, "DragWindow");
                        if (dlg != IntPtr.Zero)
                        {
                            //Drog Close MessageBox
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<CloseToastMessage>(new CloseToastMessage());
                            // The arguments are serialized to XML and sent as the payload of the
                            // copy-data message.
                            MessageArgs argsMsg = new MessageArgs();
                            argsMsg.arg1 = "002";
                            string data2 = Commonlib.XmlHelper.Serialize(argsMsg);
                            COPYDATASTRUCT cpd;
                            cpd.dwData = (IntPtr)100;
                            byte[] sarr = System.Text.Encoding.Default.GetBytes(data2);
                            int len = sarr.Length;
                            // cbData is the byte length of data2 in Encoding.Default plus one,
                            // leaving room for a terminating null.
                            cpd.cbData = len + 1;
                            cpd.lpdata = data2;
                            // 0x4A is WM_COPYDATA; SendMessage waits until the target window has
                            // handled it.
                            SendMessage(dlg, 0x4A, IntPtr.Zero, ref cpd);
                        }
                    }
                    catch { }
                    // The owner and this window go back to the isTopMost setting once the drag
                    // leaves.
                    if (this.Owner != null)
                    {
                        this.Owner.Topmost = isTopMost;
                    }
                    this.Topmost = isTopMost;
                    SetAutoHide();
                }
                try
                {
                    // The three transfer windows are put on top after a leave; a failure here is
                    // ignored so the mask still gets hidden.
                    FiletransWindow.Instance.Topmost = true;
                    FiletransPhoneWindow.Instance.Topmost = true;
                    FiletransDragPhoneWindow.Instance.Topmost = true;
                }
                catch { }
                if (maskWindows != null)
                {
                    maskWindows.Hide();
                }
            }
        }

        /// <summary>
        /// Reads the cursor in screen pixels, converts it to this window's coordinates and tests it
        /// against the window's actual size. Points on the edge count as outside. When the point is
        /// inside, it also brings maskWindows to the foreground.
        /// </summary>
        private bool MouseOnWindow()
        {
            Point point = new Point();
            GetCursorPos(out point);

            System.Windows.Point p = this.PointFromScreen(new System.Windows.Point(point.X, point.Y));

            // Example: a 400 x 800 window and a converted point of (0, 300) returns false, because
            // the x test is strict.
            if (p.X > 0 && p.X < this.ActualWidth && p.Y > 0 && p.Y < this.ActualHeight)
            {
                //Focus Mask Window
                if (maskWindows != null)
                {
                    IntPtr main = new WindowInteropHelper(maskWindows).Handle;
                    SetForegroundWindow(main);
                }
                return true;
            }
            else
                return false;
        }

        //Handle the Files Droped
        private void Window_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // A drop without a file list only hides the mask.
            if (!e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                try
                {
                    if (maskWindows != null)
                    {
                        maskWindows.Hide();
                    }
                }
                catch { }
            }
            else
            {
                string[] filenames = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                // As in HomeWin_DragLeave, a found "DragWindow" is told through WM_COPYDATA with
                // the same "002" arguments.
                IntPtr dlg = FindWindow(null, "DragWindow");
                if (dlg == IntPtr.Zero)
                {
                }
                else
                {
                    //Drop Window Close MessageBox
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<CloseToastMessage>(new CloseToastMessage());
                    MessageArgs argsMsg = new MessageArgs();
                    argsMsg.arg1 = "002";
                    string data2 = XmlHelper.Serialize(argsMsg);
                    COPYDATASTRUCT cpd;
                    cpd.dwData = (IntPtr)100;
                    byte[] sarr = System.Text.Encoding.Default.GetBytes(data2);
                    int len = sarr.Length;
                    cpd.cbData = len + 1;
                    cpd.lpdata = data2;
                    SendMessage(dlg, 0x4A, IntPtr.Zero, ref cpd);
                }
                if (this.Owner != null)
                {
                    this.Owner.Topmost = isTopMost;
                }
                this.Topmost = isTopMost;
                SetAutoHide();
                try
                {
                    // After a drop the transfer windows lose Topmost, while a drag leave sets it
                    // to true.
                    FiletransWindow.Instance.Topmost = false;
                    FiletransPhoneWindow.Instance.Topmost = false;
                    FiletransDragPhoneWindow.Instance.Topmost = false;
                }
                catch { }
                // When ConstDefine.IsDrog is set the drop is consumed here: the flag is cleared
                // and nothing is transferred.
                if (ConstDefine.IsDrog)
                {
                    ConstDefine.IsDrog = false;
                    return;
                }
                // If any dropped path contains this temp folder, the whole drop is ignored, not
                // just that file.
                string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TempDirectory");
                bool nodrop = false;
                foreach (string filename in filenames)
                {
                    if (filename.Contains(path))
                    {
                        nodrop = true;
                        break;
                    }
                }
                if (nodrop)
                    return;
                // Files are only sent while the connection state is Ok or Working.
                if (ConstDefine.ConningState != ConnState.Ok && ConstDefine.ConningState != ConnState.Working)
                    return;
                #region 实现对手机桌面的拖拽实现

                // The drop point is scaled with VideoWidth over screenVedioWidth and VideoHeight
                // over screenVedioHeight whatever the rotation; for example X = 120, VideoWidth =
                // 1080, screenVedioWidth = 360 and dpixishu = 1 give 360.
                System.Windows.Point dropPoint = e.GetPosition(this);
                int dropx = Convert.ToInt32((dropPoint.X * VideoWidth) / screenVedioWidth * dpixishu);
                int dropy = Convert.ToInt32((dropPoint.Y * VideoHeight) / screenVedioHeight * dpixishu);
                ConstDefine.IsHomeDrop = false;
                #region inject_mouse_event_msg
                // The window and transfer work is queued to the UI thread; the drop handler
                // returns before it runs.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (NewHomeWindow.Instance.window != null)
                    {
                        NewHomeWindow.Instance.window.Close();
                        NewHomeWindow.Instance.window = null;
                    }
                    if (maskWindows != null)
                    {
                        maskWindows.Hide();
                    }
                    // While a transfer window is already showing, the new files are refused with a
                    // toast.
                    if (FiletransWindow.instance != null && FiletransWindow.instance.IsShow)
                    {
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                        {
                            ContentStr = CursorHelper.GetLanguageText("HOME_FILE_TRANS_ING")
                        });
                    }
                    else
                    {
                        try
                        {
                            // Each file is checked and added in order; the first folder stops the
                            // loop with a toast and clears FiletransWindow.Instance.
                            for (int i = 0; i < filenames.Length; i++)
                            {
                                FileInfo f_info = new FileInfo(filenames[i]);
                                if ((f_info.Attributes & FileAttributes.Directory) == FileAttributes.Directory) //判断是否是文件夹
                                {
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                                    {
                                        ContentStr = CursorHelper.GetLanguageText("HOME_FILE_TRANS_ERROR_DIC")//不支持文件夹传输
                                    });
                                    FiletransWindow.Instance = null;
                                    return;
                                }
                                // castwidth and castheight follow the rotation: with VideoRotation
                                // 0 they are VideoWidth and VideoHeight, otherwise the two are
                                // swapped.
                                FiletransWindow.Instance.LfileInfos.Add(new AppDefineFileInfo()
                                {
                                    TargetFileInfo = f_info,
                                    pointx = dropx,
                                    pointy = dropy,
                                    castwidth = VideoRotation == 0 ? VideoWidth : VideoHeight,
                                    castheight = VideoRotation == 0 ? VideoHeight : VideoWidth
                                });
                            }
                            // The transfer window is owned by ConstDefine.CaseWindow when one
                            // exists, otherwise by NewHomeWindow.Instance.
                            if (ConstDefine.CaseWindow != null)
                            {
                                FiletransWindow.Instance.Owner = ConstDefine.CaseWindow;
                            }
                            else
                            {
                                FiletransWindow.Instance.Owner = NewHomeWindow.Instance;
                            }
                            // The window is shown while its Visibility is Hidden, so it is created
                            // and owned without appearing.
                            FiletransWindow.Instance.Visibility = Visibility.Hidden;
                            FiletransWindow.Instance.Show();
                        }
                        catch (Exception ex)
                        {
                            // Errors here, such as from reading file attributes, are only logged
                            // and no toast is shown.
                            log.Debug(ex.ToString());
                        }
                    }
                }));
                #endregion
                #endregion
            }

        }


        /// <summary>
        /// 获取鼠标状态，激活Touch事件时可能会发生异常
        /// </summary>
        /// <returns></returns>
        private bool SetCurrentWindows()
        {
            // 0x0001 is the left mouse button virtual key; a zero result means the button is not
            // held.
            short state = GetAsyncKeyState(0x0001);
            if (state == 0)
            {
                log.Debug("MouseButtonState.Released");
                // Only when isTopMost is set does it focus the window and ImKeep, set isClick, and
                // raise a synthetic left-button-down event on ImKeep.
                if (isTopMost)
                {
                    try
                    {
                        this.Focus();
                        ImKeep.Focus();
                        isClick = true;
                        // The event is built with timestamp 0 and the primary mouse device and
                        // raised only on ImKeep, not through the input system.
                        MouseButtonEventArgs mbea = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
                        mbea.RoutedEvent = MouseLeftButtonDownEvent;
                        ImKeep.RaiseEvent(mbea);
                    }
                    catch
                    {

                    }
                }
                // Returns true when the left button is up, whether or not the focus steps ran or
                // threw, and false while it is held.
                return true;
            }
            else
            {
                log.Debug("MouseButtonState.Pressed");
                return false;
            }
        }

        /// <summary>
        /// Marshals to the UI thread with BeginInvoke, so any thread can call it; it shows the PC
        /// transfer error toast and hides the mask.
        /// </summary>
        public void ShowMessage2TipDialog()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                {
                    ContentStr = CursorHelper.GetLanguageText("HOME_FILE_TRANS_PCERROR")
                });
                if (maskWindows != null)
                {
                    maskWindows.Hide();
                }
            }));
        }

        /// <summary>
        /// Sends a touch release at the given point, queued on touchSendTask after every packet
        /// queued before it so it arrives after the preceding moves. It has no try/catch: an
        /// exception stays in its task, but later packets still run.
        /// </summary>
        void CheckUP(System.Windows.Point point)
        {
            touchSendTask = touchSendTask.ContinueWith(_ =>
            {
                control_msg controlMsgData = new control_msg();
                #region inject_mouse_event_msg
                log.Debug("fangkong:CheckUP");
                inject_touch_event_msg ite = new inject_touch_event_msg();
                ite.action = android_motionevent_action.AMOTION_EVENT_ACTION_UP;
                log.Debug("fangkong:ite.action:" + Convert.ToInt32(ite.action).ToString());

                ite.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
                log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(ite.buttons).ToString());

                ite.pointer_id = -1;
                log.Debug("fangkong:ite.pointer_id:" + ite.pointer_id.ToString());

                ite.pressure = 256;
                log.Debug("fangkong:ite.pressure:" + ite.pressure.ToString());
                position p = new position();
                if (VideoRotation == 0)
                {
                    // Only when both on-screen sizes are zero are they recomputed from the window
                    // size, dpi, maxHeight and defaultW, so the divisions below do not divide by
                    // zero.
                    if (screenVedioWidth == 0 && screenVedioHeight == 0)
                    {
                        screenVedioWidth = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                        screenVedioHeight = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                    }
                    if (firstscrennstate)
                    {
                        p.x = Convert.ToInt32((point.X * VideoWidth) / screenVedioWidth * dpixishu);
                        log.Debug("fangkong:p.x:" + p.x.ToString());

                        p.y = Convert.ToInt32((point.Y * VideoHeight) / screenVedioHeight * dpixishu);
                        log.Debug("fangkong:p.y:" + p.y.ToString());

                        xz = p.x;
                        yz = p.y;

                        p.width = (short)VideoHeight;
                        log.Debug("fangkong:p.width:" + p.width.ToString());

                        p.height = (short)VideoWidth;
                        log.Debug("fangkong: p.height:" + p.height.ToString());
                        // Unlike ViewMouseMove, the position is stored on the event here; the sent
                        // bytes still come from p directly.
                        ite.position = p;
                    }
                    else
                    {
                        p.x = Convert.ToInt32((point.X * VideoHeight) / screenVedioWidth * dpixishu);
                        log.Debug("fangkong:p.x:" + p.x.ToString());

                        p.y = Convert.ToInt32((point.Y * VideoWidth) / screenVedioHeight * dpixishu);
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
                    // In the rotated case heightWin feeds the width and widthWin feeds the height,
                    // the reverse of the unrotated fallback.
                    if (screenVedioWidth == 0 && screenVedioHeight == 0)
                    {
                        screenVedioWidth = Convert.ToInt32(heightWin * dpi * maxHeight / defaultW);
                        screenVedioHeight = Convert.ToInt32(widthWin * dpi * maxHeight / defaultW);
                    }
                    if (firstscrennstate)
                    {
                        p.x = Convert.ToInt32((point.X * VideoHeight) / screenVedioWidth * dpixishu);
                        log.Debug("fangkong:p.x:" + p.x.ToString());

                        p.y = Convert.ToInt32((point.Y * VideoWidth) / screenVedioHeight * dpixishu);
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
                        p.x = Convert.ToInt32((point.X * VideoWidth) / screenVedioWidth * dpixishu);
                        log.Debug("fangkong:p.x:" + p.x.ToString());

                        p.y = Convert.ToInt32((point.Y * VideoHeight) / screenVedioHeight * dpixishu);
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
                int j = 0;
                byte[] buf = new byte[1024];

                controlMsgData.inject_Touch_Event = ite;
                log.Debug(controlMsgData.inject_Touch_Event);

                // Same 28-byte touch layout as ViewMouseMove; only the action byte differs, here
                // the up action.
                j = 0;
                buf = new byte[1024];
                buf[0] = 2;
                log.Debug("fangkong:type:" + buf[0].ToString());
                j += 1;
                buf[1] = Convert.ToByte(ite.action);
                j += 1;
                j += buffer_writebe(buf, 2, 8, ite.pointer_id);//element.pointerid
                j += buffer_writebe(buf, 10, 4, p.x);//element.x
                j += buffer_writebe(buf, 14, 4, p.y);//element.y
                j += buffer_writebe(buf, 18, 2, p.height);//element.screenHeight
                j += buffer_writebe(buf, 20, 2, p.width);//(element.screenWidth)
                j += buffer_writebe(buf, 22, 4, Convert.ToInt32(ite.buttons));//ite.button element.buttonState onclick
                j += buffer_writebe(buf, 26, 2, ite.pressure);//ite.pressure ele
                // Sent with false as the third argument, like the move packets.
                CurrentObj.PhoneControl(buf, j, false);
                log.Debug(buf);
                log.Debug("length:" + j.ToString());
                #endregion
            });
        }

        /// <summary>
        /// Stores the window position in DragOldLeft and DragOldTop; nothing else in this file
        /// reads them.
        /// </summary>
        private void UpdateOldDragDropLocation(double left, double top)
        {
            DragOldLeft = left;
            DragOldTop = top;
        }
        #endregion
        #endregion
    }
}
