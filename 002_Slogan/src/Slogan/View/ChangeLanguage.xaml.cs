/*
 * Implements a test panel window whose buttons each trigger one action: switching the UI language
 * and reloading its resource dictionaries, opening modal pop-ups, broadcasting MvvmLight Messenger
 * messages (some under tokens that select which recipients get them), and calling native
 * connectivity, audio and file functions through the LoadDll singleton. Most handlers are
 * independent of each other. Shared state lives in ConstDefine static fields, the bound view
 * model's device list, the lazily created AAC decoder field and the list of portrait sub-windows.
 * The language switch first finds and notifies a separate transfer window over WM_COPYDATA and
 * only then replaces the application resources. Several handlers wait synchronously on task
 * results or sleep on the calling thread.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.DLL.faad;
using Slogan.Dll;
using Slogan.CommManager;
using Slogan.Entity;
using Slogan.Entity.ConMessage;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Entity.OS13Message;
using Slogan.Model.Notice;
using Slogan.View.MaskWindows;
using Slogan.View.NewViewControl;
using Slogan.View.View_OS13._1;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using SetUp.Editor;
using SetUp.Windows;
using static Slogan.CommManager.LoadDll;
using Point = System.Windows.Point;
using Task = System.Threading.Tasks.Task;

namespace Slogan.View
{
    /// <summary>
    /// ChangeLanguage.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeLanguage : GlobalBaseWindow
    {
        /// <summary>
        /// Logger shared by all instances of this window; the only call in this class is in
        /// Button_Click_SetScore, when the socket score is set by hand.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ChangeLanguage));
        /// <summary>
        /// View model that becomes the DataContext in the constructor; Btn_GetAudioDevs clears and
        /// refills its AudioDevList.
        /// </summary>
        private ChangeLanguageViewModel viewModel = new ChangeLanguageViewModel();
        /// <summary>
        /// Decoder used by TestAAC: null until the first frame of a run is read, then reused for
        /// every later frame, and set back to null when the run ends so the next run builds one
        /// from fresh header values.
        /// </summary>
        private AAC aac = null;
        /// <summary>
        /// InitializeComponent must run first because InitView writes to named controls it creates;
        /// the DataContext is assigned last, after the language list is in place.
        /// </summary>
        public ChangeLanguage()
        {
            InitializeComponent();
            InitView();
            this.DataContext = viewModel;
        }
        /// <summary>
        /// Fills the language picker with a fixed set of entries and shows the current UI language
        /// code in the header label.
        /// </summary>
        private void InitView()
        {
            // The code is formatted as uppercase hexadecimal with no prefix, so a value of 2052
            // shows as 804, followed by the current language in parentheses; Button_Click rebuilds
            // the same text after a switch.
            LanguageCodde.Content = SystemInfoes.GetUserDefaultUILanguageCode().ToString("X") + "(" + SystemInfoes.GetCurrentLanguage() + ")";
            // Each entry pairs display text (LText) with the key that Button_Click stores as the
            // language name (LValue); two entries use word keys while the rest use culture tags,
            // and only the SimplifiedChinese key gets its own picture set.
            List<LanugageC> Languagelist = new List<LanugageC>();
            Languagelist.Add(new LanugageC { LText = "中文（中国）/0x0804 ,zh-CN", LValue = "SimplifiedChinese" });
            Languagelist.Add(new LanugageC { LText = "英语（美国）/0x0409 ,en-US", LValue = "English" });
            Languagelist.Add(new LanugageC { LText = "英语（英国）/0x0809 ,en-GB", LValue = "en-GB" });
            Languagelist.Add(new LanugageC { LText = "中文（台湾）/0x0404 ,zh-TW", LValue = "zh-TW" });
            Languagelist.Add(new LanugageC { LText = "印地语 (印度）/0x0439 ,hi-IN", LValue = "hi-IN" });
            Languagelist.Add(new LanugageC { LText = "印尼语（印度尼西亚）/0x0421 ,id-ID", LValue = "id-ID" });
            Languagelist.Add(new LanugageC { LText = "泰语（泰国）/0x041E ,th-TH", LValue = "th-TH" });
            Languagelist.Add(new LanugageC { LText = "马来语（马来西亚）/0x043E ,ms-MY", LValue = "ms-MY" });
            Languagelist.Add(new LanugageC { LText = "菲律宾语（菲律宾）/0x0464 ,fil-PH", LValue = "fil-PH" });
            Languagelist.Add(new LanugageC { LText = "越南语（越南）/0x042A ,vi-VN", LValue = "vi-VN" });
            Languagelist.Add(new LanugageC { LText = "中文（香港）/0x0C04 ,zh-HK", LValue = "zh-HK" });
            LanguageList.ItemsSource = Languagelist;
        }
        /// <summary>
        /// Win32 lookup of a top-level window by exact title; passing null as the class name
        /// matches any class, and IntPtr.Zero is returned when nothing matches.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        static extern IntPtr FindWindow(string lpWindowClass, string lpWindowName);
        /// <summary>
        /// Win32 SendMessage is synchronous: it returns only after the target window's procedure
        /// has handled the message, so this click handler waits for the other window.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern bool SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref CommManager.COPYDATASTRUCT lParam);
        /// <summary>
        /// Switches the application language in a fixed order: locate the transfer window, store
        /// the chosen language, notify that window, swap the merged resource dictionaries, then
        /// broadcast NotifyLanguageChangedMessage.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The lookup runs before the language name changes, so the localized title is resolved
            // in the language the transfer window is still showing; the title is padded with one
            // space on each side to match exactly.
            IntPtr TransForm = FindWindow(null, " " + LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_SEND") + " ");
            if (TransForm == IntPtr.Zero)
            {
                // Fallback to a fixed literal title when the localized title finds no window.
                TransForm = FindWindow(null, "正在发送");
            }
            ResourceDictionary changeLanguage;
            try
            {
                // With no selection the cast yields null and reading LValue throws; the empty
                // catch swallows it, so the stored language stays as it was while the label
                // refresh, the notification and the resource reload below still run.
                var cc = (LanguageList.SelectedItem as LanugageC).LValue;
                SystemInfoes.CurrentLanguageName = cc;
                // Picture resources come in two sets: SimplifiedChinese keeps its own, and every
                // other key, such as en-GB or th-TH, maps to English.
                if (cc != "SimplifiedChinese")
                {
                    SystemInfoes.CurrentLanguageNameForPic = "English";
                }
                else
                {
                    SystemInfoes.CurrentLanguageNameForPic = cc;
                }


                // Cleared only after the new language name has been stored, inside the same try
                // block, so a failed selection leaves it untouched.
                LanguageMethod.CurrentLanPath = "";
            }
            catch
            {

            }
            // Rebuilds the header label in the same format InitView uses.
            LanguageCodde.Content = SystemInfoes.GetUserDefaultUILanguageCode().ToString("X") + "(" + SystemInfoes.GetCurrentLanguage() + ")";
            // The transfer window is notified only when one of the two title lookups found it;
            // otherwise only this process is switched.
            if (TransForm != IntPtr.Zero)
            {
                CommManager.MessageArgs msgArgs = new CommManager.MessageArgs();
                msgArgs.arg1 = "E003";
                msgArgs.arg2 = "";
                msgArgs.arg3 = SystemInfoes.CurrentLanguageName;
                // The arguments are sent as XML text produced by XmlHelper, with arg1 holding a
                // fixed code and the new language name in arg3.
                string str = XmlHelper.Serialize<CommManager.MessageArgs>(msgArgs);

                CommManager.COPYDATASTRUCT cds;
                // dwData tags the payload with a fixed identifier; cbData is the byte count of the
                // string in the system default code page plus one, so a string of 120 bytes gives
                // 121.
                cds.dwData = (IntPtr)100;
                byte[] b = System.Text.Encoding.Default.GetBytes(str);
                cds.cbData = b.Length + 1;
                cds.lpdata = str;
                // Message 0x004A is WM_COPYDATA, the Win32 message that carries a COPYDATASTRUCT
                // to a window in another process.
                SendMessage(TransForm, 0x004A, IntPtr.Zero, ref cds);
            }

            // Clear removes every merged dictionary at application level, not only the two
            // reloaded below, so anything else merged there is dropped as well.
            Application.Current.Resources.MergedDictionaries.Clear();
            // The font dictionary is chosen by GetCurrentLanguageForPic, for example
            // Static/Skins/FontDefine/English.xaml, as a URI relative to the executing assembly's
            // component resources.
            changeLanguage = Application.LoadComponent(new Uri("/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Static/Skins/FontDefine/" + SystemInfoes.GetCurrentLanguageForPic() + ".xaml", UriKind.Relative)) as ResourceDictionary;
            Application.Current.Resources.MergedDictionaries.Add(changeLanguage);
            //换肤
            changeLanguage = Application.LoadComponent(new Uri("/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Static/Skins/MainSkin.xaml", UriKind.Relative)) as ResourceDictionary;
            // Added after the font dictionary, the main skin takes precedence for any key both
            // define, because WPF searches later merged dictionaries first.
            Application.Current.Resources.MergedDictionaries.Add(changeLanguage);

            // Sent last, so recipients that reread resources or language text see the new
            // dictionaries and the new language name.
            Messenger.Default.Send(new NotifyLanguageChangedMessage());
        }

        /// <summary>
        /// Button_Click_1 and Button_Click_2 send the show and hide halves of the safe mask as
        /// parameterless messages; what happens depends entirely on the registered recipients.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
           
            Messenger.Default.Send(new ShowSafeMaskMessage());
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new HideSafeMaskMessage());
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from this tip dialog call is ignored, so the pop-up below still
                // opens.
                ConstDefine.CaseWindow.ShowMessage2TipDialog();
            }
            catch
            {

            }

            // PopUpWindow takes localized title, message and button text; Topmost keeps it above
            // other windows and ShowDialog blocks this handler until it closes.
            PopUpWindow popUpWindow = new PopUpWindow(LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP"), LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_PCERROR"), LANBETECMethod.GetLanguageText("NewCloseWindow_05"), null, Visibility.Collapsed, false);
            popUpWindow.Topmost = true;
            popUpWindow.ShowDialog();
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            PopUpTipWindow popUpTipWindow = new PopUpTipWindow();
            // Fixed test values: an app name and a count of one file; the dialog result is not
            // used afterwards.
            popUpTipWindow.AppName = "默认";
            popUpTipWindow.FileNumber = 1;
            var result = popUpTipWindow.ShowDialog();
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            PopUpWindow popUpWindow = new PopUpWindow(LANBETECMethod.GetLanguageText("BLE_ERROR_TIP"), LANBETECMethod.GetLanguageText("BLE_ERROR_TEXT01"), LANBETECMethod.GetLanguageText("BLE_ERROR_TEXT02"), null, Visibility.Collapsed, false);
            popUpWindow.Topmost = true;
            bool result = (bool)popUpWindow.ShowDialog();
        }

        /// <summary>
        /// From here most handlers send a single message type to whatever recipients are registered
        /// for it, without any token.
        /// </summary>
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new RestartWifiMessage());
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GuideWinMessage());
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowErrorWinMessage());
        }

        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            string TitleStr = LANBETECMethod.GetLanguageText("SAVE_FAILED_TITLE");
            string MsgStr = LANBETECMethod.GetLanguageText("SAVE_FAILED_COMMENT");
            string BtnStr = LANBETECMethod.GetLanguageText("SAVE_FAILED_BUT");
            // Shows two modal save-failure pop-ups in sequence; the second opens only after the
            // first closes, and only the message key differs, COMMENT first and CONTENT second.
            PopUpWindow popUpWindow = new PopUpWindow(TitleStr, MsgStr, BtnStr, null, Visibility.Collapsed, true);
            popUpWindow.Topmost = true;
            popUpWindow.ShowDialog();
            TitleStr = LANBETECMethod.GetLanguageText("SAVE_FAILED_TITLE");
            MsgStr = LANBETECMethod.GetLanguageText("SAVE_FAILED_CONTENT");
            BtnStr = LANBETECMethod.GetLanguageText("SAVE_FAILED_BUT");
            popUpWindow = new PopUpWindow(TitleStr, MsgStr, BtnStr, null, Visibility.Collapsed, true);
            popUpWindow.Topmost = true;
            popUpWindow.ShowDialog();
        }

        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            string TitleStr = LANBETECMethod.GetLanguageText("OPEN_FAILED_TITLE");
            string MsgStr = LANBETECMethod.GetLanguageText("OPEN_FAILED_COMMENT");
            string BtnStr = LANBETECMethod.GetLanguageText("OPEN_FAILED_BUT");
            // Same two-step pattern as Button_Click_9, with the open-failure keys.
            PopUpWindow popUpWindow = new PopUpWindow(TitleStr, MsgStr, BtnStr, null, Visibility.Collapsed, true);
            popUpWindow.Topmost = true;
            popUpWindow.ShowDialog();

            TitleStr = LANBETECMethod.GetLanguageText("OPEN_FAILED_TITLE");
            MsgStr = LANBETECMethod.GetLanguageText("OPEN_FAILED_CONTENT");
            BtnStr = LANBETECMethod.GetLanguageText("OPEN_FAILED_BUT");
            popUpWindow = new PopUpWindow(TitleStr, MsgStr, BtnStr, null, Visibility.Collapsed, true);
            popUpWindow.Topmost = true;
            popUpWindow.ShowDialog();
        }

        private void Button_Click_11(object sender, RoutedEventArgs e)
        {
            string TitleStr = LANBETECMethod.GetLanguageText("COPY_FAILED_TITLE");
            string MsgStr = LANBETECMethod.GetLanguageText("COPY_FAILED_COMMENT");
            string BtnStr = LANBETECMethod.GetLanguageText("COPY_FAILED_BUT");
            // Same two-step pattern as Button_Click_9, with the copy-failure keys.
            PopUpWindow popUpWindow = new PopUpWindow(TitleStr, MsgStr, BtnStr, null, Visibility.Collapsed, true);
            popUpWindow.Topmost = true;
            popUpWindow.ShowDialog();

            TitleStr = LANBETECMethod.GetLanguageText("COPY_FAILED_TITLE");
            MsgStr = LANBETECMethod.GetLanguageText("COPY_FAILED_CONTENT");
            BtnStr = LANBETECMethod.GetLanguageText("COPY_FAILED_BUT");
            popUpWindow = new PopUpWindow(TitleStr, MsgStr, BtnStr, null, Visibility.Collapsed, true);
            popUpWindow.Topmost = true;
            popUpWindow.ShowDialog();
        }

        private void Button_Click_12(object sender, RoutedEventArgs e)
        {
            // Asks about the backup first; its result is read into dialogResult, and the
            // save-failure content pop-up opens after it closes whatever the answer.
            PopUpWindow popUpWindow = new PopUpWindow(LANBETECMethod.GetLanguageText("SAVE_FILE_FAILED_BACKUP"),
                                LANBETECMethod.GetLanguageText("AUTO_FILE_BACKUP"),
                                LANBETECMethod.GetLanguageText("SHOW_BACKUP_FILE"), null, Visibility.Collapsed, false);
            popUpWindow.Topmost = true;
            bool dialogResult = (bool)popUpWindow.ShowDialog();

            string TitleStr = LANBETECMethod.GetLanguageText("SAVE_FAILED_TITLE");
            string MsgStr = LANBETECMethod.GetLanguageText("SAVE_FAILED_CONTENT");
            string BtnStr = LANBETECMethod.GetLanguageText("SAVE_FAILED_BUT");
            PopUpWindow popUpWindow2 = new PopUpWindow(TitleStr, MsgStr, BtnStr, null, Visibility.Collapsed, true);
            popUpWindow2.Topmost = true;
            popUpWindow2.ShowDialog();
        }

        private void Button_Click_13(object sender, RoutedEventArgs e)
        {
            // Right-aligned pop-up variant that takes separate cancel and confirm texts and shows
            // the extra element with Visibility.Visible.
            PopUpWindowRight popUpWindow = new PopUpWindowRight(LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP"), LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_CONTENT"),
                                                    LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_CANAL"),
                                                    LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_OK"),
                                                     Visibility.Visible, true);
            popUpWindow.Topmost = true;
            bool dialogResult = (bool)popUpWindow.ShowDialog();
        }

        private void Button_Click_14(object sender, RoutedEventArgs e)
        {
            // ShowQuestionCheck is reused for four cases, told apart only by the ErrorInfo value
            // set here and in the next three handlers.
            Messenger.Default.Send(new ShowQuestionCheck() { ErrorInfo = ErrorInfoEnum.FILE_TRANS_RECV });
        }

        private void Button_Click_15(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowQuestionCheck() { ErrorInfo = ErrorInfoEnum.FILE_TRANS_SEND });
        }

        private void Button_Click_16(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowQuestionCheck() { ErrorInfo = ErrorInfoEnum.FILE_TRANS_DISK_PERMISSION });
        }

        private void Button_Click_17(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowQuestionCheck() { ErrorInfo = ErrorInfoEnum.OSTALKCLOSEP2P });
        }

        private void Button_Click_18(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_19(object sender, RoutedEventArgs e)
        {
            // Toast text is looked up by key when the message is sent, so it follows whatever
            // language is current at that moment.
            Messenger.Default.Send(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0034") });
        }

        private void Button_Click_20(object sender, RoutedEventArgs e)
        {
            // Button_Click_20 and 21 form a show/close pair for the casting mask, and 22 and 23
            // the same for the safe screen mask.
            Messenger.Default.Send(new ShowCastingMaskMessage());
        }

        private void Button_Click_21(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new CloseCastingMaskMessage());
        }

        private void Button_Click_22(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowSafeScreenMaskWindowMessage());
        }

        private void Button_Click_23(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new CloseSafeScreenMaskWindowMessage());
        }

        private void Button_Click_24(object sender, RoutedEventArgs e)
        {
            // Test payload with a fixed file name and title.
            Messenger.Default.Send(new NewFiletransMessage() { Filenames = "测试" ,Tile= "测试标题" });
        }

        private void Button_Click_25(object sender, RoutedEventArgs e)
        {
            NewCloseWindow dlg = new NewCloseWindow();
            dlg.Topmost = true;
            // Setting Owner ties the dialog to this window, so WPF minimizes it with this window
            // and closes it when this window closes.
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void Button_Click_26(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0017") });
        }

        private void Button_Click_27(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowToastMessage() { ContentStr = "提示文字一行剧中，多行后靠左对齐处理，测试提示！" });
        }

        private void Button_Click_28(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new BlenotSupportMessage());
        }

        private void Button_Click_29(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0037") });
        }

        private void Button_Click_30(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowToastMessage() { ContentStr = LANBETECMethod.GetLanguageText("NEWSTRING_0038") });
        }

        private void heycastErrorButton_Click(object sender, RoutedEventArgs e)
        {
            // Two messages go out in order: the sub-window request first, then the error mask.
            Messenger.Default.Send(new MinCloseSubWindow());
            Messenger.Default.Send(new ShowHeycastErrorMaskMessage());
        }

        private void Btn_UsedLagTest_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowDisplayLagMsg());
        }

        private void Button_Click_31(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new QRCodeLoadFailMessage());
        }

        private void Btn_WifiVersionTooLow(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new WifiDriverVertionTooLowMessage()
            {
                IsShowMsgDirectly = true,
            });
        }

        private void Btn_ShowWelcomeWin(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowWelcomMessage()
            {
                IsShowMsgDirectly = true,
            });
        }

        private void Btn_OsNotOk(object sender, RoutedEventArgs e)
        {
            // The same message type serves the OS case (MsgId 1) and the Wi-Fi device case (MsgId
            // 2, next handler).
            Messenger.Default.Send(new CheckDeviceInfoMessaage() { MsgId = 1});
        }

        private void Btn_WifiDeviceNotSupport(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new CheckDeviceInfoMessaage() { MsgId = 2 });
        }

        private void Btn_WifiDeviceRestartFailed(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new RestartComputerMessage());
        }

        private void Btn_SendInfoToPhone(object sender, RoutedEventArgs e)
        {
            // Passes a fixed text to the native wrapper through the LoadDll singleton.
            CommManager.LoadDll.GetInstance().SendPCInfo("Send PC info to phone");
        }

        private void Btn_CertificateVerificationFailed(object sender, RoutedEventArgs e)
        {
            // AppExceptionMessage codes 1, 2 and 3 (the last in btnOafNewException) select which
            // exception case is shown.
            Messenger.Default.Send(new AppExceptionMessage(1));
        }

        private void Btn_OtherCrashException(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new AppExceptionMessage(2));
        }

        private void Btn_PoorNetwork(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new PoorNetworkMessage());
        }

        private void btnMultiCast_Click(object sender, RoutedEventArgs e)
        {
            PopUpTipWindowMultiCast popUpTip=new PopUpTipWindowMultiCast();
            popUpTip.ShowDialog();
        }

        private void Btn_CutBoardSet(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new CutboardMessage());
        }


        private void Btn_Old(object sender, RoutedEventArgs e)
        {
            // Reuses the file-transfer tooltip key as the title and the Wi-Fi direct button text
            // for the button.
            PopUpWindow popUpWindow = new PopUpWindow(LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP"), LANBETECMethod.GetLanguageText("WIFI_DRIVER_OLDER_TIP"), LANBETECMethod.GetLanguageText("WIFI_DIRECT_ERROR_BUT_TEXT"), null, Visibility.Collapsed, false);
            popUpWindow.Topmost = true;
            popUpWindow.ShowDialog();
        }

        private void Btn_PopPhone(object sender, RoutedEventArgs e)
        {
            ///弹出手机界面
            var call = new PhoneCallMessage()
            {
                number = "13800000000",
                state = PhoneState.RINGING,
                contact = LANBETECMethod.GetLanguageText("Message_PhoneUnKnow")
            };
            Messenger.Default.Send(call);
        }

        private void Btn_GetAudioDevs(object sender, RoutedEventArgs e)
        {
            // Refills the device list from the native enumeration while the UI thread waits on the
            // task; on a null or empty result the list stays empty and the combo selection is left
            // alone.
            viewModel.AudioDevList.Clear();
            var task1 = CommManager.LoadDll.GetInstance().HeyCast_Mulit_EnumDevice(0);
            task1.Wait();
            var devList = task1.Result;
            if (devList != null && devList.Count > 0)
            {
                foreach (var dev in devList)
                {
                    viewModel.AudioDevList.Add(dev);
                }

                // Selects the first device only once at least one was added.
                cmb_DevList.SelectedIndex = 0;
            }
        }

        private void Btn_SetAudioDevs(object sender, RoutedEventArgs e)
        {
            int inputIndex = cmb_DevList.SelectedIndex;
            // The native side receives the combo index plus one, so index 0 sends 1 and no
            // selection (-1) sends 0.
            inputIndex += 1;
            CommManager.LoadDll.GetInstance().SetAudioInputDeviceId(inputIndex);
        }

        private void Btn_RegistRevAudioDataCallBack(object sender, RoutedEventArgs e)
        {
            // Registers the native callback for PC PCM data; nothing in this class unregisters it.
            CommManager.LoadDll.GetInstance().RegistGetPcPcmInfoData();
        }

        private void Btn_PhoneInCall(object sender, RoutedEventArgs e)
        {
            // Incoming-call test message with no active call and audio on pc, using a header image
            // loaded from a relative URI.
            PhoneCallMessageV2 call = new PhoneCallMessageV2()
            {
                have_active_call = false,
                audio_device = "pc",
                callerDisplayName = "张小欧",
                number = "13888889999",
                location = "广东深圳 移动",
                callState = PhoneCallState.RINGING,
                markInfo = "房产中介",
                slotId = "0",
                PhotoImage = new BitmapImage(new Uri("../../Static/res/images/PhoneCall/PhoneHeader.png", UriKind.Relative))
            };
            Messenger.Default.Send(call);
        }

        private void Btn_PhoneInCall_have_active_call(object sender, RoutedEventArgs e)
        {
            // Same as Btn_PhoneInCall but with an active call, and the audio device follows the
            // clock: an even current second gives pc, an odd one gives phone.
            PhoneCallMessageV2 call = new PhoneCallMessageV2()
            {
                have_active_call = true,
                audio_device = DateTime.Now.Second % 2 == 0 ? "pc" : "phone",
                callerDisplayName = "张小欧",
                number = "13888888888",
                location = "广东深圳 移动",
                callState = PhoneCallState.RINGING,
                markInfo = "房产中介",
                slotId = "0",
                PhotoImage = new BitmapImage(new Uri("../../Static/res/images/PhoneCall/PhoneHeader.png", UriKind.Relative))
            };
            Messenger.Default.Send(call);
        }

        private void Btn_ShowPhoneCallPrivacy(object sender, RoutedEventArgs e)
        {
            // Sent under the ShowPhoneCallPrivacy token, so only recipients registered with that
            // exact token receive it.
            Messenger.Default.Send(new ShowPrivacyWinMsg(MaskType.PhoneCallPrivacy, 1, 0), token: "ShowPhoneCallPrivacy");
        }

        private void Btn_PhoneInCalling(object sender, RoutedEventArgs e)
        {
            PhoneCallMessageV2 call = new PhoneCallMessageV2()
            {
                callerDisplayName = "张小欧",
                number = "13888889999",
                location = "广东深圳 移动",
                callState = PhoneCallState.RINGING,
                markInfo = "房产中介",
                slotId = "0",
                PhotoImage = new BitmapImage(new Uri("../../Static/res/images/PhoneCall/PhoneHeader.png", UriKind.Relative))
            };
            // The PhoneCallingMessage below carries no call data, so the call is stored in this
            // static field first; the assignment must precede the send for a recipient reading the
            // field to see this call.
            Slogan.Entity.Message.PhoneInfoMessages.phoneCallingV2 = call;
            Messenger.Default.Send(new PhoneCallingMessage(), token: "OpenWindow");
        }

        private void Btn_PhoneInCallErrMsg(object sender, RoutedEventArgs e)
        {
            // Returns without doing anything when no error key is selected.
            if (cmb_ErrInfoList.SelectedValue == null) return;

            // The selected value is used as a language key, so the error text follows the current
            // language.
            var ErrKey = cmb_ErrInfoList.SelectedValue.ToString();
            var ErrMsg = new PhoneCallErrMsg()
            {
                CallerDisplayName = "张小欧",
                Number = "13888889999",
                ErrorMessage = LANBETECMethod.GetLanguageText(ErrKey),
                IKnowText = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0013"),
                CallState = PhoneState.RINGING,
                SlotId = "1",
                PhotoImage = new BitmapImage(new Uri("../../Static/res/images/PhoneCall/PhoneHeader.png", UriKind.Relative))
            };
            Messenger.Default.Send(ErrMsg);
        }

        private void Btn_UsePhone(object sender, RoutedEventArgs e)
        {
            // Each calling-mode handler sets ConstDefine.PhoneCallingType before sending
            // UpdateWindow so the recipient reads the new value: 0 here, 1 for PC, 2 for earphone,
            // 3 for pad and 4 for car.
            ConstDefine.PhoneCallingType = 0;
            Messenger.Default.Send(new PhoneCallingMessage(), token: "UpdateWindow");
        }

        private void Btn_UsePC(object sender, RoutedEventArgs e)
        {
            ConstDefine.PhoneCallingType = 1;
            Messenger.Default.Send(new PhoneCallingMessage(), token: "UpdateWindow");
        }

        private void Btn_MultiPartyCall(object sender, RoutedEventArgs e)
        {
        }

        private void Btn_EarPhone(object sender, RoutedEventArgs e)
        {
            ConstDefine.PhoneCallingType = 2;
            Messenger.Default.Send(new PhoneCallingMessage(), token: "UpdateWindow");
        }

        private void Btn_ShowWelcomePage(object sender, RoutedEventArgs e)
        {
            var window = new WelcomePage();
            // Show, then Normal state, then Activate brings the new window up unminimized and in
            // front.
            window.Show();
            window.WindowState = WindowState.Normal;
            window.Activate();
        }
        private void Button_Click_32(object sender, RoutedEventArgs e)
        {
            TestAAC();
        }
        /// <summary>
        /// Reads an AAC stream from a fixed local file frame by frame and plays each decoded frame
        /// through an AudioPlayer constructed with 16000. Each pass reads a 7-byte frame header,
        /// takes the frame length, channel count and rate from it, then reads the rest of the
        /// frame.
        /// </summary>
        public void TestAAC()
        {
            AudioPlayer pl = new AudioPlayer((UInt32)16000);
            using (var fs = new FileStream(@"D:\11512747.pcm", FileMode.Open))
            {
                int sumlen = 0;
                while (fs.Position < fs.Length)
                {

                    byte[] h = new byte[7];
                    fs.Read(h, 0, 7);
                    int posBEGIN = AAC.FindFirstFrameHeadPos(h, 0, 7);
                    // The frame length includes the 7 header bytes, so the payload read next is
                    // framelen - 7 bytes, e.g. a length of 200 reads 193 more.
                    int framelen = AAC.GetAACFramelength(h, 0);
                    int channel = AAC.GetAACFrameChannel(h, 0);
                    int rate = AAC.GetAACFrameRate(h, 0);
                    byte[] buff = new byte[framelen - 7];
                    fs.Read(buff, 0, framelen - 7);
                    // Built once from the first frame's rate and channel count; later frames reuse
                    // it even if their headers differ.
                    if (aac == null)
                        aac = new AAC(Convert.ToUInt32(rate), Convert.ToByte(channel));
                    // Frames of 9 bytes or fewer are read past but not decoded or played.
                    if (framelen > 9)
                    {
                        // Header and payload are joined back into one framelen-byte buffer, header
                        // at offset 0 and payload from offset 7, because Decode is given the whole
                        // frame.
                        byte[] all = new byte[framelen];
                        Array.Copy(buff, 0, all, 7, framelen - 7);
                        Array.Copy(h, 0, all, 0, 7);
                        var decode = aac.Decode(all, 0, framelen - 0);
                        pl.Play(decode);
                    }
                    sumlen += framelen;
                }
                // The decoder is released after the last frame, and the using block then closes
                // the file stream.
                aac.UnInit();
                aac = null;
            }
        }
        
        private void receiveFile_Click(object sender, RoutedEventArgs e)
        {
            // Opens a new non-modal receiver window on every click.
            new OShareReceiverWindow().Show();
        }

        private void btn_Toast_Click(object sender, RoutedEventArgs e)
        {
            string remindNeedMoreStorageMsg = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0105");
            Messenger.Default.Send(new ToastToNewHomeWindowMessage(remindNeedMoreStorageMsg, true));
        }

        private void btn_Connected_Click(object sender, RoutedEventArgs e)
        {
            // The notice goes out under the ShowNoticeMsg token first, then the untokened
            // ConnectSuccessMessage.
            Messenger.Default.Send(new ShowNoticeMsg("DevConnected"), token: "ShowNoticeMsg");
            Messenger.Default.Send(new ConnectSuccessMessage());
        }

        private void Btn_DfmInit(object sender, RoutedEventArgs e)
        {
            //获取临时文件目录
            string tempPath = Environment.GetEnvironmentVariable("TEMP");
            // The folder is TEMP plus \DFMFile; if TEMP is unset, GetEnvironmentVariable returns
            // null and the concatenation yields just \DFMFile on the current drive.
            string DfmFile = tempPath + "\\DFMFile";
            if (!Directory.Exists(DfmFile))
            {
                Directory.CreateDirectory(DfmFile);
            }
            var task2 = CommManager.LoadDll.GetInstance().HeyCast_Mulit_InitDfm(DfmFile);
            task2.Wait();
            var ret = task2.Result;

            // The callback registration runs only after the init task has finished, since
            // task2.Wait blocks until then; its result is read but not checked.
            CommManager.LoadDll.GetInstance().HeyCast_Mulit_RegisterCallback();


        }

        private void Button_Click_33(object sender, RoutedEventArgs e)
        {
            // Shares the trimmed path from the text box; the callback shows the path it receives
            // in a message box, and the handler waits for the task to finish.
            var task3 = CommManager.LoadDll.GetInstance().HeyCast_Mulit_SetFileShared(
                FilePath.Text.Trim(),
                (path) =>
                {
                    MessageBox.Show(path);
                });
            task3.Wait();
            var retMsg = task3.Result;
        }

        private void Btn_ONet_StartAdvertise(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts advertising on a thread-pool thread with the host name, ConstDefine
                // domain and sso id plus fixed numeric and switch arguments; the return value is
                // not read.
                Task.Run(() => {
                    var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_StartAdvertise(
                        0,
                        1,
                        Commonlib.SystemInfoes.GetHostName(),
                        ConstDefine.domain,
                        ConstDefine.ssoId,
                        1800,
                        true,
                        OnetSenselessSwitch.ON);
                });
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_StartPair(object sender, RoutedEventArgs e)
        {

            try
            {
                // The ONet handlers from here pass fixed test arguments, ignore the returned value
                // and swallow any exception in an empty catch.
                var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_StartPair(
                    0,
                    1
                    );
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_StartChannelConnect(object sender, RoutedEventArgs e)
        {

            try
            {
                var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_StartChannelConnect(
                    0,
                    1);
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_StartProtocolConnect(object sender, RoutedEventArgs e)
        {
            try
            {
                var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_StartProtocolConnect(
                    0,
                    1
                    );
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_SendData(object sender, RoutedEventArgs e)
        {
            try
            {
                var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_SendData(
                    0,
                    "ABC",
                    IntPtr.Zero);
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_SendDataByParameter(object sender, RoutedEventArgs e)
        {
            try
            {
                var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_SendDataByParameter(
                    0,
                    0,
                    0,
                    "ABC",
                    IntPtr.Zero);
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_RegisterApp(object sender, RoutedEventArgs e)
        {
            try
            {
                var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_RegisterApp(
                    Commonlib.SystemInfoes.GetHostName(),
                    0,
                    0);
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_UnregisterApp(object sender, RoutedEventArgs e)
        {
            try
            {
                var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_UnregisterApp("ABC");
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_CreatePublisher(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each publisher and subscriber handler first reports the call as a string message
                // under the ShowONetMsg token, then calls the native function with
                // ConstDefine.AppId and the whole text box content as the topic.
                Messenger.Default.Send(string.Format(
                    "CS_API_ONet_CreatePublisher:【appid -> {0}】【topic -> {1}】",
                    ConstDefine.AppId,
                    tb_TopicPC.Text), "ShowONetMsg");
                var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_CreatePublisher(
                    ConstDefine.AppId,
                    tb_TopicPC.Text);
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_RemovePublisher(object sender, RoutedEventArgs e)
        {

            try
            {
                Messenger.Default.Send(string.Format(
                    "CS_API_ONet_RemovePublisher:【appid -> {0}】【topic -> {1}】",
                    ConstDefine.AppId,
                    tb_TopicPC.Text), "ShowONetMsg");

                var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_RemovePublisher(
                    ConstDefine.AppId,
                    tb_TopicPC.Text);
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_CreateSubscribe(object sender, RoutedEventArgs e)
        {
            //订阅
            try
            {
                // Subscribing and unsubscribing use tb_TopicPhone, while the publisher handlers
                // use tb_TopicPC.
                Messenger.Default.Send(string.Format(
                    "CS_API_ONet_CreateSubscribe:【appid -> {0}】【topic -> {1}】",
                    ConstDefine.AppId,
                    tb_TopicPhone.Text), "ShowONetMsg");
                var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_CreateSubscribe(
                    ConstDefine.AppId,
                    tb_TopicPhone.Text);
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_RemoveSubscribe(object sender, RoutedEventArgs e)
        {
            //退订
            try
            {
                Messenger.Default.Send(string.Format(
                    "CS_API_ONet_RemoveSubscribe:【appid -> {0}】【topic -> {1}】",
                    ConstDefine.AppId,
                    tb_TopicPhone.Text), "ShowONetMsg");
                var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_RemoveSubscribe(
                    ConstDefine.AppId,
                    tb_TopicPhone.Text);
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_StartAccessory(object sender, RoutedEventArgs e)
        {
            try
            {
                var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_StartAccessory(
                    0,
                    0,
                    "ABC");
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_Publish(object sender, RoutedEventArgs e)
        {
            try
            {
                Messenger.Default.Send(string.Format(
                    "OnTopicResult_CreatePublisher:【appid -> {0}】【topic -> {1}】【msg -> {2}】",
                    ConstDefine.AppId,
                    tb_TopicPC.Text,
                    tb_Publish.Text), "ShowONetMsg");
                // The topic box is split as topic,appid with empty parts dropped, so both news,7
                // and ,,news,,7 give topic news and appid 7; a missing second part or a non-number
                // throws and the catch ends the handler with nothing published, though the report
                // line was already sent.
                var arr=tb_TopicPC.Text.Split(new char[] { ','},StringSplitOptions.RemoveEmptyEntries);
                var topic = arr[0];
                var appid = int.Parse(arr[1]);
                var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_Publish(ConstDefine.AppId, 0, topic, appid, tb_Publish.Text);
            }
            catch (Exception)
            {
            }
        }

        private void Btn_ONet_NegoP2p(object sender, RoutedEventArgs e)
        {
            // Switches Wi-Fi on through WifiHelper and then holds the calling thread for 2 seconds
            // before starting screen negotiation.
            WifiHelper.ChangeStatus(true);

            Thread.Sleep(2000);

            var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_startScreenNego(
                0,
                1,
                1);
        }

        private void Btn_GetDeviceID(object sender, RoutedEventArgs e)
        {
            // Queries the device ID; the result is not used.
            var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_GetDeviceID(
                0);
        }

        private void Btn_ONet_PublishFile(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                // Proceeds only when a file is confirmed in the dialog; the topic text is split as
                // in Btn_ONet_Publish, but here the report is sent after parsing, so bad topic
                // text reports nothing.
                if (dlg.ShowDialog() == true)
                {
                    string filename = dlg.FileName;
                    var arr = tb_TopicPC.Text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    var topic = arr[0];
                    var appid = int.Parse(arr[1]);
                    Messenger.Default.Send(string.Format(
                        "OnTopicResult_CreatePublisher:【appid -> {0}】【topic -> {1}】【file -> {2}】",
                        ConstDefine.AppId,
                        tb_TopicPC.Text,
                        dlg.FileName), "ShowONetMsg");
                    var retVal = CommManager.LoadDll.GetInstance().CS_API_ONet_PublishFile(
                        ConstDefine.AppId,
                        0,
                        topic,
                        appid,
                        filename);
                }
            }
            catch (Exception)
            {
            }
        }

        private void Btn_OpenWindow(object sender, RoutedEventArgs e)
        {
            int port;
            string strPort = tb_WebSocketMsg.Text;

            // IsNullOrWhiteSpace already covers null and empty, so blank text returns without any
            // action.
            if (string.IsNullOrEmpty(strPort) || string.IsNullOrWhiteSpace(strPort))
            {
                return;
            }
            port = 0;
            bool success = int.TryParse(strPort, out port);

            // Accepts 0 to 65535, the TCP/UDP port range; non-numeric text or any other value ends
            // the handler.
            if (!success || port < 0 || port > 65535)
            {
                return;
            }
            // The work runs on a thread-pool thread so the one-second wait does not freeze this
            // window.
            Task.Run(() =>
            {
                var portDefine = new PortDefineClass
                {
                    Port = port
                };
                // Sends pc_start_cast with the port as text and this handler's name as the caller
                // tag.
                ConstDefine.SendCommand("pc_start_cast", port.ToString(), "Btn_OpenWindow");

                Thread.Sleep(1000);
                // WPF windows must be created and shown on the dispatcher thread, so the window
                // work is marshalled back with Invoke.
                Dispatcher.Invoke(() =>
                {
                    var sub = new SubPortraitWindow(portDefine, 0);
                    // Positions the sub-window against a reference at left 200 and top 100, using
                    // the new window's own width for both.
                    SetFormLocationAndShow(sub, 200, 100, sub.Width);
                    ConstDefine.CurrentAppInfo = null;
                    // Setting false before reapplying the configured value makes the assignment a
                    // real change even when the configured value is already true.
                    Topmost = false;
                    Topmost = ConfigDataInfoHelper.getAutoTopmost();
                    sub.Focus();
                });
            });
        }
        /// <summary>
        /// Picks the new sub-window's position from a reference span (left, width) and at most the
        /// first recorded window, then appends the new window to
        /// ConstDefine.subPortraitWindowslist. Neighbors are kept 24 units apart, and when no side
        /// fits the window is cascaded 24 right and 24 down from the reference. With two or more
        /// recorded windows no location is set by this method.
        /// </summary>
        private void SetFormLocationAndShow(SubPortraitWindow subWindow, double left, double Top, double width)
        {
            //如果主窗口位置在左侧，那么子窗口往右侧放，如果主窗口位置在右侧，那么子窗口往左放
            //如果子窗口与主窗口的间距超出屏幕显示范围，则缩小子窗口的位置间距，直至可以显示
            double screenWidth = SystemParameters.WorkArea.Size.Width;
            // Example with a 1920-wide work area, left 200 and width 400: 200 + 400 + 400 + 24 =
            // 1024 < 1920, so the window goes at 624; with left 1500 the right test fails and 1500
            // - 424 = 1076 > 0 places it at 1076.
            if (ConstDefine.subPortraitWindowslist.Count == 0)
            {
                if (left + width + width + 24 < screenWidth)
                {
                    subWindow.SetLocation(left + width + 24, Top);
                }
                else if (left - width - 24 > 0)
                {
                    subWindow.SetLocation(left - width - 24, Top);
                }
                else
                    subWindow.SetLocation(left + 24, Top + 24);
            }
            else if (ConstDefine.subPortraitWindowslist.Count == 1)
            {
                // Only the first recorded window is considered, through its Left and Width.
                var window = ConstDefine.subPortraitWindowslist[0];
                double windLeft = 0;

                windLeft = window.Left;
                var windWidth = window.Width;

                // The recorded window starts at or right of the reference and ends past it; first
                // choice is the gap between them if it holds the new window plus two margins, e.g.
                // left 200, width 400, windLeft 1100: 1100 - 200 - 800 - 48 = 52 >= 0, so 624.
                if (left <= windLeft && left + width < windLeft + windWidth)
                {
                    if (windLeft - left - width * 2 - 48 >= 0)
                    {
                        subWindow.SetLocation(left + width + 24, Top);
                    }
                    else if (windLeft + width * 2 + 24 <= screenWidth)
                    {
                        // Otherwise right of the recorded window, using the new window's width for
                        // it as well, e.g. windLeft 1100 gives 1524 when 1100 + 800 + 24 fits the
                        // screen.
                        subWindow.SetLocation(windLeft + width + 24, Top);
                    }
                    else if (left - width - 24 >= 0)
                    {
                        subWindow.SetLocation(left - width - 24, Top);
                    }
                    else
                        subWindow.SetLocation(left + 24, Top + 24);
                }
                else if (left <= windLeft && left + width >= windLeft + windWidth)
                {
                    // The reference spans the whole recorded window, so the checks match the
                    // empty-list case.
                    if (left + width + width + 24 < screenWidth)
                    {
                        subWindow.SetLocation(left + width + 24, Top);
                    }
                    else if (left - width - 24 > 0)
                    {
                        subWindow.SetLocation(left - width - 24, Top);
                    }
                    else
                        subWindow.SetLocation(left + 24, Top + 24);
                }
                else
                {
                    // The recorded window starts left of the reference: right side first, then the
                    // gap between them, then left of the recorded window; e.g. screen 1920,
                    // windLeft 100, left 1100, width 400: the right test fails (1924), 1100 - 100
                    // - 848 = 152 >= 0, so 676.
                    if (left + width + width + 24 < screenWidth)
                    {
                        subWindow.SetLocation(left + width + 24, Top);
                    }
                    else if (left - windLeft - width * 2 - 48 >= 0)
                    {
                        subWindow.SetLocation(left - width - 24, Top);
                    }
                    else if (windLeft - width - 24 >= 0)
                    {
                        subWindow.SetLocation(windLeft - width - 24, Top);
                    }
                    else
                        subWindow.SetLocation(left + 24, Top + 24);
                }


            }
            // Appended on every call, including when no location was set, so each window opened
            // here raises the count seen by the next call.
            ConstDefine.subPortraitWindowslist.Add(subWindow);

        }

        private void btn_LoginFailure_Click(object sender, RoutedEventArgs e)
        {
            // The dialog handlers differ only in the key inside ShowDialogMsg, and all go out
            // under the ShowDialogMsg token.
            Messenger.Default.Send(new ShowDialogMsg("LoginFailture"), token: "ShowDialogMsg");
        }

        private void btn_Logout_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowDialogMsg("Logout"), token: "ShowDialogMsg");
        }

        private void btn_Disconnect_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowDialogMsg("Disconnect_SameAccount"), token: "ShowDialogMsg");
        }

        private void btn_P2PConflictA_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowDialogMsg("P2P_ConflictA"), token: "ShowDialogMsg");
        }

        private void btn_P2PConflictB_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowDialogMsg("P2P_ConflictB"), token: "ShowDialogMsg");
        }

        private void btn_Help_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowDialogMsg("Help"), token: "ShowDialogMsg");
        }

        private void btn_Verification_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A close request for the verification notice goes out first, before the new
                // notice under ShowNoticeMsg, so the close reaches recipients before the
                // replacement arrives.
                Messenger.Default.Send("Notice_Verification", "CloseNoticeMsg");
                MsgCheckCode checkCode = new MsgCheckCode()
                {
                    app_name = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0178"),
                    message_title = "LANBETEC",
                    verification_code = "790956",
                    sms_content = "【LANBETEC】验证码：790956，5分钟内有效，请勿泄露给他人。如非本人操作，请忽略本短信",
                };
                // The verification object travels in NoticeParam; any exception while building or
                // sending is swallowed.
                Messenger.Default.Send(new ShowNoticeMsg("RevCheckCode") { NoticeParam = checkCode }, token: "ShowNoticeMsg");
            }
            catch (Exception ex)
            {

            }
        }

        private void btn_P2PConflictANotice_Click(object sender, RoutedEventArgs e)
        {
            // The P2P_ConflictA and B keys also exist as dialogs; here they go out as notices,
            // chosen by the ShowNoticeMsg token.
            Messenger.Default.Send(new ShowNoticeMsg("P2P_ConflictA"), token: "ShowNoticeMsg");
        }

        private void btn_P2PConflictBNotice_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowNoticeMsg("P2P_ConflictB"), token: "ShowNoticeMsg");
        }

        private void btn_Relay_Click(object sender, RoutedEventArgs e)
        {
            // Opens a relay sub-view only for non-blank text, passing it trimmed.
            if (!string.IsNullOrWhiteSpace(tb_Relay.Text))
            {
                Messenger.Default.Send(new OpenRelaySubViewMessage("测试", tb_Relay.Text.Trim(), null));
            }
        }

        private void btnAirplaneMode_Click(object sender, RoutedEventArgs e)
        {
            // Reports the current airplane-mode state to ShowONetMsg recipients, then starts the
            // watcher.
            Messenger.Default.Send($"IsAirplaneMode -> [{RadioStateHelper.IsAirplaneMode()}]", "ShowONetMsg");
            RadioStateHelper.StartAirplaneModeWatcher();
        }

        private void btnSetRelaySize_Click(object sender, RoutedEventArgs e)
        {
            int VDResolution;
            int RelaySize;
            
            // Both values must parse; if either fails both test settings return to zero, so 1080
            // and abc leave 0 and 0.
            if (int.TryParse(tb_VDResolution.Text.Trim(),out VDResolution)
                && int.TryParse(tb_RelaySize.Text.Trim(),out RelaySize))
            {
                ConstDefine.TestVDResolution = VDResolution;
                ConstDefine.TestWinSize = RelaySize;
            }
            else
            {
                ConstDefine.TestVDResolution = 0;
                ConstDefine.TestWinSize =0;
            }
        }


        private void btn_PCKaiQiWLAN_Click(object sender, RoutedEventArgs e)
        {
            // Same close-then-show order as btn_Verification_Click, for the PC WLAN notice; the
            // next handler does the same for the phone.
            Messenger.Default.Send("Notice_PcTurnOnWLAN", "CloseNoticeMsg");
            Messenger.Default.Send(new ShowNoticeMsg("PcKaiWLAN"), token: "ShowNoticeMsg");
        }

        private void btn_PhoneKaiQiWLAN_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send("Notice_PhoneTurnOnWLAN", "CloseNoticeMsg");
            Messenger.Default.Send(new ShowNoticeMsg("PhoneKaiWLAN"), token: "ShowNoticeMsg");
        }

        private void Btn_Disconnect2_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowDialogMsg("Disconnect_DiffAccount"), token: "ShowDialogMsg");
        }

        private void Btn_MaterialFlow_Click(object sender, RoutedEventArgs e)
        {
            string path = @"D:\Users\user01\Desktop\test.txt";
            // Reads JSON from a fixed local file only if it exists; when it is missing the handler
            // does nothing.
            if (File.Exists(path))
            {
                string readText = File.ReadAllText(path);
                var materialCirculation = JsonHelper.DeserializeJsonToObject<MaterialCirculation>(readText);
                Messenger.Default.Send(new ShowNoticeMsg("MaterialCirculation") { NoticeParam = materialCirculation }, token: "ShowNoticeMsg");
            }
        }

        private void btnRelayFail_Click(object sender, RoutedEventArgs e)
        {
            // The send runs on a thread-pool thread, and MvvmLight invokes recipients on the
            // sending thread, so they run there rather than on the UI thread.
            Task.Run(() => Messenger.Default.Send(new ShowDialogMsg("StartRelayFail"), token: "ShowDialogMsg"));
        }

        private void btnOafNewException_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new AppExceptionMessage(3));
        }

        private void btnP2PConflict_Click(object sender, RoutedEventArgs e)
        {
            // Conflict confirmation with ErrorType 1.
            var message = new P2PConfictConfirmMsg()
            {
                ErrorType = 1
            };

            if (message != null)
            {
                Messenger.Default.Send(message);
            }
        }

        private void btnRelayDisconnect_Click(object sender, RoutedEventArgs e)
        {
            // Sent from a thread-pool thread, like btnRelayFail_Click.
            Task.Run(() => Messenger.Default.Send(new ShowDialogMsg("RelayDisconnect"), token: "ShowDialogMsg"));
        }

        private void btn_GetLanInfo_Click(object sender, RoutedEventArgs e)
        {
            LoadDll.GetInstance().CS_API_ONet_GetONetDetailLANInfo();
        }

        private void Button_Click_SetScore(object sender, RoutedEventArgs e)
        {
            int score;
            // Three outcomes: a number with LAN info present sets socketScore, logs it and
            // confirms; missing LAN info or non-numeric text only shows a message box.
            if (int.TryParse(txtScore.Text.Trim(),out score))
            {
                if (ConstDefine.LANInfo != null)
                {
                    ConstDefine.LANInfo.socketScore = score;
                    log.Debug($"manual set socketScore {score}");
                    MessageBox.Show($"设置socketScore为【{ConstDefine.LANInfo.socketScore}】");
                }
                else
                {
                    MessageBox.Show("局域网未连接！");
                }
            }
            else
            {
                MessageBox.Show("请输入正确的分数");
            }
        }

        private void Btn_PAD(object sender, RoutedEventArgs e)
        {
            ConstDefine.PhoneCallingType = 3;
            Messenger.Default.Send(new PhoneCallingMessage(), token: "UpdateWindow");
        }
        private void Btn_CAR(object sender, RoutedEventArgs e)
        {
            ConstDefine.PhoneCallingType = 4;
            Messenger.Default.Send(new PhoneCallingMessage(), token: "UpdateWindow");
        }
    }
}
