/*
 * Translates a WPF key-down event into an Android key injection for the phone shown in this
 * window. UibcKeyDown captures the left and right modifier state, then a short-lived background
 * thread queues the translation on the window's dispatcher. The translation maps the pressed key
 * to an android_keycode and builds an Android meta-state from the lock keys and the held
 * modifiers. It then either calls SendBackDown for Escape, sends a named command through
 * SendKeyDataCMDICDF with the caller's timetick, packs a byte message for CurrentObj.PhoneControl,
 * or returns without sending. Which path is taken depends on ConstDefine.UseNewInput and
 * ShowInputLb, which are read when the queued work runs.
 */
using CefSharp;
using CefSharp.Wpf;
using log4net;
using Slogan.CommManager;
using Slogan.View.GlobalArrange;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace Slogan.View
{
	public partial class SubPortraitWindow : BaseWindow, IGlobalArrageWindow
	{
		/// <summary>
		/// The queued delegate captures e, so e.Key is read when the work runs, while the six left
		/// and right flags below are read now; timetick is passed unchanged to every
		/// SendKeyDataCMDICDF call.
		/// </summary>
		private void UibcKeyDown(KeyEventArgs e, int timetick)
		{
			// The worker thread only queues the work. The body runs on the window's dispatcher,
			// so key presses are handled in the order they were queued. Modifier and key-down
			// state are captured here, at the time of the press.
			ModifierKeys modifiers = e.KeyboardDevice.Modifiers;
			bool leftShiftDown = Keyboard.IsKeyDown(Key.LeftShift);
			bool rightShiftDown = Keyboard.IsKeyDown(Key.RightShift);
			bool leftCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl);
			bool rightCtrlDown = Keyboard.IsKeyDown(Key.RightCtrl);
			bool leftAltDown = Keyboard.IsKeyDown(Key.LeftAlt);
			bool rightAltDown = Keyboard.IsKeyDown(Key.RightAlt);
			// Each key press gets its own thread, which only posts to the dispatcher and then
			// ends, because BeginInvoke does not wait for the work to run.
			Thread thread = new Thread((ThreadStart)delegate
			{
				base.Dispatcher.BeginInvoke((Delegate)(Action)delegate
				{
					// Only Backspace and Delete set isDeleteKey, and they are the only keys still
					// sent to PhoneControl when the new-input mode is on (see the check before the
					// message is built).
					bool isDeleteKey = false;
					// keyCode stays 0 for a key that no branch below matches, and that 0 is still
					// sent when the new-input mode is off. The checks are independent ifs, so when
					// several match, the last assignment wins.
					int keyCode = 0;
					try
					{
						log.Debug((object)("==================down key:" + e.Key.ToString()));
						control_msg controlMsg = default(control_msg);
						inject_keycode_msg inject_Keycode = default(inject_keycode_msg);
						// The action is always DOWN here; metastate starts empty and lock and
						// modifier flags are ORed in after the key is mapped.
						inject_Keycode.action = key_type.AKEY_EVENT_ACTION_DOWN;
						inject_Keycode.metastate = android_metastate.AMETA_NONE;
						// Compares underlying WPF Key values: 44 to 69 are Key.A to Key.Z, which
						// AToZ converts.
						if (43 < Convert.ToInt32((object)e.Key) && Convert.ToInt32((object)e.Key) < 70)
						{
							keyCode = AToZ(Convert.ToInt32((object)e.Key));
						}
						// 34 to 43 are the top-row Key.D0 to Key.D9.
						if (33 < Convert.ToInt32((object)e.Key) && Convert.ToInt32((object)e.Key) < 44)
						{
							keyCode = ZeroToNine(Convert.ToInt32((object)e.Key));
						}
						// Num Lock itself is mapped outside the Num Lock branch, so its code is
						// set whatever the lock state.
						if (e.Key == Key.NumLock)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_NUM_LOCK);
						}
						// Console.NumberLock is the toggle state when the queued work runs. When
						// it is on, 74 to 83 are Key.NumPad0 to Key.NumPad9, which keyshuzi
						// converts.
						if (Console.NumberLock)
						{
							if (73 < Convert.ToInt32((object)e.Key) && Convert.ToInt32((object)e.Key) < 84)
							{
								keyCode = keyshuzi(Convert.ToInt32((object)e.Key));
							}
							if (e.Key == Key.Decimal)
							{
								keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_PERIOD);
							}
						}
						else
						{
							// With Num Lock off, the num-pad digits map to navigation codes;
							// NumPad5 has no navigation meaning and keeps its digit code.
							if (e.Key == Key.NumPad0)
							{
								keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_INSERT);
							}
							if (e.Key == Key.NumPad1)
							{
								keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_MOVE_END);
							}
							if (e.Key == Key.NumPad2)
							{
								keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_DPAD_DOWN);
							}
							if (e.Key == Key.NumPad3)
							{
								keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_PAGE_DOWN);
							}
							if (e.Key == Key.NumPad4)
							{
								keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_DPAD_LEFT);
							}
							if (e.Key == Key.NumPad5)
							{
								keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_NUMPAD_5);
							}
							if (e.Key == Key.NumPad6)
							{
								keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_DPAD_RIGHT);
							}
							if (e.Key == Key.NumPad7)
							{
								keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_MOVE_HOME);
							}
							if (e.Key == Key.NumPad8)
							{
								keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_DPAD_UP);
							}
							if (e.Key == Key.NumPad9)
							{
								keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_PAGE_UP);
							}
							// With Num Lock off the num-pad decimal key sets FORWARD_DEL.
							if (e.Key == Key.Decimal)
							{
								keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_FORWARD_DEL);
							}
						}
						// 90 to 101 are Key.F1 to Key.F12, which FKey converts.
						if (89 < Convert.ToInt32((object)e.Key) && Convert.ToInt32((object)e.Key) < 102)
						{
							keyCode = FKey(Convert.ToInt32((object)e.Key));
						}
						if (e.Key == Key.Return)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_ENTER);
						}
						if (e.Key == Key.Return)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_NUMPAD_ENTER);
							// Plain Enter in the new-input mode becomes the "enter" command and no
							// key event is sent. With a modifier held it falls through, and in
							// that mode it is then dropped by the final check.
							if (modifiers == ModifierKeys.None && ConstDefine.UseNewInput && ShowInputLb)
							{
								SendKeyDataCMDICDF(0, "enter", timetick);
								return;
							}
						}
						// Escape is handled before the meta-state is built, so held modifiers are
						// ignored and no key message is built.
						if (e.Key == Key.Escape)
						{
							SendBackDown();
							return;
						}
						// Backspace and Delete are flagged so they get past the final new-input
						// check and are injected as real key events.
						if (e.Key == Key.Back)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_DEL);
							isDeleteKey = true;
						}
						if (e.Key == Key.Tab)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_TAB);
						}
						if (e.Key == Key.Delete)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_FORWARD_DEL);
							isDeleteKey = true;
						}
						if (e.Key == Key.Home)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_MOVE_HOME);
							// Example: with Ctrl+Home, modifiers is Control, so this test fails
							// and the Ctrl block below sends "movehome" instead of "home".
							if (modifiers == ModifierKeys.None && ConstDefine.UseNewInput && ShowInputLb)
							{
								SendKeyDataCMDICDF(0, "home", timetick);
								return;
							}
						}
						if (e.Key == Key.End)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_MOVE_END);
							if (modifiers == ModifierKeys.None && ConstDefine.UseNewInput && ShowInputLb)
							{
								SendKeyDataCMDICDF(0, "end", timetick);
								return;
							}
						}
						if (e.Key == Key.Prior)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_PAGE_UP);
							if (modifiers == ModifierKeys.None && ConstDefine.UseNewInput && ShowInputLb)
							{
								SendKeyDataCMDICDF(0, "pageup", timetick);
								return;
							}
						}
						if (e.Key == Key.Next)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_PAGE_DOWN);
							if (modifiers == ModifierKeys.None && ConstDefine.UseNewInput && ShowInputLb)
							{
								SendKeyDataCMDICDF(0, "pagedown", timetick);
								return;
							}
						}
						if (e.Key == Key.Up)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_DPAD_UP);
							if (modifiers == ModifierKeys.None && ConstDefine.UseNewInput && ShowInputLb)
							{
								SendKeyDataCMDICDF(0, "up", timetick);
								return;
							}
						}
						if (e.Key == Key.Down)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_DPAD_DOWN);
							if (modifiers == ModifierKeys.None && ConstDefine.UseNewInput && ShowInputLb)
							{
								SendKeyDataCMDICDF(0, "down", timetick);
								return;
							}
						}
						if (e.Key == Key.Left)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_DPAD_LEFT);
							inject_Keycode.metastate = android_metastate.AMETA_NONE;
							if (modifiers == ModifierKeys.None && ConstDefine.UseNewInput && ShowInputLb)
							{
								SendKeyDataCMDICDF(0, "left", timetick);
								return;
							}
						}
						if (e.Key == Key.Right)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_DPAD_RIGHT);
							if (modifiers == ModifierKeys.None && ConstDefine.UseNewInput && ShowInputLb)
							{
								SendKeyDataCMDICDF(0, "right", timetick);
								return;
							}
						}
						if (e.Key == Key.Insert)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_INSERT);
						}
						if (e.Key == Key.Divide)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_NUMPAD_DIVIDE);
						}
						if (e.Key == Key.Multiply)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_NUMPAD_MULTIPLY);
						}
						if (e.Key == Key.OemMinus)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_MINUS);
						}
						if (e.Key == Key.OemPlus)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_EQUALS);
						}
						if (e.Key == Key.Oem1)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_SEMICOLON);
						}
						if (e.Key == Key.Oem7)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_APOSTROPHE);
						}
						if (e.Key == Key.OemComma)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_COMMA);
						}
						if (e.Key == Key.Oem4)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_LEFT_BRACKET);
						}
						if (e.Key == Key.Oem6)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_RIGHT_BRACKET);
						}
						if (e.Key == Key.Oem5)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_BACKSLASH);
						}
						if (e.Key == Key.Oem2)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_SLASH);
						}
						if (e.Key == Key.Oem3)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_GRAVE);
						}
						if (e.Key == Key.OemPeriod)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_PERIOD);
						}
						if (e.Key == Key.Space)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_SPACE);
							if (modifiers == ModifierKeys.None && ConstDefine.UseNewInput && ShowInputLb)
							{
								SendKeyDataCMDICDF(0, "space", timetick);
								return;
							}
						}
						// A modifier key pressed on its own gets its own code, so with the
						// new-input mode off, pressing left Shift sends SHIFT_LEFT with SHIFT_ON
						// in the meta-state.
						if (e.Key == Key.LeftShift)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_SHIFT_LEFT);
						}
						if (e.Key == Key.RightShift)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_SHIFT_RIGHT);
						}
						if (e.Key == Key.LeftAlt)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_ALT_LEFT);
						}
						if (e.Key == Key.RightAlt)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_ALT_RIGHT);
						}
						if (e.Key == Key.LeftCtrl)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_CTRL_LEFT);
						}
						if (e.Key == Key.RightCtrl)
						{
							keyCode = Convert.ToInt32((object)android_keycode.AKEYCODE_CTRL_RIGHT);
						}
						// Num Lock and Caps Lock are toggle states, so these flags are set even
						// when no key is held.
						if (Console.NumberLock)
						{
							inject_Keycode.metastate |= android_metastate.AMETA_NUM_LOCK_ON;
						}
						if (Console.CapsLock)
						{
							inject_Keycode.metastate |= android_metastate.AMETA_CAPS_LOCK_ON;
						}
						// Example: Shift+A with Caps Lock on, left Shift held, Num Lock off and
						// the new-input mode off gives AToZ(44) as the code and CAPS_LOCK_ON |
						// SHIFT_ON | SHIFT_LEFT_ON as the meta-state.
						if ((modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
						{
							inject_Keycode.metastate |= android_metastate.AMETA_SHIFT_ON;
							// Left is tested first, so with both Shift keys held only the LEFT
							// flag is set; the same order holds for Ctrl and Alt below.
							if (leftShiftDown)
							{
								inject_Keycode.metastate |= android_metastate.AMETA_SHIFT_LEFT_ON;
							}
							else if (rightShiftDown)
							{
								inject_Keycode.metastate |= android_metastate.AMETA_SHIFT_RIGHT_ON;
							}
							if (ConstDefine.UseNewInput && ShowInputLb)
							{
								// Only pressing the Shift key itself becomes a command; Shift with
								// another key continues and, in this mode, is dropped by the final
								// check.
								if (leftShiftDown && e.Key == Key.LeftShift)
								{
									SendKeyDataCMDICDF(0, "shiftleft", timetick);
									return;
								}
								if (rightShiftDown && e.Key == Key.RightShift)
								{
									SendKeyDataCMDICDF(0, "shiftright", timetick);
									return;
								}
							}
						}
						if ((modifiers & ModifierKeys.Control) == ModifierKeys.Control)
						{
							inject_Keycode.metastate |= android_metastate.AMETA_CTRL_ON;
							if (leftCtrlDown)
							{
								inject_Keycode.metastate |= android_metastate.AMETA_CTRL_LEFT_ON;
							}
							else if (rightCtrlDown)
							{
								inject_Keycode.metastate |= android_metastate.AMETA_CTRL_RIGHT_ON;
							}
							// Ctrl shortcuts become named editing commands. Ctrl+Home and Ctrl+End
							// arrive here because the earlier Home and End commands require no
							// modifiers.
							if (ConstDefine.UseNewInput && ShowInputLb)
							{
								if (e.Key == Key.C)
								{
									SendKeyDataCMDICDF(0, "copy", timetick);
									return;
								}
								if (e.Key == Key.V)
								{
									SendKeyDataCMDICDF(0, "paste", timetick);
									return;
								}
								if (e.Key == Key.X)
								{
									SendKeyDataCMDICDF(0, "cut", timetick);
									return;
								}
								if (e.Key == Key.A)
								{
									SendKeyDataCMDICDF(0, "selectall", timetick);
									return;
								}
								if (e.Key == Key.Z)
								{
									SendKeyDataCMDICDF(0, "undo", timetick);
									return;
								}
								if (e.Key == Key.Home)
								{
									SendKeyDataCMDICDF(0, "movehome", timetick);
									return;
								}
								if (e.Key == Key.End)
								{
									SendKeyDataCMDICDF(0, "moveend", timetick);
									return;
								}
								// Ctrl pressed on its own sends nothing in this mode.
								if (ShowInputLb && (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl))
								{
									return;
								}
							}
						}
						if ((modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
						{
							inject_Keycode.metastate |= android_metastate.AMETA_ALT_ON;
							if (leftAltDown)
							{
								inject_Keycode.metastate |= android_metastate.AMETA_ALT_LEFT_ON;
							}
							else
							{
								if (rightAltDown)
								{
									inject_Keycode.metastate |= android_metastate.AMETA_ALT_RIGHT_ON;
								}
							}
							if (ConstDefine.UseNewInput && ShowInputLb)
							{
								// Alt pressed on its own sends nothing in this mode.
								if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
								{
									return;
								}
							}
						}
						// A held Windows key adds SYM_ON to the meta-state.
						if ((modifiers & ModifierKeys.Windows) == ModifierKeys.Windows)
						{
							inject_Keycode.metastate |= android_metastate.AMETA_SYM_ON;
						}
						// In the new-input mode, any key not already turned into a command stops
						// here unless it is Backspace or Delete, so typed characters are not
						// injected as key events on this path.
						if (ConstDefine.UseNewInput && ShowInputLb && !isDeleteKey)
						{
							return;
						}
						controlMsg.inject_Keycode = inject_Keycode;
						int length = 0;
						// Layout: byte 0 is the message type (0), byte 1 the action, bytes 2 to 5
						// the key code and bytes 6 to 9 the meta-state. length, passed with the
						// buffer, counts the bytes written.
						byte[] buffer = new byte[1024];
						buffer[0] = 0;
						log.Debug((object)("type:" + buffer[0].ToString()));
						// The type byte counts as one, and each buffer_writebe call adds its
						// return value. The fields at offsets 1, 2 and 6 with widths 1, 4 and 4
						// sit back to back, which gives 10 bytes when each call returns its width.
						length++;
						length += buffer_writebe(buffer, 1, 1, Convert.ToInt64((object)inject_Keycode.action));
						length += buffer_writebe(buffer, 2, 4, (long)keyCode);
						length += buffer_writebe(buffer, 6, 4, Convert.ToInt64((object)inject_Keycode.metastate));
						CurrentObj.PhoneControl(buffer, length, false);
						log.Debug((object)buffer);
						log.Debug((object)("length:" + length.ToString()));
					}
					catch (Exception ex)
					{
						// Exceptions are logged and not rethrown, so a failure while handling one
						// key press does not escape the dispatcher callback.
						log.Error((object)ex);
					}
				}, new object[0]);
			});
			// A background thread does not keep the process alive if the window closes while a key
			// press is pending.
			thread.IsBackground = true;
			thread.Start();
		}
	}
}
