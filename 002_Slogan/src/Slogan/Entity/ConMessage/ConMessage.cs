/*
 * Defines connection-related message types that are plain data holders with no logic. The empty
 * classes carry no data, so their type alone is the signal. The others carry addresses, a
 * connection type, peer info, a device string or a pair of states for a receiver to read from
 * their properties. Nothing here validates, links or orders these types, so each value arrives
 * exactly as it was set.
 */
using Slogan.Model.JsonMedol;

namespace Slogan.Entity.ConMessage
{
    public class disconnectOAFAccMessage
    {
    }

    public class ReConnectMessage
    {
    }

    public class ShowErrorWinMessage
    {
        /// <summary>
        /// Public field rather than a property; it stays null unless the sender assigns it.
        /// </summary>
        public string error_message;
    }

    /// <summary>
    /// Carries the local and peer addresses plus the connection type as a plain int; no range or
    /// format is checked, so any string or number set here reaches the reader unchanged.
    /// </summary>
    public class startAcceptOAFAccMessage
    {
        private string localAddr;
        private string peerAddr;
        private int conType;



        public string LocalAddr { get => localAddr; set => localAddr = value; }
        public string PeerAddr { get => peerAddr; set => peerAddr = value; }
        public int ConType { get => conType; set => conType = value; }
    }

    public class stopAcceptOAFAccMessage
    {
    }

    public class connectOAFAccMessage
    {
    }

    public class QcodeConnectionMessage
    {
        private string qcodeInfo;



        public string QcodeInfo { get => qcodeInfo; set => qcodeInfo = value; }
    }

    public class WiFiBlueToolMessage
    {
        public CallbackType CallFrom { get; set; }
    }

    /// <summary>
    /// Pairs a device string with an oafPeerInfo_t; the string stays null until set.
    /// </summary>
    public class AutoReConMessage
    {
        private string pDevice;
        private oafPeerInfo_t oafPeerInfo;



        public string PDevice { get => pDevice; set => pDevice = value; }
        public oafPeerInfo_t OafPeerInfo { get => oafPeerInfo; set => oafPeerInfo = value; }
    }

    public class AutoReConnectingMessage
    {
    }

    public class BreakFindConnectionMessage
    {
    }

    public class BreakReConMessage
    {
        /// <summary>
        /// Plain auto-property, so it reads false unless the sender sets it.
        /// </summary>
        public bool NeedSlient { get; set; }
    }

    public class ConnectingChangeMessage
    {
        private Commonlib.ConnState conningState;
        private Commonlib.ConnState connedState;
        /// <summary>
        /// All three flags start as true, so a sender that fills in only the two states produces a
        /// change marked as both automatic and a disconnect; set the flags explicitly for any other
        /// case.
        /// </summary>
        private bool isAutoCon = true;
        private bool isBreakCon = true;
        private bool isRemmber = true;

        /// <summary>
        /// 变换中的状态
        /// </summary>
        public Commonlib.ConnState ConningState { get => conningState; set => conningState = value; }
        /// <summary>
        /// 最终状态
        /// </summary>
        public Commonlib.ConnState ConnedState { get => connedState; set => connedState = value; }

        /// <summary>
        /// 表示该次状态转换是自动连接
        /// </summary>
        public bool IsAutoCon { get => isAutoCon; set => isAutoCon = value; }
        /// <summary>
        /// 表示该次状态转换是断开连接
        /// </summary>
        public bool IsBreakCon { get => isBreakCon; set => isBreakCon = value; }
    }

    public class ConnectingMessage
    {
    }

    /// <summary>
    /// Same shape as startAcceptOAFAccMessage: two address strings and an unchecked int connection
    /// type.
    /// </summary>
    public class ConnectOkMessage
    {
        private string localAddr;
        private string peerAddr;
        private int conType;
        public string LocalAddr { get => localAddr; set => localAddr = value; }
        public string PeerAddr { get => peerAddr; set => peerAddr = value; }
        public int ConType { get => conType; set => conType = value; }
    }

    public class StartAcceptOAFAccessoryMessage
    {
        /// <summary>
        /// Auto-property with no initializer, so ConType is 0 unless set.
        /// </summary>
        public int ConType { get; set; }
    }

    public class FiletransMessage
    {
        private Slogan.Model.FileTranInfo.FileStatus _FileStatus;
        /// <summary>
        /// 文件是否是从手机发送到PC
        /// </summary>
        private bool isPhonetoPC;

        /// <summary>
        /// 文件发送状态
        /// </summary>
        public Model.FileTranInfo.FileStatus FileStatus { get => _FileStatus; set => _FileStatus = value; }
        /// <summary>
        /// 文件方向
        /// </summary>
        public bool IsPhonetoPC { get => isPhonetoPC; set => isPhonetoPC = value; }
    }

    public class FindConnectionMessage
    {
    }

    /// <summary>
    /// Holds the same pair as AutoReConMessage, a device string and an oafPeerInfo_t, but as a
    /// separate type, so a receiver can tell the two apart.
    /// </summary>
    public class PhoneSureConMessage
    {
        private string pDevice;
        private oafPeerInfo_t oafPeerInfo;
   

        public string PDevice { get => pDevice; set => pDevice = value; }
        public oafPeerInfo_t OafPeerInfo { get => oafPeerInfo; set => oafPeerInfo = value; }
    }
}
