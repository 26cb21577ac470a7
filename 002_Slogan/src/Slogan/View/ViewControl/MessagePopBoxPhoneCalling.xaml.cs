/*
 * Shows a phone-call banner that tracks the current call, displays how long it has run, and lets
 * the user end it, switch audio between computer and phone, or dismiss it. The constructor
 * subscribes to MvvmLight messages and starts a 100 ms timer. The Loaded handler fills the caller
 * name and captions, sets the static self, then calls UpdateFormInfo, which returns early while
 * self is null. UpdateFormInfo picks buttons and a status line from the shared
 * ConstDefine.PhoneCallingType, and a delayed background thread later swaps that status back to
 * the caller location. Each timer tick refreshes the duration and shows, hides or closes the
 * window by the current call count, using shared ConstDefine statics such as isEndPhone,
 * isSwitchBtnToast and isIgnore.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// MessagePopBoxPhoneCalling.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "16", IsEnabledCorner = false)]
    public partial class MessagePopBoxPhoneCalling : BaseWindow
    {
        /// <summary>
        /// Its Elapsed event runs on a thread-pool thread, so Timer_Elapsed marshals all work onto
        /// the dispatcher; CloseWindow stops it.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// Start time of the displayed call; tb_time shows the span from this to now. Timer_Elapsed
        /// replaces it when a different number becomes current; if the constructor lookup throws,
        /// it keeps the default DateTime.
        /// </summary>
        private DateTime dt;

        private PhoneCallMessageV2 _phone;

        private string endText;
        private string phoneCallText;
        private string pcCallText;
        private string iKnowText;
        private FontWeight textFontWeight;

        /// <summary>
        /// Set at the end of the Loaded setup and cleared on Closed; UpdateFormInfo does nothing
        /// while it is null, so messages before Loaded or after Closed are ignored.
        /// </summary>
        public static MessagePopBoxPhoneCalling self;
        
        public static double right;

        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(MessagePopBox));

        /// <summary>
        /// 正在中断显示横幅 不做显示信息里内容更新（数字紧急模式/正在恢复）
        /// </summary>
        private bool isInterrupt = false;

        /// <summary>
        /// Bound call data; the setter raises NotifyPropertyChanged so the XAML bindings refresh
        /// when Timer_Elapsed swaps in another current call.
        /// </summary>
        public PhoneCallMessageV2 Phone
        {
            get { return _phone; }
            set
            {
                _phone = value;
                NotifyPropertyChanged("Phone");
            }
        }

        /// <summary>
        /// These button captions are filled once in the Loaded handler from language keys and
        /// exposed through change notification for binding.
        /// </summary>
        public string EndText
        {
            get { return endText; }
            set 
            { 
                endText = value;
                NotifyPropertyChanged("EndText");
            }
        }

        public string PhoneCallText
        {
            get { return phoneCallText; }
            set 
            {
                phoneCallText = value;
                NotifyPropertyChanged("PhoneCallText");
            }
        }

        public string PCCallText
        {
            get { return pcCallText; }
            set
            {
                pcCallText = value;
                NotifyPropertyChanged("PCCallText");
            }
        }

        public string IKnowText
        {
            get { return iKnowText; }
            set
            {
                iKnowText = value;
                NotifyPropertyChanged("IKnowText");
            }
        }

        public FontWeight TextFontWeight
        {
            get { return textFontWeight; }
            set 
            {
                textFontWeight = value;
                NotifyPropertyChanged("TextFontWeight");
            }
        }

        public MessagePopBoxPhoneCalling(PhoneCallMessageV2 phoneInfo)
        {
            // Phone is assigned before InitializeComponent so the bindings created there already
            // see the call data.
            Phone = phoneInfo;

            InitializeComponent();
            // Only messages sent with the "UpdateWindow" token reach UpdateFormInfo, while
            // HideWindow subscribes without a token; both registrations are removed in CloseWindow
            // and on Closed.
            Messenger.Default.Register<PhoneCallingMessage>(this, "UpdateWindow", UpdateFormInfo);
            Messenger.Default.Register<HideCallingWindowMessage>(this, HideWindow);
            // While the shared ignore flag is set the window starts hidden, and Timer_Elapsed will
            // not re-show it until the flag is cleared.
            if (ConstDefine.isIgnore)
            {
                this.Visibility = Visibility.Hidden;
            }


                        try
            {
                // If there is no current call or the lookup throws, the empty catch leaves dt at
                // its default value.
                dt = ConstDefine.GetCurrentCall().creatTime;
            }
            catch { }
            
            DateTime now = System.DateTime.Now;
            // The duration is filled once here so the window has a value before the first timer
            // tick.
            tb_time.Text = DateDiff(dt, now);

            timer = new System.Timers.Timer();
            timer.Interval = 100;
            timer.Elapsed += Timer_Elapsed;
            timer.Start();

            // Claims the phone-call notification level; Loaded copies it into
            // ConstDefine.CurrentLevel, and Timer_Elapsed drops it to NONE while several calls
            // exist.
            ThisLevel = NotifyLevel.PHONECALL;
            this.Loaded += new RoutedEventHandler(NotificationWindow_Loaded);

            this.Closed += MessagePopBox_Closed;

            // Keeps Btn_End as wide as whichever switch button is visible whenever their sizes
            // change.
            PCCall.SizeChanged += Size_Changed;
            PhoneCall.SizeChanged += Size_Changed;
        }

        /// <summary>
        /// Redraws the buttons and status text for the current ConstDefine.PhoneCallingType. A null
        /// obj marks a local refresh from Loaded, the timer or PCCall_Click; a message from the
        /// "UpdateWindow" token selects a different status text for types 0 and 1. The work runs
        /// synchronously on the UI thread, and any exception is swallowed.
        /// </summary>
        private void UpdateFormInfo(PhoneCallingMessage obj)
        {
            this.Dispatcher.Invoke(new Action(() => {
                try
                {
                    if (self == null) return;

                    // Callers raise isEndPhone around a call to suppress the toast. Timer_Elapsed
                    // does this when re-showing the window, and EndPhone_Click leaves it raised
                    // after the user hangs up.
                    if (!ConstDefine.isEndPhone)
                    {
                        ShowToastAct();
                    }

                    // Without both a microphone and a player, neither switch button is offered.
                    // The status text shows for two seconds, and the location returns only if the
                    // type is still 0, the call has not ended and no interruption occurred.
                    if (!ConstDefine.SupportMic || !ConstDefine.SupportPlayer)
                    {
                        PCCall.Visibility = Visibility.Hidden;
                        PhoneCall.Visibility = Visibility.Hidden;
                        markInfo.Visibility = Visibility.Hidden;

                        inform.Text = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0070");
                        // A plain background thread does the sleeping so the UI thread is never
                        // blocked; it re-enters the dispatcher to touch controls.
                        Thread thread = new Thread(delegate () {
                            Thread.Sleep(2000);
                            this.Dispatcher.Invoke(delegate () {
                                if (ConstDefine.PhoneCallingType == 0
                                && !ConstDefine.isEndPhone
                                && !isInterrupt)
                                {
                                    inform.Text = Phone.location;
                                    markInfo.Visibility = Visibility.Visible;
                                }
                            });
                        });
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.IsBackground = true;
                        thread.Start();

                        return;
                    }

                    //呼叫中
                    if (ConstDefine.PhoneCallingType == 0)
                    {
                        PhoneCall.Visibility = Visibility.Hidden;
                        PCCall.Visibility = Visibility.Visible;
                        Iknow.Visibility = Visibility.Hidden;
                        Btn_End.Visibility = Visibility.Visible;
                        // The end button copies the visible switch button's width. Size_Changed
                        // corrects it later, because ActualWidth can still be 0 before layout has
                        // run.
                        Btn_End.Width = PCCall.ActualWidth;
                        markInfo.Visibility = Visibility.Hidden;

                        if (obj == null)
                        {
                            inform.Text = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0009");
                        }
                        else
                        {
                            inform.Text = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0034");

                        }

                        // After two seconds the transient text gives way to the location. This
                        // happens only if the type is still 0, isEndPhone is false and HideWindow
                        // has not interrupted; otherwise the text is left as is.
                        Thread thread = new Thread(delegate () {

                            Thread.Sleep(2000);

                            this.Dispatcher.Invoke(delegate () {
                                if (ConstDefine.PhoneCallingType == 0
                                && !ConstDefine.isEndPhone
                                && !isInterrupt)
                                {
                                    inform.Text = Phone.location;
                                    markInfo.Visibility = Visibility.Visible;
                                }
                            });
                        });
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.IsBackground = true;
                        thread.Start();

                    }
                    else if (ConstDefine.PhoneCallingType == 1)
                    {
                        PhoneCall.Visibility = Visibility.Visible;
                        PCCall.Visibility = Visibility.Hidden;
                        Iknow.Visibility = Visibility.Hidden;
                        Btn_End.Visibility = Visibility.Visible;
                        // Same width rule as type 0, but here the PhoneCall button is the visible
                        // one.
                        Btn_End.Width = PhoneCall.ActualWidth;

                        if (obj == null)
                        {
                            inform.Text = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0060");
                        }
                        else
                        {
                            inform.Text = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0033");
                        }

                        markInfo.Visibility = Visibility.Hidden;

                        // A local refresh (obj null) keeps its text for 3000 ms; a message-driven
                        // one keeps it for 2000 ms before the location is restored.
                        Thread thread = new Thread(delegate () {

                            if (obj == null)
                            {
                                Thread.Sleep(3000);
                            }
                            else
                            {
                                Thread.Sleep(2000);
                            }
                            
                            this.Dispatcher.Invoke(delegate () {
                                if (ConstDefine.PhoneCallingType == 1
                                && !ConstDefine.isEndPhone
                                && !isInterrupt)
                                {
                                    inform.Text = Phone.location;
                                    markInfo.Visibility = Visibility.Visible;
                                }
                            });
                        });
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.IsBackground = true;
                        thread.Start();

                    }
                    else if (ConstDefine.PhoneCallingType == 2)
                    {
                        PhoneCall.Visibility = Visibility.Hidden;
                        PCCall.Visibility = Visibility.Hidden;
                        Iknow.Visibility = Visibility.Hidden;
                        Btn_End.Visibility = Visibility.Visible;
                        // NaN lets WPF size the end button to its content, since no switch button
                        // is visible for type 2.
                        Btn_End.Width = double.NaN;

                        inform.Text = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0050");

                        markInfo.Visibility = Visibility.Hidden;

                        Thread thread = new Thread(delegate () {
                            Thread.Sleep(2000);
                            this.Dispatcher.Invoke(delegate () {
                                // The >= 2 test lets the location return even if the type moved to
                                // 3 or 4 during the wait; those types start no delayed restore of
                                // their own.
                                if (ConstDefine.PhoneCallingType >= 2
                                && !ConstDefine.isEndPhone
                                && !isInterrupt)
                                {
                                    inform.Text = Phone.location;
                                    markInfo.Visibility = Visibility.Visible;
                                }
                            });
                        });
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.IsBackground = true;
                        thread.Start();
                    }
                    //手表通话类型
                    else
                    {
                        // Any type other than 0, 1 or 2 shows only the Iknow button and no end
                        // button. Only 3 and 4 set a status text; any other value keeps the
                        // previous one.
                        PhoneCall.Visibility = Visibility.Hidden;
                        PCCall.Visibility = Visibility.Hidden;
                        Iknow.Visibility = Visibility.Visible;
                        Btn_End.Visibility = Visibility.Hidden;

                        if (ConstDefine.PhoneCallingType == 3)
                        {
                            inform.Text = LANBETECMethod.GetLanguageText("OS140_0101");

                        }
                        else if (ConstDefine.PhoneCallingType == 4)
                        {
                            inform.Text = LANBETECMethod.GetLanguageText("OS140_0102");

                        }
                    }
                }
                catch { }
            }));
            
        }

        /// <summary>
        /// Runs every 100 ms. Each tick refreshes the duration, then picks one case by
        /// GetCurrentCallSum(): one call while hidden re-shows and refreshes the window, more than
        /// one while visible hides it, and none closes it. Example: a second call arrives, the sum
        /// becomes 2, and the banner hides and drops to level NONE. When the sum falls back to 1,
        /// the next tick re-enables and re-shows it.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() => 
            {
                DateTime now = System.DateTime.Now;
                // While ignoring, neither the duration nor the interrupt flag is updated, so the
                // hidden banner keeps its old time.
                if (!ConstDefine.isIgnore)
                {
                    // Clearing isInterrupt on every tick means a HideWindow interruption lasts
                    // only until the next tick, unless isIgnore is set.
                    isInterrupt = false;
                    tb_time.Text = DateDiff(dt, now);
                }
                

                if (ConstDefine.GetCurrentCallSum() == 1 && this.Visibility == Visibility.Hidden
                    && !ConstDefine.isIgnore)
                {
                    isInterrupt = false;
                    ThisLevel = NotifyLevel.PHONECALL;
                    // Undoes the disabled, half-transparent state left by HideWindow or
                    // CloseWindow.
                    Btn_End.IsEnabled = PCCall.IsEnabled = PhoneCall.IsEnabled = Iknow.IsEnabled = true;
                    PCCall.Opacity = PhoneCall.Opacity = tb_time.Opacity = Btn_End.Opacity = 1;

                    PhoneCallMessageV2 phoneInfo = ConstDefine.GetCurrentCall();
                    // A different number means a different call, so the duration restarts from
                    // that call's creation time; the same number keeps the running duration.
                    if (phoneInfo != null && Phone.number != phoneInfo.number)
                    {
                        dt = phoneInfo.creatTime;

                    }
                    if (!this.Phone.Equals(phoneInfo) && phoneInfo != null)
                    {
                        this.Phone = phoneInfo;
                        this.Phone.PhotoImage = phoneInfo.PhotoImage;
                        this.Phone.CardTypeImg = phoneInfo.CardTypeImg;
                        this.Phone.markInfo = phoneInfo.markInfo;
                        this.inform.Text = phoneInfo.location;
                        // The caller name falls back to the number, then to a localized
                        // placeholder when both are empty, the same rule Loaded uses.
                        string s = string.IsNullOrEmpty(phoneInfo.callerDisplayName) ? phoneInfo.number : phoneInfo.callerDisplayName;
                        if (string.IsNullOrEmpty(s))
                        {
                            s = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0005");
                        }
                        this.tb_Contact.Text = s;
                    }
                    // isEndPhone is raised only around this refresh, so UpdateFormInfo redraws
                    // without sending a toast; it is lowered again right after.
                    ConstDefine.isEndPhone = true;


                    UpdateFormInfo(null);

                    ConstDefine.isEndPhone = false;

                    this.Visibility = Visibility.Visible;
                    // Broadcasts a CloseMultCallMessage to its subscribers once this single-call
                    // banner is shown again.
                    Messenger.Default.Send<CloseMultCallMessage>(new CloseMultCallMessage());
                }
                else if (ConstDefine.GetCurrentCallSum() > 1 && this.Visibility == Visibility.Visible)
                {
                    isInterrupt = false;
                    this.Visibility = Visibility.Hidden;
                    ThisLevel = NotifyLevel.NONE;
                }
                else if (ConstDefine.GetCurrentCallSum() < 1)
                {
                    // No call remains, so CloseWindow stops the timer and closes after a delay;
                    // the return skips the audio check below.
                    CloseWindow();
                    return;
                }

                // Without a microphone or player, type 1 is forced back to 0 and the audio-disable
                // command is sent, so later refreshes draw the type 0 layout.
                if (!ConstDefine.SupportMic || !ConstDefine.SupportPlayer)
                {
                    if (ConstDefine.PhoneCallingType == 1)
                    {
                        ConstDefine.PhoneCallingType = 0;

                        ConstDefine.SendCommand("vdc_audio_disable", "", "Timer_Elapsed");
                    }
                }
            }));

            
        }
     

      
        /// <summary>
        /// Handles HideCallingWindowMessage in two steps. It first disables and dims the controls,
        /// hides the location marker and shows a localized notice at once; three seconds later it
        /// hides the window. isInterrupt stops pending delayed threads in UpdateFormInfo from
        /// overwriting the notice, until a timer tick clears the flag.
        /// </summary>
        private void HideWindow(HideCallingWindowMessage obj)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    isInterrupt = true;
                    Btn_End.IsEnabled = false;
                    PCCall.IsEnabled = false;
                    PhoneCall.IsEnabled = false;
                    Iknow.IsEnabled = false;
                    PCCall.Opacity = Btn_End.Opacity = 0.5;
                    PhoneCall.Opacity = tb_time.Opacity = 0.5;
                    markInfo.Visibility = Visibility.Hidden;
                    if (inform != null)
                        inform.Text = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0061");

                }));

                // The delay runs on the thread pool, and BeginInvoke queues the hide without
                // waiting; a failure there is swallowed.
                Task.Run(() =>
                {
                    Thread.Sleep(3000);

                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        try
                        {
                            this.Visibility = Visibility.Hidden;
                        }
                        catch
                        {

                        }

                    }));
                });

                log.Debug("HideWindow");
            }
            catch (Exception)
            {
                log.Error("MessagePopBoxPhoneCalling HideWindow Error");
            }
        }


        /// <summary>
        /// Ends the banner. It unregisters all messages and stops the timer so no more ticks run,
        /// then dims and disables the controls immediately. After 3000 ms it closes through
        /// NoticeManager and clears PhoneInfoMessages.phoneCall. Timer_Elapsed calls it once no
        /// call remains.
        /// </summary>
        public void CloseWindow()
        {
            try
            {
                Messenger.Default.Unregister(this);
                if (timer != null)
                {
                    timer.Stop();
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        Thread thread = new Thread(delegate () {
                            Thread.Sleep(3000);

                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    NoticeManager.Instance.DirectCloseNotice(this, () =>
                                    {
                                        if (this == null) return;
                                        Close();
                                    });
                                    PhoneInfoMessages.phoneCall = null;
                                }
                                catch { }
                            }));
                        });
                        thread.IsBackground = true;
                        thread.Start();
                        
                        Btn_End.IsEnabled = false;
                        PCCall.IsEnabled = false;
                        PhoneCall.IsEnabled = false;
                        Iknow.IsEnabled = false;
                        PCCall.Opacity = Btn_End.Opacity = 0.5;
                        PhoneCall.Opacity = tb_time.Opacity = 0.5;
                        markInfo.Visibility = Visibility.Hidden;

                        // The closing text is skipped while interrupted, so the notice set by
                        // HideWindow stays visible.
                        if (inform != null && !isInterrupt)
                            inform.Text = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0020");
                    }
                    catch (Exception ex)
                    {
                        log.Error("Closing MessagePohBoxPhoneCalling exception:" + ex.Message);
                    }

                }));
            }
            catch { }
        }

      

        /// <summary>
        /// Formats the absolute time between the two dates: mm:ss under an hour, hh:mm:ss
        /// otherwise. For example, 65 seconds gives 01:05, 5 seconds gives 00:05, and 1 h 2 min 3 s
        /// gives 01:02:03.
        /// </summary>
        private string DateDiff(DateTime DateTime1, DateTime DateTime2)
        {
            string dateDiff = "";

            TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
            TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
            // Duration() makes the span non-negative, so the order of the two arguments does not
            // matter.
            TimeSpan ts = ts1.Subtract(ts2).Duration();
            if (ts.Hours > 0)
            {
                dateDiff = string.Format("{0:00}", ts.Hours) + ":" + string.Format("{0:00}", ts.Minutes) + ":" + string.Format("{0:00}", ts.Seconds);
            }
            else if (ts.Hours == 0 && ts.Minutes > 0)
            {
                dateDiff = string.Format("{0:00}", ts.Minutes) + ":" + string.Format("{0:00}", ts.Seconds);
            }
            else if (ts.Hours == 0 && ts.Minutes == 0)
            {
                dateDiff = "00:" + string.Format("{0:00}", ts.Seconds);
            }

            return dateDiff;
        }

        /// <summary>
        /// Runs whenever the window closes, by any path. It drops all message registrations, clears
        /// self so UpdateFormInfo stops acting, and resets the shared focus flag, notification
        /// level and current phone call.
        /// </summary>
        private void MessagePopBox_Closed(object sender, EventArgs e)
        {
            Messenger.Default.Unregister(this);
            self = null;
            ConstDefine.NotifyFocused = false;
            ConstDefine.CurrentLevel = NotifyLevel.NONE;
            PhoneInfoMessages.phoneCall = null;
        }

        /// <summary>
        /// Sizes the window for the current language, then closes at once if this notification may
        /// not be shown or there is no call. Otherwise it announces the new notification, records
        /// its level and ticker, fills the caller name and captions, sets self, runs the first
        /// UpdateFormInfo, and hands the window to NoticeManager for display.
        /// </summary>
        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            
            try
            {
                if (!string.IsNullOrEmpty(SystemInfoes.CurrentLanguageName) && SystemInfoes.CurrentLanguageName == "SimplifiedChinese")
                {
                    this.SizeToContent = SizeToContent.Height;
                }
                else
                {
                    this.Height = 168;
                    inform.Height = 40;
                }

                if (!CanbeShowThisNotify() || Phone == null)
                {
                    // CloseDirect is set before Close, and the return skips all setup below.
                    CloseDirect = true;
                    Close();
                    return;
                }
                Messenger.Default.Send(new NewNotifyWillShowMessage());
                ConstDefine.CurrentLevel = ThisLevel;
                CurrentTicker = DateTime.Now.Ticks;
                ConstDefine.NotifyTicker = CurrentTicker;

                string displayName = string.IsNullOrEmpty(Phone.callerDisplayName) ? Phone.number : Phone.callerDisplayName;
                if (string.IsNullOrEmpty(displayName))
                {
                    displayName = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0005");
                }
                tb_Contact.Text = displayName;
                EndText = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0006");

                PhoneCallText = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0072");
                PCCallText = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0071");
                IKnowText = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0013");

                // self must be set before UpdateFormInfo, which returns immediately while self is
                // null.
                self = this;

                // Resetting these lets the first refresh send its toast and drops any pending
                // switch toast left from an earlier call.
                ConstDefine.isEndPhone = false;
                ConstDefine.isSwitchBtnToast = false;

                UpdateFormInfo(null);

                if (!ConstDefine.SupportMic || !ConstDefine.SupportPlayer)
                {
                    PCCall.Visibility = Visibility.Hidden;
                    PhoneCall.Visibility = Visibility.Hidden;
                }

                if (self != null)
                {
                    NoticeManager.Instance.DirectShowNotice(this, null);
                }
                else
                {
                    log.Info("横幅通知self is null");
                }

            }
            catch
            {
                
            }

        }

        /// <summary>
        /// Sends a localized toast for the current PhoneCallingType unless isSwitchUsingPhone is
        /// set; a missing microphone or player takes priority over the type. For types 0 and 1, a
        /// pending isSwitchBtnToast set by the switch buttons selects the switch text and is then
        /// cleared, so it fires only once. Otherwise the default text for the type is sent.
        /// </summary>
        private void ShowToastAct()
        {
            if (!ConstDefine.isSwitchUsingPhone)
            {
                bool b = ConstDefine.SupportMic && ConstDefine.SupportPlayer;
                if (!b)
                {
                    Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                    {
                        ContentStr = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0070")
                    });
                    ConstDefine.isSwitchBtnToast = false;

                }
                //呼叫
                else if (ConstDefine.PhoneCallingType == 0)
                {
                    //手机转电脑 或 电脑转手机
                    if (ConstDefine.isSwitchBtnToast)
                    {
                        Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                        {
                            ContentStr = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0034")
                        });
                        ConstDefine.isSwitchBtnToast = false;
                    }
                    else if(b)
                    {
                        Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                        {
                            ContentStr = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0009")
                        });
                    }

                }
                else if (ConstDefine.PhoneCallingType == 1)
                {
                    if (ConstDefine.isSwitchBtnToast)
                    {
                        Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                        {
                            ContentStr = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0033")
                        });
                        ConstDefine.isSwitchBtnToast = false;
                    }
                    else
                    {
                        Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                        {
                            ContentStr = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0060")
                        });
                    }
                }
                else if (ConstDefine.PhoneCallingType == 2)
                {
                    Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                    {
                        ContentStr = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0050")
                    });
                }
                else if (ConstDefine.PhoneCallingType == 3)
                {
                    Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                    {
                        ContentStr = LANBETECMethod.GetLanguageText("OS140_0101")//手表转手机
                    });
                }
                else if (ConstDefine.PhoneCallingType == 4)
                {
                    Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                    {
                        ContentStr = LANBETECMethod.GetLanguageText("OS140_0102")//手机转手表
                    });
                }
            }
                 
        }

        /// <summary>
        /// Keeps Btn_End as wide as the visible switch button. Whenever PCCall is not visible, it
        /// follows PhoneCall, even if that button is hidden too.
        /// </summary>
        private void Size_Changed(object sender, SizeChangedEventArgs e)
        {
            if (PCCall.Visibility == Visibility.Visible)
                Btn_End.Width = PCCall.ActualWidth;
            else
                Btn_End.Width = PhoneCall.ActualWidth;
        }

        //挂断
        private void EndPhone_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // isEndPhone blocks the delayed location restores and suppresses toasts. It stays
                // raised until Loaded or a re-show in Timer_Elapsed lowers it.
                ConstDefine.isEndPhone = true;

                // The synergy_end_phone command is serialized to JSON and sent over the WebSocket
                // on a background thread, so the click does not wait for the send.
                Thread thread = new Thread(delegate () {
                    CmdDevData cmdBody = new CmdDevData();
                    cmdBody.cmd_body = "";
                    cmdBody.cmd_type = "synergy_end_phone";
                    CmdDataJson cmdData = new CmdDataJson();
                    cmdData.msg_type = "cmd";
                    cmdData.msg_body = cmdBody;
                    cmdData.src_role = "pc";
                    cmdData.category = "synergy";
                    cmdData.timestamp = LANBETECMethod.GetTimeStamp();

                    string json = JsonHelper.SerializeObject(cmdData);

                    LoadDll.GetInstance().WebSocketSendMessage(json, json.Length, 1);
                });
                thread.IsBackground = true;
                thread.Start();             
            }
            catch (Exception)
            {
               
            }
        }

        /// <summary>
        /// The IKnow handlers work as a set: a release runs ClosePhone_Click only when IsDownKey
        /// finds the tag set here on press. Leaving the element clears the tag, so pressing,
        /// dragging off and releasing does nothing.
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
            ClosePhone_Click(sender, e);
        }

        /// <summary>
        /// Closes through NoticeManager with a callback that calls Close; the resulting Closed
        /// event runs MessagePopBox_Closed for cleanup.
        /// </summary>
        private void ClosePhone_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    NoticeManager.Instance.DirectCloseNotice(this, () =>
                    {
                        if (this == null) return;
                        Close();
                    });
                }));
                    
            }
            catch (Exception)
            {

            }
        }

        //电脑转手机通话
        private void PhoneCall_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }


        //手机转电脑通话
        private void PCCall_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }
        private void GetOver_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }

        /// <summary>
        /// Marks a pending switch toast for the next refresh, then sends the vdc_audio_disable
        /// command on a background thread, built the same way as the end command.
        /// </summary>
        private void PhoneCall_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //手机转电脑 或 电脑转手机
                ConstDefine.isSwitchBtnToast = true;

                Thread thread = new Thread(delegate () {
                    CmdDevData cmdBody = new CmdDevData();
                    cmdBody.cmd_body = "";
                    cmdBody.cmd_type = "vdc_audio_disable";
                    CmdDataJson cmdData = new CmdDataJson();
                    cmdData.msg_type = "cmd";
                    cmdData.msg_body = cmdBody;
                    cmdData.src_role = "pc";
                    cmdData.category = "synergy";
                    cmdData.timestamp = LANBETECMethod.GetTimeStamp();

                    string json = JsonHelper.SerializeObject(cmdData);

                    LoadDll.GetInstance().WebSocketSendMessage(json, json.Length, 1);
                });
                thread.IsBackground = true;
                thread.Start();                
            }
            catch (Exception)
            {
                        }
        }

        /// <summary>
        /// With no microphone or player, it only refreshes the banner, which then shows the
        /// missing-device layout. Otherwise it marks a pending switch toast and sends
        /// vdc_audio_enable through ConstDefine.SendCommand.
        /// </summary>
        private void PCCall_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (!ConstDefine.SupportMic || !ConstDefine.SupportPlayer)
                {
                    UpdateFormInfo(null);
                    return;
                }

                //手机转电脑 或 电脑转手机
                ConstDefine.isSwitchBtnToast = true;

                ConstDefine.SendCommand("vdc_audio_enable", "", "PCCall_Click");
                
            }
            catch (Exception)
            {
                    }
        }

        private void PhoneCall_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }

        private void PCCall_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }

        private void GetOverMouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }


        //背景区域，切换到电脑管家
        private void Cast_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }

        /// <summary>
        /// Acts only when the press started on the background area. It then sends a CastMessages
        /// message and a "SetForegroundWindow" token message to their subscribers.
        /// </summary>
        private void Cast_Click(object sender, MouseButtonEventArgs e)
        {
            if (!IsDownKey(sender))
                return;

            try
            {
                Messenger.Default.Send<CastMessages>(new CastMessages());
                Messenger.Default.Send<object>(new object(), "SetForegroundWindow");
            }
            catch { }
        }


        private void CastMouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }

        /// <summary>
        /// Follows the same press-tracking pattern as the other buttons: Btn_Click checks IsDownKey
        /// before its body, and Btn_MouseLeave clears the tag.
        /// </summary>
        private void Btn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }

        private void Btn_Click(object sender, MouseButtonEventArgs e)
        {
            if (!IsDownKey(sender))
                return;

            try
            {

            }
            catch { }
        }

        private void Btn_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }
    }
}
