/*
 * Shows a short-lived notice for a new picture or video on the phone, with a local thumbnail, and
 * lets the user drag the file out, open it, save it or copy it to the clipboard. NewFileAct builds
 * the window on the UI dispatcher. The Loaded handler checks whether the notice may show, loads
 * the thumbnail and starts a loop that closes the notice after idle periods. Each action records
 * its choice in actionType and downloads the phone file on a worker thread, through DoSaveAct or
 * DoSaveDFMAct depending on ConstDefine.IsSupportDFM. Progress, cancel state and file counters
 * live in static ConstDefine fields shared with the progress window, so every transfer path sets
 * them at its start and clears them at its end. DownloadingData refuses a new action in this
 * window once a transfer has begun.
 */
using GalaSoft.MvvmLight.Messaging;
using Google.Protobuf;
using log4net;
using Slogan.CommManager;
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Model;
using Slogan.Model.JsonMedol;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Win32ControlInWpfWindow;
using Commonlib;
using SetUp.Windows;

namespace Slogan.View.PopWindows
{
    [SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class NewFileWindow : BaseWindow
    {
        /// <summary>
        /// Win32 style accessors. The Loaded handler uses them as a pair on the window's own
        /// handle: it reads a style value and writes it back with one extra bit ORed in.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SetWindowLong")]
        public static extern void SetWindowLong(IntPtr handle, int oldStyle, uint newStyle);

        [DllImport("User32.dll", EntryPoint = "GetWindowLong")]
        public static extern uint GetWindowLong(IntPtr handle, int oldStyle);

        /// <summary>
        /// Describes the phone-side file: type, filename, fileuri and filesize. It must be set
        /// before the window loads, because Loaded, InitVew and every action read it without a null
        /// check. Type "0" counts as a picture and any other value as a video for labels and
        /// reports.
        /// </summary>
        public Model.JsonMedol.NewFileBody NewFileData { get; set; }

        private ILog log = LogManager.GetLogger(typeof(NewFileWindow));
        private string save;

        /// <summary>
        /// Bound text of the save button. Setting it raises a change notification so the binding
        /// picks up the localized text that Loaded assigns.
        /// </summary>
        public string Save
        {
            get { return save; }
            set { save = value; NotifyPropertyChanged("Save"); }
        }


        private string copy;

        /// <summary>
        /// Bound text of the copy button. BtnCopy_Click replaces it with the "already copied" text
        /// when the button is pressed.
        /// </summary>
        public string Copy
        {
            get { return copy; }
            set { copy = value; NotifyPropertyChanged("Copy"); }
        }

        /// <summary>
        /// Used to find helper windows by exact title, bring one to the front, and pass
        /// XML-serialized MessageArgs to them as WM_COPYDATA.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern int SetForegroundWindow(IntPtr handler);
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpWindowClass,string lpWindowName);
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern bool SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);
        /// <summary>
        /// Gives the pointer position in screen pixels. MouseOnWindow maps it into this window's
        /// coordinates.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        public static extern bool GetCursorPos(out System.Drawing.Point lpPoint);

        /// <summary>
        /// Action the user picked: 0 for drag or none, 1 copy, 2 open, 3 save. Window_Closed
        /// reports only while it is still 0. The disconnect handler uses it to pick which failure
        /// dialog to show.
        /// </summary>
        private int actionType = 0;
        /// <summary>
        /// True while the pointer is over the notice. The auto-close loop in Loaded skips closing
        /// while it is set.
        /// </summary>
        public bool isFouse = false;
        /// <summary>
        /// Set for the whole DoDragDrop call in _timer_Tick so the auto-close loop does not close
        /// the window mid-drag.
        /// </summary>
        bool StopClose = false;
        /// <summary>
        /// Set while DoSaveAct or DoSaveDFMAct runs. OpenFile, the save and copy handlers and
        /// _timer_Tick return at once while it is true, so a second action is refused once a
        /// transfer has begun.
        /// </summary>
        bool DownloadingData = false;
        /// <summary>
        /// Set when the left button goes down on the thumbnail. The mouse-up handler ignores a
        /// release unless this was set first.
        /// </summary>
        bool IsClick = false;
        /// <summary>
        /// Updated by Lv_GiveFeedback. It is true while the current drop target reports no allowed
        /// effect. A button release while it is true cancels the drag.
        /// </summary>
        bool DropDeined = false;
        /// <summary>
        /// Thumbnail-relative point of the mouse-down. It is compared with the mouse-up point to
        /// tell a click from a small drag.
        /// </summary>
        private Point downP;


        /// <summary>
        /// ThisLevel is assigned before the first CanbeShowThisNotify call. When the notice may
        /// show, it first asks the current default new-file notice to close and announces itself to
        /// other notices; only then are the handlers hooked. Both Window_Closed and
        /// NotifyWindow_Closed run when the window closes.
        /// </summary>
        public NewFileWindow()
        {
            InitializeComponent();
            ThisLevel = NotifyLevel.NEWFILE;
            if (this.CanbeShowThisNotify())
            {
                // CloseDefaultNewFileMessage reaches CloseDefaultMessage in already open notices.
                // NewNotifyWillShowMessage reaches any notice registered in its Loaded handler.
                Messenger.Default.Send(new CloseDefaultNewFileMessage());
                Messenger.Default.Send(new NewNotifyWillShowMessage());
            }
            this.Loaded += new RoutedEventHandler(NewFileWindow_Loaded);
            this.Unloaded += NewFileWindow_Unloaded;
            Closed += Window_Closed;
            this.Closed += NotifyWindow_Closed;
        }

