/*
 * Connects managed code to exports of a natively loaded module (hModule) for notifications, phone
 * data, ranking data, link status and clipboard data, and handles the callbacks that module
 * invokes. Many entry points look up an export by name with GetProcAddress, wrap it in a delegate
 * type and call it with a callback delegate. That callback is held in a field so it stays
 * reachable while native code may still call it. Callbacks copy native buffers into managed arrays
 * and parse them on background threads or the thread pool, then pass the results to
 * NotifyDataHelper, DataContainer or the Messenger. LAN link notifications update ConstDefine
 * state, which PriorityChannel reads to choose the channel id for later notification calls, and
 * can trigger a full CleanICDF-and-reregister cycle.
 */
using GalaSoft.MvvmLight.Messaging;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using log4net;
using Slogan;
using Slogan.Dll;
using Slogan.Entity.Message;
using Slogan.Entity;
using Slogan.Model;
using Slogan.Model.JsonMedol;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Windows.Input;
using System.Collections.Concurrent;
using Commonlib;
using Slogan.CommManager.JsonMedol;
using Newtonsoft.Json.Linq;

namespace Slogan.CommManager
{
    public partial class LoadDll : INotifyPropertyChanged
    {
        #region HeyCast

        /// <summary>
        /// Registration runs on the thread pool. The task yields -1 when the export can't be found
        /// or anything throws, otherwise the native function's return value. Both callback
        /// delegates are created only on first use and stored in fields, so repeated calls pass the
        /// same instances and the delegates stay referenced after the task ends.
        /// </summary>
        public Task<int> HeyCast_Mulit_RegisterCallback()
        {
            return Task.Run(() =>
            {
                try
                {
                    if (onDfmFileOpcb == null)
                    {
                        onDfmFileOpcb = new onDfmFileOpCallBack(onDfmFileOpCallback);
                    };
                    if (onDfmcb == null)
                    {
                        onDfmcb = new onDfmCallBack(onDfmCallback);
                    }
                    // The export is looked up again on every call. The system error code and
                    // message are fetched on failure, but the caller only ever sees -1.
                    IntPtr procaddress = Commonlib.NativeMethods.GetProcAddress(hModule, "HeyCast_Mulit_RegisterCallback");
                    if (procaddress == IntPtr.Zero)
                    {
                        int errorcode = Commonlib.NativeMethods.GetLastError();
                        string errormessage = Commonlib.NativeMethods.GetSysErrMsg(errorcode);
                        return -1;
                    }
                    RegisterCallback RegisterCallback = (RegisterCallback)Marshal.GetDelegateForFunctionPointer(procaddress, typeof(RegisterCallback));
                    return RegisterCallback(onDfmFileOpcb, onDfmcb);
                }
                catch (Exception ex)
                {
                    log.Error("get DFM info exception:" + ex.Message);
                    return -1;
                }
            });
        }

        /// <summary>
        /// Status 1 and 2 are logged as mount success or failure with file_path; any other status,
        /// and android_path, are ignored.
        /// </summary>
        private void onDfmFileOpCallback(int status, string file_path, string android_path)
        {
            switch (status)
            {
                case 1:
                    log.Info("mount success" + file_path);
                    break;
                case 2:
                    log.Info("mount fail" + file_path);
                    break;

            }
        }
        private void onDfmCallback(int status)
        {
            switch (status)
            {
                // Statuses 1 and 3 share the success log line, 2 and 4 log their status number,
                // and any other value logs nothing.
                case 1:case 3:
                    log.Info("onDfmCallback true");
                    break;
                case 2:
                    // 失败
                    log.Info("onDfmCallback false status "+ status);
                    break;

                case 4:
                    // 未知状态
                    log.Info("onDfmCallback false status " + status);
                    break;
            }
        }

        #endregion

        #region SendPCInfo

        // 数据写入数据

