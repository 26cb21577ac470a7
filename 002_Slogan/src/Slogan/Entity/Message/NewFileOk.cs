/*
 * Collects the remaining message and view-model types, most of them plain holders or empty signal
 * classes. ShowNoticeMsg and ShowDialogMsg add string keys for their kind plus a nullable result a
 * receiver can fill in. ShowDialogMsg and PhoneControlByBackButtonClickMessage also stamp each
 * instance with a fresh Guid. PhoneInfoMessages keeps static slots for call records whose types
 * derive from BaseModel and report changes through NotifyPropertyChanged with the property name.
 * The call types map a slot string to a card image whenever the slot is assigned, and
 * PhoneCallMessageV2 bases its equality on the call id.
 */
using Slogan.Model;
using System;
using System.Collections.Generic;

namespace Slogan.Entity.Message
{
    /// <summary>
    /// Pairs a NewFileResult with the file's path and type strings; all three stay null until set.
    /// </summary>
    public class NewFileOk
    {

        public NewFileResult fileResult { get; set; }
        public string FilePath { get; set; }
        public string FileType { get; set; }
    }

    public class InitInfoCtrlMessage
    {
    }

    /// <summary>
    /// Holds an enabled flag, a long position, double X/Y coordinates and a DisplayId; DisplayId
    /// defaults to 0 here, unlike the -1 default of the mask messages further down.
    /// </summary>
    public class InputMethodStatusMessage
    {
        public bool IMEEnabled { get; set; }
        public long CurPos { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public int DisplayId { get; set; }
    }

    public class NewFileMessage
    {
        private string filepath;
        private Model.JsonMedol.NewFileBody newFileData;


        public string Filepath { get => filepath; set => filepath = value; }
        public Model.JsonMedol.NewFileBody NewFileData { get => newFileData; set => newFileData = value; }
    }

    public class NewNotifyWillShowMessage
    {
        public NotifyLevel WillShowLevel { get; set; }
    }

    public class OpenSubWindowByPhoneMessage
    {
        public string PackageName { get; set; }
        public CAppInfo AppInfo { get; set; }
    }

    public class OSUnlockMessage
    {
    }

    public class OSLockMessage
    {
    }

    public class PhoneCallingMessage
    {
    }

    public class ShowToastCallMessage
    {
    }

    public class GetCurrrentCallTimeMessage
    {
    }

    public class HideCallingWindowMessage
    {
    }

    public class PhoneControlByBackButtonClickMessage
    {

        /// <summary>
        /// Stamps every new instance with its own Guid; because MsgID has only a getter, the id is
        /// fixed for the object's life and lets a receiver tell two otherwise identical messages
        /// apart.
        /// </summary>
        public PhoneControlByBackButtonClickMessage()
        {
            MsgID = Guid.NewGuid();
        }


        public Guid MsgID { get; }
    }

    public class PoorNetworkMessage
    {
    }

    /// <summary>
    /// ReceiveFileInfoUpdateMessage and ReceiveNewFileAcceptMessage have the same
    /// AppName/FileNumber shape; only their type distinguishes them.
    /// </summary>
    public class ReceiveFileInfoUpdateMessage
    {
        public string AppName { get; set; }
        public int FileNumber { get; set; }
    }

    public class ReceiveNewFileAcceptMessage
    {
        public string AppName { get; set; }
        public int FileNumber { get; set; }
    }

    public class ReceiveNewFileCancelMessage
    {
    }

    public class RegisterICDFMessage
    {
    }

    public class ResendFileMessage
    {
    }

    public class ResetAutohideMessage
    {
    }

    public class ResetSubSizeMessage
    {
    }

    public class RestartWifiEndMessage
    {
    }

    public class RestartWifiMessage
    {
    }

    public class SetQualityChangeStatusMessage
    {
        public bool CheckSubWindows { get; set; }
        public bool EnableControl { get; set; }
        public int ShowIndex { get; set; }
    }

