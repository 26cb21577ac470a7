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
        ConnOK,
        ConnTimeOut,
        CastConnected,
        CONN_START,
        CS_CONNING_NULL,
        online,
        offline,
        conned,
        connected,
        RESUMING,
        PCRWCS_CONNECTED,
        Connectted,
        Conn_QRCodeSure,
        CONN_IDLE,
        CONNECTED,
        BT_CONN_REMEBER_DEVICE,
        BT_CONN_AUTO_RECONNECT,
        ALERT,
        wifi,
        sleep,
        retryTimeoutDisconnect,
        comm,
        casting,
        Working,
        WifiReconning,
        Welcome,
        WORKING,
        WIFI_PC_HAS_PHONE,
        WIFI_P2P,
        WIFI_AP,
        Unconnected,
        SbIntelscreen,
        PipeConn,
        PhoneScreenThenUSBOrWifi,
        PCWLAN,
        PCRWCS_VERIFIED,
        PCRWCS_PAIRING,
        PCRWCS_PAIRED,
        PCRWCS_DISCONNECTING,
        PCRWCS_CONNECTING,
        OnLine,
        Ok,
        Oaf_Connected,
        Mirror_finish,
        HiQRDisconnect,
        HiQRConnecting,
        HeyCasting,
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
        Castting,
        Casting,
        Cancel,
        CS_BREAK_RECONNING,
        CONN_DISCONNECTED,
        CONN_BREAK,
        CONNECTING,
        BtConnecting,
        Break_connected,
        BT_RESPONSE,
        BT_PAIRED,
        BT_HID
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
    /// name).
    /// </summary>
    public enum screen_state
    {
        screen_on,
        screen_off,
        Bright_screen,
        Black_screen,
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
