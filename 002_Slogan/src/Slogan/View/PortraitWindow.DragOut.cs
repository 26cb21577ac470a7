/*
 * Handles a file-preview message by picking a type icon for the incoming files, showing a separate
 * drag-icon window, and starting an OLE drag of those files out of this window. The window's icon
 * is chosen by file type, then DragIconWindow.exe is either launched with arguments or, if its
 * "DragWindow" is already open, sent the details through WM_COPYDATA. The "newDrag" app setting
 * picks the drag style. With "2", a virtual-file data object is built whose contents are pulled
 * through LoadDll only when a drop target asks for them. Otherwise, empty placeholder files are
 * made in a TempDirectory folder under the temp path and dragged as a FileDrop list from a
 * background STA thread that runs its work on the dispatcher. Progress and state go through static
 * ConstDefine fields: auto-hide and Topmost are switched off before the drag and restored after
 * it, and failures send a cancel command through WebSocketSendMessage.
 */
using Commonlib;
using Newtonsoft.Json;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Model.FileTranInfo;
using Slogan.View;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using Win32ControlInWpfWindow;
using DataFormats = System.Windows.DataFormats;
using GalaSoft.MvvmLight.Messaging;
using Slogan.View.GlobalArrange;
using Color = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Threading;
using Message = Slogan.Entity.Message;