        /// <summary>
        /// A new picture or video on the phone (LoadDll.DealNewFileCmd): shows its notice with the
        /// thumbnail. Registered by the home window for the whole session.
        /// </summary>
        public static void NewFileAct(NewFileMessage obj)
        {
            // Window creation is posted to the application dispatcher so the caller need not be on
            // the UI thread. Both properties are assigned before Show because the Loaded handler
            // reads them.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    NewFileWindow newFileWindow = new NewFileWindow();
                    newFileWindow.NewFileData = obj.NewFileData;
                    newFileWindow.ImFilePath = obj.Filepath;
                    newFileWindow.Show();
                }
                catch (Exception ex)
                {
                    // A failure while building or showing is only logged; no notice appears for
                    // that file.
                    LogManager.GetLogger(typeof(NewFileWindow)).Error("NewFileAct" + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// Local path of the thumbnail image. Loaded opens it for the preview, and ShowDragPic
        /// hands it to the drag-image helper.
        /// </summary>
        private string imFilePath;
        public string ImFilePath
        {
            get => imFilePath; set
            {
                imFilePath = value;
            }
        }



        /// <summary>
        /// Removes every Messenger registration of this window, including the
        /// NewNotifyWillShowMessage handler added in Loaded.
        /// </summary>
        private void NewFileWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Reports S015 with 0 only when no copy, open or save was chosen; those handlers report
        /// their own code when clicked. Errors from reporting are swallowed so closing always
        /// completes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                if (this.actionType == 0)
                {
                    DataReportHelper.ReportS015(0);
                }
            }
            catch (Exception t)
            {

            }

        }
        /// <summary>
        /// Brings to the foreground the top-level window titled "dragmask_" followed by the
        /// localized HOME_TOOLTIP_TITILT text. FindWindow needs an exact title match, so both sides
        /// must build the title from the same text.
        /// </summary>
        protected void SetformDragMask()
        {
            var handler = FindWindow(null, "dragmask_" + LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT"));

            var currentFocus = true;

            SetForegroundWindow(handler);
        }
        /// <summary>
        /// Fills the bound title and click texts from the language table. The file label uses the
        /// picture text for type "0" and the video text otherwise. Any exception is swallowed and
        /// leaves the labels unchanged.
        /// </summary>
        private void InitVew()
        {
            try
            {
                this.fileResultName = LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT");
                if (NewFileData.type == "0")
                {
                    this.FileName.Text = LANBETECMethod.GetLanguageText("NET_FILE_PIC");
                }
                else
                {
                    this.FileName.Text = LANBETECMethod.GetLanguageText("NET_FILE_VIDEO");
                }
                this.clickFileName = LANBETECMethod.GetLanguageText("NEWSTRING_0020");

            }
            catch
            {

            }
        }

        /// <summary>
        /// Reacts to a lost connection during a transfer. It clears the transfer window's data,
        /// then shows a modal, topmost failure dialog chosen by actionType: 1 copy, 2 open, 3 save.
        /// For 0, no dialog appears. The work is posted to this window's dispatcher.
        /// </summary>
        private void DisconnectFaileMessage(DisConnectFileMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Clearing is attempted first. A failure there is ignored so the dialog still
                    // shows.
                    FiletransDragPhoneWindow.instance.ClearDtata();
                }
                catch { }


                switch (this.actionType)
                {
                    case 1:
                        string text = LANBETECMethod.GetLanguageText("COPY_FAILED_TITLE");
                        string text2 = LANBETECMethod.GetLanguageText("COPY_FAILED_CONTENT");
                        string text3 = LANBETECMethod.GetLanguageText("COPY_FAILED_BUT");
                        // ShowDialog blocks inside this dispatcher callback until the user
                        // dismisses the dialog.
                        SetUp.Windows.PopUpWindow popUpWindow = new SetUp.Windows.PopUpWindow(text, text2, text3, null, Visibility.Collapsed, true);
                        popUpWindow.Topmost = true;

                        popUpWindow.ShowDialog();
                        break;
                    case 2:
                        string text4 = LANBETECMethod.GetLanguageText("OPEN_FAILED_TITLE");
                        string text5 = LANBETECMethod.GetLanguageText("OPEN_FAILED_CONTENT");
                        string text6 = LANBETECMethod.GetLanguageText("OPEN_FAILED_BUT");
                        SetUp.Windows.PopUpWindow popUpWindow2 = new SetUp.Windows.PopUpWindow(text4, text5, text6, null, Visibility.Collapsed, true);
                        popUpWindow2.Topmost = true;
                        popUpWindow2.ShowDialog();
                        break;
                    case 3:
                        string text7 = LANBETECMethod.GetLanguageText("SAVE_FAILED_TITLE");
                        string text8 = LANBETECMethod.GetLanguageText("SAVE_FAILED_CONTENT");
                        string text9 = LANBETECMethod.GetLanguageText("SAVE_FAILED_BUT");
                        SetUp.Windows.PopUpWindow popUpWindow3 = new SetUp.Windows.PopUpWindow(text7, text8, text9, null, Visibility.Collapsed, true);
                        popUpWindow3.Topmost = true;
                        popUpWindow3.ShowDialog();
                        break;
                }
            }));

        }

        /// <summary>
        /// Closes this notice through NoticeManager when another new-file notice is about to
        /// replace it. self is set only after Loaded passed its show check, so a notice that never
        /// showed is left alone.
        /// </summary>
        private void CloseDefaultMessage(CloseDefaultNewFileMessage obj)
        {
            if (this.self != null)
            {
                NoticeManager.Instance.DirectCloseNotice(this, () =>
                {
                    this.self.Close();
                });
            }
        }

        /// <summary>
        /// Runs a second show check and closes at once with CloseDirect set if the notice may not
        /// show now. Otherwise it reports the display, records itself as the current level and
        /// ticker, fills texts and the thumbnail, shows itself through NoticeManager and starts the
        /// auto-close loop.
        /// </summary>
        private void NewFileWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.CanbeShowThisNotify())
            {
                CloseDirect = true;
                this.Close(); return;
            }

            // M001 gets "1" for a picture (type "0") and "2" for anything else. Every later report
            // call maps type the same way.
            DataReportHelper.ReportM001(this.NewFileData.type == "0" ? "1" : "2");

            Messenger.Default.Register<NewNotifyWillShowMessage>(this, WillShowNewMessageAct);
            // CurrentLevel and NotifyTicker are process-wide, so each newer notice overwrites
            // them. CurrentTicker keeps this window's own copy of the stamp.
            ConstDefine.CurrentLevel = ThisLevel;
            CurrentTicker = DateTime.Now.Ticks;
            ConstDefine.NotifyTicker = CurrentTicker;

            this.InitVew();


            IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // Reads the window's extended style value and writes it back with bit 0x80 added,
            // keeping all other bits. The handle only exists once the window is loaded, which is
            // why this runs here.
            SetWindowLong(handle, -20, GetWindowLong(handle, -20) | 0x00000080);

            try
            {
                // self doubles as a "set up" marker. CloseDefaultMessage, the auto-close loop and
                // grid_MouseLeftButtonUp close the window through it.
                this.self = this;
                try
                {
                    BitmapImage myBitmapImage1 = new BitmapImage();
                    // FileShare.ReadWrite lets the image be read while another handle still has it
                    // open for writing. OnLoad caching decodes the whole image during EndInit, so
                    // the stream can be disposed right after. Freeze makes the bitmap usable from
                    // any thread.
                    using (FileStream fs = new FileStream(this.ImFilePath, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        myBitmapImage1.BeginInit();
                        myBitmapImage1.CacheOption = BitmapCacheOption.OnLoad;
                        myBitmapImage1.StreamSource = fs;
                        myBitmapImage1.EndInit();
                        myBitmapImage1.Freeze();

                    }
                    // UniformToFill scales to cover the area and crops the overflow. For example,
                    // a 400x300 image in a 100x100 area scales to about 133x100 and is trimmed at
                    // the sides. If the file cannot be read, the thumbnail stays empty and the
                    // notice still shows.
                    ImFile.Background = new ImageBrush(myBitmapImage1) { Stretch = Stretch.UniformToFill };
                }
                catch (Exception ec)
                {

                }

                this.Copy = LANBETECMethod.GetLanguageText("NEW_FILE_BU_ONE");
                this.Save = LANBETECMethod.GetLanguageText("NEW_FILE_BU_TWO");

                // The video badge is hidden for type "0" and shown for "1". Any other value keeps
                // its XAML visibility.
                if (NewFileData.type == "0")
                {
                    VideoShow.Visibility = Visibility.Collapsed;
                }
                else if (NewFileData.type == "1")
                {
                    VideoShow.Visibility = Visibility.Visible;
                }
                if (this.self != null)
                {
                    this.self.UpdateLayout();
                }
                // The primary screen size in device-independent units goes into static fields, so
                // every new notice overwrites the values for all instances.
                defaultright = System.Windows.SystemParameters.PrimaryScreenWidth; ;
                defaultbottom = System.Windows.SystemParameters.PrimaryScreenHeight;
                NoticeManager.Instance.DirectShowNotice(this, null);
                // showPop is captured by the polling task and cleared by the Closed handler, which
                // ends the loop once the window is gone.
                bool showPop = true;
                this.Closed += (s, args) => showPop = false;
                // Auto-close loop on a pool thread. Every 5 s it closes the notice unless a drag
                // is running (StopClose) or the pointer is over it (isFouse). Because it only
                // checks at 5 s steps, a notice shown at 0 s whose pointer leaves at 7 s closes at
                // the 10 s check. After it closes once, showPop is false and the loop ends.
                Task.Run(() =>
                {
                    while (showPop)
                    {
                        Thread.Sleep(5000);
                        if (!StopClose)
                        {
                            if (!isFouse)
                            {
                                NoticeManager.Instance.DirectCloseNotice(this, () =>
                                {
                                    this.self.Close();
                                });
                                showPop = false;
                            }
                        }

                    }
                });

            }
            catch (Exception ec)
            {

            }
        }

        /// <summary>
        /// When the base class's story-end handler runs, the window just closes. Exceptions are
        /// swallowed.
        /// </summary>
        protected override void NotifyStoryEnd(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Moving over the grid marks the notice as hovered so the auto-close loop holds off.
        /// WinMouse_leave or BaseWindow_MouseLeave clears the flag again.
        /// </summary>
        private void grid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                this.isFouse = true;
            }
            catch (Exception ex)
            {

            }

        }
        private string _fileResultName;

        /// <summary>
        /// Bound title text, set by InitVew from HOME_TOOLTIP_TITILT.
        /// </summary>
        public string fileResultName
        {
            get { return this._fileResultName; }
            set { this._fileResultName = value; NotifyPropertyChanged("fileResultName"); }
        }

        private string _clickFileName;

        /// <summary>
        /// Bound text for the click hint, set by InitVew from NEWSTRING_0020.
        /// </summary>
        public string clickFileName
        {
            get { return this._clickFileName; }
            set { this._clickFileName = value; NotifyPropertyChanged("clickFileName"); }
        }


        /// <summary>
        /// Passes name, size and uri from NewFileData to whoever receives CopyFileFromPhoneMessage.
        /// This window does not track the outcome.
        /// </summary>
        void DoCopyAct()
        {
            Messenger.Default.Send(new CopyFileFromPhoneMessage() { filename = this.NewFileData.filename, filesize = this.NewFileData.filesize, fileuri = this.NewFileData.fileuri });
        }
        /// <summary>
        /// Blocking download into savePath, used when shared-file mode is off. A file already at
        /// savePath with exactly filesize bytes counts as done. Otherwise it bumps the shared
        /// counters, opens the progress window, sends a protobuf request to the native reader and
        /// waits. On return, a short or cancelled file is deleted and DragCancelByUser is left
        /// true, which callers treat as failure. Callers run it on worker threads.
        /// </summary>
        void DoSaveAct(string filename, string fileuri, long filesize, string savePath, bool isCopye, int type)
        {

            DownloadingData = true;

            // For example, an existing 2,048,000-byte file with filesize 2,048,000 returns here
            // without any transfer and without touching the drag flags.
            if (File.Exists(savePath))
            {
                if (new FileInfo(savePath).Length == filesize)
                {
                    DownloadingData = false;
                    return;
                }
            }

            ConstDefine.IsDrog = true;
            ConstDefine.IsDrogFromNewFile = true;
            ConstDefine.DragCancelByUser = false;
            
            // Adds this file to the shared total and restarts the done and zero-size counts.
            // DoSaveDFMAct treats the transfer as finished when done plus zero-size equals this
            // total.
            ConstDefine.DragTotalNum = ConstDefine.DragTotalNum = ConstDefine.DragTotalNum + 1;
            ConstDefine.DragDoneNum = 0;
            ConstDefine.DragZeroNum = 0;
            // A file of 0 or fewer bytes is only counted as zero-size. The whole download block
            // below is then skipped.
            if (filesize > 0)
            {
            }
            else
            {
                ConstDefine.DragZeroNum++;
            }
            if (filesize > 0)
            {
                // The short thread only posts the dialog to the dispatcher. ShowDialog therefore
                // runs later on the UI thread while this method continues straight to the blocking
                // read.
                Thread thread = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // The progress window gets the phone file name plus isCopye, type and
                            // actionType for its layout.
                            FiletransDragPhoneWindow.Instance.LfileInfos.Add(new FileInfo(filename));
                            FiletransDragPhoneWindow.Instance.BuildUI(isCopye, type, actionType);

                            if (ConstDefine.CaseWindow != null)
                            {
                                FiletransDragPhoneWindow.Instance.Owner = ConstDefine.CaseWindow;
                            }
                            FiletransDragPhoneWindow.Instance.ShowDialog();
                            log.Debug("drag window show!...");
                        }
                        catch
                        {

                        }
                    }));

                });
                thread.IsBackground = true;
                thread.Start();

                // OpenOrCreate with shared read/write, then SetLength(0), drops any partial
                // content from an earlier attempt. Publishing the stream, expected size and an
                // ActionResult through ConstDefine.CurrentFile lets other code that reads
                // CurrentFile reach the target and its progress.
                using (Stream stream = new FileStream(savePath, System.IO.FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    ActionResult ar = new ActionResult();
                    ConstDefine.CurrentFile = new DragFileInfo() { fileSize = filesize, fileName = filename, TargetStream = stream, CurrentActionReulst = ar };
                    stream.SetLength(0);
                    // The request is a protobuf FileInfo holding Length and Uri. CalculateSize
                    // returns the exact encoded byte count, so WriteTo fills buf completely with
                    // no spare bytes.
                    Slogan.CommManager.MessageIntefaces.FileInfo fi = new Slogan.CommManager.MessageIntefaces.FileInfo();
                    fi.Length = filesize;
                    fi.Uri = fileuri;
                    byte[] buf = new byte[fi.CalculateSize()];
                    using (CodedOutputStream _out = new CodedOutputStream(buf))
                    {
                        fi.WriteTo(_out);
                    }

                    
                    // IsDrogTransfing is true only for the duration of the blocking native read.
                    ConstDefine.IsDrogTransfing=true;

                    LoadDll.GetInstance().ReadFileV3Info(buf, fi.Length);
                    
                    ConstDefine.IsDrogTransfing = false;
                }

                // CurrentFile is cleared after the stream is disposed, so nothing keeps a
                // reference to a closed stream.
                if (ConstDefine.CurrentFile != null)
                {
                    ConstDefine.CurrentFile.TargetStream = null;
                    ConstDefine.CurrentFile = null;
                }

                // Checks the result. With a cancel flag or a length mismatch it looks again: a
                // complete file is kept and the cancel flag cleared; otherwise the file is deleted
                // and the flag set. For example, filesize 5,000 with 3,200 bytes on disk gets
                // deleted with DragCancelByUser true.
                if (ConstDefine.DragCancelByUser || !(new FileInfo(savePath).Length == filesize))
                {
                    try
                    {

                        if (File.Exists(savePath) && new FileInfo(savePath).Length == filesize)
                        {
                            ConstDefine.DragCancelByUser = false;
                        }
                        else
                        {
                            try
                            {
                                File.Delete(savePath);
                            }
                            catch
                            { }
                            ConstDefine.DragCancelByUser = true;
                        }

                    }
                    catch
                    {
                        ConstDefine.DragCancelByUser = true;
                    }
                }
            }
            else
            {
            }
            // Both flags are cleared on every path that got past the early return, including
            // zero-size files.
            ConstDefine.IsDrog = false;
            DownloadingData = false;
        }
        /// <summary>
        /// Shared-file variant. It asks LoadDll to share the phone path, then copies the local path
        /// handed to its callback into savePath in 400 KiB chunks, sending progress as
        /// GetPhoneWriteFileMessage with token "DragPhone". It blocks on the returned task.
        /// callback gets savePath after the length check; it is not called on the early return for
        /// a complete file or when filesize is 0.
        /// </summary>
        void DoSaveDFMAct(string filename, string fileuri, long filesize, string savePath, bool isCopye, int type, Action<string> callback)
        {

            DownloadingData = true;

            if (File.Exists(savePath))
            {
                if (new FileInfo(savePath).Length == filesize)
                {
                    DownloadingData = false;
                    return;
                }
            }

            // Same shared drag state and counter setup as DoSaveAct, so the progress window and
            // completion check see one more file.
            ConstDefine.IsDrog = true;
            ConstDefine.IsDrogFromNewFile = true;
            ConstDefine.DragCancelByUser = false;
            
            ConstDefine.DragTotalNum = ConstDefine.DragTotalNum = ConstDefine.DragTotalNum + 1;
            ConstDefine.DragDoneNum = 0;
            ConstDefine.DragZeroNum = 0;

            if (filesize > 0)
            {
            }
            else
            {
                ConstDefine.DragZeroNum++;
            }
            if (filesize > 0)
            {
                Thread thread = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            FiletransDragPhoneWindow.Instance.LfileInfos.Add(new FileInfo(filename));
                            FiletransDragPhoneWindow.Instance.BuildUI(isCopye, type, actionType);

                            if (ConstDefine.CaseWindow != null)
                            {
                                FiletransDragPhoneWindow.Instance.Owner = ConstDefine.CaseWindow;
                            }
                            FiletransDragPhoneWindow.Instance.ShowDialog();
                            log.Debug("drag window show!...");
                        }
                        catch
                        {

                        }
                    }));

                });
                thread.IsBackground = true;
                thread.Start();
                // Replace changes every occurrence of /sdcard/, not just a leading one. For
                // example, /sdcard/DCIM/a.jpg becomes /storage/emulated/0/DCIM/a.jpg.
                string filePath = fileuri.Replace("/sdcard/", "/storage/emulated/0/");
                string lp = savePath;
                var task = LoadDll.GetInstance().HeyCast_Mulit_SetFileShared(filePath, (path) =>
                {
                    log.Info("DoSaveDFMAct path :" + path);
                    // 409,600 bytes, which is 400 KiB per read.
                    int packageSize = 409600;
                    byte[] buffer = new byte[packageSize];
                    long currentSize = 0;
                    int currentPackageSize = 0;

                    var X = System.Reflection.Assembly.GetExecutingAssembly();

                    using (Stream sourceStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // This CurrentFile carries only size and name, with no target stream.
                        // currentSize is updated after every chunk.
                        ConstDefine.CurrentFile = new DragFileInfo() { fileSize = filesize, fileName = filename };
                        // The target is opened without SetLength, so existing bytes past the
                        // copied length would remain; the length check after the copy then catches
                        // a size mismatch.
                        using (Stream targetStream = File.Open(lp, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                        {
                            // For each chunk: write it, add it to the running total, and send a
                            // progress message. For example, a 1,000,000-byte file reads 409,600,
                            // 409,600 and 180,800 bytes. Only the third read sets IsDone, because
                            // currentSize then reaches fileSize.
                            while ((currentPackageSize = sourceStream.Read(buffer, 0, packageSize)) > 0)
                            {
                                targetStream.Write(buffer, 0, currentPackageSize);
                                currentSize += currentPackageSize;
                                ConstDefine.CurrentFile.currentSize = currentSize;
                                GetPhoneWriteFileMessage message = new GetPhoneWriteFileMessage();
                                message.FileData = new Slogan.CommManager.JsonMedol.FileData();
                                message.FileData.Length = ConstDefine.CurrentFile.fileSize;
                                message.ReceiveLen = ConstDefine.CurrentFile.currentSize;
                                message.FileData.Info = ConstDefine.CurrentFile.fileName;

                                message.IsDragFromPhone = true;
                                if (ConstDefine.CurrentFile.currentSize >= ConstDefine.CurrentFile.fileSize)
                                {
                                    message.IsDone = true;
                                    
                                }

                                if (message.IsDone)
                                {
                                    // On the final chunk the done count rises. When done plus
                                    // zero-size equals the total, the transfer window is cleared
                                    // on the UI thread and all three counters return to zero.
                                    ConstDefine.DragDoneNum++;
                                    log.Info("Done:" + ConstDefine.DragDoneNum.ToString() + ";total:" + ConstDefine.DragTotalNum.ToString() + "(zero size:" + ConstDefine.DragZeroNum.ToString() + ")");
                                    if (ConstDefine.DragDoneNum + ConstDefine.DragZeroNum == ConstDefine.DragTotalNum)
                                    {
                                        log.Info("All Done");
                                    }
                                    // When DragFileProcessMessageReged is false, the final message
                                    // goes out from a background thread after a 1 s delay. When it
                                    // is true, the message is sent immediately.
                                    if (!ConstDefine.DragFileProcessMessageReged)
                                    {
                                        try
                                        {
                                            if (ConstDefine.DragDoneNum + ConstDefine.DragZeroNum == ConstDefine.DragTotalNum)
                                            {
                                                log.Info("Done,close with event delay!");
                                                this.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    FiletransDragPhoneWindow.Instance.ClearDtata();
                                                }));
                                                ConstDefine.DragTotalNum = 0;
                                                ConstDefine.DragDoneNum = 0;
                                                ConstDefine.DragZeroNum = 0;
                                            }
                                        }
                                        catch
                                        {

                                        }

                                        Thread delaythread = new Thread(new ThreadStart(() =>
                                        {
                                            Thread.Sleep(1000);
                                            log.Info("drag file end.... delay send");
                                            Messenger.Default.Send(message, "DragPhone");
                                        }));
                                        delaythread.IsBackground = true;
                                        delaythread.Start();
                                    }
                                    else
                                    {

                                        try
                                        {
                                            if (ConstDefine.DragDoneNum + ConstDefine.DragZeroNum == ConstDefine.DragTotalNum)
                                            {
                                                log.Info("Done,close with event!");
                                                this.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    FiletransDragPhoneWindow.Instance.ClearDtata();
                                                }));
                                                ConstDefine.DragTotalNum = 0;
                                                ConstDefine.DragDoneNum = 0;
                                                ConstDefine.DragZeroNum = 0;
                                            }
                                        }
                                        catch
                                        {

                                        }

                                        log.Info("drag file end....Send message");
                                        Messenger.Default.Send(message, "DragPhone");
                                    }
                                }
                                else
                                {
                                    Messenger.Default.Send(message, "DragPhone");
                                }
                            }
                        }
                    }

                    // After the copy, the same cleanup and verification as DoSaveAct runs on lp: a
                    // cancelled or short file is deleted and DragCancelByUser set.
                    if (ConstDefine.CurrentFile != null)
                    {
                        ConstDefine.CurrentFile.TargetStream = null;
                        ConstDefine.CurrentFile = null;
                    }

                    if (ConstDefine.DragCancelByUser || !(new FileInfo(lp).Length == filesize))
                    {
                        try
                        {

                            if (File.Exists(lp) && new FileInfo(lp).Length == filesize)
                            {
                                ConstDefine.DragCancelByUser = false;
                            }
                            else
                            {
                                try
                                {
                                    File.Delete(lp);
                                }
                                catch
                                { }
                                ConstDefine.DragCancelByUser = true;
                            }

                        }
                        catch
                        {
                            ConstDefine.DragCancelByUser = true;
                        }
                    }
                    ConstDefine.IsDrog = false;
                    DownloadingData = false;
                    // callback runs on the task's thread after the flags are cleared, so any UI
                    // work in it must go through the dispatcher, as the callers do.
                    if (callback != null)
                    {
                        callback(lp);
                    }
                });

                // Blocks the calling worker thread until sharing, copying and the callback have
                // finished.
                task.Wait();
            }
            else
            {
            }
        }
        /// <summary>
        /// A press on the thumbnail may become a click or a drag. It announces a drag start and
        /// records the press point. Topmost is turned back on only in _timer_Tick, when a drag ends
        /// with the pointer outside the notice.
        /// </summary>
        private void ImFile_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Messenger.Default.Send(new StartDragMessage());
            this.Topmost = false;
            downP = e.GetPosition(this.ImFile);
            IsClick = true;
        }
        /// <summary>
        /// Threading timer whose callback is _timer_Tick, which starts the drag-out.
        /// </summary>
        System.Threading.Timer _timer;
        /// <summary>
        /// Starts dragging the file into other programs. It prepares a placeholder named like the
        /// phone file in the temp folder's TempDirectory and offers it as a FileDrop through a
        /// blocking DoDragDrop on the UI thread. The real download happens inside the drag, in
        /// Lv_QueryContinueDrag, once the button is released. Nothing happens while another
        /// transfer in this window runs.
        /// </summary>
        private void _timer_Tick(Object state)
        {
            if (DownloadingData)
            {
                return;
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                log.Debug("drag file!!!");
                // actionType 0 marks a drag, so Window_Closed still reports S015 with 0.
                this.actionType = 0;
                Messenger.Default.Send(new AllDropStateMessageSameThread() { AllDrop = false });
                Messenger.Default.Send(new ChangeDialogDragMessage() { DoDrag = true });
                this.ShowDragPic();
                ConstDefine.IsDrog = true;
                ConstDefine.IsDrogFromNewFile = true;
                ConstDefine.DragCancelByUser = false;
                ConstDefine.DragFailed = false;
                var dirPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TempDirectory");
                if (!System.IO.Directory.Exists(dirPath))
                {
                    System.IO.Directory.CreateDirectory(dirPath);
                }
                // A cancle.tag file in this folder is the cancel signal polled by the watcher
                // thread in Lv_QueryContinueDrag. A leftover from an earlier drag is deleted first
                // so it does not cancel this one at once.
                var canclePath = dirPath + "\\cancle.tag";
                try
                {
                    if (System.IO.File.Exists(canclePath))
                    {
                        System.IO.File.Delete(canclePath);
                    }
                }
                catch
                { }
                List<string> paths = new List<string>();
                // GetFileName drops any phone folder part. For example, DCIM/IMG_1.jpg becomes
                // TempDirectory\IMG_1.jpg.
                var filepath = System.IO.Path.Combine(dirPath, System.IO.Path.GetFileName(this.NewFileData.filename));

                // Without enough free disk space, it hides the helper drag image, shows a modal
                // error and closes the notice without dragging.
                if (!ConstDefine.IsSpaceEnough(this.NewFileData.filesize, filepath))
                {
                    ConstDefine.IsDrog = true;
                    ConstDefine.IsDrogFromNewFile = true;
                    ConstDefine.DragCancelByUser = false;
                    ConstDefine.DragFailed = false;
                    this.HideDragWindow();
                    var ffff = new SetUp.Windows.PopUpWindow(LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP"), LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_PCERROR"), LANBETECMethod.GetLanguageText("NewCloseWindow_05"), null, Visibility.Collapsed, false);
                    ffff.Topmost = true;
                    ffff.ShowDialog();
                    Close();
                    return;
                }
                paths.Add(filepath);

                // Calls MoveFileEx with a null destination and the delay-until-reboot flag, which
                // under Win32 schedules the placeholder for deletion at the next restart.
                Commonlib.NativeMethods.MoveFileEx(filepath, null, Slogan.CommManager.PInvoke.MOVEFILE_DELAY_UNTIL_REBOOT);
                // An existing file of exactly the right size is kept, so Lv_QueryContinueDrag can
                // skip the download. Any other existing file is truncated to zero bytes, and a
                // missing one is created empty.
                if (System.IO.File.Exists(filepath))
                {
                    if (!(new System.IO.FileInfo(filepath).Length == this.NewFileData.filesize))
                    {
                        System.IO.File.Create(filepath).Close();
                    }
                }
                else
                {
                    System.IO.File.Create(filepath).Close();
                }
                // A drag from this notice always carries one file, so the total is set to 1
                // instead of incremented.
                ConstDefine.DragTotalNum = 1;
                ConstDefine.DragDoneNum = 0;
                ConstDefine.DragZeroNum = 0;
                // A throwaway ListView serves as drag source. Its Tag carries NewFileData at index
                // 0 and the path list at index 1, which Lv_QueryContinueDrag reads back by
                // position.
                var lv = new System.Windows.Controls.ListView();
                var fmt = DataFormats.FileDrop;
                var data = new System.Windows.DataObject(fmt, paths.ToArray());
                lv.Tag = new object[] { this.NewFileData, paths };
                lv.QueryContinueDrag += Lv_QueryContinueDrag;
                lv.PreviewQueryContinueDrag += Lv_PreviewQueryContinueDrag;
                lv.GiveFeedback += Lv_GiveFeedback;
                // StopClose holds off the auto-close loop during the drag. DropDeined starts false
                // for each drag.
                StopClose = true;
                DropDeined = false;
                Messenger.Default.Send(new ChangeHitEventStatusMessage { IsHitEvent = false, IsFromSelf = false });
                // DoDragDrop blocks here on the UI thread until the drop or cancel. Its result is
                // not used.
                var effit= System.Windows.DragDrop.DoDragDrop(lv, data, DragDropEffects.Copy);
                Messenger.Default.Send(new ChangeHitEventStatusMessage { IsHitEvent = true });
                // After the drag, the native side is told it ended. The flags and handlers are
                // undone, and hit testing and drop state are restored in reverse order.
                LoadDll.GetInstance().SendEndDragFile();
                StopClose = false;
                DropDeined = false;
                lv.QueryContinueDrag -= Lv_QueryContinueDrag;
                lv.PreviewQueryContinueDrag -= Lv_PreviewQueryContinueDrag;
                lv.GiveFeedback -= Lv_GiveFeedback;
                Messenger.Default.Send(new ChangeDialogDragMessage() { DoDrag = false });
                Messenger.Default.Send(new AllDropStateMessageSameThread() { AllDrop = true });
                // If the pointer ended outside the notice, it closes and Topmost is restored. If
                // the pointer is back over it, the notice stays open with Topmost still off.
                if (!MouseOnWindow())
                {
                    NoticeManager.Instance.DirectCloseNotice(this, () =>
                    {
                        this.self.Close();
                    });
                    this.Topmost = true;
                }
            }));
        }
        /// <summary>
        /// Shows the floating drag image. If no window titled "DragWindow" exists, it starts
        /// DragIconWindow.exe from the app folder with the quoted thumbnail path. Otherwise it
        /// sends that window a "001" command. Then this notice fades out over 50 ms and moves to
        /// Left -1000, Top 1000.
        /// </summary>
        private void ShowDragPic()
        {
            var hWnd = FindWindow(null, "DragWindow");
            if (hWnd == IntPtr.Zero)
            {
                var p = System.Threading.Thread.GetDomain().BaseDirectory + "\\DragIconWindow.exe";
                Commonlib.ExecCommand.RunTargetAppDebug(p, "\"" + this.ImFilePath + "\" \"\" ", "", false);

            }
            else
            {
                MessageArgs args = new MessageArgs();
                args.arg1 = "001";
                // Base64 of the UTF-8 bytes carries non-ASCII characters in the path intact
                // through the XML text.
                args.arg2 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(this.ImFilePath));
                args.arg3 = "DragNewFileTag_NewD";
                // Packs the border size into one integer as width*1000 + height. For example,
                // 120x90 gives 120090. This splits back uniquely only while the height stays below
                // 1000.
                args.type = Convert.ToInt32(this.ImageBorder.ActualWidth) * 1000 + Convert.ToInt32(this.ImageBorder.ActualHeight);
                args.nu = 0;
               
                try
                {
                    args.fN = this.NewFileData.filename;
                }
                catch { }
                string Msg = XmlHelper.Serialize(args);
                COPYDATASTRUCT COPYData;
                // The WM_COPYDATA payload uses tag 100 in dwData, cbData set to the message length
                // in the system default encoding plus one byte for a terminating null, and the
                // string itself. SendMessage waits until the helper has handled it.
                COPYData.dwData = new IntPtr(100);
                byte[] sarr = System.Text.Encoding.Default.GetBytes(Msg);
                int len = sarr.Length;
                COPYData.cbData = len + 1;
                COPYData.lpdata = Msg;
                SendMessage(hWnd, LoadDll.WM_COPYDATA, IntPtr.Zero, ref COPYData);
                
            }
          
            DoubleAnimation daInAnimation = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(50));
            daInAnimation.Completed += delegate (object s, EventArgs a)
            {
                try
                {
                    Left = -1000;
                    Top = 1000;
                }
                catch { }

            };


            BeginAnimation(UIElement.OpacityProperty, daInAnimation);

        }
        /// <summary>
        /// Clears the transfer and drag flags. If the "DragWindow" helper is running, it sends the
        /// "002" command the same way ShowDragPic sends "001". Any failure is ignored.
        /// </summary>
        private void HideDragWindow()
        {
            ConstDefine.IsDrogTransfing = false;
            ConstDefine.IsDrog = false;
            try
            {
                var hWnd = FindWindow(null, "DragWindow");
                if (hWnd == IntPtr.Zero)
                {
                }
                else
                {
                    MessageArgs args = new MessageArgs();
                    args.arg1 = "002";
                    string Msg = XmlHelper.Serialize(args);
                    COPYDATASTRUCT COPYData;
                    COPYData.dwData = new IntPtr(100);
                    byte[] sarr = System.Text.Encoding.Default.GetBytes(Msg);
                    int len = sarr.Length;
                    COPYData.cbData = len + 1;
                    COPYData.lpdata = Msg;
                    SendMessage(hWnd, LoadDll.WM_COPYDATA, IntPtr.Zero, ref COPYData);
                }
            }
            catch

            { }
            finally
            {
            }
        }
        /// <summary>
        /// Runs before Lv_QueryContinueDrag on every drag poll. Escape cancels the drag and hides
        /// the drag image. On release, the drop is cancelled when the pointer is back over the
        /// notice or the target refused it. Marking the event handled also stops the paired
        /// Lv_QueryContinueDrag from starting a download.
        /// </summary>
        private void Lv_PreviewQueryContinueDrag(object sender, System.Windows.QueryContinueDragEventArgs e)
        {
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
                this.HideDragWindow();
                e.Handled = true;
            }

            else if (e.KeyStates == DragDropKeyStates.None)
            {
                // For example, a release over the notice itself, or over a target whose feedback
                // was DragDropEffects.None, cancels the drop with nothing downloaded.
                if (MouseOnWindow() || DropDeined)
                {
                    e.Action = System.Windows.DragAction.Cancel;
                    ConstDefine.IsDrogTransfing = false;
                    ConstDefine.IsDrog = false;
                    e.Handled = true;
                }
                log.Debug("drag window show!...");
            }
        }

        /// <summary>
        /// Tracks whether the target under the pointer accepts the drop. The last value before
        /// release decides DropDeined for the preview handler.
        /// </summary>
        private void Lv_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (e.Effects == DragDropEffects.None)
            {
                Console.WriteLine("DragDropEffects.None");
                DropDeined = true;
            }
            else
            {
                DropDeined = false;
            }

        }


        /// <summary>
        /// On release over an accepting target, it downloads the file into the placeholder before
        /// the drop completes, so the target receives a whole file. The UI thread waits here,
        /// polling every 50 ms, while one worker downloads and another watches for cancel. If the
        /// download was cancelled or failed, the drop is cancelled; otherwise e.Action keeps the
        /// value the system set.
        /// </summary>
        private void Lv_QueryContinueDrag(object sender, System.Windows.QueryContinueDragEventArgs e)
        {
            if (e.KeyStates == DragDropKeyStates.None)
            {
                Slogan.Model.JsonMedol.NewFileBody ff = (((object[])(sender as System.Windows.Controls.ListView).Tag)[0] as Slogan.Model.JsonMedol.NewFileBody);
                List<string> paths = (((object[])(sender as System.Windows.Controls.ListView).Tag)[1] as List<string>);

                int i = 0;

                // Cancel watcher, checking every 100 ms for cancle.tag or DragFailed. On either,
                // it sets the cancel flag, stops the native read, deletes the tag, resets the
                // counters and IsDrog, and clears the transfer window's list. It exits once IsDrog
                // is false, including after a normal finish.
                Thread taskCanCle = new Thread(() =>
                {
                    var dirPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TempDirectory");
                    var canclePath = dirPath + "\\cancle.tag";
                    while (true)
                    {
                        if (System.IO.File.Exists(canclePath) || ConstDefine.DragFailed)
                        {
                            ConstDefine.DragCancelByUser = true;
                            CommManager.LoadDll.GetInstance().ICDF_ReadFile_Cancle();
                            ConstDefine.IsDrogTransfing = false;
                            System.IO.File.Delete(canclePath);
                            ConstDefine.DragTotalNum = 0;
                            ConstDefine.DragDoneNum = 0;
                            ConstDefine.DragZeroNum = 0;
                            ConstDefine.IsDrog = false;
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    FiletransDragPhoneWindow.Instance.LfileInfos.Clear();
                                }
                                catch { }
                                Messenger.Default.Send(new ChangeHitEventStatusMessage { IsHitEvent = true });
                            }));
                        }
                        if (!ConstDefine.IsDrog)
                        {
                            return;
                        }
                        Thread.Sleep(100);
                    }
                });
                taskCanCle.Start();
                // Raises the dragmask window to the foreground before the download starts.
                SetformDragMask();
                // Download worker, run in a single-threaded apartment. It handles the single path
                // at index 0. Clearing IsDrog at its end releases the wait loop below and stops
                // the cancel watcher.
                Thread t = new Thread(() =>
                {
                    i = 0;
                    if (ff.filesize > 0)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            FiletransDragPhoneWindow.Instance.LfileInfos.Add(new FileInfo(ff.filename));
                        }));
                       
                        // Tells the window titled with the localized FILE_TRANS_WIN_SEND text,
                        // padded with one space on each side, the target path (Base64 UTF-8) and
                        // expected length via an "E001" command. Nothing is sent if that window is
                        // absent.
                        Thread threadDD = new Thread(new ParameterizedThreadStart((p) =>
                        {
                            var hWndDrag = FindWindow(null, " " + LANBETECMethod.GetLanguageText("FILE_TRANS_WIN_SEND") + " ");
                            if (hWndDrag != IntPtr.Zero)
                            {
                                var path = (string)((object[])p)[0];
                                var len = Convert.ToInt64(((object[])p)[1]);
                                MessageArgs args2 = new MessageArgs();
                                args2.arg1 = "E001";
                                args2.arg2 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(path));
                                args2.arg3 = (len).ToString();
                                string Msg = XmlHelper.Serialize(args2);
                                COPYDATASTRUCT COPYData;
                                COPYData.dwData = new IntPtr(100);
                                byte[] sarr = System.Text.Encoding.Default.GetBytes(Msg);
                                int dllen = sarr.Length;
                                COPYData.cbData = dllen + 1;
                                COPYData.lpdata = Msg;
                                SendMessage(hWndDrag, LoadDll.WM_COPYDATA, IntPtr.Zero, ref COPYData);
                            }
                        }));
                        threadDD.Start(new object[] { paths[i], ff.filesize });

                        // A placeholder already at full size is used as it is. For example,
                        // dragging the same 3,145,728-byte file a second time, with the
                        // placeholder still at that size, skips the download.
                        bool needCoty = true;
                        if (System.IO.File.Exists(paths[i]))
                        {
                            if (new System.IO.FileInfo(paths[i]).Length == ff.filesize)
                            {
                                needCoty = false;
                            }
                        }
                        if (needCoty)
                        {
                            // The same protobuf request and shared stream setup as DoSaveAct,
                            // wrapped between SendStartDragFile here and SendEndDragFile in
                            // _timer_Tick after DoDragDrop returns. FileShare.Delete lets another
                            // handle remove the placeholder while it is open.
                            LoadDll.GetInstance().SendStartDragFile();
                            using (Stream stream = new FileStream(paths[i], System.IO.FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete))
                            {
                                ActionResult ar = new ActionResult();
                                stream.SetLength(0);
                                ConstDefine.CurrentFile = new DragFileInfo() { fileSize = ff.filesize, fileName = ff.filename, TargetStream = stream, CurrentActionReulst = ar };
                                Slogan.CommManager.MessageIntefaces.FileInfo fi = new Slogan.CommManager.MessageIntefaces.FileInfo();
                                fi.Length = ff.filesize;
                                fi.Uri = ff.fileuri;
                                byte[] buf = new byte[fi.CalculateSize()];
                                using (CodedOutputStream _out = new CodedOutputStream(buf))
                                {
                                    fi.WriteTo(_out);
                                }
                                ConstDefine.IsDrogTransfing = true;
                                LoadDll.GetInstance().ReadFileV3Info(buf, fi.Length);
                                ConstDefine.IsDrogTransfing = false;
                            }
                        }

                        // Checks the result. A complete file clears any cancel flag. Otherwise the
                        // placeholder is deleted, and if no user cancel was flagged, the failure
                        // is announced with DisConnectFileMessage before the flag is set.
                        if (ConstDefine.DragCancelByUser || !(new FileInfo(paths[i]).Length == ff.filesize))
                        {
                            try
                            {

                                if (File.Exists(paths[i]) && new FileInfo(paths[i]).Length == ff.filesize)
                                {
                                    ConstDefine.DragCancelByUser = false;
                                }
                                else
                                {
                                    try
                                    {
                                        File.Delete(paths[i]);
                                    }
                                    catch
                                    { }
                                    if (!ConstDefine.DragCancelByUser)
                                    {
                                        Messenger.Default.Send(new DisConnectFileMessage());
                                    }


                                    ConstDefine.DragCancelByUser = true;
                                }

                            }
                            catch
                            {
                                ConstDefine.DragCancelByUser = true;
                            }
                        }

                        if (ConstDefine.CurrentFile != null)
                        {
                            ConstDefine.CurrentFile.TargetStream = null;
                            ConstDefine.CurrentFile = null;
                        }
                    }
                    else
                    {
                        // A zero-size file is only counted. Nothing is downloaded and the empty
                        // placeholder is what gets dropped.
                        ConstDefine.DragZeroNum++;
                    }
                    i++;
                    ConstDefine.IsDrog = false;
                });
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
                // Keeps the drag callback on the UI thread until the worker clears IsDrog, calling
                // UpdateLayout every 50 ms.
                while (ConstDefine.IsDrog)
                {
                    this.UpdateLayout();
                    Thread.Sleep(50);
                }
                // After a cancel or failed download, the drop itself is cancelled so the target
                // gets no file.
                if (ConstDefine.DragCancelByUser)
                {
                    try
                    {
                        File.Delete(paths[i]);
                    }
                    catch
                    { }
                    e.Action = DragAction.Cancel;
                }
            }
        }

        /// <summary>
        /// Returns a path in dir for the file's name that does not exist yet, inserting (1), (2)
        /// and so on before the extension. For example, with a.jpg and a(1).jpg present in C:\Pics
        /// it returns C:\Pics\a(2).jpg. The search runs until a free name turns up; only an
        /// exception falls back to the unnumbered path.
        /// </summary>
        public static string GetNewFilePath(string dir, string filename)
        {
            filename = System.IO.Path.GetFileName(filename);
            var path = dir.EndsWith("\\") ? dir + filename : dir + "\\" + filename;
            if (System.IO.File.Exists(path))
            {
                try
                {
                    string newpath = "";
                    int i = 1;
                    while (true)
                    {
                        newpath = dir + "\\" + System.IO.Path.GetFileNameWithoutExtension(path) + "(" + i + ")" +
                                  System.IO.Path.GetExtension(path);
                        if (!System.IO.File.Exists(newpath))
                        {
                            return newpath;
                        }
                        i++;
                    }
                }
                catch
                {
                    return path;
                }
            }
            else
            {
                return path;
            }
        }

        /// <summary>
        /// A press and release on the thumbnail within 3 px on both axes counts as a click and
        /// opens the file. For example, a press at (10,10) and release at (12,11) opens; a release
        /// at (14,10) only logs. A release with no prior press on the thumbnail does nothing.
        /// </summary>
        private void ImFile_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsClick)
            {
                log.Debug("only drag");
                return;
            }
            Point cPoint = e.GetPosition(this.ImFile);

            if (System.Math.Abs(downP.X - cPoint.X) < 3 && System.Math.Abs(downP.Y - cPoint.Y) < 3)
            {
                log.Debug("click for open");
                this.OpenFile();
            }
            else
            {
                log.Debug($"click for open but moved.down x:{downP.X};y:{downP.Y};current x:{cPoint.X};y{cPoint.Y}");
            }

        }

        /// <summary>
        /// Downloads the file under a free name in ConstDefine.paths and opens it with its
        /// associated program. It reports S015 with 2 at once. A worker thread then checks free
        /// space, reports M005 and downloads with DoSaveAct or DoSaveDFMAct depending on
        /// IsSupportDFM.
        /// </summary>
        private void OpenFile()
        {
            if (DownloadingData)
            {
                return;
            }
            this.actionType = 2;
            DataReportHelper.ReportS015(actionType);
            Thread thread = new Thread(() =>
            {
                try
                {
                    // GetNewFilePath keeps an earlier copy from being overwritten. IsSpaceEnough
                    // is asked about the target folder, not the file path.
                    string saveFileName = NewFileWindow.GetNewFilePath(ConstDefine.paths, this.NewFileData.filename);
                    if (!ConstDefine.IsSpaceEnough(this.NewFileData.filesize, ConstDefine.paths))
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var ffff = new SetUp.Windows.PopUpWindow(LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP"), LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_PCERROR"), LANBETECMethod.GetLanguageText("NewCloseWindow_05"), null, Visibility.Collapsed, false);
                            ffff.Topmost = true;
                            ffff.ShowDialog();
                            this.Close();
                        }));
                        return;
                    }
                    DataReportHelper.ReportM005(this.NewFileData.type == "0" ? "1" : "2");
                    if (!ConstDefine.IsSupportDFM)
                    {
                        this.DoSaveAct(this.NewFileData.filename, this.NewFileData.fileuri, this.NewFileData.filesize, saveFileName, true, 2);
                        if (!ConstDefine.DragCancelByUser)
                        {
                            Process exe = null;
                            try
                            {
                                // Process.Start on a document opens it with its default program.
                                // With native error code 1155 the file goes to Explorer. On any
                                // other Win32 error, a background thread hands the quoted path to
                                // executeCmd; paths containing a double quote, percent sign or
                                // exclamation mark go to Explorer instead. Any other exception
                                // also falls back to Explorer.
                                exe = System.Diagnostics.Process.Start(saveFileName);
                            }
                            catch (System.ComponentModel.Win32Exception win32ex)
                            {
                                log.Info("exe.NativeErrorCode:" + win32ex.NativeErrorCode);
                                if (win32ex.NativeErrorCode == 1155)
                                {
                                    Commonlib.ExecCommand.RunTargetAppDebug("Explorer.exe", saveFileName, "", false);
                                }
                                else
                                {
                                    Thread xxthread = new Thread(new ParameterizedThreadStart((o) =>
                                    {
                                        var target = o.ToString();
                                        if (target.IndexOfAny(new[] { '"', '%', '!' }) < 0)
                                        {
                                            Commonlib.ExecCommand.executeCmd(new string[] { "\"" + target + "\"" });
                                        }
                                        else
                                        {
                                            Commonlib.ExecCommand.RunTargetAppDebug("Explorer.exe", target, "", false);
                                        }
                                    }));
                                    xxthread.IsBackground = true;
                                    xxthread.Start(saveFileName);
                                }
                            }
                            catch (Exception e1)
                            {
                                Commonlib.ExecCommand.RunTargetAppDebug("Explorer.exe", saveFileName, "", false);
                            }

                        }

                        // The notice is closed on the UI thread after the download, whether or not
                        // it succeeded.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Close();
                        }));
                    }
                    else
                    {
                        // In shared-file mode, opening and closing happen in the callback. When
                        // DoSaveDFMAct returns early, for example for a zero-size file, the
                        // callback does not run.
                        this.DoSaveDFMAct(this.NewFileData.filename, this.NewFileData.fileuri, this.NewFileData.filesize, saveFileName, true, 2, (path) =>
                        {
                            if (!ConstDefine.DragCancelByUser)
                            {
                                Process exe = null;
                                try
                                {
                                    exe = System.Diagnostics.Process.Start(saveFileName);
                                }
                                catch (System.ComponentModel.Win32Exception win32ex)
                                {
                                    log.Info("exe.NativeErrorCode:" + win32ex.NativeErrorCode);
                                    if (win32ex.NativeErrorCode == 1155)
                                    {
                                        Commonlib.ExecCommand.RunTargetAppDebug("Explorer.exe", saveFileName, "", false);
                                    }
                                    else
                                    {
                                        Thread xxthread = new Thread(new ParameterizedThreadStart((o) =>
                                        {
                                            var target = o.ToString();
                                            if (target.IndexOfAny(new[] { '"', '%', '!' }) < 0)
                                            {
                                                Commonlib.ExecCommand.executeCmd(new string[] { "\"" + target + "\"" });
                                            }
                                            else
                                            {
                                                Commonlib.ExecCommand.RunTargetAppDebug("Explorer.exe", target, "", false);
                                            }
                                        }));
                                        xxthread.IsBackground = true;
                                        xxthread.Start(saveFileName);
                                    }
                                }
                                catch (Exception e1)
                                {
                                    Commonlib.ExecCommand.RunTargetAppDebug("Explorer.exe", saveFileName, "", false);
                                }

                            }

                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Close();
                            }));
                        });
                    }

                }
                catch (Exception _e)
                {
                    log.Error(_e.Message);
                }
            });
            thread.Start();
            // The notice is only collapsed here. The worker still uses this window's dispatcher
            // and data and closes it when done.
            try
            {
                NoticeManager.Instance.DirectCloseNotice(this, () =>
                {
                    this.Visibility = Visibility.Collapsed;
                });
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns true only when the cursor lies strictly inside the window's size. For example,
        /// with a window 300 wide, a cursor at x 300 counts as outside. Any exception, such as
        /// PointFromScreen on a window without a presentation source, returns false.
        /// </summary>
        private bool MouseOnWindow()
        {
            try
            {
                GetCursorPos(out System.Drawing.Point p);
                System.Windows.Point a = this.PointFromScreen(new Point(p.X, p.Y));
                if (a.X > 0 && a.X < this.ActualWidth && a.Y > 0 && a.Y < this.ActualHeight)
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;

        }

        /// <summary>
        /// Clears the hover flag so the auto-close loop can close the notice again.
        /// </summary>
        private void WinMouse_leave(object sender, MouseEventArgs e)
        {
            this.isFouse = false;
        }

        /// <summary>
        /// The close button closes the window at once. actionType is still 0, so Window_Closed
        /// reports S015 with 0.
        /// </summary>
        private void ImClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void ImFile_MouseMove(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Besides the local hover flag, it sets the process-wide NotifyFocused and starts the base
        /// class counter. BaseWindow_MouseLeave reverses all three.
        /// </summary>
        private void BaseWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            isFouse = true;
            ConstDefine.NotifyFocused = true;
            StartCounter();
        }

        private void BaseWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            isFouse = false;
            ConstDefine.NotifyFocused = false;
            StopCounter();
        }

        private void ImFile_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void ImFile_MouseLeave(object sender, MouseEventArgs e)
        {
            
        }

        /// <summary>
        /// Save runs the same flow as OpenFile with code 3 and report M002. On success it reports
        /// M003 with result "1" and sends NewFileOk with the saved path and type. On cancel or
        /// failure it reports M003 with "2". Marking the event handled stops it from bubbling to
        /// parent handlers.
        /// </summary>
        private void BtnSave_Click(object sender, MouseButtonEventArgs e)
        {
            if (DownloadingData)
            {
                return;
            }
            this.actionType = 3;
            DataReportHelper.ReportS015(actionType);
            isGragging = true;
            Thread thread = new Thread(() =>
            {
                try
                {
                    string saveFileName = NewFileWindow.GetNewFilePath(ConstDefine.paths, this.NewFileData.filename);
                    if (!ConstDefine.IsSpaceEnough(this.NewFileData.filesize, ConstDefine.paths))
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var ffff = new SetUp.Windows.PopUpWindow(LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP"), LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_PCERROR"), LANBETECMethod.GetLanguageText("NewCloseWindow_05"), null, Visibility.Collapsed, false);
                            ffff.Topmost = true;
                            ffff.ShowDialog();
                            this.Close();
                        }));
                        return;
                    }
                    DataReportHelper.ReportM002(this.NewFileData.type == "0" ? "1" : "2");
                    if (!ConstDefine.IsSupportDFM)
                    {
                        // The type argument given to the progress window is 1 for save, while
                        // actionType holds 3.
                        this.DoSaveAct(this.NewFileData.filename, this.NewFileData.fileuri, this.NewFileData.filesize, saveFileName, true, 1);

                        if (!ConstDefine.DragCancelByUser)
                        {
                            DataReportHelper.ReportM003(this.NewFileData.type == "0" ? "1" : "2", "1");
                            Messenger.Default.Send(new NewFileOk() { FilePath = saveFileName, FileType = this.NewFileData.type });
                        }
                        else
                        {
                            DataReportHelper.ReportM003(this.NewFileData.type == "0" ? "1" : "2", "2");
                        }
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Close();

                        }));
                    }
                    else
                    {
                        this.DoSaveDFMAct(this.NewFileData.filename, this.NewFileData.fileuri, this.NewFileData.filesize, saveFileName, true, 1, (path) =>
                        {
                            if (!ConstDefine.DragCancelByUser)
                            {
                                DataReportHelper.ReportM003(this.NewFileData.type == "0" ? "1" : "2", "1");
                                Messenger.Default.Send(new NewFileOk() { FilePath = saveFileName, FileType = this.NewFileData.type });
                            }
                            else
                            {
                                DataReportHelper.ReportM003(this.NewFileData.type == "0" ? "1" : "2", "2");
                            }
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Close();

                            }));
                        });
                    }

                }
                catch (Exception _e)
                {
                    log.Error(_e.Message);
                }
            });
            thread.Start();

            try
            {
                NoticeManager.Instance.DirectCloseNotice(this, () =>
                {
                    this.Visibility = Visibility.Collapsed;
                });
            }
            catch
            {

            }
            e.Handled = true;
        }
        /// <summary>
        /// Copy downloads the file under a free name in ConstDefine.paths and puts it on the
        /// clipboard as a file-drop list. Without shared-file mode, the work runs on a background
        /// STA thread, which the WPF Clipboard requires. With it, the work runs on a pool thread
        /// and the clipboard call is dispatched to the UI thread.
        /// </summary>
        private void BtnCopy_Click(object sender, MouseButtonEventArgs e)
        {
            if (DownloadingData)
            {
                return;
            }
            this.actionType = 1;
            DataReportHelper.ReportS015(actionType);
            isGragging = true;
            if (!ConstDefine.IsSupportDFM)
            {
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        string saveFileName = NewFileWindow.GetNewFilePath(ConstDefine.paths, this.NewFileData.filename);
                        if (!ConstDefine.IsSpaceEnough(this.NewFileData.filesize, ConstDefine.paths))
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                var ffff = new SetUp.Windows.PopUpWindow(LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP"), LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_PCERROR"), LANBETECMethod.GetLanguageText("NewCloseWindow_05"), null, Visibility.Collapsed, false);
                                ffff.Topmost = true;
                                ffff.ShowDialog();
                                this.Close();
                            }));
                            return;
                        }
                        DataReportHelper.ReportM004(this.NewFileData.type == "0" ? "1" : "2");
                        this.DoSaveAct(this.NewFileData.filename, this.NewFileData.fileuri, this.NewFileData.filesize, saveFileName, true, 3);
                        if (!ConstDefine.DragCancelByUser)
                        {
                            System.Collections.Specialized.StringCollection strCollection = new System.Collections.Specialized.StringCollection();
                            strCollection.Add(saveFileName);
                            // Runs directly on this STA worker thread, which lets the clipboard be
                            // set without going through the dispatcher.
                            System.Windows.Clipboard.SetFileDropList(strCollection);
                        }
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Close();
                        }));
                    }
                    catch (Exception _e)
                    {
                        log.Error(_e.Message);
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
            }
            else
            {
                Task.Run(() =>
                {
                    try
                    {
                        string saveFileName = NewFileWindow.GetNewFilePath(ConstDefine.paths, this.NewFileData.filename);
                        if (!ConstDefine.IsSpaceEnough(this.NewFileData.filesize, ConstDefine.paths))
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                var ffff = new SetUp.Windows.PopUpWindow(LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP"), LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_PCERROR"), LANBETECMethod.GetLanguageText("NewCloseWindow_05"), null, Visibility.Collapsed, false);
                                ffff.Topmost = true;
                                ffff.ShowDialog();
                                this.Close();
                            }));
                            return;
                        }
                        DataReportHelper.ReportM004(this.NewFileData.type == "0" ? "1" : "2");
                        // The callback's path argument is the savePath, so the clipboard receives
                        // the same free name picked above.
                        this.DoSaveDFMAct(this.NewFileData.filename, this.NewFileData.fileuri, this.NewFileData.filesize, saveFileName, true, 3, (path) =>
                        {
                            if (!ConstDefine.DragCancelByUser)
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {

                                    try
                                    {
                                        System.Collections.Specialized.StringCollection strCollection = new System.Collections.Specialized.StringCollection();
                                        strCollection.Add(path);
                                        System.Windows.Clipboard.SetFileDropList(strCollection);
                                    }
                                    catch { }

                                }));
                            }
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Close();
                            }));
                        });
                    }
                    catch (Exception _e)
                    {
                        log.Error(_e.Message);
                    }
                });
            }

            try
            {
                // The button is disabled and relabelled with NEW_FILE_BU_HASONE straight away,
                // before the background work finishes, and the notice is then collapsed.
                this.BtnCopy.IsEnabled = false;
                this.Copy = LANBETECMethod.GetLanguageText("NEW_FILE_BU_HASONE");
                NoticeManager.Instance.DirectCloseNotice(this, () =>
                {
                    this.Visibility = Visibility.Collapsed;
                });
            }
            catch
            {

            }
            e.Handled = true;
        }

        private void NewFilePopName_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Marks the press handled so it does not bubble to parent elements' handlers.
        /// </summary>
        private void BtnCopy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void BtnCopy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void BtnCopy_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void BtnCopy_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Passes ExplorerFile the path GetNewFilePath returns at this moment, then closes the
        /// notice through NoticeManager if it was set up. Errors in either step are ignored.
        /// </summary>
        private void grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Commonlib.NativeMethods.ExplorerFile(GetNewFilePath(ConstDefine.paths, this.NewFileData.filename));

            }
            catch
            {

            }
            try
            {
                if (this.self != null)
                {
                    NoticeManager.Instance.DirectCloseNotice(this, () =>
                    {
                        this.self.Close();
                    });
                }

            }
            catch (Exception ex)
            {

            }
        }

        private void grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// Set by every Loaded call to the primary screen size and shared by all instances.
        /// </summary>
        public static double defaultright;
        public static double defaultbottom;
        /// <summary>
        /// Set to this in Loaded. It stays null when the notice never got past its show check.
        /// </summary>
        public NewFileWindow self;


        /// <summary>
        /// Set to true by the save and copy handlers.
        /// </summary>
        private bool isGragging = false;



        /// <summary>
        /// Marks the press on the save button handled so it does not bubble to parent elements'
        /// handlers.
        /// </summary>
        private void BtnSave_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
