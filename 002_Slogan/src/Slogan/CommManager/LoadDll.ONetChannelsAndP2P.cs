/*
 * Wraps the exported ONet functions of the native library held in hModule. Each public
 * CS_API_ONet_* method looks up its export by name, turns the pointer into a typed delegate, and
 * forwards its arguments together with managed callbacks. It returns -1 when the export is absent
 * and the native code otherwise. Most callbacks only log or post text to the "ShowONetMsg"
 * messenger channel; the data-bus status callback releases the mresD2D and mresTopic events, which
 * screen negotiation and publishing wait on for up to three seconds. Registering an app triggers
 * creation of publishers and subscribers for all topics, and each received topic message is copied
 * into managed strings and handed to DealSubscribeMsg on the thread pool. A reference count
 * guarded by p2pRefLocker decides when the P2P link is torn down, and StartConnectP2P drives
 * negotiation while polling shared ConstDefine flags until the link is up, refused or out of time.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Collections.Concurrent;
using Commonlib;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity;
using Slogan.Entity.Message;
using Slogan.Model;
using Slogan.Dll;
using Slogan.Entity.OS13Message;
using Newtonsoft.Json;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Google.Protobuf;

namespace Slogan.CommManager
{
    public partial class LoadDll : INotifyPropertyChanged
    {
        #region CS_API_ONet_StartChannelConnect 批次
        /// <summary>
        /// Looks up the export on every call; -1 means the library has no such export, otherwise
        /// the native return code is passed through unchanged.
        /// </summary>
        public int CS_API_ONet_StartChannelConnect(int proType, int pairType)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_StartChannelConnect");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_StartChannel_Del OnetStartChannel = (ONet_StartChannel_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_StartChannel_Del));

            // Keeping the callback delegate in a member keeps it reachable, so the garbage
            // collector cannot reclaim it while native code may still invoke it after this method
            // returns; every handler property in this file follows the same create-once pattern.
            if (OnChannelConn_Handle == null)
            {
                OnChannelConn_Handle = new OnChannelConn_Del(OnChannelConn);
            }

            // Posted before the native call, so the attempt shows up even if the call fails.
            Messenger.Default.Send("CS_API_ONet_StartChannelConnect!", "ShowONetMsg");
            return OnetStartChannel(proType, pairType, OnChannelConn_Handle);
        }

        /// <summary>
        /// Native connection callback; it only reports the pointer in hex and the result byte to
        /// the ONet message channel.
        /// </summary>
        private void OnChannelConn(IntPtr ptr, byte result)
        {
            Messenger.Default.Send($"OnChannelConn:[ptr -> {ptr:X2}]" +
              $"[result -> {result}]", "ShowONetMsg");
        }
        public OnProtocolConn_Del OnProtocolConn_Handle { get; private set; }
        /// <summary>
        /// Same lookup-and-forward pattern as channel connect, with its own lazily created protocol
        /// callback and no message posted beforehand.
        /// </summary>
        public int CS_API_ONet_StartProtocolConnect(int proType, int pairType)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_StartProtocolConnect");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_StartProtocolConnect_Del ONet_StartProtocolConnect = (ONet_StartProtocolConnect_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_StartProtocolConnect_Del));

            if (OnProtocolConn_Handle == null)
            {
                OnProtocolConn_Handle = new OnProtocolConn_Del(OnProtocolConn);
            }
            int ret = ONet_StartProtocolConnect(proType, pairType, OnProtocolConn_Handle);
            return ret;
        }

        private void OnProtocolConn(IntPtr ptr, byte result)
        {
        }
        #endregion CS_API_ONet_StartChannelConnect 批次

        #region CS_API_ONet_SendData 批次
        /// <summary>
        /// The data pointer is forwarded as is: this method neither allocates nor frees the buffer,
        /// so the caller owns it.
        /// </summary>
        public int CS_API_ONet_SendData(int appId, string urn, IntPtr data)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_SendData");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_SendData_Del ONet_SendData = (ONet_SendData_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_SendData_Del));
            return ONet_SendData(appId, urn, data);
        }
        /// <summary>
        /// Variant of SendData that also passes protocol and connection type explicitly; no
        /// callback is involved, so no handler property is kept.
        /// </summary>
        public int CS_API_ONet_SendDataByParameter(int appId, int proType, int connType, string urn, IntPtr data)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_SendDataByParameter");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_SendDataByParameter_Del ONet_SendData = (ONet_SendDataByParameter_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_SendDataByParameter_Del));
            return ONet_SendData(appId, proType, connType, urn, data);
        }
        #endregion CS_API_ONet_SendData 批次

        #region CS_API_ONet_RegisterApp 批次
        /// <summary>
        /// Both registration delegates are passed to the native register call and kept here for the
        /// life of this instance.
        /// </summary>
        public OnRegAppResult_Del OnRegAppResult_Handle { get; private set; }
        public OnONetDataBusStatus_Del OnONetDataBusStatus_Handle { get; private set; }
        /// <summary>
        /// Registers the application by name; the assigned app id arrives later through
        /// OnRegAppResult and data-bus readiness through OnONetDataBusStatus.
        /// </summary>
        public int CS_API_ONet_RegisterApp(string appName, int proType, int connType)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_RegisterApp");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_RegisterApp_Del ONet_RegisterApp = (ONet_RegisterApp_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_RegisterApp_Del));

            if (OnRegAppResult_Handle == null)
            {
                OnRegAppResult_Handle = new OnRegAppResult_Del(OnRegAppResult);
            }
            if (OnONetDataBusStatus_Handle == null)
            {
                OnONetDataBusStatus_Handle = new OnONetDataBusStatus_Del(OnONetDataBusStatus);
            }
            int ret = ONet_RegisterApp(appName, proType, connType, OnRegAppResult_Handle, OnONetDataBusStatus_Handle);
            return ret;
        }

        /// <summary>
        /// Readiness is graded by status: any value above 0 records the remote ONet version and
        /// releases mresD2D, and a value above 1 also releases mresTopic. For example, status 1
        /// unblocks only screen negotiation, while status 2 unblocks negotiation and publishing.
        /// Nothing here resets either event.
        /// </summary>
        private void OnONetDataBusStatus(IntPtr ptr, DbsStatus status)
        {
            log.Info($"OnONetDataBusStatus status->{status.status} remoteOnetVer->{status.remoteOnetVer}");
            if (status.status > 0)
            {
                ConstDefine.RemoteOnetVersion = status.remoteOnetVer;
                // Set is skipped when the event field is null.
                mresD2D?.Set();
            }
            if(status.status > 1){
                mresTopic?.Set();
            }
        }

        /// <summary>
        /// True once a data-bus status above 0 has been reported; it reads the event directly, so
        /// the event must exist before this is read.
        /// </summary>
        public bool D2DIsReady{
            get=>mresD2D.IsSet;
        }

        /// <summary>
        /// Stores the assigned app id globally and then, on the thread pool, creates publishers and
        /// subscribers for every topic TopicManager lists before announcing RegisterICDFMessage.
        /// Running these on a task lets the native callback return before the two further native
        /// calls are made. The result argument is not consulted.
        /// </summary>
        private void OnRegAppResult(IntPtr ptr, int result, int appId)
        {
            log.Info($"OnRegAppResult appId[{appId}]");
            ConstDefine.AppId = appId;
            Task.Run(() =>
            {
                // Publishers are created before subscribers, and both use the app id captured from
                // this callback.
                CS_API_ONet_CreatePublisher(appId, TopicManager.GetAllPublishTopics());
                CS_API_ONet_CreateSubscribe(appId, TopicManager.GetAllSubscribeTopics());
                Messenger.Default.Send(new RegisterICDFMessage());
            });
        }
        #endregion CS_API_ONet_RegisterApp 批次

        #region CS_API_ONet_UnregisterApp 批次
        public OnUnRegAppResult_Del OnUnRegAppResult_Handle { get; private set; }
        /// <summary>
        /// Unregisters the app by name and returns the native code; completion arrives through
        /// OnUnRegAppResult.
        /// </summary>
        public int CS_API_ONet_UnregisterApp(string appName)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_UnregisterApp");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_UnregisterApp ONet_UnregisterApp = (ONet_UnregisterApp)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_UnregisterApp));

            if (OnUnRegAppResult_Handle == null)
            {
                OnUnRegAppResult_Handle = new OnUnRegAppResult_Del(OnUnRegAppResult);
            }
            int ret = ONet_UnregisterApp(appName, OnUnRegAppResult_Handle);
            return ret;
        }

        private void OnUnRegAppResult(IntPtr ptr, int result)
        {
        }
        #endregion CS_API_ONet_UnregisterApp 批次

        #region CS_API_ONet_CreatePublisher 批次
        public OnTopicResult_Del OnTopicResult_CreatePublisher_Handle { get; private set; }
        /// <summary>
        /// Topics travel as a single string, as produced by TopicManager.GetAllPublishTopics during
        /// registration; they are logged before the native call and the outcome is reported later
        /// through OnTopicResult_CreatePublisher.
        /// </summary>
        public int CS_API_ONet_CreatePublisher(int appId, string topics)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_CreatePublisher");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_CreatePublisher_Del ONet_CreatePublisher = (ONet_CreatePublisher_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_CreatePublisher_Del));

            if (OnTopicResult_CreatePublisher_Handle == null)
            {
                OnTopicResult_CreatePublisher_Handle = new OnTopicResult_Del(OnTopicResult_CreatePublisher);
            }
            
            log.Info("CS_API_ONet_CreatePublisher:" + topics);
            return ONet_CreatePublisher(appId, topics, OnTopicResult_CreatePublisher_Handle);
        }

        /// <summary>
        /// Reports the publisher creation result both to the UI channel and to the log.
        /// </summary>
        private void OnTopicResult_CreatePublisher(IntPtr ptr, int result)
        {
            Messenger.Default.Send($"OnTopicResult_CreatePublisher:" +
             $"[result -> {result}]", "ShowONetMsg");
            log.Info($"OnTopicResult_CreatePublisher:[result -> {result}]");
        }
        #endregion CS_API_ONet_CreatePublisher 批次

        #region CS_API_ONet_RemovePublisher 批次		
        public OnTopicResult_Del OnTopicResult_ONet_RemovePublisher_Handle { get; private set; }
        /// <summary>
        /// Mirrors CreatePublisher but keeps its own handler property, so creation and removal
        /// results are reported separately.
        /// </summary>
        public int CS_API_ONet_RemovePublisher(int appId, string topics)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_RemovePublisher");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_RemovePublisher_Del ONet_RemovePublisher = (ONet_RemovePublisher_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_RemovePublisher_Del));

            if (OnTopicResult_ONet_RemovePublisher_Handle == null)
            {
                OnTopicResult_ONet_RemovePublisher_Handle = new OnTopicResult_Del(OnTopicResult_ONet_RemovePublisher);
            }
            int ret = ONet_RemovePublisher(appId, topics, OnTopicResult_ONet_RemovePublisher_Handle);
            return ret;
        }

        private void OnTopicResult_ONet_RemovePublisher(IntPtr ptr, int result)
        {
            Messenger.Default.Send($"OnTopicResult_ONet_RemovePublisher:" +
              $"[result -> {result}]", "ShowONetMsg");
        }
        #endregion CS_API_ONet_RemovePublisher 批次

        #region CS_API_ONet_CreateSubscribe 批次
        public OnTopicResult_Del OnTopicResult_ONet_CreateSubscribe_Handle { get; private set; }
        public OnONetTopicReceived_Del OnONetTopicReceived_Handle { get; private set; }
        public OnONetFileProgress_Del OnONetFileProgress_Handle { get; private set; }
        /// <summary>
        /// Passes three callbacks: the subscribe result, each received topic message, and file
        /// progress. All three delegates are created once and kept, so later deliveries keep
        /// reaching live delegates.
        /// </summary>
        public int CS_API_ONet_CreateSubscribe(int appId, string topics)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_CreateSubscribe");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_CreateSubscribe_Del ONet_CreateSubscribe = (ONet_CreateSubscribe_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_CreateSubscribe_Del));

            if (OnTopicResult_ONet_CreateSubscribe_Handle == null)
            {
                OnTopicResult_ONet_CreateSubscribe_Handle = new OnTopicResult_Del(OnTopicResult_ONet_CreateSubscribe);
            }
            if (OnONetTopicReceived_Handle == null)
            {
                OnONetTopicReceived_Handle = new OnONetTopicReceived_Del(OnONetTopicReceived);

            }
            if (OnONetFileProgress_Handle == null)
            {
                OnONetFileProgress_Handle = new OnONetFileProgress_Del(OnONetFileProgress);
            }
            log.Info("CS_API_ONet_CreateSubscribe:" + topics);
            return ONet_CreateSubscribe(appId, topics, OnTopicResult_ONet_CreateSubscribe_Handle, OnONetTopicReceived_Handle, OnONetFileProgress_Handle);
        }

        private void OnTopicResult_ONet_CreateSubscribe(IntPtr ptr, int result)
        {
            log.Info($"OnTopicResult_ONet_CreateSubscribe:[result -> {result}]");
            Messenger.Default.Send($"OnTopicResult_ONet_CreateSubscribe:" +
              $"[result -> {result}]", "ShowONetMsg");
        }

        /// <summary>
        /// Called by native code for each received topic message. The topic and the message are
        /// measured with GetStrLen, copied into managed byte arrays and decoded as UTF-8 before the
        /// callback returns, so the task below only holds managed strings, not native pointers. Any
        /// exception is logged and caught here, so none propagates back into the native caller.
        /// </summary>
        private void OnONetTopicReceived(IntPtr ptr, IntPtr topicPtr, int topicTag, IntPtr msgPtr, uint result)
        {
            try
            {
                log.Info($"OnONetTopicReceived:" +
                    $"[ptr -> {ptr:X2}]" +
                    $"[topicPtr -> {topicPtr:X2}]" +
                    $"[topicTag -> {topicTag}]" +
                    $"[msgPtr -> {msgPtr:X2}]" +
                    $"[result -> {result}]");

                // The length from GetStrLen decides how many bytes are copied; a length of 0
                // yields an empty string.
                int topicLen = GetStrLen(topicPtr);
                Byte[] topicBytes = new Byte[topicLen];
                Marshal.Copy(topicPtr, topicBytes, 0, topicLen);
                string topic = Encoding.UTF8.GetString(topicBytes);

                int msgLen = GetStrLen(msgPtr);
                Byte[] msgBytes = new Byte[msgLen];
                Marshal.Copy(msgPtr, msgBytes, 0, msgLen);
                string msg = Encoding.UTF8.GetString(msgBytes);

                log.Info($"OnONetTopicReceived:[{topic},{topicTag}]=>MsgLen:{msgLen}");
                // Handling runs on the thread pool, so the native thread is released at once and
                // messages may be processed in a different order than they arrived.
                Task.Run(() =>
                {
                    DealSubscribeMsg(topic, topicTag, msg);
                });
            }
            catch (Exception ex)
            {
                log.Error("OnONetTopicReceived.Error:" + ex.Message);
            }
        }
        /// <summary>
        /// File progress for subscriptions; only the progress value is posted, while status and
        /// error code are not reported.
        /// </summary>
        private void OnONetFileProgress(IntPtr ptr, FileProgress status, long progress, int errCode)
        {
            Messenger.Default.Send($"OnONetFileProgress:" +
              $"[progress -> {progress}]", "ShowONetMsg");
        }
        #endregion CS_API_ONet_CreateSubscribe 批次

        #region CS_API_ONet_RemoveSubscribe 批次
        public OnTopicResult_Del OnTopicResult_ONet_RemoveSubscribe_Handle { get; private set; }
        /// <summary>
        /// Removes subscriptions for the given topics, reporting the outcome through its own
        /// callback.
        /// </summary>
        public int CS_API_ONet_RemoveSubscribe(int appId, string topics)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_RemoveSubscribe");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_RemoveSubscribe_Del ONet_RemoveSubscribe = (ONet_RemoveSubscribe_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_RemoveSubscribe_Del));

            if (OnTopicResult_ONet_RemoveSubscribe_Handle == null)
            {
                OnTopicResult_ONet_RemoveSubscribe_Handle = new OnTopicResult_Del(OnTopicResult_ONet_RemoveSubscribe);
            }
            int ret = ONet_RemoveSubscribe(appId, topics, OnTopicResult_ONet_RemoveSubscribe_Handle);
            return ret;
        }

        private void OnTopicResult_ONet_RemoveSubscribe(IntPtr ptr, int result)
        {
            Messenger.Default.Send($"OnTopicResult_ONet_RemoveSubscribe:" +
             $"[result -> {result}]", "ShowONetMsg");
        }
        #endregion CS_API_ONet_RemoveSubscribe 批次

        #region CS_API_ONet_Publish 批次
        public OnTopicResult_Del OnTopicResult_ONet_Publish_Handle { get; private set; }
        /// <summary>
        /// Before publishing, waits up to 3000 ms for mresTopic, which OnONetDataBusStatus sets
        /// once status exceeds 1. The wait result is not checked, so after the timeout the publish
        /// is attempted anyway and its native return code decides the outcome.
        /// </summary>
        public int CS_API_ONet_Publish(int appId, int urn, string topics, int topicTag, string msg)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_Publish");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_Publish_Del ONet_Publish = (ONet_Publish_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_Publish_Del));

            if (OnTopicResult_ONet_Publish_Handle == null)
            {
                OnTopicResult_ONet_Publish_Handle = new OnTopicResult_Del(OnTopicResult_ONet_Publish);
            }
            log.Info($"CS_API_ONet_Publish:[{topics},{topicTag}=>{msg}]");
            // When the event is already set, the call goes straight through without logging or
            // waiting.
            if(!mresTopic.IsSet){
                log.Info("CS_API_ONet_Publish ONetDataBusStatus not ready");
                mresTopic.Wait(3000);
            }
            return ONet_Publish(appId, urn, OnTopicResult_ONet_Publish_Handle, topics, topicTag, msg);
        }

        private void OnTopicResult_ONet_Publish(IntPtr ptr, int result)
        {
            log.Info($"OnTopicResult_ONet_Publish:[result -> {result}]");
            Messenger.Default.Send($"OnTopicResult_ONet_Publish:" +
             $"[result -> {result}]", "ShowONetMsg");
        }
        #endregion CS_API_ONet_Publish 批次

        #region CS_API_ONet_PublishFile 批次
        public OnFileProgress_Del OnFileProgress_Handle { get; private set; }
        /// <summary>
        /// Publishes a file by path; transfer progress comes back through OnFileProgress and the
        /// native return code is returned.
        /// </summary>
        public int CS_API_ONet_PublishFile(int appId, int urn, string topic, int topicTag, string filePath)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_PublishFile");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_PublishFile_Del ONet_PublishFile = (ONet_PublishFile_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_PublishFile_Del));

            if (OnFileProgress_Handle == null)
            {
                OnFileProgress_Handle = new OnFileProgress_Del(OnFileProgress);
            }
            int ret = ONet_PublishFile(appId, urn, OnFileProgress_Handle, topic, topicTag, filePath);
            return ret;
        }

        private void OnFileProgress(IntPtr ptr, FileProgress status, long progress, int errCode)
        {
            Messenger.Default.Send($"OnFileProgress:" +
              $"[progress -> {progress}]", "ShowONetMsg");
        }
        #endregion CS_API_ONet_PublishFile 批次

        #region CS_API_ONet_StartAccessory 批次
        public OnStartAccessory_Del OnStartAccessory_Handle { get; private set; }
        /// <summary>
        /// Posts the connection type, endpoint type and local address before starting the
        /// accessory, so the attempt is visible even if the native call fails.
        /// </summary>
        public int CS_API_ONet_StartAccessory(int conType, byte epType, string localAddr)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_StartAccessory");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_StartAccessory_Del ONet_StartAccessory = (ONet_StartAccessory_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_StartAccessory_Del));

            if (OnStartAccessory_Handle == null)
            {
                OnStartAccessory_Handle = new OnStartAccessory_Del(OnStartAccessory);
            }
            Messenger.Default.Send($"CS_API_ONet_StartAccessory:" +
              $"[conType -> {conType}]" +
              $"[epType -> {epType}]" +
              $"[localAddr -> {localAddr}]", "ShowONetMsg");
            int ret = ONet_StartAccessory(conType, epType, localAddr, OnStartAccessory_Handle);
            return ret;
        }

        private void OnStartAccessory(IntPtr ptr, int result)
        {
            Messenger.Default.Send($"OnStartAccessory:" +
              $"[ptr -> {ptr:X2}]" +
              $"[result -> {result}]", "ShowONetMsg");
        }
        #endregion CS_API_ONet_StartAccessory 批次

        #region CS_API_ONet_StopAccessory 批次
        public OnStopAccessory_Del OnStopAccessory_Handle { get; private set; }
        public int CS_API_ONet_StopAccessory(int conType, int isAutoConnect, string localAddr = "0.0.0.0")
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_StopAccessory");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_StopAccessory_Del ONet_StopAccessory = (ONet_StopAccessory_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_StopAccessory_Del));

            if (OnStopAccessory_Handle == null)
            {
                OnStopAccessory_Handle = new OnStopAccessory_Del(OnStopAccessory);
            }
            int ret = ONet_StopAccessory(conType, isAutoConnect, localAddr, OnStopAccessory_Handle);
            return ret;
        }

        private void OnStopAccessory(IntPtr ptr, int result)
        {
        }

        /// <summary>
        /// Stops the P2P accessory only when all three guards pass: OAFPairType is non-zero,
        /// ConstDefine.ConnectByQR is false and IsP2P_Connect is true. It is static and reaches the
        /// instance through GetInstance.
        /// </summary>
        private static void StopP2P(object param)
        {
            if (ConstDefine.OAFPairType == 0)
                return;

            if(ConstDefine.ConnectByQR)
                return;

            if (!ConstDefine.IsP2P_Connect)
                return;

            log.Info("StopP2P timer tick");
            Messenger.Default.Send("StopP2P timer tick");
            GetInstance().CS_API_ONet_StopAccessory(1, 1, "0.0.0.0");
        }

        /// <summary>
        /// Every change of the count is logged and posted with its old and new value; the increment
        /// and decrement below change it only while holding p2pRefLocker.
        /// </summary>
        private int P2pRefCnt
        {
            get
            {
                return _p2pRefCnt;
            }
            set
            {
                log.Info($"P2pRefCnt changed [{_p2pRefCnt}]->[{value}]");
                Messenger.Default.Send($"P2pRefCnt changed [{_p2pRefCnt}]->[{value}]", "ShowONetMsg");
                _p2pRefCnt = value;
            }
        }

        /// <summary>
        /// Taking a reference cancels any pending delayed stop: Change(-1, -1) disables the timer,
        /// so a link that has a new user is not torn down.
        /// </summary>
        public void IncP2pRefCnt()
        {
            lock(this.p2pRefLocker)
            {
                this.P2pRefCnt++;
                timerStopP2p.Change(-1, -1);
            }
        }

        /// <summary>
        /// Releases a reference. While other references remain, nothing else happens. When the
        /// count reaches 0 or below, the link is either dropped at once or a one-shot stop timer is
        /// armed for dueTime milliseconds, 300000 (five minutes) by default. For example, a count
        /// of 2 drops to 1 on one release and returns; the next release leaves 0 and arms the
        /// timer; an IncP2pRefCnt before it fires disarms it again.
        /// </summary>
        public void DecP2pRefCnt(int dueTime = 300000)
        {
            lock(this.p2pRefLocker)
            {
                this.P2pRefCnt--;
                if (this.P2pRefCnt > 0)
                    return;

                // The immediate path applies only when ConnectByQR is set and either the API level
                // is not lower than 1310 or D2D is ready. It stops accepting OAF accessories on
                // the local IP and disconnects the current peer instead of waiting.
                if (ConstDefine.ConnectByQR && (!ConstDefine.IsApiLevelLowerThanTarget(1310) || this.mresD2D.IsSet))
                {
                    log.Debug("BT is unavailable, Disconnect");
                    GetInstance().StopAcceptOAFAccessory(Global.Localip, 1);
                    GetInstance().DisconnectOAFPeer(ConstDefine.CurrentpDevice);
                }
                else
                {
                    log.Debug("start stopp2p timer");
                    // A period of -1 makes the timer fire only once.
                    timerStopP2p.Change(dueTime, -1);
                }
            }
        }
        #endregion CS_API_ONet_StopAccessory 批次

        #region CS_API_ONet_StopAllOAccessory 批次
        public OnStopAllAccessory_Del OnStopAllAccessory_Handle { get; private set; }
        public int CS_API_ONet_StopAllOAccessory(int conType, int isAutoConnect, string localAddr)
        {
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_StopAllOAccessory");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_StopAllAccessory_Del ONet_StopAllAccessory = (ONet_StopAllAccessory_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_StopAllAccessory_Del));

            if (OnStopAllAccessory_Handle == null)
            {
                OnStopAllAccessory_Handle = new OnStopAllAccessory_Del(OnStopAllAccessory);
            }
            int ret = ONet_StopAllAccessory(conType, isAutoConnect, localAddr, OnStopAllAccessory_Handle);
            return ret;
        }

        private void OnStopAllAccessory(IntPtr ptr, int result)
        {
            Messenger.Default.Send($"OnStopAllAccessory " +
              $"[result -> {result}]", "ShowONetMsg");
        }
        #endregion CS_API_ONet_StopAllOAccessory 批次

        #region CS_API_ONet_startScreenNego 批次
        public OnOnetSndD2DResult_Del OnOnetSndD2DResult_Handle { get; private set; }
        public OnOnetBuildP2PConn_Del OnOnetBuildP2PConn_Handle { get; private set; }
        /// <summary>
        /// The background task only logs Wi-Fi and Wi-Fi Direct state; it runs alongside the call
        /// and does not affect whether negotiation starts. isForceNego defaults to 1, and
        /// StartConnectP2P passes 0 for its first attempt on the notify path.
        /// </summary>
        public int CS_API_ONet_startScreenNego(int proType, int pairType, int isForceNego = 1)
        {
            Task.Run(() =>
            {
                bool wifiIsOn = WifiHelper.WifiIsOn();
                if(!wifiIsOn){
                    log.Info("CS_API_ONet_startScreenNego wifi is on:" + wifiIsOn);
                }
                bool wifiDircectIsCreated = WifiHelper.WifiDirectIsCreated();
                if(!wifiDircectIsCreated){
                    Messenger.Default.Send("CS_API_ONet_startScreenNego wifi direct is not created!", "ShowONetMsg");
                    log.Info("CS_API_ONet_startScreenNego wifi direct is not created!");
                }
            });
            IntPtr pProc;
            pProc = NativeMethods.GetProcAddress(this.hModule, "CS_API_ONet_startScreenNego");
            if (pProc == IntPtr.Zero)
            {
                return -1;
            }
            ONet_StartScreenNego_Del ONet_StartScreenNego = (ONet_StartScreenNego_Del)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ONet_StartScreenNego_Del));

            if (OnOnetSndD2DResult_Handle == null)
            {
                OnOnetSndD2DResult_Handle = new OnOnetSndD2DResult_Del(OnOnetSndD2DResult);
            }
            if (OnOnetBuildP2PConn_Handle == null)
            {
                OnOnetBuildP2PConn_Handle = new OnOnetBuildP2PConn_Del(OnOnetBuildP2PConn);
            }

            Messenger.Default.Send($"CS_API_ONet_startScreenNego:" +
              $"[proType -> {proType}]" +
              $"[pairType -> {pairType}]", "ShowONetMsg");

            // Negotiation waits up to 3000 ms for the data bus to report a status above 0, and
            // after the timeout it proceeds regardless.
            if(!mresD2D.IsSet){
                log.Info("CS_API_ONet_startScreenNego ONetDataBusStatus not ready!");
                mresD2D.Wait(3000);
            }
            
            log.Info($"CS_API_ONet_startScreenNego:[proType -> {proType}][pairType -> {pairType}[isForceNego->{isForceNego}]");
            int ret = ONet_StartScreenNego(proType, pairType,isForceNego, OnOnetSndD2DResult_Handle, OnOnetBuildP2PConn_Handle);
            return ret;
        }

        /// <summary>
        /// Only logs the D2D send result.
        /// </summary>
        private void OnOnetSndD2DResult(IntPtr ptr, int result)
        {
            log.Info($"OnOnetSndD2DResult:[result -> {result}]");
        }

        /// <summary>
        /// Serialised by p2pLocker, so concurrent callers run one at a time. It returns 0 at once
        /// when P2P is already connected. Otherwise it starts screen negotiation and polls every 50
        /// ms until the link is up, all links are gone or the counter runs out. Exceptions,
        /// including the ones thrown below for lost connections, are caught and turned into
        /// CS_ONET_CONFLICT_ERR.
        /// </summary>
        public int StartConnectP2P(bool needNotify = true)
        {
            lock (this.p2pLocker)
            {
                try
                {
                    log.Info($"StartConnectP2P.NeedNotify:{needNotify}");
                    if (ConstDefine.IsP2P_Connect)
                    {
                        return 0;
                    }
                    // With neither P2P nor BT connected, or with ConningState at CS_CONNING_NULL,
                    // the method leaves through the catch block.
                    if ((!ConstDefine.IsP2P_Connect && !ConstDefine.IsBT_Connect) || ConstDefine.ConningState == ConnState.CS_CONNING_NULL)
                    {
                        throw new Exception("All connection is break!2");
                    }
                    // Cleared before negotiating, so only error codes recorded during this attempt
                    // trigger the conflict prompt.
                    LastOnetErrorCode = 0;
                    // Counts 50 ms polls: 600 of them give about 30 seconds.
                    int ThreadTimeOut = 600;
                    if (needNotify)
                    {
                        // The notify path starts unforced (isForceNego 0) and forces negotiation
                        // only after the user confirms a conflict below.
                        GetInstance().CS_API_ONet_startScreenNego(0, 1, 0);
                        while (ThreadTimeOut > 0)
                        {
                            if (ConstDefine.IsP2P_Connect && ConstDefine.CurrentDeviceInfo != null)
                            {
                                break;
                            }
                            // onet2.2不存在协商过程，达到此条件则认为连接上了
                            if (ConstDefine.RemoteOnetVersion > 2 && !string.IsNullOrEmpty(Global.Strpeerip) && ConstDefine.CurrentDeviceInfo != null)
                            {
                                log.Info("panta channel connected!");
                                break;
                            }
                            if ((!ConstDefine.IsP2P_Connect && !ConstDefine.IsBT_Connect) || ConstDefine.ConningState == ConnState.CS_CONNING_NULL)
                            {
                                throw new Exception("All connection is break!3");
                            }

                            P2PConfictConfirmMsg p2pConfictConfirmMsg = null;
                            // A remote third-party P2P conflict maps to ErrorType 0 and an
                            // internal one to ErrorType 1; any other code leaves the message null
                            // and polling continues.
                            if (LastOnetErrorCode == LINK_ERROR_REMOTE_THIRD_PART_P2P_USED)
                            {
                                p2pConfictConfirmMsg = new P2PConfictConfirmMsg()
                                {
                                    ErrorType = 0
                                };
                            }
                            else if (LastOnetErrorCode == LINK_ERROR_REMOTE_INTERNAL_P2P_USED)
                            {
                                p2pConfictConfirmMsg = new P2PConfictConfirmMsg()
                                {
                                    ErrorType = 1
                                };
                            }
                            if (p2pConfictConfirmMsg != null)
                            {
                                // Cleared first, so the same error is not prompted again on the
                                // next pass.
                                LastOnetErrorCode = 0;
                                // MVVM Light delivers messages to recipients synchronously, so
                                // Result is read right after Send; if no recipient sets it to
                                // true, the refusal branch below runs.
                                Messenger.Default.Send(p2pConfictConfirmMsg);
                                log.Info($"P2PConfictConfirmMsg result -> {p2pConfictConfirmMsg.Result}");
                                if (p2pConfictConfirmMsg.Result == true)
                                {
                                    // On confirmation, the occupy status is set to enabled,
                                    // negotiation restarts with force, and the counter is reset to
                                    // 750 polls, about 37.5 seconds.
                                    GetInstance().ResP2pOccupyStatus((int)OAFA2O_Status.OAFA2O_ENABLE);
                                    GetInstance().CS_API_ONet_startScreenNego(0, 1, 1);
                                    ThreadTimeOut = 750; // 恢复
                                }
                                else
                                {
                                    // On refusal, the occupy status is set to disabled and the
                                    // method returns CS_ONET_CONFLICT_EXIT without further
                                    // polling.
                                    GetInstance().ResP2pOccupyStatus((int)OAFA2O_Status.OAFA2O_DISABLE);
                                    return (int)P2P_CALLBACK_CODE.CS_ONET_CONFLICT_EXIT;
                                }
                            }
                            ThreadTimeOut--;
                            Thread.Sleep(50);
                        }
                    }
                    else
                    {
                        // Without notification, negotiation is forced from the start and conflicts
                        // are not prompted; otherwise the loop matches the one above.
                        GetInstance().CS_API_ONet_startScreenNego(0, 1, 1);
                        while (ThreadTimeOut > 0)
                        {
                            if (ConstDefine.IsP2P_Connect && ConstDefine.CurrentDeviceInfo != null)
                            {
                                break;
                            }
                            // onet2.2不存在协商过程，达到此条件则认为连接上了
                            if (ConstDefine.RemoteOnetVersion > 2 && !string.IsNullOrEmpty(Global.Strpeerip) && ConstDefine.CurrentDeviceInfo != null)
                            {
                                log.Info("panta channel connected!");
                                break;
                            }
                            if ((!ConstDefine.IsP2P_Connect && !ConstDefine.IsBT_Connect) || ConstDefine.ConningState == ConnState.CS_CONNING_NULL)
                            {
                                throw new Exception("All connection is break!3");
                            }
                            ThreadTimeOut--;
                            Thread.Sleep(50);
                        }
                    }
                    // The counter is 0 only when the loop ran out; a break leaves it positive and
                    // yields CS_ONET_CONFLICT_NO_ERR.
                    if (ThreadTimeOut == 0)
                    {
                        log.Info($"wait p2p connect timeout Global.Strpeerip:{Global.Strpeerip} IsP2P_Connect:{ConstDefine.IsP2P_Connect},CurrentDeviceInfo:{ConstDefine.CurrentDeviceInfo},wifi direct:{WifiHelper.WifiDirectIsCreated()}");
                        return (int)P2P_CALLBACK_CODE.CS_ONET_CONFLICT_ERR;
                    }
                    return (int)P2P_CALLBACK_CODE.CS_ONET_CONFLICT_NO_ERR;
                }
                catch (Exception err)
                {
                    log.Error("StartConnectP2P error :" + err.ToString());
                    return (int)P2P_CALLBACK_CODE.CS_ONET_CONFLICT_ERR;
                }
            }
        }
        /// <summary>
        /// Returns true when WLAN is already on or was switched on here, and false only when the
        /// user declines the prompt.
        /// </summary>
        public bool CheckPCWlanState()
        {
            bool ret = false;
            if (!WifiHelper.WifiIsOn())
            {
                // The prompt is shown only while the stored preference asks for it; otherwise WLAN
                // is turned on without asking.
                if (ConfigDataInfoHelper.GetTurnOnPcWLAN_NeedNotify())
                {
                    // The dialog answers through the message object, so DialogResult and IsChecked
                    // are read right after the synchronous send.
                    ShowDialogMsg showDialogMsg = new ShowDialogMsg("PcTurnOnWLAN");
                    Messenger.Default.Send(showDialogMsg, "ShowDialogMsg");
                    if (showDialogMsg.DialogResult == true)
                    {
                        WifiHelper.ChangeStatus(true);
                        ret = true;
                        // Checking the box turns off future prompts, so later calls switch WLAN on
                        // silently.
                        if (showDialogMsg.IsChecked == true)
                        {
                            ConfigDataInfoHelper.SetTurnOnPcWLAN_NeedNotify(false);
                        }
                    }
                    else
                    {
                        log.Info("user confuse open wlan!");
                    }
                }
                else
                {
                    WifiHelper.ChangeStatus(true);
                    ret = true;
                }
                // After turning WLAN on, polls up to 20 times at 100 ms, about 2 seconds, for
                // Wi-Fi Direct; the return value does not depend on whether it appeared.
                if(ret){
                    int times = 0;
                    while (!WifiHelper.WifiDirectIsCreated() && times<20)
                    {
                        times++;
                        Thread.Sleep(100);
                    }
                }
                return ret;
            }
            else
            {
                return true;
            }
        }
        #endregion CS_API_ONet_startScreenNego 批次
    }
}
