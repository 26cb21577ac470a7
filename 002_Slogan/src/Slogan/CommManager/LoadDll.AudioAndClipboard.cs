/*
 * Connects the application to a native library already loaded into hModule. Most public methods
 * look up an export by name, wrap it in a managed delegate with
 * Marshal.GetDelegateForFunctionPointer and call it, many of them on a thread-pool task so the
 * caller does not wait. Audio flows the other way: the Regist* methods hand the library managed
 * callbacks that create, feed and dispose per-device players kept in the shared PlayList
 * dictionary. Clipboard text moves both ways: ReadCut and ReadPhoneCut register callbacks that
 * write phone text into the Windows clipboard, and SendCut serializes PC text as a protobuf
 * ClipData message for the library. ConstDefine.LastRevCutboardMsg links the two directions, so
 * SendCut skips text that matches the last clip received from the phone.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Google.Protobuf;
using log4net;
using NAudio.CoreAudioApi;
using Newtonsoft.Json;
using Slogan.CommManager.JsonMedol;
using Slogan.DLL;
using Slogan.DLL.faad;
using Slogan.Dll;
using Slogan.Entity.Message;
using Slogan.Model;
using Slogan.Model.JsonMedol;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.WebSockets;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;

namespace Slogan.CommManager
{
    public partial class LoadDll : INotifyPropertyChanged
    {
        /// <summary>
        /// Builds a "cmd" message whose body is the accept flag as decimal text, tags it with role
        /// "pc", category "synergy" and a timestamp, and serializes it to JSON. It sends the JSON
        /// over the WebSocket of the shared GetInstance() object rather than this instance. Every
        /// exception is swallowed, so the caller gets no signal that the send failed.
        /// </summary>
        public void Send2AcceptFileMessage(int accept)
        {
            try
            {
                CmdDevData cddata = new CmdDevData()
                {
                    cmd_type = "sendfiletopcresult",
                    cmd_body = accept.ToString(),
                };

                CmdDataJson cdata = new CmdDataJson()
                {
                    msg_type = "cmd",
                    msg_body = cddata,
                    src_role = "pc",
                    category = "synergy",
                    timestamp = LANBETECMethod.GetTimeStamp()
                };

                string tmp = Commonlib.JsonHelper.SerializeObject(cdata);
                log.Debug("Send2AcceptFileMessage:" + tmp);
                // The length argument is the JSON string's character count.
                GetInstance().WebSocketSendMessage(tmp, tmp.Length, 1);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true only when the CS_API_IsReceiveFile export exists and returns a positive
        /// value for the given number. A missing export writes the system error text to the console
        /// and returns false. On .NET Framework, HandleProcessCorruptedStateExceptions lets the
        /// catch below also intercept corrupted-state exceptions, such as access violations, raised
        /// inside the native call.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool CS_API_IsReceiveFileSet(int filenmuber)
        {
            IntPtr address = NativeMethods.GetProcAddress(hModule, "CS_API_IsReceiveFile");
            if (IntPtr.Zero == address)
            {
                int errid = NativeMethods.GetLastError();
                string err = NativeMethods.GetSysErrMsg(errid);
                Console.WriteLine(err);
                return false;
            }
            CS_API_IsReceiveFile funCollect;
            funCollect = (CS_API_IsReceiveFile)
                Marshal.GetDelegateForFunctionPointer(address, typeof(CS_API_IsReceiveFile));
            try
            {
                // A result of zero or below maps to false, and so does any exception thrown by the
                // call.
                return funCollect(filenmuber) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 获取deviceID。
        /// </summary>
        /// <param name="deviceid"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public int GetDeviceId(ref oafDeviceIdInfo_t deviceid)
        {
            // Returns -1 when the export is missing or the call throws. Otherwise it returns the
            // native result, and the struct passed by ref is filled by the library.
            IntPtr address = NativeMethods.GetProcAddress(hModule, "CS_API_GetDeviceId");
            if (IntPtr.Zero == address)
            {
                return -1;
            }
            try
            {
                // Polls IsSdkInited every 100 ms for up to 200 rounds, about 20 seconds, blocking
                // the calling thread. After the timeout the native call is still made, whether or
                // not the SDK reports itself initialised.
                int time = 0;
                while (!IsSdkInited && time < 200)
                {
                    time++;
                    Thread.Sleep(100);
                }
                CS_API_GetDeviceIdDel action = (CS_API_GetDeviceIdDel)
                    Marshal.GetDelegateForFunctionPointer(address, typeof(CS_API_GetDeviceIdDel));
                int result = action(ref deviceid);
                return result;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// 多屏模式下接受消息
        /// 
        /// </summary>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public void HeyCast_Mulit_SetButton(int flag)
        {
            // Fire-and-forget: the method returns before the native call runs. The export takes a
            // single int, so the AudioCaptureDel delegate type is reused for it. Failures are only
            // logged.
            Task.Run(() =>
            {
                try
                {
                    IntPtr address = NativeMethods.GetProcAddress(
                       hModule,
                        "HeyCast_Mulit_SetButton"
                        );
                    if (IntPtr.Zero == address)
                    {
                        int errid = NativeMethods.GetLastError();
                        string err = NativeMethods.GetSysErrMsg(errid);
                        return;
                    }
                    AudioCaptureDel funCollect;
                    funCollect = (AudioCaptureDel)
                        Marshal.GetDelegateForFunctionPointer(address, typeof(AudioCaptureDel));
                    funCollect(flag); ;
                }
                catch (Exception ex)
                {
                    log.Error("get device info exception:" + ex.Message);
                }
            });

        }

        public void SetAudioInputDeviceId(int id)
        {
            // Forwards the id to the SetAudioInputDeviceId export on the thread pool using the
            // single-int AudioCaptureDel signature. A missing export or an exception ends the task
            // silently with nothing logged.
            Task.Run(() =>
            {
                try
                {
                    IntPtr address = NativeMethods.GetProcAddress(
                       hModule,
                        "SetAudioInputDeviceId"
                        );
                    if (IntPtr.Zero == address)
                    {
                        int errid = NativeMethods.GetLastError();
                        string err = NativeMethods.GetSysErrMsg(errid);
                        return;
                    }
                    AudioCaptureDel funCollect;
                    funCollect = (AudioCaptureDel)
                        Marshal.GetDelegateForFunctionPointer(address, typeof(AudioCaptureDel));
                    funCollect(id); ;
                }
                catch (Exception)
                {

                }
            });

        }

        public void SetAudioAAC(int value)
        {
            // Passes value to the SetUseAAC export on a background task. Whether the call
            // succeeded is not reported back, and exceptions are discarded.
            Task.Run(() =>
            {
                try
                {
                    IntPtr address = NativeMethods.GetProcAddress(
                       hModule,
                        "SetUseAAC"
                        );
                    if (IntPtr.Zero == address)
                    {
                        int errid = NativeMethods.GetLastError();
                        string err = NativeMethods.GetSysErrMsg(errid);
                        return;
                    }
                    SetUseAACDel funCollect;
                    funCollect = (SetUseAACDel)
                        Marshal.GetDelegateForFunctionPointer(address, typeof(SetUseAACDel));
                    funCollect(value);
                }
                catch (Exception)
                {

                }
            });

        }

        public Task<List<String>> HeyCast_Mulit_EnumDevice(int type)
        {
            // Returns the device names as a task. The list is empty when the export is missing or
            // anything throws. The native side fills caller-owned buffers: one 512-byte block per
            // slot from GetMemory, a parallel array of byte lengths, and the number of filled
            // entries through count.
            return Task.Run(() =>
            {
                List<String> result = new List<string>();
                IntPtr[] oriIntptrList = null;
                try
                {
                    IntPtr address = NativeMethods.GetProcAddress(
                       hModule,
                        "HeyCast_Mulit_EnumDevice"
                        );
                    if (IntPtr.Zero == address)
                    {
                        int errid = NativeMethods.GetLastError();
                        string err = NativeMethods.GetSysErrMsg(errid);
                        return result;
                    }
                    GetAudioDeviceDel funCollect;
                    funCollect = (GetAudioDeviceDel)
                        Marshal.GetDelegateForFunctionPointer(address, typeof(GetAudioDeviceDel));
                    Int32 count = 0;
                    oriIntptrList = GetMemory();
                    // Has the same number of entries as the buffer array, so lenlist[i] gives the
                    // byte length written into oriIntptrList[i].
                    int[] lenlist = new int[(int)PBT_APMPOWERSTATUSCHANGE];
                    // Only count, returned by ref, bounds the loop below; entries past count are
                    // ignored.
                    long flag = funCollect(type, oriIntptrList, lenlist, oriIntptrList.Length, ref count);
                    for (int i = 0; i < count; i++)
                    {
                        Byte[] result_data = new Byte[(lenlist[i])];
                        Marshal.Copy(oriIntptrList[i], result_data, 0, result_data.Length);
                        // Each name is decoded as UTF-16LE from exactly lenlist[i] bytes, and
                        // trailing NULs are trimmed. For example, "Mic" plus a terminator arrives
                        // as 8 bytes, decodes to "Mic\0" and becomes "Mic".
                        String name = Encoding.Unicode.GetString(result_data).TrimEnd('\0');
                        result.Add(name);
                    }
                    return result;
                }
                catch (Exception)
                {
                    return result;
                }
                finally
                {
                    // Runs on every exit path after allocation, including exceptions. The names
                    // have already been copied into managed strings, so releasing the unmanaged
                    // blocks here is fine. When the export is missing, no memory was allocated and
                    // the list is still null.
                    if (oriIntptrList != null)
                    {
                        FreeMemory(oriIntptrList);
                    }
                }
            });

        }

        /// <summary>
        /// 开关虚拟扬声器
        /// </summary>
        /// <param name="state">等于0开启，等于2禁用，等于3删除</param>
        /// <returns></returns>
        public void CS_API_SetDeviceSwitch(int state)
        {
            // Switches the virtual speaker on the thread pool, passing state unchanged (0 enables,
            // 2 disables, 3 deletes, per the summary); no other value is rejected here. The caller
            // cannot learn the native result, and any exception is swallowed.
            Task.Run(() =>
            {
                try
                {
                    IntPtr address = NativeMethods.GetProcAddress(
                       hModule,
                        "CS_API_SetDeviceSwitch"
                        );
                    if (IntPtr.Zero == address)
                    {
                        int errid = NativeMethods.GetLastError();
                        string err = NativeMethods.GetSysErrMsg(errid);
                        return;
                    }
                    ActDeviceDel funCollect;
                    funCollect = (ActDeviceDel)
                        Marshal.GetDelegateForFunctionPointer(address, typeof(ActDeviceDel));
                    funCollect(state);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// 开支虚拟麦克风
        /// </summary>
        /// <param name="state">等于0开启，等于2禁用，等于3删除</param>
        /// <returns></returns>
        public void CS_API_SetPlayerSwitch(int state)
        {
            // Same fire-and-forget pattern as CS_API_SetDeviceSwitch, aimed at the
            // CS_API_SetPlayerSwitch export with the same state codes and the ActDeviceDel
            // signature.
            Task.Run(() =>
            {
                try
                {
                    IntPtr address = NativeMethods.GetProcAddress(
                       hModule,
                        "CS_API_SetPlayerSwitch"
                        );
                    if (IntPtr.Zero == address)
                    {
                        int errid = NativeMethods.GetLastError();
                        string err = NativeMethods.GetSysErrMsg(errid);
                        return;
                    }
                    ActDeviceDel funCollect;
                    funCollect = (ActDeviceDel)
                        Marshal.GetDelegateForFunctionPointer(address, typeof(ActDeviceDel));
                    funCollect(state);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// 开支虚拟手机扬声器
        /// </summary>
        /// <param name="state">等于0开启，等于2禁用，等于3删除</param>
        /// <returns></returns>
        public void CS_API_SetPhoneDeviceSwitch(int state)
        {
            // Same pattern for the CS_API_SetPhoneDeviceSwitch export. The state is forwarded
            // unchecked, and failures stay invisible to the caller.
            Task.Run(() =>
            {
                try
                {
                    IntPtr address = NativeMethods.GetProcAddress(
                       hModule,
                        "CS_API_SetPhoneDeviceSwitch"
                        );
                    if (IntPtr.Zero == address)
                    {
                        int errid = NativeMethods.GetLastError();
                        string err = NativeMethods.GetSysErrMsg(errid);
                        return;
                    }
                    ActDeviceDel funCollect;
                    funCollect = (ActDeviceDel)
                        Marshal.GetDelegateForFunctionPointer(address, typeof(ActDeviceDel));
                    funCollect(state);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// 开支虚拟手机麦克风
        /// </summary>
        /// <param name="state">等于0开启，等于2禁用，等于3删除</param>
        /// <returns></returns>
        public void CS_API_SetMicPhoneSwitch(int state)
        {
            // Same pattern for the CS_API_SetMicPhoneSwitch export. The task ends silently when
            // the export is missing or the call throws.
            Task.Run(() =>
            {
                try
                {
                    IntPtr address = NativeMethods.GetProcAddress(
                       hModule,
                        "CS_API_SetMicPhoneSwitch"
                        );
                    if (IntPtr.Zero == address)
                    {
                        int errid = NativeMethods.GetLastError();
                        string err = NativeMethods.GetSysErrMsg(errid);
                        return;
                    }
                    ActDeviceDel funCollect;
                    funCollect = (ActDeviceDel)
                        Marshal.GetDelegateForFunctionPointer(address, typeof(ActDeviceDel));
                    funCollect(state);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Registers RevAudioData as the library's audio-data callback. The delegate is held in the
        /// RevAudioData_Handle field so it stays reachable while native code keeps its function
        /// pointer. The field is set before the export is looked up, so every later call returns
        /// true without registering again, whatever the first call's result was.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool RegistGetPcPcmInfoData()
        {
            if (RevAudioData_Handle == null)
            {
                RevAudioData_Handle = new RevAudioDataDel(RevAudioData);
            }
            else
                return true;
            IntPtr address = NativeMethods.GetProcAddress(
               hModule,
                "CS_API_GetPcPcmInfoData"
                );
            if (IntPtr.Zero == address)
            {
                int errid = NativeMethods.GetLastError();
                string err = NativeMethods.GetSysErrMsg(errid);
                return false;
            }
            RegistGetPcPcmInfoDataDel funCollect;
            funCollect = (RegistGetPcPcmInfoDataDel)
                Marshal.GetDelegateForFunctionPointer(address, typeof(RegistGetPcPcmInfoDataDel));
            try
            {
                Int32 result = funCollect(RevAudioData_Handle);
                return result > 0;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Called by the library for each audio packet. It returns -1 when player support is off
        /// and -2 when microphone support is off, checked in that order. Otherwise it returns 0,
        /// including for a device with no player and after an exception. The packet is copied into
        /// a managed array before use.
        /// </summary>
        private int RevAudioData(long deviceid, IntPtr ptr, int size)
        {
            if (ConstDefine.SupportPlayer == false)
            {
                log.Debug("lost player!!");
                return -1;
            }

            if (ConstDefine.SupportMic == false)
            {
                log.Debug("lost micphone!!");
                return -2;
            }

            try
            {
                if (PlayList != null && PlayList.ContainsKey(deviceid))
                {
                    var player = PlayList[deviceid];
                    if (player != null)
                    {

                        // Locking on the player's own lock object keeps decoding and playback for
                        // one device from overlapping with other code that takes the same lock.
                        lock (player.GetLockObj())
                        {
                            byte[] buffer = new byte[size];
                            Marshal.Copy(ptr, buffer, 0, size);

                            // When the "aac" app setting is "1", packets are treated as AAC. The
                            // first packet for a player creates its decoder from the sample rate
                            // and channel count read from the frame header at offset 0, and later
                            // packets reuse that decoder.
                            if (ConfigurationManager.AppSettings["aac"] == "1")
                            {
                                if (player.GetAAC() == null)
                                {
                                    int pos = AAC.FindFirstFrameHeadPos(buffer, 0, size);
                                    int len = AAC.GetAACFramelength(buffer, 0);
                                    int channel = AAC.GetAACFrameChannel(buffer, 0);
                                    int rate = AAC.GetAACFrameRate(buffer, 0);
                                    player.SetAAC(new AAC(Convert.ToUInt32(rate), Convert.ToByte(channel)));
                                }

                                // Packets of 9 bytes or fewer are neither decoded nor played, but
                                // they still reach the optional dump below.
                                if (size > 9)
                                {
                                    byte[] pcmData = player.GetAAC().Decode(buffer, 0, size);
                                    player.Play(pcmData);
                                }
                            }
                            else
                            {
                                player.Play(buffer);
                            }
                            // When "dumppcm" is "1", appends the raw packet as received (AAC or
                            // PCM, not the decoded output) to a .pcm file named after the device
                            // id. The write runs on a task so file I/O does not hold the lock or
                            // delay the native callback.
                            Task.Run(() =>
                            {
                                try
                                {
                                    if (ConfigurationManager.AppSettings["dumppcm"] == "1")
                                    {
                                        try
                                        {
                                            using (FileStream fs = new FileStream(string.Format("d:\\{0}.pcm", deviceid), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                                            {
                                                fs.Seek(0, SeekOrigin.End);
                                                fs.Write(buffer, 0, size);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Console.WriteLine(ex.Message);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            });
                            return 0;
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Allocates PBT_APMPOWERSTATUSCHANGE unmanaged blocks of 512 bytes each. The caller owns
        /// them and must release them with FreeMemory.
        /// </summary>
        private IntPtr[] GetMemory()
        {
            IntPtr[] list = new IntPtr[(int)PBT_APMPOWERSTATUSCHANGE];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = Marshal.AllocHGlobal(512);
            }
            return list;
        }

        /// <summary>
        /// Frees each non-zero pointer and zeroes its slot, so calling it again on the same array
        /// frees nothing twice. A null array is ignored, and an exception on one slot does not stop
        /// the rest.
        /// </summary>
        private void FreeMemory(IntPtr[] list)
        {
            if (null == list)
            {
                return;
            }
            for (int index = 0; index < list.Length; index++)
            {
                try
                {
                    if (IntPtr.Zero != list[index])
                    {
                        Marshal.FreeHGlobal(list[index]);
                        list[index] = IntPtr.Zero;
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
        }
        /// <summary>
        /// Registers InitPlayerCallback with the library once, using the same pattern as
        /// RegistGetPcPcmInfoData. The delegate is kept in InitPlayerCallBack, and the field being
        /// set makes later calls return true immediately.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool RegistInitPlayerCallback()
        {
            if (InitPlayerCallBack == null)
            {
                InitPlayerCallBack = new InitPlayerCallbeackDel(InitPlayerCallback);
            }
            else
                return true;
            IntPtr address = NativeMethods.GetProcAddress(
               hModule,
                "CS_API_InitPlayerCallback"
                );
            if (IntPtr.Zero == address)
            {
                int errid = NativeMethods.GetLastError();
                string err = NativeMethods.GetSysErrMsg(errid);
                return false;
            }
            RegistInitPlayerCallbackDel funCollect;
            funCollect = (RegistInitPlayerCallbackDel)
                Marshal.GetDelegateForFunctionPointer(address, typeof(RegistInitPlayerCallbackDel));
            try
            {

                Int32 result = funCollect(InitPlayerCallBack);
                return result > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Device ids -2 and -3 are capability queries: they return 0 when the player or microphone
        /// is supported, and -2 or -3 when it is not. For any other id, it returns -1 without
        /// player support and -5 without cross-terminal call support. Otherwise it builds the
        /// player synchronously on the UI thread, so the native caller waits. It then returns 0
        /// even if player creation failed.
        /// </summary>
        private int InitPlayerCallback(long deviceid, int rate, Int32 maskchannel, Int32 encoding)
        {
            log.Debug("InitPlayerCallback.start");
            if (deviceid == -2)
            {
                if (!ConstDefine.SupportPlayer)
                    return -2;
                return 0;
            }
            if (deviceid == -3)
            {
                if (!ConstDefine.SupportMic)
                    return -3;
                return 0;
            }                          
            if (ConstDefine.SupportPlayer == false)
            {
                return -1;
            }
            if (!ConstDefine.IsSupportCrossTerminalCall)
            {
                return -5;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {

                    // Any existing player for this id is disposed first, so the Add calls below
                    // never meet a duplicate key. ClosePlayerCallBackAct uses Dispatcher.Invoke
                    // itself, which runs inline because this code is already on the dispatcher
                    // thread.
                    if (PlayList != null && PlayList.ContainsKey(deviceid))
                    {
                        ClosePlayerCallBackAct(deviceid);
                    }
                    if (PlayList == null)
                    {
                        PlayList = new Dictionary<long, IAudioPlayer>();
                    }

                    try
                    {

                        // In AAC mode a reported rate of 8000 is doubled before the player is
                        // created, so 8000 becomes 16000, while 44100 or 48000 pass through
                        // unchanged.
                        if (ConfigurationManager.AppSettings["aac"] == "1")
                        {
                            if (rate == 8000)
                                rate *= 2;
                        }

                        IAudioPlayer player = PlayerFactory.CreateAutoPlayer(0, rate, 16, encoding);
                        PlayList.Add(deviceid, player);
                    }
                    catch (Exception ex)
                    {
                        ////流播放不行，则，切换到声音播放
                        IAudioPlayer player2 = PlayerFactory.CreateAutoPlayer(0, 48000, 16, 2);
                        // If the first player cannot be built with the reported format, a player
                        // with fixed arguments 48000, 16, 2 is used instead. If that also throws,
                        // the outer catch logs it and the device has no PlayList entry, so
                        // RevAudioData ignores its packets.
                        PlayList.Add(deviceid, player2);
                        log.Debug("InitPlayerCallback.Err 1:" + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("InitPlayerCallback.Err 2:" + ex.Message);
                }
                log.Debug("InitPlayerCallback.end1");
            });
            log.Debug("InitPlayerCallback.end2");
            return 0;
        }

        /// <summary>
        /// Registers ClosePlayerCallBackAct as the library's close callback, once. The delegate is
        /// stored in ClosePlayerCallBack so it stays alive, and any later call returns true.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool RegistClosePlayerCallback()
        {
            if (ClosePlayerCallBack == null)
            {
                ClosePlayerCallBack = new ClosePlayerCallbeackDel(ClosePlayerCallBackAct);
            }
            else
                return true;
            IntPtr address = NativeMethods.GetProcAddress(
               hModule,
                "CS_API_ClosePlayerCallback"
                );
            if (IntPtr.Zero == address)
            {
                int errid = NativeMethods.GetLastError();
                string err = NativeMethods.GetSysErrMsg(errid);
                return false;
            }
            RegistClosePlayerCallbackDel funCollect;
            funCollect = (RegistClosePlayerCallbackDel)
                Marshal.GetDelegateForFunctionPointer(address, typeof(RegistClosePlayerCallbackDel));
            try
            {

                Int32 result = funCollect(ClosePlayerCallBack);
                return result > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Disposes and removes the player for deviceid on the UI thread. An unknown id does
        /// nothing. Remove sits in finally, so the entry goes away even if Dispose throws; that
        /// exception then propagates out of Dispatcher.Invoke to the caller. Setting player to null
        /// only clears the local variable.
        /// </summary>
        private int ClosePlayerCallBackAct(long deviceid)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (PlayList != null && PlayList.ContainsKey(deviceid))
                {
                    var player = PlayList[deviceid];
                    try
                    {
                        player.Dispose();
                        player = null;
                    }
                    finally
                    {
                        PlayList.Remove(deviceid);
                    }
                }
            });
            return 0;
        }

        /// <summary>
        /// Calls the native export synchronously and returns its result, or -1 when the export is
        /// missing. There is no try/catch here, so exceptions from the native call reach the
        /// caller. The data pointer stays owned by the caller.
        /// </summary>
        public int Write_Speaker_Data(IntPtr data, int len)
        {
            IntPtr address = NativeMethods.GetProcAddress(
               hModule,
                "Write_Speaker_Data"
                );
            if (IntPtr.Zero == address)
            {
                int errid = NativeMethods.GetLastError();
                string err = NativeMethods.GetSysErrMsg(errid);
                return -1;
            }
            Write_Speaker_DataDel funCollect;
            funCollect = (Write_Speaker_DataDel)
                Marshal.GetDelegateForFunctionPointer(address, typeof(Write_Speaker_DataDel));
            return funCollect(data, len);
        }


        #region 剪切板

        /// <summary>
        /// 注册手机剪切板
        /// </summary>
        /// <returns></returns>
        public bool ReadCut()
        {
            // The callback delegate is created once and kept in cutcb, but it is registered with
            // CS_API_PhoneClipToPC_V2 on every call. When IsCleanIcdfNow is set, the method first
            // waits on "Wait_IcdfClean_Clip" with a 2000 timeout value. It always returns true.
            if (cutcb == null)
            {
                cutcb = new CutBoardCallBack(cutCallback);
            }
            if (ConstDefine.IsCleanIcdfNow)
            {
                WaitManager.Instance.Wait("Wait_IcdfClean_Clip", 2000);
            }
            CS_API_PhoneClipToPC_V2(cutcb);
            log.Info("注册手机剪切板回调");
            return true;
        }

        private void cutCallback(IntPtr pdata, int size)
        {
            // CutStatus works as a busy flag. While an earlier phone clip is still being handled,
            // new callbacks are dropped entirely rather than queued. The flag is set here on the
            // native thread and cleared in the worker's finally block.
            if (!CutStatus)
            {
                CutStatus = true;
                byte[] clipBytes = new byte[size];
                Marshal.Copy(pdata, clipBytes, 0, size);
                // The phone clip is decoded as UTF-8 from exactly size bytes.
                string phoneClipText = Encoding.UTF8.GetString(clipBytes);
                log.Info($"收到剪切板内容 size=>{size}");

                DataReportHelper.ReportL002();

                try
                {
                    // Clipboard access in WPF and WinForms requires an STA thread, hence a
                    // dedicated thread set to STA below. Making it a background thread keeps it
                    // from holding the process open.
                    var thread = new Thread(() =>
                    {
                        try
                        {
                            try
                            {
                                // With the global clipboard-sync switch off, received text is
                                // discarded after the report call.
                                if (Commonlib.Global.CutBoardState)
                                {
                                    string pcClipText = "";
                                    try
                                    {
                                        pcClipText = System.Windows.Clipboard.GetText();
                                    }
                                    catch
                                    {

                                    }
                                    // Writes only non-empty text that differs from the current PC
                                    // clipboard. If reading the PC clipboard throws, pcClipText
                                    // stays empty, so any non-empty phone text counts as
                                    // different.
                                    if (phoneClipText != pcClipText && !string.IsNullOrEmpty(phoneClipText))
                                    {
                                        // Makes up to 5 attempts, 1 second apart, and each
                                        // SetDataObject call itself retries 10 times at 100 ms
                                        // intervals. Passing copy true keeps the text after the
                                        // application exits. LastRevCutboardMsg is recorded first,
                                        // so a later SendCut with the same text returns without
                                        // sending it back to the phone.
                                        int retryCount = 0;
                                        while (retryCount < 5)
                                        {
                                            try
                                            {
                                                ConstDefine.LastRevCutboardMsg = phoneClipText;
                                                System.Windows.Forms.Clipboard.SetDataObject(phoneClipText, true, 10, 100);
                                                break;
                                            }
                                            catch (Exception ex)
                                            {
                                                retryCount++;
                                                //通知，不做处理不弹窗
                                                log.Error("set Clipboard exception and retry:" + ex.ToString());
                                                Thread.Sleep(1000);
                                            }
                                        }
                                        // Notifies the UI asynchronously. An active CaseWindow
                                        // gets a toast. Otherwise the first clip sets isSyncCut
                                        // and sends CutboardMessage, and every later clip sends
                                        // CutboardMessageTips, because nothing here resets
                                        // isSyncCut.
                                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            if (ConstDefine.CaseWindow != null && ConstDefine.CaseWindow.IsActived)
                                            {
                                                //提示，CaseWindow不为空，且为激活状态，直接弹出toast
                                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0012") });
                                            }
                                            else
                                            {
                                                try
                                                {

                                                    //提示，通过客户端通知是否接收剪切板
                                                    if (isSyncCut)
                                                    {
                                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<CutboardMessageTips>(new CutboardMessageTips() { });
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            isSyncCut = true;
                                                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<CutboardMessage>(new CutboardMessage() { });
                                                        }
                                                        catch
                                                        {

                                                        }

                                                    }
                                                }
                                                catch
                                                {

                                                }
                                            }
                                        }));

                                        //打点s010
                                        DataReportHelper.ReportS010();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                log.Error("回调失败手机剪切板：" + ex.ToString());
                            }
                        }
                        finally
                        {
                            // Clears the busy flag on every exit from the worker, so the next
                            // phone clip is accepted.
                            CutStatus = false;
                        }
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start();
                }
                catch (Exception ex)
                {
                    log.Error("回调成功手机剪切板失败 clipBytes：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 发送剪切板
        /// </summary>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public bool SendCut(string clipContent)
        {
            try
            {
                // Echo suppression: text equal to the last clip received from the phone is
                // reported as success without being sent.
                if (ConstDefine.LastRevCutboardMsg == clipContent)
                {
                    log.Info("SendCut:发送消息与接收相同，不处理=>" + clipContent);
                    return true;
                }
                // The send-result delegate is created once and kept in sendcutcb so native code
                // can still call it after this method returns.
                if (sendcutcb == null)
                {
                    sendcutcb = new SendCutBoardCallBack(sendCutCallback);
                }
                // The work runs on a background thread, so a true result only means the thread
                // started, not that the clip reached the phone.
                Thread thread = new Thread(() =>
                {
                    ClipData cddata = new ClipData
                    {
                        Data = ByteString.CopyFromUtf8(clipContent)
                    };
                    // The buffer is sized with CalculateSize, so WriteTo fills it exactly with the
                    // serialized ClipData, whose Data field holds the UTF-8 bytes of the text.
                    byte[] b9 = new byte[cddata.CalculateSize()];
                    using (CodedOutputStream cos = new CodedOutputStream(b9))
                    {
                        cddata.WriteTo(cos);
                    }
                    try
                    {
                        if(ConstDefine.IsOS131)
                        {
                            // On IsOS131 devices a handshake comes first: the flag is reset, the
                            // phone is notified, and the flag is polled every 50 ms for up to 40
                            // rounds, about 2 seconds. If nothing sets the flag in that time, the
                            // clip is dropped and nothing is sent.
                            ConstDefine.IsNotifyPhoneInitIcdf = false;
                            NotifyPhoneInitIcdf();
                            int time = 0;
                            while (!ConstDefine.IsNotifyPhoneInitIcdf && time < 40)
                            {
                                time++;
                                Thread.Sleep(50);
                            }
                            //如果2秒内无响应，则直接返回，继续流程,有时候收到的响应是剪切板内容，导致流程继续，
                            //跳过了剪切板的内容回调，报出问题。
                            if (!ConstDefine.IsNotifyPhoneInitIcdf)
                            {
                                log.Info("LoadDllCut.SendCut:等待手机回复超时");
                                return;
                            }
                        }
                        DataReportHelper.ReportS003(3);
                        //打点s011
                        DataReportHelper.ReportS011();
                         // Sends the serialized bytes and their length on PriorityChannel. The
                         // library reports back through sendCutCallback.
                         CS_API_copyToClip_V2(b9, b9.Length, PriorityChannel, sendcutcb);
                        log.Info("LoadDllCut.SendCut => " + clipContent);

                    }
                    catch (Exception ex)
                    {
                        log.Error($"SendCut error:{ex}");
                    }
                });
                thread.IsBackground = true;
                thread.Start();
                return true;
            }
            catch (Exception ex)
            {
                log.Error($"SendCut error2:{ex}");
                return false;
            }
        }

        /// <summary>
        /// Only logs the library's reply, converted with ConvertCharArrayToString; any failure to
        /// copy or convert it is logged too.
        /// </summary>
        private void sendCutCallback(IntPtr pdata, int size)
        {
            try
            {
                byte[] clipBytes = new byte[size];
                Marshal.Copy(pdata, clipBytes, 0, size);
                string str2 = CommonMethodEx.ConvertCharArrayToString(clipBytes);
                log.Debug("sendCutCallback回调成功：" + str2);
            }
            catch (Exception ex)
            {
                log.Debug("sendCutCallback回调失败：" + ex.ToString());
            }
        }
        /// <summary>
        /// 在成功之后读取手机剪切板内容
        /// </summary>
        /// <returns></returns>
        public bool ReadPhoneCut()
        {
            // Registers with CS_API_getClipData_V3 only when cutcb2 is still null, so later calls
            // do nothing and return true. ReadCut, by contrast, registers again on every call.
            if (cutcb2 == null)
            {
                cutcb2 = new CutBoardCallBack2(cutCallback2);
                CS_API_getClipData_V3(PriorityChannel, cutcb2);
                Console.WriteLine("cutCallBackDir");
                log.Info("读取成功手机剪切板");
            }
            return true;
        }

        /// <summary>
        /// Handles phone clipboard data like cutCallback but without the busy flag and without
        /// comparing against the PC clipboard. Any non-empty text is written and announced. The
        /// copy and decode happen before the try, so an exception there reaches the native caller.
        /// </summary>
        private void cutCallback2(IntPtr pdata, int size)
        {
            log.Debug("读取成功手机剪切板 byte22Size：" + size.ToString());
            byte[] clipBytes = new byte[size];
            Marshal.Copy(pdata, clipBytes, 0, size);
            string phoneClipText = Encoding.UTF8.GetString(clipBytes);
            try
            {
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        if (Commonlib.Global.CutBoardState)
                        {
                            if (!string.IsNullOrEmpty(phoneClipText))
                            {
                                // Uses the same five-attempt write as cutCallback, also recording
                                // LastRevCutboardMsg first so SendCut will not echo this text;
                                // retry failures are logged at Debug level here.
                                int retryCount = 0;
                                while (retryCount < 5)
                                {
                                    try
                                    {
                                        ConstDefine.LastRevCutboardMsg = phoneClipText;
                                        System.Windows.Forms.Clipboard.SetDataObject(phoneClipText, true, 10, 100);
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        retryCount++;
                                        //通知，不做处理不弹窗
                                        log.Debug("set Clipboard exception and retry:" + ex.ToString());
                                        Thread.Sleep(1000);
                                    }
                                }
                                // Uses the same UI notification rules as cutCallback: a toast for
                                // an active CaseWindow, otherwise a first CutboardMessage and then
                                // CutboardMessageTips.
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (ConstDefine.CaseWindow != null && ConstDefine.CaseWindow.IsActived)
                                    {
                                        //提示，CaseWindow不为空，且为激活状态，直接弹出toast
                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0012") });
                                    }
                                    else
                                    {
                                        try
                                        {

                                            //提示，通过客户端通知是否接收剪切板
                                            if (isSyncCut)
                                            {
                                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<CutboardMessageTips>(new CutboardMessageTips() { });
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    isSyncCut = true;
                                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<CutboardMessage>(new CutboardMessage() { });
                                                }
                                                catch
                                                {

                                                }
                                            }
                                        }
                                        catch
                                        {

                                        }
                                    }
                                }));

                                //打点s010
                                DataReportHelper.ReportS010();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("读取失败手机剪切板：" + ex.ToString());

                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception ex)
            {
                log.Error("读取手机剪切板失败 clipBytes：" + ex.Message);
            }


        }
        #endregion

        /// <summary>
        /// 初始化dfm
        /// </summary>
        /// <param name="path">共享盘路径，不建议放在系统盘</param>
        /// <returns>-1，参数错误  1，初始化成功 2，初始化失败  3 初始化数据失败</returns>
        [HandleProcessCorruptedStateExceptions]
        public Task<int> HeyCast_Mulit_InitDfm(string path)
        {
            // Returns -2 when the export is missing or anything throws, a value outside the codes
            // listed in the summary. A null path throws at ToCharArray, so the result is also -2.
            // Otherwise the native code is returned unchanged.
            return Task.Run(() =>
            {
                try
                {
                    var result = -2;
                    IntPtr address = NativeMethods.GetProcAddress(
                       hModule,
                        "HeyCast_Mulit_InitDfm"
                        );
                    if (IntPtr.Zero == address)
                    {
                        int errid = NativeMethods.GetLastError();
                        string err = NativeMethods.GetSysErrMsg(errid);
                        return -2;
                    }
                    InitDfmDel funCollect;
                    funCollect = (InitDfmDel)
                        Marshal.GetDelegateForFunctionPointer(address, typeof(InitDfmDel));
                    // The path is passed as a char array; how it is marshalled depends on the
                    // InitDfmDel declaration.
                    result = funCollect(path.ToCharArray());
                    return result;
                }
                catch (Exception ex)
                {
                    log.Error("get DFM info exception:" + ex.Message);
                    return -2;
                }
            });

        }

        /// <summary>
        /// 关闭dfm
        /// </summary>
        /// <returns></returns>
        public void HeyCast_Mulit_UninitDfm()
        {
            // Calls HeyCast_Mulit_UninitDfm without waiting. Failures are only logged, so the
            // caller cannot tell whether the share was closed.
            Task.Run(() =>
            {
                try
                {
                    IntPtr address = NativeMethods.GetProcAddress(
                       hModule,
                        "HeyCast_Mulit_UninitDfm"
                        );
                    if (IntPtr.Zero == address)
                    {
                        int errid = NativeMethods.GetLastError();
                        string err = NativeMethods.GetSysErrMsg(errid);
                        return;
                    }
                    UninitDfmDel funCollect;
                    funCollect = (UninitDfmDel)
                        Marshal.GetDelegateForFunctionPointer(address, typeof(UninitDfmDel));
                    funCollect();
                }
                catch (Exception ex)
                {
                    log.Error("get DFM info exception:" + ex.Message);
                }
            });

        }

        /// <summary>
        /// 发送需要共享的文件
        /// </summary>
        /// <param name="path">共享文件的完整路径</param>
        /// <returns></returns>
        public Task<bool> HeyCast_Mulit_SetFileShared(string path, Action<string> SetPathCallBack = null)
        {
            // Resolves to false when the export is missing, the path is null, or anything throws.
            // Otherwise it resolves to true once the native call returns, without checking that
            // call's result.
            return Task.Run(() =>
            {
                try
                {
                    IntPtr address = NativeMethods.GetProcAddress(
                       hModule,
                        "HeyCast_Mulit_SetFileShared"
                        );
                    if (IntPtr.Zero == address)
                    {
                        int errid = NativeMethods.GetLastError();
                        string err = NativeMethods.GetSysErrMsg(errid);
                        return false;
                    }
                    SetFileSharedDel funCollect;
                    funCollect = (SetFileSharedDel)
                        Marshal.GetDelegateForFunctionPointer(address, typeof(SetFileSharedDel));
                    // The library writes the shared URL into this 1024-char buffer and its length
                    // into len. The callback receives only the first len characters; a len beyond
                    // 1024 makes new string throw, and the task then resolves to false.
                    char[] urlstr = new char[1024];
                    int len = 0;
                    funCollect(path.ToCharArray(), urlstr, ref len);
                    if (SetPathCallBack != null)
                    {
                        String t = new string(urlstr, 0, len);
                        SetPathCallBack(t);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    log.Error("get DFM info exception:" + ex.Message);
                    return false;
                }
            });
        }
    }
}
