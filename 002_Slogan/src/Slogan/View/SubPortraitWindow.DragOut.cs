/*
 * Starts a drag of phone files out of this window so they can be dropped into other desktop
 * applications. The method first checks free temp-folder space against the total file size, then
 * does the drag work on the dispatcher. It picks a type icon and shows it through a separate
 * drag-icon process, then runs one of two drag modes chosen by the "newDrag" app setting.
 * Progress, cancel and transfer state is shared with other code through ConstDefine fields such as
 * IsDrog, DragCancelByUser, CurrentFile and the Drag*Num counters. The drag handlers and
 * ResolveTempFilePath at the end support the temp-file mode.
 */
using CefSharp;
using CefSharp.Wpf;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using SetUp.Windows;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Model;
using Slogan.Model.FileTranInfo;
using Slogan.View.GlobalArrange;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Win32ControlInWpfWindow;
using FileInfo = Slogan.CommManager.MessageIntefaces.FileInfo;

namespace Slogan.View
{
    public partial class SubPortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// 拖动文件出来
        /// </summary>
        public void FilePreviewDialog(FilePreviewMessage obj)
        {
            // 电脑空间不足
            if (obj.FOPJ != null && obj.FOPJ.files != null)
            {
                // Adds up the sizes the phone reported for every file, so the space check covers
                // the whole batch, e.g. files of 3 MB and 5 MB need 8 MB free.
                long num = obj.FOPJ.files.Cast<FilesContentFormPhone>()
                                     .Select(ff => ff.fileSize)
                                     .Sum();
                // Free space is measured on the temp folder, because both drag modes stage or
                // receive data there before it reaches the drop target.
                if (!ConstDefine.IsSpaceEnough(num, Path.GetTempPath()))
                {
                    // The error dialog is queued on the dispatcher because this method may be
                    // called off the UI thread; the method returns at once without starting any
                    // drag.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PopUpWindow window = new PopUpWindow(LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP"),
                             LANBETECMethod.GetLanguageText("HOME_FILE_TRANS_PCERROR"), LANBETECMethod.GetLanguageText("NewCloseWindow_05"), null, Visibility.Collapsed, false);
                        window.Topmost = true;
                        window.ShowDialog();
                    }));
                    return;
                }
            }

            log.Debug("FilePreviewDialog(FilePreviewMessage obj)");
            // All drag work is queued to the UI thread, since it touches window properties and WPF
            // drag-and-drop.
            this.Dispatcher.BeginInvoke((Action)delegate ()
            {
                // A drag request that arrives while this window is not active is dropped without
                // any reply to the phone.
                if (!this.IsActive)
                    return;

                // When SetCurrentWindows returns true, this window does not handle the drag.
                if (SetCurrentWindows())
                    return;

                try
                {
                    // 开始drag事件
                    ConstDefine.IsDrog = true;
                    // IsDrog marks a drag in progress for other code, and the session code stored
                    // here is later used in the cancel command sent back to the phone.
                    ConstDefine.SessionCode = obj.FOPJ.sessionCode;
                    string IconPath = "";
                    // These lists feed the icon choice below; FileType is lowercased before each
                    // test.
                    string[] PictureType = new string[] { ".jpg", ".png", ".jpeg", ".bmp", ".heif", ".wbmp", ".gif", ".dng" };
                    string[] AudioType = new string[] { ".mp3", ".m4a", ".amr", ".ogg", ".aac" };
                    string[] VideoType = new string[] { ".mp4", ".avi", ".3gp", ".wmv", ".mkv", ".asf", ".ts", ".flv", ".mov" };
                    string[] ExcelType = new string[] { ".xls", ".xlsx", ".xlm" };
                    string FileFormat = "";
                    if (obj != null && obj.FOPJ != null && obj.FOPJ.FileType != null)
                    {
                        FileFormat = obj.FOPJ.FileType;
                        // Each test is a substring match on the joined list, so ".png" matches
                        // because ".jpg.png.jpeg..." contains it.
                        if (string.Join("", PictureType).Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            // Each icon path is built from the current theme name, so changing
                            // themes changes the folder the icon is read from.
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/image.png";
                        }
                        else if (string.Join("", VideoType).Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/video.png";
                        }
                        else if (string.Join("", AudioType).Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/music.png";
                        }
                        else if (string.Join("", ExcelType).Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/xls.png";
                        }
                        else if ("apk".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            // Here the test runs the other way: the lowered file type must occur
                            // inside the literal, so a type of "apk" matches.
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/apk.png";
                        }
                        else if (".lrc".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/lrc.png";
                        }
                        else if (".doc|.docx".Contains(obj.FOPJ.FileType.ToLower()) || ".docx".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/doc.png";
                        }
                        else if ("文件夹".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            // The non-extension literals in this chain are compared exactly as
                            // written, so the phone has to send those same words as the file type.
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/folder.png";
                        }
                        else if (".txt".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/txt.png";
                        }
                        else if (".pdf".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/pdf.png";
                        }
                        else if (".ppt|.pptx".Contains(obj.FOPJ.FileType.ToLower()) || ".pptx".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/ppt.png";
                        }
                        else if (".rar".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/rar.png";
                        }
                        else if (".zip".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/zip.png";
                        }
                        else if (".htm|.html".Contains(obj.FOPJ.FileType.ToLower()) || ".html".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/html.png";
                        }
                        else if (".epub".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/ebook.png";
                        }
                        else if ("主题文件".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/theme.png";
                        }
                        else if ("日历文件".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/calendar.png";
                        }
                        else if ("种子文件".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/torrent.png";
                        }
                        else if ("联系人文件".Contains(obj.FOPJ.FileType.ToLower()))
                        {
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/vcard.png";
                        }
                        else
                        {
                            // Any type that none of the tests match gets the generic icon.
                            IconPath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/other.png";
                        }
                    }
                    else
                    {
                        // With no file type, the generic icon path is written with backslashes and
                        // no leading separator; the full-path step below turns both forms into one
                        // absolute path.
                        IconPath = "Static\\res\\" + AppConfigDefined.ThemeName + "images\\ImagesIcon\\other.png";
                    }

                    // Auto-hide is stopped so the window stays put while the drag runs, and
                    // Topmost is saved to isTopMost so each exit path can restore it.
                    StopAutoHide();

                    isTopMost = Topmost;
                    Topmost = false;

                    // SetTopForDrag runs after Topmost is cleared, so the drag setup is applied on
                    // top of the saved state.
                    SetTopForDrag();
                    string path = (System.Threading.Thread.GetDomain().BaseDirectory.ToString()) + "\\DragIconWindow.exe";
                    // Example: base directory "C:\App\" plus "/Static/res/..." gives a mixed path
                    // that FullName below turns into "C:\App\Static\res\...".
                    string icon = (System.Threading.Thread.GetDomain().BaseDirectory.ToString()) + IconPath;

                    icon = new System.IO.FileInfo(icon).FullName;

                    // The drag icon is shown by a separate process whose window is found by the
                    // title "DragWindow".
                    IntPtr ptr = FindWindow(null, "DragWindow");
                    if (ptr == IntPtr.Zero)
                    {
                        // When no such window exists, the process is started with the quoted icon
                        // path, the word "TDrag" and the file count as arguments.
                        ExecCommand.RunTargetAppDebug(path, "\"" + icon + "\" \"TDrag\" " + obj.FOPJ.FileNum, "", false);
                    }
                    else
                    {
                        MessageArgs args = new MessageArgs();
                        args.arg1 = "001";
                        // The icon path is Base64-encoded from UTF-8 so that characters in it
                        // survive the XML serialization below.
                        args.arg2 = Convert.ToBase64String(Encoding.UTF8.GetBytes(icon));
                        args.arg3 = "";
                        args.type = 1;

                        args.nu = obj.FOPJ.FileNum;
                        // The first file name is optional; an empty or missing list leaves fN
                        // unset.
                        try { args.fN = obj.FOPJ.files[0].fileName; } catch { }
                        // The args are sent as an XML string; the receiver reads arg1, arg2, type,
                        // nu and fN from it.
                        string sArgument = XmlHelper.Serialize(args);

                        CommManager.COPYDATASTRUCT cData;
                        cData = new CommManager.COPYDATASTRUCT();
                        // dwData marks the message kind so the receiver can tell this payload from
                        // others.
                        cData.dwData = (IntPtr)100;//包含数据信息，把数据和类型区分了，也就是你定义的标识
                        byte[] data = Encoding.Default.GetBytes(sArgument);
                        // The length counts Encoding.Default bytes plus one for a terminating
                        // null.
                        cData.cbData = data.Length + 1; //字符数据的长度。
                        cData.lpdata = sArgument;       //另一个程序与限制接收的数据
                        // Sends WM_COPYDATA (0x004A) to the running icon window; SendMessage waits
                        // until that window has handled it.
                        SendMessage(ptr, 0x004A, IntPtr.Zero, ref cData);
                    }

                    log.Debug("Has Show Data");

                    // The file count is stored for usage counting and reported together with the
                    // file format.
                    int num = obj.FOPJ.files.Count;
                    //新增使用次数计算
                    ConstDefine.FileNum = num;
                    DataReportHelper.ReportJ002(obj.FOPJ.files.Count(), FileFormat);

                    // Setting "2" selects the virtual-file drag, where no temp files are written
                    // and contents are streamed on demand; any other value takes the temp-file
                    // branch below.
                    if (ConfigurationManager.AppSettings["newDrag"] == "2")
                    {
                        // The first callback clears the user-cancel flag on the UI thread; the
                        // second callback does nothing.
                        TempFileDataLanbetecObject vfdo = new TempFileDataLanbetecObject((dataObject) =>
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ConstDefine.DragCancelByUser = false;
                            }));
                        }, (dataObject) =>
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                            }));
                        });
                        // One descriptor is built per phone file; ss gathers all names for the
                        // text formats.
                        List<TempFileDataLanbetecObject.FileDescriptor> list = new List<TempFileDataLanbetecObject.FileDescriptor>();
                        StringBuilder ss = new StringBuilder();

                        // Counters are reset before the drag so progress is counted from zero for
                        // this batch.
                        ConstDefine.DragTotalNum = obj.FOPJ.files.Count();
                        ConstDefine.DragDoneNum = 0;
                        ConstDefine.DragZeroNum = 0;

                        foreach (var ff in obj.FOPJ.files)
                        {
                            // 大小为0的文件不进行拖拽
                            if (ff.fileSize > 0)
                            {
                                // Only non-empty files are added to the phone-drag window's file
                                // list; empty ones are only counted in DragZeroNum.
                                FiletransDragPhoneWindow.Instance.LfileInfos.Add(new System.IO.FileInfo(ff.fileName));
                            }
                            else
                            {
                                ConstDefine.DragZeroNum++;
                            }

                            // Names are joined with no separator, e.g. "a.txt" and "b.txt" give
                            // "a.txtb.txt".
                            ss.Append(ff.fileName);
                            list.Add(new TempFileDataLanbetecObject.FileDescriptor()
                            {
                                Length = ff.fileSize,
                                Name = ff.fileName,
                                StreamContents = (stream, result) =>
                                {
                                    // When the data object asks for this file's contents, a
                                    // cancelled drag sets ActionCode 1223 and writes nothing.
                                    if (ConstDefine.DragCancelByUser)
                                    {
                                        result.ActionCode = 1223;
                                    }
                                    else
                                    {
                                        // Zero-size files get no transfer, so the target receives
                                        // an empty file.
                                        if (ff.fileSize > 0)
                                        {
                                            // CurrentFile exposes the target stream and result to
                                            // other code while this one file is fetched; only one
                                            // file can be current at a time.
                                            ConstDefine.CurrentFile = new DragFileInfo
                                            {
                                                fileSize = ff.fileSize,
                                                fileName = ff.fileName,
                                                TargetStream = stream,
                                                CurrentActionReulst = result
                                            };

                                            // The stream is sized to the full length before any
                                            // data is fetched.
                                            stream.SetLength(ff.fileSize);

                                            // 启动传输
                                            {
                                                // Each callback captures its own loop variable ff,
                                                // so it requests the size and URI of its own file.
                                                FileInfo f = new FileInfo();
                                                f.Length = ff.fileSize;
                                                f.Uri = ff.fileUri;
                                                byte[] a = new byte[f.CalculateSize()];
                                                using (Google.Protobuf.CodedOutputStream b = new Google.Protobuf.CodedOutputStream(a))
                                                {
                                                    f.WriteTo(b);
                                                }
                                                // IsDrogTransfing is true only for the length of the
                                                // ReadFileV3Info call.
                                                ConstDefine.IsDrogTransfing = true;
                                                CommManager.LoadDll.GetInstance().ReadFileV3Info(a, f.Length);
                                                ConstDefine.IsDrogTransfing = false;
                                                // Clearing CurrentFile after the call keeps a later
                                                // file's code from seeing this file's stream.
                                                if (ConstDefine.CurrentFile != null)
                                                {
                                                    ConstDefine.CurrentFile.TargetStream = null;
                                                    ConstDefine.CurrentFile = null;
                                                }
                                            }
                                        }
                                    }
                                }
                            });
                        }
                        // The same object carries the file descriptors plus the joined names as
                        // both URL and plain-text formats, so text-only targets receive the names.
                        vfdo.SetData(list);
                        vfdo.SetData(
                                (short)DataFormats.GetDataFormat(CFSTR_INETURLA).Id
                                , Encoding.Default.GetBytes(ss.ToString()));
                        vfdo.SetData(
                                (short)DataFormats.GetDataFormat(DataFormats.Text).Id
                                , Encoding.Default.GetBytes(ss.ToString()));


                        // The cancel flag is cleared again just before the drag starts, so a
                        // cancel from an earlier drag cannot stop this one.
                        ConstDefine.DragCancelByUser = false;

                        // When this call returns, the drag has ended, and the flags, Topmost and
                        // auto-hide are put back.
                        DoDragDropOrClipboardSetDataObject(DragFile, vfdo, DragDropEffects.Copy);

                        ConstDefine.IsDrog = false;
                        Topmost = isTopMost;
                        SetAutoHide();
                    }
                    else if (ConfigurationManager.AppSettings["newDrag"] != "2")
                    {
                        {
                            #region  拖拽文件出来实现
                            // The window's buttons are disabled for the drag and are enabled again
                            // after it ends.
                            DisableFranAct(new DisableFranMessage() { Isable = false, IsBable = false, IsMiniButSet = true });
                            // The new thread only calls Dispatcher.Invoke, so the body below runs
                            // on the UI thread after the current dispatcher callback has finished.
                            Thread thRequest = new Thread(
                            () =>
                            {
                                this.Dispatcher.Invoke(new Action(() =>
                                {

                                    ConstDefine.DragCancelByUser = false;
                                    ConstDefine.DragFailed = false;
                                    // Temp copies of the phone files live in "TempDirectory" under
                                    // the system temp path, created when missing.
                                    string tempdirpath = Path.Combine(Path.GetTempPath(), "TempDirectory");
                                    if (!Directory.Exists(tempdirpath))
                                    {
                                        Directory.CreateDirectory(tempdirpath);
                                    }
                                    // A cancel tag left in the folder from before is deleted;
                                    // failure to delete is ignored.
                                    string cancletag = tempdirpath + "\\cancle.tag";
                                    try
                                    {
                                        if (File.Exists(cancletag))
                                        {
                                            File.Delete(cancletag);
                                        }
                                    }
                                    catch { }
                                    #region 先生成临时文件
                                    // lfiles collects one local path per phone file, and that list
                                    // becomes the FileDrop data.
                                    List<string> lfiles = new List<string>();
                                    foreach (var ff in obj.FOPJ.files)
                                    {
                                        // Names that would land outside the temp folder are
                                        // changed or skipped by ResolveTempFilePath, so a file
                                        // with no usable name is left out of the drag.
                                        string tempfilepath = ResolveTempFilePath(tempdirpath, ff.fileName);
                                        if (tempfilepath == null)
                                        {
                                            continue;
                                        }

                                        lfiles.Add(tempfilepath);
                                        // The path is passed to MoveFileEx with a null target
                                        // before the file is checked or created.
                                        NativeMethods.MoveFileEx(tempfilepath, null, 4);
                                        // An existing file whose length already matches the
                                        // phone's size is reused as it is. Otherwise an empty file is
                                        // created in its place so the shell has a real path to copy.
                                        if (File.Exists(tempfilepath))
                                        {
                                            if ((new System.IO.FileInfo(tempfilepath)).Length == ff.fileSize)
                                            {
                                                continue;
                                            }
                                        }
                                        // FileMode.Create truncates or creates the file, so a size
                                        // mismatch leaves an empty file; errors are ignored and
                                        // the path stays in lfiles.
                                        try
                                        {
                                            using (FileStream file = new FileStream(tempfilepath, FileMode.Create, FileAccess.ReadWrite
                                            , FileShare.ReadWrite | FileShare.Delete))
                                            {

                                            }
                                        }
                                        catch
                                        {

                                        }
                                    }
                                    #endregion

                                    // Totals are set from the phone's file count, which includes
                                    // any files skipped above.
                                    ConstDefine.DragTotalNum = obj.FOPJ.files.Count();
                                    ConstDefine.DragDoneNum = 0;
                                    ConstDefine.DragZeroNum = 0;

                                    // A screenshot from GetCap is saved in the temp folder under
                                    // MaskToken's name; any failure is ignored so the drag still
                                    // runs.
                                    try
                                    {
                                        string tempdirpath2 = Path.Combine(Path.GetTempPath(), "TempDirectory");
                                        BitmapSource snap2 = GetCap();
                                        SaveImageToFile(snap2, tempdirpath2 +
                                          "\\" + MaskToken + ".png");
                                    }
                                    catch { }

                                    // A ListView outside the visual tree acts as drag source so
                                    // the drag handlers can be attached and removed for this drag
                                    // only.
                                    var listview1 = new ListView();

                                    var dataformat1 = DataFormats.FileDrop;
                                    var data1 = new DataObject(dataformat1, lfiles.ToArray());
                                    // The Tag carries the phone file list and the matching temp
                                    // paths on the drag source.
                                    listview1.Tag = new object[] { obj.FOPJ.files, lfiles };
                                    listview1.QueryContinueDrag += new QueryContinueDragEventHandler(Lv_QueryContinueDrag);
                                    listview1.PreviewQueryContinueDrag += new QueryContinueDragEventHandler(Lv_PreviewQueryContinueDrag);
                                    listview1.GiveFeedback += new GiveFeedbackEventHandler(Lv_GiveFeedback);
                                    // The window position is saved so it can be restored after the
                                    // drag, whatever moved it.
                                    DragOldLeft = this.Left;
                                    log.Debug(string.Format("FileDrag in {0}, set {1} = this.Left, {2} = {3}",
                                        nameof(SubPortraitWindow), nameof(DragOldLeft), nameof(DragOldLeft), DragOldLeft));
                                    DragOldTop = this.Top;
                                    // A fresh GUID tags the disable and enable hit-event messages
                                    // of this drag.
                                    executeFlag = Guid.NewGuid().ToString();
                                    #region PC端鼠标操作时定时状态判定
                                    // The drag starts only when GetAsyncKeyState reports a nonzero
                                    // state for key code 1 at this moment.
                                    short keyState1 = GetAsyncKeyState(1);
                                    #endregion
                                    if (keyState1 != 0)
                                    {
                                        // Hit events are turned off for this display before the
                                        // drag, tagged with executeFlag.
                                        Messenger.Default.Send(new ChangeHitEventStatusMessage() { IsHitEvent = false, IsFromSelf = true, CurDisplayID = CurrentDisplayId, ExecuteFlag = executeFlag });
                                        try
                                        {
                                            // An EffectOwnerWindow owner is detached and closed
                                            // before the drag; a new one is created after the drag
                                            // when Owner is null.
                                            if (Owner is EffectOwnerWindow owner)
                                            {
                                                Owner = null;
                                                owner.Close();
                                                effectOwner = null;
                                            }
                                            // DoDragDrop blocks until drop or cancel; its result
                                            // is not used, and exceptions are swallowed so the
                                            // cleanup below always runs.
                                            var result1 = DragDrop.DoDragDrop(listview1, data1, DragDropEffects.Copy);
                                        }
                                        catch { }
                                    }
                                    else
                                    {
                                        // When no drag is started, the counters are reset to zero.
                                        ConstDefine.DragTotalNum = 0;
                                        ConstDefine.DragDoneNum = 0;
                                        ConstDefine.DragZeroNum = 0;
                                    }
                                    // Handlers are removed so this drag source keeps no reference
                                    // to the window's handlers.
                                    listview1.QueryContinueDrag -= new QueryContinueDragEventHandler(Lv_QueryContinueDrag);
                                    listview1.GiveFeedback -= new GiveFeedbackEventHandler(Lv_GiveFeedback);
                                    listview1.PreviewQueryContinueDrag -= new QueryContinueDragEventHandler(Lv_PreviewQueryContinueDrag);

                                    ConstDefine.IsDrog = false;
                                    // The flag is copied before the message is built, so the
                                    // enable message carries this drag's tag.
                                    string localExecuteFlag = executeFlag;
                                    if (Owner == null)
                                    {
                                        effectOwner = new EffectOwnerWindow();
                                        effectOwner.Show();
                                        Owner = effectOwner;
                                        effectOwner.CastWindow = this;
                                    }
                                    // 拖动窗体后还原
                                    this.Left = DragOldLeft;
                                    // Position restore is logged so moves during the drag can be
                                    // traced.
                                    log.Debug(string.Format("FileDrag in {0}, set this.Left = {1}, {2} = {3}",
                                        nameof(SubPortraitWindow), nameof(DragOldLeft), nameof(DragOldLeft), DragOldLeft));
                                    this.Top = DragOldTop;
                                    // Hit events are turned back on for this display using the
                                    // copied flag.
                                    Messenger.Default.Send(new ChangeHitEventStatusMessage() { IsHitEvent = true, CurDisplayID = CurrentDisplayId, ExecuteFlag = localExecuteFlag });
                                    // Buttons are re-enabled and the native side is told the drag
                                    // has ended, whether or not a drop happened.
                                    DisableFranAct(new DisableFranMessage() { Isable = true, IsBable = true, IsMiniButSet = true });
                                    LoadDll.GetInstance().SendEndDragFile();
                                    // The saved position is reset to zero once it has been
                                    // applied.
                                    DragOldLeft = 0;
                                    log.Debug(string.Format("FileDrag in {0}, set {1} = 0, {2} = {3}",
                                        nameof(SubPortraitWindow), nameof(DragOldLeft), nameof(DragOldLeft), DragOldLeft));
                                    DragOldTop = 0;
                                    // Topmost and auto-hide are restored last, after the window is
                                    // back in place.
                                    Topmost = isTopMost;
                                    SetAutoHide();
                                }));
                            }
                            );
                            // A background thread does not keep the process alive, and the
                            // apartment must be set before Start or SetApartmentState fails.
                            thRequest.IsBackground = true;
                            thRequest.SetApartmentState(ApartmentState.STA);
                            thRequest.Start();
                            #endregion 拖拽文件出来实现
                        }
                    }
                    else
                    {
                        #region  拖拽文件出来实现

                        // This branch stages placeholder files and watches for where the drop
                        // lands, then transfers into that folder.
                        Commonlib.FileDDWatcher.Instance.StartWatcher(num);
                        string tempdirpath = Path.Combine(Path.GetTempPath(), "TempDirectory");
                        if (!Directory.Exists(tempdirpath))
                        {
                            Directory.CreateDirectory(tempdirpath);
                        }
                        // Every entry gets the same path: the loop recreates "temp.download" each
                        // time, so for num = 3 the array holds three copies of one path.
                        string[] array = new string[num];
                        for (int i = 0; i < num; i++)
                        {
                            string text = Path.Combine(tempdirpath, "temp.download");
                            File.Create(text).Close();
                            array[i] = text;
                        }
                        var listview1 = new ListView();

                        var dataformat1 = DataFormats.FileDrop;
                        var data1 = new DataObject(dataformat1, array);

                        // The drag blocks until drop or cancel, and the watcher is stopped right
                        // after.
                        var result1 = DragDrop.DoDragDrop(listview1, data1, DragDropEffects.Copy);
                        Commonlib.FileDDWatcher.Instance.StopWatcher();
                        // Only a Copy result is treated as a drop; anything else sends a cancel to
                        // the phone.
                        if (result1 == DragDropEffects.Copy)
                        {
                            // The first path the watcher found tells where the placeholder was
                            // dropped; its folder becomes the transfer target.
                            string[] array2 = Commonlib.FileDDWatcher.Instance.GetTempFilePath();
                            if (array2 != null && array2.Length != 0)
                            {
                                // The placeholder is deleted and the drag-out window closed before
                                // the real transfer to that folder starts.
                                ConstDefine.Dirname = Path.GetDirectoryName(array2[0]);
                                File.Delete(array2[0]);
                                if (DragOutWindows.instance != null) DragOutWindows.Instance.Close();
                                ConstDefine.IsDrog = false;
                                log.Debug("ConstDefine.IsDrog = false");

                                TransferFileFromPhone(ConstDefine.Dirname, obj);
                            }
                            else
                            {
                                // A Copy with no path found is handled as a cancel.
                                if (DragOutWindows.instance != null) DragOutWindows.Instance.Close();
                                // The cancel command is JSON inside JSON: the FileOpenPcddJson
                                // text becomes cmd_body of a file_transfer command, wrapped in a
                                // "synergy" cmd envelope from the "pc" role.
                                FileOpenPcddJson fileOpenPc = new FileOpenPcddJson();
                                fileOpenPc.cmd = FileTran.SEND_FILE_TO_PC_CANCLE;
                                fileOpenPc.fileServerIp = "192.168.137.1";
                                fileOpenPc.fileServerPort = 8080;
                                fileOpenPc.sessionCode = ConstDefine.SessionCode;
                                fileOpenPc.FileNum = obj.FOPJ.FileNum;
                                fileOpenPc.FileType = obj.FOPJ.FileType;
                                var cmddata = new CmdDevData();
                                // The session code, file count and type are copied from the
                                // request so the phone can match the cancel to it.
                                cmddata.cmd_body = JsonHelper.SerializeObject(fileOpenPc);
                                cmddata.cmd_type = "file_transfer";
                                var data = new CmdDataJson();
                                data.msg_type = "cmd";
                                data.msg_body = cmddata;
                                data.src_role = "pc";
                                data.category = "synergy";
                                data.timestamp = LANBETECMethod.GetTimeStamp();
                                var sendMessage = JsonHelper.SerializeObject(data);
                                log.Debug("C# FilePreviewDialog" + sendMessage);
                                // The length passed is the string's character count.
                                CommManager.LoadDll.GetInstance().WebSocketSendMessage(sendMessage, sendMessage.Length, 1);
                                ConstDefine.IsDrog = false;
                                log.Debug("ConstDefine.IsDrog = false");
                            }
                        }
                        else
                        {
                            if (DragOutWindows.instance != null) DragOutWindows.Instance.Close();
                            FileOpenPcddJson fileOpenPc = new FileOpenPcddJson();
                            fileOpenPc.cmd = FileTran.SEND_FILE_TO_PC_CANCLE;
                            fileOpenPc.fileServerIp = "192.168.137.1";
                            fileOpenPc.fileServerPort = 8080;
                            fileOpenPc.sessionCode = ConstDefine.SessionCode;
                            fileOpenPc.FileNum = obj.FOPJ.FileNum;
                            fileOpenPc.FileType = obj.FOPJ.FileType;
                            var cmddata = new CmdDevData();
                            cmddata.cmd_body = JsonHelper.SerializeObject(fileOpenPc);
                            cmddata.cmd_type = "file_transfer";
                            var data = new CmdDataJson();
                            data.msg_type = "cmd";
                            data.msg_body = cmddata;
                            data.src_role = "pc";
                            data.category = "synergy";
                            data.timestamp = LANBETECMethod.GetTimeStamp();
                            var sendMessage = JsonHelper.SerializeObject(data);
                            log.Debug("C# FilePreviewDialog" + sendMessage);
                            CommManager.LoadDll.GetInstance().WebSocketSendMessage(sendMessage, sendMessage.Length, 1);
                            ConstDefine.IsDrog = false;
                            log.Debug("ConstDefine.IsDrog = false");
                        }
                        #endregion 拖拽文件出来实现
                    }
                }
                catch (Exception e)
                {
                    // Any exception in the drag setup sends the same cancel command to the phone,
                    // closes the drag-out window and clears IsDrog.
                    FileOpenPcddJson fileOpenPc = new FileOpenPcddJson();
                    fileOpenPc.cmd = FileTran.SEND_FILE_TO_PC_CANCLE;
                    fileOpenPc.fileServerIp = "192.168.137.1";
                    fileOpenPc.fileServerPort = 8080;
                    fileOpenPc.sessionCode = ConstDefine.SessionCode;
                    fileOpenPc.FileNum = obj.FOPJ.FileNum;
                    fileOpenPc.FileType = obj.FOPJ.FileType;
                    var cmddata = new CmdDevData();
                    cmddata.cmd_body = JsonHelper.SerializeObject(fileOpenPc);
                    cmddata.cmd_type = "file_transfer";
                    var data = new CmdDataJson();
                    data.msg_type = "cmd";
                    data.msg_body = cmddata;
                    data.src_role = "pc";
                    data.category = "synergy";
                    data.timestamp = LANBETECMethod.GetTimeStamp();
                    var sendMessage = JsonHelper.SerializeObject(data);
                    log.Debug("C# FilePreviewDialog" + sendMessage);
                    CommManager.LoadDll.GetInstance().WebSocketSendMessage(sendMessage, sendMessage.Length, 1);
                    // The exception message is logged and not rethrown.
                    if (DragOutWindows.instance != null) DragOutWindows.Instance.Close();
                    log.Debug("FilePreviewDialog(FilePreviewMessage obj)" + e.Message);
                    ConstDefine.IsDrog = false;
                    log.Debug("ConstDefine.IsDrog = false");
                }

                log.Debug("C# FilePreviewDialog");
            });
        }

        #region 拖拽内容出来
        //http://msdn.microsoft.com/en-us/library/ms741385.aspx

        private void Lv_PreviewQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Called each time the drag asks whether to continue; it cancels on Escape or when
            // everything is released over this window.
            log.Debug("Lv_PreviewQueryContinueDrag");
            log.Debug("Lv_PreviewQueryContinueDrag KeyStates:" + e.KeyStates);
            log.Debug("Lv_PreviewQueryContinueDrag action:" + e.Action);
            // Escape cancels the drag, informs DragOutCancedByESC, and restores Topmost and
            // auto-hide.
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
                DragOutCancedByESC();
                log.Debug("Lv_PreviewQueryContinueDrag e.EscapePressed");
                e.Handled = true;
                Topmost = isTopMost;
                SetAutoHide();
            }
            // While any mouse button or modifier key is still held, the drag goes on; only a full
            // release goes on to the drop check.
            if (e.KeyStates != DragDropKeyStates.None)
                return;

            // Releasing over this window cancels the drop, so files are not dropped back onto the
            // window they came from, and both drag flags are cleared.
            if (MouseOnWindow())
            {
                e.Action = DragAction.Cancel;
                ConstDefine.IsDrogTransfing = false;
                ConstDefine.IsDrog = false;
                e.Handled = true;
                Topmost = isTopMost;
                SetAutoHide();
            }
            log.Debug("drag window show!...");
        }

        private void Lv_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Only logs; Handled stays false, so the default drag cursors are used.
            log.Debug("Lv_GiveFeedback");
        }

        private static string ResolveTempFilePath(string dirPath, string fileName)
        {
            // Returns a full path inside dirPath for fileName, or null when no such path exists.
            try
            {
                // The base path ends with exactly one separator, so a sibling such as
                // "TempDirectory2\f" does not pass the prefix test.
                string baseDir = Path.GetFullPath(dirPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(Path.Combine(dirPath, fileName ?? ""));
                // Example with dirPath "C:\T\TempDirectory": "sub\a.txt" stays in its subfolder,
                // while "..\x.txt" resolves outside.
                if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    // A path outside the folder falls back to its last part, so "..\x.txt" becomes
                    // "C:\T\TempDirectory\x.txt".
                    full = Path.GetFullPath(Path.Combine(dirPath, Path.GetFileName(fileName ?? "")));
                }
                // A null or empty name, or one that resolves to the folder itself such as "a\..\",
                // gives null.
                if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || full.Length == baseDir.Length)
                {
                    return null;
                }
                return full;
            }
            catch (Exception)
            {
                // A name that a Windows path cannot hold, such as "a:b.txt", is skipped like one
                // outside the folder.
                return null;
            }
        }

        #endregion 拖拽内容出来
    }
}
