/*
 * Shows and drives one progress window for moving files between this PC and a phone, in either
 * direction, as chosen by IsPcSend. To send to the phone, Loaded posts a SEND_FILE_TO_PHONE
 * command over the WebSocket for the first queued AppDefineFileInfo. A background thread then
 * calls CreateFileInfo, which hands a protobuf file record to the native layer. Progress, cancel,
 * done and failure messages arrive through the MVVM Light Messenger, mostly under the "PC" token,
 * and update the bound text properties and FilestransInfo. When the progress bar reaches 100, the
 * finished file leaves the queue and the next one starts, or the window closes. The static
 * instance field holds the active window, and every cancel or close path clears it. A one-second
 * DispatcherTimer derives the displayed speed from a byte counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Commonlib;
using System.Windows.Shell;
using Google.Protobuf;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.ConMessage;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Model;
using Slogan.Model.FileTranInfo;
using Slogan.CommManager.JsonMedol;
using FileInfo = Slogan.CommManager.MessageIntefaces.FileInfo;


namespace Slogan.View
{
    /// <summary>
    /// FiletransWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FiletransWindow : BaseWindow
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(FiletransWindow));

        /// <summary>
        /// A per-window GUID that is written to the debug log on load and on close, so that log
        /// lines from the same window can be matched up.
        /// </summary>
        private string winsid = Guid.NewGuid().ToString();

        /// <summary>
        /// Token for most Messenger registrations in InitMessage. It is public and static, so
        /// changing it changes which senders reach every window.
        /// </summary>
        public static string PC2PhoneToekn = "PC";
        /// <summary>
        /// Set by the Closed handler. The chunk-copy loop in FileCreateDialog polls it after each
        /// chunk, so that closing the window stops the copy and deletes the partial destination
        /// file.
        /// </summary>
        bool isCancelFile = false;
        /// <summary>
        /// Set by FileFailDialog, and also when a queued file has no TargetFileInfo. While it is
        /// true, ATimer_Tick shows a speed of "0 B /S" and stops updating its counters.
        /// </summary>
        public bool IsFail = false;

        /// <summary>
        /// C#：let hModule的值为0。
        /// </summary>
        public IntPtr filehModule = IntPtr.Zero;
        /// <summary>
        /// 使用API函数
        /// </summary>
        /// <param name="lpWindowClass">要查找的类名,默认为字符串null</param>
        /// <param name="lpWindowName">要查找的标题</param>
        /// <returns>返回句柄</returns>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpWindowClass, string lpWindowName);//引入API函数声明 

        /// <summary>
        /// set top window
        /// </summary>
        /// <param name="handler"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetForegroundWindow", SetLastError = true)]
        private static extern int SetForegroundWindow(IntPtr handler);

        /// <summary>
        /// Becomes true when a received file goes to the default user data folder because
        /// ConstDefine.Dirname was null. The completion branch then reveals the file in Explorer
        /// and clears the flag again.
        /// </summary>
        bool OpenFile = false;
        /// <summary>
        /// The window currently in use. InitView sets it when the window loads, and the Instance
        /// getter creates one lazily. Each cancel, done or fail path sets it to null before calling
        /// Close. The delayed CreateFileInfo thread and the Closed handler test it to see whether a
        /// transfer is still live.
        /// </summary>
        public static volatile FiletransWindow instance = null;

        /// <summary>
        /// Local path of the file that GetFiletransDialog is writing at the moment. Each incoming
        /// chunk's info is compared with it to decide whether to append or to start a new file.
        /// </summary>
        private string FilePathData;
        /// <summary>
        /// Output stream for GetFiletransDialog. It is closed once the received count equals the
        /// announced total.
        /// </summary>
        System.IO.FileStream fs;
        DispatcherTimer aTimer;
        /// <summary>
        /// Bytes received so far for the current incoming file. The message-based
        /// GetPhoneWriteFileDialog overwrites it with the cumulative ReceiveLen. The other overload
        /// and GetFiletransDialog add chunk sizes to it.
        /// </summary>
        long FilePathDataLength = 0;
        /// <summary>
        /// Despite its name, this holds the cumulative byte count of the current transfer, not a
        /// rate. ATimer_Tick subtracts the previous tick's value from it to get bytes per second.
        /// </summary>
        long LFilesSpeed = 0;
        /// <summary>
        /// Localized format string whose {0} receives the whole-number percentage held in
        /// TopConInfo.
        /// </summary>
        string topInfoFormat = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_TOP");//"正在发送中...（剩余{0}分钟）";
        /// <summary>
        /// The LFilesSpeed value seen at the previous timer tick.
        /// </summary>
        long beforeFilesSpeed = 0;
        /// <summary>
        /// The last bytes-per-second value shown. When no bytes arrived during a tick, it is fed
        /// back into GetRandomSpeed so that the display keeps moving.
        /// </summary>
        long oldSpeed = 0;
        private string _TitleInfo;
        private string _CanalInfo;
        private string _MidConInfoDes;
        private string _MidConInfo;
        private string _TopConInfoDes;
        private string _TopConInfo;
        int i = 0;
        AppDefineFileInfo fInfo;
        List<AppDefineFileInfo> LfInfo;
        private string _SendFilesInfo;
        private string _FilesInfo;
        private string _FilesSpeed;
        private string _FilesPath;
        /// <summary>
        /// Percent complete, 0 to 100, backing FilestransInfo.
        /// </summary>
        private double _FilestransInfo;
        private Int64 _AllFileLength;
        /// <summary>
        /// Running sum of preview chunk sizes in FileTransferDialog. It returns to 0 when the sum
        /// exactly equals FC.Length.
        /// </summary>
        private long BufferLength = 0;
        /// <summary>
        /// True from Loaded until Unloaded. ShellSendFileAct checks it and refuses a new shell send
        /// while a window is showing.
        /// </summary>
        public bool IsShow = false;
        /// <summary>
        /// Transfer direction: true means PC to phone. It selects the cancel command and native
        /// cancel call on every close path, the icon in InitView, and whether Loaded starts sending
        /// the queue.
        /// </summary>
        public bool IsPcSend = true;
        /// <summary>
        /// Localized format with two placeholders. Loaded fills the second with the file count and
        /// keeps {0} for the file name.
        /// </summary>
        string filesInfoFormat = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_AND_FILES");
        /// <summary>
        /// Format whose {0} receives the current file name for MidConInfoDes. For multi-file sends,
        /// Loaded replaces it with the count-bearing format.
        /// </summary>
        string midInfoFormat = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_MID");
        /// <summary>
        /// 文件列表
        /// </summary>
        List<FilesContent> lLFC;
        /// <summary>
        /// Record of the file being previewed. ShowFileInfo sets it, and FileTransferDialog reads
        /// its Length and Uri.
        /// </summary>
        FileInfo fC;
        /// <summary>
        /// 标题
        /// </summary>
        public string TitleInfo
        {
            // Each bound property below stores its value and then raises NotifyPropertyChanged
            // with its own name, so that XAML bindings pick up the new text.
            get { return _TitleInfo; }
            set
            {
                _TitleInfo = value;
                NotifyPropertyChanged("TitleInfo");
            }
        }
        /// <summary>
        /// 窗口左下角中间的地方提示是发送给手机还是回来到PC
        /// </summary>
        public string CanalInfo
        {
            get { return _CanalInfo; }
            set
            {
                // The failure and cancel handlers overwrite this with the FILE_TRANS_WIN_KOWN
                // text.
                _CanalInfo = value;
                NotifyPropertyChanged("CanalInfo");
            }
        }
        /// <summary>
        /// 进度条上面的状态
        /// </summary>
        public string MidConInfoDes
        {
            get { return _MidConInfoDes; }
            set
            {
                _MidConInfoDes = value;
                NotifyPropertyChanged("MidConInfoDes");
            }
        }
        /// <summary>
        /// 进度条上面的状态中的进度数
        /// </summary>
        public string MidConInfo
        {
            get { return _MidConInfo; }
            set
            {
                _MidConInfo = value;
                NotifyPropertyChanged("MidConInfo");
            }
        }
        /// <summary>
        /// 进度条下的状态
        /// </summary>
        public string TopConInfoDes
        {
            get { return _TopConInfoDes; }
            set
            {
                _TopConInfoDes = value;
                NotifyPropertyChanged("TopConInfoDes");
            }
        }
        /// <summary>
        /// 进度条下的状态的进度数
        /// </summary>
        public string TopConInfo
        {
            get { return _TopConInfo; }
            set
            {
                _TopConInfo = value;
                NotifyPropertyChanged("TopConInfo");
            }
        }
        /// <summary>
        /// 进度条下边的已发送
        /// </summary>
        public string SendFilesInfo
        {
            get { return _SendFilesInfo; }
            set
            {
                _SendFilesInfo = value;
                NotifyPropertyChanged("SendFilesInfo");
            }
        }
        /// <summary>
        /// 传送的文件的大小
        /// </summary>
        public string FilesInfo
        {
            get { return _FilesInfo; }
            set
            {
                _FilesInfo = value;
                NotifyPropertyChanged("FilesInfo");
            }
        }
        /// <summary>
        /// 文件传输的速度
        /// </summary>
        public string FilesSpeed
        {
            get { return _FilesSpeed; }
            set
            {
                _FilesSpeed = value;
                NotifyPropertyChanged("FilesSpeed");
            }
        }
        /// <summary>
        /// 第一个发送的文件的地址
        /// </summary>
        public string FilesPath
        {
            get { return _FilesPath; }
            set
            {
                _FilesPath = value;
                NotifyPropertyChanged("FilesPath");
            }
        }
        /// <summary>
        /// 文件传输的进度
        /// </summary>
        public double FilestransInfo
        {
            get
            {
                // Negative stored values are clamped to 0 on read, and the clamped value is
                // written back.
                if (_FilestransInfo < 0)
                {
                    _FilestransInfo = 0;
                }
                return _FilestransInfo;
            }
            set
            {
                // Besides storing the percent, the setter mirrors it on the taskbar button. For
                // example, 45 becomes ProgressValue 0.45. Any exception from the taskbar update is
                // swallowed so that the property notification below still fires.
                _FilestransInfo = value;
                try
                {
                    taskBarItemInfo1.ProgressState = TaskbarItemProgressState.Normal;
                    // 把进度条的值设置为当前的实际值, 用于在进度条上显示进度
                    // 取值为0.0 至 1.0
                    taskBarItemInfo1.ProgressValue = (double)value / 100;
                }
                catch { }

                // ProValue_ValueChanged reacts when the progress value reaches 100. That is how
                // the queue advances or the window closes.
                NotifyPropertyChanged("FilestransInfo");
            }
        }
        /// <summary>
        /// 窗口所有文件大小的和
        /// </summary>
        public Int64 AllFileLength
        {
            // Plain storage with no change notification, so bindings do not see updates to it.
            get { return _AllFileLength; }
            set { _AllFileLength = value; }
        }
        private Visibility canalSend = Visibility.Visible;
        /// <summary>
        /// 撤销按键的可见性
        /// </summary>
        public Visibility CanalSend
        {
            // Collapsed hides the cancel control. FileTranDisConDialog and Canal_MouseLeftButtonUp
            // set it, and FileCancleDialog toggles it.
            get { return canalSend; }
            set
            {
                canalSend = value;
                NotifyPropertyChanged("CanalSend");
            }
        }
        /// <summary>
        /// 文件传输
        /// </summary>
        public AppDefineFileInfo FInfo
        {
            // The file currently being sent. WebSocketSendMessageSEND_FILE_TO_PHONE sets it,
            // FileCreateDialog, FiletransDialog and CreateFileInfo read it, and it is the entry
            // that gets removed from LfileInfos when its transfer ends.
            get { return fInfo; }
            set { fInfo = value; }
        }
        public List<FilesContent> LLFC
        {
            get { return lLFC; }
            set { lLFC = value; }
        }
        public FileInfo FC
        {
            get { return fC; }
            set { fC = value; }
        }
        /// <summary>
        /// 文件传输列表
        /// </summary>
        public List<AppDefineFileInfo> LfileInfos
        {
            // The queue of files to send, in order. The first entry is always the one in flight
            // and is removed when it finishes.
            get { return LfInfo; }
            set { LfInfo = value; }
        }
        int gridHeight = 30;
        /// <summary>
        /// 高度
        /// </summary>
        public int GridHeight
        {
            get { return gridHeight; }
            set { gridHeight = value; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public FiletransWindow()
        {
            // Sets the initial 0% texts before any transfer data exists. The lists are created
            // here, so GetFilenames and ShellSendFileAct can queue files before the window is
            // shown. The transfer itself starts only in Loaded.
            InitializeComponent();

            TopConInfo = "0";
            TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
            SendFilesInfo = GetText(0);
            //入口处添加下面两行代码  
            ShowInTaskbar = true;
            Loaded += FiletransWindow_Loaded;
            Unloaded += FiletransWindow_Unloaded;
            Closed += FiletransWindow_Closed;
            LfileInfos = new List<AppDefineFileInfo>();
            LLFC = new List<FilesContent>();

            Topmost = true;
        }

        private void FiletransWindow_Closed(object sender, EventArgs e)
        {
            // Tells other views the window is gone: they hide the transfer mask, re-enable
            // dropping and clear the focus flag.
            log.Debug("FiletransWindow.FiletransWindow_Closed.winsid:" + winsid);
            Messenger.Default.Send<NewFiletransCloseMessage>(new NewFiletransCloseMessage(), "PC");
            Messenger.Default.Send<ShowFileTransferMaskMessage>(new ShowFileTransferMaskMessage() { ShowMask = false });
            Messenger.Default.Send<AllDropStateMessageSameThread>(new AllDropStateMessageSameThread() { AllDrop = true });
            ConstDefine.IsFocusedWindow = false;
            // Set before the instance check, so that a running chunk copy stops even when a cancel
            // path has already cleared instance.
            isCancelFile = true;
            // Every cancel, done and fail path sets instance to null before calling Close, so they
            // return here without sending a second cancel. Only a close that did not go through
            // those paths sends a cancel from this handler.
            if (instance == null)
            {
                return;
            }
            try
            {
                if (IsPcSend)
                {
                    // The PC-to-phone cancel stops the native write first, then sends
                    // SEND_FILE_TO_PHONE_CANCLE with the current session code.
                    Slogan.CommManager.LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                    FileOpenPcJson FiletransMessage = new FileOpenPcJson { cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE, sessionCode = ConstDefine.SessionCode };
                    CmdDevData cmd_data = new CmdDevData
                    {
                        cmd_body = JsonHelper.SerializeObject(FiletransMessage),
                        cmd_type = "file_transfer"
                    };
                    //构建消息对象
                    CmdDataJson CDJ = new CmdDataJson { msg_type = "cmd", msg_body = cmd_data, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                    string strJson = JsonHelper.SerializeObject(CDJ);
                    log.Debug(strJson);
                    //WebSocket
                    Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(strJson, strJson.Length, 1);
                }
                else
                {
                    CmdDevData Hzcmd_data = new CmdDevData();
                    FileOpenPcddJson FOP = new FileOpenPcddJson { cmd = FileTran.SEND_FILE_TO_PC_CANCLE, fileServerIp = "192.168.137.1", fileServerPort = 8080, sessionCode = ConstDefine.PhoneSessionCode };
                    Hzcmd_data.cmd_body = JsonHelper.SerializeObject(FOP);
                    Hzcmd_data.cmd_type = "file_transfer";
                    CmdDataJson cddHzJson = new CmdDataJson { msg_type = "cmd", msg_body = Hzcmd_data, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                    string cddHzJsonStr = JsonHelper.SerializeObject(cddHzJson);
                    log.Debug("C# FilePreviewDialog" + cddHzJsonStr);
                    Console.WriteLine(cddHzJsonStr);
                    Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(cddHzJsonStr, cddHzJsonStr.Length, 1);
                    // The phone-to-PC cancel sends SEND_FILE_TO_PC_CANCLE with the phone session
                    // code and then stops the native read.
                    Slogan.CommManager.LoadDll.GetInstance().ICDF_ReadFile_Cancle4Provider();
                    // A background thread resets ConstDefine.DragCancelByUser 500 ms later, so the
                    // flag stays set for a short time after the cancel.
                    Thread cancelDragThread = new Thread(() =>
                    {
                        Thread.Sleep(500);
                        ConstDefine.DragCancelByUser = false;
                    });
                    cancelDragThread.IsBackground = true;
                    cancelDragThread.Start();
                }

                instance = null;
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }
        }
        public void GetFilenames(string[] filenames)
        {
            // Appends in the given order, so filenames[0] is the first file sent once Loaded runs.
            for (int i = 0; i < filenames.Length; i++)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(filenames[i]);
                LfileInfos.Add(new AppDefineFileInfo { TargetFileInfo = fi });
            }
        }
        public void WebSocketSendMessageSEND_FILE_TO_PHONE(AppDefineFileInfo currentFile)
        {
            // Marks the file as in flight before validating it. A null TargetFileInfo flags the
            // transfer as failed and sends nothing.
            currentFile.IsSending = true;
            var TargetFileInfo = currentFile.TargetFileInfo;
            //分享如果文件没有那么跳过文件传输
            if (TargetFileInfo == null)
            {
                IsFail = true;
                ConstDefine.SendFileToPhone = false;
                return;
            }
            // Saves the entry so later progress, done and removal steps act on this file.
            fInfo = currentFile;

            //设置文件信息
            List<FilesContentFormPhone> listFiles = new List<FilesContentFormPhone>();
            FilesContentFormPhone filesContent = new FilesContentFormPhone();
            // The UTF-8 round trip followed by TrimEnd removes any trailing NUL characters from
            // the name.
            filesContent.fileName = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(TargetFileInfo.Name)).TrimEnd('\0');
            filesContent.fileSize = TargetFileInfo.Length;
            filesContent.file_md5 = "";
            log.Debug("WebSocketSendMessageSEND_FILE_TO_PHONE" + JsonHelper.SerializeObject(filesContent));
            listFiles.Add(filesContent);

            // leftnum counts the files queued after this one, because the current file is still in
            // the list. With 3 queued it is 2, and with 1 queued it is 0. Each file gets a fresh
            // session GUID, which is also stored in ConstDefine.SessionCode so that done and
            // cancel messages carry the same code.
            FileOpenPcJson FiletransMessage = new FileOpenPcJson { files = listFiles, cmd = FileTran.SEND_FILE_TO_PHONE, fileServerIp = Global.Localip, fileServerPort = "8080", leftnum = Math.Max(0, LfileInfos.Count - 1), sessionCode = Guid.NewGuid().ToString() ,point_x= currentFile.pointx, point_y= currentFile.pointy, castheight=currentFile.castheight, castwidth=currentFile.castwidth };
            ConstDefine.SessionCode = FiletransMessage.sessionCode;
            //发送消息
            CmdDevData cmd_data = new CmdDevData
            {
                cmd_body = JsonHelper.SerializeObject(FiletransMessage),
                cmd_type = "file_transfer"
            };
            //构建消息对象
            CmdDataJson CDJ = new CmdDataJson { msg_type = "cmd", msg_body = cmd_data, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
            string strJson = JsonHelper.SerializeObject(CDJ);
            log.Debug("Window_Drop" + strJson);
            //WebSocket
            Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(strJson, strJson.Length, 1);
            // After a 200 ms pause, a background thread builds and hands over the native file
            // record, but only if a window is still active. Errors in that thread are swallowed.
            Thread CreateFileInfoThread = new Thread(() =>
            {
                Thread.Sleep(200);
                try
                {
                    if (instance != null)
                    {
                        CreateFileInfo();
                    }
                }
                catch
                {
                }
            });
            CreateFileInfoThread.IsBackground = true;
            CreateFileInfoThread.Start();
        }
        /// <summary>
        /// Done message for the shared-file copy path in FileCreateDialog. Unlike the other
        /// commands, it lists the name, size and phone Uri, and it carries no timestamp.
        /// </summary>
        public void Send2PhoneDoneMessageNew(string name, long size, string url)
        {
            List<FilesContentFormPhone> listFiles = new List<FilesContentFormPhone>();
            FilesContentFormPhone filesContent = new FilesContentFormPhone();
            filesContent.fileName = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(name)).TrimEnd('\0');
            filesContent.fileSize = size;
            filesContent.file_md5 = "";
            filesContent.fileUri = url;
            log.Debug("Send2PhoneDoneMessageNew" + JsonHelper.SerializeObject(filesContent));
            listFiles.Add(filesContent);

            // leftnum is computed the same way as when the file was announced, because the
            // finished file has not yet been removed from the queue.
            FileOpenPcJson FiletransMessage = new FileOpenPcJson { files = listFiles, cmd = FileTran.SEND_FILE_TO_PHONE_DONE, sessionCode = ConstDefine.SessionCode, leftnum = Math.Max(0, LfileInfos.Count - 1) };

            //发送消息
            CmdDevData cmd_data = new CmdDevData
            {
                cmd_body = JsonHelper.SerializeObject(FiletransMessage),
                cmd_type = "file_transfer"
            };
            //构建消息对象
            CmdDataJson CDJ = new CmdDataJson { msg_type = "cmd", msg_body = cmd_data, src_role = "pc", category = "synergy" };
            string strJson = JsonHelper.SerializeObject(CDJ);
            //WebSocket
            Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(strJson, strJson.Length, 1);
        }
        /// <summary>
        /// Called from Loaded. Most registrations use the "PC" token, so only sends with that token
        /// reach them. NewFiletransCanalMessage is registered without a token. Unloaded removes all
        /// of them through Messenger.Default.Unregister(this).
        /// </summary>
        private void InitMessage()
        {
            //注册一个信息接收器
            Messenger.Default.Register<FiletransMessage>(this, PC2PhoneToekn, FiletransDialog);
            Messenger.Default.Register<GetFiletransMessage>(this, PC2PhoneToekn, GetFiletransDialog);

            //匹配手机端操作
            Messenger.Default.Register<FileCancleMessage>(this, PC2PhoneToekn, FileCancleDialog);
            Messenger.Default.Register<FileCreateMessage>(this, PC2PhoneToekn, FileCreateDialog);
            Messenger.Default.Register<FileDoneMessage>(this, PC2PhoneToekn, FileDoneDialog);
            Messenger.Default.Register<FileTranDisMessage>(this, PC2PhoneToekn, FileTranDisConDialog);
            Messenger.Default.Register<FileFailMessage>(this, PC2PhoneToekn, FileFailDialog);

            Messenger.Default.Register<FileTransferMessage>(this, PC2PhoneToekn, FileTransferDialog);
            Messenger.Default.Register<GetPhoneWriteFileMessage>(this, PC2PhoneToekn, GetPhoneWriteFileDialog);

            Messenger.Default.Register<NewFiletransCanalMessage>(this, NewFiletransCanalDialog);
        }

        /// <summary>
        /// Explorer "send to phone" (App.ProcessMemoryNotifyAct): the files go to the phone the way
        /// files dropped on the cast window do, marked as sent from the shell. Registered by the
        /// home window for the whole session.
        /// </summary>
        public static void ShellSendFileAct(ShellSendFileMessage obj)
        {
            // Runs on the application dispatcher because it creates and shows a window. It does
            // nothing unless the connection state is Ok or Working.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ConstDefine.ConningState != ConnState.Ok && ConstDefine.ConningState != ConnState.Working)
                {
                    log.Debug("ShellSendFileAct: not connected, " + ConstDefine.ConningState);
                    return;
                }
                // Only one transfer window may be showing at a time. A second shell send only
                // raises a toast.
                if (instance != null && instance.IsShow)
                {
                    Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                    {
                        ContentStr = Commonlib.LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_ING")
                    });
                    return;
                }
                try
                {
                    // Each path becomes a queued entry flagged IsFromShell, which CreateFileInfo
                    // turns into flag bit 16. A directory anywhere in the list stops the whole
                    // request: the window the Instance getter created is dropped without being
                    // shown, together with any files already added to it.
                    foreach (string file in obj.ShellSendFileList)
                    {
                        System.IO.FileInfo f_info = new System.IO.FileInfo(file);
                        if ((f_info.Attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                        {
                            Messenger.Default.Send<ShowToastMessage>(new ShowToastMessage()
                            {
                                ContentStr = Commonlib.LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_ERROR_DIC")
                            });
                            Instance = null;
                            return;
                        }
                        Instance.LfileInfos.Add(new AppDefineFileInfo() { TargetFileInfo = f_info, IsFromShell = true });
                    }
                    // The owner is the cast window when one exists, otherwise the home window. A
                    // non-null owner also decides whether FileFailDialog closes the window.
                    if (ConstDefine.CaseWindow != null)
                    {
                        Instance.Owner = ConstDefine.CaseWindow;
                    }
                    else
                    {
                        Instance.Owner = NewHomeWindow.Instance;
                    }
                    // The window is shown hidden. Its Loaded handler starts sending the first
                    // queued file.
                    Instance.Visibility = Visibility.Hidden;
                    Instance.Show();
                }
                catch (Exception ex)
                {
                    log.Error("ShellSendFileAct" + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 获取撤销对话框
        /// </summary>
        /// <param name="obj"></param>
        public void NewFiletransCanalDialog(NewFiletransCanalMessage obj)
        {
            // Cancels through the same path as the cancel button, then closes.
            Canal_MouseLeftButtonUpMethod();
        }
        /// <summary>
        /// 显示窗口
        /// </summary>
        public void ShowFileTran()
        {
            try
            {
                // Show is skipped when the window is already visible, and any exception from it is
                // ignored.
                if (!IsVisible)
                {
                    Show();
                }
            }
            catch { };

        }
        //操作付给对话框
        /// <summary>
        /// 操作付给
        /// </summary>
        /// <param name="obj"></param>
        public void GetPhoneWriteFileDialog(GetPhoneWriteFileMessage obj)
        {
            // Stored on the calling thread, before the UI update is queued.
            IsPcDrag = obj.IsDragFromPhone;
            Dispatcher.BeginInvoke(new Action(() =>
           {
               try
               {
                   // A null file or a zero total is shown as a failure, and the native receive
                   // counter is reset.
                   if ((obj.FileData != null) && (obj.FileData.Length != 0))
                   {
                       FilesInfo = GetText(obj.FileData.Length);

                       // ReceiveLen is already cumulative, so it replaces the count instead of
                       // adding to it. For example, 512 of 2048 bytes gives 25 percent.
                       FilePathDataLength = obj.ReceiveLen;
                       FilestransInfo = ((double)FilePathDataLength / obj.FileData.Length) * 100;
                       // On completion: send the done message, choose the destination folder,
                       // reset the native counter so the next file starts at zero, then reveal or
                       // open the file.
                       if (FilePathDataLength >= obj.FileData.Length)
                       {
                           Send2PhoneDoneMessage();

                           string paths = ConstDefine.Dirname;
                           // With no folder chosen, the file lands in the user data path, and
                           // OpenFile is set so the file is revealed in Explorer below.
                           if (paths == null)
                           {
                               paths = ConstDefine.GetUserDataPath();
                               OpenFile = true;
                           }

                           // The chosen folder is cleared so that the next transfer does not reuse
                           // it.
                           ConstDefine.Dirname = null;
                           if (!paths.EndsWith(@"\"))
                           {
                               paths += @"\";
                           }
                           //判断 文件是否存在
                           log.Debug("GetPhoneWriteFileDialog  -- paths" + paths);
                           if (!System.IO.Directory.Exists(paths))
                               System.IO.Directory.CreateDirectory(paths);

                           Slogan.CommManager.LoadDll.GetInstance().ResetReceiveLength();

                           // The path is null when the received name would resolve outside the
                           // folder. In that case neither open action runs.
                           string filePath = GetPathInFolder(paths, obj.FileData.Info);
                           if (filePath == null)
                           {
                               log.Error("GetPhoneWriteFileDialog -- file name outside target folder: " + obj.FileData.Info);
                               OpenFile = false;
                               ConstDefine.OpenFile = false;
                           }
                           else if (OpenFile && !obj.IsDragFromPhone)
                           {
                               Commonlib.NativeMethods.ExplorerFile(filePath);
                               OpenFile = false;
                           }
                           else if (ConstDefine.OpenFile)
                           {
                               log.Debug("ConstDefine.OpenFile");

                               System.Diagnostics.Process process = System.Diagnostics.Process.Start(filePath);
                               FileOpenPcddJson FOPJ = new FileOpenPcddJson { cmd = FileTran.PLAY_FILE_ON_PC_DONE, fileServerIp = "192.168.137.1", fileServerPort = 8080, sessionCode = ConstDefine.PhoneSessionCode };
                               CmdDevData cmd_data = new CmdDevData
                               {
                                   cmd_body = JsonHelper.SerializeObject(FOPJ),
                                   cmd_type = "file_open"
                               };
                               //构建消息对象
                               CmdDataJson CDJ = new CmdDataJson { msg_type = "cmd", msg_body = cmd_data, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                               string strJson = JsonHelper.SerializeObject(CDJ);

                               Console.WriteLine(strJson);
                               Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(strJson, strJson.Length, 1);
                               ConstDefine.OpenFile = false;
                           }
                           log.Debug("OpenFile" + OpenFile + "ConstDefine.OpenFile" + ConstDefine.OpenFile);
                           paths = null;
                       }
                       // The progress texts are refreshed on every chunk, including the final one,
                       // after the completion handling above.
                       TopConInfo = ((int)FilestransInfo).ToString();
                       TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                       SendFilesInfo = GetText(FilePathDataLength);
                       LFilesSpeed = FilePathDataLength;
                       string name = obj.FileData.Info;
                       MidConInfoDes = string.Format(midInfoFormat, name);
                       log.Debug("GetPhoneWriteFileDialog" + FilesInfo + TopConInfo + TopConInfoDes + SendFilesInfo + LFilesSpeed + MidConInfoDes);
                   }
                   else
                   {
                       MidConInfoDes = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                       CanalInfo = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");

                       Slogan.CommManager.LoadDll.GetInstance().ResetReceiveLength();
                   }
               }
               catch (Exception ex)
               {
                   // Any exception is only logged, and the native counter is reset so that the
                   // next file starts from zero.
                   log.Debug("FiletransDialog" + ex.ToString());
                   Slogan.CommManager.LoadDll.GetInstance().ResetReceiveLength();
               }
           }));
        }
        //操作付给对话框
        /// <summary>
        /// 操作付给
        /// </summary>
        /// <param name="FileData"></param>
        /// <param name="isPhonetoPC"></param>
        public void GetPhoneWriteFileDialog(FileData FileData, bool isPhonetoPC)
        {
            // This overload adds each chunk's Buffer.Length to the running count. It does not use
            // a cumulative length from the message.
            Dispatcher.BeginInvoke(new Action(() =>
           {
               try
               {
                   if ((FileData != null) && (FileData.Length != 0))
                   {
                       FilesInfo = GetText(FileData.Length);

                       FilePathDataLength = FilePathDataLength + FileData.Buffer.Length;
                       // Once the count reaches the announced length, SEND_FILE_TO_PC_DONE is sent
                       // with the phone session code.
                       if (FilePathDataLength >= FileData.Length)
                       {
                           FileOpenPcJson FiletransMessage = new FileOpenPcJson { cmd = FileTran.SEND_FILE_TO_PC_DONE, sessionCode = ConstDefine.PhoneSessionCode };
                           CmdDevData cmd_data = new CmdDevData
                           {
                               cmd_body = JsonHelper.SerializeObject(FiletransMessage),
                               cmd_type = "file_transfer"
                           };
                           //构建消息对象
                           CmdDataJson CDJ = new CmdDataJson { msg_type = "cmd", msg_body = cmd_data, src_role = "pc", category = "synergy" };
                           string strJson = JsonHelper.SerializeObject(CDJ);
                           //WebSocket
                           Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(strJson, strJson.Length, 1);
                       }
                       // Percent of the announced length. For example, 3000 of 12000 bytes gives
                       // 25.
                       FilestransInfo = ((double)FilePathDataLength / FileData.Length) * 100;
                       TopConInfo = ((int)FilestransInfo).ToString();
                       TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                       SendFilesInfo = GetText(FilePathDataLength);
                       LFilesSpeed = FilePathDataLength;
                       string name = FileData.Info;
                       MidConInfoDes = string.Format(midInfoFormat, name);
                       log.Debug("GetPhoneWriteFileDialog" + FilesInfo + TopConInfo + TopConInfoDes + SendFilesInfo + LFilesSpeed + MidConInfoDes);

                   }
                   else
                   {
                       MidConInfoDes = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                       CanalInfo = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                   }
               }
               catch (Exception ex)
               {
                   log.Debug("FiletransDialog" + ex.ToString());
               }
           }));
        }
        /// <summary>
        /// 文件传输窗口
        /// </summary>
        public static FiletransWindow Instance
        {
            get
            {
                // Double-checked locking on a volatile field lazily creates one window. The setter
                // bypasses the lock. InitView also assigns the field, so a window created with new
                // becomes the instance once it loads.
                if (instance == null)
                {
                    lock (locke)
                    {
                        if (instance == null)
                        {
                            instance = new FiletransWindow();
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
        private static object locke = new object();

        /// <summary>
        /// Returns the full path of fileName inside folder, or null when it would escape the
        /// folder. Examples: folder D:\Recv with a.txt gives D:\Recv\a.txt. With ..\a.txt it
        /// resolves to D:\a.txt, which does not start with D:\Recv\, so the result is null.
        /// </summary>
        internal static string GetPathInFolder(string folder, string fileName)
        {
            try
            {
                string baseFull = System.IO.Path.GetFullPath(folder);
                // Adding the trailing separator before the prefix test means that D:\Recv2\x does
                // not pass as being inside D:\Recv.
                if (!baseFull.EndsWith(@"\"))
                {
                    baseFull += @"\";
                }
                string full = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseFull, fileName));
                // The length test rejects an empty name, which would resolve to the folder itself.
                // Invalid path characters throw inside the try and also yield null.
                return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase) && full.Length > baseFull.Length ? full : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// 比较重要的是根据传输的速度来模拟速度，模拟的速度是最大速度的一半到最大速度之间的随机数
        /// </summary>
        /// <param name="maxSpeed">最大速度</param>
        /// <returns>在给定的速度范围类取得的随机值</returns>
        private long GetRandomSpeed(long maxSpeed)
        {
            // A zero speed stays 0. A speed of 1 has a half of 0 and is returned unchanged.
            if (maxSpeed == 0)
            {
                return 0;
            }
            Int64 halfspeed = maxSpeed / 2;
            if (halfspeed == 0)
            {
                return maxSpeed;
            }
            // Returns a value from half the speed up to one less than it. For example, 1000 gives
            // a value from 500 to 999. A speed above int.MaxValue makes Convert.ToInt32 throw, and
            // the catch returns the speed unchanged.
            try
            {
                Random rd = new Random();
                return rd.Next(Convert.ToInt32(halfspeed), Convert.ToInt32(maxSpeed));
            }
            catch
            {
                return maxSpeed;
            }

        }
        /// <summary>
        /// 更新速度
        /// 每个一秒更新一次速度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ATimer_Tick(object sender, EventArgs e)
        {

            // Runs once a second on the UI thread. A failed transfer shows zero and leaves the
            // counters untouched.
            if (IsFail == true)
            {
                FilesSpeed = GetText(0) + " /S";
            }
            else
            {
                // No new bytes since the last tick. If the previous count was 0, the speed stays
                // 0. Otherwise a random value between half and all of the previous speed is shown,
                // so the number keeps moving while the native side is quiet.
                if (LFilesSpeed == beforeFilesSpeed)
                {
                    if (beforeFilesSpeed == 0)
                    {
                        oldSpeed = 0;
                    }
                    oldSpeed = GetRandomSpeed(oldSpeed);
                    FilesSpeed = GetText(oldSpeed) + " /S";
                    log.Debug("vitural speed:" + oldSpeed.ToString());
                }
                else
                {
                    // Real progress: the bytes added during the last second. For example,
                    // 3,000,000 minus 2,000,000 is 1,000,000, which GetText shows as "977 KB /S".
                    oldSpeed = (LFilesSpeed - beforeFilesSpeed);
                    FilesSpeed = GetText(oldSpeed) + " /S";
                }
                beforeFilesSpeed = LFilesSpeed;

            }
        }
        /// <summary>
        /// 文件创建
        /// </summary>
        /// <param name="obj"></param>
        public void FileCreateDialog(FileCreateMessage obj)
        {

            log.Debug("FiletransWindow==============FileCreateDialog");

            // Handles the phone's reply to SEND_FILE_TO_PHONE on the UI thread. Status 0, together
            // with a current file and a phone path, starts the actual transfer.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (obj.Fr.Status == 0 && FInfo != null && !string.IsNullOrEmpty(obj.Fr.File))
                    {

                        var ff = FInfo.TargetFileInfo;
                        // The protobuf record carries the full local path, the length and the
                        // phone-side Uri. It is sized with CalculateSize and written into an
                        // exact-size buffer.
                        FileInfo fft = new FileInfo();
                        fft.Filepath = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(ff.FullName)).TrimEnd('\0');
                        fft.Length = ff.Length;
                        fft.Uri = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(obj.Fr.File)).TrimEnd('\0');
                        log.Debug(JsonHelper.SerializeObject(fft));
                        byte[] data = new byte[fft.CalculateSize()];
                        using (var output = new CodedOutputStream(data))
                        {
                            fft.WriteTo(output);
                        }

                        // Without DFM support, the native layer transfers the file from the
                        // serialized record.
                        if (!ConstDefine.IsSupportDFM)
                        {
                            Slogan.CommManager.LoadDll.GetInstance().WriteFileInfo(data, data.Length, fft.Filepath);
                        }
                        else
                        {
                            // With DFM support, the file is copied in chunks of 1024 * 400 =
                            // 409,600 bytes into a path supplied by the native shared-file
                            // callback.
                            int length = 1024 * 400;
                            var buffer = new byte[length];
                            int offset = 0;
                            int result = 0;
                            System.IO.Stream istr = null;
                            System.IO.Stream wr = null;
                            try
                            {
                                var GetShare = Slogan.CommManager.LoadDll.GetInstance().HeyCast_Mulit_SetFileShared(fft.Uri, (path) =>
                                {
                                    try
                                    {

                                        // The source is opened with FileShare.ReadWrite, so other
                                        // processes may keep the file open for writing while it is
                                        // copied.
                                        var rstr = System.IO.File.Open(fft.Filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);

                                        using (istr = rstr)
                                        using (wr = System.IO.File.Open(path, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
                                        {
                                            while ((result = istr.Read(buffer, 0, length)) > 0)
                                            {
                                                wr.Write(buffer, 0, result);
                                                offset += result;
                                                // Each chunk posts a progress update to the UI. The
                                                // posted lambda reads offset when it runs, so it may
                                                // show a count from a later chunk.
                                                this.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    this.FilesInfo = this.GetText(this.FInfo.TargetFileInfo.Length);

                                                    this.FilestransInfo = ((double)offset / this.FInfo.TargetFileInfo.Length) * 100;
                                                    this.TopConInfo = ((int)this.FilestransInfo).ToString();
                                                    this.TopConInfoDes = string.Format(this.topInfoFormat, this.TopConInfo);
                                                    this.SendFilesInfo = this.GetText(offset);
                                                    this.LFilesSpeed = offset;
                                                    this.MidConInfoDes = string.Format(this.midInfoFormat, this.FInfo.TargetFileInfo.Name);
                                                    Messenger.Default.Send<NewFiletransFileMessage>(new NewFiletransFileMessage
                                                    {
                                                        Filenames = this.FInfo.TargetFileInfo.Name
                                                    }, "PC");
                                                }));
                                                // The cancel flag is checked after every chunk. On
                                                // cancel, both streams are closed and the partial
                                                // destination file is deleted without sending a done
                                                // message.
                                                if (this.isCancelFile)
                                                {
                                                    istr.Dispose();
                                                    istr.Close();
                                                    wr.Dispose();
                                                    wr.Close();
                                                    if (System.IO.File.Exists(path))
                                                    {
                                                        System.IO.File.Delete(path);
                                                    }

                                                    return;
                                                }
                                            }
                                            istr.Dispose();
                                            istr.Close();
                                            wr.Dispose();
                                            wr.Close();
                                                    //文件传输完成消息发送 FileDoneMessage
                                                    this.Send2PhoneDoneMessageNew(ff.Name, fft.Length, fft.Uri);
                                        }
                                    }
                                    catch
                                    {
                                        if (istr != null)
                                        {
                                            istr.Dispose();
                                            istr.Close();
                                        }
                                        if (wr != null)
                                        {
                                            istr.Dispose();
                                            istr.Close();
                                        }
                                    }
                                });
                            }
                            catch
                            {
                                if (istr != null)
                                {
                                    istr.Dispose();
                                    istr.Close();
                                }


                                if (wr != null)
                                {
                                    istr.Dispose();
                                    istr.Close();
                                }
                            }
                        }
                    }


                    else if (obj.Fr.Status == 4)
                    {
                        if (ConstDefine.IsHomeDrop == true)
                        {
                            Messenger.Default.Send<Slogan.Entity.Message.ShowErrorInfoMessage4Cast>(new Slogan.Entity.Message.ShowErrorInfoMessage4Cast { ErrorMsg = Commonlib.LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_ERROR") });
                        }
                        else
                        {
                            Messenger.Default.Send<Slogan.Entity.Message.ShowErrorInfoMessage4Cast>(new Slogan.Entity.Message.ShowErrorInfoMessage4Cast { ErrorMsg = Commonlib.LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_ERROR") });

                        }
                        FileFailDialog(new FileFailMessage());
                    }
                    else
                    {
                        FileFailDialog(new FileFailMessage());
                    }

                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                }
            }));
        }
        /// <summary>
        /// 文件传输
        /// </summary>
        /// <param name="obj"></param>
        private void FiletransDialog(FiletransMessage obj)
        {

            // Dispatcher.Invoke is used here, so the sender blocks until the UI has applied this
            // progress step. A null FInfo throws, and the exception is only logged.
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    //如果文件正常传输
                    if (obj.FileStatus.Status == 0 && FInfo.TargetFileInfo != null && FInfo.TargetFileInfo.Length != 0)
                    {
                        FilesInfo = GetText(FInfo.TargetFileInfo.Length);
                        FilestransInfo = ((double)obj.FileStatus.Length / FInfo.TargetFileInfo.Length) * 100;
                        TopConInfo = ((int)FilestransInfo).ToString();
                        TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                        SendFilesInfo = GetText(obj.FileStatus.Length);
                        LFilesSpeed = obj.FileStatus.Length;
                        MidConInfoDes = string.Format(midInfoFormat, FInfo.TargetFileInfo.Name);
                        Messenger.Default.Send<NewFiletransFileMessage>(new NewFiletransFileMessage { Filenames = FInfo.TargetFileInfo.Name }, "PC");
                    }
                    else if (obj.FileStatus.Status == 0 && FInfo.TargetFileInfo != null && FInfo.TargetFileInfo.Length == 0)
                    {
                        FilesInfo = GetText(FInfo.TargetFileInfo.Length);
                        FilestransInfo = ((double)100);
                        TopConInfo = ((int)FilestransInfo).ToString();
                        TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                        SendFilesInfo = GetText(obj.FileStatus.Length);
                        LFilesSpeed = obj.FileStatus.Length;
                        MidConInfoDes = string.Format(midInfoFormat, FInfo.TargetFileInfo.Name);
                        Messenger.Default.Send<NewFiletransFileMessage>(new NewFiletransFileMessage { Filenames = MidConInfoDes }, "PC");
                    }
                    else if (obj.FileStatus.Status == 2)
                    {
                        Slogan.CommManager.LoadDll.CS_API_ICDF_File_DisConnect();
                    }
                    else
                    {
                        MidConInfoDes = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                        CanalInfo = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                        FileFailDialog(new FileFailMessage());
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("FiletransDialog" + ex.ToString());
                }
            }));
        }
        /// <summary>
        /// 获取文件数据
        /// </summary>
        /// <param name="obj"></param>
        private void GetFiletransDialog(GetFiletransMessage obj)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Chunks of the same file are appended and update the progress. The first chunk,
                // or a chunk for a new path, creates (and truncates) a file at the given info
                // path.
                if (FilePathData != null && fs != null && obj.FileDatar.length != 0)
                {
                    if (FilePathData == obj.FileDatar.info)
                    {
                        fs.Write(obj.FileDatar.buffer, 0, obj.FileDatar.buffer.Length);
                        FilePathDataLength += obj.FileDatar.buffer.Length;
                        if (obj.FileDatar.length != 0)
                        {
                            // TopConInfo uses the "00" format here, so 5.4 percent shows as "05".
                            FilestransInfo = ((double)FilePathDataLength / obj.FileDatar.length) * 100;
                            TopConInfo = FilestransInfo.ToString("00");
                            FilesInfo = GetText(FilePathDataLength);
                            FilesSpeed = GetText(obj.FileDatar.buffer.Length) + " /S";
                            SendFilesInfo = GetText(obj.FileDatar.length);
                        }


                    }
                    else
                    {
                        fs = new System.IO.FileStream(obj.FileDatar.info, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                        FilePathData = obj.FileDatar.info;
                        fs.Write(obj.FileDatar.buffer, 0, obj.FileDatar.buffer.Length);
                        FilePathDataLength = obj.FileDatar.buffer.Length;
                    }
                }
                else
                {
                    fs = new System.IO.FileStream(obj.FileDatar.info, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    FilePathData = obj.FileDatar.info;
                    FilePathDataLength = 0;
                    // A zero announced length creates the file and writes no data.
                    if (obj.FileDatar.length != 0)
                    {
                        fs.Write(obj.FileDatar.buffer, 0, obj.FileDatar.buffer.Length);
                        FilePathDataLength = obj.FileDatar.buffer.Length;
                    }
                }
                // The stream closes when the running count equals the announced total. For
                // example, chunks of 4, 4 and 2 bytes against a total of 10 close it after the
                // third chunk.
                if (obj.FileDatar.length == FilePathDataLength)
                {
                    fs.Close();
                }
            }));
        }
        /// <summary>
        /// 传输文件，主要用于预览
        /// </summary>
        /// <param name="obj"></param>
        private void FileTransferDialog(FileTransferMessage obj)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Preview progress is measured against FC, which ShowFileInfo must have set
                    // first. Without FC, or with a zero length, the failure text is shown.
                    if (FC != null && FC.Length != 0)
                    {
                        FilesInfo = GetText(FC.Length);

                        // obj.FileData.Length is cumulative, so it is compared directly with the
                        // file length.
                        FilestransInfo = ((double)obj.FileData.Length / FC.Length) * 100;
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
                        MidConInfoDes = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                        CanalInfo = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("FiletransDialog" + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 撤销文件传输并关闭窗口
        /// </summary>
        public void Canal_MouseLeftButtonUpMethod()
        {
            // Queued on the dispatcher, so the cancel can be requested from any thread. The cancel
            // command depends on direction, as in the Closed handler.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (IsPcSend)
                    {
                        Slogan.CommManager.LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                        FileOpenPcJson FiletransMessage = new FileOpenPcJson { cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE, sessionCode = ConstDefine.SessionCode };
                        CmdDevData cmd_data = new CmdDevData
                        {
                            cmd_body = JsonHelper.SerializeObject(FiletransMessage),
                            cmd_type = "file_transfer"
                        };
                        //构建消息对象
                        CmdDataJson CDJ = new CmdDataJson { msg_type = "cmd", msg_body = cmd_data, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                        string strJson = JsonHelper.SerializeObject(CDJ);
                        log.Debug(strJson);
                        //WebSocket
                        Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(strJson, strJson.Length, 1);
                    }
                    else
                    {
                        CmdDevData Hzcmd_data = new CmdDevData();
                        FileOpenPcddJson FOP = new FileOpenPcddJson { cmd = FileTran.SEND_FILE_TO_PC_CANCLE, fileServerIp = "192.168.137.1", fileServerPort = 8080, sessionCode = ConstDefine.PhoneSessionCode };
                        Hzcmd_data.cmd_body = JsonHelper.SerializeObject(FOP);
                        Hzcmd_data.cmd_type = "file_transfer";
                        CmdDataJson cddHzJson = new CmdDataJson { msg_type = "cmd", msg_body = Hzcmd_data, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                        string cddHzJsonStr = JsonHelper.SerializeObject(cddHzJson);
                        log.Debug("C# FilePreviewDialog" + cddHzJsonStr);
                        Console.WriteLine(cddHzJsonStr);
                        Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(cddHzJsonStr, cddHzJsonStr.Length, 1);
                        Slogan.CommManager.LoadDll.GetInstance().ICDF_ReadFile_Cancle4Provider();
                        Thread cancelDragThread = new Thread(() =>
                        {
                            Thread.Sleep(500);
                            ConstDefine.DragCancelByUser = false;
                        });
                        cancelDragThread.IsBackground = true;
                        cancelDragThread.Start();
                    }

                    // Clearing instance before Close makes the Closed handler skip its own cancel,
                    // so the cancel goes out once.
                    instance = null;
                    Close();
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                }
            }));

        }

        /// <summary>
        /// 撤销文件的传输
        /// </summary>
        /// <param name="obj"></param>
        private void FileCancleDialog(FileCancleMessage obj)
        {
            // Handles a cancel that comes from the phone. The window stays open with a grey bar
            // and failure text, and nothing here closes it.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    try
                    {
                        CanalSend = Visibility.Collapsed;
                        ProValue.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(136, 136, 136));
                        MidConInfoDes = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                        CanalInfo = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                        CanalSend = Visibility.Visible;
                        // If the phone had asked for the file to be played on the PC, the reply is
                        // PLAY_FILE_ON_PC_CANCLE. Otherwise SEND_FILE_TO_PHONE_CANCLE is sent
                        // without a session code in its body.
                        if (ConstDefine.OpenFile)
                        {
                            FileOpenPcddJson FOP = new FileOpenPcddJson { cmd = FileTran.PLAY_FILE_ON_PC_CANCLE, fileServerIp = "192.168.137.1", fileServerPort = 8080, sessionCode = ConstDefine.PhoneSessionCode };
                            CmdDevData cmd_data = new CmdDevData
                            {
                                cmd_body = JsonHelper.SerializeObject(FOP),
                                cmd_type = "file_open"
                            };
                            //构建消息对象
                            CmdDataJson CDJ = new CmdDataJson { msg_type = "cmd", msg_body = cmd_data, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                            string strJson = JsonHelper.SerializeObject(CDJ);
                            Console.WriteLine(strJson);
                            Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(strJson, strJson.Length, 1);

                        }
                        else
                        {
                            FileOpenPcJson FiletransMessage = new FileOpenPcJson { cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE };
                            // The session code is taken from the incoming message, or set to null
                            // when the message carries no FOPJ.
                            ConstDefine.SessionCode = obj.FOPJ?.sessionCode;
                            CmdDevData cmd_data = new CmdDevData
                            {
                                cmd_body = JsonHelper.SerializeObject(FiletransMessage),
                                cmd_type = "file_transfer"
                            };
                            //构建消息对象
                            CmdDataJson CDJ = new CmdDataJson { msg_type = "cmd", msg_body = cmd_data, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                            log.Debug("FileCancleDialog");
                            string strJson = JsonHelper.SerializeObject(CDJ);
                            log.Debug(strJson);
                            //WebSocket
                            Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(strJson, strJson.Length, 1);
                        }
                        if (IsPcSend)
                        {
                            Slogan.CommManager.LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                        }
                        else
                        {
                            Slogan.CommManager.LoadDll.GetInstance().ICDF_ReadFile_Cancle4Provider();
                            Thread cancelDragThread = new Thread(() =>
                            {
                                Thread.Sleep(500);
                                ConstDefine.DragCancelByUser = false;
                            });
                            cancelDragThread.IsBackground = true;
                            cancelDragThread.Start();
                        }

                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    // The finally block drops the native file connection even when any step above
                    // threw.
                    Slogan.CommManager.LoadDll.CS_API_ICDF_File_DisConnect();
                }


            }));
        }

        /// <summary>
        /// 文件传输失败
        /// </summary>
        /// <param name="obj"></param>
        private void FileFailDialog(FileFailMessage obj)
        {
            // Not dispatched: it sets ProValue directly, so it must run on the UI thread.
            // FileCreateDialog and FiletransDialog already call it from inside their dispatcher
            // actions.
            try
            {
                DataReportHelper.ReportI005();
                //发送当前文件传输文件的结果
                Messenger.Default.Send<FileTransferOk>(new FileTransferOk
                {
                    fileResult = FileResult.Fail
                });
                ProValue.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(136, 136, 136));
                MidConInfoDes = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                CanalInfo = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                try
                {
                    taskBarItemInfo1.ProgressState = TaskbarItemProgressState.Error;
                }
                catch { }

                // Stops the native write and tells the other views the transfer failed. IsFail
                // freezes the speed display at zero.
                Slogan.CommManager.LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                Messenger.Default.Send<Slogan.Entity.FileTranMessages.NewFiletransFailMessage>(new NewFiletransFailMessage(), "PC");
                IsFail = true;
                ConstDefine.SendFileToPhone = false;
                // A window with an owner (shell sends always set one) stays open to show the
                // failure. Only an unowned window sends the cancel command and closes itself.
                if (Owner == null)
                {
                    try
                    {
                        FileOpenPcJson FiletransMessage = new FileOpenPcJson { cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE, sessionCode = ConstDefine.SessionCode };
                        CmdDevData cmd_data = new CmdDevData
                        {
                            cmd_body = JsonHelper.SerializeObject(FiletransMessage),
                            cmd_type = "file_transfer"
                        };
                        //构建消息对象
                        CmdDataJson CDJ = new CmdDataJson { msg_type = "cmd", msg_body = cmd_data, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                        string strJson = JsonHelper.SerializeObject(CDJ);
                        log.Debug(strJson);
                        //WebSocket
                        Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(strJson, strJson.Length, 1);
                    }
                    catch { }
                    try
                    {
                        instance = null;
                        Close();
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }
        /// <summary>
        ///  文件传输成功
        /// </summary>
        /// <param name="obj"></param>
        private void FileDoneDialog(FileDoneMessage obj)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Removes the finished file from the queue, then either closes the window when
                    // the queue is empty or announces the next file.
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
        /// 关闭服务
        /// </summary>
        private void FiletransWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // When a save path is set, it is passed to the native layer as UTF-8 bytes.
                if (!string.IsNullOrEmpty(ConstDefine.paths))
                {
                    //拖拽到手机的保存文件的地址
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(ConstDefine.paths);
                    Slogan.CommManager.LoadDll.GetInstance().CS_API_PC_Store_Path(buffer, buffer.Length);
                }
            }
            catch { }
            // Unregistering stops this window from receiving any further transfer messages. aTimer
            // is created in Loaded, so this handler relies on Loaded having run first.
            Messenger.Default.Unregister(this);
            IsShow = false;
            ConstDefine.SendFileToPhone = false;
            aTimer.Stop();
        }
        /// <summary>
        /// 文件传输窗口
        /// </summary>
        private void FiletransWindow_Loaded(object sender, RoutedEventArgs e)
        {
            log.Debug("FiletransWindow.FiletransWindow_Loaded.winsid:" + winsid);
            // The window is hidden during loading. InitMessage runs before the first send, so the
            // phone's replies have a registered handler.
            Visibility = Visibility.Hidden;
            InitMessage();
            InitView();
            Messenger.Default.Send<ShowFileTransferMaskMessage>(new ShowFileTransferMaskMessage() { ShowMask = true });
            Messenger.Default.Send<AllDropStateMessageSameThread>(new AllDropStateMessageSameThread() { AllDrop = false });
            ConstDefine.IsFocusedWindow = true;
            Topmost = true;
            // The flags set here are cleared again in Unloaded and Closed.
            ConstDefine.SendFileToPhone = true;

            IsShow = true;
            aTimer = new DispatcherTimer();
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
                            // The second placeholder is replaced with the file count, while "{0}"
                            // is passed back in to keep a slot for the file name. For a format
                            // such as "{0} (+{1})" and 3 files, this gives "{0} (+3)". The filenum
                            // copy fills that slot with a space.
                            midInfoFormat = string.Format(filesInfoFormat, "{0}", LfileInfos.Count.ToString());
                            ConstDefine.filenum = midInfoFormat;
                            ConstDefine.filenum = string.Format(ConstDefine.filenum, " ");
                        }
                        // Starts the queue. An empty queue makes this throw, and the surrounding
                        // catch swallows the exception.
                        WebSocketSendMessageSEND_FILE_TO_PHONE(LfileInfos.FirstOrDefault());
                    }
                }
            }
            catch { }
            Messenger.Default.Send<NewFiletransMessage>(new NewFiletransMessage() { Tile = TitleInfo, Filenames = "PC" });
            ShowInTaskbar = false;
        }
        public void CreateFileInfo()
        {
            // Resets every counter and text to 0 for the newly announced file, so that the speed
            // difference and percent start fresh.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    FilesInfo = GetText(FInfo.TargetFileInfo.Length);

                    FilestransInfo = 0;
                    TopConInfo = ((int)FilestransInfo).ToString();
                    TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                    SendFilesInfo = GetText(0);
                    LFilesSpeed = 0;
                    beforeFilesSpeed = 0;
                    MidConInfoDes = (string.Format(midInfoFormat, FInfo.TargetFileInfo.Name));

                    var ff = FInfo.TargetFileInfo;
                    FileInfo fft = new FileInfo();
                    // Unlike FileCreateDialog, this record carries only the file name, not the
                    // full path, as Filepath.
                    fft.Filepath = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(ff.Name)).TrimEnd('\0');
                    fft.Length = ff.Length;
                    if (FInfo.IsFromShell == true)
                    {
                        // Shell-sent files get bit value 16 ORed into Flags.
                        fft.Flags = fft.Flags | 16;
                    }
                    // When a phone-side target path is known, it is sent as the Uri, together with
                    // the full local path.
                    if (!string.IsNullOrEmpty(FInfo.PhoneFullPath))
                    {
                        fft.Uri = FInfo.PhoneFullPath;
                        fft.PCfilepath = ff.FullName;
                    }
                    log.Debug(JsonHelper.SerializeObject(fft));
                    byte[] data = new byte[fft.CalculateSize()];
                    using (var output = new CodedOutputStream(data))
                    {
                        fft.WriteTo(output);
                    }
                    try
                    {
                        // Checked again because this runs 200 ms after the announce, and the
                        // window may have been cancelled in between.
                        if (instance != null)
                        {
                            Slogan.CommManager.LoadDll.GetInstance().CreateFileInfo(data, data.Length);
                            log.Debug("创建文件：" + DateTime.Now.ToString("yyyyMMddHHmmss"));
                        }
                    }
                    catch { }
                }
                catch (Exception ex)
                {
                    log.Error("创建文件失败：" + ex.ToString());
                }
            }));
        }
        /// <summary>
        ///显示数据 
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="data"></param>
        public void ShowFileInfo(FileInfo fi, string data)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                FC = fi;
                long FileLength = fi.Length;

                FilesInfo = GetText(FileLength);
                // The percent starts at zero for the preview file named by data.
                FilestransInfo = ((double)0 / FileLength) * 100;
                TopConInfo = ((int)FilestransInfo).ToString();
                TopConInfoDes = string.Format(topInfoFormat, TopConInfo);
                SendFilesInfo = GetText(0);
                LFilesSpeed = 0;
                MidConInfoDes = string.Format(midInfoFormat, data);
            }));

        }
        /// <summary>
        /// 文件传输传输中断
        /// </summary>
        /// <param name="obj"></param>
        public void FileTranDisConDialog(FileTranDisMessage obj)
        {
            // The transfer is shown as interrupted: the cancel control is hidden and the bar turns
            // grey. The window stays open.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                CanalSend = Visibility.Collapsed;
                ProValue.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(136, 136, 136));
                TopConInfoDes = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_STOP");
                MidConInfoDes = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_STOPINFO");
            }));
        }
        public void InitView()
        {
            // Image paths are built from the theme name, so each theme folder must contain these
            // file names.
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close.png"));
            ImMin.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/FiletransMin.png"));
            if (IsPcSend)
            {
                ImFiles.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/FiletransSendToPhone.png"));
            }
            else
            {
                ImFiles.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/FiletransSendToPc.png"));
            }

            TopConInfoDes = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_TOP");
            MidConInfoDes = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_MID");
            CanalInfo = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_CANAL");
            // Makes this window the shared instance once it has loaded.
            instance = this;
            TitleInfo = Commonlib.LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_SEND");
            // Passing true for handledEventsToo makes the cancel handler run even when a child
            // element has already marked the mouse-up as handled.
            Canal.AddHandler(MouseLeftButtonUpEvent, new RoutedEventHandler(Canal_MouseLeftButtonUp), true);
        }
        /// <summary>
        /// 关闭按钮按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImColse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }
        /// <summary>
        /// 关闭按钮的点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            // Acts only when IsDownKey reports true for the sender, matching the SetDownEventTag
            // call made when the button was pressed. The cancel itself is queued on the
            // dispatcher.
            if (IsDownKey(sender))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (IsPcSend)
                        {
                            Slogan.CommManager.LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                            FileOpenPcJson FiletransMessage = new FileOpenPcJson { cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE, sessionCode = ConstDefine.SessionCode };
                            CmdDevData cmd_data = new CmdDevData
                            {
                                cmd_body = JsonHelper.SerializeObject(FiletransMessage),
                                cmd_type = "file_transfer"
                            };
                            //构建消息对象
                            CmdDataJson CDJ = new CmdDataJson { msg_type = "cmd", msg_body = cmd_data, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                            string strJson = JsonHelper.SerializeObject(CDJ);
                            log.Debug(strJson);
                            //WebSocket
                            Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(strJson, strJson.Length, 1);
                        }
                        else
                        {
                            CmdDevData Hzcmd_data = new CmdDevData();
                            FileOpenPcddJson FOP = new FileOpenPcddJson { cmd = FileTran.SEND_FILE_TO_PC_CANCLE, fileServerIp = "192.168.137.1", fileServerPort = 8080, sessionCode = ConstDefine.PhoneSessionCode };
                            Hzcmd_data.cmd_body = JsonHelper.SerializeObject(FOP);
                            Hzcmd_data.cmd_type = "file_transfer";
                            CmdDataJson cddHzJson = new CmdDataJson { msg_type = "cmd", msg_body = Hzcmd_data, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                            string cddHzJsonStr = JsonHelper.SerializeObject(cddHzJson);
                            log.Debug("C# FilePreviewDialog" + cddHzJsonStr);
                            Console.WriteLine(cddHzJsonStr);
                            Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(cddHzJsonStr, cddHzJsonStr.Length, 1);
                            Slogan.CommManager.LoadDll.GetInstance().ICDF_ReadFile_Cancle4Provider();
                            Thread cancelDragThread = new Thread(() =>
                            {
                                Thread.Sleep(500);
                                ConstDefine.DragCancelByUser = false;
                            });
                            cancelDragThread.IsBackground = true;
                            cancelDragThread.Start();
                        }

                        instance = null;
                        Close();
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString());
                    }
                }));
            }
        }
        /// <summary>
        /// 最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImMin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        private void ImFiles_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 获取大小的描述
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        private string GetText(long size)
        {
            // Thresholds are mixed: under 1000 bytes shows bytes, so 999 gives "999 B" and 1000
            // gives "1 KB". MB uses one decimal below 100 MiB, so 5,000,000 gives "4.8 MB". The f
            // suffix on the larger limits does the multiplication in float, because 1024 * 1024 *
            // 1024 * 10 would overflow an int.
            if (size < 1000) return string.Format("{0} B", size.ToString("0"));
            else if (size < 1024 * 1000) return string.Format("{0} KB", (size / 1024f).ToString("0"));
            else if (size < 1024 * 1024 * 100) return string.Format("{0} MB", (size / 1024f / 1024f).ToString("0.0"));
            else if (size < 1024 * 1024 * 1000) return string.Format("{0} MB", (size / 1024f / 1024f).ToString("0"));
            else if (size < 1024 * 1024 * 1024 * 10f) return string.Format("{0} GB", (size / 1024f / 1024f / 1024f).ToString("0.00"));
            else if (size < 1024 * 1024 * 1024 * 100f) return string.Format("{0} GB", (size / 1024f / 1024f / 1024f).ToString("0.0"));
            else if (size < 1024 * 1024 * 1024 * 1024f) return string.Format("{0} GB", (size / 1024f / 1024f / 1024f).ToString("0"));
            else return string.Format("{0} TB", (size / 1024f / 1024f / 1024f).ToString("0.00"));
        }

        private void Canal_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike Canal_MouseLeftButtonUpMethod, this runs synchronously and also disables
                // the progress bar before sending the cancel.
                CanalSend = Visibility.Collapsed;
                ProValue.IsEnabled = false;
                ProValue.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(136, 136, 136));
                if (IsPcSend)
                {
                    Slogan.CommManager.LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                    FileOpenPcJson FiletransMessage = new FileOpenPcJson { cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE, sessionCode = ConstDefine.SessionCode };
                    CmdDevData cmd_data = new CmdDevData
                    {
                        cmd_body = JsonHelper.SerializeObject(FiletransMessage),
                        cmd_type = "file_transfer"
                    };
                    //构建消息对象
                    CmdDataJson CDJ = new CmdDataJson { msg_type = "cmd", msg_body = cmd_data, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                    string strJson = JsonHelper.SerializeObject(CDJ);
                    log.Debug(strJson);
                    //WebSocket
                    Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(strJson, strJson.Length, 1);
                }
                else
                {
                    FileOpenPcddJson FOP = new FileOpenPcddJson { cmd = FileTran.SEND_FILE_TO_PC_CANCLE, fileServerIp = "192.168.137.1", fileServerPort = 8080, sessionCode = ConstDefine.PhoneSessionCode };

                    CmdDevData cmd_data = new CmdDevData
                    {
                        cmd_body = JsonHelper.SerializeObject(FOP),
                        cmd_type = "file_transfer"
                    };
                    //构建消息对象
                    CmdDataJson CDJ = new CmdDataJson { msg_type = "cmd", msg_body = cmd_data, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                    string strJson = JsonHelper.SerializeObject(CDJ);
                    log.Debug("C# FilePreviewDialog" + strJson);
                    Console.WriteLine(strJson);
                    Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(strJson, strJson.Length, 1);
                    Slogan.CommManager.LoadDll.GetInstance().ICDF_ReadFile_Cancle4Provider();
                    Thread cancelDragThread = new Thread(() =>
                    {
                        Thread.Sleep(500);
                        ConstDefine.DragCancelByUser = false;
                    });
                    cancelDragThread.IsBackground = true;
                    cancelDragThread.Start();
                }

                // Clears instance before Close so the Closed handler does not send a second
                // cancel.
                instance = null;
                Close();
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

        }
        /// <summary>
        /// 值改变的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProValue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Every value change is forwarded under the "PC" token, so other views can mirror the
            // progress.
            Messenger.Default.Send<NewFiletransProMessage>(new NewFiletransProMessage() { Provalue = e.NewValue }, "PC");

            // Reaching 100 ends the current file. The usage report is sent, and the queue advances
            // or the window closes.
            if (e.NewValue == 100 || e.NewValue > 100)
            {
                DataReportHelper.ReportI004();
                if (IsPcSend)
                {
                    // The queue can already be empty when FileDoneDialog removed the last entry
                    // first. The done message is sent here only without DFM, because the DFM copy
                    // path sends its own done message.
                    if (LfileInfos.Count < 1)
                    {
                        if (!ConstDefine.IsSupportDFM)
                            Send2PhoneDoneMessage();
                        instance = null;
                        Close();
                    }
                    else
                    {
                        // Resetting to 0 before removing the file raises this handler again with
                        // 0, which is below the threshold, so nothing further happens on that
                        // call.
                        FilestransInfo = 0;
                        LfileInfos.Remove(fInfo);
                        if (LfileInfos.Count < 1)
                        {
                            if (!ConstDefine.IsSupportDFM) Send2PhoneDoneMessage();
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
                    // A phone-to-PC transfer just closes at 100.
                    instance = null;
                    Close();
                }
            }
        }
        private void Send2PhoneDoneMessage()
        {
            // Summary done message for the current session: it carries no file list and no
            // timestamp, and leftnum is computed from the queue as it stands.
            FileOpenPcJson FiletransMessage = new FileOpenPcJson { cmd = FileTran.SEND_FILE_TO_PHONE_DONE, sessionCode = ConstDefine.SessionCode, leftnum = Math.Max(0, LfileInfos.Count - 1) };

            //发送消息
            CmdDevData cmd_data = new CmdDevData
            {
                cmd_body = JsonHelper.SerializeObject(FiletransMessage),
                cmd_type = "file_transfer"
            };
            //构建消息对象
            CmdDataJson CDJ = new CmdDataJson { msg_type = "cmd", msg_body = cmd_data, src_role = "pc", category = "synergy" };
            string strJson = JsonHelper.SerializeObject(CDJ);
            //WebSocket
            Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(strJson, strJson.Length, 1);
        }
        /// <summary>
        /// Set from each GetPhoneWriteFileMessage, whose IsDragFromPhone value it copies.
        /// </summary>
        public bool IsPcDrag = false;
        //拖拽
        private void BaseWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // Only the top 36 pixels act as a drag handle for moving the window.
            int height = 36;
            if (e.GetPosition(this).Y > height)
                return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover swaps in the highlighted minimize image, and leaving restores the normal
            // image.
            ImMin.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/FiletransMinOn.png"));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            ImMin.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/FiletransMin.png"));
        }

        private void Grid_MouseEnter_1(object sender, MouseEventArgs e)
        {
            // Hover swaps in the highlighted close image, and leaving restores the normal image.
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close_on.png"));
        }

        private void Grid_MouseLeave_1(object sender, MouseEventArgs e)
        {
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close.png"));
        }

        private void Canal_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
