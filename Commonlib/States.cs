namespace Commonlib
{
    /// <summary>
    /// Connection state between this PC and the phone, kept in Global.ConnedState and passed in
    /// the connection messages.
    /// </summary>
    public enum ConnState
    {
        None,
        NotConnect,
        Connecting,
        Conning,
        Connected,
        ConnTimeOut,
        CastConnected,
        CONN_START,
        CS_CONNING_NULL,
        online,
        offline,
        conned,
        connected,
        RESUMING,
        Connectted,
        Conn_QRCodeSure,
        CONN_IDLE,
        BT_CONN_REMEBER_DEVICE,
        BT_CONN_AUTO_RECONNECT,
        ALERT,
        wifi,
        sleep,
        retryTimeoutDisconnect,
        WifiReconning,
        Welcome,
        WORKING,
        WIFI_PC_HAS_PHONE,
        WIFI_P2P,
        WIFI_AP,
        Unconnected,
        SbIntelscreen,
        PipeConn,
        PCRWCS_VERIFIED,
        PCRWCS_PAIRING,
        PCRWCS_PAIRED,
        OnLine,
        Oaf_Connected,
        Mirror_finish,
        HiQRDisconnect,
        HiQRConnecting,
        Finished,
        FindmatchOAF,
        FindmatchAPK,
        Fail,
        Error_011,
        Disconnecting,
        Disconnected,
        DisConningState,
        Connnecting,
        ConningInState,
        ConnectPcOaf,
        Conn_WIFI_P2P,
        Conn_WIFI_AP_WithPwd,
        Conn_WIFI_AP2,
        Conn_QRCode,
        Conn_AcceptConnect,
        ConnREADY,
        Cancel,
        CS_BREAK_RECONNING,
        CONN_DISCONNECTED,
        CONN_BREAK,
        BtConnecting,
        Break_connected,
        BT_RESPONSE,
        BT_PAIRED,
        BT_HID,

        // Names the code reads for a state that it sets under another name. The phone is
        // connected: set as Connected, and as ConnOK when the phone card shows; casting, drops
        // and touches happen in that state. The link's connect states are set as Connecting,
        // Connected and Disconnecting. Working is the WORKING of the older connected view.
        ConnOK = Connected,
        Ok = ConnOK,
        CONNECTED = Connected,
        PCRWCS_CONNECTED = Connected,
        PCWLAN = Connected,
        PhoneScreenThenUSBOrWifi = Connected,
        comm = Connected,
        casting = Connected,
        Castting = Connected,
        Casting = Connected,
        HeyCasting = Connected,
        CONNECTING = Connecting,
        PCRWCS_CONNECTING = Connecting,
        PCRWCS_DISCONNECTING = Disconnecting,
        Working = WORKING
    }

    /// <summary>
    /// State of the phone's navigation bar, as the phone names it in its navigationbar_state
    /// info (parsed by name).
    /// </summary>
    public enum Navigationbar_state
    {
        Hide,
        Show,
        small,
        general,
        Not_H,
        H,
        BACK_OPEN,
        BACK_CLOSE,
        Top,
        Simple,
        FULLSCREEN,
        Bottom,
        VISIBLE,
        Shown,
        Show_title
    }

    /// <summary>
    /// State of the phone's screen, as the phone names it in its screen_state info (parsed by
    /// name). The mirroring windows keep it as a number and read 0 as a screen that is off or
    /// dark (no input goes to the phone) and 2 as one that is on: the cast window names these
    /// screen_off/screen_on, the sub-window Black_screen/Bright_screen.
    /// </summary>
    public enum screen_state
    {
        screen_off = 0,
        Black_screen = 0,
        screen_on = 2,
        Bright_screen = 2,
        strict_screen_encryption,
        screen_report,
        SN_SCREEN_STATE_FULL,
        Off_screen,
        OFF_STATE,
        Dim_screen
    }

    /// <summary>
    /// The kind of app in the phone's foreground, as the phone names it in its viewType command
    /// (parsed by name).
    /// </summary>
    public enum AppActivity
    {
        None,
        NoVALUE,
        DEFAULT,
        UNKNOW,
        ScreenRecordM2me,
        SHARE,
        QQ,
        APP_QQ,
        WeChat,
        WECHAT,
        APP_WECHAT
    }

    /// <summary>
    /// Result codes of the pairing and QR-code calls of the native bridge (cast from its int
    /// codes): each family's success is 0.
    /// </summary>
    public enum QcodeErrCode_t
    {
        ERR_SUCCEED = 0,
        QcodeErrCode_SUCCESS = 0,
        FORM_HI_APP_SUC = 0,
        ERR_UNEXPECTED = 1,
        ERR_TIMEOUT,
        ERR_WIFI_ADAPTER_FAULT,
        ERR_WIFI_UNAVAILABLE,
        ERR_INDUSTRIAL_MODE_INTERRUPT,
        ERR_EXCHANGE_HEALTHIP_FAIL,
        ERR_REJECTED_BY_USER_NOT_LANBETEC,
        ERR_PAIRING_TIMEOUT_NOT_LANBETEC,
        ERR_PAIRING_USER_AUTH_CANCELLED_NOT_LANBETEC,
        QcodeErrCode_WiFi_FailToGetClientNum,
        QcodeErrCode_error_ip,
        QcodeErrCode_qcodecannotbeConnected,
        QcodeErrCode_BlueTooth_NOTSupportBLE,
        QcodeErrCode_UsedByOtherBleOnLocalService,
        FORM_HI_APP_AUTH_FAIL,
        FORM_HI_APP_IP_CONFLICT,
        FORM_HI_APP_ACCOUNT_INVAILD,
        FORM_HI_APP_BIND_ACCOUNT_FAIL,
        FROM_HI_APP_ACCOUNT_INVALID
    }

    /// <summary>
    /// How a Bluetooth connection attempt that the PC cancelled ended: the native bridge's code,
    /// which the client only logs.
    /// </summary>
    public enum CancelBleEvt
    {
    }

    /// <summary>
    /// Kinds of notice the client shows; a notice window's message token is "Notice_" + the name.
    /// </summary>
    public enum MsgType
    {
        AppRelay
    }
}
