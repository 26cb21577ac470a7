/*
 * Shows a banner window for one phone notification (IcdfNotificationCRedef). On Loaded it asks the
 * base class whether it may show, and closes at once if not. Otherwise it announces itself to
 * other banners, registers for close messages, records its level and tick in ConstDefine, and
 * shows through NoticeManager. A background loop then closes the banner every 5 seconds unless the
 * pointer is over it. Mouse handlers on the content border tell a click apart from a horizontal
 * drag using the base's SetDownEventTag/IsDownKey tag. A click runs DoubleClick, which reports the
 * notification as read and starts casting or mirroring. A drag of 200 units or more closes the
 * banner. CloseDefaultPopMessage and the "CloseNoticeMsg" token close the banner from elsewhere.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.CommManager;
using Slogan.Dll;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Slogan.Entity.newUIMessage;
using System.Diagnostics;
using System.Windows.Controls;
using Win32ControlInWpfWindow;
using Google.Protobuf.WellKnownTypes;
using Slogan.Model;

namespace Slogan.View.PopWindows
{
    /// <summary>
    /// PopPhoneMessageBox.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class PopPhoneMessageBox : BaseWindow
    {
        /// <summary>
        /// User32 imports used in Loaded to read and rewrite a style value of this window's handle.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern void SetWindowLong(IntPtr handle, int oldStyle, uint newStyle);
        [DllImport("User32.dll")]
        public static extern uint GetWindowLong(IntPtr handle, int oldStyle);
        /// <summary>
        /// The notification being displayed; set by InitVew before loading, and its setter raises
        /// change notification so bindings pick it up.
        /// </summary>
        private IcdfNotificationCRedef _icdf;

        public IcdfNotificationCRedef icdf
        {
            get => _icdf;
            set { _icdf = value; NotifyPropertyChanged("icdf"); }
        }

        private ILog log = LogManager.GetLogger(typeof(PopPhoneMessageBox));
        /// <summary>
        /// Set true by any mouse move over the content and false on leave; the auto-close loop
        /// reads it from a pool thread to keep a hovered banner open.
        /// </summary>
        public bool isFouse = false;
        /// <summary>
        /// Stays null until Loaded assigns it, so a CloseDefaultPopMessage arriving before then is
        /// ignored.
        /// </summary>
        public PopPhoneMessageBox self;

        /// <summary>
        /// ThisLevel is later copied to ConstDefine.CurrentLevel. ReportS012 runs for every
        /// constructed banner, including ones Loaded rejects.
        /// </summary>
        public PopPhoneMessageBox(IcdfNotificationCRedef icd)
        {
            InitializeComponent();
            this.ThisLevel = NotifyLevel.NORMAL;
            InitVew(icd);
            log.Debug("开始横幅通知：" + icdf?.ToString());
            this.Loaded += NotificationWindow_Loaded;
            this.Closed += NotifyWindow_Closed;
            DataReportHelper.ReportS012();
        }

        private void InitVew(IcdfNotificationCRedef icd)
        {
            this.icdf = icd;
            // Registered in the constructor, so this banner receives close broadcasts, including
            // the one its own click or close button sends.
            Messenger.Default.Register<Slogan.Entity.Message.CloseDefaultPopMessage>(this, CloseDefaultMessage);
        }

        private void CloseDefaultMessage(Slogan.Entity.Message.CloseDefaultPopMessage obj)
        {
            if (self != null)
            {
                // The close is handed to NoticeManager, which receives self.Close as a callback.
                NoticeManager.Instance.DirectCloseNotice(this, () =>
                {
                    self.Close();
                });
            }
        }

        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A rejected banner sets the base's CloseDirect flag and closes before any message
            // registration, tick recording or display.
            if (!CanbeShowThisNotify())
            {
                CloseDirect = true;
                log.Info("PopPhoneMessageBox.NotificationWindow_Loaded:CanNotShowThisNotify");
                this.Close();
                return;
            }

            // Sent before this window registers for the same message, so only banners that are
            // already open receive the announcement.
            Messenger.Default.Send(new Slogan.Entity.Message.NewNotifyWillShowMessage());
            Messenger.Default.Register<Slogan.Entity.Message.NewNotifyWillShowMessage>(this, WillShowNewMessageAct);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<String>(this, "CloseNoticeMsg", CloseWindow);
            ConstDefine.CurrentLevel = this.ThisLevel;
            // The same tick value is stored in this window and in ConstDefine.NotifyTicker, so the
            // global value always refers to the newest shown banner.
            CurrentTicker = DateTime.Now.Ticks;
            ConstDefine.NotifyTicker = CurrentTicker;
            // The handle exists by Loaded. GetWindowLong reads the value at index -20, bit 0x80 is
            // ORed in, and the result is written back.
            IntPtr vHandle = new WindowInteropHelper(this).Handle;
            SetWindowLong(vHandle, -20, (uint)(GetWindowLong(vHandle, -20) | 0x80));

            try
            {
                log.Debug("横幅通知时sender：" + sender?.ToString());
                self = this;
                log.Debug("横幅通知时self：" + self?.ToString());
                if (self != null)
                {
                    NoticeManager.Instance.DirectShowNotice(this);
                    // showPop is captured by both the Closed handler and the loop, so closing by
                    // any other route stops the polling. Example: with no hover the banner closes
                    // about 5 s after display. If the pointer moved over it, isFouse stays true
                    // and the loop keeps sleeping in 5 s steps until a mouse leave clears it.
                    bool showPop = true;
                    this.Closed += (s, args) => showPop = false;
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        while (showPop)
                        {
                            Thread.Sleep(5000);
                            if (!isFouse)
                            {
                                NoticeManager.Instance.DirectCloseNotice(this, () =>
                                {
                                    self.Close();
                                });
                                showPop = false;
                            }
                        }
                    });
                }
                else
                {
                    log.Debug("横幅通知self is null");
                }
            }
            catch (Exception tt)
            {
                log.Error("横幅通知时：" + tt.ToString());
            }
        }

        public void CloseWindow(String key)
        {
            try
            {
                // Only these two keys close this banner; any other key on the token is ignored.
                // The close is marshalled through Dispatcher.Invoke so senders on other threads
                // are handled.
                if (key != "Notice_All" && key != "Notice_IcdfNotification")
                {
                    return;
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Close();
                }));
            }
            catch (Exception e)
            {
                log.Debug("Notice_IcdfNotification.CloseWindow:" + e.Message);
            }
        }

        private void DoubleClick()
        {
            // Runs on a pool task and talks to the UI only through Messenger. It first reports the
            // notification key as clicked. In the QR or OAFPairType 0 branch, an empty Wifiip
            // skips casting and closing, but S013 is still reported.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    StringValue sv = new StringValue();
                    sv.Value = icdf.key;
                    LoadDll.GetInstance().ReadNotificationClicked(sv);
                    if (ConstDefine.ConnectByQR || ConstDefine.OAFPairType == 0)
                    {
                        Global.Strpeerip = ConstDefine.CurrentDeviceInfo.Wifiip;
                        if (!string.IsNullOrEmpty(Global.Strpeerip))
                        {
                            if (!ConstDefine.IsFocusedWindow)
                            {
                                Messenger.Default.Send(new Slogan.Entity.Message.CastMessages());
                            }

                            Messenger.Default.Send(new Slogan.Entity.Message.CloseDefaultPopMessage());
                        }
                    }
                    else
                    {
                        Messenger.Default.Send(new Slogan.Entity.Message.CloseDefaultPopMessage());
                        if (!WifiHelper.WifiIsOn() && ConfigDataInfoHelper.GetTurnOnPcWLAN_NeedNotify())
                        {
                            Slogan.Entity.Message.ShowNoticeMsg msg = new Slogan.Entity.Message.ShowNoticeMsg("PcKaiWLAN");
                            msg.NoticeParam = "Wait_Notice_Kai_Wlan";
                            // The WLAN prompt is sent from the Wait callback, and msg.NoticeResult
                            // is read after GetState returns. Anything other than true, including
                            // null, ends the task without mirroring and without the S013 report.
                            WaitManager.Instance.Wait("Wait_Notice_Kai_Wlan", -1, () =>
                            {
                                Messenger.Default.Send(msg, "ShowNoticeMsg");
                            });
                            WaitManager.Instance.GetState("Wait_Notice_Kai_Wlan");
                            if (msg.NoticeResult == true)//有可能是被 点关闭 关掉弹框。。。
                            {
                                WifiHelper.ChangeStatus(true);
                                // Polls up to 50 times at 100 ms, about 5 s, for
                                // WifiDirectIsCreated; mirroring still proceeds if it never
                                // becomes true.
                                int num = 0;
                                while (!WifiHelper.WifiDirectIsCreated() && num < 50)
                                {
                                    num++;
                                    Thread.Sleep(100);
                                }
                            }
                            else
                            {
                                log.Debug("Notice_IcdfNotification.DoubleClick:WLAN not turn on");
                                return;
                            }
                        }

                        Messenger.Default.Send(new Slogan.Entity.Message.ResetAutohideMessage());
                        // A null payload on this token does not trigger
                        // ConnectionBreakUserCtrl.ReConnect, which acts only on the
                        // "OneSpacePcStartMirror" string.
                        Messenger.Default.Send<object>(null, "StartMirror_131");
                    }

                    DataReportHelper.ReportS013();
                }
                catch (Exception tt)
                {
                    log.Debug("PopPhoneMessageBox.DoubleClick:" + tt.Message);
                }
            });
        }

        private void grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The down tag is set first, so a release with no move or leave in between counts as a
            // click.
            SetDownEventTag(sender, true);
            try
            {
                Border grid = sender as Border;
                // If sender is not a Border with a Tag, this throws and the empty catch skips both
                // the click message and the drag start.
                string key = grid.Tag.ToString();
                Slogan.Entity.Message.ClickPopMessage cm = new Slogan.Entity.Message.ClickPopMessage();
                cm.key = key;
                Messenger.Default.Send<Slogan.Entity.Message.ClickPopMessage>(cm);
                isGragging = true;
                UIElement element = sender as UIElement;
                // Stores the pointer X minus the current offset so later moves continue smoothly.
                // Example: pointer 400 with offset 0 gives start 400; moving to 650 gives offset
                // 250.
                Point pp = e.GetPosition(this.Parent as UIElement);
                double px = pp.X;
                TranslateTransform transform = element.RenderTransform as TranslateTransform;
                this.startPosition.X = px - transform.X;
                element.CaptureMouse();
            }
            catch (Exception)
            {

            }
        }

        private void grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender))
            {
                DoubleClick();
            }
            else
            {
                try
                {
                    UIElement element = sender as UIElement;
                    if (isGragging && element != null)
                    {
                        Point pp = e.GetPosition(this.Parent as UIElement);
                        TranslateTransform transform = element.RenderTransform as TranslateTransform;
                        transform.X = pp.X - this.startPosition.X;
                        // On release, offsets strictly between -200 and 200 snap back to 0, and
                        // any offset of 200 or more either way closes the banner. For example, 150
                        // snaps back and -250 closes.
                        if (transform.X < 200 && transform.X > 0)
                        {
                            transform.X = 0;
                        }
                        else if (transform.X < 0 && transform.X > -200)
                        {
                            transform.X = 0;
                        }
                        else
                        {
                            if (transform.X != 0)
                                this.Close();
                        }
                    }
                    // Dragging state is reset on every non-click release; if element is null the
                    // capture release throws and is swallowed.
                    isGragging = false;
                    element.ReleaseMouseCapture();
                }
                catch (Exception)
                {
                }
            }
        }

        private void grid_MouseMove(object sender, MouseEventArgs e)
        {
            // Any movement clears the down tag, so a drag's release is not treated as a click. It
            // also marks the banner hovered for the auto-close loop.
            SetDownEventTag(sender, false);
            try
            {
                isFouse = true;
                UIElement element = sender as UIElement;
                if (isGragging && element != null)
                {
                    Point pp = e.GetPosition(this.Parent as UIElement);
                    TranslateTransform transform = element.RenderTransform as TranslateTransform;
                    transform.X = pp.X - this.startPosition.X;
                }
            }
            catch (Exception)
            {
            }
        }

        private bool isGragging;
        private Point startPosition;

        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clears both the local and the global focus flags, letting the 5 s loop close the
            // banner on its next wake.
            isFouse = false;
            ConstDefine.NotifyFocused = false;
            StopCounter();
        }

        private void PopMessageClose(object sender, MouseButtonEventArgs e)
        {
            // Broadcasts the close to every registered banner that has self set, not only this
            // one, and marks the event handled so it stops routing to parent elements.
            Messenger.Default.Send(new Slogan.Entity.Message.CloseDefaultPopMessage());
            e.Handled = true;
        }

        private void PhoneMessage_MouseEnter(object sender, MouseEventArgs e)
        {
            // Sets the global focus flag and starts the base counter; the mouse leave handler
            // reverses both.
            ConstDefine.NotifyFocused = true;
            StartCounter();
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the border clears the down tag, so pressing, leaving and releasing is not
            // taken as a click.
            SetDownEventTag(sender, false);
        }

        /// <summary>
        /// When the base's storyboard ends, the window closes; any exception from Close is
        /// swallowed.
        /// </summary>
        protected override void NotifyStoryEnd(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
