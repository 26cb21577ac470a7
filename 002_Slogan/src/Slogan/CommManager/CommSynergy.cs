/*
 * Wraps a native library through P/Invoke and keeps one native cast handle per instance, with
 * GetInstance handing out a shared instance. Setting a non-zero CurrentHandler clears the closed
 * and quit flags. The close and quit wrappers then run at most once per handle, under a static
 * lock shared by every instance. Player wrappers forward only while IsPlaying is set, and resize
 * requests are only recorded in ConstDefine while ConstDefine.LockOs is set. Control input goes
 * through PhoneControl, which checks acceptance, the safe mask and the connection state, then
 * sends the bytes either as given or wrapped in a header, a length byte and an optional big-endian
 * display id.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json;
using System.Diagnostics;
using GalaSoft.MvvmLight.Messaging;
using Commonlib;
using Slogan.View;

namespace Slogan.CommManager
{
    /// <summary>
    /// Combines static native entry points with per-instance handle state; no constructor is
    /// declared, so the default public one exists alongside GetInstance.
    /// </summary>
    public class CommSynergy
    {
        protected static log4net.ILog log = log4net.LogManager.GetLogger(typeof(CommSynergy));
        /// <summary>
        /// Guards only the creation of instanceObj inside GetInstance.
        /// </summary>
        private static object LockObj = new object();
        private static CommSynergy instanceObj = null;
        /// <summary>
        /// Signature of the parameterless callback that Init registers through SetCallback.
        /// </summary>
        public delegate void CSCallback();
        /// <summary>
        /// Marshalled as a cdecl function pointer whose single argument arrives as a raw pointer,
        /// left for the receiver to interpret.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet =
        CharSet.Unicode)]
        public delegate void heyCastInitCallBack(IntPtr data);
        /// <summary>
        /// Kept in a static field so the delegate handed to native code stays referenced and is not
        /// garbage collected while native code may still call it.
        /// </summary>
        public static CommSynergy.CSCallback callback;
        private phoneControlInfoCallBack cb = CreatephoneControlCallback;
        /// <summary>
        /// Sent unchanged by SendNewUIBCPhoneControl with a length of 6, matching its six bytes.
        /// </summary>
        public static byte[] NewUibcTag = { 0x81, 0x02, 0x02, 0x00, 0x07, 0x00 };
        public static byte[] NewCastTag = { 0xff, 0xfe, 0xfd };
        /// <summary>
        /// Static, so one lock serializes both MulitHeyCast_Close_Mulit and
        /// MulitHeyCast_Mulit_FFPlay_Quit across all instances.
        /// </summary>
        public static object CloseLockObj = new object();

        /// <summary>
        /// Native code passes the payload to this callback as a byte array; phoneControlCallBack
        /// registers it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet =
        CharSet.Unicode)]
        public delegate void phoneControlInfoCallBack(byte[] data);//sonyphonecontrol 回调函数定义，用于设置回调函数

        [DllImport("HeySynergyFun.dll")]
        public static extern int OAF_CreateQRInfo();

        [DllImport("HeySynergyFun.dll")]
        public static extern int PhoneInfo_GetFileInfo(byte[] infoBuff);

        [DllImport("HeySynergyFun.dll")]
        public static extern void CS_API_Start_Pair_Ad(IntPtr ip);
        [DllImport("HeySynergyFun.dll")]
        public static extern void CS_API_Disconnect_Pair();

        [DllImport("HeySynergyFun.dll")]
        public static extern int CS_API_GetLocalIP(ref byte[] infoBuff);
        [DllImport("HeySynergyFun.dll")]
        public static extern int CS_API_GetPeerIP(byte[] infoBuff);

        [DllImport("HeySynergyFun.dll")]
        public static extern IntPtr PhoneControl_GetWSInfo();

        [DllImport("HeySynergyFun.dll")]
        public static extern int PhoneInfo_End();
        [DllImport("HeySynergyFun.dll")]
        public static extern int PhoneInfo_Init(int port);

        //SonyPhoneControl云端控制接口，设置回调函数
        [DllImport("HeySynergyFun.dll")]
        public static extern bool phoneControlCallBack(phoneControlInfoCallBack dc);
        /// <summary>
        /// Empty body; it is the target that the cb field is initialised with.
        /// </summary>
        private static void CreatephoneControlCallback(byte[] data)
        {
        }
        //云端待机接口
        [DllImport("HeySynergyFun.dll")]
        public static extern int ICDF_SERVER_INIT(byte[] xmlPath, byte[] ip);

        [DllImport("HeySynergyFun.dll")]
        public static extern int ICDF_CLIENT_INIT(byte[] xmlFile);
        [DllImport("HeySynergyFun.dll")]
        public static extern int ICDF_CLIENT_START_ACCEPT(byte[] ip);
        [DllImport("HeySynergyFun.dll")]
        public static extern int ICDF_CLIENT_FILE_DATA_CALL();
        [DllImport("HeySynergyFun.dll")]
        public static extern int ICDF_CLIENT_FILE_TRANS_CALL();
        [DllImport("HeySynergyFun.dll")]
        public static extern int ICDF_CLIENT_FILE_PULL_CALL();
        [DllImport("HeySynergyFun.dll")]
        public static extern int ICDF_CLIENT_FILE_SWAP_CALL();
        [DllImport("HeySynergyFun.dll")]
        public static extern int ICDF_CLIENT_UNINIT();

        //虚拟手机形态反控功能的接口函数
        [DllImport("HeySynergyFun.dll")]
        public static extern int PhoneControl_Init(string ip, int port);//初始化反控功能
        [DllImport("HeySynergyFun.dll")]
        public static extern IntPtr PhoneControl_Run();//执行反控功能
        [DllImport("HeySynergyFun.dll")]
        public static extern int PhoneControl_Close();//关闭反控功能
        [DllImport("HeySynergyFun.dll")]
        public static extern void SetCallback(CSCallback callback);//设置回调函数

        //虚拟手机进行反控
        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll")]
        public static extern void PhoneControl_Control(byte[] bt, int nLen);

        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll")]
        public static extern void HeyCast_Init(string ip, UInt16 port, heyCastInitCallBack c);

        #region 多屏

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void MulitGetSizeCallBack(int nRet, int nWidth, int nHeight);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void MulitGetRotationCallBack(int nRet, byte bRotation);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void UIBCDataCallBack(int length, IntPtr data);

        /// <summary>
        /// Zero means no handle; every wrapper that checks it skips the native call while it is
        /// zero.
        /// </summary>
        private IntPtr currentHandler;
        /// <summary>
        /// HandlerClosed and Quited record that close or quit already ran for the current handle,
        /// so repeated calls do nothing.
        /// </summary>
        public bool HandlerClosed = false;
        public bool Quited = false;

        /// <summary>
        /// Assigning a non-zero handle resets both once-only flags, so a new handle can be closed
        /// and quit again; assigning zero leaves the flags as they were.
        /// </summary>
        public IntPtr CurrentHandler
        {
            get
            {
                return currentHandler;
            }
            set
            {
                currentHandler = value;

                if (value != IntPtr.Zero)
                {
                    HandlerClosed = false;
                    Quited = false;
                }
            }
        }
        /// <summary>
        /// Appended to control packets by the instance PhoneControl unless the caller asks to
        /// filter it out.
        /// </summary>
        public int DisplayId
        {
            get;
            set;
        }
        /// <summary>
        /// Gates ffplay_change, HeyCast_Mulit_FFPlay_Change_Pixels and the window and session
        /// notifications; nothing in this class sets it.
        /// </summary>
        public bool IsPlaying
        {
            get;
            set;
        }
        /// <summary>
        /// Bound to the native HeyCast_Mulit_Init entry point; the four delegates must stay
        /// referenced by the caller for as long as native code may invoke them.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll", EntryPoint = "HeyCast_Mulit_Init")]
        public static extern IntPtr MulitHeyCast_Mulit_Init(string ip, UInt16 port, heyCastInitCallBack c, MulitGetSizeCallBack c2, MulitGetRotationCallBack c3,UIBCDataCallBack c4);

        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll")]
        public static extern IntPtr HeyCast_Mulit_InitSocket(IntPtr handler, string ip, UInt16 port);

        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll")]
        public static extern int HeyCast_Close_Mulit(IntPtr handler);

        /// <summary>
        /// Checks the handle, then takes the lock and re-checks HandlerClosed, so two threads
        /// closing together make only one native call.
        /// </summary>
        public void MulitHeyCast_Close_Mulit()
        {
            if (this.CurrentHandler != IntPtr.Zero)
            {
                lock (CloseLockObj)
                {
                    if (!HandlerClosed)
                    {
                        try
                        {
                            // Exceptions are swallowed and HandlerClosed is still set, so a failed
                            // close is never retried for this handle.
                            HeyCast_Close_Mulit(this.CurrentHandler);
                        }
                        catch
                        {

                        }
                        HandlerClosed = true;
                    }
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll", EntryPoint = "HeyCast_Mulit_Screen_Copy")]
        public static extern int MulitHeyCast_Screen_Copy(IntPtr handler);

        /// <summary>
        /// Skips the call while no handle is set; the native return value and any exception are
        /// discarded.
        /// </summary>
        public void HeyCast_Mulit_Screen_Copy()
        {
            if (this.CurrentHandler != IntPtr.Zero)
            {
                try
                {
                    MulitHeyCast_Screen_Copy(this.CurrentHandler);
                }
                catch
                {
                }
            }

        }

        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll", EntryPoint = "HeyCast_CloseUibc_Mulit")]
        public static extern void MulitHeyCast_Mulit_CloseUibc();


        /// <summary>
        /// Takes no handle, so it runs even when CurrentHandler is zero; exceptions are discarded.
        /// </summary>
        public void HeyCast_Mulit_CloseUibc()
        {
            try
            {
                MulitHeyCast_Mulit_CloseUibc();
            }
            catch
            {
            }
        }




        #endregion


        #region ffplay11
        //以下是测试MFC调用ffplay
        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll")]
        public static extern int HeyCast_Mulit_FFPlay_Start(IntPtr handler, IntPtr sdlwindow, int w, int h, string rtpUrl, int is265, string logPath, int lowerDevice, int pixelsType, int isHardDeco, int isPeafowlsScreen, int heycastHeight, bool isContScreen);

        /// <summary>
        /// heycastHeight defaults to 0, and isRelay is forwarded as the native isContScreen
        /// argument.
        /// </summary>
        public int MulitHeyCast_Mulit_FFPlay_Start(IntPtr handler, IntPtr sdlwindow, int w, int h, string rtpUrl, int is265, string logPath, int lowerDevice, int pixelsType, int isHardDeco, int isPeafowlsScreen, int heycastHeight = 0, bool isRelay = false)
        {
            // Sends the stream URL through the MvvmLight Messenger under the token "ShowONetMsg"
            // before starting playback.
            Messenger.Default.Send($"MulitHeyCast_Mulit_FFPlay_Start:[rtpUrl -> {rtpUrl}]", "ShowONetMsg");
            // Pointers are formatted in hex with at least two digits, so the log entry can be
            // matched with native-side handle values.
            log.Debug($"MulitHeyCast_Mulit_FFPlay_Start:handler->{handler.ToInt64():X2} sdlwindow->{sdlwindow.ToInt64():X2} w->{w} h->{h} " +
                $"rtpUrl->{rtpUrl} is265->{is265} logPath->{logPath} lowerDevice->{lowerDevice} pixelsType->{pixelsType} " +
                $"isHardDeco->{isHardDeco} isPeafowlsScreen->{isPeafowlsScreen} heycastHeight->{heycastHeight} isRelay->{isRelay}");
            return HeyCast_Mulit_FFPlay_Start(handler, sdlwindow, w, h, rtpUrl, is265, logPath, lowerDevice, pixelsType, isHardDeco, isPeafowlsScreen, heycastHeight, isRelay);
        }

        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll", EntryPoint = "HeyCast_Mulit_FFPlay_Change")]
        public static extern int MulitHeyCast_Mulit_FFPlay_Change(IntPtr handler, int neww, int newh, int type, int flag);

        /// <summary>
        /// oldW and oldH keep the last size given with flag 1, and flag 0 reuses it; 0 means
        /// nothing is stored yet.
        /// </summary>
        public int oldW = 0;
        public int oldH = 0;
        //第3个参数是changeType
        //-1,请求耗时操作
        //0,其他窗体切回副屏
        //1,副屏移动副屏到其他屏幕
        public int ffplay_change(int neww, int newh, int type, int flag)
        {
            // While ConstDefine.LockOs is set, only the requested type is stored in
            // ConstDefine.CurrentChangeType and no native call is made; otherwise the stored type
            // is reset to -1.
            if (!ConstDefine.LockOs)
            {
                ConstDefine.CurrentChangeType = -1;
                if (IsPlaying)
                {
                    //改变尺寸，可以同时设置ffplay缩放
                    if (flag == 1)
                    {
                        oldW = neww;
                        oldH = newh;
                    }
                    else if (flag == 0)
                    {
                        if (this.oldW != 0 && this.oldH != 0)
                        {
                            neww = this.oldW;
                            newh = this.oldH;
                        }
                    }
                    MulitHeyCast_Mulit_FFPlay_Change(this.CurrentHandler, neww, newh, type, flag);
                }
            }
            else
            {
                ConstDefine.CurrentChangeType = type;
            }


            // Returns 1 in every branch, whether or not the native call ran, so the result carries
            // no status.
            return 1;
        }

        //第2个参数是changeType
        //等于0，切像素
        //等于1，切为原始帧率
        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll", EntryPoint = "HeyCast_Mulit_FFPlay_Change_Pixels")]
        public static extern int MulitHeyCast_Mulit_FFPlay_Change_Pixels(IntPtr handler, int type, byte rotation, int framePerSecond);

        /// <summary>
        /// framePerSecond defaults to 60; the call is skipped while IsPlaying is false.
        /// </summary>
        public void HeyCast_Mulit_FFPlay_Change_Pixels(int type, byte rotation, int framePerSecond = 60)
        {
            if (this.IsPlaying)
            {
                MulitHeyCast_Mulit_FFPlay_Change_Pixels(this.CurrentHandler, type, rotation, framePerSecond);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll", CharSet = CharSet.Ansi)]
        public static extern void Heycast_Mulit_IsProveFps(IntPtr pTcpClient, int type);

        /// <summary>
        /// Skips the call while no handle is set; failures are logged with the handle in hex and
        /// the type rather than rethrown.
        /// </summary>
        public void SetAllowImproveFps(int type)
        {
            try
            {
                if (this.CurrentHandler != IntPtr.Zero)
                {
                    Heycast_Mulit_IsProveFps(this.CurrentHandler, type);
                }
            }
            catch (Exception ex)
            {
                log.Error($"Heycast_Mulit_IsProveFps handle[{this.CurrentHandler.ToString("X2")}] type[{type}] error:{ex}");
            }
        }

        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll")]
        public static extern int HeyCast_Mulit_FFPlay_Quit(IntPtr handler, int quitType = 0);

        /// <summary>
        /// Same once-only pattern as MulitHeyCast_Close_Mulit, but tracked by Quited; quitType
        /// defaults to 0 and is passed through.
        /// </summary>
        public void MulitHeyCast_Mulit_FFPlay_Quit(int quitType = 0)
        {
            if (this.CurrentHandler != IntPtr.Zero)
            {
                lock (CloseLockObj)
                {
                    if (!Quited)
                    {
                        try
                        {
                            HeyCast_Mulit_FFPlay_Quit(this.CurrentHandler, quitType);
                        }
                        catch
                        {

                        }
                        Quited = true;
                    }
                }
            }
        }

        /// <summary>
        /// 查看是否使用硬解
        /// </summary>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll", CharSet = CharSet.Ansi)]
        public static extern int GetHardDecodeSupportType();
        /// <summary>
        /// Only a native result of exactly 1 counts as hardware decoding; any other value gives
        /// false.
        /// </summary>
        public static bool IsHardDecode()
        {
            return GetHardDecodeSupportType() == 1;
        }

        /// <summary>
        /// 设置硬解二合一参数
        /// </summary>
        /// <param name="supportType"></param>
        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll", CharSet = CharSet.Ansi)]
        public static extern void SetHardDecodeSupportType(int supportType);
        /// <summary>
        /// Always passes 1, the value IsHardDecode treats as enabled.
        /// </summary>
        public static void SetHardDecode()
        {
            SetHardDecodeSupportType(1);
        }
        /// <summary>
        /// 截屏
        /// </summary>
        public struct ScreenGrabInfo
        {
            //type 2、gif动态图；1、静态图；0、详细有道云流程未用
            public Int16 type;//enum ScreenGrabType
            public uint width;//图片宽度
            public uint height;//图片高度
            /// <summary>
            /// Byte size of the image data that stream points to.
            /// </summary>
            public uint size;
            public IntPtr stream;//IO流
            public Int16 rotateAngle; //图片是否旋转标记
        }
        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll", CharSet = CharSet.Ansi)]
        public static extern IntPtr Heycast_Mulit_ScreecGrab(IntPtr handler, int type);
        /// <summary>
        /// 截屏
        /// </summary>
        /// <param name="handler">当前句柄</param>
        /// <param name="type">数据类型：2、gif动态图；1、静态图；0、详细有道云流程未用</param>
        /// <returns></returns>
        public static ScreenGrabInfo CreateVideoPic(IntPtr handler, int type)
        {
            // Copies only the struct fields into a managed value; stream stays a raw pointer into
            // memory returned by the native call.
            IntPtr ptr = Heycast_Mulit_ScreecGrab(handler, type);
            ScreenGrabInfo info = (ScreenGrabInfo)Marshal.PtrToStructure(ptr, typeof(ScreenGrabInfo));
            return info;
        }

        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll", CharSet = CharSet.Ansi)]
        public static extern void CS_API_ScreenGrab_free();
        /// <summary>
        /// 清理截屏图片
        /// </summary>
        public static void DisposeVideoPic()
        {
            // Takes no handle or image argument, so it applies to whatever grab the native side
            // currently holds.
            CS_API_ScreenGrab_free();
        }

        /// <summary>
        /// 通知ffplay窗口被其他窗口覆盖
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll", EntryPoint = "HeyCast_Mulit_WindowExposed")]
        public static extern void MulitHeyCast_Mulit_WindowExposed(IntPtr handler);

        public void HeyCast_Mulit_WindowExposed()
        {
            // Skipped while IsPlaying is false, even when a handle is set.
            if (this.IsPlaying)
            {
                MulitHeyCast_Mulit_WindowExposed(this.CurrentHandler);
            }
        }

        /// <summary>
        /// 通知ffplay窗口被移动
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll", EntryPoint = "HeyCast_Mulit_WindowMoved")]
        public static extern void MulitHeyCast_Mulit_WindowMoved(IntPtr handler);

        public void HeyCast_Mulit_WindowMoved()
        {
            // Skipped while IsPlaying is false, even when a handle is set.
            if (this.IsPlaying)
            {
                MulitHeyCast_Mulit_WindowMoved(this.CurrentHandler);
            }
        }

        /// <summary>
        /// 通知ffplay窗口Session解锁
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll")]
        public static extern void HeyCast_Mulit_OnSessionUnlock(IntPtr handler);

        public void HeyCast_Mulit_OnSessionUnlock()
        {
            // Calls the static extern overload with the same name; the parameterless signature
            // tells them apart.
            if (this.IsPlaying)
            {
                HeyCast_Mulit_OnSessionUnlock(this.CurrentHandler);
            }
        }
        #endregion

        /// <summary>
        /// Double-checked creation: the outer check avoids locking once the instance exists, and
        /// the inner check stops two racing threads from each creating one.
        /// </summary>
        public static CommSynergy GetInstance()
        {
            if (instanceObj == null)
            {
                lock (LockObj)
                {
                    if (instanceObj == null)
                    {
                        instanceObj = new CommSynergy();
                    }
                }
            }
            return instanceObj;
        }

        /// <summary>
        /// Calls three native initialisers with port 3200 and fixed strings encoded as UTF-16 byte
        /// arrays; their return values are ignored and the method always returns true.
        /// </summary>
        public static bool LoadDll()
        {
            PhoneInfo_Init(3200);
            ICDF_SERVER_INIT(Encoding.Unicode.GetBytes("sampleuser"), Encoding.Unicode.GetBytes("203.0.113.1"));
            ICDF_CLIENT_INIT(Encoding.Unicode.GetBytes("sampleuser"));
            return true;
        }

        public static void GetQcodeString()
        {
        }

        //控制端发送画面区域命令
        public static void CSCallbackFunction()
        {
        }

        public void Init()
        {
            // The delegate is stored in the static field before it is registered, so native code
            // never holds a delegate that only a local variable references.
            callback = new CSCallback(CSCallbackFunction);
            SetCallback(callback);
        }

        //控制端点击控制命令发送
        public void PhoneControl(byte[] bt, int nLen, bool needfilterDisplayid = false)
        {
            // Filtering substitutes 0 for DisplayId, but 0 passes the displayId >= 0 test, so in
            // new UIBC mode a display id of 0 is still appended.
            if (needfilterDisplayid)
            {
                PhoneControl(bt, nLen, CurrentHandler, 0);
            }
            else
            {
                PhoneControl(bt, nLen, CurrentHandler, DisplayId);
            }
        }

        /// <summary>
        /// In old UIBC mode this returns the global safe-mask flag; in new mode it is true only if
        /// the case window or any sub portrait window shows its safe mask on this display id.
        /// </summary>
        private static bool IsOnSafe(int displayId)
        {
            if (!ConstDefine.IsNewUIBC)
            {
                return ConstDefine.IsSafeMask;
            }
            if (ConstDefine.CaseWindow != null && ConstDefine.CaseWindow.CurrentDisplayId == displayId && ConstDefine.CaseWindow.SafeMaskShowed)
            {
                return true;
            }
            foreach (var item in ConstDefine.subPortraitWindowslist)
            {
                if (item.CurrentDisplayId == displayId && item.SafeMaskShowed)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks run in a fixed order: acceptance and safe mask first, then connection state; both
        /// failing branches only log and send nothing.
        /// </summary>
        public static void PhoneControl(byte[] bt, int nLen, IntPtr handler, int displayId)
        {
            if (ConstDefine.AcceptPCControl && !IsOnSafe(displayId))
            {
                try
                {
                    // Only comm and sleep states allow sending; every other connection state drops
                    // the packet.
                    if (ConstDefine.ConningState != ConnState.comm && ConstDefine.ConningState != ConnState.sleep)
                    {
                        log.Debug("disconnect,do not send uibc!");
                        return;
                    }

                    if (ConstDefine.IsNewUIBC)
                    {
                        if (displayId >= 0)
                        {
                            // Writes the display id into bt itself, so bt must have at least
                            // nLen+4 bytes. Example: nLen 10 and displayId 2 put 00 00 00 02 at
                            // bytes 10 to 13, and nLen becomes 14.
                            nLen += buffer_writebe(bt, nLen, 4, displayId);
                        }
                        log.Debug("Phone accept pc ctrl,send uibc! with displayId:" + displayId);
                        byte[] tmp = new byte[1024];

                        // Continuing the example, the header fills bytes 0 to 2, so newNLen is 17;
                        // byte 3 gets the length 14, and only its low eight bits are kept.
                        int index = BuildNewUIBCHeader(tmp);
                        int newNLen = nLen + index;
                        tmp[index++] = (byte)(nLen & 0xFF);

                        byte[] newBt = new byte[1024];
                        Array.Copy(tmp, 0, newBt, 0, index);
                        // The payload is copied at offset 4, so nLen must stay at most 1020 for
                        // newBt; the send length newNLen+1 gives 18 = 3 header + 1 length + 14
                        // payload.
                        Array.Copy(bt, 0, newBt, index, nLen);
                        MulitPhoneControl_Control_Mulit(handler, newBt, newNLen + 1);
                        log.Debug("NEW UIBC DATA:");
                        log.Debug(newBt);
                    }
                    else
                    {
                        // Old mode sends bt and nLen untouched, with no header or display id.
                        MulitPhoneControl_Control_Mulit(handler, bt, nLen);
                        log.Debug(bt);
                    }

                }
                catch (Exception)
                {
                    log.Debug("PhoneControl_Control failed!");
                }
            }
            else
            {
                log.Debug("Phone will not accept pc ctrl,cancel send uibc!");
            }
        }
        /// <summary>
        /// Unlike the static PhoneControl, this skips the acceptance, safe-mask and connection
        /// checks and sends NewUibcTag directly.
        /// </summary>
        public void SendNewUIBCPhoneControl()
        {
            log.Debug("send UIBC new header");
            log.Debug(NewUibcTag);
            MulitPhoneControl_Control_Mulit(CurrentHandler, NewUibcTag, 6);
        }

        [HandleProcessCorruptedStateExceptions]
        [DllImport("HeySynergyFun.dll", EntryPoint = "PhoneControl_Control_Mulit")]
        public static extern int MulitPhoneControl_Control_Mulit(IntPtr handler, byte[] bt, int nLen);


        /// <summary>
        /// Writes three fixed bytes at the start of pTmp and returns 3, which callers use as the
        /// offset of the length byte that follows.
        /// </summary>
        public static int BuildNewUIBCHeader(byte[] pTmp)
        {
            pTmp[0] = 0x81;
            pTmp[1] = 0x02;
            pTmp[2] = 0x00;
            return 3;
        }
        /// <summary>
        /// Writes value big-endian into length bytes from startpos. Example: value 0x0102 with
        /// length 4 gives 00 00 01 02. It returns length so callers can add it to a running size,
        /// and it throws IndexOutOfRangeException if startpos+length exceeds pData.Length.
        /// </summary>
        public static int buffer_writebe(byte[] pData, int startpos, int length, long value)
        {
            for (int b = 0; b < length; b++)
            {
                pData[startpos + b] = (byte)(value >> ((length - b - 1) * 8));
            }
            return length;
        }
    }
}
