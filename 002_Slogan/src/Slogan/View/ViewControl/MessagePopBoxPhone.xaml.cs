using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.View.MaskWindows;
using System;
using System.Drawing.Imaging;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// MessagePopBoxPhone.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "16", IsEnabledCorner = false)]
    public partial class MessagePopBoxPhone : BaseWindow
    {
        /// <summary>
        /// Pop-up for one mirrored incoming call. Phone is set once in the constructor, and the
        /// handlers dereference it directly, so it must not be null.
        /// </summary>
        PhoneCallMessageV2 _phone;
        public PhoneCallMessageV2 Phone
        {
            get { return _phone; }
            set { _phone = value; NotifyPropertyChanged("Phone"); }
        }

        String answerPhoneText;
        public String AnswerPhoneText
        {
            get { return answerPhoneText; }
            set { answerPhoneText = value; NotifyPropertyChanged("AnswerPhoneText"); }
        }
        String refusePhoneText;
        public String RefusePhoneText
        {
            get { return refusePhoneText; }
            set { refusePhoneText = value; NotifyPropertyChanged("RefusePhoneText"); }
        }


        private bool isNeedIgnore = false;
        /// <summary>
        /// Set by the first close click while the call is still ringing. The next click then closes
        /// the pop-up instead of silencing it again.
        /// </summary>
        private bool isMute = false;
        private bool isClosed = false;

        private bool isActEnabled;
        public bool IsActEnabled
        {
            get { return isActEnabled; }
            set { isActEnabled = value; NotifyPropertyChanged("IsActEnabled"); }
        }

        private string callingNow;
        public string CallingNow
        {
            get { return callingNow; }
            set { callingNow = value; NotifyPropertyChanged("CallingNow"); }
        }

        private string lastCallerName;
        public string LastCallerName
        {
            get { return lastCallerName; }
            set { lastCallerName = value; NotifyPropertyChanged("LastCallerName"); }
        }

        private BitmapImage lastCardTypeImg;
        public BitmapImage LastCardTypeImg
        {
            get { return lastCardTypeImg; }
            set { lastCardTypeImg = value; NotifyPropertyChanged("LastCardTypeImg"); }
        }

        private string iKnowText;
        public string IKnowText
        {
            get { return iKnowText; }
            set { iKnowText = value; NotifyPropertyChanged("IKnowText"); }
        }
        private string location;
        public string Location
        {
            get { return location; }
            set { location = value; NotifyPropertyChanged("Location"); }
        }

        private string markInfo;
        public string MarkInfo
        {
            get { return markInfo; }
            set { markInfo = value; NotifyPropertyChanged("MarkInfo"); }
        }

        private Visibility btnMessage;
        public Visibility BtnMessage
        {
            get { return btnMessage; }
            set { btnMessage = value; NotifyPropertyChanged("BtnMessage"); }
        }

        private string currCallerName;
        public string CurrCallerName
        {
            get { return currCallerName; }
            set { currCallerName = value; NotifyPropertyChanged("CurrCallerName"); }
        }

        private bool isDevEnable;
        public bool IsDevEnable
        {
            get { return isDevEnable; }
            set { isDevEnable = value; NotifyPropertyChanged("IsDevEnable"); }
        }

        ILog log = LogManager.GetLogger(typeof(MessagePopBox));

        /// <summary>
        /// The pop-up currently shown. It is set on load and cleared on close, and PhoneCallHelper
        /// reads it to learn whether a call is already active.
        /// </summary>
        public static MessagePopBoxPhone self;
        public static double right;
        /// <summary>
        /// Serialises CloseWindow runs, so a second close waits until the first one's status text
        /// and 3 s delay have finished.
        /// </summary>
        private readonly object isClosedLocked = new object();
        private BitmapImage closeImage;
        public BitmapImage CloseImage
        {
            get { return closeImage; }
            set { closeImage = value; NotifyPropertyChanged("CloseImage"); }
        }
        /// <summary>
        /// Every new pop-up clears the global ignore flag. IsDevEnable is true only when both mic
        /// and player are supported, and it gates the status text in UpdateMarkInfo.
        /// </summary>
        public MessagePopBoxPhone(PhoneCallMessageV2 phoneInfo)
        {
            InitializeComponent();
            IsActEnabled = true;
            ConstDefine.isIgnore = false;
            BtnMessage = Visibility.Visible;
            Phone = phoneInfo;
            ThisLevel = NotifyLevel.PHONECALL;
            IsDevEnable = ConstDefine.SupportMic && ConstDefine.SupportPlayer;
            this.Loaded += NotificationWindow_Loaded;

            this.Closed += MessagePopBox_Closed;
        }

        /// <summary>
        /// This also runs when Loaded refuses to show the window, so the global notify state is
        /// reset either way.
        /// </summary>
        private void MessagePopBox_Closed(object sender, EventArgs e)
        {
            Messenger.Default.Unregister(this);
            isClosed = true;
            try
            {
                // Clears self only if it still refers to this call's id, so a newer pop-up that
                // already took self stays registered. A null Phone throws here and the catch
                // clears self instead.
                if (self != null && self.Phone.id == Phone.id) { self = null; }
            }
            catch (Exception ex)
            {
                log.Error("MessagePopBox_Closed.Err=>" + ex.Message);
                self = null;
            }

            ConstDefine.NotifyFocused = false;
            ConstDefine.CurrentLevel = NotifyLevel.NONE;
            PhoneInfoMessages.phoneCallV2 = null;
        }
        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Refused notifications close straight away; CloseDirect is set first.
            if (!this.CanbeShowThisNotify())
            {
                CloseDirect = true;
                this.Close();
                return;
            }
            Messenger.Default.Send<NewNotifyWillShowMessage>(new NewNotifyWillShowMessage());

            ConstDefine.CurrentLevel = ThisLevel;
            // During an active call, the header names the call already in progress. The name falls
            // back from display name to number to the generic localized text.
            if (Phone.have_active_call)
            {
                CallingNow = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0046");
                var startPhone = MessagePopBoxPhoneCalling.self?.Phone;
                LastCardTypeImg = startPhone?.CardTypeImg;
                if (startPhone != null)
                    LastCallerName = string.IsNullOrEmpty(startPhone.callerDisplayName) ? startPhone.number : startPhone.callerDisplayName;

                if (string.IsNullOrEmpty(LastCallerName)) LastCallerName = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0005");
                // The close icon reflects what a click will do. Cancel dismisses the pop-up during
                // an active call; Mute silences a ringing call first.
                CloseImage = new BitmapImage(new Uri(@"../../Static/res/images/PhoneCall/Cancel.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                CloseImage = new BitmapImage(new Uri(@"../../Static/res/images/PhoneCall/Mute.png", UriKind.RelativeOrAbsolute));
            }

            CurrCallerName = string.IsNullOrEmpty(Phone.callerDisplayName) ? Phone.number : Phone.callerDisplayName;
            if (string.IsNullOrEmpty(CurrCallerName)) CurrCallerName = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0005");
            // For yellow-page numbers the two lines swap: the number goes on the Location line and
            // the location text goes on the mark line. The same mapping restores the text in
            // ClosePhone_Click and IKnow_Click.
            Location = Phone.is_yellow_page_number ? Phone.number : Phone.location;
            MarkInfo = Phone.is_yellow_page_number ? Phone.location : Phone.markInfo;
            AnswerPhoneText = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0001");
            RefusePhoneText = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0002");
            CurrentTicker = DateTime.Now.Ticks;
            ConstDefine.NotifyTicker = CurrentTicker;
            // self must be set before the banner is shown, because PhoneCallHelper reads it. Only
            // a RINGING call goes through NoticeManager.
            self = this;
            if (self != null && Phone?.callState == PhoneCallState.RINGING)
            {
                NoticeManager.Instance.DirectShowNotice(this);
            }
            else
            {
                log.Info("横幅通知self is null");
            }

            // The counter is bumped first, so the report carries the running total, e.g. 5 on the
            // fifth shown pop-up.
            ConstDefine.Count_ReportQ001++;
            DataReportHelper.ReportQ001(ConstDefine.Count_ReportQ001);
        }

        /// <summary>
        /// With an active call, one click ignores the call and closes the pop-up. While ringing, it
        /// takes two clicks: the first silences, the second closes.
        /// </summary>
        private void ClosePhone_Click(object sender, RoutedEventArgs e)
        {
            if (Phone.have_active_call) //active call只用于会话中关闭通知，避免响铃与会话通知UI相同，铃声刚结束，但会话建立号，产生UI异常
            {
                ConstDefine.PhoneCallHelper.SendCommand("synergy_ignore_phone", string.Empty);
                ConstDefine.isIgnore = true;
                CloseWindow(new ClosePhoneCallMsg() { CloseReason = 4 });
            }
            else
            {
                if (!isMute)
                {
                    ConstDefine.PhoneCallHelper.SendCommand("synergy_ignore_phone", string.Empty);
                    CloseImage = new BitmapImage(new Uri(@"../../Static/res/images/PhoneCall/Cancel.png", UriKind.RelativeOrAbsolute));
                    Location = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0023");
                    MarkInfo = string.Empty;
                    isMute = true;
                    // Shows the muted status for 3 s, then puts the caller's location and mark
                    // back. isMute stays true.
                    Task.Run(() =>
                    {
                        Thread.Sleep(3000);
                        this.Dispatcher.Invoke(() =>
                        {
                            Location = Phone.is_yellow_page_number ? Phone.number : Phone.location;
                            MarkInfo = Phone.is_yellow_page_number ? Phone.location : Phone.markInfo;
                        });
                    });
                }
                else
                {
                    ConstDefine.isIgnore = true;
                    CloseWindow(new ClosePhoneCallMsg() { CloseReason = 4 });
                }
            }
        }

        /// <summary>
        /// The call was answered from the PC: the ringing window closes.
        /// </summary>
        public void ClosePhoneWin(AnswerPhoneMsg param)
        {
            CloseWindow(new ClosePhoneCallMsg());
        }

        /// <summary>
        /// A null param is ignored. The work runs on the thread pool because UpdateMarkInfo may
        /// block for 3 s.
        /// </summary>
        public void CloseWindow(ClosePhoneCallMsg param)
        {
            try
            {
                if (param == null)
                {
                    return;
                }
                Task.Run(() =>
                {
                    lock (isClosedLocked)
                    {
                        // Status text and delay apply only to a ringing call. Closing during an
                        // active call skips them.
                        if (!Phone.have_active_call)
                        {
                            UpdateMarkInfo(param);
                        }

                        this.Dispatcher.Invoke(() =>
                        {
                            NoticeManager.Instance.DirectCloseNotice(this, () =>
                            {
                                // Reasons 3 and 4 only hide the window. Closed does not fire then,
                                // so self and the global notify state are left as they are.
                                if (this != null && (3 == param.CloseReason || 4 == param.CloseReason))
                                {
                                    this.Visibility = Visibility.Hidden;
                                }
                                else
                                {
                                    this.Close();
                                }
                            });
                            PhoneInfoMessages.phoneCallV2 = null;
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                log.Debug("MessagePopBoxPhone.CloseWindow:" + ex.Message);
            }
        }

        /// <summary>
        /// Runs on the worker thread inside the lock, so every UI change goes through
        /// Dispatcher.Invoke. Exceptions are swallowed so the close still goes ahead.
        /// </summary>
        private void UpdateMarkInfo(ClosePhoneCallMsg param)
        {
            try
            {
                if (!IsDevEnable) return;
                // Reasons 1, 2 and 3 each pick a status line. Any other reason keeps the current
                // text.
                if (1 == param.CloseReason)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Location = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0015");
                        MarkInfo = string.Empty;
                    });
                }
                else if (2 == param.CloseReason)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Location = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0020");
                        MarkInfo = string.Empty;
                    });
                }
                else if (3 == param.CloseReason)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Location = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0061");
                        MarkInfo = string.Empty;
                    });
                }
                // Disables the buttons and dims the mask, then holds the close for 3 s so the
                // status can be read.
                if (param.IsNeedDelay)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        IsActEnabled = false;
                        bd_Mask.Opacity = 0.5;
                    });
                    Thread.Sleep(3000);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Marks the press handled so it does not bubble up to rootBd and open the main window.
        /// </summary>
        private void Ignore_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        private void SetFlag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press recorded here is paired with IsDownKey in the up handlers. MouseLeave clears
            // it, so a release after the pointer has left does nothing.
            SetDownEventTag(sender, true);
            e.Handled = true;
        }

        private void SetFlag_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }

        private void Communication_Message_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }

        /// <summary>
        /// A click on the body brings the main UI to the foreground.
        /// </summary>
        private void rootBd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsDownKey(sender))
                return;
            Messenger.Default.Send<CastMessages>(new CastMessages());
            Messenger.Default.Send<object>(new object(), "SetForegroundWindow");
        }

        private void AnswerPhone_Click(object sender, RoutedEventArgs e)
        {
            // Without both mic and player, the answer is sent at once, before the privacy check.
            bool SupportMicAndPlayer = ConstDefine.SupportMic && ConstDefine.SupportPlayer;
            if (!SupportMicAndPlayer)
            {
                ConstDefine.PhoneCallHelper.AnswerPhone(new AnswerPhoneMsg(1, 0, 1));
            }

            // When the privacy prompt is still enabled, the main window is raised. The prompt is
            // shown only if mic and player are supported.
            if (ConfigDataInfoHelper.IsPhoneCallPrivacyAskAgain())
            {
                Messenger.Default.Send<CastMessages>(new CastMessages());
                Messenger.Default.Send<object>(new object(), "SetForegroundWindow");
                if (SupportMicAndPlayer)
                {
                    Messenger.Default.Send<ShowPrivacyWinMsg>(new ShowPrivacyWinMsg(MaskType.PhoneCallPrivacy, 0, 1), "ShowPhoneCallPrivacy");
                }
            }
            else if (SupportMicAndPlayer)
            {
                ConstDefine.PhoneCallHelper.AnswerPhone(new AnswerPhoneMsg(0, 0, 1));
            }
        }

        private void RefusePhone_Click(object sender, RoutedEventArgs e)
        {
            // The body tells the phone whether an active call exists: "1" if so, otherwise "0".
            ConstDefine.PhoneCallHelper.SendCommand("synergy_end_phone", Phone.have_active_call ? "1" : "0");
            CloseWindow(new ClosePhoneCallMsg() { IsNeedDelay = true, CloseReason = 1 });
            // The ReportQ002 codes in this file are 1 for answer, 2 for reject and 3 for reply by
            // message.
            DataReportHelper.ReportQ002(2);
        }

        private void Communication_Message_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsDownKey(sender))
                return;
            ConstDefine.PhoneCallHelper.SendCommand("synergy_respond_via_message", string.Empty);
            DataReportHelper.ReportQ002(3);
            // Swaps the message button for the I-know button and shows the sent status.
            // IKnow_Click reverses this.
            BtnMessage = Visibility.Collapsed;
            btn_IKnow.Visibility = Visibility.Visible;
            Location = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0014");
            MarkInfo = string.Empty;
            IKnowText = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0013");
        }
        private void IKnow_Click(object sender, RoutedEventArgs e)
        {
            BtnMessage = Visibility.Visible;
            btn_IKnow.Visibility = Visibility.Hidden;
            Location = Phone.is_yellow_page_number ? Phone.number : Phone.location;
            MarkInfo = Phone.is_yellow_page_number ? Phone.location : Phone.markInfo;
        }
    }

    /// <summary>
    /// Sends the user's choice to the phone. It is registered under the token "AnswerPhone", so
    /// answering can also be requested by message.
    /// </summary>
    public class PhoneCallHelper
    {
        public PhoneCallHelper()
        {
            Messenger.Default.Register<AnswerPhoneMsg>(this, "AnswerPhone", AnswerPhone);
        }

        /// <summary>
        /// Static guard against a nested answer while one is running. It is cleared in finally, so
        /// a failure does not lock answering.
        /// </summary>
        static bool isNeedIgnore = false;
        public void AnswerPhone(AnswerPhoneMsg param)
        {
            try
            {
                if (isNeedIgnore) return;
                isNeedIgnore = true;
                string bodyParams = string.Empty;
                bool SupportMicAndPlayer = ConstDefine.SupportMic && ConstDefine.SupportPlayer;
                bool has_active_call = false;
                if (MessagePopBoxPhone.self != null && MessagePopBoxPhone.self.Phone != null)
                {
                    has_active_call = MessagePopBoxPhone.self.Phone.have_active_call;
                }
                // The body is three characters: a device flag, AudioType, and an active-call flag.
                // With DevType 0, AudioType 0 and an active call the body is "001"; with DevType
                // 1, AudioType 2 and no active call it is "120".
                if (1 == param.DevType || !SupportMicAndPlayer)//针对不支持PC设备并选择“仅电脑”
                {
                    bodyParams = string.Format("1{0}{1}", param.AudioType, has_active_call ? 1 : 0);
                }
                else
                {
                    bodyParams = string.Format("0{0}{1}", param.AudioType, has_active_call ? 1 : 0);
                }
                // AcceptSource is sent as cmd_value.
                SendCommand("synergy_accept_phone", bodyParams, param.AcceptSource);
                DataReportHelper.ReportQ002(1);
                ConstDefine.Count_ReportQ003++;
                DataReportHelper.ReportQ003(ConstDefine.Count_ReportQ003);
            }
            catch (Exception)
            {

            }
            finally
            {
                isNeedIgnore = false;
            }
        }

        #region 来电窗口
        private static readonly ILog log = LogManager.GetLogger(typeof(PhoneCallHelper));

        /// <summary>
        /// Receiver of PhoneCallMessage (the older incall_info form): a ringing call opens
        /// MessagePopBox; any other state closes the one that is open (from API level 1300 up
        /// LoadDll sends an IDLE message while MessagePopBox is shown).
        /// </summary>
        public void ShowPhoneCallWin(PhoneCallMessage phone)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (phone == null) return;
                    if (phone.state == PhoneState.RINGING)
                    {
                        if (MessagePopBox.self != null || PhoneInfoMessages.phoneCall != null) return;
                        PhoneInfoMessages.phoneCall = phone;
                        new MessagePopBox(phone).Show();
                    }
                    else if (MessagePopBox.self != null)
                    {
                        MessagePopBox box = MessagePopBox.self;
                        NoticeManager.Instance.DirectCloseNotice(box, () => { box.Close(); });
                        PhoneInfoMessages.phoneCall = null;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("PhoneCallHelper.ShowPhoneCallWin:" + ex.Message);
                }
            }));
        }

        /// <summary>
        /// Receiver of PhoneCallMessageV2 (incallui_info): a ringing call opens MessagePopBoxPhone,
        /// unless the pop-up of that call id is already open (or hidden after a mute or ignore).
        /// </summary>
        public void ShowPhoneCallWin(PhoneCallMessageV2 phone)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (phone == null || phone.callState != PhoneCallState.RINGING) return;
                    if (MessagePopBoxPhone.self != null && MessagePopBoxPhone.self.Phone?.id == phone.id) return;
                    if (PhoneInfoMessages.phoneCallV2 != null && PhoneInfoMessages.phoneCallV2.id == phone.id) return;
                    PhoneInfoMessages.phoneCallV2 = phone;
                    new MessagePopBoxPhone(phone).Show();
                }
                catch (Exception ex)
                {
                    log.Error("PhoneCallHelper.ShowPhoneCallWin(V2):" + ex.Message);
                }
            }));
        }

        /// <summary>
        /// Receiver of PhoneCallingMessage with the token "OpenWindow": opens the in-call window for
        /// PhoneInfoMessages.phoneCallingV2 (or the current call) when none is open.
        /// </summary>
        public void OpenPhoneCallingWin(PhoneCallingMessage obj)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (MessagePopBoxPhoneCalling.self != null) return;
                    PhoneCallMessageV2 phone = PhoneInfoMessages.phoneCallingV2 ?? ConstDefine.GetCurrentCall();
                    if (phone == null) return;
                    new MessagePopBoxPhoneCalling(phone).Show();
                }
                catch (Exception ex)
                {
                    log.Error("PhoneCallHelper.OpenPhoneCallingWin:" + ex.Message);
                }
            }));
        }

        /// <summary>
        /// Receiver of ShowMultCallMessage: opens the multi-party window for the calls on the stack.
        /// </summary>
        public void ShowMultCallWin(ShowMultCallMessage obj)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (MessagePopBoxMultiPartyCall.self != null || ConstDefine.GetCurrentCall() == null) return;
                    new MessagePopBoxMultiPartyCall(ConstDefine.GetCurrentCallSum()).Show();
                }
                catch (Exception ex)
                {
                    log.Error("PhoneCallHelper.ShowMultCallWin:" + ex.Message);
                }
            }));
        }

        /// <summary>
        /// Receiver of PhoneCallErrMsg: shows why a call could not be taken on the PC.
        /// </summary>
        public void ShowPhoneCallErrWin(PhoneCallErrMsg errMsg)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (errMsg == null || MessagePopBoxPhoneErrMsg.self != null) return;
                    PhoneInfoMessages.phoneCallErrMsg = errMsg;
                    new MessagePopBoxPhoneErrMsg(errMsg).Show();
                }
                catch (Exception ex)
                {
                    log.Error("PhoneCallHelper.ShowPhoneCallErrWin:" + ex.Message);
                }
            }));
        }

        /// <summary>
        /// Receiver of ClosePhoneCallMsg with the token "ClosePhoneCallWin": Flag 1 closes the
        /// ringing pop-up (MessagePopBoxPhone, with the message's reason and delay), Flag 2 the
        /// in-call window (MessagePopBoxPhoneCalling).
        /// </summary>
        public void ClosePhoneCallWin(ClosePhoneCallMsg param)
        {
            try
            {
                if (param == null) return;
                if (1 == param.Flag)
                {
                    MessagePopBoxPhone.self?.CloseWindow(param);
                }
                else if (2 == param.Flag)
                {
                    MessagePopBoxPhoneCalling.self?.CloseWindow();
                }
            }
            catch (Exception ex)
            {
                log.Error("PhoneCallHelper.ClosePhoneCallWin:" + ex.Message);
            }
        }
        #endregion

        #region 发送命令
        /// <summary>
        /// Fire-and-forget on the thread pool, so separate calls may reach the socket in any order.
        /// An empty command is dropped and errors are swallowed.
        /// </summary>
        public void SendCommand(string command, string body, int value = 0)
        {
            Task.Run(() =>
            {
                try
                {
                    if (string.IsNullOrEmpty(command)) return;
                    CmdDevData cmdDevDataJson = new CmdDevData();
                    cmdDevDataJson.cmd_body = body;
                    cmdDevDataJson.cmd_type = command;
                    cmdDevDataJson.cmd_value = value;

                    CmdDataJson dataJson = new CmdDataJson();
                    dataJson.msg_type = "cmd";
                    dataJson.msg_body = cmdDevDataJson;
                    dataJson.src_role = "pc";
                    dataJson.category = "synergy";
                    dataJson.timestamp = LANBETECMethod.GetTimeStamp();

                    string _json = Commonlib.JsonHelper.SerializeObject(dataJson);
                    // _json.Length counts UTF-16 chars, not encoded bytes.
                    LoadDll.GetInstance().WebSocketSendMessage(_json, _json.Length, 1);
                }
                catch (Exception)
                {
                }
            });
        }
        #endregion
    }
}
