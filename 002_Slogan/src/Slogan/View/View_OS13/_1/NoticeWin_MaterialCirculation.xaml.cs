/*
 * Shows a pop-up notice offering a file from a connected device and fetches that file to the local
 * folder when the user chooses copy, preview or save. The constructor and the Loaded handler fill
 * the texts and thumbnail and start a timer that closes the notice if it is left alone. A button
 * click records the chosen action in actionType, and CheckAndOpenFile runs the connection steps on
 * a worker thread: an optional WLAN prompt, then either the WLAN channel or a P2P link. CopyFile,
 * PreviewFile or SaveFile then call DoSaveAct, which streams the file into a new path from
 * GetNewFilePath. The static DownloadingData flag lets only one transfer run at a time across
 * every instance, and the worker's finally block always closes the window.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Dll;
using Slogan.Entity.Message;
using Slogan.Model.Notice;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// 素材流转
    /// </summary>
    [SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class NoticeWin_MaterialCirculation : BaseWindow
    {
        /// <summary>
        /// Static, so it is shared by every open notice: DoSaveAct sets it for the length of a
        /// transfer, and CheckAndOpenFile reads it to close a new notice instead of starting a
        /// second download.
        /// </summary>
        private static bool DownloadingData = false;

        private string text_Content;
        private string text_Preview;
        private string text_Save;
        private string text_Copy;
        private BitmapImage thumbnail;
        private bool copyBtnState;

        public MaterialCirculation noticeParam { get; set; }

        /// <summary>
        /// Each bindable property below raises NotifyPropertyChanged from its setter, so the
        /// window's bindings refresh whenever Loaded or CopyFile assigns a new value.
        /// </summary>
        public string Text_Content
        {
            get { return text_Content; }
            set
            {
                text_Content = value;
                NotifyPropertyChanged("Text_Content");
            }
        }

        public string Text_Preview
        {
            get { return text_Preview; }
            set
            {
                text_Preview = value;
                NotifyPropertyChanged("Text_Preview");
            }
        }

        public string Text_Save
        {
            get { return text_Save; }
            set
            {
                text_Save = value;
                NotifyPropertyChanged("Text_Save");
            }
        }

        public string Text_Copy
        {
            get { return text_Copy; }
            set
            {
                text_Copy = value;
                NotifyPropertyChanged("Text_Copy");
            }
        }

        public BitmapImage Thumbnail
        {
            get { return thumbnail; }
            set
            {
                thumbnail = value;
                NotifyPropertyChanged("Thumbnail");
            }
        }

        /// <summary>
        /// Set to true once the notice loads and back to false after a copy finishes, together with
        /// the changed Text_Copy label.
        /// </summary>
        public bool CopyBtnState
        {
            get { return copyBtnState; }
            set
            {
                copyBtnState = value;
                NotifyPropertyChanged("CopyBtnState");
            }
        }

        private ILog log = LogManager.GetLogger(typeof(NoticeWin_MaterialCirculation));

        /// <summary>
        /// Written by the button handlers before CheckAndOpenFile runs. The auto-close timer,
        /// CloseWindow and Window_Closed treat a value of 0 as "the user did nothing".
        /// </summary>
        private int actionType = 0;//0：关闭 1：复制 2：预览 3：保存

        public NoticeWin_MaterialCirculation(MaterialCirculation param)
        {
            InitializeComponent();
            this.noticeParam = param;

            // The level is assigned before CanbeShowThisNotify is called here and again in Loaded.
            this.ThisLevel = NotifyLevel.NEWFILE;
            // When this notice may be shown, two messages go out: one asks the default new-file
            // pop-up to close, and the other announces that a new notice is about to appear.
            if (CanbeShowThisNotify())
            {
                //提示显示关闭默认浮窗消息
                Messenger.Default.Send(new Entity.Message.CloseDefaultNewFileMessage());
                Messenger.Default.Send(new NewNotifyWillShowMessage());
            }

            this.Loaded += NewFileWindow_Loaded;
            this.Unloaded += NewFileWindow_Unloaded;
            this.Closed += new EventHandler(Window_Closed);
            this.Closed += new EventHandler(NotifyWindow_Closed);
        }

        private void NewFileWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes every Messenger registration for this instance, including the
            // "CloseNoticeMsg" handler registered in Loaded, so a closed window no longer receives
            // close requests.
            Messenger.Default.Unregister(this);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Only a notice closed without any button press is reported with 0. For a chosen
                // action, CheckAndOpenFile has already reported the action code. Failures in
                // reporting are ignored so that closing cannot throw.
                if (this.actionType == 0)
                {
                    DataReportHelper.ReportS015(0);//退出页面
                }
            }
            catch (Exception)
            {
            }
        }

        void InitVew()
        {

        }

        private void NewFileWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Registered before the visibility check, so even a notice that closes at once still
            // has a registration for Unloaded to remove.
            Messenger.Default.Register<string>(this, "CloseNoticeMsg", CloseWindow);
            if (!CanbeShowThisNotify())
            {
                // CloseDirect is set before Close so the window shuts immediately when another
                // notice has priority.
                this.CloseDirect = true;
                this.log.Info("NoticeWin_MaterialCirculation.CanbeShowThisNotify");
                this.Close();
                return;
            }

            // A Type of "0" is reported as "1" and every other value, null included, as "2". The
            // same mapping is repeated in each report call below.
            DataReportHelper.ReportM001(this.noticeParam.Type == "0" ? "1" : "2");

            ConstDefine.CurrentLevel = this.ThisLevel;
            try
            {
                this.Text_Content = Commonlib.LANBETECMethod.GetLanguageText(this.noticeParam.Type == "0" ? "NET_FILE_PIC" : "NET_FILE_VIDEO");
                this.Text_Preview = Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_0020");
                this.Text_Copy = Commonlib.LANBETECMethod.GetLanguageText("NEW_FILE_BU_ONE");
                this.Text_Save = Commonlib.LANBETECMethod.GetLanguageText("NEW_FILE_BU_TWO");

                // The thumbnail arrives as Base64 text. Malformed text makes FromBase64String
                // throw, which jumps to the catch below, so CopyBtnState, the display call and the
                // auto-close timer are then all skipped.
                if (!string.IsNullOrEmpty(this.noticeParam.Thumbnail))
                {
                    this.Thumbnail = ConstDefine.ByteArrayToBitmapImage(Convert.FromBase64String(this.noticeParam.Thumbnail));
                }

                this.CopyBtnState = true;

                NoticeManager.Instance.DirectShowNotice(this, null);

                this.log.Info("NoticeWin_MaterialCirculation.NewFileWindow_Loaded:" + this.noticeParam.FileName);

                // Auto-close: the worker waits 5 seconds, then re-checks IsMouseOver once a second
                // through the dispatcher, because the property has to be read on the UI thread.
                // After the pointer leaves, it closes the notice only if no button was pressed; a
                // chosen action owns the window from then on.
                Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(5000);
                    while (this.Dispatcher.Invoke(() => this.IsMouseOver))
                    {
                        Thread.Sleep(1000);
                    }
                    if (this.actionType == 0)
                    {
                        NoticeManager.Instance.DirectCloseNotice(this, () => { this.Close(); });
                    }
                });

            }
            catch (Exception ex)
            {
                this.log.Error("NoticeWin_MaterialCirculation.NewFileWindow_LoadedErr:" + ex.Message);
            }
        }

        public void CloseWindow(string key)
        {
            try
            {
                // Only the broadcast keys "Notice_All" and "Notice_MaterialFlow" concern this
                // notice; any other key is ignored.
                if (key != "Notice_All" && key != "Notice_MaterialFlow")
                {
                    return;
                }

                // With no action chosen the window is closed. Once an action has started, the
                // window is only collapsed, because the transfer worker in CheckAndOpenFile still
                // needs it and closes it in its own finally block.
                this.Dispatcher.Invoke(() =>
                {
                    if ((this.actionType == 0))
                    {
                        NoticeManager.Instance.DirectCloseNotice(this, () => { this.Close(); });
                    }
                    else
                    {
                        if (this.Visibility == Visibility.Visible)
                        {
                            NoticeManager.Instance.DirectCloseNotice(this, () => { this.Visibility = Visibility.Collapsed; });
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                this.log.Error("NoticeWin_MaterialCirculation.CloseWindow:" + ex.Message);
            }
        }

        #region 点击事件

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Copy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each button stores its action code before calling CheckAndOpenFile, which
                // reports that code and later dispatches on it.
                this.actionType = 1;
                CheckAndOpenFile();
            }
            catch (Exception ex)
            {
                this.log.Error("NoticeWin_MaterialCirculation.Btn_Copy_Click:" + ex.Message);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.actionType = 3;
                CheckAndOpenFile();
            }
            catch (Exception ex)
            {
                this.log.Error("NoticeWin_MaterialCirculation.Btn_Save_Click:" + ex.Message);
            }
        }

        /// <summary>
        /// 预览
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Preview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.actionType = 2;
                CheckAndOpenFile();
            }
            catch (Exception ex)
            {
                this.log.Error("NoticeWin_MaterialCirculation.Btn_Preview_Click:" + ex.Message);
            }
        }

        private void Win_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing marks the sender and leaving clears that mark. The release handler
            // therefore opens the preview only for a press and release that both happen on the
            // same element without leaving it.
            SetDownEventTag(sender, true);
        }

        private void Win_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }

        private void Win_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.IsDownKey(sender))
            {
                // Clicking the body of the notice behaves like the preview button. The null
                // arguments are fine because Btn_Preview_Click does not read them.
                this.Btn_Preview_Click(null, null);
            }
        }

        #endregion

        /// <summary>
        /// Runs its first part on the UI thread because it is called from click handlers. The space
        /// check and its modal pop-up therefore block there, and the connection and transfer work
        /// moves to a worker task.
        /// </summary>
        private void CheckAndOpenFile()
        {
            DataReportHelper.ReportS015(actionType);

            // Another notice is already downloading, so this one only closes. DoSaveAct would
            // refuse a second transfer anyway.
            if (DownloadingData)
            {
                NoticeManager.Instance.DirectCloseNotice(this, () => { this.Close(); });
                return;
            }
            // The notice is hidden at once but not closed: the worker below still uses its
            // Dispatcher and closes the window when it finishes.
            NoticeManager.Instance.DirectCloseNotice(this, () => { this.Visibility = Visibility.Collapsed; });
            // The free space on the target paths is checked against the size the device reported
            // before any connection work begins. If there is too little space, a top-most pop-up
            // is shown and the notice closes.
            if (!ConstDefine.IsSpaceEnough(noticeParam.FileSize, ConstDefine.paths))
            {
                string tiltle = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP");
                string msg = Commonlib.LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_PCERROR");
                string Rtn = Commonlib.LANBETECMethod.GetLanguageText("NewCloseWindow_05");

                var newMsgPopWindow = new SetUp.Windows.PopUpWindow(tiltle, msg, Rtn, null, Visibility.Collapsed, false);
                newMsgPopWindow.Topmost = true;
                newMsgPopWindow.ShowDialog();
                this.Dispatcher.Invoke(() => { this.Close(); });
                return;
            }

            Task.Run(() =>
            {
                // Holds the channel that was actually used, and is passed on as the isLAN argument
                // of the action methods. It is set to false before the channel is chosen and
                // becomes true only when the WLAN branch succeeds, so its starting value is never
                // read.
                bool isWlanSucc = true;
                try
                {
                    // If PC WLAN is off and the setting asks for a prompt, a notice is sent and
                    // the worker waits on its key for the user's answer.
                    if (!WifiHelper.WifiIsOn() && ConfigDataInfoHelper.GetTurnOnPcWLAN_NeedNotify())
                    {
                        var msg = new ShowNoticeMsg("PcKaiWLAN") { NoticeParam = "Wait_Notice_Kai_Wlan" };
                        WaitManager.Instance.Wait("Wait_Notice_Kai_Wlan", -1, () =>
                        {
                            Messenger.Default.Send(msg, "ShowNoticeMsg");
                        }, true);
                        var tmpRs = WaitManager.Instance.GetState("Wait_Notice_Kai_Wlan");
                        // If the user accepts, WLAN is switched on and WifiDirectIsCreated is
                        // polled up to 50 times, 100 ms apart, so about 5 seconds at most. The
                        // code goes on even if the poll runs out. If the user declines, the worker
                        // returns, and the finally block closes the window.
                        if (true == msg.NoticeResult)
                        {
                            WifiHelper.ChangeStatus(true);
                            int wifiCnt = 0;
                            while (!WifiHelper.WifiDirectIsCreated() && (wifiCnt < 50))
                            {
                                wifiCnt++;
                                Thread.Sleep(100);
                            }
                        }
                        else
                        {
                            log.Info("NoticeWin_MaterialCirculation.CheckAndOpenFile:WLAN not turn on");
                            return;
                        }
                    }

                    isWlanSucc = false;

                    // Picks the channel. The WLAN branch is used only when the LAN channel is
                    // connected and socketScore is at least 75. For example, a connected LAN with
                    // a score of 74 still takes the P2P branch.
                    if (!ConstDefine.IsLAN_Channel_Connect || ConstDefine.LANInfo.socketScore < 75)
                    {
                        // The P2P negotiation below runs only when no P2P link exists yet. An
                        // existing link skips straight to the reference count and the ICDF
                        // request.
                        if (!ConstDefine.IsP2P_Connect)
                        {
                            WaitManager.Instance.Wait("Wait_CheckWifiState_MaterialFlow", 5000, () =>
                            {
                                //数据总线请求手机检查Wifi状态及Hostspot状态
                                NotifyPhoneCheckWifi();
                            }, true);
                            // If the phone gives no answer to the Wi-Fi check, the user is asked
                            // to turn on phone WLAN and the same key is waited on a second time
                            // with 1000 * 60. A second failure shows a save-failed pop-up through
                            // BeginInvoke, so the worker does not block on the dialog, and then
                            // gives up.
                            if (!WaitManager.Instance.GetState("Wait_CheckWifiState_MaterialFlow").State)
                            {
                                Messenger.Default.Send(new ShowNoticeMsg("PhoneKaiWLAN"), "ShowNoticeMsg");
                                log.Info("NoticeWin_MaterialCirculation.CheckAndOpenFile:Wait_CheckWifiState_MaterialFlow timeout_1");

                                WaitManager.Instance.Wait("Wait_CheckWifiState_MaterialFlow", 1000 * 60, null, true);
                                if (!WaitManager.Instance.GetState("Wait_CheckWifiState_MaterialFlow").State)
                                {
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        string tiltle = Commonlib.LANBETECMethod.GetLanguageText("SAVE_FAILED_TITLE");
                                        string msg = Commonlib.LANBETECMethod.GetLanguageText("SAVE_FAILED_COMMENT");
                                        string Rtn = Commonlib.LANBETECMethod.GetLanguageText("SAVE_FAILED_BUT");

                                        SetUp.Windows.PopUpWindow newMsgPopWindow = new SetUp.Windows.PopUpWindow(tiltle, msg, Rtn, null, Visibility.Collapsed, true);
                                        newMsgPopWindow.Topmost = true;
                                        newMsgPopWindow.ShowDialog();
                                    }));
                                    log.Info("NoticeWin_MaterialCirculation.CheckAndOpenFile:Wait_CheckWifiState_MaterialFlow timeout_2,Work Return");
                                    return;
                                }
                            }

                            //请求P2P
                            WaitManager.Instance.Wait("Wait_P2P_MaterialFlow", 1000 * 30, () =>
                            {
                                // First negotiation attempt, with 0 as the last argument. The
                                // retry after a conflict passes 1 instead.
                                CommManager.LoadDll.GetInstance().CS_API_ONet_startScreenNego(0, 1, 0);
                            }, true);
                            var rs = WaitManager.Instance.GetState("Wait_P2P_MaterialFlow");
                            if (!rs.State)
                            {
                                log.Info(string.Format("NoticeWin_MaterialCirculation.CheckAndOpenFile:P2P conflict errCode=>{0}", rs.ErrCode));
                                ShowNoticeMsg msg = null;

                                // Only the error codes -26 and -27 lead to a conflict prompt for
                                // the user. They differ only in the notice name sent, and both
                                // wait on the same key. Any other failure ends the flow.
                                if (-26 == rs.ErrCode)
                                {
                                    msg = new ShowNoticeMsg("P2P_ConflictA") { NoticeParam = "Wait_Notice_P2P_ConflictA" };
                                    WaitManager.Instance.Wait("Wait_Notice_P2P_ConflictA", -1, () =>
                                    {
                                        Messenger.Default.Send(msg, "ShowNoticeMsg");
                                    }, true);

                                }
                                else if (-27 == rs.ErrCode)
                                {
                                    msg = new ShowNoticeMsg("P2P_ConflictB") { NoticeParam = "Wait_Notice_P2P_ConflictA" };
                                    WaitManager.Instance.Wait("Wait_Notice_P2P_ConflictA", -1, () =>
                                    {
                                        Messenger.Default.Send(msg, "ShowNoticeMsg");
                                    }, true);
                                }
                                else
                                {
                                    log.Info("NoticeWin_MaterialCirculation.CheckAndOpenFile:Wait P2P timeout-1");
                                    return;
                                }
                                //P2P正在被占用
                                if (true == msg.NoticeResult)
                                {
                                    CommManager.LoadDll.GetInstance().ResP2pOccupyStatus(2);
                                }
                                else
                                {
                                    CommManager.LoadDll.GetInstance().ResP2pOccupyStatus(1);
                                    log.Info("NoticeWin_MaterialCirculation.CheckAndOpenFile:P2P conflict but not continue");
                                    return;
                                }

                                WaitManager.Instance.Wait("Wait_P2P_MaterialFlow", 1000 * 30, () =>
                                {
                                    CommManager.LoadDll.GetInstance().CS_API_ONet_startScreenNego(0, 1, 1);
                                }, true);
                                if (!WaitManager.Instance.GetState("Wait_P2P_MaterialFlow").State)
                                {
                                    log.Info("NoticeWin_MaterialCirculation.CheckAndOpenFile:Wait P2P timeout-2");
                                    return;
                                }

                            }
                        }
                        // A P2P reference is taken here on both P2P paths. It is released with
                        // DecP2pRefCnt on the ICDF failure below or, after a transfer, through
                        // closeSocketAct in the action method.
                        CommManager.LoadDll.GetInstance().IncP2pRefCnt();
                        //请求手机启动ICDF 并检查ICDF状态
                        WaitManager.Instance.Wait("Wait_IcdfState_MaterialFlow", 1000 * 5, () =>
                        {
                            Notify_Zenridor_CastMaterial(true, ConstDefine.LocalDeviceId);
                        }, true);
                        if (!WaitManager.Instance.GetState("Wait_IcdfState_MaterialFlow").State)
                        {
                            log.Info("NoticeWin_MaterialCirculation.CheckAndOpenFile:Wait PhoneIcdfOk timeout");
                            CommManager.LoadDll.GetInstance().DecP2pRefCnt(1000 * 60 * 5);
                            return;
                        }
                    }
                    else
                    {
                        //数据总线请求手机启动ICDF 并检查ICDF状态 WLAN
                        WaitManager.Instance.Wait("Wait_IcdfState_MaterialFlow", 1000 * 5, () =>
                        {
                            Notify_Zenridor_CastMaterialWLAN(true, ConstDefine.LocalDeviceId);
                        }, true);
                        if (!WaitManager.Instance.GetState("Wait_IcdfState_MaterialFlow").State)
                        {
                            log.Info("NoticeWin_MaterialCirculation.CheckAndOpenFile:Wait PhoneIcdfOk timeout WLAN");
                            return;
                        }
                        isWlanSucc = true;
                    }

                    // Worked out only after the connection is ready, so the file name (n) suffix
                    // reflects the folder contents at transfer time.
                    string newFilePath = NoticeWin_MaterialCirculation.GetNewFilePath(ConstDefine.paths, noticeParam.FileName);

                    // While an ICDF clean-up is flagged, the worker first waits on
                    // "Wait_IcdfClean_Material" with 2000 before starting the transfer.
                    if (ConstDefine.IsCleanIcdfNow)
                    {
                        WaitManager.Instance.Wait("Wait_IcdfClean_Material", 2000, null, true);
                    }

                    // The actionType values 1, 2 and 3 map to copy, preview and save. Each action
                    // method blocks until DoSaveAct finishes.
                    if (actionType == 1)
                    {
                        CopyFile(newFilePath, isWlanSucc);
                    }
                    else if (actionType == 2)
                    {
                        PreviewFile(newFilePath, isWlanSucc);
                    }
                    else if (actionType == 3)
                    {
                        SaveFile(newFilePath, isWlanSucc);
                    }
                    NoticeManager.Instance.DirectCloseNotice(this, () => { this.Visibility = Visibility.Collapsed; });

                }
                catch (Exception ex)
                {
                    log.Error("NoticeWin_MaterialCirculation.CheckAndOpenFile:[Message=>" + ex.Message +"][StackTrace=>"+ ex.StackTrace +"]");
                }
                finally
                {
                    // Runs on every exit path, including early returns and exceptions, so the
                    // notice window never stays open after the worker ends.
                    this.Dispatcher.Invoke(() => { this.Close(); });
                }
            });
        }

        private void PreviewFile(string filePath, bool isLAN)
        {
            // Preview, save and copy share this release pattern. WLAN holds the connection open
            // during the transfer and drops the hold afterwards, while P2P gives back the
            // reference taken in CheckAndOpenFile by calling DecP2pRefCnt(1000 * 60 * 5).
            // DoSaveAct runs the release from its finally block.
            Action closeSocketAct = null;
            if (isLAN)
            {
                CommManager.LoadDll.GetInstance().EnableConnectionHolding(true);
                closeSocketAct = () => CommManager.LoadDll.GetInstance().EnableConnectionHolding(false);
            }
            else
            {
                closeSocketAct = () => CommManager.LoadDll.GetInstance().DecP2pRefCnt(1000 * 60 * 5);
            }

            DataReportHelper.ReportM005(this.noticeParam.Type == "0" ? "1" : "2");
            // Transfer type 2 marks a preview for the progress window. The file is opened only
            // when the transfer was not cancelled.
            DoSaveAct(this.noticeParam.FileName, this.noticeParam.FileUri, this.noticeParam.FileSize, filePath, true, 2, closeSocketAct);
            if (!ConstDefine.DragCancelByUser)
            {
                Process exe = null;
                try
                {
                    // Opens the file through the shell. For Win32 error 1155 the path is passed to
                    // Explorer instead; other Win32 errors run a command with the quoted path on a
                    // worker, and any other exception also falls back to Explorer.
                    exe = Process.Start(filePath);
                }
                catch (Win32Exception ex)
                {
                    this.log.Error("exe.NativeErrorCode:" + ex.NativeErrorCode);
                    if (ex.NativeErrorCode == 1155)
                    {
                        Commonlib.ExecCommand.RunTargetAppDebug("Explorer.exe", filePath, "", false);
                    }
                    else
                    {
                        Task.Run(() =>
                        {
                            string[] args = new[] { "\"" + filePath + "\"", };
                            Commonlib.ExecCommand.executeCmd(args);
                        });
                    }
                }
                catch
                {
                    Commonlib.ExecCommand.RunTargetAppDebug("Explorer.exe", filePath, "", false);
                }
            }
        }

        private void SaveFile(string filePath, bool isLAN)
        {
            Action closeSocketAct = null;
            if (isLAN)
            {
                CommManager.LoadDll.GetInstance().EnableConnectionHolding(true);
                closeSocketAct = () => CommManager.LoadDll.GetInstance().EnableConnectionHolding(false);
            }
            else
            {
                closeSocketAct = () => CommManager.LoadDll.GetInstance().DecP2pRefCnt(1000 * 60 * 5);
            }

            DataReportHelper.ReportM002(this.noticeParam.Type == "0" ? "1" : "2");
            // Transfer type 1 marks a save. On success ReportM003 gets "1" and a NewFileOk message
            // carries the path and the original Type. On cancel it gets "2".
            DoSaveAct(this.noticeParam.FileName, this.noticeParam.FileUri, this.noticeParam.FileSize, filePath, true, 1, closeSocketAct);
            if (!ConstDefine.DragCancelByUser)
            {
                DataReportHelper.ReportM003(this.noticeParam.Type == "0" ? "1" : "2", "1");
                Messenger.Default.Send<NewFileOk>(new NewFileOk() { FilePath = filePath, FileType = this.noticeParam.Type });
            }
            else
            {
                DataReportHelper.ReportM003(this.noticeParam.Type == "0" ? "1" : "2", "2");
            }
        }

        private void CopyFile(string filePath, bool isLAN)
        {
            Action closeSocketAct = null;
            if (isLAN)
            {
                CommManager.LoadDll.GetInstance().EnableConnectionHolding(true);
                closeSocketAct = () => CommManager.LoadDll.GetInstance().EnableConnectionHolding(false);
            }
            else
            {
                closeSocketAct = () => CommManager.LoadDll.GetInstance().DecP2pRefCnt(1000 * 60 * 5);
            }

            DataReportHelper.ReportM004(this.noticeParam.Type == "0" ? "1" : "2");
            // Transfer type 3 marks a copy. A finished file is put on the clipboard as a file drop
            // list. This runs through the Dispatcher because this method runs on a worker thread,
            // while the WPF clipboard needs the UI thread.
            DoSaveAct(this.noticeParam.FileName, this.noticeParam.FileUri, this.noticeParam.FileSize, filePath, true, 3, closeSocketAct);
            if (!ConstDefine.DragCancelByUser)
            {
                this.Dispatcher.Invoke(() =>
                {
                    StringCollection files = new StringCollection() { filePath };
                    Clipboard.SetFileDropList(files);
                });
            }

            // The copy button is disabled and relabelled even when the transfer was cancelled.
            this.Dispatcher.Invoke(() =>
            {
                this.CopyBtnState = false;
                this.Text_Copy = Commonlib.LANBETECMethod.GetLanguageText("NEW_FILE_BU_HASONE");
            });
        }

        #region 接收文件

        /// <summary>
        /// 从手机接收文件并保存到本地
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="fileuri"></param>
        /// <param name="filesize"></param>
        /// <param name="savePath"></param>
        private void DoSaveAct(string filename, string fileuri, long filesize, string savePath, bool isCopye, int type, Action completedAct = null)
        {
            // Both early returns here come before the try block, so the finally block does not run
            // for them and completedAct is not invoked.
            if (DownloadingData)
            {
                return;
            }

            DownloadingData = true;
            // A file already at savePath with the expected length counts as done, and nothing is
            // transferred.
            if (File.Exists(savePath) && new FileInfo(savePath).Length == filesize)
            {
                DownloadingData = false;
                return;
            }

            try
            {
            ConstDefine.IsDrog = true;
            ConstDefine.IsDrogFromNewFile = true;
            ConstDefine.DragCancelByUser = false;
            // Shared drag state for the progress window: this adds one to the total and resets the
            // done and zero-byte counts for this transfer.
            ConstDefine.DragTotalNum = ConstDefine.DragTotalNum = ConstDefine.DragTotalNum + 1;//拖的总数量
            ConstDefine.DragDoneNum = 0;//拖拽完成数量
            ConstDefine.DragZeroNum = 0;//0字节的文件个数

            // A size of 0 or less only raises the zero-byte count. No progress window opens, no
            // stream is created and no data is requested.
            if (filesize <= 0)
            {
                ConstDefine.DragZeroNum++;
            }
            else
            {
                // The progress dialog is shown with ShowDialog on the UI thread, posted through
                // BeginInvoke from a worker, so the transfer below goes on while the dialog is
                // open.
                Task.Run(() =>
                {
                    // 显示进度条
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            FiletransDragPhoneWindow.Instance.LfileInfos.Add(new FileInfo(filename));
                            FiletransDragPhoneWindow.Instance.BuildUI(isCopye, type, actionType);
                            FiletransDragPhoneWindow.Instance.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            // When the main case window is open and not minimized, the dialog is
                            // centred over it. For example, Left 100 and Width 800 with a dialog
                            // Width of 400 give 100 + (800 - 400) / 2 = 300.
                            if (ConstDefine.CaseWindow != null && ConstDefine.CaseWindow.WindowState != WindowState.Minimized)
                            {
                                FiletransDragPhoneWindow.Instance.WindowStartupLocation = WindowStartupLocation.Manual;
                                FiletransDragPhoneWindow.Instance.Left = ConstDefine.CaseWindow.Left + (ConstDefine.CaseWindow.Width - FiletransDragPhoneWindow.Instance.Width) / 2;
                                FiletransDragPhoneWindow.Instance.Top = ConstDefine.CaseWindow.Top + (ConstDefine.CaseWindow.Height - FiletransDragPhoneWindow.Instance.Height) / 2;
                            }
                            FiletransDragPhoneWindow.Instance.ShowDialog();

                            log.Debug("drag window show!...");
                        }
                        catch (Exception ex)
                        {
                            this.log.Error("NoticeWin_MaterialCirculation.DoSaveAct.Err:" + ex.Message);
                        }
                    }));
                });

                // OpenOrCreate followed by SetLength(0) empties any existing file. The open stream
                // and its result object are placed in the shared ConstDefine.CurrentFile while
                // ReadFileV3Info runs.
                using (Stream ms = new FileStream(savePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    ActionResult rs = new ActionResult();
                    ConstDefine.CurrentFile = new DragFileInfo() { fileSize = filesize, fileName = filename, TargetStream = ms, CurrentActionReulst = rs };
                    ms.SetLength(0);
                    Slogan.CommManager.MessageIntefaces.FileInfo fi = new Slogan.CommManager.MessageIntefaces.FileInfo();
                    fi.Length = filesize;
                    fi.Uri = fileuri;
                    // The buffer is sized with CalculateSize, so the protobuf encoding of the
                    // length and URI fills it exactly before it is passed to ReadFileV3Info.
                    byte[] dataBuff = new byte[fi.CalculateSize()];
                    using (var output = new Google.Protobuf.CodedOutputStream(dataBuff))
                    {
                        fi.WriteTo(output);
                    }
                    ConstDefine.IsDrogTransfing = true;
                    CommManager.LoadDll.GetInstance().ReadFileV3Info(dataBuff, fi.Length);
                    ConstDefine.IsDrogTransfing = false;
                }


                // The shared reference is cleared once the using block has disposed the stream, so
                // no reference to a closed stream is left behind.
                if (ConstDefine.CurrentFile != null)
                {
                    ConstDefine.CurrentFile.TargetStream = null;
                    ConstDefine.CurrentFile = null;
                }

                // After a cancel or a length mismatch, a file of the right size is still treated
                // as success. Otherwise the partial file is deleted and DragCancelByUser is set,
                // and the callers check that flag to decide what to do.
                if (ConstDefine.DragCancelByUser || (new FileInfo(savePath)).Length != filesize)
                {
                    try
                    {
                        if (File.Exists(savePath) && (new FileInfo(savePath)).Length == filesize)
                        {
                            ConstDefine.DragCancelByUser = false;
                        }
                        else
                        {
                            try
                            {
                                File.Delete(savePath);
                            }
                            catch { }
                            ConstDefine.DragCancelByUser = true;
                        }
                    }
                    catch
                    {
                        ConstDefine.DragCancelByUser = true;
                    }
                }
            }
            }
            finally
            {
                // Clears the busy flags and runs completedAct on a worker, which releases the
                // connection hold or the P2P reference chosen by the calling action method.
                ConstDefine.IsDrog = false;
                DownloadingData = false;

                Task.Run(() => { completedAct?.Invoke(); });
            }
        }
        private static string GetNewFilePath(string dir, string filename)
        {
            // Only the last part of the incoming name is kept, so directory parts in it are
            // dropped. Names that are empty or made only of dots and spaces, such as "..", throw
            // ArgumentException.
            filename = Path.GetFileName(filename);
            if (string.IsNullOrEmpty(filename) || filename.Trim('.', ' ').Length == 0)
            {
                throw new ArgumentException("Invalid file name.", "filename");
            }
            var path = dir.EndsWith(@"\") ? dir + filename : dir + @"\" + filename;
            // A name that already exists gets a counter before its extension. For example, if
            // "a.jpg" exists the result is "a(1).jpg", then "a(2).jpg", and so on. If building a
            // candidate throws, the plain path is returned.
            if (!File.Exists(path))
                return path;
            try
            {
                var newPath = "";

                int num = 1;
                while (true)
                {
                    newPath = dir + @"\" + Path.GetFileNameWithoutExtension(path) + "(" + num.ToString() + ")" + System.IO.Path.GetExtension(path);
                    if (!File.Exists(newPath))
                        return newPath;
                    num++;
                }
            }
            catch
            {
                return path;
            }
        }



        #endregion

        /// <summary>
        /// 通知手机检查Wifi和热点
        /// </summary>
        private void NotifyPhoneCheckWifi()
        {
            try
            {
                string key = "MaterialFlow";
                string srv = "CheckWifiAndApStatus";
                Model.Notice.DataBusMessage dbm = new Model.Notice.DataBusMessage() { Key = key, Value = srv };
                string contents = Commonlib.JsonHelper.SerializeObject(dbm);
                // Publishes a one-pair JSON message on "MaterialFlowTopic" asking the phone to
                // report its Wi-Fi and hotspot state. Errors are only logged.
                CommManager.LoadDll.GetInstance().CS_API_ONet_Publish(ConstDefine.AppId, 0, "MaterialFlowTopic", 0, contents);
            }
            catch (Exception ex)
            {
                log.Error("NotifyPhoneCheckWifi:" + ex.Message);
            }

        }

        /// <summary>
        /// 开启跨快传
        /// </summary>
        /// <param name="isConnected"></param>
        /// <param name="deviceID"></param>
        private void Notify_Zenridor_CastMaterial(bool isConnected, string deviceID)
        {
            // Publishing runs on a worker so the callback passed to the wait returns at once. The
            // phone's reply is what the caller waits for, and publish errors are only logged.
            Task.Run(() =>
            {
                try
                {
                    var list = new System.Collections.Generic.List<Model.Notice.DataBusMessage>();
                    // The JSON list holds three key-value pairs: the task type, the connection
                    // status and the local device id.
                    list.Add(new Model.Notice.DataBusMessage() { Key = "TaskType", Value = "P2P_CONNECT_BY_MATERIAL_FLOW" });
                    list.Add(new Model.Notice.DataBusMessage() { Key = "P2PStatus", Value = isConnected ? "Connected" : "DisConnected" });
                    list.Add(new Model.Notice.DataBusMessage() { Key = "RemoteDvd", Value = deviceID });
                    string contents = Commonlib.JsonHelper.SerializeObject(list);
                    CommManager.LoadDll.GetInstance().CS_API_ONet_Publish(ConstDefine.AppId, 0, "Zenridor_DrasaRix_PadConnect_CastMaterial", 0, contents);
                }
                catch (Exception ex)
                {
                    log.Error("Notify_Zenridor_CastMaterial:" + ex.Message);
                }
            });
        }

        private void Notify_Zenridor_CastMaterialWLAN(bool isConnected, string deviceID)
        {
            Task.Run(() =>
            {
                try
                {
                    var list = new System.Collections.Generic.List<Model.Notice.DataBusMessage>();
                    // Same message as Notify_Zenridor_CastMaterial on the same topic, except that
                    // TaskType names the WLAN flow and the status key is "WlanStatus".
                    list.Add(new Model.Notice.DataBusMessage() { Key = "TaskType", Value = "WLAN_CONNECT_BY_MATERIAL_FLOW" });
                    list.Add(new Model.Notice.DataBusMessage() { Key = "WlanStatus", Value = isConnected ? "Connected" : "DisConnected" });
                    list.Add(new Model.Notice.DataBusMessage() { Key = "RemoteDvd", Value = deviceID });
                    string contents = Commonlib.JsonHelper.SerializeObject(list);
                    CommManager.LoadDll.GetInstance().CS_API_ONet_Publish(ConstDefine.AppId, 0, "Zenridor_DrasaRix_PadConnect_CastMaterial", 0, contents);
                }
                catch (Exception ex)
                {
                    log.Error("Notify_Zenridor_CastMaterialWLAN error:" + ex.Message);
                }
            });
        }




    }
}