    public class ShellSendFileMessage
    {
        /// <summary>
        /// Null unless the sender assigns a list; the property stores the reference it is given, so
        /// the sender's list and the message's list are the same object.
        /// </summary>
        public List<string> ShellSendFileList { get; set; }
    }



    /// <summary>
    /// NoticeType holds the string values of these constants, not their field names: PcTurnOnWLAN
    /// is "PcKaiWLAN" here, while ShowDialogMsg.PcTurnOnWLAN is "PcTurnOnWLAN", so compare against
    /// the constant of the same class and do not mix keys between the two.
    /// </summary>
    public class ShowNoticeMsg
    {
        public const string P2P_ConflictA = "P2P_ConflictA";
        public const string P2P_ConflictB = "P2P_ConflictB";
        public const string DevConnected = "DevConnected";
        public const string RevCheckCode = "RevCheckCode";
        public const string AppRelay = "AppRelay";
        public const string MaterialCirculation = "MaterialCirculation";

        public const string PcTurnOnWLAN = "PcKaiWLAN";
        public const string PhoneTurnOnWLAN = "PhoneKaiWLAN";
        public const string InternetUnavailable = "InternetUnavailable";

        //判断是哪一类提示
        public string NoticeType { get; private set; }
        //传递该提示窗口的参数
        public object NoticeParam { get; set; }

        //（弹出窗口为之后的处理）弹出对话框的返回状态值，为null时表示无,只有true以及false两个返回值。
        public bool? NoticeResult { get; set; }

        /// <summary>
        /// The constructor is the only place NoticeType is written, since its setter is private;
        /// NoticeParam and NoticeResult are left for the sender and receiver to set.
        /// </summary>
        public ShowNoticeMsg(string type)
        {
            NoticeType = type;
        }
    }

    /// <summary>
    /// 弹出窗口出来的信息
    /// </summary>
    public class ShowDialogMsg
    {
        /// <summary>
        /// DialogType carries one of these values; PhoneKaiWLAN here holds "PhoneTurnOnWLAN", the
        /// reverse of ShowNoticeMsg, where PhoneTurnOnWLAN holds "PhoneKaiWLAN".
        /// </summary>
        public const string Connection_Help = "ConnectionHelp";
        public const string Help_Feedback = "HelpFeedback";
        public const string LoginFailture = "LoginFailture";
        public const string InternetUnavailable = "InternetUnavailable";
        public const string Logout = "Logout";

        public const string Disconnect_SameAccount = "Disconnect_SameAccount";
        public const string Disconnect_DiffAccount = "Disconnect_DiffAccount";


        public const string P2P_ConflictA = "P2P_ConflictA";
        public const string P2P_ConflictB = "P2P_ConflictB";
        public const string Help = "Help";
        public const string PcTurnOnWLAN = "PcTurnOnWLAN";
        public const string PhoneKaiWLAN = "PhoneTurnOnWLAN";
        public const string StartRelayFail = "StartRelayFail";
        public const string RelayDisconnect = "RelayDisconnect";

        //判断是哪一类提示
        public string DialogType { get; private set; }
        //传递该提示窗口的参数
        public object[] Args { get; }
        //（弹出窗口为之后的处理）弹出对话框的返回状态值，为null时表示无,只有true以及false两个返回值。
        public bool? DialogResult { get; set; }

        /// <summary>
        /// A second nullable answer beside DialogResult, left null until a receiver sets it.
        /// </summary>
        public bool? IsChecked { get; set; }
        /// <summary>
        /// 消息的ID，用于区分同时发出的多个消息
        /// </summary>
        public Guid MessageID { get; }

