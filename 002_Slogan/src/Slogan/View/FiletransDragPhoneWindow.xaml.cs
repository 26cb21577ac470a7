/*
 * Drives a small always-on-top window that shows the progress of file transfers between the PC and
 * a phone, and sends the control commands for those transfers. The static Instance property
 * creates one shared window, and every close path sets `instance` back to null so that the next
 * use builds a new one. Loaded registers Messenger handlers under the PhoneToekn token and starts
 * a one-second speed timer. Each handler switches to the UI thread and updates the bound text and
 * progress properties. Uploads take files off the LfileInfos queue through CreateFileInfo and the
 * native layer. Downloads end by sending a done command and then revealing or opening the received
 * file, and every cancel or close tells the native layer and the phone to stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Threading;
using Slogan.Model.FileTranInfo;
using Commonlib;
using System.IO;
using SetUp.Windows;
using Slogan.CommManager;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;
using System.Runtime.InteropServices;
using System.Windows.Shell;
using Slogan.Entity.FileTranMessages;
using Slogan.CommManager.JsonMedol;
using log4net;
using FileInfo = Slogan.CommManager.MessageIntefaces.FileInfo;

namespace Slogan.View
{
    /// <summary>
    /// FiletransDragPhoneWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FiletransDragPhoneWindow : BaseWindow
    {
        private static ILog log = LogManager.GetLogger(typeof(FiletransDragPhoneWindow));
        /// <summary>
        /// Token used for every Messenger registration in InitMessage and for the FileFailMessage
        /// and FileDoneMessage this class posts to itself; a sender must pass the same token for
        /// one of these handlers to receive its message.
        /// </summary>
        public static string PhoneToekn = "DragPhone";

        /// <summary>
        /// The shared window behind Instance. InitView also sets it to the loaded window, and each
        /// close path sets it to null so that the next Instance read creates a new window.
        /// </summary>
        public static volatile FiletransDragPhoneWindow instance = null;
        private static object locke = new object();


        private bool IsCancel = false;
        private bool IsDone = false;
        private bool IsFinsh = false;
        /// <summary>
        /// Set when WebSocketSendMessageSEND_FILE_TO_PHONE is handed a null file, which is how the
        /// end of an empty queue shows up.
        /// </summary>
        public bool IsFail = false;
        /// <summary>
        /// True between InitMessage and Unloaded; it mirrors
        /// ConstDefine.DragFileProcessMessageReged, which the same two methods set and clear.
        /// </summary>
        public bool RegedMessage = false;
        public IntPtr filehModule = IntPtr.Zero;
        /// <summary>
        /// When true, closing the window marks the drag as cancelled by the user. ClearDtata clears
        /// it first, so a close made by code does not raise that flag.
        /// </summary>
        private bool NeedResetTag = true;

        /// <summary>
        /// 导入user32.dll里面的函数 查找具体名字的窗口
        /// </summary>
        /// <param name="lpWindowClass"></param>
        /// <param name="lpWindowName"></param>
        /// <returns></returns>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpWindowClass, string lpWindowName);

        /// <summary>
        /// 修改窗口状态为顶窗状态,如果窗口最小化则恢复
        /// </summary>
        /// <param name="handler"></param>
        /// <returns></returns>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetForegroundWindow(IntPtr handler);

        /// <summary>
        /// Set when a download has no chosen folder and falls back to the user data path. Only in
        /// that case do the download handlers reveal the received file in Explorer.
        /// </summary>
        private bool OpenFile = false;


        //文件路径
        private string FilePathData;
        //文件路径长度
        private long FilePathDataLength = 0;
        //文件信息
        private System.IO.FileInfo fInfo;
        /// <summary>
        /// Queue of local files still to send to the phone. The head is the file being sent, and it
        /// is removed when its transfer ends, by FileDoneDialog, ProValue_ValueChanged or the
        /// IsDone download branch.
        /// </summary>
        private List<System.IO.FileInfo> LfInfo;
        //文件写类
        private System.IO.FileStream fs;
        /// <summary>
        /// Language format whose {0} receives the whole-number percentage for TopConInfoDes.
        /// BuildUI replaces it depending on the transfer direction.
        /// </summary>
        private string topInfoFormat = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_TOP");
        //文件传输速度
        private long LFilesSpeed = 0;
        /// <summary>
        /// Byte count seen at the previous timer tick. ATimer_Tick subtracts it from LFilesSpeed to
        /// get bytes per second, and handlers reset it to 0 when a file starts or finishes.
        /// </summary>
        private long beforeFilesSpeed = 0;
        private DispatcherTimer aTimer;
        private int totalTime = 1;
        /// <summary>
        /// Last speed shown. During ticks with no new bytes it is the ceiling for the randomized
        /// speed, so the readout drifts instead of dropping straight to zero.
        /// </summary>
        private long oldSpeed = 0;
        private int i = 0;
        /// <summary>
        /// Running total of buffer bytes seen by FileTransferDialog. It goes back to 0 only when it
        /// exactly equals FC.Length.
        /// </summary>
        private long BufferLength = 0;
        /// <summary>
        /// Tag passed to BuildUI as `at`. Any value above 0 delays showing the window by two
        /// seconds and selects the failure popup in FileFailDialog: 1 for copy, 2 for open, 3 for
        /// save.
        /// </summary>
        private int actionType = 0;
        public bool IsShow = false;
        private string filesInfoFormat = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_AND_FILES");
        /// <summary>
        /// Language format whose {0} receives the current file name for MidConInfoDes.
        /// </summary>
        private string midInfoFormat = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_MID");
        private string _TitleInfo;
        /// <summary>
        /// Like the other string properties here, the setter raises NotifyPropertyChanged with the
        /// property name so that the XAML bindings refresh. The name string must match the property
        /// exactly or the view keeps the old value.
        /// </summary>
        public string TitleInfo
        {
            get
            {
                return _TitleInfo;
            }
            set
            {
                this._TitleInfo = value;
                this.NotifyPropertyChanged("TitleInfo");
            }
        }

        private string _CanalInfo;
        public string CanalInfo
        {
            get
            {
                return _CanalInfo;
            }
            set
            {
                this._CanalInfo = value;
                this.NotifyPropertyChanged("CanalInfo");
            }
        }

        private string _MidConInfoDes;
        public string MidConInfoDes
        {
            get
            {
                return _MidConInfoDes;
            }
            set
            {
                this._MidConInfoDes = value;
                this.NotifyPropertyChanged("MidConInfoDes");
            }
        }

        private string _MidConInfo;
        public string MidConInfo
        {
            get
            {
                return _MidConInfo;
            }
            set
            {
                this._MidConInfo = value;
                this.NotifyPropertyChanged("MidConInfo");
            }
        }

        private string _TopConInfoDes;

        public string TopConInfoDes
        {
            get
            {
                return _TopConInfoDes;
            }
            set
            {
                this._TopConInfoDes = value;
                this.NotifyPropertyChanged("TopConInfoDes");
            }
        }

        private string _TopConInfo;
        public string TopConInfo
        {
            get
            {
                return _TopConInfo;
            }
            set
            {
                this._TopConInfo = value;
                this.NotifyPropertyChanged("TopConInfo");
            }
        }

        private string _SendFilesInfo;
        public string SendFilesInfo
        {
            get
            {
                return _SendFilesInfo;
            }
            set
            {
                this._SendFilesInfo = value;
                this.NotifyPropertyChanged("SendFilesInfo");
            }
        }

        private string _FilesInfo;
        public string FilesInfo
        {
            get
            {
                return _FilesInfo;
            }
            set
            {
                this._FilesInfo = value;
                this.NotifyPropertyChanged("FilesInfo");
            }
        }

        private string _FilesSpeed;
        public string FilesSpeed
        {
            get
            {
                return _FilesSpeed;
            }
            set
            {
                this._FilesSpeed = value;
                this.NotifyPropertyChanged("FilesSpeed");
            }
        }

        private string _FilesPath;
        public string FilesPath
        {
            get
            {
                return _FilesPath;
            }
            set
            {
                this._FilesPath = value;
                this.NotifyPropertyChanged("FilesPath");
            }
        }

        private double _FilestransInfo;
        /// <summary>
        /// Progress in percent, from 0 to 100. The getter clamps a negative stored value to 0 and
        /// keeps the clamped value. The setter also drives the taskbar progress, which expects 0 to
        /// 1, so 45 becomes 0.45. Taskbar errors are swallowed so that the binding update still
        /// happens.
        /// </summary>
        public double FilestransInfo
        {
            get
            {
                if (_FilestransInfo < 0)
                {
                    _FilestransInfo = 0;
                }
                return _FilestransInfo;
            }
            set
            {
                this._FilestransInfo = value;
                try
                {
                    taskBarItemInfo1.ProgressState = TaskbarItemProgressState.Normal;
                    taskBarItemInfo1.ProgressValue = value / 100;
                }
                catch { }
                this.NotifyPropertyChanged("FilestransInfo");

            }
        }
        private long _AllFileLength;

        /// <summary>
        /// Plain storage with no change notification, so a binding to it would not refresh.
        /// </summary>
        public long AllFileLength
        {
            get { return _AllFileLength; }
            set { _AllFileLength = value; }
        }
        private Visibility canalSend = Visibility.Visible;
        /// <summary>
        /// Visibility of the cancel area; FileCancleDialog, FileTranDisConDialog and
        /// Canal_MouseLeftButtonUp change it.
        /// </summary>
        public Visibility CanalSend
        {
            get
            {
                return canalSend;
            }
            set
            {
                canalSend = value;
                this.NotifyPropertyChanged("CanalSend");
            }
        }

        private string _TopConInfoDesOpen;
        public string TopConInfoDesOpen
        {
            get
            {
                return _TopConInfoDesOpen;
            }
            set
            {
                this._TopConInfoDesOpen = value;
                this.NotifyPropertyChanged("TopConInfoDesOpen");
            }
        }

        /// <summary>
        /// The local file being uploaded. CreateFileInfo announces it, FileCreateDialog sends its
        /// data, FiletransDialog measures progress against its length, and FileDoneDialog removes
        /// it from the queue.
        /// </summary>
        public System.IO.FileInfo FInfo
        {
            get
            {
                return fInfo;
            }

            set
            {
                fInfo = value;
            }
        }
        private List<FilesContent> lLFC;

        public List<FilesContent> LLFC
        {
            get
            {
                return lLFC;
            }

            set
            {
                lLFC = value;
            }
        }

        private FileInfo fC;

        /// <summary>
        /// Protobuf file description (the aliased CommManager FileInfo) that ShowFileInfo sets.
        /// FileTransferDialog uses its Length as the total and its Uri as the displayed name.
        /// </summary>
        public FileInfo FC
        {
            get
            {
                return fC;
            }

            set
            {
                fC = value;
            }
        }

        /// <summary>
        /// Exposes the upload queue; GetFilenames fills it and the completion paths take items from
        /// its head.
        /// </summary>
        public List<System.IO.FileInfo> LfileInfos
        {
            get
            {
                return LfInfo;
            }

            set
            {
                LfInfo = value;
            }
        }

        /// <summary>
        /// 文件传输UI高度
        /// </summary>
        private int gridHeight = 30;
        public int GridHeight
        {
            get
            {
                return gridHeight;
            }

            set
            {
                gridHeight = value;
            }
        }

        /// <summary>
        /// The window starts out of the taskbar. FiletransWindow_Loaded puts it back after the
        /// optional delay and hooks up the messages, the view and the timer.
        /// </summary>
        public FiletransDragPhoneWindow()
        {
            this.InitializeComponent();
            ShowInTaskbar = false;
            this.Loaded += FiletransWindow_Loaded;
            this.Unloaded += FiletransWindow_Unloaded;
            this.Closed += FiletransDragPhoneWindow_Closed;
            LfileInfos = new List<System.IO.FileInfo>();
            LLFC = new List<FilesContent>();
            this.Topmost = true;

        }

        /// <summary>
        /// Runs on every close. It lifts the transfer mask and re-enables dropping through
        /// Messenger, then, when `instance` is still set, cancels the native transfer in the
        /// direction chosen by IsPcSend.
        /// </summary>
        private void FiletransDragPhoneWindow_Closed(object sender, EventArgs e)
        {
            Messenger.Default.Send(new ShowFileTransferMaskMessage { ShowMask = false });
            Messenger.Default.Send<AllDropStateMessageSameThread>(new AllDropStateMessageSameThread { AllDrop = true });
            ConstDefine.IsFocusedWindow = false;
            // With `instance` already null, no cancel is sent, but the mask and drop messages
            // above have already gone out.
            if (instance == null)
            {
                return;
            }

            // Skipped after ClearDtata, which clears NeedResetTag so that a close by code does not
            // look like a user cancel.
            if (NeedResetTag)
            {
                ConstDefine.DragCancelByUser = true;
                ConstDefine.IsDrogTransfing = false;
            }
            

            try
            {
                if (IsPcSend)
                {
                    Slogan.CommManager.LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                    // The cancel command is serialized twice: the FileOpenPcJson becomes the
                    // cmd_body string inside CmdDevData, and the whole CmdDataJson envelope is
                    // then serialized again. The length passed is the string's character count.
                    FileOpenPcJson fpj = new FileOpenPcJson() { cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE, sessionCode = ConstDefine.SessionCode };
                    CmdDevData cmdData = new CmdDevData() { cmd_body = JsonHelper.SerializeObject(fpj), cmd_type = "file_transfer" };
                    CmdDataJson cdj = new CmdDataJson { msg_type = "cmd", msg_body = cmdData, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                    string JsonData = JsonHelper.SerializeObject(cdj);
                    log.Debug(JsonData);
                   Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(JsonData, JsonData.Length, 1);
                }
                else
                {
                    Slogan.CommManager.LoadDll.GetInstance().ICDF_ReadFile_Cancle();
                }
                instance = null;
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

        }

        /// <summary>
        /// Adds one FileInfo per path to the upload queue. It does not check that a path exists and
        /// does not drop duplicates, and a null array throws.
        /// </summary>
        public void GetFilenames(string[] filenames)
        {
            for (int i = 0; i < filenames.Length; i++)
            {
                System.IO.FileInfo f = new System.IO.FileInfo(filenames[i]);
                LfileInfos.Add(f);
            }
        }

        /// <summary>
        /// Starts the upload of one queued file by making it the current FInfo and announcing it
        /// through CreateFileInfo. A null argument means the queue is empty: IsFail is set and the
        /// drag-from-phone flag is cleared. Exceptions are swallowed.
        /// </summary>
        public void WebSocketSendMessageSEND_FILE_TO_PHONE(System.IO.FileInfo fInfor)
        {
            //发送文件数据
            if (fInfor == null)
            {
                IsFail = true;
                ConstDefine.DragFileFromPhone = false;
                return;
            }
            try
            {
                this.fInfo = fInfor;
                CreateFileInfo();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 是否显示打开文件UI
        /// </summary>
        /// <param name="showOpenUI"></param>
        public void ShowFileTran(bool showOpenUI = false)
        {
            // Switches between the compact open-file layout (470×160) and the full progress layout
            // (470×248). In both, the inner FPW panel is 20 px smaller in each direction. Errors
            // are ignored so that a missing template part does not stop the build.
            try
            {
                if (showOpenUI)
                {
                    this.Width = 470;
                    this.Height = 160;
                    FPW.Width = 450;
                    FPW.Height = 140;
                    DefaultUI.Visibility = Visibility.Hidden;
                    ShowOpen.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Width = 470;
                    this.Height = 248;
                    FPW.Width = 450;
                    FPW.Height = 228;
                    DefaultUI.Visibility = Visibility.Visible;
                    ShowOpen.Visibility = Visibility.Hidden;
                }
            }
            catch { }

        }

        /// <summary>
        /// 构建UI
        /// </summary>
        /// <param name="ShowOpenfileUI"> 是否显示打开文件UI</param>
        ///  当 <code> ShowOpenfileUI </code>为true时 此参数才起作用
        /// <param name="ShowType">
        ///         操作类型： 0 ：发送到手机，默认
        ///                    1 ：发送到PC 
        ///                    2 ：从手机打开
        ///                    3 ： 复制到手机
        /// </param>
        /// <param name="at">
        ///         当文件UI弹出遇到错误时的提示语，这是个tag数据</param>
        public void BuildUI(bool ShowOpenfileUI = false, int ShowType = 0, int at = 0)
        {
            // Layout first, then titles. ShowType 1 and 2 set the save heading used for the
            // percentage, ShowType 0 sets the send heading, and ShowType 3 keeps whatever
            // topInfoFormat already holds.
            ShowFileTran(ShowOpenfileUI);

            // Default heading for the open-file layout. ShowType 0 and any value outside 0 to 3
            // keep it.
            TopConInfoDesOpen = LANBETECMethod.GetLanguageText("COPY_FILE_FROM_PHONE_TITLE");
            //改变UI
            if (ShowType == 1)
            {
                //发送到PC
                TopConInfoDesOpen = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_SEND");
                topInfoFormat = LANBETECMethod.GetLanguageText("SAVE_FILE_FROM_PHONE_TITILE");
                TitleInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_SEND");
            }
            else if (ShowType == 0)
            {
                //发送到手机
                topInfoFormat = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_TOP");
                TitleInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_SEND");
            }
            else if (ShowType == 2)
            {
                //从手机打开
                topInfoFormat = LANBETECMethod.GetLanguageText("SAVE_FILE_FROM_PHONE_TITILE");
                TopConInfoDesOpen = LANBETECMethod.GetLanguageText("FILE_TRANS_IS_OPEN");
                TitleInfo = TopConInfoDesOpen;
            }
            else if(ShowType == 3) {
                //复制到手机
                TopConInfoDesOpen = LANBETECMethod.GetLanguageText("COPY_FILE_FROM_PHONE_TITLE");
                TitleInfo = TopConInfoDesOpen;
            }
            // Stored for FiletransWindow_Loaded and FileFailDialog; BuildUI itself does not read
            // it.
            actionType = at;
            this.UpdateLayout();
        }

        /// <summary>
        /// Subscribes all transfer handlers with this window as the recipient and PhoneToekn as the
        /// token, so one Unregister(this) in UnregMessage or Unloaded removes them all. It is
        /// called from Loaded, and calling it again would register the handlers a second time.
        /// </summary>
        public void InitMessage()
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
            log.Debug("Message event end!...");
            RegedMessage = true;
            ConstDefine.DragFileProcessMessageReged = true;
        }

        public void UnregMessage()
        {
            Messenger.Default.Unregister(this);
        }


        /// <summary>
        /// 显示文件传输窗口
        /// </summary>
        public void ShowFileTran()
        {
            // Shows the window only if it is not already visible, after resetting the percentage
            // text to 0 and the sent size to "0 B". A visible window is left as it is.
            try
            {
                if (!this.IsVisible)
                {
                    TopConInfo = "0";
                    TopConInfoDes = String.Format(topInfoFormat, TopConInfo);
                    SendFilesInfo = GetText(0);
                    this.Show();
                }
            }
            catch { }
        }

        /// <summary>
        /// Closes the window and clears the queue without it counting as a user cancel, because
        /// NeedResetTag is cleared before Close raises the Closed handler.
        /// </summary>
        public void ClearDtata()
        {
            try
            {
                NeedResetTag = false;
                LfileInfos.Clear();
                this.Close();
                instance = null;
            }
            catch { }
        }

        /// <summary>
        /// Download progress from the phone. ReceiveLen is the number of bytes received so far and
        /// FileData.Length is the file's total. There are three cases: a non-empty file, a
        /// zero-length file, and null data, which is treated as a failure. IsPcDrag is set on the
        /// calling thread before the UI work is queued.
        /// </summary>
        public void GetPhoneWriteFileDialog(GetPhoneWriteFileMessage obj)
        {
            IsPcDrag = obj.IsDragFromPhone;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (obj.FileData != null && obj.FileData.Length != 0)
                    {//文件下载
                        // FilesInfo shows the total size; SendFilesInfo below shows the bytes
                        // received so far.
                        this.FilesInfo = GetText(obj.FileData.Length);
                        this.FilePathDataLength = obj.ReceiveLen;
                        //计算进度---下载
                        if (obj.IsDone)
                        {
                            // Marks a finished file from the queue. When the queue becomes empty
                            // the window closes, and the remaining steps of this block still run
                            // on the closed window.
                            this.FilestransInfo = 100;
                            if (LfileInfos.Count > 0)
                            {
                                LfileInfos.RemoveAt(0);
                            }
                            if (LfileInfos.Count < 1)
                            {
                                this.Close();
                                instance = null;
                            }
                        }
                        else
                        {
                            // Example: 524,288 of 2,097,152 bytes received gives 25 percent.
                            this.FilestransInfo = (double)this.FilePathDataLength / (double)obj.FileData.Length * 100;
                        }
                        // Completion is reached when the received count is at least the total. The
                        // command sent here carries no sessionCode.
                        if (FilePathDataLength >= obj.FileData.Length)
                        {
                            //通知手机接收完毕： 完成
                            FileOpenPcJson fpj = new FileOpenPcJson()
                            {
                                cmd = FileTran.SEND_FILE_TO_PC_DONE
                            };
                            CmdDevData cmdData = new CmdDevData()
                            {
                                cmd_body = JsonHelper.SerializeObject(fpj),
                                cmd_type = "file_transfer"
                            };
                            CmdDataJson cdj = new CmdDataJson
                            {
                                msg_type = "cmd",
                                msg_body = cmdData,
                                src_role = "pc",
                                category = "synergy",
                                timestamp = LANBETECMethod.GetTimeStamp()
                            };
                            string JsonData = JsonHelper.SerializeObject(cdj);
                            Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(JsonData, JsonData.Length, 1);

                            // The target folder is ConstDefine.Dirname when it is set. Otherwise
                            // it is the user data path, and OpenFile is set so the file is
                            // revealed afterwards. Dirname is cleared so that the next download
                            // does not reuse it.
                            String paths = ConstDefine.Dirname;
                            if (paths == null)
                            {
                                paths = ConstDefine.GetUserDataPath();
                                OpenFile = true;
                            }
                            ConstDefine.Dirname = null;
                            // A trailing backslash is needed because the full path is built by
                            // plain concatenation with the file name.
                            if (!paths.EndsWith("\\"))
                            {
                                paths += '\\';
                            }
                            log.Debug("GetPhoneWriteFileDialog  -- paths" +  paths);

                            if (!Directory.Exists(paths))
                            {
                                Directory.CreateDirectory(paths);
                            }

                            // Resets the native receive counter so that the next file's ReceiveLen
                            // starts again from zero.
                            Slogan.CommManager.LoadDll.GetInstance().ResetReceiveLength();

                            // The file is revealed only for a default-folder download that is
                            // neither an open request nor a drag from the phone. An open request
                            // takes the ConstDefine.OpenFile branch instead.
                            if (!ConstDefine.OpenFile && OpenFile && !obj.IsDragFromPhone)
                            {
                                // The worker holds ConstDefine.ExplorerLock so that reveals from
                                // separate callbacks run one after another. Join blocks the UI
                                // thread until the reveal, including its one-second pause, has
                                // finished.
                                Thread th = new Thread(() =>
                                {
                                    lock (ConstDefine.ExplorerLock)
                                    {
                                        if (File.Exists(paths  + obj.FileData.Info))
                                        {
                                            //找到目录名称  文件夹名称=窗口名称
                                            string TableName = new DirectoryInfo(paths).Name;
                                            IntPtr handler = Slogan.View.FiletransDragPhoneWindow.FindWindow(null, TableName);
                                            //窗口不存在时打开资源管理器并选中文件
                                            if (handler == IntPtr.Zero)
                                            {
                                                Console.WriteLine("Show explorer");
                                                // The "/select," argument makes Explorer open the
                                                // folder with the received file highlighted. The
                                                // quotes keep paths that contain spaces intact.
                                                ExecCommand.RunTargetAppDebug("Explorer.exe", "/select,\"" + paths  + obj.FileData.Info + "\"", "", false);
                                                // Keeps the lock held for a second after starting
                                                // Explorer, so that the next reveal's FindWindow
                                                // runs only after that delay.
                                                Thread.Sleep(1000);
                                            }
                                            else
                                            {
                                                Slogan.View.FiletransDragPhoneWindow.SetForegroundWindow(handler);
                                            }
                                        }
                                    }
                                });
                                th.IsBackground = true;
                                th.Start();
                                th.Join();
                                OpenFile = false;
                            }
                            else if (ConstDefine.OpenFile)
                            {
                                log.Debug("ConstDefine.OpenFile");
                                System.Diagnostics.Process.Start(paths  + obj.FileData.Info);
                                FileOpenPcddJson ddj = new FileOpenPcddJson()
                                {
                                    cmd = FileTran.PLAY_FILE_ON_PC_DONE,
                                    fileServerIp = "192.168.137.1",
                                    fileServerPort = 8080,
                                    sessionCode = ConstDefine.SessionCode
                                };
                                CmdDevData cmdData1 = new CmdDevData()
                                {
                                    cmd_body = JsonHelper.SerializeObject(ddj),
                                    cmd_type = "file_open"
                                };
                                CmdDataJson cdj1 = new CmdDataJson
                                {
                                    msg_type = "cmd",
                                    msg_body = cmdData1,
                                    src_role = "pc",
                                    category = "synergy",
                                    timestamp = LANBETECMethod.GetTimeStamp()
                                };
                                string JsonData1 = JsonHelper.SerializeObject(cdj1);
                                Console.WriteLine(JsonData1);
                                Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(JsonData1, JsonData1.Length, 1);
                                ConstDefine.OpenFile = false;
                            }
                            log.Debug("OpenFile" + OpenFile.ToString() + "ConstDefine.OpenFile" + ConstDefine.OpenFile.ToString());
                            paths = null;
                        }

                        // The percentage is truncated, not rounded: 99.7 is shown as "99".
                        this.TopConInfo = ((int)this.FilestransInfo).ToString();
                        this.TopConInfoDes = String.Format(topInfoFormat, TopConInfo);
                        this.SendFilesInfo = GetText(FilePathDataLength);
                        // Feeds the cumulative byte count to ATimer_Tick, which turns it into a
                        // per-second speed.
                        this.LFilesSpeed = FilePathDataLength;

                        string list = obj.FileData.Info;
                        MidConInfoDes = string.Format(midInfoFormat, list);
                        MidConInfo = list;
                        log.Debug(string.Format("GetPhoneWriteFileDialog=>{0} {1} {2} {3} {4}", FilesInfo, TopConInfoDes, SendFilesInfo, LFilesSpeed, MidConInfoDes));
                        // After a finished file, the next tick measures speed from zero instead of
                        // the old total.
                        if (FilePathDataLength >= obj.FileData.Length)
                        {
                            beforeFilesSpeed = 0;
                        }
                    }
                    else if (obj.FileData?.Length == 0)
                    {//处理0长度文件
                        this.FilesInfo = GetText(obj.FileData.Length);
                        this.FilePathDataLength = obj.ReceiveLen;
                        this.FilestransInfo = 100;

                        //通知手机接收完毕： 完成
                        FileOpenPcJson fpj = new FileOpenPcJson()
                        {
                            cmd = FileTran.SEND_FILE_TO_PC_DONE,
                        };
                        CmdDevData cmdData = new CmdDevData()
                        {
                            cmd_body = JsonHelper.SerializeObject(fpj),
                            cmd_type = "file_transfer"
                        };
                        CmdDataJson cdj = new CmdDataJson
                        {
                            msg_type = "cmd",
                            msg_body = cmdData,
                            src_role = "pc",
                            category = "synergy",
                            timestamp = LANBETECMethod.GetTimeStamp()
                        };
                        string JsonData = JsonHelper.SerializeObject(cdj);
                        Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(JsonData, JsonData.Length, 1);

                        String paths = ConstDefine.Dirname;
                        if (paths == null)
                        {
                            paths = ConstDefine.GetUserDataPath();
                            OpenFile = true;
                        }
                        ConstDefine.Dirname = null;
                        if (!paths.EndsWith("\\"))
                        {
                            paths += '\\';
                        }
                        log.Debug("GetPhoneWriteFileDialog  -- paths" + paths);

                        if (!Directory.Exists(paths))
                        {
                            Directory.CreateDirectory(paths);
                        }


                        Slogan.CommManager.LoadDll.GetInstance().ResetReceiveLength();
                        if (!ConstDefine.OpenFile && OpenFile && !obj.IsDragFromPhone)
                        {
                            Thread th = new Thread(() => {
                                lock (ConstDefine.ExplorerLock)
                                {
                                    if (File.Exists(paths  + obj.FileData.Info))
                                    {
                                        //找到目录名称  文件夹名称=窗口名称
                                        string TableName = new DirectoryInfo(paths).Name;
                                        IntPtr handler = Slogan.View.FiletransDragPhoneWindow.FindWindow(null, TableName);
                                        //窗口不存在时打开资源管理器并选中文件
                                        if (handler == IntPtr.Zero)
                                        {
                                            Console.WriteLine("Show explorer");
                                            ExecCommand.RunTargetAppDebug("Explorer.exe", "/select,\"" + paths  + obj.FileData.Info + "\"", "", false);
                                            Thread.Sleep(1000);
                                        }
                                        else
                                        {
                                            Slogan.View.FiletransDragPhoneWindow.SetForegroundWindow(handler);
                                        }
                                    }
                                }
                            });
                            th.IsBackground = true;
                            th.Start();
                            th.Join();
                            OpenFile = false;
                        }
                        else if (ConstDefine.OpenFile)
                        {
                            log.Debug("ConstDefine.OpenFile");
                            System.Diagnostics.Process.Start(paths  + obj.FileData.Info);
                            FileOpenPcddJson ddj = new FileOpenPcddJson()
                            {
                                cmd = FileTran.PLAY_FILE_ON_PC_DONE,
                                fileServerIp = "192.168.137.1",
                                fileServerPort = 8080,
                                sessionCode = ConstDefine.PhoneSessionCode
                            };
                            CmdDevData cmdData1 = new CmdDevData()
                            {
                                cmd_body = JsonHelper.SerializeObject(ddj),
                                cmd_type = "file_open"
                            };
                            CmdDataJson cdj1 = new CmdDataJson
                            {
                                msg_type = "cmd",
                                msg_body = cmdData1,
                                src_role = "pc",
                                category = "synergy",
                                timestamp = LANBETECMethod.GetTimeStamp()
                            };
                            string JsonData1 = JsonHelper.SerializeObject(cdj1);
                            Console.WriteLine(JsonData1);
                            Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(JsonData1, JsonData1.Length, 1);
                            ConstDefine.OpenFile = false;
                        }
                        log.Debug("OpenFile" + OpenFile.ToString() + "ConstDefine.OpenFile" + ConstDefine.OpenFile.ToString());
                        paths = null;

                        this.TopConInfo = ((int)this.FilestransInfo).ToString();
                        this.TopConInfoDes = String.Format(topInfoFormat, TopConInfo);
                        this.SendFilesInfo = GetText(FilePathDataLength);
                        this.LFilesSpeed = FilePathDataLength;

                        string list = obj.FileData.Info;
                        MidConInfoDes = string.Format(midInfoFormat, list);
                        MidConInfo = list;

                        log.Debug(string.Format("GetPhoneWriteFileDialog=>{0} {1} {2} {3} {4}", FilesInfo, TopConInfoDes, SendFilesInfo, LFilesSpeed, MidConInfoDes));
                    }
                    else
                    {
                        // Null file data: shows the failure text and resets the native receive
                        // counter so that the next file starts counting from zero.
                        MidConInfoDes = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                        CanalInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                        Slogan.CommManager.LoadDll.GetInstance().ResetReceiveLength();
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("FiletransDialog" + ex.ToString());
                    // The counter is also reset when any step above throws, so a failed file does
                    // not shift the next one's progress.
                    Slogan.CommManager.LoadDll.GetInstance().ResetReceiveLength();
                }
            }));
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="FileData"></param>
        /// <param name="isPhonetoPC"></param>
        public void GetPhoneWriteFileDialog(FileData FileData, bool isPhonetoPC)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (FileData != null && FileData.Length != 0)
                    {//文件下载
                        this.FilesInfo = GetText(FileData.Length);
                        this.FilePathDataLength = this.FilePathDataLength + FileData.Buffer.Length;
                        //计算进度---下载

                        if (FilePathDataLength >= FileData.Length)
                        {
                            //通知手机接收完毕： 完成
                            FileOpenPcJson fpj = new FileOpenPcJson()
                            {
                                cmd = FileTran.SEND_FILE_TO_PC_DONE,
                                sessionCode = ConstDefine.SessionCode
                            };
                            CmdDevData cmdData = new CmdDevData()
                            {
                                cmd_body = JsonHelper.SerializeObject(fpj),
                                cmd_type = "file_transfer"
                            };
                            CmdDataJson cdj = new CmdDataJson
                            {
                                msg_type = "cmd",
                                msg_body = cmdData,
                                src_role = "pc",
                                category = "synergy",
                                timestamp = LANBETECMethod.GetTimeStamp()
                            };
                            string JsonData = JsonHelper.SerializeObject(cdj);
                            Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(JsonData, JsonData.Length, 1);
                        }

                        this.FilestransInfo = (double)this.FilePathDataLength / (double)FileData.Length * 100;

                        this.TopConInfo = ((int)this.FilestransInfo).ToString();
                        this.TopConInfoDes = String.Format(topInfoFormat, TopConInfo);
                        this.SendFilesInfo = GetText(FilePathDataLength);
                        this.LFilesSpeed = FilePathDataLength;

                        MidConInfoDes = string.Format(midInfoFormat, FileData.Info);
                        MidConInfo = FileData.Info;
                        log.Debug("GetPhoneWriteFileDialog" + FilesInfo + TopConInfo + TopConInfoDes + SendFilesInfo + LFilesSpeed + MidConInfoDes);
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
        /// Writes chunks received from the phone straight to disk. Each chunk names its file in
        /// info, gives the total length in length, and carries its bytes in buffer. Chunks for the
        /// open file are appended; a new name starts a new file. Unlike the download handler, this
        /// one does not clear ConstDefine.Dirname.
        /// </summary>
        private void GetFiletransDialog(GetFiletransMessage obj)
        {

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The named file is written only inside the receive folder.
                string receivePath = FiletransWindow.GetPathInFolder(ConstDefine.Dirname ?? ConstDefine.GetUserDataPath(), obj.FileDatar.info);
                // When GetPathInFolder returns null, the chunk is dropped and no stream is opened
                // or changed.
                if (receivePath == null)
                {
                    return;
                }
                if (FilePathData != null && fs != null && obj.FileDatar.length != 0)
                {
                    // Same file: append and update progress. TopConInfo uses the "00" format, so
                    // 7.4 shows as "07". FilesSpeed shows the chunk size as a rate, FilesInfo
                    // shows the bytes so far and SendFilesInfo shows the total.
                    if (FilePathData == obj.FileDatar.info)
                    {
                        fs.Write(obj.FileDatar.buffer, 0, obj.FileDatar.buffer.Length);
                        FilePathDataLength += obj.FileDatar.buffer.Length;

                        if (obj.FileDatar.length != 0)
                        {
                            //计算进度
                            FilestransInfo = (double)FilePathDataLength / obj.FileDatar.length * 100;
                            TopConInfo = FilestransInfo.ToString("00");
                            FilesInfo = GetText(FilePathDataLength);
                            FilesSpeed = GetText(obj.FileDatar.buffer.Length) + " /S";
                            SendFilesInfo = GetText(obj.FileDatar.length);
                        }
                    }
                    else
                    {
                        // A different name with a stream open: the new file is created or
                        // truncated at receivePath, and the count restarts at this first chunk.
                        fs = new FileStream(receivePath, FileMode.Create, FileAccess.Write);
                        FilePathData = obj.FileDatar.info;
                        fs.Write(obj.FileDatar.buffer, 0, obj.FileDatar.buffer.Length);
                        FilePathDataLength = obj.FileDatar.buffer.Length;
                    }
                }
                else
                {
                    // No stream open yet, or a zero total: a new file is started. For a
                    // zero-length file nothing is written and the count stays 0, so the check
                    // below closes it at once.
                    fs = new FileStream(receivePath, FileMode.Create, FileAccess.Write);
                    FilePathData = obj.FileDatar.info;
                    FilePathDataLength = 0;
                    if (obj.FileDatar.length != 0)
                    {
                        fs.Write(obj.FileDatar.buffer, 0, obj.FileDatar.buffer.Length);
                        FilePathDataLength = obj.FileDatar.buffer.Length;
                    }
                }
                // The stream closes only when the count exactly equals the total. Example: a
                // 1,000-byte file sent as 600 and 400 closes after the second chunk.
                if (obj.FileDatar.length == FilePathDataLength)
                {
                    fs.Close();
                }
            }));
        }

        /// <summary>
        /// Lazy shared window with double-checked locking on the volatile field. Being a WPF
        /// window, it belongs to the thread that first reads Instance, which must therefore be the
        /// UI thread. The setter assigns without taking the lock.
        /// </summary>
        public static FiletransDragPhoneWindow Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locke)
                    {
                        if (instance == null)
                        {
                            instance = new FiletransDragPhoneWindow();
                        }
                    }
                }
                return instance;
            }
            set
            {
                FiletransDragPhoneWindow.instance = value;
            }
        }

        #region Tick Event
        /// <summary>
        /// DispatcherTimer tick on the UI thread once per second. It closes the window when every
        /// dragged file is done or empty, and otherwise updates the speed text. If all three drag
        /// counters are zero, the check also passes, so the window closes on that tick.
        /// </summary>
        private void ATimer_Tick(object sender, EventArgs e)
        {
            Console.WriteLine("==========speed is :LFilesSpeed:" + LFilesSpeed + ";beforeFilesSpeed:" + beforeFilesSpeed);
            if ((ConstDefine.DragDoneNum + ConstDefine.DragZeroNum) == ConstDefine.DragTotalNum)
            {
                //结束
                log.Debug("All Done in view");
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Close();
                    instance = null;
                }));
            }
            // A count lower than at the last tick means a new file has started from zero, so the
            // baseline restarts.
            if (LFilesSpeed < beforeFilesSpeed)
            {
                beforeFilesSpeed = 0;
                totalTime = 1;
            }
            // Bytes added since the last tick, which is the rate per second. Example: 3,000,000
            // and then 4,048,576 gives 1,048,576 bytes, shown as "1.0 MB /S".
            long totalSpeed = LFilesSpeed - beforeFilesSpeed;
            if (totalSpeed > 0)
            {
                oldSpeed = totalSpeed;
                FilesSpeed = GetText(totalSpeed) + " /S";
            } else
            {
                if(beforeFilesSpeed == 0)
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
        /// Returns a value from maxSpeed/2 up to, but not including, maxSpeed, because Random.Next
        /// excludes its upper bound. A maxSpeed of 0 returns 0, and 1 returns 1 because half of it
        /// is 0. Values above int.MaxValue make Convert.ToInt32 throw, and then maxSpeed is
        /// returned unchanged.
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
                var random = new Random();
                return random.Next(Convert.ToInt32(minSpeed), Convert.ToInt32(maxSpeed));
            } catch
            {
                return maxSpeed;
            }
        }
        #endregion

        #region 消息处理
        /// <summary>
        /// Reply from the phone after a file announced by CreateFileInfo. Status 0 with a non-empty
        /// File means the phone is ready. The full local path, the length and the phone's Uri are
        /// then packed into a protobuf FileInfo and handed to the native WriteFileInfo, which sends
        /// the data. Any other reply is forwarded as a FileFailMessage on PhoneToekn, which
        /// FileFailDialog handles.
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
                        System.IO.FileInfo fInfos = FInfo;
                        FileInfo fCon = new FileInfo();
                        // The UTF-8 round trip keeps the text as it was. TrimEnd removes any
                        // trailing NUL characters before the path is packed.
                        fCon.Filepath = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetBytes(fInfos.FullName)).TrimEnd('\0');
                        fCon.Length = fInfos.Length;
                        fCon.Uri = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetBytes(obj.Fr.File)).TrimEnd('\0');
                        log.Debug(JsonHelper.SerializeObject(fCon));
                        // The buffer is sized exactly by CalculateSize, and the CodedOutputStream
                        // writes into it directly. Disposing the stream flushes the last bytes
                        // before the array is passed on.
                        byte[] data = new byte[fCon.CalculateSize()];
                        using (Google.Protobuf.CodedOutputStream output = new Google.Protobuf.CodedOutputStream(data))
                        {
                            fCon.WriteTo(output);
                        }
                        Slogan.CommManager.LoadDll.GetInstance().WriteFileInfo(data, data.Length, "");
                    }
                    else
                    {
                        Messenger.Default.Send(new FileFailMessage(), PhoneToekn);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                }
            }));
        }

        /// <summary>
        /// Upload progress reported by the native layer. Status 0 gives the bytes sent so far,
        /// shown against FInfo.Length; for example, 300 of 1,200 gives 25. Status 2 disconnects the
        /// native file channel and announces FInfo again through CreateFileInfo. Any other status,
        /// a null FInfo or a zero length shows the failure text.
        /// </summary>
        private void FiletransDialog(FiletransMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (obj.FileStatus.Status == 0 && FInfo != null && FInfo.Length != 0)
                    {//文件上传
                        this.FilesInfo = GetText(FInfo.Length);
                        this.FilestransInfo = (double)obj.FileStatus.Length / (double)FInfo.Length * 100;

                        this.TopConInfo = ((int)this.FilestransInfo).ToString();
                        this.TopConInfoDes = String.Format(topInfoFormat, TopConInfo);
                        this.SendFilesInfo = GetText(obj.FileStatus.Length);
                        this.LFilesSpeed = obj.FileStatus.Length;

                        MidConInfoDes = string.Format(midInfoFormat, FInfo.Name);
                        MidConInfo = FInfo.Name;
                    }
                    else if (obj.FileStatus.Status == 2)
                    {//下一个文件

                        Slogan.CommManager.LoadDll.CS_API_ICDF_File_DisConnect();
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
        /// Progress measured against FC, the file description set by ShowFileInfo.
        /// obj.FileData.Length is the running count that is shown, and BufferLength separately adds
        /// up the chunk sizes. Without FC, or with a zero length, the failure text is shown.
        /// </summary>
        private void FileTransferDialog(FileTransferMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (FC != null && FC.Length != 0)
                    {
                        this.FilesInfo = GetText(FC.Length);
                        this.FilestransInfo = (double)obj.FileData.Length / (double)FC.Length * 100d;
                        BufferLength = BufferLength + obj.FileData.Buffer.Length;
                        if (BufferLength == FC.Length)
                        {
                            BufferLength = 0;
                        }
                        this.TopConInfo = ((int)this.FilestransInfo).ToString();
                        this.TopConInfoDes = String.Format(topInfoFormat, TopConInfo);
                        this.SendFilesInfo = GetText(obj.FileData.Length);
                        this.LFilesSpeed = obj.FileData.Length;

                        MidConInfoDes = string.Format(midInfoFormat, FC.Uri);
                        MidConInfo = FC.Uri;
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
        /// Cancel reported by the lower layer. The bar turns grey and the failure text appears.
        /// CanalSend is collapsed and made visible again within the same dispatch, so it ends up
        /// visible. The native transfer in the IsPcSend direction is cancelled, and the file
        /// channel is always disconnected in the finally block.
        /// </summary>
        private void FileCancleDialog(FileCancleMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    CanalSend = Visibility.Collapsed;
                    ProValue.Foreground = new SolidColorBrush(Color.FromRgb(136, 136, 136));
                    MidConInfoDes = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                    CanalInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                    CanalSend = Visibility.Visible;
                    if (IsPcSend)
                    {
                        Slogan.CommManager.LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                    }
                    else
                    {
                        Slogan.CommManager.LoadDll.GetInstance().ICDF_ReadFile_Cancle();
                        // Receiving side only: the user-cancel flag is cleared on a background
                        // thread half a second after the read cancel.
                        Thread th = new Thread(() => {
                            Thread.Sleep(500);
                            ConstDefine.DragCancelByUser = false;
                        });

                        th.IsBackground = true;
                        th.Start();
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Slogan.CommManager.LoadDll.CS_API_ICDF_File_DisConnect();
                }
            }));
        }

        /// <summary>
        /// Failure handler that runs on the sender's thread. Outside a drag (ConstDefine.IsDrog
        /// false), a close is queued first. With actionType above 0, the window is hidden, a modal
        /// popup for copy, open or save is shown, NewFiletransFailMessage is sent and the window
        /// closes. A disconnect popup uses the CONTENT texts and the disconnect tag. A plain
        /// failure popup uses the COMMENT texts.
        /// </summary>
        private void FileFailDialog(FileFailMessage obj)
        {
            try
            {
                if(!ConstDefine.IsDrog)
                {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        //取消传输，直接关闭
                        try
                        {
                            this.Close();
                            instance = null;
                        }
                        catch(Exception)
                        {

                        }
                        
                    }));
                }
                // Set before either branch, so every failure counts as a user cancel for the drag
                // logic elsewhere.
                ConstDefine.DragCancelByUser = true;
                if (obj.IsDisconnect)
                {
                    if (actionType > 0)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Visibility = Visibility.Hidden;
                            switch (actionType)
                            {
                                case 1:
                                    //复制到手机
                                    string t1 = LANBETECMethod.GetLanguageText("COPY_FAILED_TITLE");
                                    string s1 = LANBETECMethod.GetLanguageText("COPY_FAILED_CONTENT");
                                    string b1 = LANBETECMethod.GetLanguageText("COPY_FAILED_BUT");
                                    PopUpWindow pop1 = new PopUpWindow(t1, s1, b1, null, Visibility.Collapsed, true);
                                    pop1.PopTag = ConstDefine.POP_WINDOW_TAG_DISCONNECT;
                                    pop1.Topmost = true;
                                    // ShowDialog blocks inside the dispatcher callback until the
                                    // popup is dismissed, so the fail message and the close below
                                    // wait for the user.
                                    pop1.ShowDialog();
                                    break;
                                case 2:
                                    //从手机打开
                                    string t2 = LANBETECMethod.GetLanguageText("OPEN_FAILED_TITLE");
                                    string s2 = LANBETECMethod.GetLanguageText("OPEN_FAILED_CONTENT");
                                    string b2 = LANBETECMethod.GetLanguageText("OPEN_FAILED_BUT");
                                    PopUpWindow pop2 = new PopUpWindow(t2, s2, b2, null, Visibility.Collapsed, true);
                                    pop2.PopTag = ConstDefine.POP_WINDOW_TAG_DISCONNECT;
                                    pop2.Topmost = true;
                                    pop2.ShowDialog();
                                    break;
                                case 3:
                                    //保存到手机
                                    string t3 = LANBETECMethod.GetLanguageText("SAVE_FAILED_TITLE");
                                    string s3 = LANBETECMethod.GetLanguageText("SAVE_FAILED_CONTENT");
                                    string b3 = LANBETECMethod.GetLanguageText("SAVE_FAILED_BUT");
                                    PopUpWindow pop3 = new PopUpWindow(t3, s3, b3, null, Visibility.Collapsed, true);
                                    pop3.PopTag = ConstDefine.POP_WINDOW_TAG_DISCONNECT;
                                    pop3.Topmost = true;
                                    pop3.ShowDialog();
                                    break;
                                default:
                                    break;
                            }
                            try
                            {
                                Messenger.Default.Send(new NewFiletransFailMessage());
                                this.Close();
                                instance = null;
                            }
                            catch { }
                        }));
                        return;
                    }
                }
                else
                {
                    if (actionType > 0)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Visibility = Visibility.Hidden;
                            switch (actionType)
                            {
                                case 1:
                                    //复制到手机
                                    string t1 = LANBETECMethod.GetLanguageText("COPY_FAILED_TITLE");
                                    string s1 = LANBETECMethod.GetLanguageText("COPY_FAILED_COMMENT");
                                    string b1 = LANBETECMethod.GetLanguageText("COPY_FAILED_BUT");
                                    PopUpWindow pop1 = new PopUpWindow(t1, s1, b1, null, Visibility.Collapsed, true);
                                    pop1.Topmost = true;
                                    pop1.ShowDialog();
                                    break;
                                case 2:
                                    //从手机打开
                                    string t2 = LANBETECMethod.GetLanguageText("OPEN_FAILED_TITLE");
                                    string s2 = LANBETECMethod.GetLanguageText("OPEN_FAILED_COMMENT");
                                    string b2 = LANBETECMethod.GetLanguageText("OPEN_FAILED_BUT");
                                    PopUpWindow pop2 = new PopUpWindow(t2, s2, b2, null, Visibility.Collapsed, true);
                                    pop2.Topmost = true;
                                    pop2.ShowDialog();
                                    break;
                                case 3:
                                    //保存到手机
                                    string t3 = LANBETECMethod.GetLanguageText("SAVE_FAILED_TITLE");
                                    string s3 = LANBETECMethod.GetLanguageText("SAVE_FAILED_COMMENT");
                                    string b3 = LANBETECMethod.GetLanguageText("SAVE_FAILED_BUT");
                                    PopUpWindow pop3 = new PopUpWindow(t3, s3, b3, null, Visibility.Collapsed, true);
                                    pop3.Topmost = true;
                                    pop3.ShowDialog();
                                    break;
                                default:
                                    break;
                            }
                            try
                            {
                                Messenger.Default.Send(new NewFiletransFailMessage());
                                this.Close();
                                instance = null;
                            }
                            catch { }
                        }));
                        return;
                    }
                }
                // With actionType 0 or below, the failure is reported and a FileTransferOk with a
                // Fail result is sent. The bar turns grey and the taskbar shows the error state,
                // and the window is not closed here unless the first block queued a close.
                DataReportHelper.ReportJ005();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Messenger.Default.Send<FileTransferOk>(new FileTransferOk() { fileResult = Slogan.Entity.Message.FileResult.Fail });

                    ProValue.Foreground = new SolidColorBrush(Color.FromRgb(136, 136, 136));
                    MidConInfoDes = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_FAIL");
                    CanalInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_KOWN");
                    try
                    {
                        taskBarItemInfo1.ProgressState = TaskbarItemProgressState.Error;
                    }
                    catch
                    {

                    }
                }));
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Advances the upload queue once the phone confirms a file. List.Remove matches the exact
        /// FileInfo object in fInfo, which came from the head of the queue. An empty queue closes
        /// the window, and otherwise the new head is sent. CreateFileInfo posts FileDoneMessage for
        /// empty files, so those go through here without any data being sent.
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
                        Close();
                        instance = null;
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
        /// Reverses Loaded: stops the delayed-show thread and removes every Messenger subscription.
        /// It also clears the drag flags and stops the speed timer. Any Abort exception, including
        /// one for a null showt when actionType is 0, is swallowed.
        /// </summary>
        private void FiletransWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            try { showt.Abort(); } catch { }
            Messenger.Default.Unregister(this);
            IsShow = false;
            ConstDefine.DragFileFromPhone = false;
            aTimer.Stop();
            RegedMessage = false;
            ConstDefine.DragFileProcessMessageReged = false;
        }
        Thread showt;
        /// <summary>
        /// Both branches end with the window hidden. With actionType above 0, a background thread
        /// makes it visible and puts it in the taskbar after two seconds, so a transfer that closes
        /// sooner never appears. With actionType 0, it gets full opacity and a taskbar entry now,
        /// and nothing in this handler makes it visible again.
        /// </summary>
        private void FiletransWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (actionType > 0)
            {
                showt = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(2000);
                        this.Dispatcher.BeginInvoke(new Action(() => {
                            try
                            {
                                this.Opacity = 1;
                                ShowInTaskbar = true;
                                this.Visibility = Visibility.Visible;
                            }
                            catch { }
                        }));
                    }
                    catch { }
                });
                showt.IsBackground = true;
                showt.Start();
            }
            else
            {
                this.Opacity = 1;
                ShowInTaskbar = true;
            }
            // Handlers are registered before InitView sets `instance`, and the one-second speed
            // timer starts last.
            InitMessage();
            InitView();
            //界面初始化后，方可显示遮罩
            Messenger.Default.Send(new ShowFileTransferMaskMessage { ShowMask = true });
            Messenger.Default.Send<AllDropStateMessageSameThread>(new AllDropStateMessageSameThread { AllDrop = false });
            ConstDefine.IsFocusedWindow = true;
            IsShow = true;
            ConstDefine.DragFileFromPhone = true;
            aTimer = new DispatcherTimer();
            aTimer.Interval = new TimeSpan(0, 0, 1);
            aTimer.Tick += ATimer_Tick;
            aTimer.Start();
            this.Visibility = Visibility.Hidden;
        }
        #endregion End of 消息处理

        #region Function   
        /// <summary>
        /// Announces FInfo to the phone on the UI thread. For a non-empty file, the display is
        /// reset to 0 percent with the file's name. A protobuf FileInfo with only the file name (no
        /// folder) and the length is then handed to the native CreateFileInfo. The phone's answer
        /// arrives as a FileCreateMessage. A null FInfo throws and is only logged.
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
                        // 0 divided by a non-zero length is always 0, so this sets the bar to 0.
                        FilestransInfo = 0d / FInfo.Length * 100;
                        TopConInfo = ((int)FilestransInfo).ToString();
                        TopConInfoDes = String.Format(topInfoFormat, TopConInfo);
                        SendFilesInfo = GetText(0);
                        LFilesSpeed = 0;
                        beforeFilesSpeed = 0;
                        MidConInfoDes = String.Format(midInfoFormat, FInfo.Name);
                        MidConInfo = FInfo.Name;
                        System.IO.FileInfo fInfos = FInfo;
                        FileInfo fCon = new FileInfo();
                        fCon.Filepath = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetBytes(fInfos.Name)).TrimEnd('\0');
                        fCon.Length = fInfos.Length;
                        log.Debug(JsonHelper.SerializeObject(fCon));
                        byte[] data = new byte[fCon.CalculateSize()];
                        using (Google.Protobuf.CodedOutputStream output = new Google.Protobuf.CodedOutputStream(data))
                        {
                            fCon.WriteTo(output);
                        }
                        Slogan.CommManager.LoadDll.GetInstance().CreateFileInfo(data, data.Length);
                        log.Debug("创建文件：" + DateTime.Now.ToString("yyyyMMddHHmmss"));
                    }
                    else
                    {
                        // An empty file is announced with length 0 and completed at once. The
                        // FileDoneMessage posted here makes FileDoneDialog move to the next queued
                        // file without any data transfer.
                        FileInfo fCon = new FileInfo();
                        fCon.Filepath = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetBytes(FInfo.Name)).TrimEnd('\0');
                        fCon.Length = 0;
                        log.Debug(JsonHelper.SerializeObject(fCon));
                        byte[] data = new byte[fCon.CalculateSize()];
                        using (Google.Protobuf.CodedOutputStream output = new Google.Protobuf.CodedOutputStream(data))
                        {
                            fCon.WriteTo(output);
                        }
                        Slogan.CommManager.LoadDll.GetInstance().CreateFileInfo(data, data.Length);
                        Messenger.Default.Send(new FileDoneMessage(), PhoneToekn);
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("创建文件失败：" + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// Prepares the display for a transfer described by a protobuf FileInfo. It stores the
        /// description in FC for FileTransferDialog and resets the progress and sent size. It shows
        /// `data` as the file name.
        /// </summary>
        public void ShowFileInfo(FileInfo fi, string data)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                FC = fi;
                long l = fi.Length;
                FilesInfo = GetText(l);
                FilestransInfo = 0d / l * 100;
                TopConInfo = ((int)FilestransInfo).ToString();
                TopConInfoDes = String.Format(topInfoFormat, TopConInfo);
                SendFilesInfo = GetText(0);
                LFilesSpeed = 0;
                MidConInfoDes = String.Format(midInfoFormat, data);
                MidConInfo = data;
            }));
        }

        /// <summary>
        /// Connection loss: hides the cancel area, greys the bar and shows the stopped texts. The
        /// window stays open.
        /// </summary>
        public void FileTranDisConDialog(FileTranDisMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                CanalSend = Visibility.Collapsed;
                ProValue.Foreground = new SolidColorBrush(Color.FromRgb(136, 136, 136));
                TopConInfoDes = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_STOP");
                MidConInfoDes = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_STOPINFO");
            }));
        }
        #endregion

        #region 基础信息设置
        /// <summary>
        /// Loads the theme icons and resets all texts to 0 percent with an empty name. The send
        /// title is used unless BuildUI already set one. It registers this window as the shared
        /// instance. The cancel handler is added with handledEventsToo set to true, so it still
        /// runs when the button has already marked the mouse-up event as handled.
        /// </summary>
        public void InitView()
        {
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close.png"));
            ImMin.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/FiletransMin.png"));

            ImColseS.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close.png"));
            ImMinS.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/FiletransMin.png"));

            ImFiles.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/FiletransSendToPc.png"));
            //初始化UI
            TopConInfo = "0";
            SendFilesInfo = GetText(0);
            TopConInfoDes = string.Format(LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_TOP"), TopConInfo);
            MidConInfoDes = string.Format(LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_MID"), "");
            CanalInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_CANAL");
            if (TitleInfo == null)
            {
                TitleInfo = LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_SEND");
            }
            instance = this;

            Canal.AddHandler(Button.MouseLeftButtonUpEvent, new RoutedEventHandler(Canal_MouseLeftButtonUp), true);
        }
        #endregion

        /// <summary>
        /// Records the press through SetDownEventTag. The close handlers act only when IsDownKey
        /// reports it, and leaving the close area clears it through ImColseGrid_MouseLeave.
        /// </summary>
        private void ImColse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }

        /// <summary>
        /// Close from the title area after a recorded press: the drag is flagged as cancelled by
        /// the user and the transfer is cancelled in the IsPcSend direction. The phone also gets a
        /// cancel command when sending, and the window closes. It runs through the dispatcher,
        /// after the current input handling.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender))
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ConstDefine.DragCancelByUser = true;
                    ConstDefine.IsDrogTransfing = false;
                    try
                    {
                        if (IsPcSend)
                        {
                            Slogan.CommManager.LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                            FileOpenPcJson fpj = new FileOpenPcJson() { cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE, sessionCode = ConstDefine.SessionCode };
                            CmdDevData cmdData = new CmdDevData() { cmd_body = JsonHelper.SerializeObject(fpj), cmd_type = "file_transfer" };
                            CmdDataJson cdj = new CmdDataJson { msg_type = "cmd", msg_body = cmdData, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                            string JsonData = JsonHelper.SerializeObject(cdj);
                            log.Debug(JsonData);
                            Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(JsonData, JsonData.Length, 1);
                        }
                        else
                        {
                            Slogan.CommManager.LoadDll.GetInstance().ICDF_ReadFile_Cancle();
                        }
                        this.Close();
                        instance = null;
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString());
                    }
                }));
            }
        }
        private void ImMin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void ImFiles_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Formats a byte count, mixing 1000-based cutoffs with 1024-based units. Examples: 999
        /// gives "999 B", 1000 gives "1 KB", 5,000,000 gives "4.8 MB", and 2,147,483,648 gives
        /// "2.00 GB". The (long) casts keep the larger cutoffs from overflowing int.
        /// </summary>
        private string GetText(long size)
        {
            if (size < 1000) return string.Format("{0} B", size.ToString("0"));
            else if (size < 1024 * 1000) return string.Format("{0} KB", (size / 1024f).ToString("0"));
            else if (size < 1024 * 1024 * 100) return string.Format("{0} MB", (size / (1024f * 1024f)).ToString("0.0"));
            else if (size < 1024 * 1024 * 1000) return string.Format("{0} MB", (size / (1024f * 1024f)).ToString("0"));
            else if (size < (long)1024 * 1024 * 1024 * 10) return string.Format("{0} GB", (size / (1024f * 1024f * 1024f)).ToString("0.00"));
            else if (size < (long)1024 * 1024 * 1024 * 100) return string.Format("{0} GB", (size / (1024f * 1024f * 1024f)).ToString("0.0"));
            else if (size < (long)1024 * 1024 * 1024 * 1000) return string.Format("{0} GB", (size / (1024f * 1024f * 1024f)).ToString("0"));
            else return string.Format("{0} TB", (size / (1024f * 1024f * 1024f)).ToString("0.00"));
        }

        /// <summary>
        /// Cancel button. It disables and greys the bar and flags the drag as cancelled by the
        /// user. It stops the native transfer in the IsPcSend direction, telling the phone when
        /// sending. It then zeroes the shared drag counters and closes the window.
        /// </summary>
        private void Canal_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            try
            {
                CanalSend = Visibility.Collapsed;
                ProValue.IsEnabled = false;
                ProValue.Foreground = new SolidColorBrush(Color.FromRgb(136, 136, 136));
                ConstDefine.DragCancelByUser = true;
                ConstDefine.IsDrogTransfing = false;
                if (IsPcSend)
                {
                    Slogan.CommManager.LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                    FileOpenPcJson fpj = new FileOpenPcJson() { cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE, sessionCode = ConstDefine.SessionCode };
                    CmdDevData cmdData = new CmdDevData() { cmd_body = JsonHelper.SerializeObject(fpj), cmd_type = "file_transfer" };
                    CmdDataJson cdj = new CmdDataJson { msg_type = "cmd", msg_body = cmdData, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                    string JsonData = JsonHelper.SerializeObject(cdj);
                    log.Debug(JsonData);
                    Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(JsonData, JsonData.Length, 1);
                }
                else
                {
                    Slogan.CommManager.LoadDll.GetInstance().ICDF_ReadFile_Cancle();
                }
                ConstDefine.DragTotalNum = 0;
                ConstDefine.DragDoneNum = 0;
                ConstDefine.DragZeroNum = 0;
                this.Close();
                instance = null;
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Direction of the current transfer: true when the PC sends to the phone. It decides
        /// whether cancels go to the write or the read side, and how ProValue_ValueChanged moves on
        /// after a full bar.
        /// </summary>
        public bool IsPcSend = false;
        /// <summary>
        /// Copied from each GetPhoneWriteFileMessage before its UI work is queued.
        /// </summary>
        public bool IsPcDrag = false;

        /// <summary>
        /// Runs when the progress bar reaches 100 or more. It reports completion and sets
        /// FilestransInfo back to 0, which fires this handler again with 0 and does nothing. When
        /// sending with an empty queue, a done command without a timestamp is sent and the window
        /// closes. With files left, the current file is removed and the next one is sent. When
        /// receiving, the window closes only once the queue is empty.
        /// </summary>
        private void ProValue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue == 100 || e.NewValue > 100)
            {
                DataReportHelper.ReportJ004();
                FilestransInfo = 0;
                beforeFilesSpeed = 0;
                if (IsPcSend)
                {
                    if (LfileInfos.Count < 1)
                    {
                        FileOpenPcJson fpj = new FileOpenPcJson()
                        {
                            cmd = FileTran.SEND_FILE_TO_PC_DONE,
                            sessionCode = ConstDefine.SessionCode
                        };
                        CmdDevData cmdData = new CmdDevData()
                        {
                            cmd_body = JsonHelper.SerializeObject(fpj),
                            cmd_type = "file_transfer"
                        };
                        CmdDataJson cdj = new CmdDataJson
                        {
                            msg_type = "cmd",
                            msg_body = cmdData,
                            src_role = "pc",
                            category = "synergy",
                        };
                        string JsonData = JsonHelper.SerializeObject(cdj);
                        Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(JsonData, JsonData.Length, 1);
                        //取消遮罩
                        this.Close();
                        instance = null;
                    }
                    else
                    {
                        LfileInfos.Remove(fInfo);
                        if (LfileInfos.Count < 1)
                        {
                            this.Close();
                            instance = null;
                        }
                        else
                        {
                            WebSocketSendMessageSEND_FILE_TO_PHONE(LfileInfos.FirstOrDefault());
                        }
                    }
                }
                else
                {
                    if (LfileInfos.Count < 1)
                    {
                        this.Close();
                        instance = null;
                    }
                }
            }
        }

        /// <summary>
        /// 插入窗口可以拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // Only a press within the top 36 pixels drags the window, and only while the left
            // button is held.
            int titleHeight = 36;
            if (e.GetPosition(this).Y > titleHeight) return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        #region 窗口按钮
        //最小化   
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover handlers below swap the minimize and close icons between their normal and
            // "on" images for the current theme, for both layouts.
            ImMin.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/FiletransMinOn.png"));
        }
        //最小化移开
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            ImMin.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/FiletransMin.png"));
        }
        //关闭   
        private void ImColseGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close_on.png"));
        }

        //关闭移开
        private void ImColseGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close.png"));
            // Leaving the close icon also clears the recorded press, so a release outside it does
            // not close the window.
            SetDownEventTag(sender, false);
        }

        //最小化   
        private void Grid2_MouseEnter(object sender, MouseEventArgs e)
        {
            ImMinS.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/FiletransMinOn.png"));
        }
        //最小化移开
        private void Grid2_MouseLeave(object sender, MouseEventArgs e)
        {
            ImMinS.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/FiletransMin.png"));
        }
        //关闭   
        private void Grid2_MouseEnter_1(object sender, MouseEventArgs e)
        {
            ImColseS.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close_on.png"));
        }
        //关闭移开
        private void Grid2_MouseLeave_1(object sender, MouseEventArgs e)
        {
            ImColseS.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close.png"));
        }

        /// <summary>
        /// Close icon release after a recorded press. It does the same as Grid_MouseLeftButtonUp,
        /// and in addition, when receiving while the user is logged in, reports
        /// SEND_FILE_TO_PC_CANCLE through Notify_MaterialFlowState.
        /// </summary>
        private void ImColse_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender))
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ConstDefine.DragCancelByUser = true;
                    ConstDefine.IsDrogTransfing = false;
                    try
                    {
                        if (IsPcSend)
                        {
                            Slogan.CommManager.LoadDll.GetInstance().ICDF_WriteFile_Cancle();
                            FileOpenPcJson fpj = new FileOpenPcJson() { cmd = FileTran.SEND_FILE_TO_PHONE_CANCLE, sessionCode = ConstDefine.SessionCode };
                            CmdDevData cmdData = new CmdDevData() { cmd_body = JsonHelper.SerializeObject(fpj), cmd_type = "file_transfer" };
                            CmdDataJson cdj = new CmdDataJson { msg_type = "cmd", msg_body = cmdData, src_role = "pc", category = "synergy", timestamp = LANBETECMethod.GetTimeStamp() };
                            string JsonData = JsonHelper.SerializeObject(cdj);
                            log.Debug(JsonData);
                            Slogan.CommManager.LoadDll.GetInstance().WebSocketSendMessage(JsonData, JsonData.Length, 1);
                        }
                        else
                        {
                            Slogan.CommManager.LoadDll.GetInstance().ICDF_ReadFile_Cancle();
                            if (ConstDefine.IsUserLogin)
                            {
                                //File发送状态通知, 发送取消到服务端
                                Slogan.CommManager.LoadDll.GetInstance().Notify_MaterialFlowState(FileTran.SEND_FILE_TO_PC_CANCLE.ToString());
                            }
                        }
                        this.Close();
                        instance = null;
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString());
                    }
                }));
            }
        }
      
        #endregion

    }

}
