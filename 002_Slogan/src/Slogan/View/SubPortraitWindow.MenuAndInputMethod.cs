/*
 * Drives the menu captions, title-bar hover icons, phone text input and snapshot capture of the
 * portrait cast window. IntView fills the change-notifying caption properties from the language
 * table and applies the auto-hide and topmost settings. IME status messages place the PhoneInput
 * box over the video at coordinates scaled from the remote screen size. Key and text events in
 * that box go out either as UIBC key events or as strings through LoadDll.SendInputStr. GetCap
 * prefers a hardware-decoded frame and falls back to a GDI print of the window. Messenger
 * registrations route reconnect, mask, auto-hide and display-id messages to their handlers.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Model.JsonMedol;
using Slogan.View.GlobalArrange;

namespace Slogan.View
{
    public partial class SubPortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// Completion handler for a Left animation. Passing null to BeginAnimation removes the
        /// animation from Left, so later assignments to Left take effect again instead of being
        /// overridden by the held animated value.
        /// </summary>
        private void LeftCompl(object sender, EventArgs e)
        {
            DoubleAnimation da = sender as DoubleAnimation;
            da = null;
            this.BeginAnimation(Window.LeftProperty, null);
        }

        /// <summary>
        /// Same as LeftCompl, but it releases the Top property once its animation finishes.
        /// </summary>
        private void TopCompl(object sender, EventArgs e)
        {
            DoubleAnimation da = sender as DoubleAnimation;
            da = null;
            this.BeginAnimation(Window.TopProperty, null);
        }

        /// <summary>
        /// Menu caption for the view. Each setter raises NotifyPropertyChanged with the property's
        /// own name so bindings refresh. The caption properties below follow the same pattern and
        /// are filled by IntView.
        /// </summary>
        public string TxtMenu
        {
            get
            {
                return this._TxtMenu;
            }
            set
            {
                this._TxtMenu = value;
                base.NotifyPropertyChanged("TxtMenu");
            }
        }

        public string TxtMenuTop
        {
            get
            {
                return this._TxtMenuTop;
            }
            set
            {
                this._TxtMenuTop = value;
                base.NotifyPropertyChanged("TxtMenuTop");
            }
        }

        public string TxtMenuauto
        {
            get
            {
                return this._TxtMenuauto;
            }
            set
            {
                this._TxtMenuauto = value;
                base.NotifyPropertyChanged("TxtMenuauto");
            }
        }

        public string TxtMenufluent
        {
            get
            {
                return this._TxtMenufluent;
            }
            set
            {
                this._TxtMenufluent = value;
                base.NotifyPropertyChanged("TxtMenufluent");
            }
        }

        public string TxtmenuhighDef
        {
            get
            {
                return this._TxtmenuhighDef;
            }
            set
            {
                this._TxtmenuhighDef = value;
                base.NotifyPropertyChanged("TxtmenuhighDef");
            }
        }

        public string TxtmenuhighQ
        {
            get
            {
                return this._TxtmenuhighQ;
            }
            set
            {
                this._TxtmenuhighQ = value;
                base.NotifyPropertyChanged("TxtmenuhighQ");
            }
        }

        public string TWinTop
        {
            get
            {
                return this._TWinTop;
            }
            set
            {
                this._TWinTop = value;
                base.NotifyPropertyChanged("TWinTop");
            }
        }

        public string TNotNotice
        {
            get
            {
                return this._TNotNotice;
            }
            set
            {
                this._TNotNotice = value;
                base.NotifyPropertyChanged("TNotNotice");
            }
        }

        public string TWinRight
        {
            get
            {
                return this._TWinRight;
            }
            set
            {
                this._TWinRight = value;
                base.NotifyPropertyChanged("TWinRight");
            }
        }

        public string TClipBoar
        {
            get
            {
                return this._TClipBoar;
            }
            set
            {
                this._TClipBoar = value;
                base.NotifyPropertyChanged("TClipBoar");
            }
        }

        public string TBrokeCon
        {
            get
            {
                return this._TBrokeCon;
            }
            set
            {
                this._TBrokeCon = value;
                base.NotifyPropertyChanged("TBrokeCon");
            }
        }

        /// <summary>
        /// Loads every menu caption from the language table through GetLanguageText, then applies
        /// the saved window options. TxtMenuTop and TxtMenuauto both read POWI_MENU_ONE_O, so they
        /// show the same text.
        /// </summary>
        public void IntView()
        {
            this.TxtMenu = Commonlib.LANBETECMethod.GetLanguageText("POWI_MENU_ONE");
            this.TxtMenuTop = Commonlib.LANBETECMethod.GetLanguageText("POWI_MENU_ONE_O");
            this.TxtMenuauto = Commonlib.LANBETECMethod.GetLanguageText("POWI_MENU_ONE_O");
            this.TxtMenufluent = Commonlib.LANBETECMethod.GetLanguageText("POWI_MENU_ONE_T");
            this.TxtmenuhighDef = Commonlib.LANBETECMethod.GetLanguageText("POWI_MENU_ONE_TH");
            this.TxtmenuhighQ = Commonlib.LANBETECMethod.GetLanguageText("POWI_MENU_ONE_HQ");
            this.TBrokeCon = Commonlib.LANBETECMethod.GetLanguageText("POWI_MENU_SIX");
            this.TClipBoar = Commonlib.LANBETECMethod.GetLanguageText("POWI_MENU_FOUR");
            this.TWinRight = Commonlib.LANBETECMethod.GetLanguageText("POWI_MENU_FIVE");
            this.TNotNotice = Commonlib.LANBETECMethod.GetLanguageText("POWI_MENU_THREE");
            this.TWinTop = Commonlib.LANBETECMethod.GetLanguageText("POWI_MENU_TWO");
            // SetAutoHide runs only when AutoHide is set; otherwise the window's current hide
            // state is left unchanged.
            if (this.AutoHide)
            {
                this.SetAutoHide();
            }
            // isTopMost and OldTopMost are kept equal to Topmost. Later handlers such as
            // Border_MouseLeave and DisbledIME read isTopMost to decide whether to re-raise the
            // window.
            if (this.AutoTopmost)
            {
                base.Topmost = true;
                this.isTopMost = true;
                this.OldTopMost = true;
                log.Debug("AutoTopmost check :true");
            }
            else
            {
                base.Topmost = false;
                this.isTopMost = false;
                this.OldTopMost = false;
                log.Debug("AutoTopmost check :false");
            }
            isClick = false;
        }

        /// <summary>
        /// Tags the pressed element with SetDownEventTag(sender, true). The Grid_MouseLeave
        /// handlers below clear the tag with false when the pointer leaves.
        /// </summary>
        private void ImSet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {           
            base.SetDownEventTag(sender, true);
        }
        /// <summary>
        /// When the pointer leaves the border, focus moves to ImKeep and auto-hide is armed again.
        /// </summary>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ImKeep.Focus();
            // Switching Topmost off and straight back on puts the window back at the top of the
            // topmost z-order. The isTopMost check keeps a window that is not topmost from being
            // promoted.
            if (this.isTopMost)
            {
                base.Topmost = false;
                base.Topmost = true;
            }
            this.SetAutoHide();
        }

        /// <summary>
        /// Hover icons are loaded from pack URIs built from Static/res plus the theme name, so each
        /// theme folder needs these file names. The title-bar image and its TopMenuIn copy are
        /// always switched together.
        /// </summary>
        private void Grid_MouseEnter2(object sender, MouseEventArgs e)
        {
            this.ImMin.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastMinHover.png"));
            this.TopMenuInImMin.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastMinHover.png"));
        }

        /// <summary>
        /// Restores the normal minimise icon and clears the pressed tag that
        /// ImSet_MouseLeftButtonDown set.
        /// </summary>
        private void Grid_MouseLeave2(object sender, MouseEventArgs e)
        {
            this.ImMin.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastMin.png"));
            this.TopMenuInImMin.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastMin.png"));
            base.SetDownEventTag(sender, false);
        }

        /// <summary>
        /// isMax picks the icon pair. A maximised window shows the CastBack images; otherwise it
        /// shows the CastMax images.
        /// </summary>
        private void Grid_MouseEnter3(object sender, MouseEventArgs e)
        {
            if (isMax)
            {
                Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastBackHover.png"));
                TopMenuInImmax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastBackHover.png"));
            }
            else
            {
                this.Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastMaxHover.png"));
                TopMenuInImmax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastMaxHover.png"));
            }
        }

        /// <summary>
        /// Mirrors Grid_MouseEnter3 with the non-hover images and also clears the pressed tag.
        /// </summary>
        private void Grid_MouseLeave3(object sender, MouseEventArgs e)
        {
            if (isMax)
            {
                Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastBack.png"));
                TopMenuInImmax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastBack.png"));
            }
            else
            {
                this.Immax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastMax.png"));
                TopMenuInImmax.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastMax.png"));
            }
            base.SetDownEventTag(sender, false);
        }

        /// <summary>
        /// Restores the close icons and clears the pressed tag. Grid_MouseEnter4 below sets the
        /// hover pair.
        /// </summary>
        private void Grid_MouseLeave4(object sender, MouseEventArgs e)
        {
            this.ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastColse.png"));
            TopMenuInImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastColse.png"));
            base.SetDownEventTag(sender, false);
        }
        private void Grid_MouseEnter4(object sender, MouseEventArgs e)
        {
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastCloseHover.png"));
            TopMenuInImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/CastCloseHover.png"));
        }

        /// <summary>
        /// Assigning this property also opens or closes InputPopup, so it is the single switch for
        /// the input overlay. The flag and IsOpen stay equal as long as IsOpen is changed only
        /// through this setter.
        /// </summary>
        public bool ShowInputLb
        {
            get
            {
                return this.showInputLb;
            }
            set
            {
                this.showInputLb = value;
                this.InputPopup.IsOpen = value;
                base.NotifyPropertyChanged("ShowInputLb");
            }
        }

        ArrangeWindowType IGlobalArrageWindow.WindowType { get; }

        /// <summary>
        /// Handles an IME status message. A DisplayId of -1 or less applies to every window;
        /// otherwise only the window whose CurrentDisplayId matches reacts. An enable message shows
        /// or moves PhoneInput on the dispatcher. A disable message calls DisbledIME, but only
        /// while the overlay is shown.
        /// </summary>
        private void InputMethodAct(InputMethodStatusMessage obj)
        {
            if (obj.DisplayId <= -1 || this.CurrentDisplayId == obj.DisplayId)
            {
                if (obj.IMEEnabled)
                {
                    // While ConstDefine.IsDrog is set, an enable request hides the input box
                    // instead of showing it.
                    if (ConstDefine.IsDrog)
                    {
                        this.HideIME();
                        return;
                    }
                    log.Debug("update enable ime!");
                    // The UI work is queued on the window's dispatcher and runs inside a lock on
                    // inputLockObj. Exceptions inside the queued block are swallowed.
                    base.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        lock (this.inputLockObj)
                        {
                            try
                            {
                                log.Debug("ShowInputLb:" + this.ShowInputLb.ToString() + ";InputIng:" + this.InputIng.ToString());
                                // If the overlay is already open and the user is typing, only its
                                // position is refreshed. Otherwise it is closed, moved, and opened
                                // again.
                                if (this.ShowInputLb && this.InputIng)
                                {
                                    this.UibcChanged = false;
                                    int num = 0;
                                    int num2 = 0;
                                    // ConstDefine.PhoneScreen packs the size as
                                    // width*10000+height, and 0 falls back to VideoWidth and
                                    // VideoHeight. For example, 10802400 gives width 1080 and
                                    // height 2400.
                                    num = ((ConstDefine.PhoneScreen == 0L) ? this.VideoWidth : Convert.ToInt32(ConstDefine.PhoneScreen / 10000L));
                                    num2 = ((ConstDefine.PhoneScreen == 0L) ? this.VideoHeight : Convert.ToInt32((double)(ConstDefine.PhoneScreen % 10000L)));
                                    // A zero width or height would make the scaling below divide
                                    // by zero, so the update is skipped and only logged.
                                    if (num == 0 || num2 == 0)
                                    {
                                        log.Info("input method lose screen w h info");
                                    }
                                    else
                                    {
                                        // Scales the caret point from remote screen pixels to the
                                        // displayed video size. For example, X=540 on a 1080-wide
                                        // screen with ScreenVedioWidth 360 gives 540/1080*360 =
                                        // 180.
                                        int num3 = Convert.ToInt32((double)obj.X * 1.0 / (double)num * (double)this.ScreenVedioWidth);
                                        int num4 = Convert.ToInt32((double)obj.Y * 1.0 / (double)num2 * (double)this.screenVedioHeight);
                                        // The scaled point becomes PhoneInput's top-left margin,
                                        // so the popup follows the remote caret.
                                        this.PhoneInput.Margin = new Thickness((double)num3, (double)num4, 0.0, 0.0);
                                        this.PhoneInput.Focus();
                                        base.UpdateLayout();
                                        try
                                        {
                                            // Popup has no public way to recompute its position
                                            // after its target moves, so the non-public
                                            // UpdatePosition is called through reflection. Any
                                            // failure, including the method not being found, is
                                            // ignored.
                                            MethodInfo method = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.Instance | BindingFlags.NonPublic);
                                            if (this.InputPopup.IsOpen)
                                            {
                                                method.Invoke(this.InputPopup, null);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                else
                                {
                                    // The popup is closed first and reopened only after the new
                                    // margin is laid out, so it opens at the new spot rather than
                                    // the old one.
                                    this.ShowInputLb = false;
                                    base.UpdateLayout();
                                    int num5 = (ConstDefine.PhoneScreen == 0L) ? this.VideoWidth : Convert.ToInt32(ConstDefine.PhoneScreen / 10000L);
                                    int num6 = (ConstDefine.PhoneScreen == 0L) ? this.VideoHeight : Convert.ToInt32((double)(ConstDefine.PhoneScreen % 10000L));
                                    if (num5 == 0 || num6 == 0)
                                    {
                                        log.Info("input method lose screen w h info");
                                    }
                                    else
                                    {
                                        int num7 = Convert.ToInt32((double)obj.X * 1.0 / (double)num5 * (double)this.ScreenVedioWidth);
                                        int num8 = Convert.ToInt32((double)obj.Y * 1.0 / (double)num6 * (double)this.screenVedioHeight);
                                        this.PhoneInput.Margin = new Thickness((double)num7, (double)num8, 0.0, 0.0);
                                        base.UpdateLayout();
                                        // PhoneInput is made visible and enabled before
                                        // ShowInputLb reopens the popup. Focus then goes to the
                                        // window and then to PhoneInput so that keystrokes land in
                                        // the box.
                                        this.PhoneInput.Visibility = Visibility.Visible;
                                        log.Debug("ime x:" + num7.ToString() + ";y:" + num8.ToString());
                                        this.PhoneInput.IsEnabled = true;
                                        this.ShowInputLb = true;
                                        base.UpdateLayout();                                       
                                        this.Focus();
                                        this.PhoneInput.Focus();
                                        this.InputPopup.UpdateLayout();
                                        base.UpdateLayout();
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }), new object[0]);
                    // Returns after queuing, so the disable branch below runs only for messages
                    // with IMEEnabled false.
                    return;
                }
                if (this.ShowInputLb)
                {
                    log.Debug("disable ime!");
                    this.DisbledIME();
                }
            }
        }

        /// <summary>
        /// Resets the input state immediately: InputIng is cleared, the popup is closed through
        /// ShowInputLb, and PhoneInput is emptied and disabled. It touches WPF elements directly,
        /// so it has to be called on the UI thread. Unlike DisbledIME, it does not re-raise the
        /// window.
        /// </summary>
        private void HideIME()
        {
            this.InputIng = false;
            this.ShowInputLb = false;
            this.PhoneInput.Visibility = Visibility.Collapsed;
            this.PhoneInput.Clear();
            this.PhoneInput.IsEnabled = false;
        }

        /// <summary>
        /// Does the same reset as HideIME but queues it on the dispatcher. Focus first moves to the
        /// window so PhoneInput gives up keyboard focus, and topmost windows are re-raised
        /// afterwards. Exceptions are swallowed.
        /// </summary>
        private void DisbledIME()
        {
            base.Dispatcher.BeginInvoke(new Action(delegate
            {
                try
                {
                    this.Focus();
                    this.InputIng = false;
                    this.ShowInputLb = false;
                    this.PhoneInput.Visibility = Visibility.Collapsed;
                    this.PhoneInput.Clear();
                    this.PhoneInput.IsEnabled = false;
                    if (this.isTopMost)
                    {
                        base.Topmost = false;
                        base.Topmost = true;
                    }
                }
                catch
                {
                }
            }), new object[0]);
        }

        /// <summary>
        /// Gives focus back to PhoneInput, but only while the overlay is shown.
        /// </summary>
        private void SetInputFocus()
        {
            if (this.ShowInputLb)
            {
                this.PhoneInput.Focus();
            }
        }    
     
        /// <summary>
        /// Decides for each key whether it is sent to the phone as a UIBC key event or left to
        /// reach the box as text. Keys sent as UIBC are marked handled so they never produce text.
        /// isKeyDown records this so the matching key-up is let through.
        /// </summary>
        private void PhoneInput2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // On the old input path, or when the overlay is hidden, any modifier on a non-IME key
            // forces UIBC. The new path lets character keys held with Shift, Ctrl+Shift included,
            // through as text so shifted characters can be typed.
            if (!ConstDefine.UseNewInput || !this.ShowInputLb)
            {
                log.Debug("==================PhoneInput_PreviewKeyDown down key:" + e.Key.ToString());

                if ((e.Key != Key.ImeProcessed && e.KeyboardDevice.Modifiers != ModifierKeys.None) || !this.IsCharcode(e))
                {
                    e.Handled = true;
                    this.UibcKeyDown(e, Environment.TickCount);
                    isKeyDown = true;
                }
                else
                {
                    // Character keys only set InputIng here; the text itself arrives later through
                    // PreviewTextInput.
                    this.InputIng = true;
                }
            }
            else
            {
                log.Debug("==================PhoneInput_PreviewKeyDown down key:" + e.Key.ToString());
                if ((e.Key != Key.ImeProcessed && e.KeyboardDevice.Modifiers != ModifierKeys.None && (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift) || !this.IsCharcode(e))
                {
                    e.Handled = true;
                    this.UibcKeyDown(e, Environment.TickCount);
                    isKeyDown = true;
                }
                else
                {
                    this.InputIng = true;
                }
            }
        }

        /// <summary>
        /// Key-ups are swallowed unless the preceding key-down was forwarded as UIBC. In that case
        /// the flag is cleared and the event goes on.
        /// </summary>
        private void PhoneInput_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (!isKeyDown)
            {
                e.Handled = true;
            }
            else
            {
                isKeyDown = false;
            }
        }

        /// <summary>
        /// Treats ImeProcessed and five ranges of raw Key enum integers as character keys, with
        /// exclusive bounds on each range. For example, 50 lies in 43 &lt; x &lt; 70 and returns
        /// true, while 70 falls outside every range and returns false.
        /// </summary>
        private bool IsCharcode(KeyEventArgs e)
        {
            if (e.Key == Key.ImeProcessed)
            {
                return true;
            }
            if ((43 < Convert.ToInt32(e.Key) && Convert.ToInt32(e.Key) < 70) || (33 < Convert.ToInt32(e.Key) && Convert.ToInt32(e.Key) < 44) || (73 < Convert.ToInt32(e.Key) && Convert.ToInt32(e.Key) < 84) || (139 < Convert.ToInt32(e.Key) && Convert.ToInt32(e.Key) < 155) || (83 < Convert.ToInt32(e.Key) && Convert.ToInt32(e.Key) < 90))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends typed text to the remote side after a short delay. InputLabel is hidden while the
        /// event is handled and shown again at the end. When AcceptPCControl is off, nothing is
        /// sent.
        /// </summary>
        private void PhoneInput2_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            this.InputLabel.Visibility = Visibility.Hidden;
            this.InputLabel.Text = string.Empty;
            if (!ConstDefine.AcceptPCControl)
            {
                this.InputLabel.Visibility = Visibility.Visible;
                return;
            }
            this.InputIng = true;
            // tempInput works as a sequence counter. Each text event increments it and hands its
            // value to the worker, and the worker sends only if the counter has not moved on after
            // a 1 ms sleep. For example, if events 7 and 8 arrive together, worker 7 sees
            // tempInput 8 and does not send its text.
            this.tempInput++;
            log.Debug("==================PhoneInput2_PreviewTextInput");
            if (this.PhoneInput.IsEnabled && !string.IsNullOrEmpty(e.Text))
            {
                string inText = e.Text;
                // The text and the counter value are passed as an object[] state, so the worker
                // compares the value from this event against the field's current value.
                ThreadPool.QueueUserWorkItem(delegate (object o)
                {
                    try
                    {
                        string text = (o as object[])[0].ToString();
                        int num = Convert.ToInt32((o as object[])[1]);
                        Thread.Sleep(1);
                        if (num == this.tempInput)
                        {
                            // Sending and clearing run back on the dispatcher because PhoneInput
                            // is a UI element. The box is cleared after each send so the next
                            // event starts empty.
                            base.Dispatcher.BeginInvoke(new Action(delegate
                            {
                                try
                                {
                                    if (!string.IsNullOrEmpty(text))
                                    {
                                        LoadDll.GetInstance().SendInputStr(text);
                                    }
                                    this.PhoneInput.Clear();
                                }
                                catch
                                {
                                }
                            }), new object[0]);
                        }
                    }
                    catch
                    {
                    }
                }, new object[]
                {
                        inText,
                        this.tempInput
                });                
            }
            this.InputLabel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Entering the top grid calls both hide-timer resets with true, and leaving calls them
        /// with false. The event is marked handled so ancestors do not also react to it.
        /// </summary>
        private void TopGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.ResetHideTimer(true);
            this.ResetTopHideTimer(true);
            e.Handled = true;
        }

        private void TopGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ResetHideTimer(false);
            this.ResetTopHideTimer(false);
            e.Handled = true;
        }

        /// <summary>
        /// While the left button is held, the timers are reset only for a maximised window with
        /// VideoRotation 1. Any other move over the top grid resets them.
        /// </summary>
        private void TopGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (this.isMax && this.VideoRotation == 1)
                {
                    this.ResetHideTimer(true);
                    this.ResetTopHideTimer(true);
                    e.Handled = true;
                }
            }
            else
            {
                this.ResetHideTimer(true);
                this.ResetTopHideTimer(true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Entering the right menu resets only the main hide timer, not the top-bar one.
        /// </summary>
        private void RightMenu_MouseEnter(object sender, MouseEventArgs e)
        {
            this.ResetHideTimer(true);
        }

        /// <summary>
        /// Marks mouse moves as handled so they stop bubbling to ancestor elements.
        /// </summary>
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// A double-click calls SetMaxEvent only above the TopHight line, measured from the
        /// window's top edge, and only when canBeMax allows it.
        /// </summary>
        private void WinScreen_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.GetPosition(this).Y < TopHight)
            {
                if (this.canBeMax)
                {
                    this.SetMaxEvent();
                }
            }
        }

        /// <summary>
        /// Marks moves over the bottom grid as handled so they do not bubble up.
        /// </summary>
        private void BottomGrid_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Builds a "minimize_window" command and sends it as JSON through
        /// LoadDll.WebSocketSendMessage. cmd_body is "0" when ismini is true and "1" otherwise.
        /// cmd_value carries this window's port.
        /// </summary>
        private void SendWindowStat(bool ismini)
        {
            CmdDevData commd = new CmdDevData();
            if (ismini)
            {
                commd.cmd_body = "0";
            }
            else
            {
                commd.cmd_body = "1";
            }
            commd.cmd_value = port;
            commd.cmd_type = "minimize_window";
            CmdDataJson cdj = new CmdDataJson();
            cdj.msg_type = "cmd";
            cdj.msg_body = commd;
            cdj.src_role = "pc";
            cdj.category = "synergy";
            cdj.timestamp = Commonlib.LANBETECMethod.GetTimeStamp();
            string sendStr = Commonlib.JsonHelper.SerializeObject(cdj);
            log.Info("C# SendWindowStat" + sendStr);
            LoadDll.GetInstance().WebSocketSendMessage(sendStr, sendStr.Length, 1);
        }

        /// <summary>
        /// Native callback that copies length bytes out of the data pointer before inspecting them.
        /// A 3-byte buffer matching CommSynergy.NewCastTag sets IsNewCast. A buffer of 5 or more
        /// bytes whose first five bytes match NewUibcTag sets IsNewUIBC and asks CurrentObj to send
        /// the new UIBC phone-control message. Lengths 1, 2 and 4 are ignored.
        /// </summary>
        private void UIBCDataCallback(int length, IntPtr data)
        {
            // Zero or negative lengths return before allocation, because new byte[length] would
            // throw for a negative size.
            if (length <= 0)
            {
                return;
            }
            byte[] bytes = new byte[length];
            System.Runtime.InteropServices.Marshal.Copy(data, bytes, 0, length);
            log.Debug("UIBC DATA:");
            log.Debug(bytes);
            if (length < 5)
            {
                if (length == 3)
                {
                    bool flag = true;
                    for (int i = 0; i < 3; i++)
                    {
                        if (CommSynergy.NewCastTag[i] != bytes[i])
                        {
                            flag = false;
                            break;
                        }
                    }
                    if (flag)
                    {
                        ConstDefine.IsNewCast = true;
                        log.Debug("New Cast R");
                    }
                    return;
                }
            }
            else
            {
                bool flag2 = true;
                for (int j = 0; j < 5; j++)
                {
                    if (CommSynergy.NewUibcTag[j] != bytes[j])
                    {
                        flag2 = false;
                        break;
                    }
                }
                if (flag2)
                {
                    ConstDefine.IsNewUIBC = true;
                    this.CurrentObj.SendNewUIBCPhoneControl();
                }
            }
        }

        /// <summary>
        /// Counts the window as visible only when it is shown, not minimised, and hideType is 0.
        /// </summary>
        bool IGlobalArrageWindow.IsVisible()
        {
            return this.Visibility == Visibility.Visible && base.WindowState != WindowState.Minimized && this.hideType == 0;
        }

        /// <summary>
        /// Grabs the current frame for CurrentHandler from the native decoder and returns it as a
        /// rotated BitmapImage. It returns null when there is no handle, playback has stopped, or
        /// the grab reports an error. A grab type of -2 clears ConstDefine.IsHardDecode, and type 0
        /// sets it.
        /// </summary>
        private BitmapSource GetVideoPicWhenHardDecode()
        {
            BitmapSource result;
            if (this.CurrentHandler == IntPtr.Zero)
            {
                result = null;
            }
            else if (!this.CurrentObj.IsPlaying)
            {
                result = null;
            }
            else
            {
                CommSynergy.ScreenGrabInfo screenGrabInfo = CommSynergy.CreateVideoPic(this.CurrentHandler, 0);
                if (screenGrabInfo.type == -2)
                {
                    ConstDefine.IsHardDecode = false;
                    result = null;
                }
                else if (screenGrabInfo.type != 0)
                {
                    log.Debug(string.Format("{0}() execute error, code:[{1}]", "CreateVideoPic", screenGrabInfo.type));
                    result = null;
                }
                else
                {
                    ConstDefine.IsHardDecode = true;
                    // size bytes are copied from the native stream and decoded as an encoded
                    // image. The reported width and height are used only for logging.
                    byte[] array = new byte[(int)screenGrabInfo.size];
                    System.Runtime.InteropServices.Marshal.Copy(screenGrabInfo.stream, array, 0, array.Length);
                    int width = (int)screenGrabInfo.width;
                    int height = (int)screenGrabInfo.height;
                    short rotateAngle = screenGrabInfo.rotateAngle;
                    Rotation rotation = Rotation.Rotate0;
                    // A rotateAngle missing from angleToRotationMap leaves the image at Rotate0.
                    if (angleToRotationMap.ContainsKey(rotateAngle))
                    {
                        rotation = angleToRotationMap[rotateAngle];
                    }
                    log.Debug(string.Format("{0}() execute success, pic.w:[{1}], pic.h:[{2}], pic.rotateAngle:[{3}], map image rotation = [{4}]", new object[]
                    {
                        "CreateVideoPic",
                        width,
                        height,
                        rotateAngle,
                        rotation
                    }));
                    BitmapImage bitmapImage = new BitmapImage();
                    using (MemoryStream memoryStream = new MemoryStream(array))
                    {
                        bitmapImage.BeginInit();
                        // OnLoad makes EndInit decode the whole image, so the MemoryStream can be
                        // disposed when the using block ends.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.StreamSource = memoryStream;
                        bitmapImage.Rotation = rotation;
                        bitmapImage.EndInit();
                    }
                    // DisposeVideoPic is called only after the managed copy has been decoded, so
                    // the native stream is not read after that call.
                    CommSynergy.DisposeVideoPic();
                    result = bitmapImage;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a snapshot of this window. It prefers the hardware-decoded frame and otherwise
        /// uses the GDI capture of the whole window converted to a BitmapSource. The window must
        /// already have an HwndSource for the cast to succeed, and any exception produces null.
        /// </summary>
        public BitmapSource GetCap()
        {
            IntPtr handle = ((HwndSource)PresentationSource.FromVisual(this)).Handle;
            Bitmap windowCapture = this.GetWindowCapture(handle);
            BitmapSource result;
            try
            {
                // The GDI conversion runs before the decode attempt, so both captures happen on
                // every call, even when the decoded frame is the one returned.
                BitmapSource mapSource = this.GetMapSource(windowCapture);
                BitmapSource videoPicWhenHardDecode = this.GetVideoPicWhenHardDecode();
                if (videoPicWhenHardDecode == null)
                {
                    result = mapSource;
                }
                else
                {
                    result = videoPicWhenHardDecode;
                }
            }
            catch (Exception exception)
            {
                log.Debug("GetCap() error, exception:", exception);
                result = null;
            }
            finally
            {
                // The GDI bitmap is disposed whichever result is returned, because the
                // BitmapSource holds its own copy of the pixels. A null capture makes Dispose
                // throw, and the inner catch absorbs it.
                try
                {
                    Bitmap bitmap = windowCapture;
                    bitmap.Dispose();
                    windowCapture = null;
                    bitmap = null;
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Captures the window, frame included, through GDI. A compatible bitmap sized from
        /// GetWindowRect is selected into a memory DC, PrintWindow fills it with flags 0, and
        /// FromHbitmap copies it into a managed Bitmap. The three GDI handles are released in
        /// finally whether or not capture succeeded, and an exception returns null.
        /// </summary>
        public Bitmap GetWindowCapture(IntPtr hWnd)
        {
            IntPtr intPtr = IntPtr.Zero;
            IntPtr intPtr2 = IntPtr.Zero;
            IntPtr intPtr3 = IntPtr.Zero;
            Bitmap result;
            try
            {
                intPtr = SubPortraitWindow.GetWindowDC(hWnd);
                RECT rect = default(RECT);
                SubPortraitWindow.GetWindowRect(hWnd, ref rect);
                int num = rect.right - rect.left;
                int num2 = rect.bottom - rect.top;
                intPtr3 = SubPortraitWindow.CreateCompatibleBitmap(intPtr, num, num2);
                intPtr2 = SubPortraitWindow.CreateCompatibleDC(intPtr);
                SubPortraitWindow.SelectObject(intPtr2, intPtr3);
                SubPortraitWindow.PrintWindow(hWnd, intPtr2, 0U);
                result = System.Drawing.Image.FromHbitmap(intPtr3);
            }
            catch (Exception)
            {
                result = null;
            }
            finally
            {
                SubPortraitWindow.ReleaseWindowDC(hWnd, intPtr);
                SubPortraitWindow.DeleteDC(intPtr2);
                SubPortraitWindow.DeleteObject(intPtr3);
            }
            return result;
        }


        /// <summary>
        /// ReleaseDC is imported under the name ReleaseWindowDC and pairs with the GetWindowDC call
        /// in GetWindowCapture.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern int ReleaseWindowDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// Converts a GDI+ Bitmap to a WPF BitmapSource through a temporary HBITMAP. The HBITMAP is
        /// deleted afterwards because GetHbitmap leaves the caller responsible for freeing it.
        /// </summary>
        public BitmapSource GetMapSource(Bitmap pic)
        {
            IntPtr hbitmap = pic.GetHbitmap();
            BitmapSource result = Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            SubPortraitWindow.DeleteObject(hbitmap);
            return result;
        }

        /// <summary>
        /// Encodes the image with an encoder chosen from the file extension and writes it,
        /// replacing any existing file. Exceptions while writing are caught and ignored.
        /// </summary>
        private void SaveImageToFile(BitmapSource image, string filePath)
        {
            BitmapEncoder bitmapEncoder = this.GetBitmapEncoder(filePath);
            bitmapEncoder.Frames.Add(BitmapFrame.Create(image));
            try
            {
                using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    bitmapEncoder.Save(fileStream);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only a .png extension, matched after ToLower so case does not matter, gets the PNG
        /// encoder. Any other extension, including none, gets JPEG.
        /// </summary>
        private BitmapEncoder GetBitmapEncoder(string filePath)
        {
            string text = Path.GetExtension(filePath).ToLower();
            if (text.Equals(".png"))
            {
                return new PngBitmapEncoder();
            }
            return new JpegBitmapEncoder();
        }

        /// <summary>
        /// Subscribes ten handlers on the default messenger, each with this window as recipient, so
        /// Messenger.Default.Unregister(this) removes all of them at once.
        /// </summary>
        private void RegisterReBackMessage()
        {
            Messenger.Default.Register<AutoReStartShowBroMessage>(this, new Action<AutoReStartShowBroMessage>(this.ShowStartBroUIAct));
            Messenger.Default.Register<AutoReConnectTimeoutMessage>(this, new Action<AutoReConnectTimeoutMessage>(this.ShowReconnectFailAct));
            Messenger.Default.Register<AutoReConnectCancelMessage>(this, new Action<AutoReConnectCancelMessage>(this.AutoConnectCancelAct));
            Messenger.Default.Register<ConnectOKEndM17Message>(this, new Action<ConnectOKEndM17Message>(this.ConnectOkM17EndAct));
            Messenger.Default.Register<HideCastMessage>(this, new Action<HideCastMessage>(this.HideCastAct));
            Messenger.Default.Register<CancelBleConnectMessage>(this, new Action<CancelBleConnectMessage>(this.CancelBleAct));
            Messenger.Default.Register<DragEnterEscCancelMessage>(this, new Action<DragEnterEscCancelMessage>(this.DragEscCancelAct));
            Messenger.Default.Register<ResetAutohideMessage>(this, new Action<ResetAutohideMessage>(this.ResetAutoHideAct));
            Messenger.Default.Register<ShowFileTransferMaskMessage>(this, new Action<ShowFileTransferMaskMessage>(this.ShowMaskAct));
            Messenger.Default.Register<NewDisplayIdComingMessage>(this, new Action<NewDisplayIdComingMessage>(this.NewDisplayIdComingAct));
        }

        /// <summary>
        /// Finds the DisplayIds entry whose port matches this window and adopts its displayId. If
        /// the list is null or has no match, the previous CurrentDisplayId stays. The id is then
        /// copied to CurrentObj, with failures ignored. InputMethodAct filters IME messages on
        /// CurrentDisplayId.
        /// </summary>
        private void NewDisplayIdComingAct(NewDisplayIdComingMessage obj)
        {
            if (ConstDefine.DisplayIds != null)
            {
                DisplayInfo displayInfo = ConstDefine.DisplayIds.Where((DisplayInfo s) => s.port == this.port).FirstOrDefault<DisplayInfo>();
                if (displayInfo != null)
                {
                    this.CurrentDisplayId = displayInfo.displayId;
                }
            }
            try
            {
                this.CurrentObj.DisplayId = this.CurrentDisplayId;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows MaskGrid when the message asks for the mask and collapses it otherwise.
        /// </summary>
        private void ShowMaskAct(ShowFileTransferMaskMessage obj)
        {
            if (obj.ShowMask)
            {
                this.MaskGrid.Visibility = Visibility.Visible;
                return;
            }
            this.MaskGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// On the dispatcher, stops auto-hide and resets the hidden state, then activates the
        /// window and restores it if minimised. Auto-hide is armed again last, so the window is
        /// fully shown before the hide logic restarts.
        /// </summary>
        private void ResetAutoHideAct(ResetAutohideMessage obj)
        {
            base.Dispatcher.BeginInvoke(new Action(delegate
            {
                this.StopAutoHide();
                this.ResetHide();
                base.Activate();
                if (base.WindowState == WindowState.Minimized)
                {
                    base.WindowState = WindowState.Normal;
                }
                this.SetAutoHide();
            }), new object[0]);
        }
    }
}
