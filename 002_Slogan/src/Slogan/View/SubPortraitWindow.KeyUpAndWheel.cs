/*
 * Turns key releases, wheel turns and mouse drags over the mirrored screen into binary control
 * packets, and hands each packet to CurrentObj.PhoneControl. A key release becomes an Android
 * keycode with a meta-state. In the new input mode with ShowInputLb set, it may instead become a
 * named command sent through SendKeyDataCMDICDF. Wheel deltas build up in currentTotaleVlaue and
 * currentTotalhValue until they reach one notch of 120; they then change the volume in full-play
 * mode, or are sent as a scroll packet. While isGragging is set, mouse moves become touch MOVE
 * packets chained on touchSendTask. The wheel and move paths share one point mapping, built from
 * VideoRotation, firstscrennstate, the video and screen sizes and dpixishu, and both store the
 * mapped point in xz and yz.
 */
using Slogan.View.GlobalArrange;
using Slogan.CommManager;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Diagnostics;
using System.Media;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Interop;
using CefSharp.Wpf;
using Microsoft.Win32;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using Clipboard = System.Windows.Clipboard;
using Control = System.Windows.Controls.Control;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using Grid = System.Windows.Controls.Grid;
using Image = System.Windows.Controls.Image;
using Label = System.Windows.Controls.Label;
using KeyEventHandler = System.Windows.Input.KeyEventHandler;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using ListBox = System.Windows.Controls.ListBox;
using Point = System.Windows.Point;
using ToolTip = System.Windows.Controls.ToolTip;
using Rectangle = System.Windows.Shapes.Rectangle;
using Slogan.View;
using CefSharp;
using System.Diagnostics.Eventing.Reader;

namespace Slogan.View
{
	/// <summary>
	/// 副屏窗口
	/// </summary>
	public partial class SubPortraitWindow : BaseWindow, IGlobalArrageWindow
	{

		#region 显示窗口

