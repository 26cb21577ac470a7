using System;
using System.Runtime.InteropServices;
using Commonlib;
using Slogan.Model.FileTranInfo;
using Slogan.Model.JsonMedol;

namespace Slogan.CommManager
{
    /// <summary>
    /// The native side of LoadDll: the callbacks HeySynergyFun.dll calls back into, the function
    /// pointer types its exports are called through (GetProcAddress + GetDelegateForFunctionPointer),
    /// and the structures and codes they carry. Each signature follows the managed method handed
    /// to it or the way the export's result is read.
    /// </summary>
    public partial class LoadDll
    {
        #region 账号、日志

        /// <summary>
        /// Every instance of this or any other callback type given to the native side must stay
        /// referenced from managed code for as long as the native side may call it. The marshaller
        /// only builds a thunk for the call, and once the delegate is collected a later native call
        /// jumps into freed memory.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TokenInvalidCallBack();

        /// <summary>
        /// Each byte array goes over as a pointer to its first element with no length of its own,
        /// so any terminator the native side reads up to has to be inside the array. userInfo is a
        /// buffer the caller supplies, and length goes in and comes back through ref.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int AccountProxy_LoginAndGetUserInfoAct(byte[] accessToken, byte[] ssoId, byte[] domain, IntPtr userInfo, ref int length);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int AccountProxy_LogoutAct();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int AccountProxy_RegisterCallbackAct(TokenInvalidCallBack callBack);

