/*
 * Handles files and images dropped onto the portrait window and copies each one to a target path.
 * PC_DragEnter tags each drag in LastDragContent. PC_MouseDrop skips drags tagged "text" or
 * arriving while ConstDefine.IsDrog is set, moves the window aside, and on a background thread
 * picks one of three copy routines from the data formats present. Each routine builds a list of
 * (file, size) entries and gets matching target paths from WFileIO.getLastBatchPath. It shows a
 * loading mask, copies only when the target lacks the expected length, and then checks that
 * length. Shared state is the static ConstDefine flags and
 * FiletransDragPhoneWindow.Instance.LfileInfos.
 */
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Messaging;
using Slogan;
using Slogan.CommManager;
using Slogan.Definition.DataModels;
using Slogan.Entity;
using Slogan.Entity.Interface;
using Slogan.Entity.Message;
using Slogan.lan;
using Slogan.Model.FileTranInfo;
using Slogan.Qrcode;
using Slogan.Util;
using Slogan.View;
using Slogan.View.DragMask;
using Slogan.View.GlobalArrange;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;


/// <summary>
/// Reads a dropped data stream as UTF-8 text so the drop handler can tell whether a format carries
/// any content.
/// </summary>
public class _StreamToString
{
    /// <summary>
    /// A null stream gives "", which callers read as "no data". The stream is rewound before
    /// reading, so it must support seeking. Disposing the reader also disposes the stream, so the
    /// caller cannot read that stream again afterwards.
    /// </summary>
    public static string StreamToString(System.IO.Stream stream)
    {
        if (stream == null)
            return "";
        stream.Position = 0;
        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
        {
            return reader.ReadToEnd();
        }
    }
}
namespace Slogan.View
{
    public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
    {





        private void PC_MouseDrop(object sender, DragEventArgs e)
        {
            // A drag tagged "text" is ignored, and the tag is cleared so it does not affect the
            // next drag.
            if (LastDragContent == "text")
            {
                LastDragContent = null;
                return;
            }
            // Only one drop is handled at a time. IsDrog stays true until the chosen copy routine
            // finishes or fails.
            if (ConstDefine.IsDrog)
            {
                return;
            }

            // Clears any earlier cancel so the copy loops below start running.
            ConstDefine.DragCancelByUser = false;
            // Snapshot of ExcuteFlag at drop time. It is passed to the copy routine and sent back
            // when hit events are re-enabled, even if the field changes meanwhile.
            string tmpFlag = ExcuteFlag;
            // The window position is saved so it can be restored once the copy is done. A negative
            // coordinate is replaced by a point 128 pixels left of or above screen centre, e.g.
            // ScreenCenterX 960 gives oldLeft 832.
            double oldLeft = this.Left;
            double oldTop = this.Top;
            try
            {
               if (oldLeft<0)
                   oldLeft= PowerPointControler.ScreenCenterX - 128;
                if (oldTop < 0)
                    oldTop = PowerPointControler.ScreenCenterY - 128;
            }
            catch (Exception ex)
            {
                // The fallback puts both coordinates at the centred position.
                log.Warn("PortraitWindow Get Invalid position of current window.");
                oldLeft = PowerPointControler.ScreenCenterX - 128;
                oldTop = PowerPointControler.ScreenCenterY - 128;
            }

            

            // Moves the window up and left by one and a half times its size, e.g. Left 500 with
            // Width 256 becomes 116. The saved position is restored after the copy.
            this.Left = this.Left - this.Width * 1.5;
            this.Top = this.Top - this.Height * 1.5;
            // Turns off hit events for this display while the drop is processed. They are turned
            // back on from the worker thread at the end.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new ChangeHitEventStatusMessage() { IsHitEvent = false, CurDisplayID = CurrentDisplayId });
            // DragZeroNum counts entries of size zero that the copy routines skip.
            ConstDefine.IsDrog = true;
            ConstDefine.DragZeroNum = 0;
            // Format detection and copying run off the UI thread. Window changes are sent back
            // through Dispatcher.BeginInvoke.
            Thread tb = new Thread(delegate ()
            {
                {
                    // Formats are probed in this order, and the first present one whose stream
                    // reads as non-empty text wins.
                    string[] fileNames = { "Image", "ImageX", "FileNameW" };
                    bool dragSuc = false;
                    string successfulType = "";
                    bool hasImage = false;
                    foreach (string fileName in fileNames)
                    {

                        if (!e.Data.GetDataPresent(fileName))
                            continue;

                        Stream fileStream = e.Data.GetData(fileName) as System.IO.Stream;
                        string fileString = _StreamToString.StreamToString(fileStream);
                        var images = e.Data.GetImages();
                        // hasImage is recomputed for each present format, so it reflects the last
                        // format examined before the loop ends.
                        hasImage = images != null && images.Count > 0;
                        // An empty or missing stream moves on to the next format.
                        if (String.IsNullOrEmpty(fileString))
                        {
                            continue;
                        }
                        else
                        {
                            dragSuc = true;
                            successfulType = fileName;
                            break;
                        }
                    }

                    // Image or ImageX text goes to image_string and FileNameW text to
                    // files_string. With no text found, images from GetImages go to image and
                    // anything else to files_string.
                    if (dragSuc)
                    {
                        if (successfulType == "Image" || successfulType == "ImageX") image_string(oldLeft, oldTop, e, tmpFlag);
                        if (successfulType == "FileNameW") files_string(oldLeft, oldTop, e, tmpFlag);
                    }
                    else
                    {
                        
                        if (hasImage)
                            image(oldLeft, oldTop, e, tmpFlag);
                        else
                            files_string(oldLeft, oldTop, e, tmpFlag);
                    }

                    // Runs on the UI thread at Background priority. It restores the saved position
                    // and clears the pending file list, ignoring any failure to clear it.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Left = oldLeft;
                        this.Top = oldTop;
                        try
                        {
                            FiletransDragPhoneWindow.Instance.LfileInfos.Clear();
                        }
                        catch
                        {
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    // Re-enables hit events for this display and carries back the flag captured at
                    // drop time.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new ChangeHitEventStatusMessage() { IsHitEvent = true, CurDisplayID = CurrentDisplayId, ExecuteFlag = tmpFlag });

                    // Clears the "file" tag set by PC_DragEnter so the next drag starts without
                    // it.
                    if (LastDragContent == "file")
                    {
                        LastDragContent = null;
                        return;
                    }

                    } 
            });
            // A background thread does not keep the process alive if the app exits mid-copy.
            tb.IsBackground = true;
            tb.Start();
        }

        /// <summary>
        /// Copies files listed through WFileIO. fileString is parsed by fsio, and the resulting
        /// fsio.FS entries pair by index with the target paths from getLastBatchPath. Each entry is
        /// copied through ReadFileV3Info into a truncated target stream, then checked by length.
        /// </summary>
        private void files_string(double oldLeft,double oldTop, DragEventArgs e, String tmpFlag)
        {
            // WFileIO is created with Global.MacCode. It parses the file list and supplies the
            // batch of target paths.
            UtilClass.WFileIO fsio = new UtilClass.WFileIO(Global.MacCode);
            string fileString = "";
            // i indexes paths in step with the fsio.FS entries. It is reset after parsing because
            // parseFromFileString takes it by reference.
            int i = 0;
            {
                LastFileString = fileString;
                fsio.printMessage("get file pathList===========" + fileString);
                List<string> paths = new List<string>();
                try
                {
                    // Queued to the UI thread and run asynchronously. It adds every dropped path
                    // that is not a directory to the pending list, so it may run after the copy
                    // loop has begun.
                    Dispatcher.BeginInvoke(new Action(() => {

                        if (e.Data.GetDataPresent(DataFormats.FileDrop))
                            foreach (string file in ((string[])e.Data.GetData(DataFormats.FileDrop)))
                            {
                                System.IO.FileAttributes attr = System.IO.File.GetAttributes(file);
                                //判断是否为文件夹
                                if ((attr & System.IO.FileAttributes.Directory) != System.IO.FileAttributes.Directory)
                                {
                                    FiletransDragPhoneWindow.Instance.LfileInfos.Add(new System.IO.FileInfo(file));
                                }

                            }
                    }));
                   
                    fsio.parseFromFileString(fileString, ref i);
                    // paths[i] is the target for the i-th fsio.FS entry, so both lists must have
                    // the same order.
                    paths = fsio.getLastBatchPath();
                    i = 0;
                    foreach (FilesContentFormPhone ff in fsio.FS)
                    {
                        FileStream fileStream = null;

                        // A cancel seen before an entry stops the loop and refuses the drop
                        // effect.
                        if (ConstDefine.DragCancelByUser)
                        {
                            e.Effects = System.Windows.DragDropEffects.None;
                            e.Handled = true;
                            break;
                        }
                        // Entries of size zero are not copied. They only increase DragZeroNum.
                        if (ff.fileSize > 0)
                        {

                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                FiletransDragPhoneWindow.Instance.LfileInfos.Add(new System.IO.FileInfo(ff.fileName));

                            }));

                            // A separate thread updates the mask with the base64 of the UTF-8
                            // target path and the size, then shows the loading mask for MaskToken.
                            // E.g. path "a.txt" is sent as "YS50eHQ=".
                            Thread Tshowloading = new Thread(delegate (object param)
                            {
                                //显示遮罩

                                object[] param1 = param as object[];
                                PosMessageArgs posinfo = new PosMessageArgs();
                                var strLang = Convert.ToBase64String(Encoding.UTF8.GetBytes(param1[0] as string));
                                posinfo.arg1 = "F003";//显示文件拖放的div
                                posinfo.arg2 = strLang;
                                posinfo.arg3 = ((long)param1[1]).ToString();
                                DragMaskMessage of1 = new DragMaskMessage();
                                of1.UpdateMessageInfo = posinfo;
                               
                                Messenger.Default.Send(of1, this.MaskToken);
                                Messenger.Default.Send(new ShowOtherLoadingMaskMessage
                                {
                                    ViewToken = this.MaskToken
                                });
                            });
                            // The path and size are passed as an object array. The size is boxed
                            // as a long and unboxed with a (long) cast in the thread.
                            Tshowloading.Start(new object[] { paths[i], ff.fileSize });



                            // dfmDragOk means a copy is needed. It becomes false when the target
                            // already exists with exactly ff.fileSize bytes, e.g. 1048576 on disk
                            // against 1048576 expected.
                            bool dfmDragOk = true;
                            if (File.Exists(paths[i]))
                                if (new System.IO.FileInfo(paths[i]).Length == ff.fileSize)
                                    dfmDragOk = false;

                            if (dfmDragOk)
                            {
                                //发送隐藏绿色光框的消息,广播到每个电脑
                                CommManager.LoadDll.GetInstance().SendStartDragFile();


                                // The target is opened or created and then truncated to zero.
                                // Other handles may still read, write or delete it during the
                                // transfer.
                                using (fileStream = new FileStream(paths[i], FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read | FileShare.Write | FileShare.Delete))
                                {

                                    ActionResult as1 = new ActionResult();
                                    fileStream.SetLength(0);
                                    // ConstDefine.CurrentFile holds the target stream, size and
                                    // name while ReadFileV3Info runs. It is cleared after the size
                                    // check.
                                    ConstDefine.CurrentFile = new DragFileInfo() { fileSize = ff.fileSize, fileName = ff.fileName, TargetStream = fileStream, CurrentActionReulst = as1 };
                                    FileInfo fil = new FileInfo();
                                    fil.Length = ff.fileSize;
                                    fil.Uri = ff.fileUri;
                                    // The protobuf FileInfo (not System.IO) carries Length and
                                    // Uri. It is serialized into a buffer sized exactly by
                                    // CalculateSize.
                                    byte[] VJoinMsgdata = new byte[fil.CalculateSize()];
                                    using (Google.Protobuf.CodedOutputStream stream = new Google.Protobuf.CodedOutputStream(VJoinMsgdata))
                                    {
                                        fil.WriteTo(stream);
                                    }
                                    // IsDrogTransfing is true only for the duration of the
                                    // ReadFileV3Info call.
                                    ConstDefine.IsDrogTransfing = true;
                                    CommManager.LoadDll.GetInstance().ReadFileV3Info(VJoinMsgdata, fil.Length);
                                    ConstDefine.IsDrogTransfing = false;
                                }

                            }

                            // Verification runs after a cancel, or when the target length differs
                            // from ff.fileSize.
                            if (ConstDefine.DragCancelByUser || !(new System.IO.FileInfo(paths[i]).Length == ff.fileSize))
                            {
                                try
                                {
                                    // A target that already has the expected length counts as done
                                    // despite the cancel flag. The flag is cleared, i advances,
                                    // and the next entry is processed.
                                    if (File.Exists(paths[i]))
                                        if (new System.IO.FileInfo(paths[i]).Length == ff.fileSize)
                                        {

                                            ConstDefine.DragCancelByUser = false;
                                            i++;
                                            continue;
                                        }
                                        else
                                        {
                                            //文件大小不符，则删除
                                            try
                                            {
                                                // A target with the wrong size is deleted, and a
                                                // failed delete is ignored.
                                                File.Delete(paths[i]);
                                            }
                                            catch (Exception)
                                            {

                                            }
                                        }

                                    // DisConnectFileMessage is sent only for a size mismatch, not
                                    // when the user already cancelled.
                                    if (!ConstDefine.DragCancelByUser)
                                    {
                                        log.Debug("DisConnectFileMessage;");
                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DisConnectFileMessage>(new DisConnectFileMessage());

                                    }
                                    // Setting the cancel flag keeps i unchanged and stops the loop
                                    // at the next entry.
                                    ConstDefine.DragCancelByUser = true;
                                }
                                catch { ConstDefine.DragCancelByUser = true; }
                            }

                            if (ConstDefine.CurrentFile != null)
                            {
                                ConstDefine.CurrentFile.TargetStream = null;
                                ConstDefine.CurrentFile = null;
                            }
                        }
                        else
                            ConstDefine.DragZeroNum++;
                        // i advances only while not cancelled, keeping paths[i] aligned with the
                        // current entry.
                        if (!ConstDefine.DragCancelByUser)
                            i++;


                    }
                    // Releasing IsDrog lets PC_MouseDrop accept the next drop.
                    ConstDefine.IsDrog = false;

                }
                catch (Exception exx)
                {
                    // On any exception the pending list is cleared and IsDrog is reset.
                    ConstDefine.IsDrog = false;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FiletransDragPhoneWindow.Instance.LfileInfos.Clear();
                    }));
                }



            }
        }

        /// <summary>
        /// Copies image files from GetImages. Each image's file names that exist on disk become
        /// entries sized by their length. Target paths come from WFileIO after fsio.FS is set to
        /// these entries. Each file is copied inside the HeyCast_Mulit_SetFileShared callback and
        /// then checked by length, as in files_string.
        /// </summary>
        private void image(double oldLeft, double oldTop, DragEventArgs e, String tmpFlag)
        {
            int i = 0;

            // LastFileString is taken from the UnicodeText format and is only logged here.
            LastFileString = e.Data.GetData(DataFormats.UnicodeText) as string;
            log.Debug("files_string get file pathList===========" + LastFileString);
            List<FilesContentFormPhone> files;
            try
            {
                List<string> paths = new List<string>();

                Dispatcher.BeginInvoke(new Action(() => {

                    if (e.Data.GetDataPresent(DataFormats.FileDrop))
                        foreach (string file in ((string[])e.Data.GetData(DataFormats.FileDrop)))
                        {
                            System.IO.FileAttributes attr = System.IO.File.GetAttributes(file);
                            //判断是否为文件夹
                            if ((attr & System.IO.FileAttributes.Directory) != System.IO.FileAttributes.Directory)
                            {
                                log.Debug("image Get DataFormats.FileDrop :" + file);
                                FiletransDragPhoneWindow.Instance.LfileInfos.Add(new System.IO.FileInfo(file));
                            }

                        }
                }));

                var ret = e.Data.GetImages();
                files = new List<FilesContentFormPhone>();

                ConstDefine.DragZeroNum = 0;
                foreach (var image in ret)
                {

                    // One image may yield several file names. Only non-empty names of existing
                    // files become entries.
                    var strFileNames = image.GetFileNames();

                    foreach (string item in strFileNames)
                    {
                        if (!string.IsNullOrEmpty(item) && File.Exists(item))
                        {
                            // The file is opened for reading only, to read its length.
                            using (FileStream fs = new FileStream(item, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                // The entry size is the stream length, e.g. a 2048-byte file gives
                                // fileSize 2048.
                                FilesContentFormPhone ff = new FilesContentFormPhone(item, fs.Length);
                                files.Add(ff);
                                try
                                {
                                    log.Debug("FileInfos:" + fs.Name);
                                    // A failure to add to the pending list is ignored so that it
                                    // does not drop the entry.
                                    FiletransDragPhoneWindow.Instance.LfileInfos.Add(new System.IO.FileInfo(fs.Name));
                                }
                                catch
                                { }
                            }
                        }
                        
                    }
                }

             
               

                    UtilClass.WFileIO fsio = new UtilClass.WFileIO(Global.MacCode);
                    // FS must be set before getLastBatchPath so the paths are generated for these
                    // entries.
                    fsio.FS = files;
                    paths = fsio.getLastBatchPath();
                    i = 0;
                    log.Debug("image files.Count:" + files.Count);
                    foreach (FilesContentFormPhone ff in files)
                    {
                        if (ConstDefine.DragCancelByUser)
                        {
                            e.Effects = System.Windows.DragDropEffects.None;
                            e.Handled = true;
                            break;
                        }
                        if (ff.fileSize > 0)
                        {

                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                FiletransDragPhoneWindow.Instance.LfileInfos.Add(new System.IO.FileInfo(ff.fileName));

                            }));

                            Thread Tshowloading = new Thread(delegate (object param)
                            {
                                //显示遮罩
                                object[] param1 = param as object[];
                                PosMessageArgs posinfo = new PosMessageArgs();
                                var strLang = Convert.ToBase64String(Encoding.UTF8.GetBytes(param1[0] as string));
                                posinfo.arg1 = "F003";//显示文件拖放的div
                                posinfo.arg2 = strLang;
                                posinfo.arg3 = ((long)param1[1]).ToString();
                                DragMaskMessage of1 = new DragMaskMessage();
                                of1.UpdateMessageInfo = posinfo;

                                Messenger.Default.Send(of1, this.MaskToken);
                                Messenger.Default.Send(new ShowOtherLoadingMaskMessage
                                {
                                    ViewToken = this.MaskToken
                                });
                            });
                            Tshowloading.Start(new object[] { paths[i], ff.fileSize });



                            bool dfmDragOk = true;
                            log.Debug("paths :" + paths[i] + " -size:" + ff.fileSize);
                            if (File.Exists(paths[i]))
                                if (new System.IO.FileInfo(paths[i]).Length == ff.fileSize)
                                {
                                    log.Debug("执行拖放操作,最终文件已存在,无需再拷贝:" + paths[i]);
                                    dfmDragOk = false;
                                }

                            if (dfmDragOk)
                            {
                                //发送隐藏绿色光框的消息,广播到每个电脑
                                CommManager.LoadDll.GetInstance().SendStartDragFile();
                                log.Info("recieve path" + ff.fileUri);
                                // The callback ignores its path argument. It reads from DfmPath
                                // plus the URI with "/" turned into "\", e.g. DfmPath "C:\d" and
                                // URI "x/a.png" give "C:\d\x\a.png".
                                var ft1 = CommManager.LoadDll.GetInstance().HeyCast_Mulit_SetFileShared(ff.fileUri, (string path) =>
                                {
                                    path = ConstDefine.DfmPath + "\\" + ff.fileUri.Replace("/", "\\");
                                    log.Info("PortraitWindow File needDownload path :" + path);
                                    // The copy uses 4194304-byte chunks (1024 × 4096) until Read
                                    // returns 0.
                                    int size = 1024 * 4096;
                                    byte[] bytes = new byte[size];
                                    int numBytes = 0;

                                    using (Stream file = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                    {
                                        string NewPath = paths[i];
                                        ActionResult as1 = new ActionResult();
                                        // Here CurrentFile.TargetStream holds the source stream,
                                        // not the target.
                                        ConstDefine.CurrentFile = new DragFileInfo() { fileSize = ff.fileSize, fileName = ff.fileName, TargetStream = file, CurrentActionReulst = as1 };
                                        // The target is opened or created without truncation, and
                                        // bytes are written from its start.
                                        using (Stream targetfile = File.Open(NewPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                                        {
                                            while ((numBytes = file.Read(bytes, 0, size)) > 0)
                                            {
                                                targetfile.Write(bytes, 0, numBytes);
                                            }
                                        }
                                    }
                            });
                                // Waits on the value HeyCast_Mulit_SetFileShared returned before
                                // the size check below reads the target length.
                                ft1.Wait();
                            }

                            if (ConstDefine.DragCancelByUser || !(new System.IO.FileInfo(paths[i]).Length == ff.fileSize))
                            {
                                try
                                {
                                    if (File.Exists(paths[i]))
                                        if (new System.IO.FileInfo(paths[i]).Length == ff.fileSize)
                                        {

                                            log.Debug("执行拖放操作,最终文件已存在,无需再拷贝:" + paths[i]);
                                            ConstDefine.DragCancelByUser = false;
                                            i++;
                                            continue;
                                        }
                                        else
                                        {
                                            //文件大小不符，则删除
                                            try
                                            {
                                                File.Delete(paths[i]);
                                            }
                                            catch (Exception)
                                            {

                                            }
                                        }

                                    if (!ConstDefine.DragCancelByUser)
                                    {
                                        log.Debug("DisConnectFileMessage;");
                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DisConnectFileMessage>(new DisConnectFileMessage());

                                    }
                                    ConstDefine.DragCancelByUser = true;
                                }
                                catch { ConstDefine.DragCancelByUser = true; }
                            }

                            if (ConstDefine.CurrentFile != null)
                            {
                                ConstDefine.CurrentFile.TargetStream = null;
                                ConstDefine.CurrentFile = null;
                            }
                        }
                        else
                            ConstDefine.DragZeroNum++;
                        if (!ConstDefine.DragCancelByUser)
                            i++;


                    }

                    ConstDefine.IsDrog = false;


            }
            catch (Exception exx)
            {
                // The log prefix reads "files_string" even though this is the image routine.
                log.Warn("files_string" + exx.Message);
                ConstDefine.IsDrog = false;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    FiletransDragPhoneWindow.Instance.LfileInfos.Clear();
                }));
            }

        }
        /// <summary>
        /// Copies at most one file named in ImageX data. ImageXHelper.ParseXElements parses the
        /// text, and only the first element's Path is used. If that path exists, it becomes the
        /// single entry. The copy and check then follow image, except that the URI is joined to
        /// DfmPath without converting slashes.
        /// </summary>
        private void image_string(double oldLeft, double oldTop, DragEventArgs e, String tmpFlag)
        {
            int i = 0;
            {
                // Convert.ToString of the ImageX object is tried first. The text read from the
                // ImageX stream is the fallback.
                LastFileString = Convert.ToString(e.Data.GetData("ImageX"));
                log.Debug("files_string get file pathList===========" + LastFileString);
                List<FilesContentFormPhone> files;
                try
                {
                    List<string> paths = new List<string>();
                    Stream sImage = e.Data.GetData("ImageX") as System.IO.Stream;
                    files = new List<FilesContentFormPhone>();
                    ConstDefine.DragZeroNum = 0;

                    var imageX = _StreamToString.StreamToString(sImage);
                    string path = "";
                    try
                    {
                        // When parsing this string throws, or parsed has no first element, the
                        // catch parses the stream text instead.
                        var parsed = ImageX.Abstraction.ImageXHelper.ParseXElements(LastFileString);
                        path = parsed[0].Path;
                    }
                    catch
                    {
                        var parsed = ImageX.Abstraction.ImageXHelper.ParseXElements(imageX);
                        path = parsed[0].Path;
                    }

                    {

                        // A missing file leaves files empty. The loop then does nothing, and
                        // IsDrog is reset.
                        if (System.IO.File.Exists(path))
                        {

                            FilesContentFormPhone ff = new FilesContentFormPhone(path, new System.IO.FileInfo(path).Length);
                            files.Add(ff);
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                FiletransDragPhoneWindow.Instance.LfileInfos.Add(new System.IO.FileInfo(path));
                            }));
                        }
                    }




                    UtilClass.WFileIO fsio = new UtilClass.WFileIO(Global.MacCode);
                    fsio.FS = files;
                    // With one entry, paths[0] is its target.
                    paths = fsio.getLastBatchPath();
                    i = 0;
                    log.Debug("image_string files.Count:" + files.Count);
                    foreach (FilesContentFormPhone ff in files)
                    {
                        if (ConstDefine.DragCancelByUser)
                        {
                            e.Effects = System.Windows.DragDropEffects.None;
                            e.Handled = true;
                            break;
                        }
                        if (ff.fileSize > 0)
                        {

                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                FiletransDragPhoneWindow.Instance.LfileInfos.Add(new System.IO.FileInfo(ff.fileName));

                            }));

                            Thread Tshowloading = new Thread(delegate (object param)
                            {
                                //显示遮罩
                                object[] param1 = param as object[];
                                PosMessageArgs posinfo = new PosMessageArgs();
                                var strLang = Convert.ToBase64String(Encoding.UTF8.GetBytes(param1[0] as string));
                                posinfo.arg1 = "F003";//显示文件拖放的div
                                posinfo.arg2 = strLang;
                                posinfo.arg3 = ((long)param1[1]).ToString();
                                DragMaskMessage of1 = new DragMaskMessage(); ;
                                of1.UpdateMessageInfo = posinfo;

                                Messenger.Default.Send(of1, this.MaskToken);
                                Messenger.Default.Send(new ShowOtherLoadingMaskMessage
                                {
                                    ViewToken = this.MaskToken
                                });
                            });
                            Tshowloading.Start(new object[] { paths[i], ff.fileSize });



                            bool dfmDragOk = true;
                            log.Debug("paths :" + paths[i] + " -size:" + ff.fileSize);
                            if (File.Exists(paths[i]))
                                if (new System.IO.FileInfo(paths[i]).Length == ff.fileSize)
                                {
                                    log.Debug("执行拖放操作,最终文件已存在,无需再拷贝:" + paths[i]);
                                    dfmDragOk = false;
                                }

                            if (dfmDragOk)
                            {
                                //发送隐藏绿色光框的消息,广播到每个电脑
                                CommManager.LoadDll.GetInstance().SendStartDragFile();
                                log.Info("recieve path" + ff.fileUri);
                                var ft1 = CommManager.LoadDll.GetInstance().HeyCast_Mulit_SetFileShared(ff.fileUri, (string p) =>
                                 {
                                     // Unlike image, the URI is appended unchanged, e.g. "C:\d"
                                     // and "a.png" give "C:\d\a.png".
                                     p = ConstDefine.DfmPath + "\\" + ff.fileUri;
                                     log.Info("PortraitWindow File needDownload path :" + p);
                                     int size = 1024 * 4096;
                                     byte[] bytes = new byte[size];
                                     int numBytes = 0;

                                    using (Stream file = File.Open(p, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                     {
                                         string NewPath = paths[i];
                                         ActionResult as1 = new ActionResult();
                                         ConstDefine.CurrentFile = new DragFileInfo() { fileSize = ff.fileSize, fileName = ff.fileName, TargetStream = file, CurrentActionReulst = as1 };
                                         using (Stream targetfile = File.Open(NewPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                                         {
                                             while ((numBytes = file.Read(bytes, 0, size)) > 0)
                                             {
                                                 targetfile.Write(bytes, 0, numBytes);
                                             }
                                         }
                                     }
                                 });
                                // Blocks until the value from HeyCast_Mulit_SetFileShared is
                                // waited on, so the length check follows the copy.
                                ft1.Wait();
                            }

                            if (ConstDefine.DragCancelByUser || !(new System.IO.FileInfo(paths[i]).Length == ff.fileSize))
                            {
                                try
                                {
                                    if (File.Exists(paths[i]))
                                        if (new System.IO.FileInfo(paths[i]).Length == ff.fileSize)
                                        {

                                            log.Debug("执行拖放操作,最终文件已存在,无需再拷贝:" + paths[i]);
                                            ConstDefine.DragCancelByUser = false;
                                            continue;
                                        }
                                        else
                                        {
                                            //文件大小不符，则删除
                                            try
                                            {
                                                File.Delete(paths[i]);
                                            }
                                            catch (Exception)
                                            {

                                            }
                                        }

                                    if (!ConstDefine.DragCancelByUser)
                                    {
                                        log.Debug("DisConnectFileMessage;");
                                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DisConnectFileMessage>(new DisConnectFileMessage());

                                    }
                                    ConstDefine.DragCancelByUser = true;
                                }
                                catch { ConstDefine.DragCancelByUser = true; }
                            }

                            if (ConstDefine.CurrentFile != null)
                            {
                                ConstDefine.CurrentFile.TargetStream = null;
                                ConstDefine.CurrentFile = null;
                            }
                        }
                        else
                            ConstDefine.DragZeroNum++;
                        // As in the other routines, i advances only while not cancelled.
                        if (!ConstDefine.DragCancelByUser)
                            i++;


                    }

                    ConstDefine.IsDrog = false;
                    
                }
                catch (Exception exx)
                {
                    // On failure the exception is logged, IsDrog is released and the pending list
                    // is cleared on the UI thread.
                    log.Warn("image_string:" + exx.Message);
                    ConstDefine.IsDrog = false;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        FiletransDragPhoneWindow.Instance.LfileInfos.Clear();
                    }));
                }

            }
        }
        /// <summary>
        /// Tags the drag by its data formats. The "text" tag from UnicodeText is set first, but it
        /// is then replaced by "file" in the branches below. When no DataObject "Image" is present
        /// and neither text nor FileNameW is, the drop effect is refused.
        /// </summary>
        private void PC_DragEnter(object sender, DragEventArgs e)
        {
            e.Handled = true;
            LastDragContent = null;
            log.Debug("Drag Enter Event");
            // UnicodeText present refuses the drop effect.
            if (e.Data.GetData(DataFormats.UnicodeText) != null)
            {
                log.Debug("Drag Enter Event===>UnicodeText");
                this.LastDragContent = "text";
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            // Both ImageX and Image present tag the drag as "file".
            if (e.Data.GetData("ImageX") != null && e.Data.GetData("Image") != null)
            {

                log.Debug("Drag Enter Event===>IMAGEX");
                this.LastDragContent = "file";

            }
            else if (e.Data.GetData(DataFormats.UnicodeText) == null&&e.Data.GetData("FileNameW") == null)
            {
                // Reached only when neither UnicodeText nor FileNameW is present.
                this.LastDragContent = "file";
                e.Handled = true;
                log.Debug("Drag Enter Event===>Image");
                {
                    System.Windows.DataObject dataObject = e.Data as System.Windows.DataObject;
                    // Data that is not a System.Windows.DataObject is left as it is, tagged
                    // "file".
                    if (dataObject == null)
                    {
                    }
                    else
                    {
                        log.Debug("Drag Enter Event===>Image dataObject");
                        // A DataObject with the "Image" format is accepted, and the effect is left
                        // unchanged.
                        if (dataObject != null && dataObject.GetDataPresent("Image"))

                        {
                            log.Debug("It is IMAGE of Fileinfo type!");

                            BitmapSource image = dataObject.GetData("Image") as BitmapSource;
                            log.Debug("It is IMAGE of Drag Enter Event");
                        }
                        else
                        {
                            if (e.Data.GetData("FileNameW") != null)
                            {
                                LastDragContent = "file";
                                log.Debug("It is not IMAGE.Drag Enter Event" + e.Data.GetData("FileNameW").ToString());
                            }
                            else
                                log.Warn("dataObject is not null,dataObject GetDataPresent Image is null don't handle it");
                            // Without the "Image" format, the drop effect is refused.
                            e.Effects = DragDropEffects.None;
                            e.Handled = true;
                        }
                    }
                }
            }
            else
            {
                // Remaining cases, where FileNameW or UnicodeText is present, end tagged "file".
                this.LastDragContent = "file";
                e.Handled = true;
            }
        }




    }
}
