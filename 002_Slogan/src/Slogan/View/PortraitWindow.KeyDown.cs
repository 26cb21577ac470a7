/*
 * Turns a WPF key-down into either a named text command or a binary key-down message for the
 * connected phone, as part of the portrait window class. UibcKeyDown captures the modifier and
 * left/right key state at the moment of the press, then queues the rest on the window dispatcher.
 * There the key is mapped to an Android keycode, and lock and modifier keys are folded into a
 * meta-state bit set. With the new input mode on and the input label shown, most keys go out as a
 * named command through SendKeyDataCMDICDF. Otherwise the keycode, action and meta-state are
 * packed into a buffer for CurrentObj.PhoneControl.
 */
using CefSharp;
using log4net;
using Slogan.View.GlobalArrange;
using System;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using Clipboard = System.Windows.Clipboard;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataFormats = System.Windows.Forms.DataFormats;
using IDataObject = System.Windows.Forms.IDataObject;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MenuItem = System.Windows.Controls.MenuItem;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Slogan.View
{
	/// <summary>
	/// Interaction logic for Portrait.xaml
	/// </summary>
	public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
	{
		/// <summary>
		/// Uibcs the key down.
		/// </summary>
		/// <param name="e">The e.</param>
		/// <param name="timetick">The timetick.</param>
		private void UibcKeyDown(KeyEventArgs e, int timetick)
		{
			// The thread only queues the work on the window's dispatcher, so all mapping and
			// sending below runs on the UI thread, after the handler that called this method has
			// already returned. Modifier and key-down state are captured here, at the time of the
			// press.
			ModifierKeys modifiers = e.KeyboardDevice.Modifiers;
			// Each side is recorded separately so the meta-state can later carry a left or right
			// flag as well as the generic Shift, Ctrl or Alt flag.
			bool leftShiftDown = Keyboard.IsKeyDown(Key.LeftShift);
			bool rightShiftDown = Keyboard.IsKeyDown(Key.RightShift);
			bool leftCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl);
			bool rightCtrlDown = Keyboard.IsKeyDown(Key.RightCtrl);
			bool leftAltDown = Keyboard.IsKeyDown(Key.LeftAlt);
			bool rightAltDown = Keyboard.IsKeyDown(Key.RightAlt);
			// A new thread is created for every key press, and its only job is to post the
			// delegate, so it ends almost at once.
			Thread thread = new Thread(delegate ()
			{
				// The event args object e is captured by the closure and read later on the UI
				// thread, while the modifier values come from the locals captured above.
				base.Dispatcher.BeginInvoke(new Action(delegate
				{
					bool backspace;
					try
					{
						// Only Back and Delete set this flag, and it is what lets a key through
						// the new-input early return near the end.
						backspace = false;
						// If no branch below matches, num stays 0 and, outside the new input mode,
						// a message carrying keycode 0 is still sent.
						int num = 0;
						log.Debug("==================down key:" + e.Key.ToString());
						control_msg control_msg = default(control_msg);
						control_msg.inject_Keycode = default(inject_keycode_msg);
						// The action is always DOWN here, and the meta-state starts empty before
						// the lock and modifier bits are ORed in further down.
						control_msg.inject_Keycode.action = key_type.AKEY_EVENT_ACTION_DOWN;
						control_msg.inject_Keycode.metastate = android_metastate.AMETA_NONE;
						// In the WPF Key enum the values 44 through 69 are A through Z, so only
						// letter keys reach AToZ.
						if (Convert.ToInt32(e.Key) > 43 && Convert.ToInt32(e.Key) < 70)
						{
							num = AToZ(Convert.ToInt32(e.Key));
						}
						//数字键
						if (Convert.ToInt32(e.Key) > 33 && Convert.ToInt32(e.Key) < 44)
						{
							// The values 34 through 43 are the top-row digits D0 through D9.
							num = ZeroToNine(Convert.ToInt32(e.Key));
						}

						#region 123小数盘
						if (e.Key == Key.NumLock)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_NUM_LOCK);
						}
						// Num Lock is read when the queued delegate runs, not at the time of the
						// press, so a lock toggled in between changes the mapping.
						if (Console.NumberLock)
						{
							// The values 74 through 83 are NumPad0 through NumPad9, which keyshuzi
							// maps while Num Lock is on.
							if (Convert.ToInt32(e.Key) > 73 && Convert.ToInt32(e.Key) < 84)
							{
								// 小数键
								num = keyshuzi(Convert.ToInt32(e.Key));
							}
							if (e.Key == Key.Decimal)
							{
								num = Convert.ToInt32(android_keycode.AKEYCODE_PERIOD);
							}
						}
						else
						{
							if (e.Key == Key.NumPad0)
							{
								// With Num Lock off the pad keys act as navigation keys, matching
								// the usual PC layout: 0 is Insert, 1 is End, 2 is Down, and so
								// on.
								num = Convert.ToInt32(android_keycode.AKEYCODE_INSERT);
							}
							if (e.Key == Key.NumPad1)
							{
								num = Convert.ToInt32(android_keycode.AKEYCODE_MOVE_END);
							}
							if (e.Key == Key.NumPad2)
							{
								num = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_DOWN);
							}
							if (e.Key == Key.NumPad3)
							{
								num = Convert.ToInt32(android_keycode.AKEYCODE_PAGE_DOWN);
							}
							if (e.Key == Key.NumPad4)
							{
								num = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_LEFT);
							}
							if (e.Key == Key.NumPad5)
							{
								num = Convert.ToInt32(android_keycode.AKEYCODE_NUMPAD_5);
							}
							if (e.Key == Key.NumPad6)
							{
								num = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_RIGHT);
							}
							if (e.Key == Key.NumPad7)
							{
								num = Convert.ToInt32(android_keycode.AKEYCODE_MOVE_HOME);
							}
							if (e.Key == Key.NumPad8)
							{
								num = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_UP);
							}
							if (e.Key == Key.NumPad9)
							{
								num = Convert.ToInt32(android_keycode.AKEYCODE_PAGE_UP);
							}
							// With Num Lock off the num-pad decimal key sets FORWARD_DEL.
							if (e.Key == Key.Decimal)
							{
								num = Convert.ToInt32(android_keycode.AKEYCODE_FORWARD_DEL);
							}
						}
						#endregion

						#region F 鍵
						//F 鍵
						if (Convert.ToInt32(e.Key) > 89 && Convert.ToInt32(e.Key) < 102)
						{
							// The values 90 through 101 are F1 through F12.
							num = FKey(Convert.ToInt32(e.Key));
						}
						#endregion
						if (e.Key == Key.Return)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_ENTER);
						}
						if (e.Key == Key.Return)
						{
							// This assignment overwrites the ENTER value set just above, so Return
							// is sent as NUMPAD_ENTER.
							num = Convert.ToInt32(android_keycode.AKEYCODE_NUMPAD_ENTER);
							// The named-command path is taken only for a bare key; with any
							// modifier held the key falls through to the keycode message.
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput && ShowInputLb)
								{
									SendKeyDataCMDICDF(0, "enter", timetick);
									return;
								}
							}
						}
						if (e.Key == Key.Escape)
						{
							// Escape skips the meta-state and the message buffer entirely and
							// leaves through SendBackDown.
							SendBackDown();
							return;
						}
						//退格键删除功能锁定2016-12-25
						if (e.Key == Key.Back)
						{
							backspace = true;
							num = Convert.ToInt32(android_keycode.AKEYCODE_DEL);
						}
						if (e.Key == Key.Tab)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_TAB);
						}
						if (e.Key == Key.Delete)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_FORWARD_DEL);
							backspace = true;
						}
						// Home, End, PageUp, PageDown and the arrows all follow the same pattern:
						// set a keycode, then send a named command instead if no modifier is held
						// and the input label is shown.
						if (e.Key == Key.Home)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_MOVE_HOME);
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput && ShowInputLb)
								{
									SendKeyDataCMDICDF(0, "home", timetick);
									return;
								}
							}
						}
						if (e.Key == Key.End)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_MOVE_END);
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput && ShowInputLb)
								{
									SendKeyDataCMDICDF(0, "end", timetick);
									return;
								}
							}
						}
						if (e.Key == Key.Prior)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_PAGE_UP);
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput && ShowInputLb)
								{
									SendKeyDataCMDICDF(0, "pageup", timetick);
									return;
								}
							}
						}
						if (e.Key == Key.Next)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_PAGE_DOWN);
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput && ShowInputLb)
								{
									SendKeyDataCMDICDF(0, "pagedown", timetick);
									return;
								}
							}
						}
						if (e.Key == Key.Up)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_UP);
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput && ShowInputLb)
								{
									SendKeyDataCMDICDF(0, "up", timetick);
									return;
								}
							}
						}
						if (e.Key == Key.Down)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_DOWN);
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput && ShowInputLb)
								{
									SendKeyDataCMDICDF(0, "down", timetick);
									return;
								}
							}
						}
						if (e.Key == Key.Left)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_LEFT);
							control_msg.inject_Keycode.metastate = android_metastate.AMETA_NONE;
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput && ShowInputLb)
								{
									SendKeyDataCMDICDF(0, "left", timetick);
									return;
								}
							}
						}
						if (e.Key == Key.Right)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_RIGHT);
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput && ShowInputLb)
								{
									SendKeyDataCMDICDF(0, "right", timetick);
									return;
								}
							}
						}
						if (e.Key == Key.Insert)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_INSERT);
						}
						if (e.Key == Key.Divide)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_NUMPAD_DIVIDE);
						}
						if (e.Key == Key.Multiply)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_NUMPAD_MULTIPLY);
						}
						if (e.Key == Key.OemMinus)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_MINUS);
						}
						if (e.Key == Key.OemPlus)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_EQUALS);
						}
						if (e.Key == Key.Oem1)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_SEMICOLON);
						}
						if (e.Key == Key.Oem7)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_APOSTROPHE);
						}
						if (e.Key == Key.OemComma)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_COMMA);
						}
						if (e.Key == Key.Oem4)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_LEFT_BRACKET);
						}
						if (e.Key == Key.Oem6)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_RIGHT_BRACKET);
						}
						if (e.Key == Key.Oem5)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_BACKSLASH);
						}
						if (e.Key == Key.Oem2)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_SLASH);
						}
						if (e.Key == Key.Oem3)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_GRAVE);
						}
						if (e.Key == Key.OemPeriod)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_PERIOD);
						}
						if (e.Key == Key.Space)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_SPACE);
							// Space uses the same rule as the navigation keys, written as nested
							// checks.
							if (modifiers == ModifierKeys.None)
							{
								if (ConstDefine.UseNewInput)
								{
									if (ShowInputLb)
									{
										SendKeyDataCMDICDF(0, "space", timetick);
										return;
									}
								}
							}
						}
						// A modifier key pressed on its own is sent as its own keycode, and the
						// flags added further down still describe the modifiers held at the time.
						if (e.Key == Key.LeftShift)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_SHIFT_LEFT);
						}
						if (e.Key == Key.RightShift)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_SHIFT_RIGHT);
						}
						if (e.Key == Key.LeftAlt)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_ALT_LEFT);
						}
						if (e.Key == Key.RightAlt)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_ALT_RIGHT);
						}
						if (e.Key == Key.LeftCtrl)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_CTRL_LEFT);
						}
						if (e.Key == Key.RightCtrl)
						{
							num = Convert.ToInt32(android_keycode.AKEYCODE_CTRL_RIGHT);
						}
						// The meta-state is assembled only after the keycode is chosen, as a
						// bitwise OR of independent flags, so several locks and modifiers can be
						// set together.
						if (Console.NumberLock)
						{
							control_msg.inject_Keycode.metastate |= android_metastate.AMETA_NUM_LOCK_ON;
						}
						if (Console.CapsLock)
						{
							control_msg.inject_Keycode.metastate |= android_metastate.AMETA_CAPS_LOCK_ON;
						}
						if ((modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
						{
							control_msg.inject_Keycode.metastate |= android_metastate.AMETA_SHIFT_ON;
							// The left key wins: with both Shift keys held, only SHIFT_LEFT_ON is
							// added beside SHIFT_ON.
							if (leftShiftDown)
							{
								control_msg.inject_Keycode.metastate |= android_metastate.AMETA_SHIFT_LEFT_ON;
							}
							else if (rightShiftDown)
							{
								control_msg.inject_Keycode.metastate |= android_metastate.AMETA_SHIFT_RIGHT_ON;
							}
							if (ConstDefine.UseNewInput && ShowInputLb)
							{
								// In the new input mode a lone Shift press is sent as a named
								// command; Shift with another key continues to the later checks.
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
							control_msg.inject_Keycode.metastate |= android_metastate.AMETA_CTRL_ON;
							if (leftCtrlDown)
							{
								control_msg.inject_Keycode.metastate |= android_metastate.AMETA_CTRL_LEFT_ON;
							}
							else if (rightCtrlDown)
							{
								control_msg.inject_Keycode.metastate |= android_metastate.AMETA_CTRL_RIGHT_ON;
							}
							if (ConstDefine.UseNewInput && ShowInputLb)
							{
								// With Ctrl held these shortcuts become named editing commands;
								// Ctrl+Home, for example, skips the bare-Home branch above because
								// modifiers is not None, and arrives here as "movehome".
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
								if (ShowInputLb)
								{
									// A bare Ctrl press in the new input mode ends here without
									// sending anything.
									if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
									{
										return;
									}
								}
							}
						}
						if ((modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
						{
							control_msg.inject_Keycode.metastate |= android_metastate.AMETA_ALT_ON;
							if (leftAltDown)
							{
								control_msg.inject_Keycode.metastate |= android_metastate.AMETA_ALT_LEFT_ON;
							}
							else if (rightAltDown)
							{
								control_msg.inject_Keycode.metastate |= android_metastate.AMETA_ALT_RIGHT_ON;
							}
							if (ConstDefine.UseNewInput && ShowInputLb)
							{
								// Likewise, a bare Alt press in the new input mode ends without a
								// message.
								if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
								{
									return;
								}
							}
						}
						if ((modifiers & ModifierKeys.Windows) == ModifierKeys.Windows)
						{
							// The Windows key is reported to the phone as the SYM meta flag.
							control_msg.inject_Keycode.metastate |= android_metastate.AMETA_SYM_ON;
						}
						//backspace
						if (ConstDefine.UseNewInput && ShowInputLb && !backspace)
						{
							// In the new input mode with the label shown, only Back and Delete get
							// past this point; every other key that reached here sends nothing.
							return;
						}

						int num2 = 0;
						// Only the first bytes of the 1024-byte buffer are filled: the type byte
						// at offset 0, the action at offset 1, the 4-byte keycode at offset 2 and
						// the 4-byte meta-state at offset 6.
						byte[] array = new byte[1024];
						array[0] = 0;
						log.Debug("type:" + array[0].ToString());
						num2++;
						// num2 starts at 1 for the type byte and then adds the value each
						// buffer_writebe call returns, which serves as the message length passed
						// to PhoneControl.
						num2 += buffer_writebe(array, 1, 1, Convert.ToInt64(control_msg.inject_Keycode.action));
						num2 += buffer_writebe(array, 2, 4, num);
						num2 += buffer_writebe(array, 6, 4, Convert.ToInt64(control_msg.inject_Keycode.metastate));
						// The buffer and computed length go to the current connection object, and
						// only then is the buffer logged.
						CurrentObj.PhoneControl(array, num2, false);
						log.Debug(array);
						log.Debug("length:" + num2.ToString());
					}
					catch (Exception ex)
					{
						// Any exception during mapping or sending is only logged, so that key
						// press is dropped and the next one is handled normally.
						log.Error(ex);
					}
				}), new object[0]);
			});
			// As a background thread it does not keep the process alive if the window closes
			// before the post completes.
			thread.IsBackground = true;
			thread.Start();
		}
	}
}
