/*
 * Two WPF banner popups for phone calls. MessagePopBoxMultiPartyCall shows a multi-party call with
 * a running duration: a 100 ms timer redraws the elapsed time since the call's creatTime, and a
 * GetCurrrentCallTimeMessage can reload that start time. CloseMultCallMessage slides the window
 * out and closes it. MessagePopBoxPhoneErrMsg shows a call error with the caller's name, but only
 * while the call is ringing. Both raise the shared notify level on load, hand themselves to
 * NoticeManager, and on close reset the static ConstDefine and PhoneInfoMessages state.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using NAudio.Wave;
using Slogan.Entity.Message;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Timers;

namespace Slogan.View.ViewControl
{
    [SetCornerForWindow("bdRoot", "16", IsEnabledCorner = false)]     // 使用自定义界面样式实现类

    public partial class MessagePopBoxMultiPartyCall : BaseWindow
    {
        private System.Timers.Timer timer;                                 // 定时器
        /// <summary>
        /// Call start time that the timer measures from; written by BrushTime under locker and read
        /// by Timer_Elapsed on the UI thread.
        /// </summary>
        private DateTime dt;                                               // 时间变量
        private PhoneCallMessageV2 _phone;                         // 电话消息
        public double TopForm { get; set; }                                // 距离最上面方向变量
        public PhoneCallMessageV2 Phone                     // 可读写的电话消息
        {
            get { return _phone; }
            set
            {
                _phone = value;
                NotifyPropertyChanged("Phone");
            }
        }
        private string iKnowText;
        public string IKnowText
        {
            get { return iKnowText; }
            set
            {
                iKnowText = value;
                NotifyPropertyChanged("IKnowText");
            }
        }
        private FontWeight textFontWeight;
        public FontWeight TextFontWeight
        {
            get { return textFontWeight; }
            set
            {
                textFontWeight = value;
                NotifyPropertyChanged("TextFontWeight");
            }
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(MessagePopBox));
        /// <summary>
        /// Instance most recently loaded; set in the Loaded handler and cleared in Closed.
        /// </summary>
        public static MessagePopBoxMultiPartyCall self;
        /// <summary>
        /// Static and public, so it keeps whatever value was last assigned to it; CloseAct uses it
        /// as the right edge for the slide animation.
        /// </summary>
        public static double right = 0.0;

        /// <summary>
        /// Participant count passed to the constructor and formatted into NumberText when the
        /// window loads.
        /// </summary>
        int MulitNumber = 0;
        private object locker = new object();

        public MessagePopBoxMultiPartyCall(int number)
        {
            InitializeComponent();                    // 开始初始化窗口
            tb_time.Text = "00:00:00";                 // 设置tb_time的初始文本为“00:00:00”
            // Stamps the current call's creatTime with now before BrushTime copies it into dt, so
            // the displayed duration starts at about zero when the popup is created.
            ConstDefine.GetCurrentCall().creatTime = DateTime.Now;
            // Called directly with a null message; the same method is also the
            // GetCurrrentCallTimeMessage handler registered in the Loaded handler.
            BrushTime(null);
            timer = new System.Timers.Timer();         // 创建定时器
            // Ticks every 100 ms, so a new second reaches tb_time within a tenth of a second.
            timer.Interval = 100;                      // 设置定时器定时触发时间间隔
            timer.Elapsed += Timer_Elapsed;            // 添加方法，与定时器的事件处理程序关联
            timer.Start();                             // 开启定时
            Phone = ConstDefine.GetCurrentCall();

            MulitNumber = number;

            ThisLevel = NotifyLevel.PHONECALL;         // 通知等级为：PHONECALL
            //消息注册 关闭多方通话弹窗。
            Messenger.Default.Register<CloseMultCallMessage>(this, CloseAct);
            this.Loaded += NotificationWindow_Loaded;  // 向加载事件注入NotificationWindow_Loaded方法
            Closed += MessagePopBox_Closed;            // 向关闭事件注入函数
        }
        /// <summary>
        /// Reloads dt and the photo from ConstDefine.GetCurrentCall(). The lock serializes calls
        /// from the constructor and from messenger senders on other threads. The work is marshalled
        /// to the UI thread. Any exception, including one thrown inside the dispatched delegate, is
        /// swallowed.
        /// </summary>
        public void BrushTime(GetCurrrentCallTimeMessage obj)
        {
            try
            {
                lock (locker)
                {
                    if (ConstDefine.GetCurrentCall() != null)
                    {
                        this.Dispatcher.Invoke(() =>
                        {

                            dt = ConstDefine.GetCurrentCall().creatTime;
                            Phone.PhotoImage = ConstDefine.GetCurrentCall().PhotoImage;
                        });

                    }
                }
            }
            catch
            {

            }
        }
        private void CloseAct(CloseMultCallMessage obj)
        {
            // Messenger handlers may run off the UI thread; the animation and Close must run on
            // the dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    DoubleAnimation animation = new DoubleAnimation();
                    animation.Duration = new Duration(TimeSpan.FromMilliseconds(50));
                    animation.Completed += (s, a) =>
                    {
                        Close();
                    };
                    // Animates Left from right minus the window width to right. For example, with
                    // right = 1920 and ActualWidth = 360, Left moves from 1560 to 1920 over 50 ms.
                    // Close runs only when the animation completes.
                    animation.From = right - this.ActualWidth;
                    animation.To = right;

                    BeginAnimation(Window.LeftProperty, animation);
                    PhoneInfoMessages.phoneCallErrMsg = null;
                }
                catch
                {

                }

            });
        }
        /// <summary>
        /// 定时器的处理程序触发过程，每隔100ms触发一次，控制tb_time的字符串显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //无论什么情况 先改变文本内容
            this.Dispatcher.Invoke(() =>
            {
                // Runs on a thread-pool thread; Dispatcher.Invoke blocks it until tb_time is
                // updated on the UI thread.
                DateTime dt1 = DateTime.Now;                       // 现在的时间，会实时更新，因为这是定时器，定时触发
                tb_time.Text = DateDiff(dt, dt1);                  // 通话开始至今的时间差
            });
        }

        // 返回的字符串为通话时长，不足一小时时为“mm:ss”格式
        private string DateDiff(DateTime DateTime1, DateTime DateTime2)
        {
            TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
            TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
            // Duration() makes the span non-negative, so the argument order does not matter.
            TimeSpan ts = ts1.Subtract(ts2).Duration();

            string dateDiff = "";

            // Example: start at 10:00:00 and now 11:02:05 gives "01:02:05". Now 10:05:07 gives
            // "05:07", and 10:00:09 gives "00:09". Only the Hours component (0–23) is tested, not
            // total hours.
            if (ts.Hours > 0)
            {
                dateDiff = String.Format("{0:00}", ts.Hours) + ":" + String.Format("{0:00}", ts.Minutes) + ":" + String.Format("{0:00}", ts.Seconds);

            }
            else if (ts.Hours == 0 && ts.Minutes > 0)
            {
                dateDiff = String.Format("{0:00}", ts.Minutes) + ":" + String.Format("{0:00}", ts.Seconds);
            }
            else if (ts.Hours == 0 && ts.Minutes == 0)
            {
                dateDiff = "00:" + String.Format("{0:00}", ts.Seconds);
            }

            return dateDiff;
        }

        /// <summary>
        /// Unhooks, stops and disposes the timer so no tick touches tb_time after close. It then
        /// resets the shared notify state and removes every Messenger registration this window
        /// made.
        /// </summary>
        private void MessagePopBox_Closed(object sender, EventArgs e)
        {
            if (timer != null)
            {
                timer.Elapsed -= Timer_Elapsed;
                timer.Stop();
                timer.Dispose();
            }
            self = null;
            ConstDefine.NotifyFocused = false;
            ConstDefine.CurrentLevel = NotifyLevel.NONE;
            PhoneInfoMessages.phoneCallErrMsg = null;
            Messenger.Default.Unregister(this);
        }

        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!CanbeShowThisNotify())
            {
                // CloseDirect is set before Close and the method returns early, so a suppressed
                // popup never broadcasts, registers handlers or changes the notify level.
                CloseDirect = true;
                Close();
                return;
            }
            // Broadcasts before registering its own NewNotifyWillShowMessage handler, so this
            // window does not receive its own announcement.
            Messenger.Default.Send(new NewNotifyWillShowMessage());
            Messenger.Default.Register<NewNotifyWillShowMessage>(this, WillShowNewMessageAct);
            Messenger.Default.Register<GetCurrrentCallTimeMessage>(this, BrushTime);
            ConstDefine.CurrentLevel = ThisLevel;
            tb_Contact.Text = Commonlib.LANBETECMethod.GetLanguageText("OS130NEWSTRING_0021");
            IKnowText = Commonlib.LANBETECMethod.GetLanguageText("OS130NEWSTRING_0045");
            NumberText.Text = string.Format(Commonlib.LANBETECMethod.GetLanguageText("OS130NEWSTRING_0022"), MulitNumber);
            TextFontWeight = FontWeight.FromOpenTypeWeight(400);
            // The window's tick is copied into ConstDefine.NotifyTicker, marking it as the latest
            // notification.
            CurrentTicker = DateTime.Now.Ticks;
            ConstDefine.NotifyTicker = CurrentTicker;
            self = this;
            try
            {
                if (self != null)
                {
                    NoticeManager.Instance.DirectShowNotice(this, null );
                }
                else
                {
                    log.Info("横幅通知self is null");
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Hands the close to NoticeManager with a callback that closes the window. It clears
        /// phoneCallErrMsg, and any exception is swallowed.
        /// </summary>
        private void ClosePhone_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        NoticeManager.Instance.DirectCloseNotice(this, () => { this.Close(); });
                        PhoneInfoMessages.phoneCallErrMsg = null;
                    }
                    catch
                    {

                    }

                });
            }
            catch (Exception) { }

        }
        /// <summary>
        /// Down sets the press tag and leaving clears it, so the up handler acts only when the
        /// press began on this element and the pointer did not leave it.
        /// </summary>
        private void IKnow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }
        private void IKnow_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }
        private void IKnow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsDownKey(sender))
                return;
            try
            {
                // Broadcasts CastMessages and does not close this window itself.
                Messenger.Default.Send(new CastMessages());//首先关闭内容
            }
            catch { }
        }
    }


    [SetCornerForWindow("bdRoot", "16", IsEnabledCorner = false)]     // 使用自定义界面样式实现类
    public partial class MessagePopBoxPhoneErrMsg : BaseWindow
    {

        /// <summary>
        /// The error details displayed by the popup, supplied by the constructor and bound through
        /// Phone.
        /// </summary>
        private PhoneCallErrMsg _phone;                         // 电话消息

        public PhoneCallErrMsg Phone                     // 可读写的电话消息
        {
            get { return _phone; }
            set
            {
                _phone = value;
                NotifyPropertyChanged("Phone");
            }
        }
        private FontWeight textFontWeight;
        public FontWeight TextFontWeight
        {
            get { return textFontWeight; }
            set
            {
                textFontWeight = value;
                NotifyPropertyChanged("TextFontWeight");
            }
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(MessagePopBox));
        public static MessagePopBoxPhoneErrMsg self;
        /// <summary>
        /// Static like the multi-party class's field, but a separate value; the Loaded handler sets
        /// it to the work-area width just before showing.
        /// </summary>
        public static double right = 0.0;

        public MessagePopBoxPhoneErrMsg(PhoneCallErrMsg phoneInfo)
        {
            InitializeComponent();                    // 开始初始化窗口
            Phone = phoneInfo;
            ThisLevel = NotifyLevel.PHONECALL;         // 通知等级为：PHONECALL
            this.Loaded += NotificationWindow_Loaded;  // 向加载事件注入NotificationWindow_Loaded方法
            Closed += MessagePopBox_Closed;            // 向关闭事件注入函数
        }

        /// <summary>
        /// This window has no timer or Messenger registrations, so closing only resets the shared
        /// static state.
        /// </summary>
        private void MessagePopBox_Closed(object sender, EventArgs e)
        {
            self = null;
            ConstDefine.NotifyFocused = false;
            ConstDefine.CurrentLevel = NotifyLevel.NONE;
            PhoneInfoMessages.phoneCallErrMsg = null;
        }

        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!CanbeShowThisNotify())
            {
                CloseDirect = true;
                Close();
                return;
            }
            Messenger.Default.Send(new NewNotifyWillShowMessage());
            ConstDefine.CurrentLevel = ThisLevel;
            // Falls back from display name to number, then to a localized text. For example, an
            // empty CallerDisplayName with Number "1001" shows "1001"; if both are empty, the
            // language text is shown.
            var name = string.IsNullOrEmpty(Phone.CallerDisplayName) ? Phone.Number : Phone.CallerDisplayName;
            if (string.IsNullOrEmpty(name))
            {
                name = Commonlib.LANBETECMethod.GetLanguageText("OS130NEWSTRING_0005");
            }
            tb_Contact.Text = name;
            TextFontWeight = FontWeight.FromOpenTypeWeight(400);
            CurrentTicker = DateTime.Now.Ticks;
            ConstDefine.NotifyTicker = CurrentTicker;
            self = this;
            // The banner is handed to NoticeManager only while the call state is RINGING;
            // otherwise a log line is written, and the notify level and NotifyTicker set above
            // stay in place.
            if (self != null && Phone?.CallState == PhoneState.RINGING)
            {

                right = SystemParameters.WorkArea.Width;

                NoticeManager.Instance.DirectShowNotice(this, null );

            }
            else
            {
                log.Info("横幅通知self is null");
            }

        }
        private void ClosePhone_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    // The callback closes this window. phoneCallErrMsg is
                    // cleared here as well as in Closed.
                    NoticeManager.Instance.DirectCloseNotice(this, () => { this.Close(); });
                    PhoneInfoMessages.phoneCallErrMsg = null;
                });
            }
            catch (Exception) { }
        }
        private void IKnow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }
        private void IKnow_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }
        private void IKnow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsDownKey(sender))
                return;
            // Releasing the button runs the same close path as the close control.
            ClosePhone_Click(sender, e);
        }
    }
}
