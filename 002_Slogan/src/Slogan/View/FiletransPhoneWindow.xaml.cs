/*
 * Drives a small progress window for one file transfer at a time between this PC and a phone, in
 * the direction set by IsPcSend. When sending, it walks the LfileInfos queue: CreateFileInfo
 * announces the head file, FileCreateDialog starts the native write, FiletransDialog reports
 * progress, and FileDoneDialog or a full progress bar moves on to the next entry. When receiving,
 * GetPhoneWriteFileDialog updates progress and, at completion, reveals or opens the file.
 * Messenger handlers live from Loaded to Unloaded, marshal onto the dispatcher and share the
 * static instance, which is cleared before closing; a one-second timer turns the cumulative byte
 * count into a speed.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Commonlib;
using Google.Protobuf;
using SetUp.Windows;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity;
using Slogan.Entity.ConMessage;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Model;
using Slogan.Model.FileTranInfo;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FileInfo = Slogan.CommManager.MessageIntefaces.FileInfo;


namespace Slogan.View
{
    public partial class FiletransPhoneWindow : BaseWindow
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpWindowClass, string lpWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetForegroundWindow(IntPtr handler);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ShowWindow(IntPtr hWnd, uint nCmdShow);
        private static ILog log = LogManager.GetLogger(typeof(FiletransPhoneWindow));
        /// <summary>
        /// Messenger token for every handler that InitMessage registers except the cancel message.
        /// CreateFileInfo and FileCreateDialog post FileDoneMessage and FileFailMessage with this
        /// same token, so the token must match on both sides or this window never sees those
        /// messages.
        /// </summary>
        public static string PhoneToekn = "Phone";
        /// <summary>
        /// Singleton reference returned by Instance. InitView sets it to the loaded window, and the
        /// cancel, close, fail and done paths set it to null before Close so that the Closed
        /// handler skips its own cancel command. Volatile so the double-checked lock in Instance
        /// sees writes made on other threads.
        /// </summary>
        public static volatile FiletransPhoneWindow instance = null;
        /// <summary>
        /// Lock object used only by the Instance getter.
        /// </summary>
        private static readonly object locke = new object();
        /// <summary>
        /// Name (the info field) of the file that GetFiletransDialog is writing. A chunk carrying a
        /// different name opens a new stream and restarts the byte count.
        /// </summary>
        private String FilePathData;
        [DllImport("Kernel32.dll")]
        public static extern int MoveFileEx(string sorceFile, string targetFile, UInt32 dwFlags);
        /// <summary>
        /// Stream that GetFiletransDialog writes received chunks into; it is closed there once the
        /// byte count equals the announced length.
        /// </summary>
        FileStream fs;
        /// <summary>
        /// Created and started in LoadedActEvent and stopped in UnloadEventAct; each tick runs
        /// ATimer_Tick once a second to refresh the speed label.
        /// </summary>
        System.Windows.Threading.DispatcherTimer aTimer;
        string _TopConInfoDesOpen;
        /// <summary>
        /// Raised in the Closing handler. The delayed notice thread in LoadedActEvent reads it
        /// after its five-second sleep so it does not announce a window that has already closed.
        /// </summary>
        bool IsClosed = false;
        string _CanalInfo;
        string _MidConInfoDes;
        string _MidConInfo;
        string _TopConInfoDes;
        string _TopConInfo;
        System.IO.FileInfo fInfo;
        List<System.IO.FileInfo> LfInfo;
        string _SendFilesInfo;
        string _FilesInfo;
        string _FilesSpeed;
        string _FilesPath;
        /// <summary>
        /// Backing value of FilestransInfo, the progress percentage from 0 to 100 that drives the
        /// bar and the taskbar progress.
        /// </summary>
        double _FilestransInfo;
        bool IsCancel = false;
        bool IsDone = false;
        bool IsFinsh = false;
        /// <summary>
        /// Set when WebSocketSendMessageSEND_FILE_TO_PHONE is handed no file, which happens when
        /// the send queue is empty.
        /// </summary>
        public bool IsFail = false;
        /// <summary>
        /// Chosen by ShowFileTran. True gives the compact "open file" layout, shown modally and
        /// made visible after two seconds. False keeps the window nearly transparent and off
        /// screen, and its progress is relayed through "FPW" messages instead.
        /// </summary>
        private bool ShowOpenfileUI = false;
        public IntPtr filehModule = IntPtr.Zero;
        /// <summary>
        /// Raised when a received file lands in the default user data folder because no target
        /// folder was set, and lowered again once the file has been revealed in Explorer.
        /// </summary>
        bool OpenFile = false;
        /// <summary>
        /// Full path, inside the user data folder, of the file currently being received.
        /// FileFailDialog deletes this path. It is cleared on load and when progress reaches 100 so
        /// that a finished file is never removed.
        /// </summary>
        string CurrentfilePath = "";
        long _AllFileLength;
        /// <summary>
        /// Bytes of the current file received so far. The message overload of
        /// GetPhoneWriteFileDialog replaces it with the reported total, while the other overload
        /// and GetFiletransDialog add chunk sizes to it.
        /// </summary>
        private long FilePathDataLength = 0;
        /// <summary>
        /// Despite its name this holds the cumulative byte count transferred. ATimer_Tick subtracts
        /// the value it saw on the previous tick to get bytes per second.
        /// </summary>
        private long LFilesSpeed = 0;
        /// <summary>
        /// Localized format whose {0} receives the whole-number percentage.
        /// </summary>
        private string topInfoFormat = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_TOP");
        /// <summary>
        /// Value of LFilesSpeed at the previous timer tick. It is reset to 0 when a file starts or
        /// completes, so the next delta is measured from zero.
        /// </summary>
        private long beforeFilesSpeed = 0;
        /// <summary>
        /// Tick counter that ATimer_Tick increments and resets to 1 whenever the byte count goes
        /// backwards.
        /// </summary>
        private int totalTime = 1;
        /// <summary>
        /// Last positive per-second speed. When a tick sees no progress, this is the ceiling for
        /// the value GetRandomSpeed shows instead.
        /// </summary>
        private long oldSpeed = 0;
        private int i = 0;
        /// <summary>
        /// Running total of chunk sizes in FileTransferDialog; it is reset to 0 when it reaches
        /// exactly FC.Length.
        /// </summary>
        private long BufferLength = 0;
        public bool IsShow = false;
        public bool IsLoaded = false;
        /// <summary>
        /// Localized format with two placeholders. LoadedActEvent fills only the second one, with
        /// the file count, to build a multi-file midInfoFormat.
        /// </summary>
        string filesInfoFormat = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_AND_FILES");
        List<FilesContent> lLFC;
        private double v = 0;
        private int gridHeight = 30;
        /// <summary>
        /// Localized format whose {0} receives the current file name. LoadedActEvent may replace it
        /// with a multi-file version that still keeps {0}.
        /// </summary>
        private string midInfoFormat = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_MID");
        /// <summary>
        /// Thread started by StartShowThread. It is aborted when a new one starts or when the
        /// window unloads, so a stale delay cannot unhide the window.
        /// </summary>
        System.Threading.Thread showt;

        /// <summary>
        /// Protobuf description of the file whose progress FileTransferDialog reports; ShowFileInfo
        /// sets it.
        /// </summary>
        FileInfo fC;
        public bool IsPcSend = true;//是否是Pc发起了文件传输
        public bool IsPcDrag = false;//是否是phone端拖拽过来的文件
        /// <summary>
        /// Visibility of the cancel control, exposed through the bindable CanalSend property.
        /// </summary>
        Visibility canalSend = Visibility.Visible;

        /// <summary>
        /// Builds the window topmost and hidden from the taskbar and wires its life-cycle handlers.
        /// The send queue and content list start empty here, so GetFilenames can fill the queue
        /// before the window loads. Message handlers are registered later, in LoadedActEvent.
        /// </summary>
        public FiletransPhoneWindow()
        {
            InitializeComponent();
            this.ShowInTaskbar = false;
            this.Loaded += FiletransWindow_Loaded;
            this.Unloaded += FiletransWindow_Unloaded;
            this.Closed += FiletransPhoneWindow_Closed;
            this.Closing += FiletransPhoneWindow_Closing;
            this.LfileInfos = new List<System.IO.FileInfo>();
            this.LLFC = new List<FilesContent>();
            this.Topmost = true;
        }

        /// <summary>
        /// Runs before Closed. It tells the listener on the "FPW" token that this window is
        /// closing, and raises IsClosed so that the delayed notice thread in LoadedActEvent stays
        /// silent.
        /// </summary>
        private void FiletransPhoneWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
           
            Messenger.Default.Send<NewFiletransCloseMessage>(new NewFiletransCloseMessage(), "FPW");
            IsClosed = true;
        }

        /// <summary>
        /// First hides the transfer mask and re-enables dropping on other windows, undoing what
        /// LoadedActEvent set. The cancel command is sent only when instance is still non-null, so
        /// paths that null it before calling Close skip this step, and a close made any other way
        /// still tells the phone the transfer stopped.
        /// </summary>
        private void FiletransPhoneWindow_Closed(object sender, EventArgs e)
        {
            //发送关闭消息
            Messenger.Default.Send<ShowFileTransferMaskMessage>(new ShowFileTransferMaskMessage() { ShowMask = false });
            Messenger.Default.Send<AllDropStateMessageSameThread>(new AllDropStateMessageSameThread() { AllDrop = true });
            ConstDefine.IsFocusedWindow = false;
            if (instance == null) return;
            try
            {
                // Sending side: the native writer is stopped before the phone is told the send is
                // cancelled, and the current session code goes along with the command.
                if (IsPcSend)
                {
                    //取消pc端文件的发送
                    LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                    FileOpenPcJson ExitConne = new FileOpenPcJson();
                    ExitConne.cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE;
                    ExitConne.sessionCode = ConstDefine.SessionCode;
                    CmdDevData cmd_data = new CmdDevData();
                    cmd_data.cmd_body = JsonHelper.SerializeObject(ExitConne);
                    cmd_data.cmd_type = "file_transfer";
                    CmdDataJson cmd_1 = new CmdDataJson();
                    cmd_1.msg_type = "cmd";
                    cmd_1.msg_body = cmd_data;
                    cmd_1.src_role = "pc";
                    cmd_1.category = "synergy";
                    cmd_1.timestamp = LANBETECMethod.GetTimeStamp();
                    string cmdstr = JsonHelper.SerializeObject(cmd_1);
                    log.Debug(cmdstr);
                    LoadDll.GetInstance().WebSocketSendMessage(cmdstr, cmdstr.Length, 1);

                }
                else
                {
                    // Receiving side: the phone is told first, then the native reader is stopped.
                    // ReceiveCancelByUser stays raised across the native cancel, and a background
                    // thread lowers it again after 500 ms.
                    CmdDevData cmd_data = new CmdDevData();
                    FileOpenPcddJson ExitConne = new FileOpenPcddJson();
                    ExitConne.cmd = FileTran.SEND_FILE_TO_PC_CANCLE;
                    ExitConne.fileServerIp = "192.168.137.1";
                    ExitConne.fileServerPort = 8080;
                    ExitConne.sessionCode = ConstDefine.SessionCode;

                    cmd_data.cmd_body = JsonHelper.SerializeObject(ExitConne);
                    cmd_data.cmd_type = "file_transfer";
                    CmdDataJson cmd_1 = new CmdDataJson();
                    cmd_1.msg_type = "cmd";
                    cmd_1.msg_body = cmd_data;
                    cmd_1.src_role = "pc";
                    cmd_1.category = "synergy";
                    cmd_1.timestamp = LANBETECMethod.GetTimeStamp();
                    string cmdstr = JsonHelper.SerializeObject(cmd_1);
                    log.Debug("C# FilePreviewDialog" + cmdstr);
                    System.Console.WriteLine(cmdstr);
                    LoadDll.GetInstance().WebSocketSendMessage(cmdstr, cmdstr.Length, 1);
                    ConstDefine.ReceiveCancelByUser = true;
                    LoadDll.GetInstance().ICDF_ReadFile_Cancle4Provider();
                    System.Threading.Thread tread = new Thread(() =>
                     {
                         System.Threading.Thread.Sleep(500);
                         ConstDefine.ReceiveCancelByUser = false;
                     });
                    tread.IsBackground = true;
                    tread.Start();

                }

                // Cleared so the next Instance call builds a fresh window instead of returning
                // this closed one.
                instance = null;
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Appends one FileInfo per path to the send queue, in the given order, without touching
        /// the disk. LoadedActEvent later starts sending the first entry, and each completion
        /// removes the head and moves on to the next.
        /// </summary>
        public void GetFilenames(string[] filenames)
        {
            for (int i = 0; i < filenames.Length; i++)
            {
                System.IO.FileInfo fInfoInfo = new System.IO.FileInfo(filenames[i]);
                LfileInfos.Add(fInfoInfo);
            }
        }

        /// <summary>
        /// Starts sending one file. A null argument, which is what an empty queue yields through
        /// FirstOrDefault, marks the transfer as failed and clears the receive flag. Otherwise the
        /// file becomes fInfo, the entry that FileDoneDialog and ProValue_ValueChanged later remove
        /// from the queue, and CreateFileInfo announces it to the phone.
        /// </summary>
        public void WebSocketSendMessageSEND_FILE_TO_PHONE(System.IO.FileInfo fInfor)
        {
            if (fInfor == null)
            {
                IsFail = true;
                ConstDefine.ReciveFileFormPhone = false;
                return;
            }
            fInfo = fInfor;

            CreateFileInfo();
        }


        /// <summary>
        /// Runs on each load, from LoadedActEvent. UnloadEventAct undoes it with Unregister(this).
        /// Only the cancel message is registered without the PhoneToekn token, so it reaches this
        /// window whatever token it is sent with.
        /// </summary>
        private void InitMessage()
        {
            Messenger.Default.Register<FiletransMessage>(this, PhoneToekn, FiletransDialog);
            Messenger.Default.Register<GetFiletransMessage>(this, PhoneToekn, GetFiletransDialog);
            Messenger.Default.Register<FileCancleMessage>(this, PhoneToekn, FileCancleDialog);
            Messenger.Default.Register<FileCreateMessage>(this, PhoneToekn, FileCreateDialog);
            Messenger.Default.Register<FileDoneMessage>(this, PhoneToekn, FileDoneDialog);
            Messenger.Default.Register<FileTranDisMessage>(this, PhoneToekn, FileTranDisConDialog);
            Messenger.Default.Register<FileFailMessage>(this, PhoneToekn, FileFailDialog);
            Messenger.Default.Register<FileTransferMessage>(this, PhoneToekn, FileTransferDialog);
            Messenger.Default.Register<GetPhoneWriteFileMessage>(this, PhoneToekn, GetPhoneWriteFileDialog);
            Messenger.Default.Register<NewFiletransCanalMessage>(this, NewFiletransCanalDialog);
        }



        /// <summary>
        /// Lets another window trigger the same cancel that the cancel button runs.
        /// </summary>
        public void NewFiletransCanalDialog(NewFiletransCanalMessage obj)
        {
            Canal_MouseLeftButtonUpMethod();
        }



        /// <summary>
        /// Shows the window only while it has not yet loaded. With showOpenUI it is shown modally,
        /// so this call blocks until the window closes. Without it, the window is shown modelessly
        /// at 0.01 opacity and moved to -10000,-10000. It then exists and receives messages but is
        /// effectively invisible, and its progress is relayed to another window.
        /// </summary>
        public void ShowFileTran(bool showOpenUI = false)
        {
            this.ShowOpenfileUI = showOpenUI;
            if (showOpenUI)
            {
                DataReportHelper.ReportJ006();
            }
            try
            {
                if (!IsLoaded)
                {
                    // Labels are set before showing so that the first frame reads 0% and zero
                    // bytes sent.
                    TopConInfo = "0";
                    TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                    SendFilesInfo = GetText(0);
                    try
                    {
                        // Errors from setting the owner are swallowed, so the window still shows
                        // without an owner.
                        if (ConstDefine.NewHomeWin != null)
                        {
                            this.Owner = ConstDefine.NewHomeWin;
                        }
                    }
                    catch { }
                    if (ShowOpenfileUI)
                    {
                        this.ShowDialog();
                    }
                    else
                    {
                        if (!IsLoaded)
                        {                           
                            this.Opacity = 0.01;
                            this.Show();
                            this.Left = -10000;
                            this.Top = -10000;
                        }

                    }
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Handles a progress report for a file received from the phone. IsPcDrag is stored on the
        /// calling thread; the rest runs on the UI thread. A non-zero FileData.Length is a normal
        /// progress step, and a zero length is an empty file that completes at once. The catch logs
        /// any error and resets the native receive counter so the next file counts from zero.
        /// </summary>
        public void GetPhoneWriteFileDialog(GetPhoneWriteFileMessage obj)
        {
            this.IsPcDrag = obj.IsDragFromPhone;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {


                    if (obj.FileData?.Length != 0)
                    {
                        FilesInfo = GetText(obj.FileData.Length);
                        // ReceiveLen is a cumulative total, so it replaces the count rather than
                        // being added to it. For example, 524288 received of 2097152 gives 25.
                        FilePathDataLength = obj.ReceiveLen;

                        FilestransInfo = ((double)FilePathDataLength / (double)obj.FileData.Length) * 100;

                        System.Console.WriteLine("FilestransInfo:" + FilestransInfo);

                        // Completion: the phone gets SEND_FILE_TO_PC_DONE, then the file is
                        // placed, revealed or opened. This block runs on each report whose
                        // ReceiveLen has reached the announced length.
                        if (FilePathDataLength >= obj.FileData.Length)
                        {
                            FileOpenPcJson ExitConne = new FileOpenPcJson();
                            ExitConne.cmd = FileTran.SEND_FILE_TO_PC_DONE;
                            CmdDevData cmd_data = new CmdDevData();
                            cmd_data.cmd_body = JsonHelper.SerializeObject(ExitConne);
                            cmd_data.cmd_type = "file_transfer";
                            CmdDataJson cmd_1 = new CmdDataJson();
                            cmd_1.msg_type = "cmd";
                            cmd_1.msg_body = cmd_data;
                            cmd_1.src_role = "pc";
                            cmd_1.category = "synergy";
                            cmd_1.timestamp = LANBETECMethod.GetTimeStamp();
                            string cmdstr = JsonHelper.SerializeObject(cmd_1);
                            LoadDll.GetInstance().WebSocketSendMessage(cmdstr, cmdstr.Length, 1);

                            // The target folder is ConstDefine.Dirname when one was set, otherwise
                            // the user data folder, and in that case OpenFile is raised. Dirname
                            // is cleared afterwards so that the next file does not reuse this
                            // folder.
                            string paths = ConstDefine.Dirname;
                            if (paths == null)
                            {

                                paths = ConstDefine.GetUserDataPath();
                                this.OpenFile = true;
                            }
                            ConstDefine.Dirname = null;

                            // The trailing separator lets ResolveReceivedPath join folder and name
                            // by plain concatenation.
                            if (!paths.EndsWith(@"\"))
                            {
                                paths = paths + @"\";
                            }

                            log.Debug("GetPhoneWriteFileDialog  -- paths" + paths);
                            if (!Directory.Exists(paths))
                            {
                                Directory.CreateDirectory(paths);

                            }
                            LoadDll.GetInstance().ResetReceiveLength();

                            // A null result means the received name resolves outside the target
                            // folder. Throwing skips the reveal and open steps, and the catch
                            // below logs the error and resets the counter. The DONE command has
                            // already gone out by this point.
                            string receivedFile = ResolveReceivedPath(paths, obj.FileData.Info);
                            if (receivedFile == null)
                            {
                                throw new InvalidDataException("Received file name is outside the target folder: " + obj.FileData.Info);
                            }

                            // This condition and the next one are exact complements, so each
                            // completed file is either revealed in Explorer or opened, never both.
                            if (!(obj.FileData?.Flag == 8) && !ConstDefine.OpenFile)
                            {
                                Commonlib.NativeMethods.ExplorerFile(receivedFile);
                                this.OpenFile = false;
                            }

                            if (obj.FileData?.Flag == 8 || ConstDefine.OpenFile)
                            {
                                DataReportHelper.ReportJ007();
                                log.Debug("ConstDefine.OpenFile");

                                // Holds the launched process for the edit watcher below. It stays
                                // null when opening falls back to Explorer or the command helper.
                                Process target = null;
                                try
                                {
                                    // Without IsSupportDFM the file is started directly through
                                    // the shell. With it, the native shared-file call is given a
                                    // callback that polls every 100 ms until OpenFilePhonePath is
                                    // no longer "" and then starts the path it receives.
                                    // waiter.Wait holds this dispatcher call until that completes.
                                    if (!ConstDefine.IsSupportDFM)
                                        target = Process.Start(receivedFile);
                                    else
                                    {
                                        var waiter = LoadDll.GetInstance().HeyCast_Mulit_SetFileShared(ConstDefine.OpenFilePhonePath,
                                            (path) =>
                                            {
                                                while (ConstDefine.OpenFilePhonePath == "")
                                                {
                                                    Thread.Sleep(100);
                                                }
                                                target = Process.Start(path);
                                            });
                                        waiter.Wait();
                                    }
                                }
                                catch (System.ComponentModel.Win32Exception exe)
                                {
                                    log.Debug("exe.NativeErrorCode:" + exe.NativeErrorCode);
                                    // Native error code 1155 falls back to opening the file
                                    // through Explorer. Any other Win32 error runs the path
                                    // through the command helper on a background thread, quoted
                                    // after stripping its own quotes: a name containing "a"
                                    // becomes a quoted path containing just a.
                                    if (exe.NativeErrorCode == 1155)
                                    {
                                        ExecCommand.RunTargetAppDebug("Explorer.exe", receivedFile, "", false);
                                    }
                                    else
                                    {
                                        Thread proctread = new Thread((o) => { ExecCommand.executeCmd("\"" + o.ToString().Replace("\"", "") + "\""); });
                                        proctread.IsBackground = true;
                                        proctread.Start(receivedFile);
                                    }
                                }
                                catch
                                {
                                    ExecCommand.RunTargetAppDebug("Explorer.exe", receivedFile, "", false);
                                }

                                // Only when the phone supplied a Uri is the opened file watched
                                // for edits, so that a saved change can be sent back to that phone
                                // path.
                                if (obj.FileData != null && !string.IsNullOrEmpty(obj.FileData.Uri))
                                {

                                    FileEditWatcherHelper fileWatch = (new FileEditWatcherHelper()
                                    {
                                        FilePath = paths,
                                        FileName = obj.FileData.Info,
                                        TargetProcess = target,
                                        FilePhonePath = obj.FileData?.Uri
                                    });

                                    // Reset after the watcher has captured the phone path, so the
                                    // next open starts polling from an empty value again.
                                    ConstDefine.OpenFilePhonePath = string.Empty;

                                    // Runs on FiletransWindow's dispatcher whenever the watcher
                                    // reports a save. The edited file is queued there unless an
                                    // entry with the same local path and phone path is already
                                    // waiting, not yet sending. That window is then shown modally
                                    // only while the connection state is online or offline and it
                                    // is not already showing, owned by the case window when one
                                    // exists, otherwise by the home window.
                                    fileWatch.SaveAction = (path, phonePath) =>
                                    {
                                        FiletransWindow.Instance.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            try
                                            {
                                                AppDefineFileInfo file = new AppDefineFileInfo()
                                                {
                                                    TargetFileInfo = new System.IO.FileInfo(path),
                                                    PhoneFullPath = phonePath,
                                                    FilePath = path
                                                };
                                                var source = FiletransWindow.Instance.LfileInfos.Where(o => o.FilePath == path && o.PhoneFullPath == phonePath && o.IsSending == false).FirstOrDefault();
                                                if (source == null)
                                                {
                                                    FiletransWindow.Instance.LfileInfos.Add(file);
                                                }
                                                if (ConstDefine.ConningState != ConnState.online
                                                && ConstDefine.ConningState != ConnState.offline)
                                                {
                                                    return;
                                                }

                                                if (FiletransWindow.instance != null && FiletransWindow.instance.IsShow)
                                                {
                                                    return;
                                                }

                                                if (ConstDefine.CaseWindow != null)
                                                {
                                                    FiletransWindow.Instance.Owner = ConstDefine.CaseWindow;
                                                }
                                                else
                                                {
                                                    FiletransWindow.Instance.Owner = NewHomeWindow.Instance;
                                                }
                                                FiletransWindow.Instance.ShowDialog();
                                            }
                                            catch
                                            {
                                            }
                                        }));
                                    };

                                    fileWatch.StartWatcher();
                                }

                                // After opening, the phone gets PLAY_FILE_ON_PC_DONE under
                                // cmd_type "file_open" with the current session code.
                                // ConstDefine.OpenFile is then lowered so the next received file
                                // is revealed instead, unless its flag asks otherwise.
                                FileOpenPcddJson OpenDone = new FileOpenPcddJson();
                                OpenDone.cmd = FileTran.PLAY_FILE_ON_PC_DONE;
                                OpenDone.fileServerIp = "192.168.137.1";
                                OpenDone.fileServerPort = 8080;
                                OpenDone.sessionCode = ConstDefine.SessionCode;
                                CmdDevData cmd_data1 = new CmdDevData();
                                cmd_data1.cmd_body = JsonHelper.SerializeObject(OpenDone);
                                cmd_data1.cmd_type = "file_open";
                                CmdDataJson cmd_11 = new CmdDataJson();
                                cmd_11.msg_type = "cmd";
                                cmd_11.msg_body = cmd_data1;
                                cmd_11.src_role = "pc";
                                cmd_11.category = "synergy";
                                cmd_11.timestamp = LANBETECMethod.GetTimeStamp();
                                string cmdstr1 = JsonHelper.SerializeObject(cmd_11);
                                System.Console.WriteLine(cmdstr1);
                                LoadDll.GetInstance().WebSocketSendMessage(cmdstr1, cmdstr1.Length, 1);
                                ConstDefine.OpenFile = false;
                            }
                            log.Debug("OpenFile" + this.OpenFile + "ConstDefine.OpenFile" + ConstDefine.OpenFile);
                            paths = null;
                        }
                        // The cast truncates, so 99.9 shows "99"; only a report that reaches the
                        // full length shows 100.
                        TopConInfo = ((int)FilestransInfo).ToString();
                        TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                        SendFilesInfo = GetText(FilePathDataLength);
                        LFilesSpeed = FilePathDataLength;
                        string fileName = obj.FileData.Info;
                        // For opened files only the last path segment is shown: "docs\a.txt"
                        // becomes "a.txt", and MidConInfo also carries it.
                        if (obj.FileData?.Flag == 8 || ConstDefine.OpenFile)
                        {
                            if (fileName.Contains("\\"))
                            {
                                fileName = fileName.Substring(fileName.LastIndexOf(@"\") + 1);
                            }

                            MidConInfo = fileName;
                        }
                        MidConInfoDes = string.Format(midInfoFormat, fileName);

                        log.Debug("GetPhoneWriteFileDialog：length:" + FilesInfo + "TopConInfo：" + TopConInfo + "TopConInfoDes:" + TopConInfoDes + "SendFilesInfo:" + SendFilesInfo + "LFilesSpeed:" + LFilesSpeed.ToString() + "MidConInfoDes:" + MidConInfoDes);

                        // At completion the timer baseline drops to zero, so the next tick
                        // measures from zero.
                        if (FilePathDataLength >= obj.FileData.Length)
                        {
                            beforeFilesSpeed = 0;
                        }

                        // CurrentfilePath is always resolved against the user data folder,
                        // whatever Dirname chose. A name outside that folder becomes "", so
                        // FileFailDialog then deletes nothing.
                        var fullPathData = ConstDefine.GetUserDataPath();
                        if (!fullPathData.EndsWith(@"\"))
                        {
                            fullPathData = fullPathData + @"\";
                        }
                        CurrentfilePath = ResolveReceivedPath(fullPathData, obj.FileData.Info) ?? "";
                    }
                    else if (obj.FileData?.Length == 0)
                    {
                        FilesInfo = GetText(obj.FileData.Length);
                        FilePathDataLength = obj.ReceiveLen;

                        FilestransInfo = 100;


                        FileOpenPcJson ExitConne = new FileOpenPcJson();
                        ExitConne.cmd = FileTran.SEND_FILE_TO_PC_DONE;
                        CmdDevData cmd_data = new CmdDevData();
                        cmd_data.cmd_body = JsonHelper.SerializeObject(ExitConne);
                        cmd_data.cmd_type = "file_transfer";
                        CmdDataJson cmd_1 = new CmdDataJson();
                        cmd_1.msg_type = "cmd";
                        cmd_1.msg_body = cmd_data;
                        cmd_1.src_role = "pc";
                        cmd_1.category = "synergy";
                        cmd_1.timestamp = LANBETECMethod.GetTimeStamp();
                        string cmdstr = JsonHelper.SerializeObject(cmd_1);
                        LoadDll.GetInstance().WebSocketSendMessage(cmdstr, cmdstr.Length, 1);

                        string paths = ConstDefine.Dirname;
                        if (paths == null)
                        {

                            paths = ConstDefine.GetUserDataPath();
                            this.OpenFile = true;
                        }
                        ConstDefine.Dirname = null;

                        if (!paths.EndsWith(@"\"))
                        {
                            paths = paths + @"\";
                        }

                        log.Debug("GetPhoneWriteFileDialog  -- paths" + paths);
                        if (!Directory.Exists(paths))
                        {
                            Directory.CreateDirectory(paths);

                        }
                        LoadDll.GetInstance().ResetReceiveLength();

                        string receivedFile = ResolveReceivedPath(paths, obj.FileData.Info);
                        if (receivedFile == null)
                        {
                            throw new InvalidDataException("Received file name is outside the target folder: " + obj.FileData.Info);
                        }

                        // As in the non-empty branch, the open condition below is the exact
                        // complement of this reveal condition.
                        if (obj.FileData?.Flag != 8 && !ConstDefine.OpenFile)
                        {
                            Commonlib.NativeMethods.ExplorerFile(receivedFile);
                            this.OpenFile = false;
                        }

                        if (obj.FileData?.Flag == 8 || ConstDefine.OpenFile)
                        {
                            DataReportHelper.ReportJ007();
                            log.Debug("ConstDefine.OpenFile");

                            Process target = null;
                            try
                            {
                                if (!ConstDefine.IsSupportDFM)
                                    target = Process.Start(receivedFile);
                                else
                                {
                                    var waiter = LoadDll.GetInstance().HeyCast_Mulit_SetFileShared(ConstDefine.OpenFilePhonePath,
                                        (path) =>
                                        {
                                            while (ConstDefine.OpenFilePhonePath == "")
                                            {
                                                Thread.Sleep(100);
                                            }
                                            target = Process.Start(path);
                                        });
                                    waiter.Wait();
                                }
                            }
                            catch (System.ComponentModel.Win32Exception exe)
                            {
                                log.Debug("exe.NativeErrorCode:" + exe.NativeErrorCode);
                                if (exe.NativeErrorCode == 1155)
                                {
                                    ExecCommand.RunTargetAppDebug("Explorer.exe", receivedFile, "", false);
                                }
                                else
                                {
                                    Thread proctread = new Thread((o) => { ExecCommand.executeCmd("\"" + o.ToString().Replace("\"", "") + "\""); });
                                    proctread.IsBackground = true;
                                    proctread.Start(receivedFile);
                                }
                            }
                            catch
                            {
                                ExecCommand.RunTargetAppDebug("Explorer.exe", receivedFile, "", false);
                            }

                            if (obj.FileData != null && !string.IsNullOrEmpty(obj.FileData.Uri))
                            {

                                FileEditWatcherHelper fileWatch = (new FileEditWatcherHelper()
                                {
                                    FilePath = paths,
                                    FileName = obj.FileData.Info,
                                    TargetProcess = target,
                                    FilePhonePath = obj.FileData?.Uri
                                });

                                ConstDefine.OpenFilePhonePath = string.Empty;
                                fileWatch.SaveAction = (path, phonePath) =>
                                {
                                    FiletransWindow.Instance.Dispatcher.BeginInvoke(new Action(() =>
                                     {
                                         try
                                         {
                                             AppDefineFileInfo file = new AppDefineFileInfo()
                                             {
                                                 TargetFileInfo = new System.IO.FileInfo(path),
                                                 PhoneFullPath = phonePath,
                                                 FilePath = path
                                             };
                                             var source = FiletransWindow.Instance.LfileInfos.Where(o => o.FilePath == path && o.PhoneFullPath == phonePath && o.IsSending == false).FirstOrDefault();
                                             if (source == null)
                                             {
                                                 FiletransWindow.Instance.LfileInfos.Add(file);
                                             }
                                             if (ConstDefine.ConningState != ConnState.online
                                             && ConstDefine.ConningState != ConnState.offline)
                                             {
                                                 return;
                                             }

                                             if (FiletransWindow.instance != null && FiletransWindow.instance.IsShow)
                                             {
                                                 return;
                                             }

                                             if (ConstDefine.CaseWindow != null)
                                             {
                                                 FiletransWindow.Instance.Owner = ConstDefine.CaseWindow;
                                             }
                                             else
                                             {
                                                 FiletransWindow.Instance.Owner = NewHomeWindow.Instance;
                                             }
                                             FiletransWindow.Instance.ShowDialog();
                                         }
                                         catch
                                         {
                                         }
                                     }));
                                };

                                fileWatch.StartWatcher();
                            }

                            FileOpenPcddJson OpenDone = new FileOpenPcddJson();
                            OpenDone.cmd = FileTran.PLAY_FILE_ON_PC_DONE;
                            OpenDone.fileServerIp = "192.168.137.1";
                            OpenDone.fileServerPort = 8080;
                            // This empty-file path sends PhoneSessionCode where the non-empty path
                            // sends SessionCode.
                            OpenDone.sessionCode = ConstDefine.PhoneSessionCode;
                            CmdDevData cmd_data1 = new CmdDevData();
                            cmd_data1.cmd_body = JsonHelper.SerializeObject(OpenDone);
                            cmd_data1.cmd_type = "file_open";
                            CmdDataJson cmd_11 = new CmdDataJson();
                            cmd_11.msg_type = "cmd";
                            cmd_11.msg_body = cmd_data1;
                            cmd_11.src_role = "pc";
                            cmd_11.category = "synergy";
                            cmd_11.timestamp = LANBETECMethod.GetTimeStamp();
                            string cmdstr1 = JsonHelper.SerializeObject(cmd_11);
                            System.Console.WriteLine(cmdstr1);
                            LoadDll.GetInstance().WebSocketSendMessage(cmdstr1, cmdstr1.Length, 1);
                            ConstDefine.OpenFile = false;
                        }
                        log.Debug("OpenFile" + this.OpenFile + "ConstDefine.OpenFile" + ConstDefine.OpenFile);
                        paths = null;

                        // Labels are refreshed after completion; here FilestransInfo is 100, so
                        // the top label reads 100.
                        TopConInfo = ((int)FilestransInfo).ToString();
                        TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                        SendFilesInfo = GetText(FilePathDataLength);
                        LFilesSpeed = FilePathDataLength;
                        string fileName = obj.FileData.Info;
                        MidConInfoDes = string.Format(midInfoFormat, fileName);

                        log.Debug("GetPhoneWriteFileDialog：length:" + FilesInfo + "TopConInfo：" + TopConInfo + "TopConInfoDes:" + TopConInfoDes + "SendFilesInfo:" + SendFilesInfo + "LFilesSpeed:" + LFilesSpeed.ToString() + "MidConInfoDes:" + MidConInfoDes);

                        var fullPathData = ConstDefine.GetUserDataPath();
                        if (!fullPathData.EndsWith(@"\"))
                        {
                            fullPathData = fullPathData + @"\";
                        }
                        // Same rule as the non-empty branch: a name outside the user data folder
                        // leaves CurrentfilePath empty.
                        CurrentfilePath = ResolveReceivedPath(fullPathData, obj.FileData.Info) ?? "";

                    }

                    else
                    {
                        MidConInfoDes = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                        CanalInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                        LoadDll.GetInstance().ResetReceiveLength();

                    }

                }
                catch (Exception ex)
                {
                    log.Debug("FiletransDialog" + ex.ToString());
                    LoadDll.GetInstance().ResetReceiveLength();

                }
            }));
        }


        /// <summary>
        /// Chunk-based variant: each call adds the buffer's length instead of taking a cumulative
        /// total, so every chunk must arrive exactly once. For example, a 3000-byte file in
        /// 1000-byte chunks shows 33, 66 and 100, and the DONE command goes out once the sum
        /// reaches the length.
        /// </summary>
        public void GetPhoneWriteFileDialog(FileData FileData, bool isPhonetoPC)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {


                    if (FileData?.Length != 0)
                    {
                        FilesInfo = GetText(FileData.Length);
                        FilePathDataLength = FilePathDataLength + FileData.Buffer.Length;

                        // The percentage is computed the same way in both branches; only reaching
                        // the full length also sends SEND_FILE_TO_PC_DONE, and that command
                        // carries no timestamp.
                        if (FilePathDataLength >= FileData.Length)
                        {
                            FileOpenPcJson ExitConne = new FileOpenPcJson();
                            ExitConne.cmd = FileTran.SEND_FILE_TO_PC_DONE;
                            ExitConne.sessionCode = ConstDefine.SessionCode;
                            CmdDevData cmd_data = new CmdDevData();
                            cmd_data.cmd_body = JsonHelper.SerializeObject(ExitConne);
                            cmd_data.cmd_type = "file_transfer";
                            CmdDataJson cmd_1 = new CmdDataJson();
                            cmd_1.msg_type = "cmd";
                            cmd_1.msg_body = cmd_data;
                            cmd_1.src_role = "pc";
                            cmd_1.category = "synergy";
                            string cmdstr = JsonHelper.SerializeObject(cmd_1);
                            LoadDll.GetInstance().WebSocketSendMessage(cmdstr, cmdstr.Length, 1);
                            FilestransInfo = ((double)FilePathDataLength / (double)FileData.Length) * 100;
                        }
                        else
                        {
                            FilestransInfo = ((double)FilePathDataLength / (double)FileData.Length) * 100;

                        }
                        TopConInfo = ((int)FilestransInfo).ToString();
                        TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                        SendFilesInfo = GetText(FilePathDataLength);
                        LFilesSpeed = FilePathDataLength;
                        MidConInfoDes = string.Format(midInfoFormat, FileData.Info);

                        log.Debug("GetPhoneWriteFileDialog：" + FilesInfo + TopConInfo + TopConInfoDes + SendFilesInfo + LFilesSpeed.ToString() + MidConInfoDes);
                    }
                    else
                    {
                        MidConInfoDes = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                        CanalInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                    }

                }
                catch (Exception ex)
                {
                    log.Debug("FiletransDialog" + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// Writes received chunks straight to disk on the UI thread. The target is the Dirname
        /// folder, or the user data folder when Dirname is null, joined with the chunk's name. A
        /// null result drops the chunk without writing anything.
        /// </summary>
        private void GetFiletransDialog(GetFiletransMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The named file is written only inside the receive folder.
                string receivePath = FiletransWindow.GetPathInFolder(ConstDefine.Dirname ?? ConstDefine.GetUserDataPath(), obj.FileDatar.info);
                if (receivePath == null)
                {
                    return;
                }
                // With a stream already open for the same name and a non-zero length, the chunk is
                // appended. A different name starts a new file with FileMode.Create, which
                // truncates any existing file, and resets the count.
                if (FilePathData != null && fs != null && obj.FileDatar.length != 0)
                {
                    if (FilePathData == obj.FileDatar.info)
                    {
                        fs.Write(obj.FileDatar.buffer, 0, obj.FileDatar.buffer.Length);
                        FilePathDataLength += obj.FileDatar.buffer.Length;

                        if (obj.FileDatar.length != 0)
                        {
                            // ToString("00") rounds and pads instead of truncating: 2 of 3 equal
                            // chunks gives 66.67, shown as "67", and 5.2 shows "05".
                            FilestransInfo = ((double)FilePathDataLength / obj.FileDatar.length) * 100;
                            TopConInfo = FilestransInfo.ToString("00");
                            FilesInfo = GetText(FilePathDataLength);
                            // The speed label shows the size of the last chunk followed by /S.
                            FilesSpeed = GetText(obj.FileDatar.buffer.Length) + " /S";
                            SendFilesInfo = GetText(obj.FileDatar.length);
                        }
                    }
                    else
                    {
                        fs = new FileStream(receivePath, FileMode.Create, FileAccess.Write);
                        FilePathData = obj.FileDatar.info;
                        FilePathDataLength = 0;
                        fs.Write(obj.FileDatar.buffer, 0, obj.FileDatar.buffer.Length);
                        FilePathDataLength += obj.FileDatar.buffer.Length;
                    }

                }
                else
                {
                    // No open stream, or a zero-length announcement: the file is created, and the
                    // first chunk is written only when the announced length is non-zero, so an
                    // empty transfer leaves an empty file.
                    fs = new FileStream(receivePath, FileMode.Create, FileAccess.Write);
                    FilePathData = obj.FileDatar.info;
                    FilePathDataLength = 0;
                    if (obj.FileDatar.length != 0)
                    {
                        fs.Write(obj.FileDatar.buffer, 0, obj.FileDatar.buffer.Length);
                        FilePathDataLength += obj.FileDatar.buffer.Length;
                    }

                }
                // For a zero-length file the count stays 0, so the stream closes right after it is
                // created.
                if (obj.FileDatar.length == FilePathDataLength)
                {
                    fs.Close();//文件write后释放
                }
            }));
        }

        /// <summary>
        /// Lazily creates the window under a double-checked lock. The setter and the many direct
        /// writes to instance bypass the lock.
        /// </summary>
        public static FiletransPhoneWindow Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locke)
                    {
                        if (instance == null)
                        {
                            instance = new FiletransPhoneWindow();
                        }
                    }
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Speed is the cumulative count minus its value at the previous tick. For example,
        /// 3,000,000 then 4,048,576 bytes gives 1,048,576, shown as "1.0 MB /S".
        /// </summary>
        void ATimer_Tick(object sender, EventArgs e)
        {
            System.Console.WriteLine("==========speed is :LFilesSpeed:" + LFilesSpeed + ";beforeFilesSpeed:" + beforeFilesSpeed);
            // The count goes backwards when a new file restarts it, so the baseline drops to zero
            // and the delta becomes the new file's count.
            if (LFilesSpeed < beforeFilesSpeed)
            {
                beforeFilesSpeed = 0;
                totalTime = 1;
            }
            long speed = LFilesSpeed - beforeFilesSpeed;
            if (speed > 0)
            {
                oldSpeed = speed;

                FilesSpeed = GetText(speed) + " /S";
            }
            else
            {
                // With no progress this tick, the previous speed is re-drawn through
                // GetRandomSpeed instead of showing 0; before any real measurement the base is 0
                // and stays 0. Repeated stalled ticks shrink the value, because each draw falls
                // below the last one, down to 1.
                if (beforeFilesSpeed == 0)
                {
                    oldSpeed = 0;
                }
                oldSpeed = GetRandomSpeed(oldSpeed);
                FilesSpeed = GetText(oldSpeed) + " /S";
                log.Debug("vitural speed:" + oldSpeed);
            }
            totalTime++;
            beforeFilesSpeed = LFilesSpeed;
        }

        /// <summary>
        /// Returns a value from half of maxSpeed up to maxSpeed minus one, because Random.Next
        /// excludes its upper bound: 1000 gives 500 to 999. 0 returns 0 and 1 returns 1. A value
        /// above int.MaxValue makes Convert.ToInt32 throw, and the catch then returns maxSpeed
        /// unchanged.
        /// </summary>
        private long GetRandomSpeed(long maxSpeed)
        {
            if (maxSpeed == 0)
            {
                return 0;
            }

            long minSpeed = maxSpeed / 2;
            if (minSpeed == 0)
            {
                return maxSpeed;
            }
            try
            {
                Random r = new Random();

                return (long)r.Next(Convert.ToInt32(minSpeed), Convert.ToInt32(maxSpeed));
            }
            catch
            {
                return maxSpeed;
            }
        }

        /// <summary>
        /// The phone's reply to the create request from CreateFileInfo. Status 0 with a current
        /// file and a non-empty phone path starts the native write, using the local full path, the
        /// length and the phone's Uri. Any other reply posts FileFailMessage on PhoneToekn, which
        /// this window's FileFailDialog receives.
        /// </summary>
        public void FileCreateDialog(FileCreateMessage obj)
        {
            log.Debug("FiletransPhoneWindow==============FileCreateDialog");
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (obj.Fr.Status == 0 && FInfo != null && !string.IsNullOrEmpty(obj.Fr.File))
                    {
                        var tempInfo = FInfo;

                        FileInfo model = new FileInfo();
                        // The UTF-8 round trip keeps the text unchanged; TrimEnd removes any
                        // trailing NUL characters.
                        model.Filepath = System.Text.Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(tempInfo.FullName)).TrimEnd('\0');
                        model.Length = tempInfo.Length;
                        model.Uri = System.Text.Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(obj.Fr.File)).TrimEnd('\0');
                        log.Debug(JsonHelper.SerializeObject(model));
                        // CalculateSize gives the exact encoded length, so the protobuf message
                        // fills the array completely.
                        byte[] msg = new byte[model.CalculateSize()];
                        using (CodedOutputStream output = new CodedOutputStream(msg))
                        {
                            model.WriteTo(output);
                        }
                        LoadDll.GetInstance().WriteFileInfo(msg, msg.Length, string.Empty);
                    }
                    else
                    {
                        Messenger.Default.Send<FileFailMessage>(new FileFailMessage(), PhoneToekn);

                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                }

            }));
        }

        /// <summary>
        /// Progress reports for a file being sent. With status 0 the percentage is the reported
        /// bytes over the file length: 256 of 1024 gives 25. Status 2 disconnects the native file
        /// channel and re-announces the current file through CreateFileInfo. Any other case,
        /// including status 0 for an empty file, shows the failure text.
        /// </summary>
        private void FiletransDialog(FiletransMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (obj.FileStatus.Status == 0 && FInfo != null && FInfo.Length != 0)
                    {
                        FilesInfo = GetText(FInfo.Length);

                        FilestransInfo = ((double)obj.FileStatus.Length / (double)FInfo.Length) * 100;
                        TopConInfo = ((int)FilestransInfo).ToString();
                        TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                        SendFilesInfo = GetText(obj.FileStatus.Length);

                        LFilesSpeed = obj.FileStatus.Length;

                        MidConInfoDes = string.Format(midInfoFormat, FInfo.Name);
                    }
                    else if (obj.FileStatus.Status == 2)
                    {
                        LoadDll.CS_API_ICDF_File_DisConnect();
                        CreateFileInfo();
                    }
                    else
                    {

                        MidConInfoDes = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                        CanalInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");

                    }

                }
                catch (Exception ex)
                {
                    log.Debug("FiletransDialog" + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// Progress for the file described by FC, which ShowFileInfo sets. obj.FileData.Length is
        /// treated as the cumulative count, while BufferLength sums the buffer sizes and resets to
        /// 0 when it exactly equals FC.Length.
        /// </summary>
        private void FileTransferDialog(FileTransferMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (FC != null && FC.Length != 0)
                    {
                        FilesInfo = GetText(FC.Length);

                        FilestransInfo = ((double)obj.FileData.Length / (double)FC.Length) * 100;


                        BufferLength += obj.FileData.Buffer.Length;

                        if (BufferLength == FC.Length)
                        {


                            BufferLength = 0;
                        }

                        TopConInfo = ((int)FilestransInfo).ToString();
                        TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                        SendFilesInfo = GetText(obj.FileData.Length);

                        LFilesSpeed = obj.FileData.Length;

                        MidConInfoDes = string.Format(midInfoFormat, FC.Uri);
                    }
                    else
                    {
                        MidConInfoDes = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                        CanalInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                    }

                }
                catch (Exception ex)
                {
                    log.Debug("FiletransDialog" + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// The other side cancelled. The bar turns grey and the failure text appears. In open-file
        /// mode the phone gets PLAY_FILE_ON_PC_CANCLE. Otherwise it gets SEND_FILE_TO_PHONE_CANCLE,
        /// and the message's session code, or null when it has none, becomes the shared session
        /// code. The finally block disconnects the native file channel even when an earlier step
        /// threw.
        /// </summary>
        private void FileCancleDialog(FileCancleMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    try
                    {
                        CanalSend = Visibility.Collapsed;
                        ProValue.Foreground = new SolidColorBrush(Color.FromRgb(136, 136, 136));
                        MidConInfoDes = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                        CanalInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                        CanalSend = Visibility.Visible;
                        if (ShowOpenfileUI || ConstDefine.OpenFile)
                        {
                            FileOpenPcddJson OpenCancle = new FileOpenPcddJson();
                            OpenCancle.cmd = FileTran.PLAY_FILE_ON_PC_CANCLE;
                            OpenCancle.fileServerIp = "192.168.137.1";
                            OpenCancle.fileServerPort = 8080;
                            OpenCancle.sessionCode = ConstDefine.SessionCode;
                            CmdDevData cmd_data = new CmdDevData();
                            cmd_data.cmd_body = JsonHelper.SerializeObject(OpenCancle);
                            cmd_data.cmd_type = "file_open";
                            CmdDataJson cmd_1 = new CmdDataJson();
                            cmd_1.msg_type = "cmd";
                            cmd_1.msg_body = cmd_data;
                            cmd_1.src_role = "pc";
                            cmd_1.category = "synergy";
                            cmd_1.timestamp = LANBETECMethod.GetTimeStamp();
                            string cmdstr = JsonHelper.SerializeObject(cmd_1);
                            System.Console.WriteLine(cmdstr);
                            LoadDll.GetInstance().WebSocketSendMessage(cmdstr, cmdstr.Length, 1);
                        }
                        else
                        {
                            FileOpenPcJson ExitConne = new FileOpenPcJson();
                            ExitConne.cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE;
                            ConstDefine.SessionCode = obj.FOPJ?.sessionCode;
                            CmdDevData cmd_data = new CmdDevData();
                            cmd_data.cmd_body = JsonHelper.SerializeObject(ExitConne);
                            cmd_data.cmd_type = "file_transfer";
                            CmdDataJson cmd_1 = new CmdDataJson();
                            cmd_1.msg_type = "cmd";
                            cmd_1.msg_body = cmd_data;
                            cmd_1.src_role = "pc";
                            cmd_1.category = "synergy";
                            cmd_1.timestamp = LANBETECMethod.GetTimeStamp();
                            log.Debug("FileCancleDialog");
                            string cmdstr = JsonHelper.SerializeObject(cmd_1);
                            log.Debug(cmdstr);
                            LoadDll.GetInstance().WebSocketSendMessage(cmdstr, cmdstr.Length, 1);
                        }
                        // The native cancel follows the direction. For receiving, a background
                        // thread lowers ReceiveCancelByUser after one second; this handler does
                        // not raise that flag itself.
                        if (IsPcSend)
                        {
                            LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                        }
                        else
                        {
                            LoadDll.GetInstance().ICDF_ReadFile_Cancle4Provider();
                            System.Threading.Thread tread = new Thread(() =>
                            {
                                System.Threading.Thread.Sleep(1000);
                                ConstDefine.ReceiveCancelByUser = false;
                            });
                            tread.IsBackground = true;
                            tread.Start();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    LoadDll.CS_API_ICDF_File_DisConnect();
                }
            }));
        }

        /// <summary>
        /// A transfer failed. In open-file mode a single popup is shown; if a popup with the
        /// disconnect tag is already open, nothing more is shown. Closing the popup then closes
        /// this window. The bar turns grey and the taskbar shows an error state. The partial file
        /// at CurrentfilePath is then deleted on the calling thread.
        /// </summary>
        private void FileFailDialog(FileFailMessage obj)
        {
            try
            {
                if (ShowOpenfileUI)
                {
                    DataReportHelper.ReportJ008();
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The popups created below carry the same tag, so a second failure while
                        // one is open returns here without stacking another popup.
                        foreach (object win in Application.Current.Windows)
                        {
                            PopUpWindow openPop = win as PopUpWindow;
                            if (openPop != null && openPop.PopTag == ConstDefine.POP_WINDOW_TAG_DISCONNECT)
                            {
                                log.Debug("repeat FileFailMessage");
                                return;
                            }
                        }
                        // IsDisconnect chooses the popup's content text; the title and button text
                        // are the same in both cases.
                        if (obj.IsDisconnect)
                        {
                            string title = LANBETECMethod.GetLanguageText("OPEN_FAILED_TITLE");
                            string content = LANBETECMethod.GetLanguageText("OPEN_FAILED_CONTENT");
                            string button = LANBETECMethod.GetLanguageText("OPEN_FAILED_BUT");
                            PopUpWindow pop = new PopUpWindow(title, content, button, null, Visibility.Collapsed, true);
                            pop.PopTag = ConstDefine.POP_WINDOW_TAG_DISCONNECT;
                            pop.Topmost = true;
                            pop.ShowDialog();
                        }
                        else
                        {
                            string title = LANBETECMethod.GetLanguageText("OPEN_FAILED_TITLE");
                            string content = LANBETECMethod.GetLanguageText("OPEN_FAILED_COMMENT");
                            string button = LANBETECMethod.GetLanguageText("OPEN_FAILED_BUT");
                            PopUpWindow pop = new PopUpWindow(title, content, button, null, Visibility.Collapsed, true);
                            pop.PopTag = ConstDefine.POP_WINDOW_TAG_DISCONNECT;
                            pop.Topmost = true;
                            pop.ShowDialog();
                        }
                        // ShowDialog blocks until the popup closes, so the window is notified,
                        // cleared and closed only after the user dismisses it.
                        try
                        {
                            Messenger.Default.Send<NewFiletransFailMessage>(new NewFiletransFailMessage(), "FPW");
                            instance = null;
                            Close();
                        }
                        catch
                        {
                        }
                    }));
                }
                else
                {
                    Messenger.Default.Send<NewFiletransFailMessage>(new NewFiletransFailMessage(), "FPW");
                    DataReportHelper.ReportJ005();
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Broadcasts the failed result to other listeners.
                    Messenger.Default.Send<FileTransferOk>(new FileTransferOk() { fileResult = FileResult.Fail });
                    ProValue.Foreground = new SolidColorBrush(Color.FromRgb(136, 136, 136));
                    MidConInfoDes = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                    CanalInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                    try
                    {
                        this.taskBarItemInfo1.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Error;
                    }
                    catch
                    {
                    }
                }));
                // If the delete throws, a foreground thread retries five seconds later.
                if (!string.IsNullOrEmpty(CurrentfilePath))
                {
                    try
                    {
                        if (File.Exists(CurrentfilePath))
                        {
                            File.Delete(CurrentfilePath);
                        }
                    }
                    catch (Exception)
                    {
                        Thread deleteThread = new Thread(() =>
                        {
                            try
                            {
                                Thread.Sleep(5000);
                                try
                                {
                                    if (File.Exists(CurrentfilePath))
                                    {
                                        File.Delete(CurrentfilePath);
                                    }
                                }
                                catch
                                {
                                    //删除推迟到重启
                                    MoveFileEx(CurrentfilePath, null, 4);
                                }
                            }
                            catch
                            {
                            }
                        });
                        deleteThread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Removes the current file from the queue, then closes the window if the queue is empty or
        /// sends the next head. For example, with a queue of a and b, finishing a sends b.
        /// CreateFileInfo posts this message directly for empty files.
        /// </summary>
        private void FileDoneDialog(FileDoneMessage obj)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LfileInfos.Remove(fInfo);
                    if (LfileInfos.Count < 1)
                    {
                        instance = null;
                        Close();
                    }
                    else
                    {
                        WebSocketSendMessageSEND_FILE_TO_PHONE(LfileInfos.FirstOrDefault());
                    }
                    log.Debug("FileDoneDialog");
                }));
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// The show thread is aborted so its two-second delay cannot make an unloaded window
        /// visible.
        /// </summary>
        private void FiletransWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            UnloadEventAct();
            try
            {
                if (showt != null)
                {
                    showt.Abort();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Passes ConstDefine.paths to the native store as UTF-8 bytes, unregisters every Messenger
        /// handler so this window stops reacting to transfer messages, and stops the speed timer.
        /// </summary>
        private void UnloadEventAct()
        {
            try
            {
                if (!string.IsNullOrEmpty(ConstDefine.paths))
                {
                    byte[] pathBytes = Encoding.UTF8.GetBytes(ConstDefine.paths);
                    LoadDll.GetInstance().CS_API_PC_Store_Path(pathBytes, pathBytes.Length);
                }
            }
            catch
            {
            }
            Messenger.Default.Unregister(this);
            IsShow = false;
            ConstDefine.ReciveFileFormPhone = false;
            aTimer.Stop();
        }

        /// <summary>
        /// Clearing the path first means a failure early in this transfer cannot delete a file left
        /// over from the previous one.
        /// </summary>
        private void FiletransWindow_Loaded(object sender, RoutedEventArgs e)
        {
            CurrentfilePath = "";
            LoadedActEvent();
        }

        /// <summary>
        /// Handlers are registered before the transfer starts, so the phone's reply to the create
        /// request is caught. InitView sets instance and the labels. The mask and disabled drop
        /// state stay in place until the Closed handler lifts them.
        /// </summary>
        private void LoadedActEvent()
        {
            InitMessage();
            InitView();
            IsLoaded = true;
            Messenger.Default.Send<ShowFileTransferMaskMessage>(new ShowFileTransferMaskMessage() { ShowMask = true });
            Messenger.Default.Send<AllDropStateMessageSameThread>(new AllDropStateMessageSameThread() { AllDrop = false });
            ConstDefine.IsFocusedWindow = true;
            IsShow = true;
            ConstDefine.ReciveFileFormPhone = true;
            aTimer = new System.Windows.Threading.DispatcherTimer();
            aTimer.Interval = new TimeSpan(0, 0, 1);
            aTimer.Tick += ATimer_Tick;
            aTimer.Start();
            try
            {
                if (IsPcSend)
                {
                    if (LfileInfos != null)
                    {
                        if (LfileInfos.Count > 1)
                        {
                            // Passing the text "{0}" as the first argument keeps a literal {0} in
                            // the result, so midInfoFormat can still take a file name later. For
                            // example, a format such as "{0} (+{1})" with 3 files becomes "{0}
                            // (+3)".
                            midInfoFormat = string.Format(filesInfoFormat, "{0}", LfileInfos.Count.ToString());
                        }
                        WebSocketSendMessageSEND_FILE_TO_PHONE(LfileInfos.FirstOrDefault());
                    }
                }
                else if (!ShowOpenfileUI)
                {
                    // Receiving without the open-file UI keeps the window nearly transparent and
                    // off screen.
                    this.Opacity = 0.01;
                    this.ShowInTaskbar = false;
                    this.Left = -10000;
                    this.Top = -10000;
                }
                else
                {
                    StartShowThread();
                }
            }
            catch
            {
            }

            // Outside open-file mode the window is hidden again and its progress is announced on
            // the "FPW" token. With a case window this happens at once. Otherwise the new UI is
            // requested from the icon, and the announcement follows five seconds later only if the
            // window is still open.
            string TitleInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_SEND");
            if (!ShowOpenfileUI)
            {
                this.ShowInTaskbar = false;
                this.Opacity = 0.01;
                this.Left = -10000;
                this.Top = -10000;
                if (ConstDefine.CaseWindow != null)
                {
                    Messenger.Default.Send<NewFiletransMessage>(new NewFiletransMessage() { Tile = TitleInfo, Filenames = "FPW" });
                }
                else
                {
                    Thread noticeThread = new Thread(() =>
                    {
                        Messenger.Default.Send<ShowNewUIMessage>(new ShowNewUIMessage() { FromIcon = true });
                        Thread.Sleep(5000);
                        if (!IsClosed)
                        {
                            Messenger.Default.Send<NewFiletransMessage>(new NewFiletransMessage() { Tile = TitleInfo, Filenames = "FPW" });
                        }
                    });
                    noticeThread.IsBackground = true;
                    noticeThread.Start();
                }
            }
            else
            {
                // In open-file receive mode StartShowThread runs twice; the second call aborts the
                // first and restarts the two-second delay.
                StartShowThread();
            }
        }

        /// <summary>
        /// Makes the window fully opaque and shows it in the taskbar two seconds after the call, so
        /// a transfer that closes within that time never appears.
        /// </summary>
        private void StartShowThread()
        {
            if (showt != null)
            {
                try
                {
                    showt.Abort();
                }
                catch
                {
                }
            }
            showt = new Thread(() =>
            {
                try
                {
                    Thread.Sleep(2000);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            this.Opacity = 1;
                            this.ShowInTaskbar = true;
                        }
                        catch
                        {
                        }
                    }));
                }
                catch
                {
                }
            });
            showt.IsBackground = true;
            showt.Start();
        }

        private void T_Tick(object sender, EventArgs e)
        {
            FilestransInfo = v;
            v++;
        }



        /// <summary>
        /// Resets the labels and speed baselines to zero for FInfo, then sends the phone a protobuf
        /// create request carrying only the file name and length. The reply comes back as
        /// FileCreateMessage. An empty file is announced with length 0 and immediately followed by
        /// FileDoneMessage, so the queue moves on without waiting for a reply.
        /// </summary>
        public void CreateFileInfo()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (FInfo.Length != 0)
                    {
                        FilesInfo = GetText(FInfo.Length);
                        FilestransInfo = ((double)0 / FInfo.Length) * 100;

                        TopConInfo = ((int)FilestransInfo).ToString();
                        Console.WriteLine("=========" + FilestransInfo.ToString());
                        TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                        SendFilesInfo = GetText(0);

                        LFilesSpeed = 0;
                        beforeFilesSpeed = 0;

                        MidConInfoDes = string.Format(midInfoFormat, FInfo.Name);

                        //发送phone创建文件
                        var tempInfo = FInfo;

                        FileInfo model = new FileInfo();
                        model.Filepath = System.Text.Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(tempInfo.Name)).TrimEnd('\0');
                        model.Length = tempInfo.Length;
                        log.Debug(JsonHelper.SerializeObject(model));
                        byte[] msg = new byte[model.CalculateSize()];
                        using (CodedOutputStream output = new CodedOutputStream(msg))
                        {
                            model.WriteTo(output);
                        }
                        LoadDll.GetInstance().CreateFileInfo(msg, msg.Length);
                        log.Debug("创建文件：" + System.DateTime.Now.ToString("yyyyMMddHHmmss"));
                    }
                    else
                    {
                        FileInfo model = new FileInfo();
                        model.Filepath = System.Text.Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(FInfo.Name)).TrimEnd('\0');
                        model.Length = 0;
                        log.Debug(JsonHelper.SerializeObject(model));
                        byte[] msg = new byte[model.CalculateSize()];
                        using (CodedOutputStream output = new CodedOutputStream(msg))
                        {
                            model.WriteTo(output);
                        }
                        LoadDll.GetInstance().CreateFileInfo(msg, msg.Length);
                        //発送完成消息
                        Messenger.Default.Send<FileDoneMessage>(new FileDoneMessage(), PhoneToekn);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("创建文件失败：" + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// Sets FC, which FileTransferDialog measures progress against, shows its size, resets the
        /// progress and counters to zero, and uses data as the displayed name.
        /// </summary>
        public void ShowFileInfo(FileInfo fi, string data)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                FC = fi;
                long length = fi.Length;

                FilesInfo = GetText(length);
                FilestransInfo = ((double)0 / length) * 100;

                TopConInfo = ((int)FilestransInfo).ToString();
                TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                SendFilesInfo = GetText(0);

                LFilesSpeed = 0;
                MidConInfoDes = string.Format(midInfoFormat, data);
            }));
        }

        /// <summary>
        /// The transfer was stopped by a disconnect: the cancel control is hidden and the bar turns
        /// grey, but the window stays open showing the stop texts.
        /// </summary>
        public void FileTranDisConDialog(FileTranDisMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                CanalSend = System.Windows.Visibility.Collapsed;
                ProValue.Foreground = new SolidColorBrush(Color.FromRgb(136, 136, 136));
                TopConInfoDes = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_STOP");
                MidConInfoDes = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_STOPINFO");
            }));

        }



        /// <summary>
        /// Loads themed images and starting labels and makes this window the singleton instance.
        /// The full layout is 470 by 248 with a 450 by 228 inner panel. The open-file layout is 470
        /// by 160, swaps the visible panel and adds its own caption.
        /// </summary>
        public void InitView()
        {
            this.ImMinS.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/FiletransMin.png"));
            this.ImColseS.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close.png"));
            this.ImColse.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close.png"));
            this.ImMin.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/FiletransMin.png"));
            this.ImFiles.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/FiletransSendToPc.png"));
            TopConInfo = "0";
            SendFilesInfo = GetText(0);
            TopConInfoDes = string.Format(LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_TOP"), TopConInfo);
            MidConInfoDes = string.Format(LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_MID"), "");
            CanalInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_CANAL");
            instance = this;
            if (!ShowOpenfileUI)
            {
                this.Width = 470;
                this.Height = 248;
                FPW.Width = 450;
                FPW.Height = 228;
            }
            else
            {
                this.Width = 470;
                this.Height = 160;
                FPW.Width = 450;
                FPW.Height = 140;
                ShowOpenfile.Visibility = Visibility.Collapsed;
                ShowOpen.Visibility = Visibility.Visible;
                TopConInfoDesOpen = LANBETECMethod.GetLanguageText("FILE_TRANS_IS_OPEN");
            }
            // Registered with handledEventsToo true, so cancel still fires when the button marks
            // the mouse-up event handled.
            this.Canal.AddHandler(Button.MouseLeftButtonUpEvent, new RoutedEventHandler(Canal_MouseLeftButtonUp), true);
        }
        /// <summary>
        /// The bindable label properties below each raise a change notification in their setter, so
        /// the XAML updates whenever a handler assigns a value.
        /// </summary>
        public string TopConInfoDesOpen
        {
            get
            {
                return _TopConInfoDesOpen;
            }
            set
            {
                _TopConInfoDesOpen = value;
                this.NotifyPropertyChanged("TopConInfoDesOpen");
            }
        }
        public string CanalInfo
        {
            get
            {
                return _CanalInfo;
            }
            set
            {
                _CanalInfo = value;
                this.NotifyPropertyChanged("CanalInfo");
            }
        }
        public string MidConInfoDes
        {
            get
            {
                return _MidConInfoDes;
            }
            set
            {
                _MidConInfoDes = value;
                this.NotifyPropertyChanged("MidConInfoDes");
            }
        }
        public string MidConInfo
        {
            get
            {
                return _MidConInfo;
            }
            set
            {
                _MidConInfo = value;
                this.NotifyPropertyChanged("MidConInfo");
            }
        }
        public string TopConInfoDes
        {
            get
            {
                return _TopConInfoDes;
            }
            set
            {
                _TopConInfoDes = value;
                this.NotifyPropertyChanged("TopConInfoDes");
            }
        }
        public string TopConInfo
        {
            get
            {
                return _TopConInfo;
            }
            set
            {
                _TopConInfo = value;
                this.NotifyPropertyChanged("TopConInfo");
            }
        }
        public string SendFilesInfo
        {
            get
            {
                return _SendFilesInfo;
            }
            set
            {
                _SendFilesInfo = value;
                this.NotifyPropertyChanged("SendFilesInfo");
            }
        }

        public string FilesInfo
        {
            get
            {
                return _FilesInfo;
            }
            set
            {
                _FilesInfo = value;
                this.NotifyPropertyChanged("FilesInfo");
            }
        }

        public string FilesSpeed
        {
            get
            {
                return _FilesSpeed;
            }
            set
            {
                _FilesSpeed = value;
                this.NotifyPropertyChanged("FilesSpeed");
            }
        }

        public string FilesPath
        {
            get
            {
                return _FilesPath;
            }
            set
            {
                _FilesPath = value;
                this.NotifyPropertyChanged("FilesPath");
            }
        }

        public double FilestransInfo
        {
            get
            {
                // Negative values are clamped to 0 and stored, so the bar and any readers never
                // see a negative percentage.
                if (this._FilestransInfo < 0)
                {
                    this._FilestransInfo = 0;
                }
                return _FilestransInfo;
            }
            set
            {
                _FilestransInfo = value;
                //任务栏进度
                try
                {
                    // Every assignment sets the taskbar state back to Normal and maps the
                    // percentage to a 0 to 1 value: 45 becomes 0.45. Errors are swallowed when the
                    // taskbar item is unavailable.
                    this.taskBarItemInfo1.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
                    this.taskBarItemInfo1.ProgressValue = value / 100;
                }
                catch
                {

                }
                this.NotifyPropertyChanged("FilestransInfo");
            }
        }



        public long AllFileLength { get => _AllFileLength; set => _AllFileLength = value; }

        public Visibility CanalSend { get => canalSend; set { canalSend = value; this.NotifyPropertyChanged("CanalSend"); } }
        public System.IO.FileInfo FInfo { get => fInfo; set => fInfo = value; }
        public List<FilesContent> LLFC { get => lLFC; set => lLFC = value; }
        public FileInfo FC { get => fC; set => fC = value; }

        /// <summary>
        /// The send queue; its head is the file currently being sent.
        /// </summary>
        public List<System.IO.FileInfo> LfileInfos { get => LfInfo; set => LfInfo = value; }
        public int GridHeight { get => gridHeight; set => gridHeight = value; }

        /// <summary>
        /// Marks the close control as pressed. Grid_MouseLeftButtonUp acts only if that mark is
        /// still set, and leaving the control clears it.
        /// </summary>
        private void ImColse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SetDownEventTag(sender, true);
        }

        /// <summary>
        /// Closes on release only after a press on the same control. It sends the direction's
        /// cancel command like the Closed handler, then clears instance so the Closed handler does
        /// not send it a second time.
        /// </summary>
        public void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)//关闭
        {
            if (this.IsDownKey(sender))
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (IsPcSend)
                        {
                            //取消pc端文件的发送
                            LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                            FileOpenPcJson ExitConne = new FileOpenPcJson();
                            ExitConne.cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE;
                            ExitConne.sessionCode = ConstDefine.SessionCode;
                            CmdDevData cmd_data = new CmdDevData();
                            cmd_data.cmd_body = JsonHelper.SerializeObject(ExitConne);
                            cmd_data.cmd_type = "file_transfer";
                            CmdDataJson cmd_1 = new CmdDataJson();
                            cmd_1.msg_type = "cmd";
                            cmd_1.msg_body = cmd_data;
                            cmd_1.src_role = "pc";
                            cmd_1.category = "synergy";
                            cmd_1.timestamp = LANBETECMethod.GetTimeStamp();
                            string cmdstr = JsonHelper.SerializeObject(cmd_1);
                            log.Debug(cmdstr);
                            LoadDll.GetInstance().WebSocketSendMessage(cmdstr, cmdstr.Length, 1);

                        }
                        else
                        {
                            CmdDevData cmd_data = new CmdDevData();
                            FileOpenPcddJson ExitConne = new FileOpenPcddJson();
                            ExitConne.cmd = FileTran.SEND_FILE_TO_PC_CANCLE;
                            ExitConne.fileServerIp = "192.168.137.1";
                            ExitConne.fileServerPort = 8080;
                            ExitConne.sessionCode = ConstDefine.SessionCode;

                            cmd_data.cmd_body = JsonHelper.SerializeObject(ExitConne);
                            cmd_data.cmd_type = "file_transfer";

                            CmdDataJson cmd_1 = new CmdDataJson();
                            cmd_1.msg_type = "cmd";
                            cmd_1.msg_body = cmd_data;
                            cmd_1.src_role = "pc";
                            cmd_1.category = "synergy";
                            cmd_1.timestamp = LANBETECMethod.GetTimeStamp();
                            string cmdstr = JsonHelper.SerializeObject(cmd_1);
                            log.Debug("C# FilePreviewDialog" + cmdstr);
                            System.Console.WriteLine(cmdstr);
                            LoadDll.GetInstance().WebSocketSendMessage(cmdstr, cmdstr.Length, 1);
                            ConstDefine.ReceiveCancelByUser = true;
                            LoadDll.GetInstance().ICDF_ReadFile_Cancle4Provider();
                            System.Threading.Thread tread = new Thread(() =>
                            {
                                System.Threading.Thread.Sleep(500);
                                ConstDefine.ReceiveCancelByUser = false;
                            });
                            tread.IsBackground = true;
                            tread.Start();

                        }

                        instance = null;
                        this.Close();
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString());
                    }
                }));
            }
        }



        private void ImMin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)//最小化
        {
            this.WindowState = WindowState.Minimized;
        }

        private void ImFiles_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Formats a byte count using a cutoff of 1000 units, so four-digit values never appear:
        /// 999 gives "999 B", 1,023,000 gives "999 KB" and 1,024,000 gives "1.0 MB". Megabytes show
        /// one decimal place below 100 MB, and gigabytes show two decimals below 10 GB:
        /// 5,368,709,120 gives "5.00 GB".
        /// </summary>
        private string GetText(long size)
        {
            if (size < 1000)
            {
                return string.Format("{0} B", size.ToString("0"));
            }
            if (size < 1024 * 1000)
            {
                return string.Format("{0} KB", (size / 1024f).ToString("0"));
            }
            if (size < 1024 * 1024 * 100)
            {
                return string.Format("{0} MB", (size / (1024 * 1024f)).ToString("0.0"));
            }
            if (size < 1024 * 1024 * 1000)
            {
                return string.Format("{0} MB", (size / (1024 * 1024f)).ToString("0"));
            }
            // The float factor keeps this product out of int arithmetic, where 1024 cubed times 10
            // would overflow.
            if (size < 1024 * 1024 * 1024 * 10f)
            {
                return string.Format("{0} GB", (size / (1024 * 1024 * 1024f)).ToString("0.00"));
            }
            if (size < 1024 * 1024 * 1024 * 100f)
            {
                return string.Format("{0} GB", (size / (1024 * 1024 * 1024f)).ToString("0.0"));
            }
            if (size < 1024 * 1024 * 1024 * 1000f)
            {
                return string.Format("{0} GB", (size / (1024 * 1024 * 1024f)).ToString("0"));
            }
            return string.Format("{0} TB", (size / (1024 * 1024 * 1024 * 1024f)).ToString("0.00"));
        }

        /// <summary>
        /// Resolves name against folder and returns the full path only if it still lies under that
        /// folder, otherwise null. With folder C:\Recv, "sub\a.txt" gives C:\Recv\sub\a.txt, while
        /// "..\x.txt" gives C:\x.txt and so null. The trailing separator stops C:\RecvOther from
        /// matching, and the comparison ignores case.
        /// </summary>
        private static string ResolveReceivedPath(string folder, string name)
        {
            string baseFull = Path.GetFullPath(folder);
            if (!baseFull.EndsWith(@"\"))
            {
                baseFull = baseFull + @"\";
            }
            string fullPath = Path.GetFullPath(baseFull + name);
            return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }



        /// <summary>
        /// User cancel: disables the bar and turns it grey, raises ReceiveCancelByUser for either
        /// direction, sends the direction's cancel command and native stop, then clears instance
        /// and closes.
        /// </summary>
        public void Canal_MouseLeftButtonUpMethod()
        {
            try
            {
                CanalSend = Visibility.Collapsed;
                ProValue.IsEnabled = false;

                ProValue.Foreground = new SolidColorBrush(Color.FromRgb(136, 136, 136));
                ConstDefine.ReceiveCancelByUser = true;

                if (IsPcSend)
                {
                    //取消pc端文件的发送
                    LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                    FileOpenPcJson ExitConne = new FileOpenPcJson();
                    ExitConne.cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE;
                    ExitConne.sessionCode = ConstDefine.SessionCode;
                    CmdDevData cmd_data = new CmdDevData();
                    cmd_data.cmd_body = JsonHelper.SerializeObject(ExitConne);
                    cmd_data.cmd_type = "file_transfer";
                    CmdDataJson cmd_1 = new CmdDataJson();
                    cmd_1.msg_type = "cmd";
                    cmd_1.msg_body = cmd_data;
                    cmd_1.src_role = "pc";
                    cmd_1.category = "synergy";
                    cmd_1.timestamp = LANBETECMethod.GetTimeStamp();
                    string cmdstr = JsonHelper.SerializeObject(cmd_1);
                    log.Debug(cmdstr);
                    LoadDll.GetInstance().WebSocketSendMessage(cmdstr, cmdstr.Length, 1);

                }
                else
                {
                    FileOpenPcddJson Open = new FileOpenPcddJson();

                    Open.cmd = FileTran.SEND_FILE_TO_PC_CANCLE;
                    Open.fileServerIp = "192.168.137.1";
                    Open.fileServerPort = 8080;
                    Open.sessionCode = ConstDefine.SessionCode;

                    CmdDevData cmd_data = new CmdDevData();
                    cmd_data.cmd_body = JsonHelper.SerializeObject(Open);
                    cmd_data.cmd_type = "file_transfer";
                    CmdDataJson cmd_1 = new CmdDataJson();
                    cmd_1.msg_type = "cmd";
                    cmd_1.msg_body = cmd_data;
                    cmd_1.src_role = "pc";
                    cmd_1.category = "synergy";
                    cmd_1.timestamp = LANBETECMethod.GetTimeStamp();
                    string cmdstr = JsonHelper.SerializeObject(cmd_1);
                    log.Debug("C# FilePreviewDialog" + cmdstr);
                    System.Console.WriteLine(cmdstr);
                    LoadDll.GetInstance().WebSocketSendMessage(cmdstr, cmdstr.Length, 1);
                    ConstDefine.ReceiveCancelByUser = true;
                    LoadDll.GetInstance().ICDF_ReadFile_Cancle4Provider();
                    System.Threading.Thread tread = new Thread(() =>
                   {
                       System.Threading.Thread.Sleep(500);
                       ConstDefine.ReceiveCancelByUser = false;
                   });
                    tread.IsBackground = true;
                    tread.Start();

                }

                instance = null;
                this.Close();
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }
        }
        /// <summary>
        /// The handler attached in InitView with handledEventsToo.
        /// </summary>
        private void Canal_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            this.Canal_MouseLeftButtonUpMethod();
        }

        private void Canal_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Outside open-file mode, every value change relays the progress, queue count and name
        /// text on the "FPW" token. At 100 or more, CurrentfilePath is cleared so a later failure
        /// cannot delete the finished file, and progress is reset to zero. Sending then closes the
        /// window or moves on to the next queued file; receiving closes it.
        /// </summary>
        private void ProValue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!ShowOpenfileUI)
            {
                Messenger.Default.Send<NewFiletransProMessage>(new NewFiletransProMessage() { Provalue = e.NewValue, FileNum = this.LfileInfos.Count }, "FPW");
                Messenger.Default.Send<NewFiletransFileMessage>(new NewFiletransFileMessage() { Filenames = this.MidConInfoDes }, "FPW");
            }
            if (e.NewValue == 100 || e.NewValue > 100)
            {
                CurrentfilePath = "";
                DataReportHelper.ReportJ004();
                FilestransInfo = 0;
                beforeFilesSpeed = 0;
                if (IsPcSend)
                {
                    // An already empty queue means the last file was removed elsewhere, so the
                    // phone gets SEND_FILE_TO_PC_DONE and the window closes.
                    if (LfileInfos.Count < 1)
                    {
                        FileOpenPcJson ExitConne = new FileOpenPcJson();
                        ExitConne.cmd = FileTran.SEND_FILE_TO_PC_DONE;
                        ExitConne.sessionCode = ConstDefine.SessionCode;
                        CmdDevData cmd_data = new CmdDevData();
                        cmd_data.cmd_body = JsonHelper.SerializeObject(ExitConne);
                        cmd_data.cmd_type = "file_transfer";
                        CmdDataJson cmd_1 = new CmdDataJson();
                        cmd_1.msg_type = "cmd";
                        cmd_1.msg_body = cmd_data;
                        cmd_1.src_role = "pc";
                        cmd_1.category = "synergy";
                        string cmdstr = JsonHelper.SerializeObject(cmd_1);
                        LoadDll.GetInstance().WebSocketSendMessage(cmdstr, cmdstr.Length, 1);
                        Close();
                        instance = null;

                    }
                    else
                    {
                        LfileInfos.Remove(fInfo);
                        if (LfileInfos.Count < 1)
                        {
                            instance = null;
                            Close();
                        }
                        else
                        {
                            WebSocketSendMessageSEND_FILE_TO_PHONE(LfileInfos.FirstOrDefault());
                        }

                    }
                }
                else
                {
                    instance = null;
                    Close();
                }
            }
        }
        /// <summary>
        /// Drags the window only while the left button is held in the top 36 pixels, which act as
        /// the title bar.
        /// </summary>
        private void BaseWindow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            int topHeight = 36;
            if (e.GetPosition(this).Y > topHeight)
                return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }


        /// <summary>
        /// Hover swaps the close icon to its highlighted image; the matching leave handler restores
        /// it and clears the pressed mark, so releasing the button elsewhere does not close the
        /// window.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.ImColseS.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close_on.png"));

        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ImColseS.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close.png"));

            this.SetDownEventTag(sender, false);

        }

        /// <summary>
        /// Hover swaps this minimize icon to its highlighted image, and the matching leave handler
        /// restores it.
        /// </summary>
        private void Grid_MouseEnter_1(object sender, MouseEventArgs e)
        {
            this.ImMinS.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/FiletransMinOn.png"));
        }

        private void Grid_MouseLeave_1(object sender, MouseEventArgs e)
        {
            this.ImMinS.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/FiletransMin.png"));
        }

        /// <summary>
        /// Same hover swap for the second minimize icon.
        /// </summary>
        private void Grid_MouseEnter_2(object sender, MouseEventArgs e)
        {
            this.ImMin.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/FiletransMinOn.png"));
        }

        private void Grid_MouseLeave_2(object sender, MouseEventArgs e)
        {
            this.ImMin.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/FiletransMin.png"));
        }

        /// <summary>
        /// Same hover swap for the second close icon, whose leave handler also clears the pressed
        /// mark.
        /// </summary>
        private void Grid_MouseEnter_3(object sender, MouseEventArgs e)
        {
            this.ImColse.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close_on.png"));

        }

        private void Grid_MouseLeave_3(object sender, MouseEventArgs e)
        {
            this.SetDownEventTag(sender, false);
            this.ImColse.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close.png"));
        }

        private void TBBC_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {

        }

        private void TBBC_TextInput(object sender, TextCompositionEventArgs e)
        {

        }
    }
}