        [HandleProcessCorruptedStateExceptions]
        public void SendPCInfo(string content, Action<bool> executeCompleteHandle = null)
        {
            // Work runs on the thread pool, so executeCompleteHandle, when given, is invoked on a
            // background thread. It gets true only when the native send returns a positive value.
            // A missing export or a throw from the native call reports false. A failure while
            // building the protobuf message falls into the outer catch, and the handler is then
            // not called at all.
            Task.Run(() =>
            {

                try
                {
                    // The text travels as UTF-8 inside a ClipData message. The buffer is sized
                    // with CalculateSize, so WriteTo fills it exactly and bytes.Length is the
                    // serialized length handed to native code.
                    var pcinfo = new ClipData();
                    pcinfo.Data = ByteString.CopyFromUtf8(content);
                    var bytes = new byte[pcinfo.CalculateSize()];
                    using (CodedOutputStream cos = new CodedOutputStream(bytes))
                    {
                        pcinfo.WriteTo(cos);
                    }

                    IntPtr procaddress = Commonlib.NativeMethods.GetProcAddress(hModule, "CS_API_SendPCInfoData");
                    if (procaddress == IntPtr.Zero)
                    {
                        int errorcode = Commonlib.NativeMethods.GetLastError();
                        string errormessage = Commonlib.NativeMethods.GetSysErrMsg(errorcode);
                        if (executeCompleteHandle != null)
                        {
                            executeCompleteHandle(false);
                        }
                        return;
                    }
                    SendPCInfoDel SendPCInfoDel = (SendPCInfoDel)Marshal.GetDelegateForFunctionPointer(procaddress, typeof(SendPCInfoDel));
                    try
                    {
                        var bRes = SendPCInfoDel(bytes, bytes.Length) > 0;
                        if (executeCompleteHandle != null)
                        {
                            executeCompleteHandle(bRes);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (executeCompleteHandle != null)
                        {
                            executeCompleteHandle(false);
                        }
                    }
                }
                catch
                {
                }

            });
        }

        #endregion

        #region GetPhoneInfo
        // 注册获取手机端的数据的回调
        [HandleProcessCorruptedStateExceptions]
        public bool RegisterGetPhoneInfo()
        {
            // Unlike SendPCInfo, this runs on the caller's thread and returns the result directly.
            // It returns true only for a positive native result and false for a missing export or
            // a throw. The delegate is kept in RevInfoFromPhone_Handle so it remains reachable
            // after this method returns.
            if (RevInfoFromPhone_Handle == null)
            {
                RevInfoFromPhone_Handle = new RevInfoFromPhone_CallBack(RevInfoFromPhone);
            }
            IntPtr procaddress = Commonlib.NativeMethods.GetProcAddress(hModule, "CS_API_GetPhoneInfoData");

            Console.WriteLine(procaddress.ToString());
            if (procaddress == IntPtr.Zero)
            {
                int errorcode = Commonlib.NativeMethods.GetLastError();
                string errormessage = Commonlib.NativeMethods.GetSysErrMsg(errorcode);

                Console.WriteLine(errormessage);
                return false;
            }
            RegisterGetPhoneInfoDel RegisterGetPhoneInfoDel = (RegisterGetPhoneInfoDel)Marshal.GetDelegateForFunctionPointer(procaddress, typeof(RegisterGetPhoneInfoDel));
            try
            {
                return RegisterGetPhoneInfoDel(RevInfoFromPhone_Handle) > 0;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 手机端发过来的数据
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private int RevInfoFromPhone(IntPtr ptr, int size)
        {
            // The native buffer is copied and decoded before the callback returns, so the worker
            // thread uses only the managed string, never ptr. The callback always returns 0 at
            // once; parsing and dispatch happen on a new background thread.
            log.Debug("成功接收手机信息 ICDF：" + size);
            var data = new byte[size];//定义新的byte数组
                //拷贝
            Marshal.Copy(ptr, data, 0, size);
            var str = Encoding.UTF8.GetString(data);
            log.Debug("成功接收手机信息 ICDF：" + str);
            Thread thread = new Thread(() => {
            try
            {
                log.Debug("phoneInfoMethond ICDF:" + str);
                // The text is deserialized twice: first into DataJson to read msg_type, then into
                // the type-specific class from the same string. A null result stops here, so
                // lastMessageTime is updated only for text that deserialized.
                var info = JsonHelper.DeserializeJsonToObject<DataJson>(str);
                if (info == null) return;
                try
                {
                    ConstDefine.lastMessageTime = DateTime.Now;
                }
                catch { }
                // Enum.TryParse matches msg_type by name, and a numeric string also parses.
                // Anything that doesn't parse, or parses to a value other than cmd or info, is
                // dropped without a log entry.
                if (System.Enum.TryParse(info.msg_type, out msg_type mt))
                {
                    switch (mt)
                    {
                        case msg_type.cmd:
                            CmdDataJson cmd = JsonHelper.DeserializeJsonToObject<CmdDataJson>(str);
                            DealWithMsg_bodycmd(cmd.msg_body);
                            log.Info("手机发过来的信息 ICDF：" + cmd.msg_body.cmd_body?.ToString() + ", " + cmd.msg_body.cmd_type);
                            break;
                        case msg_type.info:
                            InfoDataJson infos = JsonHelper.DeserializeJsonToObject<InfoDataJson>(str);    
                            DealWithMsg_bodyinfo(infos.msg_body);
                            break;
                        default: break;
                    }
                }
            }
            catch (Exception e)
            {
                // Failures inside the worker go only to the console, not to log. The native side
                // never learns of them because it already received 0.
                Console.WriteLine("Exception:" +e);
                Console.WriteLine("phoneInfoMethond ICDF" + str);
                Console.WriteLine("Exception:" + e.Message );
            }
            });
            thread.IsBackground = true;
            thread.Start();
            return 0;
        }
        #endregion

        /// <summary>
        /// 将缓存中的所有日志进行写文件
        /// </summary>
        public void FlushLog()
        {
            try
            {
                // A missing export, or an exception from the lookup or the native call, is ignored
                // and nothing is reported.
                IntPtr procaddress = Commonlib.NativeMethods.GetProcAddress(hModule, "CS_API_FlushLogWriteToFile");
                if (procaddress == IntPtr.Zero)
                {
                    return;
                }
                FlushLogWriteToFile FlushLogWriteToFile = (FlushLogWriteToFile)Marshal.GetDelegateForFunctionPointer(procaddress, typeof(FlushLogWriteToFile));
                try
                {
                    FlushLogWriteToFile();
                }
                catch
                {

                }
            }
            catch (Exception eEx)
            {

            }
        }


        #region notificationback
        /// <summary>
        /// Picks the channel id passed to the notification exports. P2P gives 1; otherwise a LAN
        /// channel with socketScore above 60 gives 8; otherwise Bluetooth gives 2; otherwise 0.
        /// Example: no P2P and LAN at score 75 gives 8. The same LAN at score 60 falls through,
        /// giving 2 if Bluetooth is up and 0 if not. The value is computed on every read.
        /// </summary>
        public uint PriorityChannel
        {
            get
            {
                if (ConstDefine.IsP2P_Connect)
                {
                    return 1;
                }
                // Uses the same above-60 cut-off as LANStatusChanged, which decides whether
                // isUseLAN switches to LAN.
                if (ConstDefine.IsLAN_Channel_Connect && ConstDefine.LANInfo.socketScore > 60)
                {
                    return 8;
                }
                else if (ConstDefine.IsBT_Connect)
                {
                    return 2;
                }
                return 0;
            }
        }

        /// <summary>
        /// 清理手机连接状态
        /// </summary>
        public void CleanICDF()
        {
            // CleanICDFNotify brackets the teardown, with 0 before and 1 after. Between them,
            // clipboard and notification registrations are cancelled, then the file, input and
            // info channels are disconnected in that order.
            log.Debug("CleanICDF begin");
            CleanICDFNotify(0);
            CS_API_CancleAllClipboard();
            CS_API_CancleAllNotify();
            // While EnableConnectionHolding has set lanIsBusy, the file channel stays connected.
            // Releasing the hold later disconnects it there instead.
            if (!lanIsBusy)
            {
                CS_API_ICDF_File_DisConnect();
            }
            CS_API_ICDF_Input_DisConnect();
            CS_API_ICDF_Info_DisConnect();
            log.Debug("CleanICDF end");
            CleanICDFNotify(1);
            Messenger.Default.Send<string>("CleanICDF end", "ShowONetMsg");
        }

        /// <summary>
        /// 获取ONet 链路详情回调
        /// </summary>
        /// <returns></returns>
        public int CS_API_ONet_GetONetDetailLANInfo()
        {
            try
            {
                // Returns the native result, or -1 if the call throws. The callback delegate is
                // created once and kept in a field so it stays reachable after this method
                // returns.
                if (onONetGetDetailLANInfoCallback_Handle == null)
                {
                    onONetGetDetailLANInfoCallback_Handle = new onONetGetDetailLANInfoCallback_Del(onONetDetailLANInfoNotify);
                }

                return CS_API_GetONetDetailLANInfo(onONetGetDetailLANInfoCallback_Handle);
            }
            catch (Exception ex)
            {
                log.Error(string.Format("CS_API_ONet_GetONetDetailLANInfo error:{0}", ex));
            }
            return -1;
        }

        /// <summary>
        /// 状态切换
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="isLanConnected"></param>
        /// <param name="pInfo"></param>
        private void onONetDetailLANInfoNotify(IntPtr ptr, bool isLanConnected, IntPtr pInfo)
        {
            try
            {
                string logmsg = string.Format("onONetDetailLANInfoNotify isLanConnected->{0} accessory->{1}",isLanConnected,ConstDefine.IsLAN_Connect);
                bool isConnected = false;

                // The native struct is read only when the module reports the LAN link up and
                // ConstDefine.IsLAN_Connect is also true. Otherwise LANInfo is cleared and the LAN
                // channel is marked down, whatever pInfo holds.
                if (isLanConnected && ConstDefine.IsLAN_Connect)
                {
                    var info = Marshal.PtrToStructure<ONetDetailLANInfo_t>(pInfo);
                    logmsg += " info->" + JsonHelper.SerializeObject(info);
                    
                    // localSsid is read one byte at a time until the first 0 byte and decoded as
                    // UTF-8. The result is only appended to the log text, not stored.
                    if(info.localSsid != IntPtr.Zero)
                    {
                        List<byte> bytelist = new List<byte>();
                        int index = 0;
                        while(true)
                        {
                            var sb = Marshal.ReadByte(info.localSsid,index);
                            if (sb == 0) break;
                            bytelist.Add(sb);
                            index += 1;
                        }
                        if(bytelist.Count > 0)
                        {
                            logmsg += Encoding.UTF8.GetString(bytelist.ToArray());
                        }
                    }
                    
                    isConnected = true;
                    // The CloneNew result is what later readers of ConstDefine.LANInfo see,
                    // including PriorityChannel's socketScore check.
                    ConstDefine.LANInfo = info.CloneNew();
                }
                else
                {
                    isConnected = false;
                    ConstDefine.LANInfo = null;
                }

                ConstDefine.IsLAN_Channel_Connect = isConnected;

                log.Info(logmsg);
                Messenger.Default.Send<string>(logmsg, "ShowONetMsg");
                // LANStatusChanged runs on a new foreground thread, so a reconnect does not hold
                // up this native callback. The lambda reads ConstDefine.LANInfo when that thread
                // runs, not when it is created.
                new Thread(() => LANStatusChanged(isConnected, ConstDefine.LANInfo)).Start();
                
            }
            catch (Exception ex)
            {
                log.Error(string.Format("onONetDetailLANInfoNotify {0}",ex));
            }
        }

        /// <summary>
        /// 局域网连接状态改变
        /// </summary>
        /// <param name="isConnected"></param>
        /// <param name="info"></param>
        private void LANStatusChanged(bool isConnected, ONetDetailLANInfo_t info)
        {
            try
            {
                // An active P2P link overrides both LAN and Bluetooth, so no switch happens while
                // it is up.
                if (ConstDefine.IsP2P_Connect) return;

                // ReConnectICDF runs only when isUseLAN actually flips, so repeated reports in the
                // same state don't tear the connection down again. Example: score 75 with isUseLAN
                // false sets it true and reconnects. A later score of 80 does nothing, and a score
                // of 40 flips it back and reconnects.
                if (isConnected)
                {
                    if (info.socketScore > 60)
                    {
                        if (!isUseLAN)//如果当前是蓝牙连接状态
                        {
                            isUseLAN = true;
                            ReConnectICDF();
                        }
                    }
                    else
                    {
                        if (isUseLAN)//如果当前是wifi连接状态
                        {
                            isUseLAN = false;
                            ReConnectICDF();
                        }
                    }
                }
                else
                {
                    // On LAN loss the switch back happens only if Bluetooth is connected. With
                    // neither link up, isUseLAN keeps its value.
                    if (ConstDefine.IsBT_Connect)
                    {
                        if (isUseLAN)//如果当前是wifi连接状态
                        {
                            isUseLAN = false;
                            ReConnectICDF();
                        }
                    }
                }
            }
            catch (Exception eEx)
            {
                log.Error(string.Format("LANStatusChanged {0}",eEx));
            }
        }

        private void ReConnectICDF()
        {
            // CleanICDF completes synchronously before IsClipBoardInit is reset, so the background
            // re-registration below starts from a cleared state.
            CleanICDF();
            ConstDefine.IsClipBoardInit = false;
            Task.Run(() =>
            {
                // The first message asks listeners to re-register notifications. Clipboard
                // re-registration follows only when IsOS131 is false and IsClipBoardInit is still
                // unset after the reset above; it cancels clipboard registrations first and marks
                // the flag before sending the second message.
                Messenger.Default.Send<OAFConnectOKMessage>(new OAFConnectOKMessage() { IsNeedRegNotification = true });

                if (!ConstDefine.IsOS131 && !ConstDefine.IsClipBoardInit)
                {
                    CS_API_CancleAllClipboard();
                    ConstDefine.IsClipBoardInit = true;
                    Messenger.Default.Send<OAFConnectOKMessage>(new OAFConnectOKMessage() { IsNeedRegClipBoard = true });
                }
            });
        }

        /// <summary>
        /// 使用ICDF时调用GetConnection，这对GetConnection返回的连结做暂停使用的宣告。
        /// <para>宣告暂停使用时会对连结所对应的链路发送LinkUsing事件。</para>
        /// <para>参考EnableConnectionHolding</para>
        /// </summary>
        public void EnableConnectionHolding(bool isHold = true)
        {
            // lanIsBusy is the flag CleanICDF checks before disconnecting the file channel.
            // Passing false clears it and disconnects that channel here. The hold state then goes
            // to native code with the stored callback.
            if (onPantaSetConnHoldingCallback_Handle == null)
            {
                onPantaSetConnHoldingCallback_Handle = new onPantaSetConnHoldingCallback_Del(onPantaSetConnHoldingCallback);
            }
            lanIsBusy = isHold;
            if (!isHold)
            {
                CS_API_ICDF_File_DisConnect();
            }
            Messenger.Default.Send<string>(string.Format("EnableConnectionHolding->{0}",isHold), "ShowONetMsg");
            CS_API_EnableConnectionHolding(isHold, onPantaSetConnHoldingCallback_Handle);
        }

        /// <summary>
        /// Only logs the result code reported for the hold request.
        /// </summary>
        private void onPantaSetConnHoldingCallback(IntPtr ctx, short result)
        {
            log.Info(string.Format("onPantaSetConnHoldingCallback result->{0}", result));
        }
        #endregion

        #region Update Ranking
        /// <summary>
        /// ReadUpdateRanking
        /// </summary>

        public bool ReadUpdateRanking()
        {
            log.Debug("ReadUpdateRanking");
            try
            {
                // A nonzero native result schedules another attempt after 1000 via DelayWorker on
                // a new background thread and returns false for this attempt. Attempts repeat
                // until the call returns 0. An exception returns false with no retry.
                if (updatacb == null)
                {
                    updatacb = new UpdateRankingCallBack(UpdateRankingback);
                }
                if (CS_API_icdfUpdateRankingMap_V2(updatacb) != 0)
                {
                    log.Debug("CS_API_icdfUpdateRankingMap_V2 error ,delay 1 seconds try again");
                    DelayWorker.DelayInvoke(1000, new Action(() =>
                    {
                        Thread thread = new Thread(() =>
                        {
                            ReadUpdateRanking();
                        });
                        thread.IsBackground = true;
                        thread.Start();
                    }));

                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {

                string kk = ex.Message;

                return false;

            }

        }

        /// <summary>
        /// UpdateRandkingback
        /// </summary>
        /// <param name="pdata"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private bool UpdateRankingback(IntPtr pdata, int size)
        {
            // isGetRankingList is set only after the copied bytes were handed to NotifyDataHelper
            // without throwing. The return value tells the native caller whether that worked.
            try
            {
                byte[] data = new byte[size];
                Marshal.Copy(pdata, data, 0, size);
                ActionUpdateRandking(data);
                log.Debug("UpdateRankingback success");
                isGetRankingList = true;
                return true;

            }
            catch (Exception ex)
            {
                log.Error("UpdateRankingback error:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// ActionUpdateRandking
        /// </summary>
        /// <param name="by"></param>
        public void ActionUpdateRandking(byte[] by)
        {
            // The ranking bytes are forwarded as received to the shared NotifyDataHelper instance.
            NotifyDataHelper.GetInstance().SetSortDataByte(by);
        }


        #endregion

        #region Add Notification

        /// <summary>
        /// Add icdf Notification
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool ReadNotiFaction()
        {
            try
            {
                // Creating addcb also acts as a first-call guard, so the NotifyDataHelper action
                // thread is started once per LoadDll instance, even though failed registrations
                // re-enter this method.
                if (addcb == null)
                {
                    addcb = new AddNotificationCallBack(AddNotificationback);

                    //启动一个队列
                    NotifyDataHelper.GetInstance().StartActionThread();
                    log.Info("ReadNotiFaction");
                }
                // While a clean is in progress, registration first waits on the
                // "Wait_IcdfClean_Notify" signal, with 2000 as the timeout argument.
                if (ConstDefine.IsCleanIcdfNow)
                {
                    WaitManager.Instance.Wait("Wait_IcdfClean_Notify", 2000, null, true);
                }
                // The channel is read from PriorityChannel at this moment, so each registration
                // reflects whichever link was preferred when it ran. The method returns true even
                // when b is nonzero; only an exception yields false.
                int b = CS_API_icdfAddNotification_V2(PriorityChannel, addcb);
                log.Info(string.Format("CS_API_icdfAddNotification_V2.RegistResult:{0} => b={1}", b == 0, b));
                if (b != 0)
                {
                    //1秒后再重新注册Notification
                    DelayWorker.DelayInvoke(1000, new Action(() =>
                    {
                        Thread thread = new Thread(() =>
                        {
                            // A scheduled retry is dropped when the state is neither CONNECTED nor
                            // OnLine and neither P2P nor Bluetooth is up, which ends the retry
                            // chain after a disconnect.
                            if (ConstDefine.ConningState != ConnState.CONNECTED && ConstDefine.ConningState != ConnState.OnLine &&
                            !ConstDefine.IsP2P_Connect && !ConstDefine.IsBT_Connect)
                            {
                                return;
                            }
                            ReadNotiFaction();
                        });
                        thread.IsBackground = true;
                        thread.Start();
                    }));
                }
                return true;

            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return false;

            }

            /*
              第二个参数是void (*notification_back)(unsigned char* data,int len),一个回调的入口，这里返回的是一个字节流，客户端需要把它解析出来;
             */
        }
        /// <summary>
        /// AddNotificationback
        /// </summary>
        /// <param name="pdata"></param>
        /// <param name="size"></param>
        private bool AddNotificationback(IntPtr pdata, int size)
        {
            try
            {
                // The native buffer is copied synchronously and parsed on the thread pool. So true
                // is returned before the payload is known to be valid, and a parse error is only
                // logged.
                var bytes = new byte[size];//定义新的byte数组
                //拷贝
                Marshal.Copy(pdata, bytes, 0, size);
                Task.Run(() =>
                {
                    try
                    {
                        IcdfNotification data = IcdfNotification.Parser.ParseFrom(bytes);
                        log.Info(string.Format("LoadDllNotify.AddNotificationback:RevLen:{0} {1}", size, GetLogString(data)));
                        NotifyDataHelper.GetInstance().AddNewIcdfNotification(data);
                        // The "Wait_Icdf_Notify" signal is set only after AddNewIcdfNotification
                        // returns, and not at all if parsing failed.
                        WaitManager.Instance.SetSignal("Wait_Icdf_Notify", true, 0);
                    }
                    catch (Exception ex)
                    {
                        log.Error("LoadDllNotify.AddNotificationback.Err:" + ex.Message);
                    }
                });
                return true;
            }
            catch (Exception ex)
            {
                log.Error("LoadDllNotify.AddNotificationback:回调失败=>" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Logs a chosen subset of fields. The small icon is reduced to its length, and the
        /// null-conditional reads give null (0 for the icon) when HeaderView or ContractedChild is
        /// absent.
        /// </summary>
        private string GetLogString(IcdfNotification data)
        {
            return JsonHelper.SerializeObject(new
            {
                data.PkgName,
                data.Key,
                data.OnGoing,
                data.Pinned,
                data.IsCustomContent,
                data.IsVerification,
                ShowWhen = data.HeaderView?.ShowWhen,
                When = data.HeaderView?.When,
                ContractedContent = data.ContractedChild?.ContractedContent,
                SmallIconLen = data.HeaderView?.SmallIcon == null ? 0 : data.HeaderView.SmallIcon.Length
            });
        }
        #endregion

        #region Delete Notification
        /// <summary>
        /// Delete icdf Notification
        /// </summary>
        public bool ReadDelNotiFaction()
        {
            try
            {
                if (delcb == null)
                {
                    delcb = new DeleteNotificationCallBack(DeleteNotificationback);
                }
                // Same retry scheme as ReadUpdateRanking: a nonzero result schedules another
                // attempt after 1000 on a background thread, with no connection-state check, and
                // this call returns false.
                if (CS_API_icdfDeleteNotification_V2(PriorityChannel, delcb)!=0)
                {
                    log.Info("CS_API_icdfDeleteNotification_V2 error ,delay 1 seconds try again");
                    DelayWorker.DelayInvoke(1000, new Action(() =>
                    {
                        Thread thread = new Thread(() =>
                        {
                            ReadDelNotiFaction();
                        });
                        thread.IsBackground = true;
                        thread.Start();
                    }));
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {

                log.Error(string.Format("ReadDelNotiFaction error:{0}",ex));
                return false;


            }


        }

        /// <summary>
        /// DeleteNotificationback
        /// </summary>
        /// <param name="pdata"></param>
        /// <param name="size"></param>
        private bool DeleteNotificationback(IntPtr pdata, int size)
        {

            try
            {

                StringValue key = new StringValue();

                Console.WriteLine("手机端删除单挑信息进入回调：");
                // The payload is a serialized protobuf StringValue. Its Value is the notification
                // key matched against DataContainer.list entries.
                var data = new byte[size];//定义新的byte数组
                                          //拷贝
                Marshal.Copy(pdata, data, 0, size);

                key = StringValue.Parser.ParseFrom(data);
                Console.WriteLine("手机端删除单挑信息进入回调key：" + key.Value);

                if (DataContainer.list != null)
                {
                    var item = DataContainer.list.FirstOrDefault(x => x.key == key.Value);
                    log.Debug("phone delete Message item:" + item?.ToString());
                    if (item != null)
                    {
                        //防跨域
                        SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(System.Windows.Application.Current.Dispatcher));
                        // The current thread gets a dispatcher-backed SynchronizationContext, and
                        // the removal is posted through it so it runs on the WPF UI thread. The
                        // key is looked up again inside the post because the list may change
                        // before it runs.
                        SynchronizationContext.Current.Post(pl =>
                        {
                            var nc = DataContainer.list.FirstOrDefault(x => x.key == key.Value);
                            if (nc != null)
                            {
                                DataContainer.list.Remove(nc);
                            }
                        },null);

                        bool IsHandler = false;
                        // 关闭 消息提示框

                        Messenger.Default.Send<CloseDefaultPopMessage>(new CloseDefaultPopMessage());
                    }
                    else
                    {
                        // When the key isn't found, one more lookup-and-remove runs after 1000 via
                        // DelayWorker, and nothing happens beyond that. CloseDefaultPopMessage is
                        // not sent on this path.
                        DelayWorker.DelayInvoke(1000, new Action(() =>
                        {
                            var nc = DataContainer.list.FirstOrDefault(x => x.key == key.Value);
                            if (nc != null)
                            {
                                DataContainer.list.Remove(nc);
                            }
                        }));
                    }
                }

                // Returns true whenever the key parsed, whether or not a matching item existed,
                // and also when DataContainer.list is null.
                log.Debug("CS_API_icdfDeleteNotification_V2回调成功：" + key?.ToString());
                Console.WriteLine("回调成功：" + key?.ToString());
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("回调失败：" + ex.ToString());
                return false;
            }

        }


        #endregion

        #region ErrorNotification
        public bool ReadErrorNotification()
        {
            try
            {
                // A new delegate replaces errorcb on every call. The registration result is not
                // checked, so true means only that nothing threw.
                errorcb = new ErrorNotificationCallBack(ErrorNotificationback);
                ErrorNotificationBackDir(errorcb);
                Console.WriteLine("DeleteNotificationBackDir");
                return true;

            }
            catch (Exception ex)
            {

                string kk = ex.Message;

                return false;

            }

        }


        private bool ErrorNotificationback(IntPtr data)
        {
            try
            {
                // data is read as an ANSI string up to its first NUL and only printed to the
                // console; a failure returns false to the native caller.
                string strdata = Marshal.PtrToStringAnsi(data);
                Console.WriteLine("回调成功：" + strdata);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("回调失败：" + ex.ToString());
                return false;
            }

        }

        /// <summary>
        /// On .NET Framework this attribute lets the catch in this method also receive
        /// corrupted-state exceptions, such as access violations raised by the native call, and
        /// turn them into false.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool ErrorNotificationBackDir(ErrorNotificationCallBack callBack = null)
        {
            IntPtr procaddress = Commonlib.NativeMethods.GetProcAddress(hModule, "CS_API_icdfErrorNotification");
            Console.WriteLine(procaddress.ToString());
            if (procaddress == IntPtr.Zero)
            {
                int errorcode = Commonlib.NativeMethods.GetLastError();
                string errormessage = Commonlib.NativeMethods.GetSysErrMsg(errorcode);
                Console.WriteLine(errormessage);
                log.Debug(errormessage);
                return false;
            }
            ErrorNotificationDele ErrorNotificationDele = (ErrorNotificationDele)Marshal.GetDelegateForFunctionPointer(procaddress, typeof(ErrorNotificationDele));
            try
            {
                // Success means a positive native result. A missing export returns false after
                // printing and logging the system error text.
                return ErrorNotificationDele(callBack) > 0;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message.ToString());
                Console.WriteLine(ex.Message.ToString());
                return false;
            }
        }
        #endregion
        public bool ReadConnectStatus()
        {
            try
            {
                // Same shape as ReadErrorNotification: conStatus is replaced on every call and the
                // registration result is not checked.
                conStatus = new ConnectStatusCallBack(ConnectStatusback);
                ConnectStatusBackDir(conStatus);
                Console.WriteLine("ConnectStatusBackDir");
                return true;

            }
            catch (Exception ex)
            {

                string kk = ex.Message;

                return false;

            }

        }


        private bool ConnectStatusback(IntPtr data)
        {
            try
            {
                string strdata = Marshal.PtrToStringAnsi(data);
                Console.WriteLine("回调成功：" + strdata);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("回调失败：" + ex.ToString());
                return false;
            }

        }
        /// <summary>
        /// 注册state mac recievedata
        /// </summary>
        /// <param name="callBack"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public bool ConnectStatusBackDir(ConnectStatusCallBack callBack = null)
        {
            // The resolved export is cast to the ConnectStatus delegate type and given the
            // callback, which is null when none is passed. A positive return counts as success.
            IntPtr procaddress = Commonlib.NativeMethods.GetProcAddress(hModule, "CS_API_icdfErrorNotification");
            Console.WriteLine(procaddress.ToString());
            if (procaddress == IntPtr.Zero)
            {
                int errorcode = Commonlib.NativeMethods.GetLastError();
                string errormessage = Commonlib.NativeMethods.GetSysErrMsg(errorcode);
                Console.WriteLine(errormessage);
                log.Debug(errormessage);
                return false;
            }
            ConnectStatus ConnectStatus = (ConnectStatus)Marshal.GetDelegateForFunctionPointer(procaddress, typeof(ConnectStatus));
            try
            {
                return ConnectStatus(callBack) > 0;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message.ToString());
                Console.WriteLine(ex.Message.ToString());
                return false;
            }
        }

        #region consumerDelete
        /// <summary>
        /// consumer Delete icdf Notification
        /// </summary>
        public bool ReadConsumerDeleteKey(StringValue key)
        {
            try
            {
                // The key is serialized into a buffer sized by CalculateSize and sent with the
                // current PriorityChannel. The native return value is ignored, so true only means
                // nothing threw.
                byte[] bt = new byte[key.CalculateSize()];
                using (CodedOutputStream cos = new CodedOutputStream(bt))
                {
                    key.WriteTo(cos);
                }
                int i = bt.Length;
                log.Debug(
                    "PC端删除单条通知" +
                    ":key =" + key +
                    " byte[] = " + bt.ToString() +
                    " size = " + i);
                CS_API_icdfConsumerDelete_V2(PriorityChannel, bt, i);
                return true;

            }
            catch (Exception ex)
            {
                log.Error(ex.Message.ToString());

                string kk = ex.Message;

                return false;

            }
        }

        /// <summary>
        /// consumerDelete all key
        /// </summary>
        public bool ReadConsumerDeleteAllKey()
        {
            try
            {
                // Same as the single-key delete but with no payload; it returns true unless the
                // call throws.
                CS_API_icdfConsumerDeleteAll(PriorityChannel);
                return true;

            }
            catch (Exception ex)
            {

                log.Error(string.Format("ReadConsumerDeleteAllKey error:{0}",ex));

                return false;

            }
        }
        #endregion
        #region onNotificationClicked
        /// <summary>
        /// Click icdf Notification
        /// </summary>
        public bool ReadNotificationClicked(StringValue key)
        {
            try
            {
                // Serialization matches ReadConsumerDeleteKey. For a key "abc" the buffer is 0A 03
                // 61 62 63: tag 0A for field 1 as length-delimited, length 3, then the UTF-8
                // bytes, so i is 5.
                byte[] bt = new byte[key.CalculateSize()];
                using (CodedOutputStream cos = new CodedOutputStream(bt))
                {
                    key.WriteTo(cos);
                }
                int i = bt.Length;
                CS_API_icdfNotificationClicked_V2(PriorityChannel, bt, i);

                // The hex dump is built after the native call and used only in the debug log. Each
                // byte becomes two uppercase hex digits and a space, and Trim drops the final
                // space.
                StringBuilder bb = new StringBuilder();
                foreach (var item in bt)
                {
                    bb.Append(item.ToString("X2")).Append(" ");
                }
                log.Debug(string.Format("ReadNotificationClicked:size=>[{0}] key =>[{1}] =>[{2}]", i, key, bb.ToString().Trim()));

                return true;
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("ReadNotificationClicked.Err:{0}", ex));
                return false;
            }

        }
        #endregion
        #region onActionClicked
        /// <summary>
        /// Click icdf ActionButton   ActionClick
        /// </summary>
        public bool ReadActionClicked(IcdfAction action)
        
        {
            try
            {
                // Unlike the key-based calls, the action is sent as JSON text encoded to UTF-8. i
                // is its byte count, which is larger than the character count for non-ASCII text
                // (é takes 2 bytes). The callback delegate is created once and kept in
                // ActionClickcb.
                if (ActionClickcb == null)
                {
                    ActionClickcb = new ActionClickedCallBack(ActionClickcbback);
                }
                string str = Commonlib.JsonHelper.SerializeObject(action);

                byte[] bt = System.Text.Encoding.UTF8.GetBytes(str);
                
                int i = bt.Length;
                // In this call the channel follows the payload and its length, and the native
                // return value is not checked.
                CS_API_icdfActionClicked_V2(bt, i, PriorityChannel,ActionClickcb);

                log.Debug(
                  "PC端按钮点击事件" +
                  ":action =" + action +
                  " byte[] = " + bt.ToString() +
                  " size = " + i);

                Console.WriteLine("ActionClickedBackDir");
                return true;
            }
            catch (Exception ex)
            {


                string kk = ex.Message;

                return false;

            }
        }



        private bool ActionClickcbback(IntPtr data)
        {
            try
            {
                // The reply is read as ANSI up to the first NUL and only logged. An exception
                // returns false to the native caller.
                string strdata = Marshal.PtrToStringAnsi(data);
                log.Debug("ActionClickcbback：" + strdata);

                return true;
            }
            catch (Exception ex)
            {
                log.Error("ActionClickcbback error：" + ex.ToString());
                return false;
            }

        }
        #endregion
    }
}