        /// <summary>
        /// Sets the type and a new Guid, so two dialog requests of the same type still have
        /// distinct MessageIDs; Args stays null on this path.
        /// </summary>
        public ShowDialogMsg(string type)
        {
            DialogType = type;
            MessageID = Guid.NewGuid();
        }
        /// <summary>
        /// Runs the single-argument constructor first, then stores the extra arguments. A call with
        /// only a type binds to the other constructor, so new ShowDialogMsg(ShowDialogMsg.Help)
        /// leaves Args null, while new ShowDialogMsg(ShowDialogMsg.Help, 1, "x") yields Args of
        /// length 2. Args has no setter, so it can be filled only here.
        /// </summary>
        public ShowDialogMsg(string type, params object[] args) : this(type)
        {
            Args = args;
        }
    }


    public class ShowDisplayLagMsg
    {
        /// <summary>
        /// Both strings start empty rather than null, so a reader gets string.Empty when nothing
        /// was set.
        /// </summary>
        public string Msg1 = string.Empty;
        public string Msg2 = string.Empty;
    }

    public class ShowDragMaskMessage
    {
    }

    public class ClickPopMessage
    {
        public string key
        {
            get;
            set;
        }
    }

    /// <summary>
    /// This class and several neighbours have no access modifier and are therefore internal to the
    /// assembly.
    /// </summary>
    class CloseDefaultPopMessage
    {
    }

    class CloseFileTranPop
    {
    }

    class CloseReplyPopMessage
    {
    }

    public class DeviceNameMessage
    {
        private string phoneName;



        public string PhoneName { get => phoneName; set => phoneName = value; }
    }

    public class DisconnectOAFPeerMessage
    {
        private Model.JsonMedol.oafPeerInfo_t homeOafPeerInfo;

        public Model.JsonMedol.oafPeerInfo_t HomeOafPeerInfo { get => homeOafPeerInfo; set => homeOafPeerInfo = value; }
    }

    /// <summary>
    /// Wraps a FileResult, null until set.
    /// </summary>
    public class FileTransferOk
    {
        public FileResult fileResult { get; set; }
    }

    public class CutboardMessage
    {
    }

    public class CutboardMessageTips
    {
    }

    public class GetFiletransMessage
    {
        private Slogan.Model.FileTranInfo.FileTran.FileDataRedef fileDatar;

        public Model.FileTranInfo.FileTran.FileDataRedef FileDatar { get => fileDatar; set => fileDatar = value; }
    }

    public class GetRotationMessage
    {
        /// <summary>
        /// Defaults are rotation 0 and both follow-up flags false, so a sender sets only the fields
        /// it needs.
        /// </summary>
        public int rotation = 0;

        /// <summary>
        /// 旋转完之后的自适应
        /// </summary>
        public bool ResetPos = false;
        /// <summary>
        /// 旋转完之后的自适应 需保持播放(参考手机视频)
        /// </summary>
        public bool DontStopPlay = false;
    }

    public class GetWidthandHeight
    {
        public int width = 0;
        public int height = 0;
    }

    public class GuideWinMessage
    {
    }

    class HideClearButton
    {
    }

    class NotifiListSend
    {
    }

    /// <summary>
    /// Static fields, so one set of call records is shared by every reader rather than held per
    /// instance, and each is null until assigned. phoneCallV2 and phoneCallingV2 have the same type
    /// but are separate slots.
    /// </summary>
    public class PhoneInfoMessages
    {
        public static PhoneCallMessage phoneCall;
        public static PhoneCallMessageV2 phoneCallV2;
        public static PhoneCallMessageV2 phoneCallingV2;

        public static PhoneCallErrMsg phoneCallErrMsg;
    }
    /// <summary>
    /// Every setter stores the value and then calls NotifyPropertyChanged with the property's name.
    /// There is no equality check, so assigning an unchanged value still reports a change.
    /// </summary>
    public class PhoneCallMessage : BaseModel
    {

        private string _number;
        public string number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
                NotifyPropertyChanged("number");
            }
        }