		/// <summary>
		/// Turns a key release into one Android key-up packet, or into a named input command in the
		/// new input mode. The work runs on the dispatcher, so the worker thread only queues it
		/// there. Modifier and key-down state are captured in the handler, at release time.
		/// </summary>
		private void WinScreen_KeyUp(object sender, KeyEventArgs e)
		{

			// Taken at release time and passed on to SendKeyDataCMDICDF. Environment.TickCount
			// counts milliseconds since system start and wraps to negative after about 24.9 days.
			var timeTick = Environment.TickCount;

			// Marking the event handled stops WPF routing this KeyUp on to other handlers.
			e.Handled = true;
			// Keyboard.IsKeyDown and the device modifiers report the keyboard's current state.
			// Reading them inside the queued work would see whatever is held when the dispatcher
			// gets to it, not what was held at release.
			var modifiers = e.KeyboardDevice.Modifiers;
			var leftShiftDown = Keyboard.IsKeyDown(Key.LeftShift);
			var rightShiftDown = Keyboard.IsKeyDown(Key.RightShift);
			var leftCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl);
			var rightCtrlDown = Keyboard.IsKeyDown(Key.RightCtrl);
			var leftAltDown = Keyboard.IsKeyDown(Key.LeftAlt);
			var rightAltDown = Keyboard.IsKeyDown(Key.RightAlt);
			Thread thThread = new Thread(new ThreadStart(() =>
			{
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					var flag = false;
					int key;
					// Any exception in the queued work is logged here, so a failing key sends
					// nothing and does not escape to the dispatcher.
					try
					{
						log.Debug("==================up key:" + e.Key);
						// A key that matches no check below keeps -1 and is still sent with that
						// value, unless the new-input gate near the end drops it.
						key = -1;
						var msg = new control_msg();
						var ike = new inject_keycode_msg();
						ike.action = key_type.AKEY_EVENT_ACTION_UP;
						ike.metastate = android_metastate.AMETA_NONE;
						// In the WPF Key enum, A to Z run from 44 to 69, so the exclusive bounds
						// 43 and 70 take letters only. For example, Key.C (46) goes to AToZ(46).
						if (43 < Convert.ToInt32(e.Key) && Convert.ToInt32(e.Key) < 70)
						{
							key = AToZ(Convert.ToInt32(e.Key));

						}
						// D0 to D9, the main-row digits, are 34 to 43 in the WPF Key enum.
						if (33 < Convert.ToInt32(e.Key) && Convert.ToInt32(e.Key) < 44)
						{
							key = ZeroToNine(Convert.ToInt32(e.Key));
						}
						if (e.Key == Key.NumLock)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_NUM_LOCK);
						}
						// Console.NumberLock is read when this queued work runs, not at release,
						// so it reflects the lock state at that later moment.
						if (Console.NumberLock)
						{
							// NumPad0 to NumPad9 are 74 to 83 in the WPF Key enum, so only pad
							// digits go to keyshuzi.
							if (73 < Convert.ToInt32(e.Key) && Convert.ToInt32(e.Key) < 84)
							{
								key = keyshuzi(Convert.ToInt32(e.Key));
							}
							if (e.Key == Key.Decimal)
							{
								key = Convert.ToInt32(android_keycode.AKEYCODE_PERIOD);
							}
						}
						else
						{
							// With NumLock off, each pad digit takes the keycode of the navigation
							// key on the same pad position. NumPad5 has none and keeps NUMPAD_5.
							if (e.Key == Key.NumPad0)
							{
								key = Convert.ToInt32(android_keycode.AKEYCODE_INSERT);
							}
							if (e.Key == Key.NumPad1)
							{
								key = Convert.ToInt32(android_keycode.AKEYCODE_MOVE_END);
							}
							if (e.Key == Key.NumPad2)
							{
								key = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_DOWN);
							}
							if (e.Key == Key.NumPad3)
							{
								key = Convert.ToInt32(android_keycode.AKEYCODE_PAGE_DOWN);
							}
							if (e.Key == Key.NumPad4)
							{
								key = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_LEFT);
							}
							if (e.Key == Key.NumPad5)
							{
								key = Convert.ToInt32(android_keycode.AKEYCODE_NUMPAD_5);
							}
							if (e.Key == Key.NumPad6)
							{
								key = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_RIGHT);
							}
							if (e.Key == Key.NumPad7)
							{
								key = Convert.ToInt32(android_keycode.AKEYCODE_MOVE_HOME);
							}
							if (e.Key == Key.NumPad8)
							{
								key = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_UP);
							}
							if (e.Key == Key.NumPad9)
							{
								key = Convert.ToInt32(android_keycode.AKEYCODE_PAGE_UP);
							}
							// With NumLock off the num-pad decimal key sets FORWARD_DEL.
							if (e.Key == Key.Decimal)
							{
								key = Convert.ToInt32(android_keycode.AKEYCODE_FORWARD_DEL);
							}
						}
						// F1 to F12 are 90 to 101 in the WPF Key enum.
						if (89 < Convert.ToInt32(e.Key) && Convert.ToInt32(e.Key) < 102)
						{
							key = FKey(Convert.ToInt32(e.Key));

						}
						if (e.Key == Key.Return)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_ENTER);
						}
						// Escape goes only through SendBackUp and returns, so no keycode packet
						// and no meta-state are sent for it.
						if (e.Key == Key.Escape)
						{
							SendBackUp();
							return;
						}
						// The checks run in order and the last matching assignment stays in key. A
						// Return release therefore goes out as NUMPAD_ENTER, not the ENTER set
						// above.
						if (e.Key == Key.Return)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_NUMPAD_ENTER);
						}
						// In the new input mode with the input label shown, a released navigation
						// or editing key with no modifier is sent as a named command through
						// SendKeyDataCMDICDF, and no keycode packet is sent.
						if (e.Key == Key.Return)
						{
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput)
								{
									if (ShowInputLb)
									{
										SendKeyDataCMDICDF(1, "enter", timeTick);
										return;
									}
								}
							}
						}
						// flag marks Backspace and Delete. In the new input mode with the input
						// label shown, these are the only keys that still reach the keycode packet
						// (see the gate near the end).
						if (e.Key == Key.Back)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_DEL);
							flag = true;
						}
						if (e.Key == Key.Tab)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_TAB);
						}
						if (e.Key == Key.Delete)
						{
							flag = true;
							key = Convert.ToInt32(android_keycode.AKEYCODE_FORWARD_DEL);
						}
						if (e.Key == Key.Home)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_MOVE_HOME);
						}
						if (e.Key == Key.Home)
						{
							// The bare-key test means Ctrl+Home skips this branch and reaches the
							// Ctrl block below, where it becomes "movehome" instead of "home".
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput)
								{
									if (ShowInputLb)
									{
										SendKeyDataCMDICDF(1, "home", timeTick);
										return;
									}
								}
							}
						}
						if (e.Key == Key.End)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_MOVE_END);
						}
						if (e.Key == Key.End)
						{
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput)
								{
									if (ShowInputLb)
									{
										SendKeyDataCMDICDF(1, "end", timeTick);
										return;
									}
								}
							}
						}
						if (e.Key == Key.Prior)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_PAGE_UP);
						}
						if (e.Key == Key.Prior)
						{
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput)
								{
									if (ShowInputLb)
									{
										SendKeyDataCMDICDF(1, "pageup", timeTick);
										return;
									}
								}
							}
						}
						if (e.Key == Key.Next)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_PAGE_DOWN);
						}
						if (e.Key == Key.Next)
						{
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput)
								{
									if (ShowInputLb)
									{
										SendKeyDataCMDICDF(1, "pagedown", timeTick);
										return;
									}
								}
							}
						}
						if (e.Key == Key.Up)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_UP);
						}
						if (e.Key == Key.Up)
						{
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput)
								{
									if (ShowInputLb)
									{
										SendKeyDataCMDICDF(1, "up", timeTick);
										return;
									}
								}
							}
						}
						if (e.Key == Key.Down)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_DOWN);
						}
						if (e.Key == Key.Down)
						{
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput)
								{
									if (ShowInputLb)
									{
										SendKeyDataCMDICDF(1, "down", timeTick);
										return;
									}
								}
							}
						}
						if (e.Key == Key.Left)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_LEFT);
							ike.metastate = android_metastate.AMETA_NONE;
						}
						if (e.Key == Key.Left)
						{
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput)
								{
									if (ShowInputLb)
									{
										SendKeyDataCMDICDF(1, "left", timeTick);
										return;
									}
								}
							}
						}
						if (e.Key == Key.Right)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_RIGHT);
						}
						if (e.Key == Key.Right)
						{
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput)
								{
									if (ShowInputLb)
									{
										SendKeyDataCMDICDF(1, "right", timeTick);
										return;
									}
								}
							}
						}
						if (e.Key == Key.Insert)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_INSERT);
						}
						if (e.Key == Key.Divide)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_NUMPAD_DIVIDE);
						}
						if (e.Key == Key.Multiply)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_NUMPAD_MULTIPLY);
						}
						if (e.Key == Key.OemMinus)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_MINUS);
						}
						if (e.Key == Key.OemPlus)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_EQUALS);
						}
						if (e.Key == Key.Oem1)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_SEMICOLON);
						}
						if (e.Key == Key.Oem7)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_APOSTROPHE);
						}
						if (e.Key == Key.OemComma)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_COMMA);
						}
						if (e.Key == Key.Oem4)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_LEFT_BRACKET);

						}
						if (e.Key == Key.Oem6)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_RIGHT_BRACKET);

						}
						if (e.Key == Key.Oem5)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_BACKSLASH);

						}
						if (e.Key == Key.Oem2)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_SLASH);
						}
						if (e.Key == Key.Oem3)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_GRAVE);
						}
						// The main-row period key is sent as PERIOD whatever the NumLock state.
						if (e.Key == Key.OemPeriod)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_PERIOD);
						}
						if (e.Key == Key.Space)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_SPACE);
						}
						if (e.Key == Key.Space)
						{
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput)
								{
									if (ShowInputLb)
									{
										SendKeyDataCMDICDF(1, "space", timeTick);
										return;
									}
								}
							}
						}
						// Releasing a modifier key is itself sent as that modifier's keycode,
						// subject to the Shift commands and the gate below.
						if (e.Key == Key.LeftShift)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_SHIFT_LEFT);
						}
						if (e.Key == Key.RightShift)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_SHIFT_RIGHT);
						}
						if (e.Key == Key.LeftAlt)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_ALT_LEFT);
						}
						if (e.Key == Key.RightAlt)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_ALT_RIGHT);
						}
						if (e.Key == Key.LeftCtrl)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_CTRL_LEFT);
						}
						if (e.Key == Key.RightCtrl)
						{
							key = Convert.ToInt32(android_keycode.AKEYCODE_CTRL_RIGHT);
						}
						// The meta-state combines the lock states read now with the modifier
						// states captured at release. For example, Ctrl+Shift with CapsLock on
						// gives NUM_LOCK_ON only if NumLock is on, plus CAPS_LOCK_ON, SHIFT_ON,
						// CTRL_ON and one side flag for each.
						if (Console.NumberLock)
						{
							ike.metastate |= android_metastate.AMETA_NUM_LOCK_ON;
						}
						if (Console.CapsLock)
						{
							ike.metastate |= android_metastate.AMETA_CAPS_LOCK_ON;
						}
						if ((modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
						{
							ike.metastate |= android_metastate.AMETA_SHIFT_ON;
							// When both Shift keys are held, only the left side flag is set. Ctrl
							// and Alt below follow the same rule.
							if (leftShiftDown)
							{
								ike.metastate |= android_metastate.AMETA_SHIFT_LEFT_ON;
							}
							else if (rightShiftDown)
							{
								ike.metastate |= android_metastate.AMETA_SHIFT_RIGHT_ON;
							}
						}
						// With the input label shown, a released Shift is sent as a named command
						// and nothing more is sent for this key.
						if (ConstDefine.UseNewInput)
						{
							if (ShowInputLb)
							{
								if (e.Key == Key.LeftShift)
								{
									SendKeyDataCMDICDF(1, "shiftleft", timeTick);
									return;
								}
								if (e.Key == Key.RightShift)
								{
									SendKeyDataCMDICDF(1, "shiftright", timeTick);
									return;
								}
							}
						}
						// Ctrl is found with a bit test, so extra modifiers do not block the
						// commands below. Ctrl+Shift+C still sends "copy".
						if ((modifiers & ModifierKeys.Control) == ModifierKeys.Control)
						{
							ike.metastate |= android_metastate.AMETA_CTRL_ON;
							if (leftCtrlDown)
							{
								ike.metastate |= android_metastate.AMETA_CTRL_LEFT_ON;
							}
							else if (rightCtrlDown)
							{
								ike.metastate |= android_metastate.AMETA_CTRL_RIGHT_ON;
							}
							if (ConstDefine.UseNewInput)
							{
								if (ShowInputLb)
								{
									if (e.Key == Key.C)
									{
										SendKeyDataCMDICDF(1, "copy", timeTick);
										return;
									}
									if (e.Key == Key.V)
									{
										SendKeyDataCMDICDF(1, "paste", timeTick);
										return;
									}
									if (e.Key == Key.X)
									{
										SendKeyDataCMDICDF(1, "cut", timeTick);
										return;
									}
									if (e.Key == Key.A)
									{
										SendKeyDataCMDICDF(1, "selectall", timeTick);
										return;
									}

									if (e.Key == Key.Z)
									{
										SendKeyDataCMDICDF(1, "undo", timeTick);
										return;
									}
									// Home and End reach this point only with a modifier held,
									// because bare Home and End already returned their own
									// commands above.
									if (e.Key == Key.Home)
									{
										SendKeyDataCMDICDF(1, "movehome", timeTick);
										return;
									}
									if (e.Key == Key.End)
									{
										SendKeyDataCMDICDF(1, "moveend", timeTick);
										return;
									}
								}
							}
						}
						if ((modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
						{
							ike.metastate |= android_metastate.AMETA_ALT_ON;
							if (leftAltDown)
							{
								ike.metastate |= android_metastate.AMETA_ALT_LEFT_ON;
							}
							else if (rightAltDown)
							{
								ike.metastate |= android_metastate.AMETA_ALT_RIGHT_ON;
							}
						}
						// Either Windows key is reported as the single SYM_ON flag, with no side
						// flags.
						if ((modifiers & ModifierKeys.Windows) == ModifierKeys.Windows)
						{
							ike.metastate |= android_metastate.AMETA_SYM_ON;
						}
						// In the new input mode with the label shown, every key that did not
						// return a named command above stops here, unless flag was set by
						// Backspace or Delete.
						if (ConstDefine.UseNewInput)
						{
							if (ShowInputLb)
							{
								if (!flag)
								{
									return;
								}

							}
						}

						msg.inject_Keycode = ike;
						int i = 0;
						// The key-up packet is type byte 0 at offset 0, the action in 1 byte at
						// offset 1, the keycode in 4 bytes at offset 2 and the meta-state in 4
						// bytes at offset 6. That is 10 bytes of the 1024-byte buffer. i is 1 plus
						// each buffer_writebe return, and is the length passed to PhoneControl.
						var ba = new byte[1024];
						ba[0] = 0;
						log.Debug("type:" + ba[0]);
						i = i + 1;
						i += buffer_writebe(ba, 1, 1, Convert.ToInt64(ike.action));
						i += buffer_writebe(ba, 2, 4, key);
						i += buffer_writebe(ba, 6, 4, Convert.ToInt64(ike.metastate));
						this.CurrentObj.PhoneControl(ba, i, false);
						log.Debug(ba);
						log.Debug("length:" + i);
					}
					catch (Exception ex)
					{
						log.Error(ex);
					}
				}));
			}));
			thThread.IsBackground = true;
			thThread.Start();


		}
		#endregion

		#region 控制

		private void ContentGrid_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Both hide timers are reset before the scroll is handled. The position is taken
			// relative to ContentGrid.
			ResetHideTimer(false);
			ResetTopHideTimer(false);
			var point = e.GetPosition(ContentGrid);
			ViewMouseWheel(point, e.Delta);
		}

		/// <summary>
		/// Collects wheel deltas into whole notches and then either adjusts volume or sends one
		/// scroll packet. The wheel handlers here pass no hValue, so only the vertical branch runs
		/// for them.
		/// </summary>
		private void ViewMouseWheel(Point point, int eVlaue, int hValue = 0)
		{
			if (hValue == 0)
			{
				// A delta in the opposite direction discards any partial total, so leftover scroll
				// from one direction never cancels a turn in the other.
				if ((eVlaue > 0 && currentTotaleVlaue < 0) || (eVlaue < 0 && currentTotaleVlaue > 0))
				{
					currentTotaleVlaue = 0;
				}
				// Deltas of a full notch (120) or more pass straight through. Smaller deltas are
				// doubled and added to the total until it reaches 120. For example, 40 gives a
				// total of 80 and returns; a second 40 makes 160, which is sent, and the total
				// resets to 0.
				if (Math.Abs(eVlaue) < 120)
				{
					currentTotaleVlaue += eVlaue * 2;
					if (Math.Abs(currentTotaleVlaue) < 120)
					{
						return;
					}
					eVlaue = currentTotaleVlaue;
					currentTotaleVlaue = 0;

				}
			}


			// The horizontal branch runs only when there is no vertical delta. Its rules mirror
			// the vertical one, using currentTotalhValue.
			if (eVlaue == 0)
			{
				if ((hValue > 0 && currentTotalhValue < 0) || (hValue < 0 && currentTotalhValue > 0))
				{
					currentTotalhValue = 0;
				}
				if (Math.Abs(hValue) < 120)
				{
					currentTotalhValue += hValue * 2;
					if (Math.Abs(currentTotalhValue) < 120)
					{
						return;
					}
					hValue = currentTotalhValue;
					currentTotalhValue = 0;
				}
			}
			// A per-display entry in FullPlayDic takes priority. Only when CurrentDisplayId has no
			// entry does the global FullPlayer decide. In full-play mode the wheel changes volume
			// and sends no scroll, and a horizontal-only scroll does nothing.
			if ((ConstDefine.FullPlayDic.ContainsKey(CurrentDisplayId) && ConstDefine.FullPlayDic[CurrentDisplayId]) || (!ConstDefine.FullPlayDic.ContainsKey(CurrentDisplayId) && ConstDefine.FullPlayer))
			{
				if (eVlaue > 0)
				{
					SetVolumeUp();
				}
				else if (eVlaue < 0)
				{
					SetVolumeDown();
				}
				return;
			}
			// Building and sending the packet happens on a new background thread for each wheel
			// event. The UI thread does not wait on PhoneControl.
			Thread thThread = new Thread(new ThreadStart(() =>
			{

				try
				{
					var msg = new control_msg();
					var imse = new inject_scroll_event_msg();
					var p = new position();
					// Mapping has two forms. When (VideoRotation == 0) equals firstscrennstate, x
					// scales by VideoWidth and y by VideoHeight, with the width field set to
					// VideoHeight; otherwise the sizes swap. For example, X = 100, VideoWidth =
					// 1080, ScreenVedioWidth = 540 and dpixishu = 1.5 give p.x = 100 * 1080 / 540
					// * 1.5 = 300.
					if (VideoRotation == 0)
					{
						if (firstscrennstate)
						{
							p.x = Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu);

							log.Debug("fangkong:p.x:" + p.x.ToString());
							p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);

							log.Debug("fangkong:p.y:" + p.y.ToString());
							// xz and yz keep the last mapped device point.
							xz = p.x;
							yz = p.y;
							// Convert.ToInt16 throws OverflowException for a size above 32767. The
							// catch below logs it and no packet is sent.
							p.width = Convert.ToInt16(VideoHeight);

							log.Debug("fangkong:p.width:" + p.width.ToString());
							p.height = Convert.ToInt16(VideoWidth);

							log.Debug("fangkong: p.height:" + p.height.ToString());
							imse.position = p;
						}
						else
						{
							p.x = Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu);
							log.Debug("fangkong:p.x:" + p.x.ToString());
							p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);

							log.Debug("fangkong:p.y:" + p.y.ToString());
							xz = p.x;
							yz = p.y;
							p.width = Convert.ToInt16(VideoWidth);

							log.Debug("fangkong:p.width:" + p.width.ToString());
							p.height = Convert.ToInt16(VideoHeight);
							log.Debug("fangkong: p.height:" + p.height.ToString());
							imse.position = p;
						}
					}
					else
					{

						if (firstscrennstate)
						{
							p.x = Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu);
							log.Debug("fangkong:p.x:" + p.x.ToString());
							p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
							log.Debug("fangkong:p.y:" + p.y.ToString());
							p.width = Convert.ToInt16(VideoWidth);

							log.Debug("fangkong:p.width:" + p.width.ToString());
							p.height = Convert.ToInt16(VideoHeight);

							log.Debug("fangkong: p.height:" + p.height.ToString());
							xz = p.x;
							yz = p.y;
							imse.position = p;
						}
						else
						{
							p.x = Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu);
							log.Debug("fangkong:p.x:" + p.x.ToString());
							p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
							log.Debug("fangkong:p.y:" + p.y.ToString());
							p.width = Convert.ToInt16(VideoHeight);
							log.Debug("fangkong:p.width:" + p.width.ToString());
							p.height = Convert.ToInt16(VideoWidth);
							log.Debug("fangkong: p.height:" + p.height.ToString());
							xz = p.x;
							yz = p.y;
							imse.position = p;
						}
					}
					// Integer division truncates toward zero, so 160 gives 1 notch and the
					// remaining 40 is lost, and -200 gives -1.
					if (hValue == 0)
					{
						imse.hscroll = hValue / 120;
					}
					else
					{
						imse.hscroll = hValue / 120;
					}
					if (eVlaue == 0)
					{
						imse.vscroll = eVlaue / 120;
					}
					else
					{
						imse.vscroll = eVlaue / 120;
					}
					msg.inject_Scroll_Event = imse;
					log.Debug(msg.inject_Scroll_Event);
					int i = 0;
					var ba = new byte[1024];
					// The scroll packet is type 3, then x and y in 4 bytes each at offsets 1 and
					// 5, height then width in 2 bytes each at 9 and 11, and hscroll and vscroll in
					// 4 bytes each at 13 and 17. That is 21 bytes in all.
					ba[0] = 3;
					log.Debug("fangkong:type:" + ba[0]);
					i = i + 1;
					i += buffer_writebe(ba, 1, 4, p.x);
					i += buffer_writebe(ba, 5, 4, p.y);
					i += buffer_writebe(ba, 9, 2, p.height);
					i += buffer_writebe(ba, 11, 2, p.width);
					i += buffer_writebe(ba, 13, 4, imse.hscroll);
					i += buffer_writebe(ba, 17, 4, imse.vscroll);
					this.CurrentObj.PhoneControl(ba, i, false);
					log.Debug(ba);
					log.Debug("length:" + i);
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			}));
			thThread.IsBackground = true;
			thThread.Start();
		}

		private void VideoCtrl1_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The WinForms event gives the location as integer pixels relative to the video
			// control. It goes to ViewMouseWheel as is, and this path resets no hide timers.
			Point point = new Point();
			point.X = e.Location.X;
			point.Y = e.Location.Y;
			log.Debug("e.Delta==========" + e.Delta);
			ViewMouseWheel(point, e.Delta);
		}

		private void ContentGrid_MouseMove(object sender, MouseEventArgs e)
		{
			// The hide timers are reset only while the pointer is not over the areas tracked by
			// ismouseOver and ismouseOverTop.
			if (this.ismouseOver == false)
			{
				ResetHideTimer(false);
			}
			if (this.ismouseOverTop == false)
			{
				ResetTopHideTimer(false);
			}
			var point = e.GetPosition(ContentGrid);
			// A sender that is not a UIElement becomes null, and ViewMouseMove then sends nothing
			// for this move.
			ViewMouseMove(point, sender as UIElement);
		}

		/// <summary>
		/// The last queued touch packet. Press, move and release packets run one after another
		/// after it, in the order of the mouse events.
		/// </summary>
		private System.Threading.Tasks.Task touchSendTask = System.Threading.Tasks.Task.FromResult(0);

		/// <summary>
		/// Sends a touch MOVE only while isGragging is set and the sender is a UIElement. Each move
		/// is queued after the touch packets before it, so they are sent in the order of the events.
		/// </summary>
		private void ViewMouseMove(Point point, object draggableElement)
		{
			// eventcount and moveP are updated on the calling thread at once. The packet itself is
			// built later in the queued continuation.
			eventcount += 1;
			moveP = point;
			// ContinueWith without options runs after the previous task whether it succeeded or
			// failed. The try/catch keeps each step from faulting, so one failed send does not
			// stop later moves.
			touchSendTask = touchSendTask.ContinueWith(_ =>
			{
				try
				{
					// isGragging is read when the queued step runs, not when the move arrived. A
					// move still queued after dragging stops is dropped.
					if (isGragging)
					{
						if (isGragging && draggableElement != null)
						{
							var msg = new control_msg();
							var ite = new inject_touch_event_msg();
							ite.action = android_motionevent_action.AMOTION_EVENT_ACTION_MOVE;
							log.Debug("fangkong:ite.action:" + Convert.ToInt32(ite.action));
							ite.buttons = android_motionevent_buttons.AMOTION_EVENT_BUTTON_PRIMARY;
							log.Debug("fangkong:ite.buttons:" + Convert.ToInt32(ite.buttons));
							ite.pointer_id = -1;
							log.Debug("fangkong:ite.pointer_id:" + ite.pointer_id);
							ite.pressure = 256;
							log.Debug("fangkong:ite.pressure:" + ite.pressure);
							var p = new position();
							// Uses the same two mapping forms as the wheel path, chosen by whether
							// (VideoRotation == 0) equals firstscrennstate, and stores the result
							// in xz and yz.
							if (VideoRotation == 0)
							{
								if (firstscrennstate)
								{
									p.x = Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu);
									log.Debug("fangkong:p.x:" + p.x.ToString());
									p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
									log.Debug("fangkong:p.y:" + p.y.ToString());
									xz = p.x;
									yz = p.y;
									p.width = Convert.ToInt16(VideoHeight);
									log.Debug("fangkong:p.width:" + p.width.ToString());
									p.height = Convert.ToInt16(VideoWidth);
									log.Debug("fangkong: p.height:" + p.height.ToString());

								}
								else
								{
									p.x = Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu);
									log.Debug("fangkong:p.x:" + p.x.ToString());
									p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
									log.Debug("fangkong:p.y:" + p.y.ToString());
									xz = p.x;
									yz = p.y;
									p.width = Convert.ToInt16(VideoWidth);
									log.Debug("fangkong:p.width:" + p.width.ToString());
									p.height = Convert.ToInt16(VideoHeight);
									log.Debug("fangkong: p.height:" + p.height.ToString());

								}
							}
							else
							{

								if (firstscrennstate)
								{
									p.x = Convert.ToInt32(point.X * VideoHeight / ScreenVedioWidth * dpixishu);
									log.Debug("fangkong:p.x:" + p.x.ToString());
									p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
									log.Debug("fangkong:p.y:" + p.y.ToString());
									p.width = Convert.ToInt16(VideoWidth);
									log.Debug("fangkong:p.width:" + p.width.ToString());
									p.height = Convert.ToInt16(VideoHeight);
									log.Debug("fangkong: p.height:" + p.height.ToString());
									xz = p.x;
									yz = p.y;
								}
								else
								{
									p.x = Convert.ToInt32(point.X * VideoWidth / ScreenVedioWidth * dpixishu);
									log.Debug("fangkong:p.x:" + p.x.ToString());
									p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
									log.Debug("fangkong:p.y:" + p.y.ToString());
									p.width = Convert.ToInt16(VideoHeight);
									log.Debug("fangkong:p.width:" + p.width.ToString());
									p.height = Convert.ToInt16(VideoWidth);
									log.Debug("fangkong: p.height:" + p.height.ToString());
									xz = p.x;
									yz = p.y;
								}
							}

							msg.inject_Touch_Event = ite;
							log.Debug(msg.inject_Touch_Event);
							int i = 0;
							var ba = new byte[1024];
							// The touch packet is type 2, then the action byte at 1, pointer_id in
							// 8 bytes at 2, and x and y in 4 bytes each at 10 and 14. Height and
							// width follow in 2 bytes each at 18 and 20, buttons in 4 bytes at 22
							// and pressure in 2 bytes at 26. That is 28 bytes in all.
							ba[0] = 2;
							log.Debug("fangkong:type:" + ba[0]);
							i = i + 1;
							ba[1] = Convert.ToByte(ite.action);
							i += 1;
							i += buffer_writebe(ba, 2, 8, ite.pointer_id);
							i += buffer_writebe(ba, 10, 4, p.x);
							i += buffer_writebe(ba, 14, 4, p.y);
							i += buffer_writebe(ba, 18, 2, p.height);
							i += buffer_writebe(ba, 20, 2, p.width);
							i += buffer_writebe(ba, 22, 4, Convert.ToInt32(ite.buttons));
							i += buffer_writebe(ba, 26, 2, ite.pressure);
							this.CurrentObj.PhoneControl(ba, i, false);
							log.Debug(ba);
							log.Debug("length:" + i);
						}
					}
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			});
		}
	}
	#endregion
}