namespace Slogan.View
{
    /// <summary>
    /// PortraitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
    {


        #region 文件拖拽发送

        /// <summary>
        /// 热区拖拽获取文件信息
        /// </summary>
        /// <param name="obj"></param>
        private void FilePreviewDialog(FilePreviewMessage obj)
        {
            // Only the active window starts a drag, so a message reaching several windows is acted
            // on once.
            if (!IsActive)
            {
                return;
            }

            // When SetCurrentWindows returns true, the method ends here and no drag, icon or
            // transfer is started.
            if (this.SetCurrentWindows())
            {
                return;
            }
            try
            {
                // IsDrog stays true for the whole drag and is cleared on each finishing path,
                // including the catch block.
                ConstDefine.IsDrog = true;
                ConstDefine.SessionCode = obj.FOPJ.sessionCode;

                // showpath is a path relative to the application base directory; it is resolved to
                // an absolute path further down before being passed to the icon window.
                string showpath = "";
                string[] imgFileTypes = new string[] { ".jpg", ".png", ".jpeg", ".bmp", ".heif", ".wbmp", ".gif", ".dng" };
                // The array named for video holds audio extensions and is mapped to music.png
                // below, while the array named for music holds video extensions and is mapped to
                // video.png, so each extension still gets the matching icon.
                string[] videoFileTypes = new string[] { ".mp3", ".m4a", ".amr", ".ogg", ".aac" };
                string[] musicFileTypes = new string[] { ".mp4", ".avi", ".3gp", ".wmv", ".mkv", ".asf", ".ts", ".flv", ".mov" };
                string[] xlsFileTypes = new string[] { ".xls", ".xlsx", ".xlm" };
                string fileType = "";
                // When FileType is missing, fileType stays empty for the report below and the
                // generic icon is used.
                if (obj != null && obj.FOPJ != null && obj.FOPJ.FileType != null)
                {
                    fileType = obj.FOPJ.FileType;
                    // Matching is by substring of the joined list, not by exact element. For
                    // example, ".png" is found inside ".jpg.png.jpeg.bmp…", so it picks the image
                    // icon, and the lower-cased type is tested against each list in turn until one
                    // contains it.
                    if (string.Join("", imgFileTypes).Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/image.png";
                    }
                    else if (string.Join("", musicFileTypes).Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/video.png";
                    }
                    else if (string.Join("", videoFileTypes).Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/music.png";
                    }
                    else if (string.Join("", xlsFileTypes).Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/xls.png";
                    }
                    else if (".apk".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/apk.png";
                    }
                    else if (".jar".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/jar.png";
                    }
                    else if (".lrc".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/lrc.png";
                    }
                    else if (".doc|.docx".Contains(obj.FOPJ.FileType.ToLower()) || ".docx".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        // The ".doc|.docx" string is tested with Contains, so ".doc" and ".docx"
                        // both match it, and so does the joined text of any shorter piece of it;
                        // the same pattern is used for ppt and htm.
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/doc.png";
                    }
                    else if ("文件夹".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/folder.png";
                    }
                    else if (".txt".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/txt.png";
                    }
                    else if (".pdf".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/pdf.png";
                    }
                    else if (".ppt|.pptx".Contains(obj.FOPJ.FileType.ToLower()) || ".pptx".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/ppt.png";
                    }
                    else if (".rar".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/rar.png";
                    }
                    else if (".zip".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/zip.png";
                    }
                    else if (".htm|.html".Contains(obj.FOPJ.FileType.ToLower()) || ".html".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/html.png";
                    }
                    else if (".epub".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/ebook.png";
                    }
                    else if ("主题文件".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/theme.png";
                    }
                    else if ("日历文件".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/calendar.png";
                    }
                    else if ("种子文件".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/torrent.png";
                    }
                    else if ("联系人文件".Contains(obj.FOPJ.FileType.ToLower()))
                    {
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/vcard.png";
                    }
                    else
                    {
                        // Any type that reaches this point without matching a list or label gets
                        // the generic icon.
                        showpath = "/Static/res/" + AppConfigDefined.ThemeName + "images/ImagesIcon/other.png";
                    }

                }
                else
                {
                    // This fallback uses backslashes and no leading separator; after concatenation
                    // with BaseDirectory, FileInfo below normalizes either form into a full path.
                    showpath = @"Static\res\" + AppConfigDefined.ThemeName + "images\\ImagesIcon\\other.png";
                }

                // Auto-hide is stopped and Topmost is cleared on this window and its owner so drop
                // targets can come to the front during the drag. The saved isTopMost is written
                // back when each drag path finishes.
                StopAutoHide();
                isTopMost = Topmost;
                if (Owner != null) Owner.Topmost = false;
                Topmost = false;
                string dragWindowPath = AppDomain.CurrentDomain.BaseDirectory + "\\DragIconWindow.exe";
                // FileInfo.FullName resolves the joined base-directory and relative path into one
                // absolute path, which is what the helper window receives.
                string final = AppDomain.CurrentDomain.BaseDirectory + showpath;
                FileInfo fileInfo = new FileInfo(final);
                final = fileInfo.FullName;
                // The helper window is found by its title only; a zero handle means it is not
                // running yet.
                IntPtr dragWindowHande = FindWindow(null, "DragWindow");
                // 显示拖拽窗口
                if (dragWindowHande == IntPtr.Zero)
                // 如果获取不到句柄，就再次显示
                {
                    // When started fresh, the helper gets three command-line arguments: the quoted
                    // icon path, the literal "TDrag", and the file count from the message.
                    ExecCommand.RunTargetAppDebug(dragWindowPath
                                            , "\"" + final + "\" \"" + "TDrag" + "\" " + obj.FOPJ.FileNum
                                            , ""
                                            , false);
                }
                else
                // 如果能够获取到句柄，那么 打开窗口
                {
                    var info = new Slogan.CommManager.MessageArgs();
                    info.arg1 = "001";
                    // The icon path is sent as Base64 of its UTF-8 bytes, so non-ASCII folder
                    // names survive the XML serialization and the ANSI byte count used below.
                    info.arg2 = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(final));
                    info.arg3 = "";
                    info.type = 1;
                    info.nu = obj.FOPJ.FileNum;
                    try
                    {
                        // An empty or null file list throws here; the empty catch leaves fN unset
                        // and the message is still sent.
                        info.fN = obj.FOPJ.files[0].fileName;
                    }
                    catch { }
                    var infos = XmlHelper.Serialize(info);
                    Slogan.CommManager.COPYDATASTRUCT cdata;
                    cdata = new Slogan.CommManager.COPYDATASTRUCT();
                    cdata.dwData = (IntPtr)100;
                    // cbData is the length of the XML in the system ANSI encoding plus one byte
                    // for the terminating null; 0x4A is WM_COPYDATA, and SendMessage blocks until
                    // the helper has handled it.
                    byte[] arr = Encoding.Default.GetBytes(infos);
                    cdata.cbData = arr.Length + 1;
                    cdata.lpdata = infos;
                    //COPYDATASTRUCT type must be value type(struct)
                    SendMessage(dragWindowHande, 0x4A, IntPtr.Zero, ref cdata);
                }
                log.Debug("Has Show Data");

                // The file count is read from the list itself rather than from FOPJ.FileNum, which
                // is only passed to the helper window and the cancel command.
                int fileNum = obj.FOPJ.files.Count;

                ConstDefine.FileNum = fileNum;
                // ReportJ002 receives the file count and the raw type string, which is empty when
                // FileType was null.
                DataReportHelper.ReportJ002(obj.FOPJ.files.Count(), fileType);

                // 启动传文件
                if ((ConfigurationManager.AppSettings["newDrag"] == "2"))
                {
                    // The first delegate handed to the data object posts a reset of
                    // DragCancelByUser to the UI thread; the second posts an empty action.
                    TempFileDataLanbetecObject fdo = new TempFileDataLanbetecObject(
                        vfdo =>
                        {
                            Dispatcher.BeginInvoke((Action)(() => ConstDefine.DragCancelByUser = false));
                        },
                        vfdo =>
                        {
                            Dispatcher.BeginInvoke((Action)(() => { }));
                        }


                        );

                    // fds collects one virtual-file descriptor per incoming file, in list order,
                    // so the drop target sees the same order as the message.
                    var fds = new List<TempFileDataLanbetecObject.FileDescriptor>();
                    // File names are appended with no separator; for example, a.txt and b.png give
                    // "a.txtb.png", and that text is registered under two formats below.
                    StringBuilder fn = new StringBuilder();

                    // The drag counters are reset before the callbacks run, so DragDoneNum counts
                    // up from zero for this drag only.
                    ConstDefine.DragTotalNum = obj.FOPJ.files.Count();
                    ConstDefine.DragDoneNum = 0;
                    ConstDefine.DragZeroNum = 0;

                    foreach (var ff in obj.FOPJ.files)
                    {
                        // 0字节文件特殊处理
                        if (ff.fileSize > 0)
                        {
                            // Only non-empty files are added to the progress window's list;
                            // zero-byte files are just counted in DragZeroNum, and their
                            // descriptor's callback writes nothing, leaving the target stream
                            // empty.
                            FiletransDragPhoneWindow.Instance.LfileInfos.Add(new FileInfo(ff.fileName));
                        }
                        else
                        {
                            ConstDefine.DragZeroNum++;
                        }
                        fn.Append(ff.fileName);
                        // Each descriptor carries the size and name up front, while the content is
                        // produced lazily by StreamContents when the drop target requests that
                        // file.
                        fds.Add(new TempFileDataLanbetecObject.FileDescriptor()
                        {
                            Length = ff.fileSize,
                            Name = ff.fileName,
                            StreamContents = (stream, result) =>
                            {
                                // A cancel raised during an earlier file makes every later
                                // callback return ERROR_CANCELLED at once, without touching the
                                // stream or the native library.
                                if (ConstDefine.DragCancelByUser)
                                {
                                    result.ActionCode = Commonlib.NativeMethods.ERROR_CANCELLED;
                                    return;
                                }

                                // 非确定文件大小，先显示拖拽窗口
                                if (ff.fileSize > 0)
                                {
                                    // 文件不是0字节
                                    Thread thread = new Thread(
                                            () =>
                                            {
                                                // The short-lived thread only posts Show to the
                                                // dispatcher, so the progress window opens on the UI
                                                // thread while this callback carries on.
                                                Dispatcher.BeginInvoke((Action)(() =>
                                                {
                                                    FiletransDragPhoneWindow.Instance.Show();
                                                    this.log.Debug("drag window show!...");
                                                }));
                                            });
                                    thread.IsBackground = true;
                                    thread.Start();

                                    // CurrentFile exposes the target stream and result in
                                    // ConstDefine while ReadFileV3Info runs, so other code can
                                    // reach them during that call.
                                    ConstDefine.CurrentFile = new DragFileInfo()
                                    {
                                        fileSize = ff.fileSize,
                                        fileName = ff.fileName,
                                        TargetStream = stream,
                                        CurrentActionReulst = result
                                    };
                                    // The stream is sized to the full file length before any data
                                    // arrives.
                                    stream.SetLength(ff.fileSize);
                                    // The request to the native library is a protobuf FileInfo
                                    // with only Length and Uri set, serialized into a buffer sized
                                    // exactly by CalculateSize.
                                    Slogan.CommManager.MessageIntefaces.FileInfo protobufFileInfoMessage = new Slogan.CommManager.MessageIntefaces.FileInfo();
                                    protobufFileInfoMessage.Length = ff.fileSize;
                                    protobufFileInfoMessage.Uri = ff.fileUri;
                                    byte[] bFileInfo = new byte[protobufFileInfoMessage.CalculateSize()];
                                    using (Google.Protobuf.CodedOutputStream output = new Google.Protobuf.CodedOutputStream(bFileInfo))
                                    {
                                        protobufFileInfoMessage.WriteTo(output);
                                    }
                                    // IsDrogTransfing is true only while ReadFileV3Info runs,
                                    // which is called synchronously here and returns before the
                                    // flag is cleared.
                                    ConstDefine.IsDrogTransfing = true;
                                    LoadDll.GetInstance().ReadFileV3Info(bFileInfo, protobufFileInfoMessage.Length);

                                    ConstDefine.IsDrogTransfing = false;
                                    // Clearing TargetStream and CurrentFile after the call means
                                    // nothing in ConstDefine keeps the stream once this callback
                                    // returns.
                                    if (ConstDefine.CurrentFile != null)
                                    {
                                        ConstDefine.CurrentFile.TargetStream = null;
                                        ConstDefine.CurrentFile = null;
                                    }
                                }

                            },
                        });
                    }

                    // SetData is called three times: the descriptor list, then the joined names
                    // under the CFSTR_INETURLA format, then the same bytes as plain text.
                    // UTF8Encoding.Default resolves to Encoding.Default, so these bytes use the
                    // system ANSI code page, not UTF-8.
                    fdo.SetData(fds);
                    // 完整拖拽路径（语音文件会被特殊处理）
                    fdo.SetData((short)DataFormats.GetDataFormat(CFSTR_INETURLA).Id, UTF8Encoding.Default.GetBytes(fn.ToString()));
                    // share 文件需要检测此类型
                    fdo.SetData((short)DataFormats.GetDataFormat(DataFormats.Text).Id, UTF8Encoding.Default.GetBytes(fn.ToString()));
                    // The cancel flag is reset again right before the drag, so a cancel left from
                    // a previous drag cannot abort the first callback.
                    ConstDefine.DragCancelByUser = false;
                    // After this call, IsDrog is cleared and Topmost and auto-hide are restored
                    // right away, in this order.
                    DoDragDropOrClipboardSetDataObject(DragFile, fdo, DragDropEffects.Copy);

                    ConstDefine.IsDrog = false;
                    if (Owner != null) Owner.Topmost = isTopMost;
                    Topmost = isTopMost;
                    SetAutoHide();
                }else if (ConfigurationManager.AppSettings["newDrag"] != "2")
                {
                    // The buttons are disabled for the drag and are enabled again by the matching
                    // call with true values after the drag ends.
                    DisableFranAct(new DisableFranMessage() { Isable = false, IsBable = false, IsMiniButSet = true, });
                    // 启动文件传输，等待执行
                    Thread testStaThread = new Thread(() =>
                    {
                        // The background thread waits 500 ms, and then all remaining work runs
                        // synchronously on the window's dispatcher through Invoke.
                        Thread.Sleep(500);
                        Dispatcher.Invoke(() =>
                        {
                            ConstDefine.DragCancelByUser = false;
                            ConstDefine.DragFailed = false;
                            // Placeholder files live in a fixed TempDirectory under the user's
                            // temp path, which is created when missing.
                            string outFileTag = Path.Combine(Path.GetTempPath(), "TempDirectory");
                            if (!Directory.Exists(outFileTag))
                            {
                                Directory.CreateDirectory(outFileTag);
                            }
                            // Deleting cancle.tag first means a marker file left from an earlier
                            // drag is not seen during this one; a failed delete is ignored.
                            string cancleFileName = outFileTag + "\\cancle.tag";
                            try
                            {
                                // 删除表示取消的Tag
                                if (File.Exists(cancleFileName))
                                {
                                    File.Delete(cancleFileName);
                                }
                            }
                            catch
                            {
                            }

                            // mes ends up with one path per name that resolves inside the folder,
                            // in incoming order; names that do not resolve are dropped, so mes can
                            // be shorter than the file list.
                            List<string> mes = new List<string>();
                            // 先把所有文件名生成出来
                            foreach (var ff in obj.FOPJ.files)
                            {
                                string FileAbsolutePath = ResolveTempFilePath(outFileTag, ff.fileName);
                                if (FileAbsolutePath == null)
                                {
                                    continue;
                                }
                                mes.Add(FileAbsolutePath);
                                // 登记在重启后删除该临时文件
                                NativeMethods.MoveFileEx(FileAbsolutePath, null, 4);
                                
                                // An existing file whose length already equals the incoming size
                                // is kept as it is and not emptied; any other existing or missing
                                // file is recreated empty below.
                                if (File.Exists(FileAbsolutePath))
                                {
                                    System.IO.FileInfo systemFileInfo = new System.IO.FileInfo(FileAbsolutePath);
                                    if (systemFileInfo.Length == ff.fileSize)
                                    {
                                        continue;
                                    }
                                }
                                
                                try
                                {
                                    // Create with an empty body leaves an empty placeholder, so a
                                    // left-over file of another size is emptied. The share flags
                                    // leave the file open to other writers and to deletion. Any
                                    // failure is swallowed, so one bad name does not stop the rest
                                    // of the list.
                                    using (FileStream fs = new FileStream(FileAbsolutePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete))
                                    {
                                    }
                                }catch{}
                                
                            }

                            // The counters are reset for this drag and hold the full incoming file
                            // count, including names skipped above.
                            ConstDefine.DragTotalNum = obj.FOPJ.files.Count();
                            ConstDefine.DragDoneNum = 0;
                            ConstDefine.DragZeroNum = 0;

                            try
                            {
                                // 传输背景
                                string directoryPath = Path.Combine(Path.GetTempPath(), "TempDirectory");
                                // A capture of the window is saved as a PNG named after MaskToken
                                // in the same temp folder; a failure is only logged and the drag
                                // still goes ahead.
                                var bs = this.GetCap();
                                SaveImageToFile(bs, directoryPath + "\\" + this.MaskToken + ".png");
                            }
                            catch (Exception ex)
                            {
                                this.log.Debug("get drag mask bg error:" + ex.Message);
                            }
                            // 开始拖拽数据
                            ListView lv = new ListView();
                            // A throwaway ListView serves as the drag source, and its Tag carries
                            // the incoming file list and the placeholder paths.
                            string dataFormat = DataFormats.FileDrop;
                            DataObject dataObject = new DataObject(dataFormat, mes.ToArray());

                            // 储存携带参数
                            lv.Tag = new object[] { obj.FOPJ.files, mes };

                            // Async拖拽的性能太低了....很多人貌似适配不了。
                            lv.QueryContinueDrag += Lv_QueryContinueDrag;
                            // 拖动可能会导致拖动窗口移动，把原始位置记录下来，拖动后回弹回原始位置
                            this.DragOldLeft = this.Left;
                            this.log.Debug(string.Format("FileDrag in {0}, set {1} = this.Left, {2} = {3}", "PortraitWindow", ConstDefine.VarNameDragOldLeft, ConstDefine.VarNameDragOldLeft, this.DragOldLeft));

                            this.DragOldTop = this.Top;
                            lv.GiveFeedback += Lv_GiveFeedback;
                            lv.PreviewQueryContinueDrag += Lv_PreviewQueryContinueDrag;

                            // A new GUID tags this drag, and the same value is sent with both the
                            // disable and the re-enable hit-event messages.
                            executeFlag = System.Guid.NewGuid().ToString();
                            // 0x0001	参数所定义的虚拟键是否被按过
                            // 0x8000	secified virtual key is down
                            short state = GetAsyncKeyState(1);
                            // Virtual key 1 is the left mouse button; GetAsyncKeyState returns
                            // nonzero when it is down or was pressed since the last call. If the
                            // button is already up, no drag starts and the counters are zeroed.
                            if (state != 0)
                            {
                                // Hit events are turned off before DoDragDrop and turned back on
                                // after it with the same ExecuteFlag.
                                Messenger.Default.Send<ChangeHitEventStatusMessage>(new ChangeHitEventStatusMessage() { IsHitEvent = false, IsFromSelf = true, CurDisplayID = this.CurrentDisplayId ,ExecuteFlag = executeFlag });
                                // Remove border
                                try
                                {
                                    // An EffectOwnerWindow owner is detached and closed before the
                                    // drag; a new one is created after the drag when Owner is
                                    // null.
                                    EffectOwnerWindow ew = this.Owner as EffectOwnerWindow;
                                    if (ew != null)
                                    {
                                        this.Owner = null;
                                        ew.Close();
                                        this.effectOwner = null;
                                    }
                                    // Launch drag
                                    // 一些Win7系统直接崩溃了？？？
                                    DragDropEffects dragDropEffect = DragDrop.DoDragDrop(lv,
                                                        dataObject,
                                                        DragDropEffects.Copy);
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                // 鼠标已经离开拖动
                                ConstDefine.DragTotalNum = 0;
                                ConstDefine.DragDoneNum = 0;
                                ConstDefine.DragZeroNum = 0;
                            }


                            // CheckUP gets the field mousePoint after the drag has ended.
                            CheckUP(mousePoint);

                            // 拖拽结束,释放内存
                            lv.QueryContinueDrag -= Lv_QueryContinueDrag;
                            lv.GiveFeedback -= Lv_GiveFeedback;
                            lv.PreviewQueryContinueDrag -= Lv_PreviewQueryContinueDrag;
                            // The three handlers are removed before the ListView goes out of
                            // scope, so they cannot fire for this drag again.
                            LeftKeyDown = false;
                            ConstDefine.IsDrog = false;
                            // originalFlag captures executeFlag before the owner is recreated, and
                            // this copy is what the re-enable message carries.
                            string originalFlag = executeFlag;
                            {
                                if (this.Owner == null)
                                {
                                    this.effectOwner = new EffectOwnerWindow();
                                    this.effectOwner.Show();
                                    this.Owner = this.effectOwner;
                                    this.effectOwner.CastWindow = this;
                                }
                            }
                            this.Left = this.DragOldLeft;
                            this.log.Debug(string.Format("FileDrag in {0}, set this.Left = {1}, {2} = {3}", "PortraitWindow", ConstDefine.VarNameDragOldLeft, ConstDefine.VarNameDragOldLeft, this.DragOldLeft));

                            this.Top = this.DragOldTop;
                            {
                                Messenger.Default.Send<ChangeHitEventStatusMessage>(new ChangeHitEventStatusMessage() { IsHitEvent = true, CurDisplayID = this.CurrentDisplayId ,ExecuteFlag = originalFlag});
                            }

                            // NewFiletransCloseOtherMessage is broadcast after hit events are
                            // turned back on and before the buttons are enabled again.
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new NewFiletransCloseOtherMessage());

                            DisableFranAct(new DisableFranMessage() { Isable = true, IsBable = true, IsMiniButSet = true, });
                                // ShowPrev会在这里关闭
                                LoadDll.GetInstance().SendEndDragFile();

                            // Zero in DragOldLeft and DragOldTop marks that no drag position is
                            // being held.
                            this.DragOldLeft = 0;
                            this.log.Debug(string.Format("FileDrag in {0}, set {1} = 0, {2} = {3}", "PortraitWindow", ConstDefine.VarNameDragOldLeft, ConstDefine.VarNameDragOldLeft, this.DragOldLeft));

                            this.DragOldTop = 0;

                            try
                            {
                                // Activation and bringing the mask window to the foreground are
                                // tried after each drag; a failure, such as a mask window without
                                // a handle, is ignored.
                                this.Activate();
                                IntPtr maskHandle = new WindowInteropHelper(this.maskWindows).Handle;
                                SetForegroundWindow(maskHandle);
                            }
                            catch
                            {
                            }
                            // Topmost is restored last, then auto-hide is switched back on,
                            // mirroring the steps taken before the drag began.
                            if (Owner != null) Owner.Topmost = isTopMost;
                            Topmost = isTopMost;
                            SetAutoHide();
                        });
                    }
                    );
                    testStaThread.IsBackground = true;
                    // The thread is created as STA, but its drag work runs on the window's
                    // dispatcher thread through Invoke.
                    testStaThread.SetApartmentState(ApartmentState.STA);
                    testStaThread.Start();
                }else // 自定义的拖拽功能
                {
                    Commonlib.FileDDWatcher.Instance.StartWatcher(fileNum);

                    // ./TempDirectory
                    string outFileTag = Path.Combine(Path.GetTempPath(), "TempDirectory");
                    if (!Directory.Exists(outFileTag))
                    {
                        Directory.CreateDirectory(outFileTag);
                    }
                    // 必然放在第一个位置
                    string[] filePaths = new string[fileNum];

                    for (int i = 0; i < fileNum; i++)
                    {
                        string FileAbsolutePath = Path.Combine(outFileTag, "temp.download");
                        File.Create(FileAbsolutePath).Close();
                        filePaths[i] = FileAbsolutePath;
                    }

                    ListView lv = new ListView();
                    string dataFormat = DataFormats.FileDrop;
                    DataObject dataObject = new DataObject(dataFormat, (object)filePaths);

                    DragDropEffects dragDropEffect = DragDrop.DoDragDrop(lv,
                                            dataObject,
                                            DragDropEffects.Copy);

                    Commonlib.FileDDWatcher.Instance.StopWatcher();
                    if (dragDropEffect == DragDropEffects.Copy)
                    {
                        // 拖拽成功
                        string[] outfiles = Commonlib.FileDDWatcher.Instance.GetTempFilePath();

                        if (outfiles != null && outfiles.Length > 0)
                        {
                            ConstDefine.Dirname = Path.GetDirectoryName(outfiles[0]);
                            File.Delete(outfiles[0]);

                            if (DragOutWindows.instance != null) DragOutWindows.Instance.Close();
                            ConstDefine.IsDrog = false;
                            log.Debug("ConstDefine.IsDrog = false");

                            // 拖拽成功，开始传送
                            TransferFileFromPhone(ConstDefine.Dirname, obj);
                        }
                        else
                        {
                            if (DragOutWindows.instance != null) DragOutWindows.Instance.Close();
                            FileOpenPcddJson fileOpenPcddJson = new FileOpenPcddJson();
                            fileOpenPcddJson.cmd = FileTran.SEND_FILE_TO_PC_CANCLE;
                            fileOpenPcddJson.fileServerIp = "192.168.137.1";
                            fileOpenPcddJson.fileServerPort = 8080;
                            fileOpenPcddJson.sessionCode = ConstDefine.SessionCode;
                            fileOpenPcddJson.FileNum = obj.FOPJ.FileNum;
                            fileOpenPcddJson.FileType = obj.FOPJ.FileType;
                            CmdDevData cmdDataDev = new CmdDevData();
                            cmdDataDev.cmd_body = JsonHelper.SerializeObject(fileOpenPcddJson);
                            cmdDataDev.cmd_type = "file_transfer";
                            CmdDataJson cmdDataJson = new CmdDataJson();
                            cmdDataJson.msg_type = "cmd";
                            cmdDataJson.msg_body = cmdDataDev;
                            cmdDataJson.src_role = "pc";
                            cmdDataJson.category = "synergy";
                            cmdDataJson.timestamp = LANBETECMethod.GetTimeStamp();
                            string sendJson = JsonHelper.SerializeObject(cmdDataJson);
                            log.Debug("C# FilePreviewDialog" + sendJson);
                            LoadDll.GetInstance().WebSocketSendMessage(sendJson, sendJson.Length, 1);
                            ConstDefine.IsDrog = false;
                            log.Debug("ConstDefine.IsDrog = false");
                        }
                    }
                    else
                    {
                        if (DragOutWindows.instance != null) DragOutWindows.Instance.Close();
                        FileOpenPcddJson fileOpenPcddJson = new FileOpenPcddJson();
                        fileOpenPcddJson.cmd = FileTran.SEND_FILE_TO_PC_CANCLE;
                        fileOpenPcddJson.fileServerIp = "192.168.137.1";
                        fileOpenPcddJson.fileServerPort = 8080;
                        fileOpenPcddJson.sessionCode = ConstDefine.SessionCode;
                        fileOpenPcddJson.FileNum = obj.FOPJ.FileNum;
                        fileOpenPcddJson.FileType = obj.FOPJ.FileType;
                        CmdDevData cmdDataDev = new CmdDevData();
                        cmdDataDev.cmd_body = JsonHelper.SerializeObject(fileOpenPcddJson);
                        cmdDataDev.cmd_type = "file_transfer";
                        CmdDataJson cmdDataJson = new CmdDataJson();
                        cmdDataJson.msg_type = "cmd";
                        cmdDataJson.msg_body = cmdDataDev;
                        cmdDataJson.src_role = "pc";
                        cmdDataJson.category = "synergy";
                        cmdDataJson.timestamp = LANBETECMethod.GetTimeStamp();
                        string sendJson = JsonHelper.SerializeObject(cmdDataJson);
                        log.Debug("C# FilePreviewDialog" + sendJson);
                        LoadDll.GetInstance().WebSocketSendMessage(sendJson, sendJson.Length, 1);
                        // 拖拽取消
                        // 关闭临时文件
                        ConstDefine.IsDrog = false;
                        log.Debug("ConstDefine.IsDrog = false");
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch sends the same cancel command as the failure path, then closes
                // DragOutWindows and clears IsDrog. It only sees exceptions raised before this
                // method returns; work on the background thread or in the drop-target callbacks is
                // outside it.
                FileOpenPcddJson fileOpenPcddJson = new FileOpenPcddJson();
                fileOpenPcddJson.cmd = FileTran.SEND_FILE_TO_PC_CANCLE;
                fileOpenPcddJson.fileServerIp = "192.168.137.1";
                fileOpenPcddJson.fileServerPort = 8080;
                fileOpenPcddJson.sessionCode = ConstDefine.SessionCode;
                fileOpenPcddJson.FileNum = obj.FOPJ.FileNum;
                fileOpenPcddJson.FileType = obj.FOPJ.FileType;
                CmdDevData cmdDataDev = new CmdDevData();
                cmdDataDev.cmd_body = JsonHelper.SerializeObject(fileOpenPcddJson);
                cmdDataDev.cmd_type = "file_transfer";
                CmdDataJson cmdDataJson = new CmdDataJson();
                cmdDataJson.msg_type = "cmd";
                cmdDataJson.msg_body = cmdDataDev;
                cmdDataJson.src_role = "pc";
                cmdDataJson.category = "synergy";
                cmdDataJson.timestamp = LANBETECMethod.GetTimeStamp();
                string sendJson = JsonHelper.SerializeObject(cmdDataJson);
                log.Debug("C# FilePreviewDialog" + sendJson);
                LoadDll.GetInstance().WebSocketSendMessage(sendJson, sendJson.Length, 1);
                if (DragOutWindows.instance != null) DragOutWindows.Instance.Close();
                log.Debug("FilePreviewDialog(FilePreviewMessage obj)" + ex.Message);
                ConstDefine.IsDrog = false;
                log.Debug("ConstDefine.IsDrog = false");
            }

            // This log line runs after every path except the two early returns at the top.
            log.Debug("C# FilePreviewDialog");

        }


        /// <summary>
        /// 生成位于临时目录内的文件路径，名称中的目录部分会被去掉
        /// </summary>
        private static string ResolveTempFilePath(string baseDir, string fileName)
        {
            // Returns an absolute path for fileName inside baseDir, or null. Suppose baseDir is
            // C:\T\TempDirectory: "a.txt" gives C:\T\TempDirectory\a.txt, and "..\x.txt" first
            // resolves to C:\T\x.txt, which is outside, so the second attempt yields
            // C:\T\TempDirectory\x.txt.
            try
            {
                // Trimming and then appending one separator makes the prefix test exact; a sibling
                // folder such as C:\T\TempDirectoryX cannot pass as being inside
                // C:\T\TempDirectory\.
                string basePath = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // Path.Combine returns fileName unchanged when it is rooted, such as D:\y.txt; the
                // prefix test then fails and the second attempt keeps only "y.txt".
                string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName ?? string.Empty));
                // Requiring a longer path excludes the folder itself, which is what a null or
                // empty name resolves to. The comparison ignores case because Windows paths do,
                // and a name with a subfolder, such as "sub\b.txt", passes as given.
                if (fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    return fullPath;
                }
                // The fallback keeps only the last segment of the name, so any ".." parts or drive
                // prefix are dropped before resolving again.
                fullPath = Path.GetFullPath(Path.Combine(basePath, Path.GetFileName(fileName ?? string.Empty)));
                if (fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    return fullPath;
                }
                // Null is returned when even the bare name does not resolve to something below the
                // folder, such as an empty name or one ending in a separator.
                return null;
            }
            catch (Exception)
            {
                // A name that a Windows path cannot hold, such as "a:b.txt", is skipped like one
                // outside the folder.
                return null;
            }
        }

        #endregion
    }
}
