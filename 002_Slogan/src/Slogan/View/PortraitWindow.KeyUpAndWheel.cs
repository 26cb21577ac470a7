/*
 * Turns key releases and mouse wheel movement over the mirrored device view into control packets
 * for the connected device. A key release is mapped from a WPF Key to an android keycode, and a
 * metastate is built from the lock states and the held modifiers. When the new input path is on
 * and the input label is shown, most keys instead go out as a named command through
 * SendKeyDataCMDICDF. Otherwise a fixed-layout INJECT_KEYCODE packet is handed to
 * CurrentObj.PhoneControl. Wheel events from both the WPF grid and the WinForms video control meet
 * in ViewMouseWheel. It gathers small deltas, turns the wheel into volume changes during full
 * play, and otherwise sends an INJECT_SCROLL_EVENT packet built on a background thread.
 */
using Commonlib;
using ControlLib;
using NAudio.Wave;
using Newtonsoft.Json;
using Slogan.Model;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Slogan.View.GlobalArrange;
using System.Windows.Controls;
using Point = System.Windows.Point;

namespace Slogan.View
{
	/// <summary>
	/// PortraitWindow.xaml 的交互逻辑
	/// </summary>
	public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
	{
		private void WinScreen_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// The tick count is taken at the release itself, so every named command carries the
			// time of the key-up and not the later time when the dispatcher runs the mapping.
			int timetick = Environment.TickCount;
			e.Handled = true;
			// The handler marks the event handled at once and queues the mapping. The worker
			// thread only posts straight back to the dispatcher, so the mapping below still runs
			// on the UI thread, after the event has returned. Modifier and key-down state are
			// captured here, at the time of the release.
			ModifierKeys modifiers = e.KeyboardDevice.Modifiers;
			// The separate left and right states feed the side-specific metastate bits, because
			// the modifiers value only says that a Shift, Ctrl or Alt is held, not which one.
			bool leftShiftDown = Keyboard.IsKeyDown(Key.LeftShift);
			bool rightShiftDown = Keyboard.IsKeyDown(Key.RightShift);
			bool leftCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl);
			bool rightCtrlDown = Keyboard.IsKeyDown(Key.RightCtrl);
			bool leftAltDown = Keyboard.IsKeyDown(Key.LeftAlt);
			bool rightAltDown = Keyboard.IsKeyDown(Key.RightAlt);
			Thread thd2 = new Thread(
				() =>
				{
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						// Only Backspace and Delete set this flag. It is what still lets those two
						// keys reach the raw packet when the new input path would otherwise drop
						// the key.
						bool isDel = false;//del是否删除后边的字符
						int keycode = 0;
						try
						{
							log.Debug("==================up key:" + e.Key.ToString());

							// Any key that no branch below matches keeps -1, and that value is
							// what is written into the keycode field of the packet.
							keycode = -1;
							control_msg msg = new control_msg();
							inject_keycode_msg objirj_kc = new inject_keycode_msg();
							// Every packet built by this method carries the release action.
							objirj_kc.action = key_type.AKEY_EVENT_ACTION_UP;
							objirj_kc.metastate = android_metastate.AMETA_NONE;
							// The bounds are exclusive on raw WPF Key values: 43 < k < 70 covers
							// 44 (A) through 69 (Z), and the integer is passed to AToZ as it
							// stands.
							if (43 < Convert.ToInt32(e.Key) && Convert.ToInt32(e.Key) < 70)
							{
								keycode = AToZ(Convert.ToInt32(e.Key));
							}
							// This range covers WPF Key values 34 (D0) through 43 (D9), the digits
							// on the top row.
							if (33 < Convert.ToInt32(e.Key) && Convert.ToInt32(e.Key) < 44)
							{
								keycode = ZeroToNine(Convert.ToInt32(e.Key));
							}

							//小键盘
							#region
							if (e.Key == Key.NumLock)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_NUM_LOCK);
							}

							// Console.NumberLock is read when the dispatcher runs, not captured at
							// the release. With Num Lock on, values 74 to 83 (NumPad0 to NumPad9)
							// go through keyshuzi; with it off, the same keys become navigation
							// keys in the else branch.
							if (Console.NumberLock)
							{
								if (73 < Convert.ToInt32(e.Key) && Convert.ToInt32(e.Key) < 84)
								{
									keycode = keyshuzi(Convert.ToInt32(e.Key));
								}
								if (e.Key == Key.Decimal)
								{
									keycode = Convert.ToInt32(android_keycode.AKEYCODE_PERIOD);
								}
							}
							else
							{
								if (e.Key == Key.NumPad0)
								{
									keycode = Convert.ToInt32(android_keycode.AKEYCODE_INSERT);
								}
								if (e.Key == Key.NumPad1)
								{
									keycode = Convert.ToInt32(android_keycode.AKEYCODE_MOVE_END);
								}
								if (e.Key == Key.NumPad2)
								{
									keycode = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_DOWN);
								}
								if (e.Key == Key.NumPad3)
								{
									keycode = Convert.ToInt32(android_keycode.AKEYCODE_PAGE_DOWN);
								}
								if (e.Key == Key.NumPad4)
								{
									keycode = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_LEFT);
								}
								if (e.Key == Key.NumPad5)
								{
									keycode = Convert.ToInt32(android_keycode.AKEYCODE_NUMPAD_5);
								}
								if (e.Key == Key.NumPad6)
								{
									keycode = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_RIGHT);
								}
								if (e.Key == Key.NumPad7)
								{
									keycode = Convert.ToInt32(android_keycode.AKEYCODE_MOVE_HOME);
								}
								if (e.Key == Key.NumPad8)
								{
									keycode = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_UP);
								}
								if (e.Key == Key.NumPad9)
								{
									keycode = Convert.ToInt32(android_keycode.AKEYCODE_PAGE_UP);
								}
								// With Num Lock off the num-pad decimal key sets FORWARD_DEL.
								if (e.Key == Key.Decimal)
								{
									keycode = Convert.ToInt32(android_keycode.AKEYCODE_FORWARD_DEL);
								}
							}
							#endregion
							// This range covers WPF Key values 90 (F1) through 101 (F12), passed
							// to FKey as raw integers.
							if (89 < Convert.ToInt32(e.Key) && Convert.ToInt32(e.Key) < 102)
							{
								keycode = FKey(Convert.ToInt32(e.Key));
							}

							if (e.Key == Key.Return)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_ENTER);
							}
							// Escape leaves before any metastate or packet work and does not
							// depend on the new-input flags, so it always goes through SendBackUp.
							if (e.Key == Key.Escape)
							{
								this.SendBackUp();
								return;
							}




							// This test runs after the earlier Return test, so a Return release
							// leaves keycode set to NUMPAD_ENTER when it reaches the packet.
							if (e.Key == Key.Return)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_NUMPAD_ENTER);
							}
							// Each such block tests the released key. It sends a named edit command
							// only when no modifier was held at the release, the new input path is
							// on, and the input label is shown. When it sends one, it returns before
							// any keycode goes out.
							if (e.Key == Key.Return)
							{
								if (modifiers == ModifierKeys.None)
								{
									if (ConstDefine.UseNewInput && this.ShowInputLb)
									{
										this.SendKeyDataCMDICDF(1, "enter", timetick);
										return;
									}
								}
							}

							// Backspace and Delete set isDel, so they are still sent as raw
							// keycodes while the new input path is on.
							if (e.Key == Key.Back)
							{
								isDel = true;
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_DEL);
							}
							if (e.Key == Key.Tab)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_TAB);
							}


							if (e.Key == Key.Delete)
							{
								isDel = true;
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_FORWARD_DEL);
							}

							// For Home, End, PageUp, PageDown, the arrows and Space, the keycode
							// is set first and the named-command block follows. When that block
							// returns, the keycode is simply never used.
							if (e.Key == Key.Home)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_MOVE_HOME);

							}
							if (e.Key == Key.Home)
							{
								if (modifiers == ModifierKeys.None)
								{
									if (ConstDefine.UseNewInput && this.ShowInputLb)
									{
										this.SendKeyDataCMDICDF(1, "home", timetick);
										return;
									}
								}
							}
							if (e.Key == Key.End)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_MOVE_END);

							}
							if (e.Key == Key.End)
							{
								if (modifiers == ModifierKeys.None)
								{
									if (ConstDefine.UseNewInput && this.ShowInputLb)
									{
										this.SendKeyDataCMDICDF(1, "end", timetick);
										return;
									}
								}
							}

							if (e.Key == Key.Prior)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_PAGE_UP);
							}
							if (e.Key == Key.Prior)
							{
								if (modifiers == ModifierKeys.None)
								{
									if (ConstDefine.UseNewInput && this.ShowInputLb)
									{
										this.SendKeyDataCMDICDF(1, "pageup", timetick);
										return;
									}
								}
							}
							if (e.Key == Key.Next)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_PAGE_DOWN);
							}
							if (e.Key == Key.Next)
							{
								if (modifiers == ModifierKeys.None)
								{
									if (ConstDefine.UseNewInput && this.ShowInputLb)
									{
										this.SendKeyDataCMDICDF(1, "pagedown", timetick);
										return;
									}
								}
							}
							if (e.Key == Key.Up)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_UP);
							}
							if (e.Key == Key.Up)
							{
								if (modifiers == ModifierKeys.None)
								{
									if (ConstDefine.UseNewInput && this.ShowInputLb)
									{
										this.SendKeyDataCMDICDF(1, "up", timetick);
										return;
									}
								}
							}
							if (e.Key == Key.Down)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_DOWN);
							}
							if (e.Key == Key.Down)
							{
								if (modifiers == ModifierKeys.None)
								{
									if (ConstDefine.UseNewInput && this.ShowInputLb)
									{
										this.SendKeyDataCMDICDF(1, "down", timetick);
										return;
									}
								}
							}
							if (e.Key == Key.Left)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_LEFT);
								objirj_kc.metastate = android_metastate.AMETA_NONE;
							}
							if (e.Key == Key.Left)
							{
								if (modifiers == ModifierKeys.None)
								{
									if (ConstDefine.UseNewInput && this.ShowInputLb)
									{
										this.SendKeyDataCMDICDF(1, "left", timetick);
										return;
									}
								}
							}
							if (e.Key == Key.Right)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_DPAD_RIGHT);
							}
							if (e.Key == Key.Right)
							{
								if (modifiers == ModifierKeys.None)
								{
									if (ConstDefine.UseNewInput && this.ShowInputLb)
									{
										this.SendKeyDataCMDICDF(1, "right", timetick);
										return;
									}
								}
							}

							if (e.Key == Key.Insert)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_INSERT);
							}


							//镶嵌在输入框的符合
							if (e.Key == Key.Divide)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_NUMPAD_DIVIDE);
							}
							if (e.Key == Key.Multiply)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_NUMPAD_MULTIPLY);
							}

							//只是减号是AKEYCODE_MINUS
							if (e.Key == Key.OemMinus)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_MINUS);
							}

							// OemPlus is the key that types '=' unshifted, so it maps to EQUALS; a
							// held Shift shows up only through the metastate bits added below.
							if (e.Key == Key.OemPlus)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_EQUALS);
							}
							if (e.Key == Key.Oem1)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_SEMICOLON);
							}
							//AKEYCODE_APOSTROPHE
							if (e.Key == Key.Oem7)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_APOSTROPHE);
							}
							if (e.Key == Key.OemComma)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_COMMA);
							}
							if (e.Key == Key.Oem4)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_LEFT_BRACKET);
							}
							if (e.Key == Key.Oem6)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_RIGHT_BRACKET);
							}
							if (e.Key == Key.Oem5)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_BACKSLASH);
							}
							if (e.Key == Key.Oem2)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_SLASH);
							}
							if (e.Key == Key.Oem3)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_GRAVE);
							}
							if (e.Key == Key.OemPeriod)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_PERIOD);
							}



							if (e.Key == Key.Space)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_SPACE);
							}
							if (e.Key == Key.Space)
							{
								if (modifiers == ModifierKeys.None)
								{
									if (ConstDefine.UseNewInput && this.ShowInputLb)
									{
										this.SendKeyDataCMDICDF(1, "space", timetick);
										return;
									}
								}

							}

							//shift 按一下键
							if (e.Key == Key.LeftShift)
							{
								// A release of a modifier key on its own still produces a keycode,
								// so the device sees the Shift, Alt or Ctrl key itself going up.
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_SHIFT_LEFT);

							}
							if (e.Key == Key.RightShift)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_SHIFT_RIGHT);

							}
							//alt
							if (e.Key == Key.LeftAlt)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_ALT_LEFT);

							}
							if (e.Key == Key.RightAlt)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_ALT_RIGHT);

							}
							//ctrl 按一下键
							if (e.Key == Key.LeftCtrl)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_CTRL_LEFT);

							}
							if (e.Key == Key.RightCtrl)
							{
								keycode = Convert.ToInt32(android_keycode.AKEYCODE_CTRL_RIGHT);
							}



							// From here on the metastate is ORed together. Example: Num Lock on
							// and the left Ctrl held gives NUM_LOCK_ON | CTRL_ON | CTRL_LEFT_ON.
							if (Console.NumberLock)
							{
								objirj_kc.metastate |= android_metastate.AMETA_NUM_LOCK_ON;
							}
							if (Console.CapsLock)
							{
								objirj_kc.metastate |= android_metastate.AMETA_CAPS_LOCK_ON;
							}
							if ((modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
							{
								objirj_kc.metastate |= android_metastate.AMETA_SHIFT_ON;
								// If both Shift keys are held, only the left-side bit is set
								// because of the else-if; the Ctrl and Alt blocks below do the
								// same.
								if (leftShiftDown)
								{
									objirj_kc.metastate |= android_metastate.AMETA_SHIFT_LEFT_ON;
								}
								else if (rightShiftDown)
								{
									objirj_kc.metastate |= android_metastate.AMETA_SHIFT_RIGHT_ON;
								}
							}
							// A Shift release in new-input mode is sent by name. This is not gated
							// on the modifiers value, because the Shift being released may already
							// be up when the event arrives.
							if (ConstDefine.UseNewInput && this.ShowInputLb)
							{
								if (e.Key == Key.LeftShift)
								{
									this.SendKeyDataCMDICDF(1, "shiftleft", timetick);
									return;
								}
							}
							if (ConstDefine.UseNewInput && this.ShowInputLb)
							{
								if (e.Key == Key.RightShift)
								{
									this.SendKeyDataCMDICDF(1, "shiftright", timetick);
									return;
								}
							}


							if ((modifiers & ModifierKeys.Control) == ModifierKeys.Control)
							{
								objirj_kc.metastate |= android_metastate.AMETA_CTRL_ON;

								if (leftCtrlDown)
								{
									objirj_kc.metastate |= android_metastate.AMETA_CTRL_LEFT_ON;

								}
								else if (rightCtrlDown)
								{
									objirj_kc.metastate |= android_metastate.AMETA_CTRL_RIGHT_ON;

								}
								// The Ctrl shortcuts are checked only here. Example: Ctrl+Home
								// skips the plain "home" block, which needs no modifiers, and
								// reaches this point to send "movehome".
								if (ConstDefine.UseNewInput && this.ShowInputLb)
								{
									if (e.Key == Key.C)
									{
										this.SendKeyDataCMDICDF(1, "copy", timetick);
										return;
									}
									if (e.Key == Key.V)
									{
										this.SendKeyDataCMDICDF(1, "paste", timetick);
										return;
									}
									if (e.Key == Key.X)
									{
										this.SendKeyDataCMDICDF(1, "cut", timetick);
										return;
									}
									if (e.Key == Key.A)
									{
										this.SendKeyDataCMDICDF(1, "selectall", timetick);
										return;
									}
									if (e.Key == Key.Z)
									{
										this.SendKeyDataCMDICDF(1, "undo", timetick);
										return;
									}
									if (e.Key == Key.Home)
									{
										this.SendKeyDataCMDICDF(1, "movehome", timetick);
										return;
									}
									if (e.Key == Key.End)
									{
										this.SendKeyDataCMDICDF(1, "moveend", timetick);
										return;
									}
								}
							}
							if ((modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
							{
								objirj_kc.metastate |= android_metastate.AMETA_ALT_ON;

								if (leftAltDown)
								{
									objirj_kc.metastate |= android_metastate.AMETA_ALT_LEFT_ON;

								}
								else if (rightAltDown)
								{
									objirj_kc.metastate |= android_metastate.AMETA_ALT_RIGHT_ON;

								}
							}
							// A held Windows key is reported to the device as the SYM meta bit.
							if ((modifiers & ModifierKeys.Windows) == ModifierKeys.Windows)
							{
								objirj_kc.metastate |= android_metastate.AMETA_SYM_ON;
							}


							// In new-input mode every key that was not already sent by name is
							// dropped here, except Backspace and Delete, which continue to the raw
							// packet.
							if (ConstDefine.UseNewInput && this.ShowInputLb && !isDel)
							{
								return;
							}

							msg.inject_Keycode = objirj_kc;

							// The fields sit at fixed positions: the type at byte 0, the action at
							// byte 1, the keycode at bytes 2 to 5 and the metastate at bytes 6 to
							// 9. The offset passed on is the sum of the values that buffer_writebe
							// returns.
							int offset = 0;
							byte[] data = new byte[1024];
							data[0] = (byte)control_type.INJECT_KEYCODE;
							log.Debug("type:" + data[0].ToString());
							offset++;
							offset += buffer_writebe(data, 1, 1, Convert.ToInt64(objirj_kc.action));
							offset += buffer_writebe(data, 2, 4, keycode);
							offset += buffer_writebe(data, 6, 4, Convert.ToInt64(objirj_kc.metastate));



							CurrentObj.PhoneControl(data, offset, false);

							log.Debug(data);
							log.Debug("length:" + offset);

						}
						catch (Exception ex)
						{
							// Any exception while mapping or sending is logged and swallowed, so
							// that key release is simply not delivered.
							log.Error(ex);
						}
					}));
				});
			thd2.IsBackground = true;
			thd2.Start();
			
		}
		/// <summary>
		/// The position is taken relative to ContentGrid, which is the space the coordinate scaling
		/// in ViewMouseWheel expects, and the hide timer is reset on each wheel step.
		/// </summary>
		private void ContentGrid_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			ResetHideTimer(false);
			Point p = e.GetPosition(ContentGrid);
			ViewMouseWheel(p, e.Delta, 0);
		}
		/// <summary>
		/// The vertical and horizontal totals live in fields between calls and always stay under
		/// 120 in size, because they are cleared as soon as they reach it. Each small delta is
		/// doubled and added. Example: two deltas of 40 give 80, which returns, then 160, which is
		/// sent as 160 and clears the total.
		/// </summary>
		private void ViewMouseWheel(Point point, int eVlaue, int hValue = 0)
		{
			// Both handlers shown here pass 0 for the horizontal value, so they always take this
			// vertical path.
			if (hValue == 0)
			{
				// A change of direction throws away the total gathered in the old direction before
				// the new delta is added.
				if ((eVlaue > 0 && currentTotaleVlaue < 0) || (eVlaue < 0 && currentTotaleVlaue > 0))
				{
					currentTotaleVlaue = 0;
				}

				// A full notch of 120 or more skips gathering and is used as it is.
				if (Math.Abs(eVlaue) < 120)
				{
					currentTotaleVlaue += eVlaue * 2;
					if (Math.Abs(currentTotaleVlaue) < 120)
					{
						return;
					}
					else
					{
						eVlaue = currentTotaleVlaue;
						currentTotaleVlaue = 0;
					}
				}
			}
			// This block runs only when the vertical value is 0 at this point. A call with both
			// values at 0 returns here, since adding 0 keeps the total under 120.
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
					else
					{
						hValue = currentTotalhValue;
						currentTotalhValue = 0;
					}
				}

			}

			// Full play is on if the entry for display 0 or for the current display is true.
			// ConstDefine.FullPlayer is consulted only when neither key exists, so an entry that
			// is present but false turns full play off.
			if ((ConstDefine.FullPlayDic.ContainsKey(0) && ConstDefine.FullPlayDic[0])
				|| (ConstDefine.FullPlayDic.ContainsKey(this.CurrentDisplayId) && ConstDefine.FullPlayDic[CurrentDisplayId])
				|| (!(ConstDefine.FullPlayDic.ContainsKey(0) || ConstDefine.FullPlayDic.ContainsKey(this.CurrentDisplayId)) && ConstDefine.FullPlayer)
				)
			{
				log.Debug("vplaying 滚动音量");
				// Up adds volume and down lowers it. A horizontal-only scroll changes nothing but
				// still returns, so no scroll packet is sent while in full play.
				if (eVlaue > 0)
				{
					this.SetVolumeUp();
				}
				else if (eVlaue < 0)
				{
					this.SetVolumeDown();
				}
				return;
			}
			// The lambda captures point, eVlaue and hValue. VideoRotation, the screen sizes and
			// firstscrennstate are read when the thread runs, and xz and yz are written from this
			// background thread.
			Thread thd2 = new Thread(
				() =>
				{
					try
					{

						control_msg msg = new control_msg();
						inject_scroll_event_msg sum_event = new inject_scroll_event_msg();

						position p = new position();
						// The point is scaled by the ratio of a video dimension to the on-screen
						// size, then multiplied by dpixishu. Rotation 0 with firstscrennstate set,
						// or a nonzero rotation with it clear, uses VideoWidth for x. Example: X
						// 100, VideoWidth 1080, screenVedioWidth 360 and dpixishu 1 give x = 300.
						if (VideoRotation == 0)
						{
							if (firstscrennstate)
							{
								p.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
								log.Debug("fangkong:p.x:" + p.x.ToString());
								p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
								log.Debug("fangkong:p.y:" + p.y.ToString());
								xz = p.x;
								yz = p.y;
								// In each of the four cases the width and height fields are filled
								// from the video dimensions the other way round from the ones used
								// to scale x and y.
								p.width = (Int16)VideoHeight;
								log.Debug("fangkong:p.width:" + p.width.ToString());
								p.height = (Int16)VideoWidth;
								log.Debug("fangkong: p.height:" + p.height.ToString());
								sum_event.position = p;
							}
							else
							{
								p.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
								log.Debug("fangkong:p.x:" + p.x.ToString());
								p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
								log.Debug("fangkong:p.y:" + p.y.ToString());
								xz = p.x;
								yz = p.y;
								p.width = (Int16)VideoWidth;
								log.Debug("fangkong:p.width:" + p.width.ToString());
								p.height = (Int16)VideoHeight;
								log.Debug("fangkong: p.height:" + p.height.ToString());
								sum_event.position = p;
							}
						}
						else
						{
							if (firstscrennstate)
							{
								p.x = Convert.ToInt32(point.X * VideoHeight / screenVedioWidth * dpixishu);
								log.Debug("fangkong:p.x:" + p.x.ToString());
								p.y = Convert.ToInt32(point.Y * VideoWidth / screenVedioHeight * dpixishu);
								log.Debug("fangkong:p.y:" + p.y.ToString());
								p.width = (Int16)VideoWidth;
								log.Debug("fangkong:p.width:" + p.width.ToString());
								p.height = (Int16)VideoHeight;
								log.Debug("fangkong: p.height:" + p.height.ToString());
								xz = p.x;
								yz = p.y;
								sum_event.position = p;
							}
							else
							{
								p.x = Convert.ToInt32(point.X * VideoWidth / screenVedioWidth * dpixishu);
								log.Debug("fangkong:p.x:" + p.x.ToString());
								p.y = Convert.ToInt32(point.Y * VideoHeight / screenVedioHeight * dpixishu);
								log.Debug("fangkong:p.y:" + p.y.ToString());
								p.width = (Int16)VideoHeight;
								log.Debug("fangkong:p.width:" + p.width.ToString());
								p.height = (Int16)VideoWidth;
								log.Debug("fangkong: p.height:" + p.height.ToString());
								xz = p.x;
								yz = p.y;
								sum_event.position = p;
							}
						}
						// Integer division truncates before the factor of 3 is applied. Example: a
						// total of 160 gives 160 / 120 * 3 = 3, 240 gives 6, and -360 gives -9.
						if (hValue == 0)
						{

							sum_event.hscroll = hValue / 120 * 3;
						}
						else
						{
							sum_event.hscroll = hValue / 120 * 3;
						}
						if (eVlaue == 0)
						{
							sum_event.vscroll = eVlaue / 120 * 3;

						}
						else
						{
							sum_event.vscroll = eVlaue / 120 * 3;

						}
						msg.inject_Scroll_Event = sum_event;

						log.Debug(msg.inject_Scroll_Event);
						int offset = 0;
						byte[] data = new byte[1024];

						data[0] = (byte)control_type.INJECT_SCROLL_EVENT;
						log.Debug("fangkong:type:" + data[0].ToString());

						offset++;
						// The packet layout is: the type at byte 0, x at bytes 1 to 4, y at 5 to
						// 8, height at 9 to 10, width at 11 to 12, hscroll at 13 to 16 and vscroll
						// at 17 to 20. Height is written before width.
						offset += buffer_writebe(data, 1, 4, p.x);
						offset += buffer_writebe(data, 5, 4, p.y);
						offset += buffer_writebe(data, 9, 2, p.height);
						offset += buffer_writebe(data, 11, 2, p.width);
						offset += buffer_writebe(data, 13, 4, sum_event.hscroll);
						offset += buffer_writebe(data, 17, 4, sum_event.vscroll);
						CurrentObj.PhoneControl(data, offset, false);

						log.Debug(data);
						log.Debug("length:" + offset);

					}
					catch (Exception ex)
					{
						log.Error(ex);
					}
				});
			thd2.IsBackground = true;
			thd2.Start();

		}

		/// <summary>
		/// e.Location is in the video control's own pixels. Unlike the grid handler, this path does
		/// not reset the hide timer.
		/// </summary>
		private void VideoCtrl1_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			var point = new Point()
			{
				X = e.Location.X,
				Y = e.Location.Y,
			};

			ViewMouseWheel(point, e.Delta, 0);

		}
		/// <summary>
		/// The position is relative to ContentGrid. The sender is passed as a UIElement, which is
		/// null when the sender is not one.
		/// </summary>
		private void ContentGrid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			ResetHideTimer(false);
			Point currmi_point = e.GetPosition(ContentGrid);
			ViewMouseMove(currmi_point, sender as UIElement);
		}


	}
}