        /// <summary>
        /// One line of the native log and its level (1 info, 2 error, other debug).
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate void CallbackType_SaveLog(string msg, int level);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RegisterSaveLogDel(CallbackType_SaveLog callback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FlushLogWriteToFile();

        /// <summary>
        /// content arrives as a bare pointer with no size. url is copied to a null-terminated ANSI
        /// string for the duration of the call only.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int UpLoad_Del(byte[] content, [MarshalAs(UnmanagedType.LPStr)] string url);

        #endregion

        #region 文件传输

        /// <summary>
        /// One received chunk of a file dragged from the phone; 0 to go on, -1 to stop.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_ReadFileV3CallBack(IntPtr data, int size);

        /// <summary>
        /// The FileTran structures in these callbacks are passed by value, so their managed layout
        /// has to match the native one field for field.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CS_API_CreateFileCallBack(FileTran.FileResultRedef result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CS_API_WriteFileCallBack(FileTran.FileStatusRedef status);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CS_API_ReadFileCallBack(FileTran.FileDataRedef data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CS_API_DeleteFileCallBack(FileTran.FileResultRedef result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CS_API_OpenFileCallBack(FileTran.FileResultRedef result);

        /// <summary>
        /// One chunk of a file the phone writes to this PC.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CS_API_GetPhoneWriteFile2PCCallBack(FileTran.FileDataRedef data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CS_API_RegisterConnectReportCallBack(IntPtr data, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_IsReceiveFile(int fileNumber);

        /// <summary>
        /// data goes over as a pointer to element 0, and size is the only bound the native side
        /// sees, so size must not exceed data.Length.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ByteBufferDele(byte[] data, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NoArgDele();

        #endregion

        #region 剪切板、通知、输入法

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CutBoardCallBack(IntPtr pdata, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SendCutBoardCallBack(IntPtr pdata, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CutBoardCallBack2(IntPtr pdata, int size);

        /// <summary>
        /// As a delegate return or parameter, bool marshals by default as a 4-byte Win32 BOOL, not
        /// a single byte. The native side has to return an int-sized value, and any nonzero value
        /// reads as true.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool UpdateRankingCallBack(IntPtr pdata, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool AddNotificationCallBack(IntPtr pdata, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool DeleteNotificationCallBack(IntPtr pdata, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool ErrorNotificationCallBack(IntPtr data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool ConnectStatusCallBack(IntPtr data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool ConsumerDeleteKeyCallBack(IntPtr pdata, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool NotificationClickedCallBack(IntPtr data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool ActionClickedCallBack(IntPtr data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ErrorNotificationDele(ErrorNotificationCallBack callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ConnectStatus(ConnectStatusCallBack callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SendIMECallBack(IntPtr pdata, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SendIMEDele(byte[] data, int size, SendIMECallBack callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SendPCInfoDel(byte[] data, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RevInfoFromPhone_CallBack(IntPtr ptr, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RegisterGetPhoneInfoDel(RevInfoFromPhone_CallBack callBack);

        #endregion

        #region 音频

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ActDeviceDel(int state);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int AudioCaptureDel(int value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SetUseAACDel(int value);

        /// <summary>
        /// names and lengths reach native code as raw pointers, so capacity is the only bound it
        /// sees and must not exceed either array's length. [In, Out] copies what the native side
        /// writes into lengths back to the array, and count comes back through ref.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetAudioDeviceDel(int type, IntPtr[] names, [In, Out] int[] lengths, int capacity, ref int count);

        /// <summary>
        /// long is 64 bits on every platform, so deviceid has to be a 64-bit integer on the native
        /// side too, whatever the process bitness.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RevAudioDataDel(long deviceid, IntPtr ptr, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int InitPlayerCallbeackDel(long deviceid, int rate, int maskchannel, int encoding);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ClosePlayerCallbeackDel(long deviceid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RegistGetPcPcmInfoDataDel(RevAudioDataDel callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RegistInitPlayerCallbackDel(InitPlayerCallbeackDel callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RegistClosePlayerCallbackDel(ClosePlayerCallbeackDel callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Write_Speaker_DataDel(IntPtr data, int len);

        #endregion

        #region 投屏、DFM

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void GetSizeCallBack(int nRet, int nWidth, int nHeight);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void GetRotationCallBack(int nRet, byte bRotation);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetSizeDele(GetSizeCallBack callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetRotationDele(GetRotationCallBack callBack);

        /// <summary>
        /// The stream information the phone reports before the M1-M7 handshake of a cast.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CallbackType_MD(IntPtr data, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CallbackType_MDDele(CallbackType_MD callBack);

        /// <summary>
        /// CharSet.Unicode makes file_path and android_path arrive as UTF-16 strings, copied into
        /// managed strings before the callback body runs.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private delegate void onDfmFileOpCallBack(int status, string file_path, string android_path);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void onDfmCallBack(int status);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RegisterCallback(onDfmFileOpCallBack fileOpCallBack, onDfmCallBack dfmCallBack);

        /// <summary>
        /// A char[] goes over as UTF-16 units exactly as stored, and no terminating zero is
        /// appended. If the native side needs one, it must already be in the array.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private delegate int InitDfmDel(char[] path);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int UninitDfmDel();

        /// <summary>
        /// url is a buffer the caller allocates, and [In, Out] copies what the native side writes
        /// back into it. length goes in and comes back through ref.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private delegate int SetFileSharedDel(char[] path, [In, Out] char[] url, ref int length);

        #endregion

        #region OAF、WebSocket、手机信息

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int PBtsdk_StartBluetooth();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int PBtsdk_StopBluetooth();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int POAF_CreateQRInfo();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void phoneInfoCallBack(IntPtr data, int length);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int phoneInfoInfoDele(phoneInfoCallBack callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int PhoneInfo_InitCallBack(int port);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int PhoneInfo_EndCallBack();

        /// <summary>
        /// Because the result is typed as a raw pointer, the marshaller neither copies nor frees
        /// the memory behind it. It has to be read while the native side keeps that memory valid.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr PhoneControl_GetWSInfoCallBack();

        /// <summary>
        /// All seven arguments stay raw native pointers, and none is turned into a managed string
        /// by the marshaller.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CS_API_Register_OAF_Connect_StateCallBack(IntPtr localip, IntPtr peerName, IntPtr peerip, IntPtr peerMac, IntPtr preState, IntPtr curState, IntPtr errCode);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_Register_OAF_Connect_StateInfoDele(CS_API_Register_OAF_Connect_StateCallBack callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetPCConnStateCallBack(ConnState CS, IntPtr ptr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SetPCConnStateDele(ConnState cs, SetPCConnStateCallBack callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_WebSocketSendMessageDele(byte[] data, int length, int messageType);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_StopWebSocket();

        /// <summary>
        /// kd goes over as a pointer to its first byte without a length of its own.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_StartWebSocketCallBack(int port, byte[] kd, int o, int l);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CallbackStopWebsOffer();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_CancelWebsocketOfferDel(CallbackStopWebsOffer callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackType_oafServiceStarted(int value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackType_oafServiceStopped();

        /// <summary>
        /// CharSet.Ansi converts each string to the system ANSI code page for the duration of the
        /// call, and characters that code page cannot hold are replaced. The two callbacks passed
        /// in must stay referenced as long as they may be called.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int CS_API_ICDF_OAF_InitDele(string path, string appname, CallbackType_oafServiceStarted startedCallBack, CallbackType_oafServiceStopped stoppedCallBack, string logPath, int enableLog);

        /// <summary>
        /// isAp goes over as a 4-byte BOOL, not a single byte.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_CallQRCodeDele(bool isAp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_CancelBleConn_DELE();

        /// <summary>
        /// ref passes a pointer to the caller's deviceid, so the native side fills that very struct
        /// in place.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_GetDeviceIdDel(ref oafDeviceIdInfo_t deviceid);

        /// <summary>
        /// The result of starting (Connected) or ending (Disconnected) the wait for a phone's
        /// accessory link, and the link itself coming up or going down.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CallbackType_startAcceptConnected(int value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CallbackType_startAcceptDisconnected(int value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CallbackType_onAccessoryConnected(int value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CallbackType_onAccessoryDisconnected(int value);

        /// <summary>
        /// The four callbacks passed here must each stay referenced until the native side can no
        /// longer raise them. localIp is an ANSI copy made for this call only.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int CS_API_StartAcceptOAFAccessoryDele(string localIp, int conType, CallbackType_startAcceptConnected startConnected, CallbackType_startAcceptDisconnected startDisconnected, CallbackType_onAccessoryConnected connected, CallbackType_onAccessoryDisconnected disconnected);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int CS_API_StopAcceptOAFAccessoryDele(string localIp, int conType);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int CS_API_StartOAFAdvertiseDele(int type, int timeOut, string localDevName, int nameLength);

        /// <summary>
        /// Like the other bool parameters here, unexpected goes over as a 4-byte BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_StopOAFAdvertiseDele(bool unexpected);

        /// <summary>
        /// ref passes the peer by pointer. The pair callbacks below instead receive oafPeerInfo_t
        /// by value, as a copy.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int OAFPeerDele(ref oafPeerInfo_t pDevice, int value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_DisconnectOAFPeerDele(ref oafPeerInfo_t pDevice);

        #endregion

        #region 配对事件（OAF）

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool CS_API_RegisterPairEventCbs_Part1CallBack(int adEvt, int errCode, IntPtr ctx);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool CS_API_RegisterPairEventCbs_Part2CallBack(IntPtr pDeviceptr, IntPtr ctx);

        /// <summary>
        /// authInfo arrives as an ANSI string copied into a managed one. pDevice is a by-value
        /// copy, so changing it never reaches the native side.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate bool CS_API_RegisterPairEventCbs_Part3CallBack(oafPeerInfo_t pDevice, string authInfo, IntPtr ctx);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool CS_API_RegisterPairEventCbs_Part4CallBack(oafPeerInfo_t pDevice, int errCode, IntPtr ctx);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate bool CS_API_RegisterPairEventCbs_Part5CallBack(oafPeerInfo_t pDevice, string localIp, int preStateEvt, int nowStateEvt, int channeltype, int mccType, int errCode, IntPtr ctx);

        /// <summary>
        /// qrCodeInfo_t arrives by value, so its managed layout must match the native struct
        /// exactly.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool CS_API_RegisterPairEventCbs_Part6CallBack(qrCodeInfo_t pQRCodeInfo, QcodeErrCode_t errCode, IntPtr ctx);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool CS_API_RegisterPairEventCbs_Part7CallBack(CancelBleEvt cancelResult, QcodeErrCode_t errCode);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_RegisterPairEventCbs_Part1Dele(CS_API_RegisterPairEventCbs_Part1CallBack callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_RegisterPairEventCbs_Part2Dele(CS_API_RegisterPairEventCbs_Part2CallBack callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_RegisterPairEventCbs_Part3Dele(CS_API_RegisterPairEventCbs_Part3CallBack callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_RegisterPairEventCbs_Part4Dele(CS_API_RegisterPairEventCbs_Part4CallBack callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_RegisterPairEventCbs_Part5Dele(CS_API_RegisterPairEventCbs_Part5CallBack callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_RegisterPairEventCbs_Part6Dele(CS_API_RegisterPairEventCbs_Part6CallBack callBack);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_RegisterPairEventCbs_Part7Dele(CS_API_RegisterPairEventCbs_Part7CallBack callBack);

        #endregion

        #region ONet

        /// <summary>
        /// result is exactly one unsigned byte here, matching an unsigned char on the native side.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnAdvertis_Del(IntPtr ptr, byte result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnONetPair_Del(IntPtr ptr, int errCode);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnPair_Del(IntPtr ptr, byte result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnChannelConn_Del(IntPtr ptr, byte result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnProtocolConn_Del(IntPtr ptr, byte result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnRegAppResult_Del(IntPtr ptr, int result, int appId);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnONetDataBusStatus_Del(IntPtr ptr, DbsStatus status);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnUnRegAppResult_Del(IntPtr ptr, int result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTopicResult_Del(IntPtr ptr, int result);

        /// <summary>
        /// topicPtr and msgPtr stay raw native pointers, and result is an unsigned 32-bit value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnONetTopicReceived_Del(IntPtr ptr, IntPtr topicPtr, int topicTag, IntPtr msgPtr, uint result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnONetFileProgress_Del(IntPtr ptr, FileProgress status, long progress, int errCode);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnFileProgress_Del(IntPtr ptr, FileProgress status, long progress, int errCode);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnStartAccessory_Del(IntPtr ptr, int result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnStopAccessory_Del(IntPtr ptr, int result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnStopAllAccessory_Del(IntPtr ptr, int result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnOnetSndD2DResult_Del(IntPtr ptr, int result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnOnetBuildP2PConn_Del(IntPtr ptr, byte result);

        /// <summary>
        /// deviceIdPtr stays a raw pointer; nothing is copied out of it by the marshaller.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnOnetDeviceId_Del(IntPtr ctx, uint deviceType, IntPtr deviceIdPtr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnONetQRCodeResult_Del(IntPtr ctx, qrCodeInfo_t qrInfo, int errCode);

        /// <summary>
        /// ONetDetailConnInfo_t arrives by value, so its Sequential layout below, padding included,
        /// must match the native struct.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnONetChannelConn_Del(IntPtr ctx, ONetDetailConnInfo_t info);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void onONetRegisterNearbyDeviceChanged_Del(IntPtr ctx, short result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void onONetAccessoryStatusChanged_Del(IntPtr ctx, ConnectionFlagInfo_t info);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnONetNotifyRemoteAccountStatus_Del(IntPtr ptr, byte isLogout, ushort accountType);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnONetErrorCodeNotify_Del(IntPtr ctx, short result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnONetPairRequest_Del(IntPtr ptr, oafPeerInfo_t pDevice);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnONetCancelBleStatus_Del(IntPtr ctx, CancelBleEvt cancelEvt, QcodeErrCode_t errCode);

        /// <summary>
        /// isLanConnected is a 4-byte BOOL here, unlike the single-byte flags of
        /// ConnectionFlagInfo_t. pInfo stays a raw pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void onONetDetailLANInfoNotify_Del(IntPtr ptr, bool isLanConnected, IntPtr pInfo);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void onONetGetDetailLANInfoCallback_Del(IntPtr ptr, bool isLanConnected, IntPtr pInfo);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void onPantaSetConnHoldingCallback_Del(IntPtr ctx, short result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void onPeerDeviceNameChanged_Del(IntPtr ptr, IntPtr namePtr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void onONetSetAccountToken_Del(IntPtr ctx, short result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void onNotifyONetAccountLoginStatus_Del(IntPtr ctx, short result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void onONetAcceptPair_Del(IntPtr ctx, int result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void onONetRejectPair_Del(IntPtr ctx, int result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackType_CleanICDFNotify_Del(int type);

        /// <summary>
        /// This call returns uint, while the other ONet calls return int. A native -1 therefore
        /// reads as 4294967295 here, and a check for a negative result would never match. The
        /// string arguments are ANSI copies.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate uint ONet_Advertise_Del(string domain, string ssoId, int proType, int pairType, string localDevName, OnAdvertis_Del onAdvertise, OnONetPair_Del onPair, OnONetChannelConn_Del onChannelConn, OnONetNotifyRemoteAccountStatus_Del onRemoteAccountStatus, int timeOut, bool isAccountLogin, int switchState);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_StopAdvertise_Del(int proType, int pairType, string localDevName, OnAdvertis_Del onAdvertise, OnONetPair_Del onPair, OnONetChannelConn_Del onChannelConn, OnONetNotifyRemoteAccountStatus_Del onRemoteAccountStatus);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ONet_StartPair_Del(int proType, int pairType, OnPair_Del onPair);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ONet_StartChannel_Del(int proType, int pairType, OnChannelConn_Del onChannelConn);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ONet_StartProtocolConnect_Del(int proType, int pairType, OnProtocolConn_Del onProtocolConn);

        /// <summary>
        /// urn is a string here, while Publish and PublishFile take it as an int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_SendData_Del(int appId, string urn, IntPtr data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_SendDataByParameter_Del(int appId, int proType, int connType, string urn, IntPtr data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_RegisterApp_Del(string appName, int proType, int connType, OnRegAppResult_Del onRegAppResult, OnONetDataBusStatus_Del onDataBusStatus);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_UnregisterApp(string appName, OnUnRegAppResult_Del onUnRegAppResult);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_CreatePublisher_Del(int appId, string topics, OnTopicResult_Del onTopicResult);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_RemovePublisher_Del(int appId, string topics, OnTopicResult_Del onTopicResult);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_CreateSubscribe_Del(int appId, string topics, OnTopicResult_Del onTopicResult, OnONetTopicReceived_Del onTopicReceived, OnONetFileProgress_Del onFileProgress);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_RemoveSubscribe_Del(int appId, string topics, OnTopicResult_Del onTopicResult);

        /// <summary>
        /// urn is an int here but a string in SendData and SendDataByParameter.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_Publish_Del(int appId, int urn, OnTopicResult_Del onTopicResult, string topic, int topicTag, string msg);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_PublishFile_Del(int appId, int urn, OnFileProgress_Del onFileProgress, string topic, int topicTag, string filePath);

        /// <summary>
        /// epType is a single unsigned byte.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_StartAccessory_Del(int conType, byte epType, string localAddr, OnStartAccessory_Del onStartAccessory);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_StopAccessory_Del(int conType, int isAutoConnect, string localAddr, OnStopAccessory_Del onStopAccessory);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_StopAllAccessory_Del(int conType, int isAutoConnect, string localAddr, OnStopAllAccessory_Del onStopAllAccessory);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ONet_StartScreenNego_Del(int proType, int pairType, int isForceNego, OnOnetSndD2DResult_Del onSndD2DResult, OnOnetBuildP2PConn_Del onBuildP2PConn);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ONet_GetDeviceID_Del(int deviceType, OnOnetDeviceId_Del onDeviceId);

        /// <summary>
        /// strlen of a native UTF-8 string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate UIntPtr ONet_STRLEN_Del(IntPtr str);

        /// <summary>
        /// Ten callbacks go in with one call, and each must stay referenced for as long as ONet may
        /// raise that event.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RegisterONetNearbyDeviceChanged_Del(int reserved, onONetRegisterNearbyDeviceChanged_Del onNearbyDeviceChanged, onONetAccessoryStatusChanged_Del onAccessoryStatusChanged, OnONetNotifyRemoteAccountStatus_Del onRemoteAccountStatus, OnONetErrorCodeNotify_Del onErrorCode, OnONetPairRequest_Del onPairRequest, OnONetChannelConn_Del onChannelConn, OnONetQRCodeResult_Del onQRCodeResult, OnONetCancelBleStatus_Del onCancelBleStatus, onONetDetailLANInfoNotify_Del onDetailLANInfo, onPeerDeviceNameChanged_Del onPeerDeviceNameChanged);

        /// <summary>
        /// The three strings are converted to the ANSI code page for this call only.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate int ONet_AccountToken_Del(string accountToken, string domain, string ssoId, onONetSetAccountToken_Del onSetAccountToken, OnONetNotifyRemoteAccountStatus_Del onRemoteAccountStatus);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ONet_NotifyONetAccountLoginStatus_Del(int isLoginStatus, onNotifyONetAccountLoginStatus_Del onLoginStatus);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ONet_AcceptONetPair_Del(int reserved, onONetAcceptPair_Del onAcceptPair);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ONet_RejectONetPair_Del(int reserved, onONetRejectPair_Del onRejectPair);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CS_API_NotifyICDFClean_Del(CallbackType_CleanICDFNotify_Del callBack);

        #endregion

        #region 电源通知

        /// <summary>
        /// PDEVICE_NOTIFY_CALLBACK_ROUTINE of PowerRegisterSuspendResumeNotification.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int DeviceNotifyCallbackRoutine(IntPtr context, int type, IntPtr setting);

        /// <summary>
        /// Windows keeps the function pointer made from Callback until the registration is removed,
        /// so the delegate must stay referenced until then. The field order, Callback then Context,
        /// matches the native structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
        {
            public DeviceNotifyCallbackRoutine Callback;
            /// <summary>
            /// Windows passes this value back unchanged as the context argument of the callback.
            /// </summary>
            public IntPtr Context;
        }

        #endregion

        #region 结构体与状态码

        /// <summary>
        /// The link to the phone as ONet reports it when the channel state changes. The strings are
        /// native (ANSI/UTF-8) pointers, ip points to the phone's IPv4 address.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ONetDetailConnInfo_t
        {
            /// <summary>
            /// The four strings stay raw pointers. The marshaller neither copies their text nor
            /// keeps it alive.
            /// </summary>
            public IntPtr oafPeerDevName;
            public IntPtr oafPeerDevType;
            public IntPtr localIp;
            public IntPtr ip;
            /// <summary>
            /// OnetChannelState is int-sized, so each of these takes 4 bytes, as an int field
            /// would.
            /// </summary>
            public OnetChannelState preStateEvt;
            public OnetChannelState nowStateEvt;
            public int channelType;
            public int mccType;
            /// <summary>
            /// A single byte followed by ints means Sequential layout inserts three padding bytes
            /// here, so phoneApChannel starts on a 4-byte boundary. This matches a C struct under
            /// default alignment.
            /// </summary>
            public byte isWifiPaired;
            public int phoneApChannel;
            public int pcApChannel;
            public int p2pChannel;
            public int errCode;
        }

        /// <summary>
        /// The local-network link to the phone; localSsid is a native UTF-8 string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ONetDetailLANInfo_t
        {
            public IntPtr localSsid;
            public int socketScore;

            /// <summary>
            /// MemberwiseClone copies the fields only. The clone shares localSsid with the original
            /// and points at the same native text.
            /// </summary>
            public ONetDetailLANInfo_t CloneNew()
            {
                return (ONetDetailLANInfo_t)MemberwiseClone();
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ConnectionFlagInfo_t
        {
            /// <summary>
            /// Each flag is one byte, so the struct is 3 bytes with no padding.
            /// </summary>
            public byte isWifiConnected;
            public byte isBTConnected;
            public byte isLANConnected;
        }

        /// <summary>
        /// The data bus state: above 0 the D2D channel is up, above 1 topics can be published.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DbsStatus
        {
            /// <summary>
            /// Two single bytes make a 2-byte struct. Under the rule above, status 1 means D2D is
            /// up but topics cannot be published yet, and status 2 allows both.
            /// </summary>
            public byte status;
            public byte remoteOnetVer;
        }

        /// <summary>
        /// The state of an ONet file transfer; the client only logs its progress.
        /// </summary>
        public enum FileProgress
        {
        }

        /// <summary>
        /// nowStateEvt/preStateEvt of a channel: the same 0..3 as the OAF part-5 callback.
        /// </summary>
        public enum OnetChannelState
        {
            INIT = 0,
            WIFI_INIT = 1,
            HEART_TIMEOUT = 2,
            CONN_BREAK = 3
        }

        /// <summary>
        /// The underlying type is uint, so a value of this enum takes 4 unsigned bytes.
        /// </summary>
        public enum Qcode_desc_t : uint
        {
            QRCODE_OK = 0,
            ERR_FAILD = 1,
            ERR_NETWORK_DISCONNECT = 2
        }

        /// <summary>
        /// ConstDefine.PairType / OAFPairType: 0 is the first (P2P) pairing, 4 the senseless
        /// multi-device pairing.
        /// </summary>
        public enum PairType_t
        {
            ONET_PAIR_INIT = 0,
            ONET_PAIR_MP = 4
        }

        /// <summary>
        /// Pair types below APPRELAY are the ones a user starts (QR code, search).
        /// </summary>
        public enum CommEngineMode
        {
            /// <summary>
            /// Only the boundary is named. Pair type 0 (PairType_t.ONET_PAIR_INIT) is below it,
            /// while 4 (ONET_PAIR_MP) equals it and so is not below.
            /// </summary>
            APPRELAY = 4
        }

        public enum OnetProtType
        {
            PROT_BLUETOOTH = 0
        }

        public enum RemoteAccountResult_t
        {
            SAMEACCOUNT = 0,
            NOTLOGIN = 1
        }

        public enum OnetSenselessSwitch
        {
            OFF = 0,
            ON = 1
        }

        /// <summary>
        /// The answer to a P2P conflict (ResP2pOccupyStatus): 2 go on, 1 give up.
        /// </summary>
        public enum OAFA2O_Status
        {
            OAFA2O_DISABLE = 1,
            OAFA2O_ENABLE = 2
        }

        /// <summary>
        /// StartConnectP2P's result: -1 failed or timed out, -2 the user gave up a conflict.
        /// </summary>
        public enum P2P_CALLBACK_CODE
        {
            CS_ONET_CONFLICT_NO_ERR = 0,
            CS_ONET_CONFLICT_ERR = -1,
            CS_ONET_CONFLICT_EXIT = -2
        }

        /// <summary>
        /// ConstDefine.OAFPairType (the phone's verStatus): 0 P2P, 1 Bluetooth, -1 not paired.
        /// </summary>
        public enum OAFPairType_t
        {
            /// <summary>
            /// OAF_BT_OK is 1 here but 2 in ConnectChannel. The two enums hold different codes, so
            /// a value of one cannot be cast to the other.
            /// </summary>
            OAF_NO_PAIR = -1,
            OAF_BT_OK = 1
        }

        /// <summary>
        /// ConnectOkMessage.ConType: the channel the phone is connected on.
        /// </summary>
        public enum ConnectChannel
        {
            /// <summary>
            /// OAF_BT_OK is 2 here but 1 in OAFPairType_t, so the two enums are not
            /// interchangeable.
            /// </summary>
            OAF_WIFI_OK = 1,
            OAF_BT_OK = 2
        }

        /// <summary>
        /// The accessory link to accept (StartAcceptOAFAccessoryMessage.ConType): 1 after a QR
        /// code pairing, 2 to a paired (remembered) phone.
        /// </summary>
        public enum ConectType
        {
            QRCODE = 1,
            AUTO = 2
        }

        public enum ErrCode
        {
            OAFERR_OK = 0
        }

        /// <summary>
        /// The phone's API levels (ConstDefine.ApiLevel) the client compares against.
        /// </summary>
        public enum ONet_Api_Level
        {
            /// <summary>
            /// For example, a phone at level 1250 lies between SafeMask (1210) and Common_P_OS
            /// (1300).
            /// </summary>
            ONet_Api_Level_SafeMask = 1210,
            ONet_Api_Level_Common_P_OS = 1300
        }

        /// <summary>
        /// ClosePhoneCallMsg.CloseReason: 3 is the phone stopping the ring on the PC.
        /// </summary>
        public enum PhoneCallCloseReason
        {
            反馈消失 = 3
        }

        #endregion
    }
}
