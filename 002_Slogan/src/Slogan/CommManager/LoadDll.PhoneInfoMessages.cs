/*
 * Takes one status message from the connected phone, selects a case by its info_type string, and
 * turns the body into shared state and UI messages. DealWithMsg_bodyinfo parses the type into the
 * info_type enum and runs the matching switch case. It returns false when the type does not parse
 * or when a case rejects the message early; every other completed path returns true, including
 * cases whose body failed to parse. Most cases write static fields on ConstDefine or
 * Commonlib.Global, some also save them through ConfigDataInfoHelper, and then broadcast through
 * the MVVM Light Messenger so views can react. Call handling updates a call stack in ConstDefine
 * that the audio cases later read. Icons and wallpaper arrive as Base64 and are written under the
 * TEMP folder, and IsPathUnderFolder checks each icon path.
 */
using Newtonsoft.Json;
using Slogan.CommManager.JsonMedol;
using System;

namespace Slogan.CommManager
{
    public partial class LoadDll : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Normalizes both paths with Path.GetFullPath, which resolves segments like .. in the
        /// candidate before the comparison. It then checks that the result starts with the folder
        /// plus one separator, ignoring case. The added separator stops a sibling such as C:\a\bc
        /// from matching the folder C:\a\b. Trimming both kinds of slash first avoids a doubled
        /// separator when the folder already ends with one. GetFullPath throws on invalid path
        /// characters, and both callers run inside try blocks that absorb this.
        /// </summary>
        private static bool IsPathUnderFolder(string path, string folder)
        {
            string fullPath = System.IO.Path.GetFullPath(path);
            string baseDir = System.IO.Path.GetFullPath(folder).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 处理手机消息体
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public static bool DealWithMsg_bodyinfo(InfoDevData msg)
        {
            // The HandleProcessCorruptedStateExceptions attribute lets this method's catch blocks
            // receive corrupted-state exceptions that the .NET Framework runtime otherwise does
            // not deliver to managed catch clauses. The method runs on the caller's thread. The
            // incallui_info body is marshalled to the UI dispatcher, and wallpaper writing and the
            // delayed call-window opening move to background threads.
            Model.JsonMedol.info_type iList;

            // Enum.TryParse matches member names case-sensitively and also accepts numeric
            // strings. A number with no matching member therefore still parses, matches no case
            // and returns true. An unknown name or a null info_type returns false at the end.
            if (Enum.TryParse(msg.info_type, out iList))
            {
                switch (iList)
                {
                    case Model.JsonMedol.info_type.device_name:
                        {
                            // The same name goes to Global.PhoneName, to DeviceNameMessage
                            // subscribers, to oafPeerDevName and to two saved config entries.
                            // PhoneName is assigned first because the message and the later fields
                            // read it back.
                            Commonlib.Global.PhoneName = msg.info_body.ToString();
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.DeviceNameMessage() { PhoneName = Commonlib.Global.PhoneName });
                            ConstDefine.oafPeerDevName = Commonlib.Global.PhoneName;
                            ConfigDataInfoHelper.UpdateoafPeerDevName(ConstDefine.oafPeerDevName);
                            ConfigDataInfoHelper.UpdateLastDevName(ConstDefine.oafPeerDevName);
                        }
                        break;
                    case Model.JsonMedol.info_type.battery_info:
                        {
                            // 电量status
                            Commonlib.Global.Powerinfo = msg.info_body.ToString();
                            // The battery body is stored and broadcast as the raw text, with no
                            // parsing or range check.
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.PowerinfoMessages() { Powerinfo = Commonlib.Global.Powerinfo });
                        }
                        break;

                    case Model.JsonMedol.info_type.incall_info:
                        {
                            try
                            {
                                // If the peer's API level is not below 1300 and a MessagePopBox is
                                // open, the method only sends an IDLE PhoneCallMessage and returns
                                // true without reading the body. A lower level, or no open box,
                                // falls through to the full parse below.
                                if (!ConstDefine.IsApiLevelLowerThanTarget(1300))
                                {
                                    if (View.ViewControl.MessagePopBox.self != null)
                                    {
                                        var msgp = new Entity.Message.PhoneCallMessage() { state = Entity.Message.PhoneState.IDLE, };
                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(msgp);
                                        return true;
                                    }
                                }
                                string temp = msg.info_body.ToString();
                                log.Debug($"来电信息：{temp}");
                                // If the body yields no object or no number, break ends the case.
                                // The message is dropped but the method still returns true. Any
                                // exception in this case, including a failed photo conversion, is
                                // swallowed by the empty catch.
                                var pMsg = Commonlib.JsonHelper.DeserializeJsonToObject<Entity.Message.PhoneCallMessage>(temp);
                                if (pMsg is null || string.IsNullOrEmpty(pMsg.number))
                                    break;
                                if (string.IsNullOrEmpty(pMsg.contact))
                                {
                                    // An empty contact is replaced by the localized text for the
                                    // resource key Message_PhoneUnKnow before the message is
                                    // broadcast.
                                    pMsg.contact = Commonlib.LANBETECMethod.GetLanguageText("Message_PhoneUnKnow");
                                }
                                if (pMsg.photo != null)
                                {
                                    // ByteArrayToBitmapImage converts the raw photo bytes into
                                    // photoImage. A null photo leaves photoImage unset.
                                    pMsg.photoImage = ByteArrayToBitmapImage(pMsg.photo);
                                }
                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(pMsg);
                            }
                            catch
                            {
                            }
                        }
                        break;

                    case Model.JsonMedol.info_type.incallui_info:
                        {
                            // Dispatcher.Invoke runs this block synchronously on the WPF UI thread
                            // and waits for it to finish. Every return inside the lambda ends only
                            // the lambda; control then reaches the break below, and the method
                            // returns true whatever happened here. Running on the UI thread also
                            // allows window visibility to be read further down.
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    string temp = msg.info_body.ToString();
                                    log.Debug($"来电信息[新]：{temp}");
                                    // Messages without an id are ignored. The id is the value that
                                    // the open MessagePopBoxPhone window's Phone.id is compared
                                    // against below.
                                    var pMsg = Commonlib.JsonHelper.DeserializeJsonToObject<Entity.Message.PhoneCallMessageV2>(temp);
                                    if (pMsg is null || string.IsNullOrEmpty(pMsg.id))
                                        return;

                                    // A CONNECTING state raises the toast before any other check.
                                    // The toast therefore appears even when a multi-party branch
                                    // below returns early.
                                    if (pMsg.callState == Entity.Message.PhoneCallState.CONNECTING)
                                    {
                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ShowToastCallMessage());
                                    }

                                    //存在多方通话
                                    if (ConstDefine.GetCurrentCallSum() > 1 && (!(pMsg.callState != Entity.Message.PhoneCallState.IDLE && pMsg.callState != Entity.Message.PhoneCallState.DISCONNECTED) || pMsg.callState == Entity.Message.PhoneCallState.DISCONNECTING))
                                    {
                                        // This branch runs when more than one call is already
                                        // stacked and this update is IDLE, DISCONNECTED or
                                        // DISCONNECTING. The count is read before UpdateCallStack.
                                        // With two calls stacked, a DISCONNECTED update for either
                                        // call lands here; with one call stacked, the same update
                                        // takes the single-call path further down. The multi-party
                                        // window is closed first. The stack is then updated, and
                                        // phoneCallingV2 is pointed at whatever GetCurrentCall now
                                        // reports, not at pMsg.
                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.CloseMultCallMessage());
                                        ConstDefine.UpdateCallStack(pMsg);
                                        Entity.Message.PhoneInfoMessages.phoneCallingV2 = ConstDefine.GetCurrentCall();
                                        if (View.ViewControl.MessagePopBoxPhone.self != null)
                                        {
                                            // Flag 1 is sent when the main call window shows the
                                            // call in pMsg, and flag 2 when it shows a different
                                            // call. In both cases the method leaves without the
                                            // final broadcast of pMsg.
                                            bool isMainView = View.ViewControl.MessagePopBoxPhone.self.Phone.id == pMsg.id;
                                            Entity.Message.PhoneInfoMessages.phoneCallingV2 = ConstDefine.GetCurrentCall();
                                            if (!isMainView) //主窗口id发生变化,关闭主窗口
                                            {
                                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(
                                                    new Entity.Message.ClosePhoneCallMsg { Flag = 2 },
                                                    "ClosePhoneCallWin");
                                            }
                                            else
                                            {
                                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(
                                                    new Entity.Message.ClosePhoneCallMsg { Flag = 1 },
                                                    "ClosePhoneCallWin");
                                            }
                                            return;
                                        }
                                        else
                                        {
                                            // With no main window open, the calling window is
                                            // requested only if the remaining current call is
                                            // incoming and no MessagePopBoxPhoneCalling exists
                                            // yet.
                                            if (View.ViewControl.MessagePopBoxPhoneCalling.self == null && ConstDefine.GetCurrentCall().isComming)
                                            {
                                                //通知打开主窗口
                                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.PhoneCallingMessage(), "OpenWindow");
                                            }
                                        }
                                        return;
                                    }
                                    // From this point every update is recorded before anything
                                    // else. The call counts read below already include this
                                    // message's effect.
                                    ConstDefine.UpdateCallStack(pMsg);
                                    //存在多方通话转单方时对主窗口内容不做更新
                                    if (ConstDefine.GetCurrentCallSum() > 1 && pMsg.callState == Entity.Message.PhoneCallState.ACTIVE)
                                    {
                                        // When several calls remain and this one turns ACTIVE, the
                                        // method leaves if the main window shows a different call
                                        // id. In that case phoneCallingV2 is not updated and
                                        // nothing is broadcast. Otherwise the multi-call view is
                                        // shown and asked for the current call time.
                                        if (View.ViewControl.MessagePopBoxPhone.self != null &&
                                            View.ViewControl.MessagePopBoxPhone.self.Phone.id != pMsg.id)
                                            return;
                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ShowMultCallMessage());
                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.GetCurrrentCallTimeMessage());

                                    }

                                    // The V2 message uses PhotoImage, while the older
                                    // PhoneCallMessage uses photoImage.
                                    if (pMsg.photo != null)
                                    {
                                        pMsg.PhotoImage = ByteArrayToBitmapImage(pMsg.photo);
                                    }
                                    // phoneCallingV2 is set to this update before the single-call
                                    // branches, so the RemoveTarget call below receives pMsg
                                    // itself.
                                    Entity.Message.PhoneInfoMessages.phoneCallingV2 = pMsg;

                                    //不是多方通话的情境将处理process进行更新
                                    if (!(ConstDefine.GetCurrentCallSum() > 1))
                                    {
                                        // Zero calls after the update together with DISCONNECTED
                                        // means the last call has ended. The call is removed, and
                                        // audio_mode, isIgnore and isSwitchUsingPhone are reset.
                                        // The stack is cleared and the multi-party window is
                                        // closed if it is open. Both call windows and the privacy
                                        // mask are then closed.
                                        if (ConstDefine.GetCurrentCallSum() == 0 && pMsg.callState == Entity.Message.PhoneCallState.DISCONNECTED)
                                        {
                                            if (Entity.Message.PhoneInfoMessages.phoneCallingV2 != null)
                                            {
                                                ConstDefine.RemoveTarget(Entity.Message.PhoneInfoMessages.phoneCallingV2);
                                            }
                                            ConstDefine.audio_mode = 0;
                                            ConstDefine.isIgnore = false;
                                            ConstDefine.isSwitchUsingPhone = false;
                                            ConstDefine.ClearCall();
                                            if (View.ViewControl.MessagePopBoxMultiPartyCall.self != null)
                                            {
                                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.CloseMultCallMessage());
                                            }
                                            // isNeedDelayClose is true only when more than 4000 ms
                                            // have passed since Last_Interrupt_Time. An interrupt
                                            // 1500 ms ago gives false; one 5000 ms ago gives true.
                                            bool isNeedDelayClose = (DateTime.Now - ConstDefine.Last_Interrupt_Time).TotalMilliseconds > 4000;
                                            //关闭窗口  2关闭主窗口   1关闭通话处理灵动岛
                                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(
                                            new Entity.Message.ClosePhoneCallMsg { Flag = 1, IsNeedDelay = isNeedDelayClose, CloseReason = 2},
                                            "ClosePhoneCallWin");
                                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ClosePhoneCallMsg()
                                            {
                                                Flag = 2
                                            }, "ClosePhoneCallWin");
                                            //关闭 去电隐私确认框
                                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(View.MaskWindows.MaskType.PhoneCallPrivacy, "CloseMaskWin");
                                        }
                                        //从呼起到接通
                                        else if (ConstDefine.GetCurrentCallSum() == 1 && ConstDefine.GetCurrentCall().isComming &&
                                                pMsg.callState == Entity.Message.PhoneCallState.ACTIVE &&
                                                View.ViewControl.MessagePopBoxPhoneCalling.self == null)
                                        {
                                            // This branch runs when exactly one call is stacked,
                                            // it is incoming, it has just become ACTIVE, and no
                                            // MessagePopBoxPhoneCalling exists. The privacy mask
                                            // and the call-handling window are closed before the
                                            // main window is requested.
                                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(View.MaskWindows.MaskType.PhoneCallPrivacy, "CloseMaskWin");
                                            //关闭处理灵动岛
                                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ClosePhoneCallMsg
                                            {
                                                Flag = 1
                                            }, "ClosePhoneCallWin");
                                            ConstDefine.isSwitchUsingPhone = false;

                                            // Visibility is read here, still on the UI thread,
                                            // because the Task below runs on a pool thread. The
                                            // captured bool decides whether the task waits.
                                            bool isMainPopVisible = View.ViewControl.MessagePopBoxPhone.self != null && View.ViewControl.MessagePopBoxPhone.self.Visibility == System.Windows.Visibility.Visible;
                                            System.Threading.Tasks.Task.Run(() =>
                                            {
                                                // The wait lasts until 3000 ms after
                                                // Last_Interrupt_Time, and it happens only if the
                                                // main popup was visible. With 1200 ms elapsed the
                                                // task sleeps 1800 ms. With 3500 ms elapsed the
                                                // value is negative and there is no sleep.
                                                int currentDelayTime = 3000 - (int)(DateTime.Now - ConstDefine.Last_Interrupt_Time).TotalMilliseconds;
                                                if (currentDelayTime > 0 && isMainPopVisible)
                                                {
                                                    System.Threading.Thread.Sleep(currentDelayTime);
                                                }
                                                // Control returns to the UI thread to set audio_mode
                                                // to 2, set the current call's creatTime to now, and
                                                // request the main calling window. If GetCurrentCall
                                                // returns null by then, only the time stamp is
                                                // skipped.
                                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    ConstDefine.audio_mode = 2;

                                                    var p = ConstDefine.GetCurrentCall();

                                                    if (p != null)
                                                    {
                                                        p.creatTime = DateTime.Now;
                                                    }

                                                    //通知打开主窗口
                                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.PhoneCallingMessage(), "OpenWindow");
                                                }));
                                            });
                                        }
                                    }

                                    // Every path that did not return above ends by broadcasting
                                    // the parsed V2 message.
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(pMsg);
                                }
                                catch
                                {
                                }
                            }));

                        }
                        break;

                    case Model.JsonMedol.info_type.navigationbar_state:
                        {
                            Commonlib.Navigationbar_state nState;
                            // Unparsable values are ignored. A value equal to the stored
                            // objXNState sends nothing, so a repeated state produces only one
                            // VirtualNavigationMessage.
                            if (Enum.TryParse(msg.info_body.ToString(), out nState))
                            {
                                if (ConstDefine.objXNState != nState)
                                {
                                    ConstDefine.objXNState = nState;
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.VirtualNavigationMessage() { Bar_state = nState, NotKeepPosition = false, FromPhoneCMD = true });
                                }
                            }
                        }
                        break;

                    case Model.JsonMedol.info_type.screen_state:
                        {
                            Commonlib.screen_state cState;
                            if (Enum.TryParse(msg.info_body.ToString(), out cState))
                            {
                                // The state is stored before the pause, and OFF_STATE pauses the
                                // calling thread for one second. Afterwards the message is sent
                                // only if ScreenState still holds this value. A newer state stored
                                // by another call during that second suppresses this one.
                                ConstDefine.ScreenState = cState;
                                if (cState == Commonlib.screen_state.OFF_STATE)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                }

                                if (cState == ConstDefine.ScreenState)
                                {
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.VirtualNavigationMessage() { Screen_state = cState });
                                }
                            }
                        }
                        break;
                    case Model.JsonMedol.info_type.brand:
                        {
                            // 手机品牌
                            Commonlib.Global.PhoneModel = msg.info_body.ToString();
                            // The brand text is kept in Global.PhoneModel and broadcast unchanged.
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.PhoneModelMessage() { PhoneModel = Commonlib.Global.PhoneModel });
                        }
                        break;
                    case Model.JsonMedol.info_type.device_id:
                        {
                            try
                            {
                                // Only the in-memory DataReportHelper.PhoneID is set. Any
                                // exception from reading the body or from the setter is ignored.
                                DataReportHelper.PhoneID = msg.info_body.ToString();
                            }
                            catch { }
                        }
                        break;
                    case Model.JsonMedol.info_type.vplaying:
                        {
                            try
                            {
                                // Only a body that trims to exactly 1 turns FullPlayer on; any
                                // other text, or an exception, turns it off. An info_value of zero
                                // or more also keys FullPlayDic, so each value keeps its own flag.
                                // A value of -1 or lower changes only the global flag.
                                if ("1".Equals(msg.info_body.ToString().Trim()))
                                {
                                    ConstDefine.FullPlayer = true;

                                    if (msg.info_value > -1)
                                    {
                                        ConstDefine.FullPlayDic[msg.info_value] = true;
                                    }
                                }
                                else
                                {
                                    ConstDefine.FullPlayer = false;

                                    if (msg.info_value > -1)
                                    {
                                        ConstDefine.FullPlayDic[msg.info_value] = false;
                                    }
                                }
                            }
                            catch
                            {
                                // A failure takes the same path as a body other than 1, so both
                                // flags end up off after a bad message.
                                ConstDefine.FullPlayer = false;

                                if (msg.info_value > -1)
                                {
                                    ConstDefine.FullPlayDic[msg.info_value] = false;
                                }
                            }
                        }
                        break;
                    case Model.JsonMedol.info_type.phone_model:
                        {
                            try
                            {
                                //获取设备型号
                                ConstDefine.oafPeerDevType = msg.info_body.ToString();
                                // The model string becomes both oafPeerDevType and Phone_Model. It
                                // is logged and written to both the current and the last
                                // device-type config entries.
                                ConstDefine.Phone_Model = ConstDefine.oafPeerDevType;
                                log.Debug($"device type:{ConstDefine.oafPeerDevType}");

                                ConfigDataInfoHelper.UpdateoafPeerDevType(ConstDefine.oafPeerDevType);
                                ConfigDataInfoHelper.UpdateLastDevType(ConstDefine.oafPeerDevType);
                            }
                            catch
                            { }
                        }
                        break;
                    case Model.JsonMedol.info_type.wallpaper_info:
                        {
                            // The Base64 body is read on the calling thread and passed as the
                            // thread argument. Decoding and writing happen on the new thread, so
                            // the method returns before the file exists.
                            string wallinfo = msg.info_body.ToString();
                            var thread = new System.Threading.Thread((wallinfoObj) =>
                               {
                                   try
                                   {
                                       string walltemp = wallinfoObj as string;
                                       byte[] file = Convert.FromBase64String(walltemp);
                                       // The folder is TEMP plus phonewall and is created on first
                                       // use. Each wallpaper gets a new file named background
                                       // followed by DateTime.Now.Ticks, so earlier files are not
                                       // overwritten.
                                       string systemroot = Environment.GetEnvironmentVariable("TEMP") + "\\phonewall";
                                       if (!System.IO.Directory.Exists(systemroot))
                                       {
                                           System.IO.Directory.CreateDirectory(systemroot);
                                       }
                                       

                                       string image = systemroot + "\\background" + DateTime.Now.Ticks.ToString();

                                       // PhoneBgPath is published before the bytes are written, so
                                       // a reader can see the path while the file is still being
                                       // written. Any failure, including invalid Base64 in the
                                       // decode above, sets it back to null.
                                       ConstDefine.PhoneBgPath = image;
                                       try
                                       {
                                           // MoveFileEx with a null target and
                                           // MOVEFILE_DELAY_UNTIL_REBOOT registers the path for
                                           // deletion at the next restart. The call is made before
                                           // the file is created, and any failure is ignored.
                                           Commonlib.NativeMethods.MoveFileEx(image, null, (uint)Commonlib.NativeMethods.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);
                                       }
                                       catch { }

                                       using (System.IO.FileStream fileStream = new System.IO.FileStream(image, System.IO.FileMode.Create))
                                       {
                                           fileStream.Write(file, 0, file.Length);
                                       }
                                   }
                                   catch { ConstDefine.PhoneBgPath = null; }
                               });
                            // A background thread does not keep the process alive, so a write
                            // still running when the application exits is abandoned.
                            thread.IsBackground = true;
                            thread.Start(wallinfo);
                        }
                        break;
                    case Model.JsonMedol.info_type.resolution:
                        {
                            // 获取手机实时分辨率
                            try
                            {
                                // DontWait is true when info_value is -2 or any positive value. It
                                // is false for 0, -1 and every other negative value.
                                if (msg.info_value == -2 || msg.info_value > 0)
                                {
                                    log.Debug("dont delay 1s");
                                    ConstDefine.DontWait = true;
                                }
                                else
                                {
                                    log.Debug("need delay 1s");
                                    ConstDefine.DontWait = false;
                                }
                                // The body is one packed integer. Dividing by 10000 gives the
                                // leading part, and the remainder gives the last four digits. For
                                // 10802400 that is 1080 against 2400, so VideoRotation is 0; for
                                // 24001080 it is 2400 against 1080, giving 1. Equal parts give 0.
                                // A conversion failure stores 0 in PhoneScreen and leaves
                                // VideoRotation unchanged.
                                long resolution = Convert.ToInt64(msg.info_body);
                                if ((resolution / 10000) > (resolution % 10000))
                                {
                                    ConstDefine.VideoRotation = 1;
                                }
                                else
                                {
                                    ConstDefine.VideoRotation = 0;
                                }
                                ConstDefine.PhoneScreen = resolution;
                            }
                            catch
                            {
                                ConstDefine.PhoneScreen = 0;
                            }
                        }
                        break;

                    case Model.JsonMedol.info_type.viewType:
                        {
                            //获取view_type
                            Commonlib.AppActivity currActivity2;
                            // The TryParse result is not checked. On failure, currActivity2 holds
                            // the enum's default value, and that value is still stored in
                            // CurrentAppActivity. For an info_value of zero or more, it is also
                            // stored in ViewTypeDic.
                            Enum.TryParse(msg.info_body.ToString(), out currActivity2);

                            ConstDefine.CurrentAppActivity = currActivity2;
                            if (msg.info_value > -1)
                            {
                                ConstDefine.ViewTypeDic[msg.info_value] = currActivity2;
                            }
                        }
                        break;

                    case Model.JsonMedol.info_type.accept_pc_control:
                        {
                            // =====================================判断是否开启了"允许PC端控制手机"
                            if ("true".Equals(msg.info_body.ToString(), StringComparison.CurrentCultureIgnoreCase))
                            {
                                // Only the text true, in any letter case, enables control; any
                                // other body disables it. The enabling DisableSubSupportMessage is
                                // held back while FoldDeviceType is 1 and FoldMode is 0. That is
                                // the same combination that makes app_info return false.
                                ConstDefine.AcceptPCControl = true;
                                if (!(ConstDefine.FoldDeviceType == 1 && ConstDefine.FoldMode == 0))
                                {
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.newUIMessage.DisableSubSupportMessage() { isEnable = true }); ;
                                }
                                // StartChangeDuSt is skipped only for an IsBradaviaPhone device
                                // below API level 1200.
                                if (!ConstDefine.IsBradaviaPhone || !ConstDefine.IsApiLevelLowerThanTarget(1200))
                                {
                                    StartChangeDuSt(true);
                                }
                            }
                            else
                            {
                                // Disabling always sends isEnable false, whatever the fold state.
                                // On devices that pass the same IsBradaviaPhone and API-level
                                // check, StopChangeDuSt runs before StartChangeDuSt(false).
                                ConstDefine.AcceptPCControl = false;
                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.newUIMessage.DisableSubSupportMessage() { isEnable = false });
                                if (!ConstDefine.IsBradaviaPhone || !ConstDefine.IsApiLevelLowerThanTarget(1200))
                                {
                                    StopChangeDuSt();
                                    StartChangeDuSt(false);
                                }
                            }
                        }
                        break;
                    case Model.JsonMedol.info_type.NewFile:
                        {
                            // This is the same IsBradaviaPhone and API-level gate as in
                            // accept_pc_control. Devices that fail it skip NewFile without any
                            // action, and the method returns true.
                            if (!ConstDefine.IsBradaviaPhone || !ConstDefine.IsApiLevelLowerThanTarget(1200))
                            {
                                try
                                {
                                    //手机新建文件
                                    if (-1 == msg.info_value)
                                    {
                                        // An info_value of -1 returns true at once, before the
                                        // body is parsed.
                                        log.Debug($"info_type.NewFile.新版手机不处理此消息");
                                        return true;
                                    }

                                    // Any other info_value has its body parsed as NewFileBody and
                                    // passed to DealNewFileCmd. Parse or handling errors are
                                    // swallowed.
                                    Model.JsonMedol.NewFileBody newFileBody = Commonlib.JsonHelper.DeserializeJsonToObject<Model.JsonMedol.NewFileBody>(msg.info_body.ToString());
                                    DealNewFileCmd(newFileBody);

                                }
                                catch
                                {
                                }
                            }

                        }
                        break;

                    case Model.JsonMedol.info_type.sendfiletopc:
                        {
                            //手机发送文件到PC
                            string tempstr = msg.info_body.ToString();
                            log.Debug($"Phone Send File To PC:{tempstr}");
                            try
                            {
                                // filenumber and appname are passed on in a
                                // ReceiveNewFileAcceptMessage. A body that fails to parse or
                                // yields null throws inside the try and is dropped.
                                var sendfilestruct = Commonlib.JsonHelper.DeserializeJsonToObject<Model.JsonMedol.SendFileBody>(tempstr);
                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ReceiveNewFileAcceptMessage() { FileNumber = sendfilestruct.filenumber, AppName = sendfilestruct.appname });
                            }
                            catch
                            {
                            }
                        }
                        break;

                    case Model.JsonMedol.info_type.sendfiletopcdone://手机发送文件到PC结束
                        // The end-of-transfer notice needs no action here and simply returns true.
                        break;

                    case Model.JsonMedol.info_type.app_info:
                        {
                            // Three gates return false before any parsing: DisabledMUcast, an
                            // active split screen, and a fold device with FoldDeviceType 1 and
                            // FoldMode 0.
                            if (ConstDefine.DisabledMUcast)
                            {
                                return false;
                            }
                            //覆盖窗口
                            if (ConstDefine.IsSplitScreenNow)
                            {
                                return false;
                            }
                            if (ConstDefine.FoldDeviceType == 1 && ConstDefine.FoldMode == 0)
                            {
                                return false;
                            }

                            string appinfo = msg.info_body.ToString();
                            // The body is parsed outside the try below, so an exception thrown by
                            // the parse is not caught in this case.
                            Model.JsonMedol.AppInfo pkgInfo = Commonlib.JsonHelper.DeserializeJsonToObject<Model.JsonMedol.AppInfo>(appinfo);
                            try
                            {
                                string temp = pkgInfo.icon;
                                byte[] file = Convert.FromBase64String(temp);

                                // Each icon gets its own new folder under TEMP\iconThumb, named by
                                // the current tick count. Inside it the file is named thumb plus
                                // packagename plus .jpg.
                                string systemroot = Environment.GetEnvironmentVariable("TEMP") + "\\iconThumb\\" + DateTime.Now.Ticks.ToString();
                                if (!System.IO.Directory.Exists(systemroot))
                                {
                                    System.IO.Directory.CreateDirectory(systemroot);
                                }

                                string Png = systemroot + "\\thumb" + pkgInfo.packagename + ".jpg";
                                // packagename comes from the phone and is joined into the path, so
                                // a name such as ..\..\x would resolve outside the new folder.
                                // Such a path ends the case with break. CurrentAppInfo is left
                                // unchanged and the method returns true.
                                if (!IsPathUnderFolder(Png, systemroot))
                                {
                                    break;
                                }
                                try
                                {
                                    // The icon file is queued for deletion at the next restart, as
                                    // the wallpaper is, before it is created with FileMode.Create.
                                    Commonlib.NativeMethods.MoveFileEx(Png, null, (uint)Commonlib.NativeMethods.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);
                                }
                                catch { }

                                using (System.IO.FileStream fileStream = new System.IO.FileStream(Png, System.IO.FileMode.Create))
                                {
                                    fileStream.Write(file, 0, file.Length);
                                }


                                //展示多任务界面图标
                                string filepath = Png;
                                // CurrentAppInfo is replaced, not merged, using the icon path just
                                // written, and TipShowMessge notifies listeners. app_info_update
                                // later edits this same object in place.
                                ConstDefine.CurrentAppInfo = new CAppInfo() { app_name = pkgInfo.app_name, displayid = pkgInfo.displayid, iconpath = filepath, packagename = pkgInfo.packagename };
                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.TipShowMessge());
                                log.Info($"app_info:{pkgInfo.packagename} {pkgInfo.displayid.ToString()} {filepath} {pkgInfo.packagename}");
                            }
                            catch
                            {
                            }
                        }
                        break;

                    case Model.JsonMedol.info_type.app_info_update:
                        {
                            try
                            {
                                string appinfo = msg.info_body.ToString();
                                var pkgInfoUpdate = Commonlib.JsonHelper.DeserializeJsonToObject<Model.JsonMedol.AppInfoUpdate>(appinfo);

                                // The update is broadcast with displayid, app_name and
                                // packagename, whether or not this package is the current one.
                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.AppInfoUpdateMessage()
                                {
                                    DisplayId = pkgInfoUpdate.displayid,
                                    NewAppName = pkgInfoUpdate.app_name,
                                    PackageName = pkgInfoUpdate.packagename,
                                });

                                // The shared CurrentAppInfo is edited in place only when its
                                // packagename equals the update's. A null CurrentAppInfo stays
                                // null.
                                if (ConstDefine.CurrentAppInfo != null && ConstDefine.CurrentAppInfo.packagename == pkgInfoUpdate.packagename)
                                {
                                    ConstDefine.CurrentAppInfo.app_name = pkgInfoUpdate.app_name;
                                    ConstDefine.CurrentAppInfo.displayid = pkgInfoUpdate.displayid;
                                    ConstDefine.CurrentAppInfo.packagename = pkgInfoUpdate.packagename;
                                }
                            }
                            catch
                            {
                            }
                        }
                        break;

                    case Model.JsonMedol.info_type.open_mirage_window_by_phone:
                        {
                            try
                            {
                                string appinfo = msg.info_body.ToString();
                                // Unlike app_info, this case has none of the rejection gates and
                                // does not touch CurrentAppInfo. The icon is written the same way,
                                // and its path is carried inside OpenSubWindowByPhoneMessage.
                                Model.JsonMedol.AppInfo pkgInfo = Commonlib.JsonHelper.DeserializeJsonToObject<Model.JsonMedol.AppInfo>(appinfo);

                                {
                                    try
                                    {
                                        string temp = pkgInfo.icon;
                                        byte[] file = Convert.FromBase64String(temp);
                                        string systemroot = Environment.GetEnvironmentVariable("TEMP") + "\\iconThumb\\" + DateTime.Now.Ticks.ToString();
                                        if (!System.IO.Directory.Exists(systemroot))
                                        {
                                            System.IO.Directory.CreateDirectory(systemroot);
                                        }

                                        string Png = systemroot + "\\thumb" + pkgInfo.packagename + ".jpg";
                                        // This break sits inside the switch case, so a path
                                        // outside the icon folder ends the whole case. The method
                                        // returns true without sending anything.
                                        if (!IsPathUnderFolder(Png, systemroot))
                                        {
                                            break;
                                        }
                                        try
                                        {
                                            Commonlib.NativeMethods.MoveFileEx(Png, null, (uint)Commonlib.NativeMethods.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);
                                        }
                                        catch { }

                                        using (System.IO.FileStream fileStream = new System.IO.FileStream(Png, System.IO.FileMode.Create))
                                        {
                                            fileStream.Write(file, 0, file.Length);
                                        }


                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.OpenSubWindowByPhoneMessage() { PackageName = pkgInfo.packagename, AppInfo = new CAppInfo() { app_name = pkgInfo.app_name, displayid = pkgInfo.displayid, iconpath = Png, packagename = pkgInfo.packagename } });
                                        log.Info($"open sub by phone app_info:{pkgInfo.packagename} {pkgInfo.displayid.ToString()} {Png} {pkgInfo.packagename}");
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                        break;

                    case Model.JsonMedol.info_type.appcall_info:
                        {
                            try
                            {
                                string app_call_info_str = msg.info_body.ToString();
                                Model.JsonMedol.AppCallInfo app_call_info = Commonlib.JsonHelper.DeserializeJsonToObject<Model.JsonMedol.AppCallInfo>(app_call_info_str);
                                // Call_App_Name is recorded before audio_mode is parsed. A body
                                // whose audio_mode is not numeric still updates it, and int.Parse
                                // then throws into the empty catch.
                                ConstDefine.Call_App_Name = app_call_info.app_name;

                                // The system branch and the hang-up branches are alternatives. For
                                // app_name system, audio_mode 3 and 0 are never examined, so
                                // isHangup changes only for other app names.
                                if (app_call_info.app_name == "system")
                                {
                                    // audio_mode 1 is copied to ConstDefine.audio_mode. audio_mode
                                    // 2 with no calls stacked returns false. Otherwise audio_mode
                                    // 2 remaps PhoneCallingType only when audio_mode is already 1
                                    // or the current call is an incoming ACTIVE call.
                                    if (int.Parse(app_call_info.audio_mode) == 1)
                                    {
                                        ConstDefine.audio_mode = 1;
                                    }
                                    if (int.Parse(app_call_info.audio_mode) == 2)
                                    {
                                        if (ConstDefine.GetCurrentCallSum() <= 0)
                                            return false;
                                        if (ConstDefine.audio_mode == 1 || (ConstDefine.GetCurrentCall().isComming && ConstDefine.GetCurrentCall().callState == Entity.Message.PhoneCallState.ACTIVE))
                                        {
                                            // Device strings map as follows: earphone or watch to
                                            // 2, pad to 3, car, tv or other to 4, and
                                            // SpeakerphoneOn to 0. Any other string leaves
                                            // PhoneCallingType unchanged.
                                            if (app_call_info.audio_device == "earphone" || app_call_info.audio_device == "watch")
                                            {
                                                ConstDefine.PhoneCallingType = 2;
                                            }
                                            else if (app_call_info.audio_device == "pad")
                                            {
                                                ConstDefine.PhoneCallingType = 3;
                                            }
                                            else if (app_call_info.audio_device == "car" ||
                                                    app_call_info.audio_device == "tv" ||
                                                    app_call_info.audio_device == "other")
                                            {
                                                ConstDefine.PhoneCallingType = 4;
                                            }
                                            else if (app_call_info.audio_device == "SpeakerphoneOn")
                                            {
                                                ConstDefine.PhoneCallingType = 0;
                                            }
                                        }
                                    }
                                }
                                else if (int.Parse(app_call_info.audio_mode) == 3)
                                {
                                    //通话中点击挂断
                                    if (ConstDefine.isHangup)
                                    {
                                        // isHangup makes the hang-up toast one-shot. While it is
                                        // true, later audio_mode 3 messages break out at once,
                                        // until an audio_mode 0 message clears it.
                                        break;
                                    }
                                    ConstDefine.isHangup = true;
                                    // Without both SupportMic and SupportPlayer, one fixed toast
                                    // is shown. With both, the toast text depends first on
                                    // audio_device and then on operation_from, and no toast
                                    // appears if neither matches.
                                    bool flag = (ConstDefine.SupportMic && ConstDefine.SupportPlayer);
                                    if (!flag)
                                    {
                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ShowToastMessage
                                        {
                                            ContentStr = Commonlib.LANBETECMethod.GetLanguageText("OS130NEWSTRING_0070")
                                        });
                                    }
                                    else
                                    {
                                        if (app_call_info.audio_device == "earphone")
                                        {
                                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ShowToastMessage
                                            {
                                                ContentStr = Commonlib.LANBETECMethod.GetLanguageText("OS130NEWSTRING_0050")
                                            });
                                        }
                                        else if (app_call_info.audio_device == "SpeakerphoneOn")
                                        {
                                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ShowToastMessage
                                            {
                                                ContentStr = Commonlib.LANBETECMethod.GetLanguageText("OS130NEWSTRING_0009")
                                            });
                                        }
                                        else if (app_call_info.operation_from == "phone")
                                        {
                                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ShowToastMessage
                                            {
                                                ContentStr = Commonlib.LANBETECMethod.GetLanguageText("OS130NEWSTRING_0009")
                                            });
                                        }
                                        else if (app_call_info.operation_from == "pc")
                                        {
                                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ShowToastMessage
                                            {
                                                ContentStr = Commonlib.LANBETECMethod.GetLanguageText("OS130NEWSTRING_0010")
                                            });
                                        }

                                    }
                                }
                                else if (int.Parse(app_call_info.audio_mode) == 0)
                                {
                                    ConstDefine.isHangup = false;
                                }
                            }
                            catch
                            {
                            }
                        }
                        break;
                    case Model.JsonMedol.info_type.vdc_audio_device_info_incallui:
                        {
                            try
                            {
                                // flag combines SupportMic and SupportPlayer and is used only in
                                // the pc branch below.
                                bool flag = (ConstDefine.SupportMic && ConstDefine.SupportPlayer);
                                string temp = msg.info_body.ToString();
                                Model.JsonMedol.VdcAudioDeviceInfo vdcAudioDeviceInfo = Commonlib.JsonHelper.DeserializeJsonToObject<Model.JsonMedol.VdcAudioDeviceInfo>(temp);
                                // Both switch flags are set after the parse but before the device
                                // branches, so they change even when no branch matches.
                                ConstDefine.isSwitchUsingPhone = false;
                                ConstDefine.isSwitchBtnToast = true;
                                //判断手机端当前的设备
                                if (vdcAudioDeviceInfo.current_device_info == "earphone" || vdcAudioDeviceInfo.current_device_info == "watch")
                                {
                                    ConstDefine.PhoneCallingType = 2;
                                }
                                else if (vdcAudioDeviceInfo.current_device_info == "pad")
                                {
                                    ConstDefine.PhoneCallingType = 3;
                                }
                                else if (vdcAudioDeviceInfo.current_device_info == "car" ||
                                    vdcAudioDeviceInfo.current_device_info == "tv" ||
                                    vdcAudioDeviceInfo.current_device_info == "other")
                                {
                                    ConstDefine.PhoneCallingType = 4;
                                }
                                else if (vdcAudioDeviceInfo.set_device_info == "phone" ||
                                        vdcAudioDeviceInfo.current_device_info == "SpeakerphoneOn")
                                {
                                    // set_device_info phone, or a current device of
                                    // SpeakerphoneOn, resets PhoneCallingType to 0 and closes the
                                    // privacy mask. current_device_info is checked first, so a
                                    // current earphone, watch, pad, car, tv or other takes
                                    // precedence over set_device_info.
                                    ConstDefine.PhoneCallingType = 0;
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(View.MaskWindows.MaskType.PhoneCallPrivacy, "CloseMaskWin");
                                }
                                else if (vdcAudioDeviceInfo.set_device_info == "pc")
                                {
                                    // Choosing pc without mic and player support falls back to 0
                                    // and sends vdc_audio_disable to the phone, with this method's
                                    // name as the third argument. With support, PhoneCallingType
                                    // becomes 1.
                                    if (!flag)
                                    {
                                        //不支持
                                        ConstDefine.PhoneCallingType = 0;
                                        //通知PC端不支持
                                        ConstDefine.SendCommand("vdc_audio_disable", "", "DealWithMsg_bodyinfo");//禁用失败回调，还原设置
                                    }
                                    else
                                    {
                                        ConstDefine.PhoneCallingType = 1;
                                    }

                                }
                                // UpdateWindow is sent whichever branch ran, even when no device
                                // string matched.
                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.PhoneCallingMessage(), "UpdateWindow");
                            }
                            catch
                            {
                            }
                        }
                        break;

                    case Model.JsonMedol.info_type.vdc_audio_enable_result:
                        {
                            // The plain result messages clear isSwitchUsingPhone. The
                            // _notification variants below set it to true and also show a toast.
                            // In each pair, enable sets PhoneCallingType to 1 and disable sets it
                            // to 0.
                            ConstDefine.isSwitchUsingPhone = false;
                            //PC端开启麦克风启用的结果
                            ConstDefine.PhoneCallingType = 1;
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.PhoneCallingMessage(), "UpdateWindow");
                            break;
                        }

                    case Model.JsonMedol.info_type.vdc_audio_disable_result:
                        {
                            ConstDefine.isSwitchUsingPhone = false;
                            //PC端关闭麦克风启用的结果
                            ConstDefine.PhoneCallingType = 0;
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.PhoneCallingMessage(), "UpdateWindow");
                            // The disable result also closes the phone-call privacy mask; the
                            // enable result leaves it open.
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(View.MaskWindows.MaskType.PhoneCallPrivacy, "CloseMaskWin");
                            break;
                        }
                    case Model.JsonMedol.info_type.vdc_audio_enable_result_notification:
                        //PC端开启麦克风启用的结果通知
                        try
                        {
                            ConstDefine.isSwitchUsingPhone = true;
                            ConstDefine.PhoneCallingType = 1;
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ShowToastMessage
                            {
                                ContentStr = Commonlib.LANBETECMethod.GetLanguageText("OS130NEWSTRING_0037")
                            });
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.PhoneCallingMessage(), "UpdateWindow");
                        }
                        catch
                        {
                        }
                        break;

                    case Model.JsonMedol.info_type.vdc_audio_disable_result_notification:
                        //PC端关闭麦克风启用的结果通知
                        try
                        {
                            // The disable notification closes the privacy mask first, then updates
                            // state and shows its toast before sending UpdateWindow.
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(View.MaskWindows.MaskType.PhoneCallPrivacy, "CloseMaskWin");
                            ConstDefine.isSwitchUsingPhone = true;
                            ConstDefine.PhoneCallingType = 0;
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ShowToastMessage
                            {
                                ContentStr = Commonlib.LANBETECMethod.GetLanguageText("OS130NEWSTRING_0038")
                            });
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.PhoneCallingMessage(), "UpdateWindow");
                        }
                        catch
                        {
                        }
                        break;
                    case Model.JsonMedol.info_type.vdc_audio_device_info:
                        {
                            try
                            {
                                // This variant maps devices like the incallui one, with three
                                // differences in the checks: SpeakerphoneOn is tested only on
                                // current_device_info and phone only on set_device_info. It also
                                // leaves isSwitchBtnToast alone, closes no mask and sends no
                                // UpdateWindow.
                                bool flag = (ConstDefine.SupportMic && ConstDefine.SupportPlayer);
                                string temp = msg.info_body.ToString();
                                ConstDefine.isSwitchUsingPhone = false;
                                Model.JsonMedol.VdcAudioDeviceInfo vdcAudioDeviceInfo = Commonlib.JsonHelper.DeserializeJsonToObject<Model.JsonMedol.VdcAudioDeviceInfo>(temp);
                                //判断手机端当前的设备
                                if (vdcAudioDeviceInfo.current_device_info == "earphone" || vdcAudioDeviceInfo.current_device_info == "watch")
                                {
                                    ConstDefine.PhoneCallingType = 2;
                                }
                                else if (vdcAudioDeviceInfo.current_device_info == "pad")
                                {
                                    ConstDefine.PhoneCallingType = 3;
                                }
                                else if (vdcAudioDeviceInfo.current_device_info == "car" ||
                                    vdcAudioDeviceInfo.current_device_info == "tv" ||
                                    vdcAudioDeviceInfo.current_device_info == "other")
                                {
                                    ConstDefine.PhoneCallingType = 4;
                                }
                                else if (vdcAudioDeviceInfo.current_device_info == "SpeakerphoneOn")
                                {
                                    ConstDefine.PhoneCallingType = 0;
                                }
                                else if (vdcAudioDeviceInfo.set_device_info == "phone")
                                {
                                    ConstDefine.PhoneCallingType = 0;
                                }
                                else if (vdcAudioDeviceInfo.set_device_info == "pc")
                                {
                                    // The pc branch behaves as in the incallui variant, including
                                    // sending vdc_audio_disable when support is missing.
                                    if (!flag)
                                    {
                                        //不支持
                                        ConstDefine.PhoneCallingType = 0;
                                        //通知PC端不支持
                                        ConstDefine.SendCommand("vdc_audio_disable", "", "DealWithMsg_bodyinfo");//禁用失败回调，还原设置
                                    }
                                    else
                                    {
                                        ConstDefine.PhoneCallingType = 1;
                                    }

                                }
                            }
                            catch
                            {
                            }
                        }
                        break;
                    case Model.JsonMedol.info_type.synergy_show_privacy_toast:
                        {
                            try
                            {
                                int auid = 0;
                                // auid falls back to 0 when the body is not an integer. It is
                                // passed unchanged to whichever message is sent.
                                int.TryParse(msg.info_body.ToString(), out auid);

                                bool flag = (ConstDefine.SupportMic && ConstDefine.SupportPlayer);
                                // Without mic and player support, AnswerPhone is sent directly
                                // with a first argument of 1 and no privacy window. With support,
                                // the privacy window is shown only if IsPhoneCallPrivacyAskAgain
                                // is true; otherwise AnswerPhone is sent with a first argument of
                                // 0.
                                if (!flag)
                                {
                                    //直接禁用PC声音，不显示隐私确认框
                                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.AnswerPhoneMsg(1, auid, 1), "AnswerPhone");
                                }
                                else
                                {
                                    if (ConfigDataInfoHelper.IsPhoneCallPrivacyAskAgain())
                                    {
                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ShowPrivacyWinMsg(View.MaskWindows.MaskType.PhoneCallPrivacy, auid, 0), "ShowPhoneCallPrivacy");
                                    }
                                    else
                                    {
                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.AnswerPhoneMsg(0, auid, 1), "AnswerPhone");
                                    }
                                }

                            }
                            catch (Exception)
                            {

                            }
                        }
                        break;

                    // No body field is read for start_mirror; it only raises StartMirrorMessage.
                    case Model.JsonMedol.info_type.start_mirror:
                        {
                            //新版手机投屏
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.OS13Message.StartMirrorMessage());
                        }
                        break;
                    case Model.JsonMedol.info_type.is_fold_device:

                        // info_body must be a boxed bool set to true. A string such as true fails
                        // the is bool test and is treated as false. Only the true path copies
                        // info_value into FoldDeviceType, and the false path also resets FoldMode
                        // to -1.
                        object isFoldDevice = msg.info_body;
                        if (isFoldDevice is bool && (bool)isFoldDevice)
                        {
                            ConstDefine.FoldDeviceType = msg.info_value;
                        }
                        else
                        {
                            ConstDefine.FoldDeviceType = -1;
                            ConstDefine.FoldMode = -1;
                        }
                        break;

                    case Model.JsonMedol.info_type.fold_mode_change:
                        // A body of 0 sets FoldMode to 0 and, when FoldDeviceType is 1, raises
                        // TipShowSrcIconMessage. A body of 1 sets FoldMode to 1. Any other body
                        // leaves FoldMode unchanged.
                        if (msg.info_body.ToString() == "0")
                        {//折叠
                            ConstDefine.FoldMode = 0;
                            if (ConstDefine.FoldDeviceType == 1)
                            {
                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.TipShowSrcIconMessage());
                            }
                        }
                        else if (msg.info_body.ToString() == "1")
                        {//展开
                            ConstDefine.FoldMode = 1;
                        }
                        break;
                }
                // Every break ends here, including cases whose parse failed or whose body was
                // dropped. A result of true therefore means the type was recognised, not that the
                // message was applied.
                return true;
            }
            // Only an info_type that Enum.TryParse rejects reaches this point.
            return false;
        }
    }
}
