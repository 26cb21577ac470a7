using log4net;

namespace ovmWebSocketService
{
    /// <summary>
    /// State shared by the OShare transfer classes. Only one transfer, sending or receiving, runs
    /// at a time: bTransfering is set when one starts and cleared when it ends.
    /// </summary>
    public static class OvmConstant
    {
        public static bool bTransfering = false;

        public static readonly ILog logCommon = LogManager.GetLogger("OShare");
    }

    /// <summary>
    /// The states of an OShare device row (OShareDevice.State) while files are sent to it. Each
    /// has its text in OShareDevice.TxtState; the error states share their numbers with the
    /// status codes of the transfer (see WebSocketServerHandler).
    /// </summary>
    public static class OShareConstantDefine
    {
        public const int STATE_ERROR_RECEIVER_INTERRUPT = 301;
        public const int STATE_ERROR_DEVICE_REFUSE = 302;
        public const int STATE_ERROR_DEVICE_NOSPACE = 303;
        public const int STATE_TRANSFER_REJECT_WITHOUT_CLICK = 304;
        public const int STATE_CONNECTING = 320;
        public const int STATE_START_SEND = 321;
        public const int STATE_WAITIING_DEVICE_ANSWER = 340;
        public const int STATE_END_SEND_OK = 360;
    }

    /// <summary>
    /// The sending side's view (OShareContentUserCtrl): told when the file server listens, when
    /// the peer accepted and the bytes start to flow, and of each status of the transfer.
    /// </summary>
    public interface IOShareIOFileCallback
    {
        void noticeWifiConnected();

        void BeginSend();

        void SetFileTransStatus(int status);
    }
}
