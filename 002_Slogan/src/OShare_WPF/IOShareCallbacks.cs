namespace OShare_WPF
{
    /// <summary>
    /// The sending view (OShareContentUserCtrl): the events of PCOVM.dll that
    /// OShareServerManager forwards to it.
    /// </summary>
    public interface IOShareSendFileCallback
    {
        void onRefuseP2Psend();

        void OnOvmCommon(string commonEvent, int status, int errcode, string simpleContent);

        void onReceiveBleDevInfo(string blemac, string devicename, string companyid, string deviceType, string deviceid);

        void onSendP2PConflictCallback();
    }

    /// <summary>
    /// The receiving view (OShareReceiverWindow): a Wi-Fi Direct conflict that PCOVM.dll reports
    /// through OShareClientManager, for the user to accept or refuse.
    /// </summary>
    public interface IOShareReceiveFileCallback
    {
        void onRecvP2PConflict(string deviceName, string deviceId);
    }
}

namespace ovmWebSocketService
{
    /// <summary>
    /// OShareServerManager as the view sees it: where the view leaves the files it is about to
    /// send.
    /// </summary>
    public interface IOShareSendFileCallback3
    {
        void SetSendFile(OShare_WPF.SendFileClass sf);
    }
}