        private PhoneState _state;
        public PhoneState state
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                NotifyPropertyChanged("state");
            }
        }

        private string _contact;
        public string contact
        {
            get
            {
                return _contact;
            }
            set
            {
                _contact = value;
                NotifyPropertyChanged("contact");
            }
        }

        private string _location;
        public string location
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
                NotifyPropertyChanged("location");
            }
        }

        private byte[] _photo;
        public byte[] photo
        {
            get
            {
                return _photo;
            }
            set
            {
                _photo = value;
                NotifyPropertyChanged("photo");
            }
        }

        private System.Windows.Media.Imaging.BitmapImage _photoImage;
        public System.Windows.Media.Imaging.BitmapImage photoImage
        {
            get
            {
                return _photoImage;
            }
            set
            {
                _photoImage = value;
                NotifyPropertyChanged("photoImage");
            }
        }
    }

    /// <summary>
    /// Not every property reports changes. isComming, audio_device, id, isCdmaDialing, the two time
    /// strings, personId, photo and creatTime only store their value, while the rest also call
    /// NotifyPropertyChanged with their name.
    /// </summary>
    public class PhoneCallMessageV2 : BaseModel
    {
        private bool _have_active_call;
        public bool have_active_call
        {
            get
            {
                return _have_active_call;
            }
            set
            {
                _have_active_call = value;
                NotifyPropertyChanged("have_active_call");
            }
        }

        private bool _isComming;
        public bool isComming
        {
            get
            {
                return _isComming;
            }
            set
            {
                _isComming = value;
            }
        }

        private string _audio_device;
        public string audio_device
        {
            get
            {
                return _audio_device;
            }
            set
            {
                _audio_device = value;
            }
        }

        private string _id;
        public string id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        private string _number;
        public string number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
                NotifyPropertyChanged("number");
            }
        }

        private PhoneCallState _callState;
        public PhoneCallState callState
        {
            get
            {
                return _callState;
            }
            set
            {
                _callState = value;
                NotifyPropertyChanged("callState");
            }
        }


        private string _callerDisplayName;
        public string callerDisplayName
        {
            get
            {
                return _callerDisplayName;
            }
            set
            {
                _callerDisplayName = value;
                NotifyPropertyChanged("callerDisplayName");
            }
        }

        private string _location;
        public string location
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
                NotifyPropertyChanged("location");
            }
        }

        private string _markInfo;
        public string markInfo
        {
            get
            {
                // Returns the stored mark only when there is no caller display name. For example,
                // with callerDisplayName null and markInfo set to a label, the label comes back.
                // Once callerDisplayName is any non-empty string, the getter returns string.Empty
                // while the stored value is kept.
                return string.IsNullOrEmpty(_callerDisplayName) ? _markInfo : string.Empty;
            }
            set
            {
                _markInfo = value;
                NotifyPropertyChanged("markInfo");
            }
        }


        private bool _isCdmaDialing;
        public bool isCdmaDialing
        {
            get
            {
                return _isCdmaDialing;
            }
            set
            {
                _isCdmaDialing = value;
            }
        }

        /**
        * 创建时间
        */
        private string _creationTimeMillis;
        public string creationTimeMillis
        {
            get
            {
                return _creationTimeMillis;
            }
            set
            {
                _creationTimeMillis = value;
            }
        }
        /**
         * 接通时间
         */
        private string _connectTimeMillis;
        public string connectTimeMillis
        {
            get
            {
                return _connectTimeMillis;
            }
            set
            {
                _connectTimeMillis = value;
            }
        }

        private string _personId;
        public string personId
        {
            get
            {
                return _personId;
            }
            set
            {
                _personId = value;
            }
        }

        private string _slotId;
        public string slotId
        {
            get
            {
                return _slotId;
            }
            set
            {
                _slotId = value;
                // Setting the slot also picks the card image through InitCardTypeImg; the slot
                // itself is stored without a change report.
                InitCardTypeImg(value);
            }
        }

        private byte[] _photo;
        public byte[] photo
        {
            get
            {
                return _photo;
            }
            set
            {
                _photo = value;
            }
        }

        private System.Windows.Media.Imaging.BitmapImage photoImage;
        public System.Windows.Media.Imaging.BitmapImage PhotoImage
        {
            get
            {
                return photoImage;
            }
            set
            {
                photoImage = value;
                NotifyPropertyChanged("PhotoImage");
            }
        }

        private System.Windows.Media.Imaging.BitmapImage cardTypeImg;
        public System.Windows.Media.Imaging.BitmapImage CardTypeImg
        {
            get
            {
                return cardTypeImg;
            }
            set
            {
                cardTypeImg = value;

                NotifyPropertyChanged("CardTypeImg");
            }
        }

        private bool isIncallUi;
        public bool IsIncallUi
        {
            get
            {
                return isIncallUi;
            }
            set
            {
                isIncallUi = value;
                NotifyPropertyChanged("IsIncallUi");
            }
        }


        private bool _is_yellow_page_number;
        public bool is_yellow_page_number
        {
            get
            {
                return _is_yellow_page_number;
            }
            set
            {
                _is_yellow_page_number = value;
                NotifyPropertyChanged("is_yellow_page_number");
            }
        }

        private DateTime _creatTime;

        public DateTime creatTime
        {
            get
            {
                return _creatTime;
            }
            set
            {
                _creatTime = value;
            }
        }

        /// <summary>
        /// Sets IsIncallUi to true and is_yellow_page_number to false through their setters, so
        /// both notifications fire during construction.
        /// </summary>
        public PhoneCallMessageV2()
        {

            IsIncallUi = true;
            is_yellow_page_number = false;
        }

        /// <summary>
        /// Maps slot "0" to the first card-type image and "1" to the second, each loaded from a
        /// relative path. Any other value, including null, matches no case and leaves the previous
        /// CardTypeImg in place.
        /// </summary>
        private void InitCardTypeImg(string slotId)
        {
            switch (slotId)
            {
                case "0":
                    CardTypeImg = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../../Static/res/images/PhoneCall/Incall_ic_cardtype_1.png", UriKind.Relative));
                    break;
                case "1":
                    CardTypeImg = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../../Static/res/images/PhoneCall/Incall_ic_cardtype_2.png", UriKind.Relative));
                    break;
            }
        }

        /// <summary>
        /// Two records are equal when their id strings are equal, whatever else differs. Two
        /// records with null ids also count as equal, and any object that is not a
        /// PhoneCallMessageV2 is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj is PhoneCallMessageV2)
            {
                return (obj as PhoneCallMessageV2).id == this.id;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Matches Equals by hashing only id, with null mapped to 0. Because id has a public
        /// setter, a record held in a hash-based collection must not have its id reassigned while
        /// it is there.
        /// </summary>
        public override int GetHashCode()
        {
            return id == null ? 0 : id.GetHashCode();
        }
    }
    /// <summary>
    /// Every public setter here reports its change by name except SlotId, which instead selects
    /// CardTypeImg with the same slot-to-image mapping as PhoneCallMessageV2.
    /// </summary>
    public class PhoneCallErrMsg : BaseModel
    {
        private string callerDisplayName;
        private string number;
        private string errorMessage;
        private string slotId;
        private PhoneState callState;
        private byte[] photo;
        private System.Windows.Media.Imaging.BitmapImage photoImage;
        private System.Windows.Media.Imaging.BitmapImage cardTypeImg;
        private string iKnowText;// 我知道了 文本
        public PhoneState CallState
        {
            get
            {
                return callState;
            }
            set
            {
                callState = value;
                NotifyPropertyChanged("CallState");
            }
        }
        public string CallerDisplayName
        {
            get
            {
                return callerDisplayName;
            }
            set
            {
                callerDisplayName = value;
                NotifyPropertyChanged("CallerDisplayName");
            }
        }
        public string Number
        {
            get
            {
                return number;
            }
            set
            {
                number = value;
                NotifyPropertyChanged("Number");
            }
        }

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                errorMessage = value;
                NotifyPropertyChanged("ErrorMessage");
            }
        }
        public string SlotId
        {
            get
            {
                return slotId;
            }
            set
            {
                slotId = value;
                InitCardTypeImg(value);
            }
        }

        public byte[] Photo
        {
            get
            {
                return photo;
            }
            set
            {
                photo = value;
                NotifyPropertyChanged("Photo");
            }
        }

        public System.Windows.Media.Imaging.BitmapImage PhotoImage
        {
            get
            {
                return photoImage;
            }
            set
            {
                photoImage = value;
                NotifyPropertyChanged("PhotoImage");
            }
        }

        public System.Windows.Media.Imaging.BitmapImage CardTypeImg
        {
            get
            {
                return cardTypeImg;
            }
            set
            {
                cardTypeImg = value;

                NotifyPropertyChanged("CardTypeImg");
            }
        }

        public string IKnowText
        {
            get
            {
                return iKnowText;
            }
            set
            {
                iKnowText = value;
                NotifyPropertyChanged("IKnowText");
            }
        }

        /// <summary>
        /// Same mapping: "0" and "1" select the two card images, and any other value leaves
        /// CardTypeImg unchanged.
        /// </summary>
        private void InitCardTypeImg(string slotId)
        {

            switch (slotId)
            {
                case "0":
                    CardTypeImg = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../../Static/res/images/PhoneCall/Incall_ic_cardtype_1.png", UriKind.Relative));
                    break;
                case "1":
                    CardTypeImg = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../../Static/res/images/PhoneCall/Incall_ic_cardtype_2.png", UriKind.Relative));
                    break;
            }
        }

    }

    public class PhoneModelMessage
    {
        private string phoneModel;


        public string PhoneModel { get => phoneModel; set => phoneModel = value; }
    }

    public class PowerinfoMessages
    {
        private string powerinfo;


        public String Powerinfo { get => powerinfo; set => powerinfo = value; }
    }

    public class RestartWebSocketMessage
    {
    }

    class ShowClearButton
    {
    }

    public class ShowErrorInfoMessage
    {
        public string ErrorMsg { get; set; }
    }

    /// <summary>
    /// Same shape as ShowErrorInfoMessage but a distinct type, so a receiver can tell the two
    /// apart.
    /// </summary>
    public class ShowErrorInfoMessage4Cast
    {
        public string ErrorMsg { get; set; }
    }

    public class ShowFailedCheckingMessage
    {
    }

    public class ShowFileTransferMaskMessage
    {
        public bool ShowMask { get; set; }
    }

    public class ShowGuideWinUMessage
    {
    }

    public class ShowImCastMessage
    {
    }

    public class ShowMultCallMessage
    {
    }

    public class CloseMultCallMessage
    {
    }
    class ShowNonNotification
    {
    }

    class ShowNotifyMessage
    {
    }

    public class ShowPrivacyWinMsg
    {
        /// <summary>
        /// 要求手机提供的信息类型
        /// </summary>
        public View.MaskWindows.MaskType MaskType { get; set; }

        /// <summary>
        /// 同意授权类型
        /// </summary>
        public int AcceptType { get; set; }

        /// <summary>
        /// AcceptType授权来源
        /// </summary>
        public int MsgSource { get; set; }

        /// <summary>
        /// Leaves MaskType at its enum's default value and both ints at 0.
        /// </summary>
        public ShowPrivacyWinMsg()
        {

        }

        /// <summary>
        /// Sets all three values at once and stores them as given, with no range check.
        /// </summary>
        public ShowPrivacyWinMsg(View.MaskWindows.MaskType maskType, int acceptType, int msgSource)
        {
            MaskType = maskType;
            AcceptType = acceptType;
            MsgSource = msgSource;
        }
    }

    public class ShowQuestionCheck
    {
        public int ErrorInfo { get; set; }
    }

    public class ShowSafeMaskMessage
    {
        /// <summary>
        /// Defaults to -1, so a message sent without a display id can be told apart from display 0.
        /// </summary>
        private int displayId = -1;
        public int DisplayId { get => displayId; set => displayId = value; }
    }


    public class HideSafeMaskMessage
    {
        /// <summary>
        /// Same -1 default as ShowSafeMaskMessage.
        /// </summary>
        private int displayId = -1;
        public int DisplayId { get => displayId; set => displayId = value; }
    }

    public class ShowToastMessage
    {
        public string ContentStr { get; set; }
        /// <summary>
        /// Defaults to true, so the sender must set AutoClose to false explicitly to turn it off.
        /// </summary>
        private bool autoClose = true;
        public bool AutoClose { get => autoClose; set => autoClose = value; }
    }

    public class SizeChangedMessage
    {
        public double NewWidth { get; set; }
        public double NewHeight { get; set; }
    }

    public class StartDragMessage
    {
    }

    public class StartMirroEndMessage
    {
        public bool StartResult { get; set; }
    }

    public class SystemPowerSuspendMessage
    {
    }

    class TipShowMessge
    {
    }

    class TipShowSrcIconMessage
    {
    }

    public class TouPingWinMessage
    {
        public string str;
    }

    public class UpdateSettingMessage
    {
        /// <summary>
        /// Holds both a bool and an int value slot beside an int ChangeType; nothing here ties a
        /// ChangeType to one slot, and the slot a sender leaves alone keeps its default.
        /// </summary>
        public int ChangeType { get; set; }
        public bool ChangeBoolValue { get; set; }
        public int ChangeIntValue { get; set; }
        public bool IsNeedShowNewTips { get; set; }
    }

    public class VirtualNavigationMessage
    {
        /// <summary>
        /// NotKeepPosition starts true and FromPhoneCMD starts false. The two state fields are
        /// nullable, so null means the sender did not set that state.
        /// </summary>
        private bool _NotKeepPosition = true;
        private bool _FromPhoneCMD = false;
        private Commonlib.Navigationbar_state? bar_state;
        private Commonlib.screen_state? _screen_state;

        public Commonlib.Navigationbar_state? Bar_state { get => bar_state; set => bar_state = value; }
        public Commonlib.screen_state? Screen_state { get => _screen_state; set => _screen_state = value; }
        public bool NotKeepPosition { get => _NotKeepPosition; set => _NotKeepPosition = value; }
        public bool FromPhoneCMD { get => _FromPhoneCMD; set => _FromPhoneCMD = value; }
    }

    public class WifiDirectErrorMessage
    {
    }

    public class WifiDriverVertionTooLowMessage
    {
        /// <summary>
        /// 弹窗需要，同时不在界面中显示
        /// </summary>
        public bool IsShowMsgDirectly { get; set; } = false;
    }

    public class CastMessages
    {
    }

    public class CloseCastDisMessages
    {
    }

    public class CloseDialogMessage
    {
        public bool ReStart { get; set; }
    }

    public class EndingDialogShowMessage
    {
    }

    public class FullSrcDialogMessage
    {
    }

    public class KeepDialogMessage
    {
    }

    public class MaxDialogMessage
    {
    }

    public class MinDialogMessage
    {
    }

    public class NaAppDialogMessage
    {
    }

    public class NaBackDialogMessage
    {
    }

    public class NaMainDialogMessage
    {
    }

    /// <summary>
    /// Carries the phone name and power info together as two strings, each null until set.
    /// </summary>
    public class ShowHomeMessages
    {
        private string phoneName;
        private string powerinfo;




        public String PhoneName { get => phoneName; set => phoneName = value; }

        public String Powerinfo { get => powerinfo; set => powerinfo = value; }
    }



}
