/*
 * Backs a WPF window with bindable state and commands. NotifyBase raises PropertyChanged, and
 * ChangeLanguageViewModel exposes commands that pass int flags or command strings on to LoadDll
 * audio and WebSocket calls, plus a timestamped message log with a text filter. Log lines arrive
 * through the MVVM Light Messenger under the "ShowONetMsg" token. Each line goes into an
 * unfiltered backing list and, if it matches MsgFilter, into the bound ONetMsgList. Changing the
 * filter rebuilds the bound list from the backing list, and every list change runs on the UI
 * thread through the application dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Command;
using Slogan.CommManager.JsonMedol;

using System.Windows;
using Slogan.CommManager;



using Microsoft.Win32;
using Commonlib;

using System.Windows.Interop;
using GalaSoft.MvvmLight.Messaging;
using System.Threading.Tasks;

using Slogan.View.View_OS140;
using Microsoft.Win32.SafeHandles;

namespace Slogan.View
{
    public class NotifyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propName with the calling member's name when no argument is
        /// given. The setters below pass the name as a string, so renaming a property means
        /// updating that string too.
        /// </summary>
        public void Notity([CallerMemberName]string propName = "")
        {
            // When nobody has subscribed, the null-conditional call raises nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }

    /// <summary>
    /// 输入绑定的类型
    /// </summary>
    public class ChangeLanguageViewModel : NotifyBase
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public ChangeLanguageViewModel()
        {
            // The view's CommandParameter becomes the int flag or command string that each handler
            // receives.
            SetAudioStateCommand = new RelayCommand<int>(SetAudioState);
            SetSupportSpeakerCommand = new RelayCommand<int>(SetSupportSpeaker);
            SetSpeakerStateCommand = new RelayCommand<int>(SetSpeakerState);
            SetSupportMicPhoneCommand = new RelayCommand<int>(SetSupportMicPhone);
            SetMicPhoneStateCommand = new RelayCommand<int>(SetMicPhoneState);
            AudioTransferCommand = new RelayCommand<string>(AudioTransfer);
            ClearONetMsgCommand = new RelayCommand(ClearONetMsg);
            StartCastByPhoneCommand = new RelayCommand(StartCastByPhone);
            StartConnByPhoneCommand = new RelayCommand(StartConnByPhone);
            // Both log lists are created before the Messenger registrations below, because a
            // registered handler can be called as soon as registration returns.
            oriOnetMsgList = new List<string>();
            ONetMsgList = new ObservableCollection<string>();
            // Only string messages sent with exactly these tokens reach the handlers. ShowTestMsg
            // replaces TestMsg, while ShowONetMsg appends a log line.
            Messenger.Default.Register<string>(this, "ShowTestMsg", ShowTestMsg);
            Messenger.Default.Register<string>(this, "ShowONetMsg", ShowONetMsg);
            InitErrInfoList();
        }

        /// <summary>
        /// The field initializer has already created ErrorInfoList before the constructor calls
        /// this. Clearing first keeps the list at exactly these eight key/text pairs if it is ever
        /// rebuilt.
        /// </summary>
        private void InitErrInfoList()
        {
            ErrorInfoList.Clear();
            ErrorInfoList.Add(new KeyValuePair<string, string>("OS130NEWSTRING_0009", "正在使用手机通话"));
            ErrorInfoList.Add(new KeyValuePair<string, string>("OS130NEWSTRING_0010", "正在使用电脑通话"));
            ErrorInfoList.Add(new KeyValuePair<string, string>("OS130NEWSTRING_0012", "音频连接断开，通话已切换到手机"));
            ErrorInfoList.Add(new KeyValuePair<string, string>("OS130NEWSTRING_0014", "请在手机界面中继续操作"));
            ErrorInfoList.Add(new KeyValuePair<string, string>("OS130NEWSTRING_0016", "拒绝失败，请在手机端继续操作"));
            ErrorInfoList.Add(new KeyValuePair<string, string>("OS130NEWSTRING_0017", "操作失败，请在手机端继续操作"));
            ErrorInfoList.Add(new KeyValuePair<string, string>("OS130NEWSTRING_0018", "接听失败，请在手机端继续操作"));
            ErrorInfoList.Add(new KeyValuePair<string, string>("OS130NEWSTRING_0019", "通话已接通，请在手机端接听"));
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~ChangeLanguageViewModel()
        {
            // Removes this instance's registrations for both tokens.
            Messenger.Default.Unregister(this);
        }

        #endregion
        #region 绑定

        /// <summary>
        /// 音频列表数据
        /// </summary>
        private ObservableCollection<string> audioDevList = new ObservableCollection<string>();

        /// <summary>
        /// Pairs a string identifier key with the Chinese text shown for it.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, string>> errorInfoList = new ObservableCollection<KeyValuePair<string, string>>();

        public ObservableCollection<string> AudioDevList
        {
            get
            {
                return audioDevList;
            }
            set
            {
                audioDevList = value;
                Notity("AudioDevList");
            }
        }
        public ObservableCollection<KeyValuePair<string, string>> ErrorInfoList
        {
            get
            {
                return errorInfoList;
            }
            set
            {
                errorInfoList = value;
                Notity("ErrorInfoList");
            }
        }

        private string testMsg;

        public string TestMsg
        {
            get
            {
                return testMsg;
            }
            set
            {
                testMsg = value;
                Notity("TestMsg");
            }
        }

        private string msgFilter;

        public string MsgFilter
        {
            get
            {
                return msgFilter;
            }
            set
            {
                // Assigning an equal value does nothing. Going from null to an empty string counts
                // as a change and rebuilds the full list. This setter raises no PropertyChanged,
                // unlike the other properties.
                if (msgFilter != value)
                {
                    msgFilter = value;
                    MsgFilterChanged();
                }
            }
        }

        private ObservableCollection<string> oNetMsgList;

        public ObservableCollection<string> ONetMsgList
        {
            get
            {
                return oNetMsgList;
            }
            set
            {
                oNetMsgList = value;
                Notity("ONetMsgList");
            }
        }

        #region 音频icon逻辑

        
        public RelayCommand<int> SetAudioStateCommand
        {
            get;
            private set;
        }

        public RelayCommand<int> SetSupportSpeakerCommand
        {
            get;
            private set;
        }

        public RelayCommand<int> SetSpeakerStateCommand
        {
            get;
            private set;
        }

        public RelayCommand<int> SetSupportMicPhoneCommand
        {
            get;
            private set;
        }

        public RelayCommand<int> SetMicPhoneStateCommand
        {
            get;
            private set;
        }
        public RelayCommand<string> AudioTransferCommand
        {
            get;
            private set;
        }

        public RelayCommand ClearONetMsgCommand
        {
            get;
            private set;
        }

        public RelayCommand StartCastByPhoneCommand
        {
            get;
            private set;
        }
        public RelayCommand StartConnByPhoneCommand
        {
            get;
            private set;
        }


        /// <summary>
        /// Holds every formatted log line since the last clear, whatever the filter.
        /// MsgFilterChanged rebuilds the visible list from it.
        /// </summary>
        List<string> oriOnetMsgList;


        private void ShowTestMsg(string msg)
        {
            // Dispatcher.Invoke blocks the sending thread until TestMsg has been set on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                TestMsg = msg;
            });
        }

        private void ShowONetMsg(string msg)
        {
            // For example, msg "link up" becomes "<yyyyMMdd HH:mm:ss.fff> => link up". The filter
            // is matched against this whole string, timestamp included, so digits in a filter can
            // match the time.
            string showMsg = $"{DateTime.Now.ToString("yyyyMMdd HH:mm:ss.fff")} => {msg}";
            Application.Current.Dispatcher.Invoke(() =>
            {
                // 添加到原始Msg列表
                oriOnetMsgList.Add(showMsg);
                // 当MsgFilter不为空时,只显示符合条件的文本行
                if (!string.IsNullOrEmpty(MsgFilter))
                {
                    // string.Contains is ordinal and case-sensitive, so the filter "Link" does not
                    // match "link up".
                    if (showMsg.Contains(MsgFilter))
                    {
                        ONetMsgList.Add(showMsg);
                    }
                }
                else
                {
                    ONetMsgList.Add(showMsg);
                }
            });
        }

        /// <summary>
        /// Runs synchronously on the UI thread. It empties the visible list and refills it in the
        /// original arrival order from the backing list.
        /// </summary>
        private void MsgFilterChanged()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ONetMsgList.Clear();
                // 当MsgFilter不为空时,只显示符合条件的文本行
                if (!string.IsNullOrEmpty(MsgFilter))
                {
                    // FindAll returns a new list, so the foreach below works on a snapshot.
                    List<string> FilterMsgs = oriOnetMsgList.FindAll(p => p.Contains(MsgFilter));
                    // 将过滤的文本写入List
                    foreach (string msg in FilterMsgs)
                    {
                        ONetMsgList.Add(msg);
                    }
                }
                else
                {
                    // 将全部的文本写入List
                    foreach (string msg in oriOnetMsgList)
                    {
                        ONetMsgList.Add(msg);
                    }
                }
            });
        }

        /// <summary>
        /// Clears both lists together so the filter cannot later bring back removed lines.
        /// MsgFilter itself is left unchanged.
        /// </summary>
        private void ClearONetMsg()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                oriOnetMsgList.Clear();
                ONetMsgList.Clear();
            });
        }

        private void StartCastByPhone()
        {
            // Only recipients registered for string messages with the token "StartMirror_131"
            // receive the "OneSpacePcStartMirror" payload.
            Messenger.Default.Send("OneSpacePcStartMirror", "StartMirror_131");
        }

        private void StartConnByPhone()
        {
           
            // The command returns at once. The pool thread then waits inside Dispatcher.Invoke
            // while the modal ConnectionWindow runs on the UI thread, and is released when the
            // dialog closes.
            Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ConnectionWindow a = new ConnectionWindow();
                    a.ShowDialog();
                });
            });
        }


        //开关
        private void SetAudioState(int flag)
        {
            LoadDll.GetInstance().HeyCast_Mulit_SetButton(flag);
        }
        //开关
        private void SetSupportSpeaker(int flag)
        {
            // Both player callbacks are registered before the device switch is changed.
            LoadDll.GetInstance().RegistInitPlayerCallback();
            LoadDll.GetInstance().RegistClosePlayerCallback();
            LoadDll.GetInstance().CS_API_SetDeviceSwitch(flag);
        }

        private void SetSpeakerState(int flag)
        {
            LoadDll.GetInstance().CS_API_SetPlayerSwitch(flag);
        }

        private void SetSupportMicPhone(int flag)
        {
            LoadDll.GetInstance().CS_API_SetPhoneDeviceSwitch(flag);
        }

        private void SetMicPhoneState(int flag)
        {
            LoadDll.GetInstance().CS_API_SetMicPhoneSwitch(flag);
            // The same flag is sent both to the microphone switch and to HeyCast_Mulit_SetButton,
            // which SetAudioState also calls.
            LoadDll.GetInstance().HeyCast_Mulit_SetButton(flag);
        }

        private void AudioTransfer(string command)
        {
            // A null or empty command is ignored, so no message is built or sent.
            if (string.IsNullOrEmpty(command))
                return;
            // Building, serializing and sending run on a pool thread, so the UI thread does not
            // wait for the send.
            Task.Run(() =>
            {
                CmdDevData cmdDevData = new CmdDevData();
                // The command goes out as cmd_type with an empty body, wrapped in a "cmd" message
                // from role "pc" in category "synergy".
                cmdDevData.cmd_body = "";
                cmdDevData.cmd_type = command;
                CmdDataJson cmdJson = new CmdDataJson();
                cmdJson.msg_type = "cmd";
                cmdJson.msg_body = cmdDevData;
                cmdJson.src_role = "pc";
                cmdJson.category = "synergy";
                cmdJson.timestamp = LANBETECMethod.GetTimeStamp();
                string msgData = JsonHelper.SerializeObject(cmdJson);
                // The length passed is msgData.Length, the string's count of UTF-16 characters.
                LoadDll.GetInstance().WebSocketSendMessage(msgData, msgData.Length, 1);
            });
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Plain text/value pair with auto-properties only.
    /// </summary>
    public class LanugageC
    {
        public string LText
        {
            get;
            set;
        }

        public string LValue
        {
            get;
            set;
        }
    }
}
