/*
 * Builds data-contract report objects and watches a file that is being edited so each saved change
 * can be sent back. Reqevent holds the fields shared by every report, and each SubReqEventNN
 * subclass adds the fields for one kind of event while declaring the same contract name.
 * FileEditWatcherHelper needs FilePath, FileName, TargetProcess, SaveAction and FilePhonePath set
 * before StartWatcher is called. StartWatcher records the file's size and write time, reacts to
 * directory change events by copying the file and passing the copy to SaveAction, and tears the
 * watcher down after every process with the editor's name has exited.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows;

namespace Slogan
{
    /// <summary>
    /// Base report contract; most members are plain auto-properties or pass-through fields, except
    /// eventTag and appId, whose getters ignore what was assigned.
    /// </summary>
    [DataContract]
    public class Reqevent
    {
        /// <summary>
        /// Starting number for eventTag: the letter 'A' at the front of eventID maps to this value,
        /// and each later letter adds one.
        /// </summary>
        public const int BaseAppId = 2028301;
        /// <summary>
        /// Value that appId always reports, whatever a caller assigns.
        /// </summary>
        public const int APPID = 20283;
        private string _eventID = "";
        private string _eventTime = "";
        private string _access = "";
        private string _eventTag;
        private string _appVersion = "";
        private int _appId;
        private int _channel_id;

        public Reqevent()
        {

        }

        /// <summary>
        ///  持续时间
        /// </summary>
        [DataMember(IsRequired = false)]
        public long duration { get; set; }

        /// <summary>
        /// 数量统计
        /// </summary>
        [DataMember(IsRequired = false)]
        public int eventCount { get; set; }

        [DataMember(IsRequired = false)]
        public string eventID
        {
            get
            {
                return _eventID;
            }
            set
            {
                _eventID = value;
            }
        }

        /// <summary>
        /// The tag is computed from eventID on every read. Assigning it stores into _eventTag, but
        /// the getter does not read that field, so the assignment changes neither the returned nor
        /// the serialized value.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string eventTag
        {
            get
            {
                if (!string.IsNullOrEmpty(eventID))
                {
                    // Only the first character matters; its distance from 'A' is added to
                    // BaseAppId. For example, an eventID starting with 'C' gives offset 2 and tag
                    // "2028303", and one starting with 'A' gives "2028301".
                    string c = eventID.Substring(0, 1);
                    int offset = Convert.ToChar(c) - 'A';
                    return (BaseAppId + offset).ToString();
                }
                else
                {
                    // An empty or null eventID yields an empty tag rather than null.
                    return "";
                }
            }

            set
            {
                _eventTag = value;
            }
        }

        [DataMember(IsRequired = false)]
        public string eventTime
        {
            get
            {
                return _eventTime;
            }
            set
            {
                _eventTime = value;
            }
        }

        [DataMember(IsRequired = false)]
        public string access {
            get
            {
                return _access;
            }
            set
            {
                _access = value;
            }
        }

        [DataMember(IsRequired = false)]
        public string appVersion  {
            get
            {
                return _appVersion;
            }
            set
            {
                _appVersion = value;
            }
        }

        /// <summary>
        /// The getter returns APPID, so the serialized appId is always 20283. The setter also
        /// stores APPID into _appId rather than the assigned value.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int appId
        {
            get
            {
                return APPID;
            }
            set
            {
                _appId = APPID;
            }
        }

        [DataMember(IsRequired = false)]
        public int channel_id
        {
            get
            {
                return _channel_id;
            }
            set
            {
                _channel_id = value;
            }
        }
        /// <summary>
        /// 设备id
        /// </summary>
        [DataMember(IsRequired = false)]
        public string PC_deviceId { get; set; }

        /// <summary>
        /// pc硬件厂商
        /// </summary>
        [DataMember(IsRequired = false)]
        public string pcvendor { get; set; }
        /// <summary>
        /// pc操作系统版本
        /// </summary>
        [DataMember(IsRequired = false)]
        public string PCOsVersion { get; set; }
        /// <summary>
        /// 客户端软件版本
        /// </summary>
        [DataMember(IsRequired = false)]
        public string clientVerion { get; set; }

        /// <summary>
        /// 国家码
        /// </summary>
        [DataMember(IsRequired = false)]
        public string region { get; set; }

        /// <summary>
        /// 智能手机识别码
        /// </summary>
        [DataMember(IsRequired = false)]
        public string phoneId { get; set; }

        /// <summary>
        /// 伙伴渠道号
        /// </summary>
        [DataMember(IsRequired = false)]
        public string phone_pc_channel { get; set; }

        /// <summary>
        /// 智能手机厂商
        /// </summary>
        [DataMember(IsRequired = false)]
        public string phonemodel { get; set; }

        /// <summary>
        ///  智能手机操作系统版本
        /// </summary>
        [DataMember(IsRequired = false)]
        public string pcversion { get; set; }

        /// <summary>
        /// 网络驱动型号
        /// </summary>
        [DataMember(IsRequired = false)]
        public string NetworkCardType { get; set; }
    }

    /// <summary>
    /// 文件处理
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent07 : Reqevent
    {
        /// <summary>
        /// 常见类型枚举：电子邮件、Word、PPT、Excel、PDF、文本文档、压缩包等
        /// </summary>
        [DataMember(IsRequired = false)]
        public string filetype { get; set; }
        /// <summary>
        /// 执行结果
        /// </summary>
        [DataMember(IsRequired = false)]
        public string result { get; set; }

        /// <summary>
        /// Like every subclass below, this type declares the contract name Reqevent, so each
        /// serializes under the same name as the base and adds only its own members.
        /// </summary>
        public SubReqEvent07()
        {

        }
    }


    /// <summary>
    /// 应用使用情况
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent08 : Reqevent
    {
        /// <summary>
        /// 应用名称
        /// </summary>
        [DataMember(IsRequired = false)]
        public string appname { get; set; }

        public SubReqEvent08()
        {

        }
    }

    /// <summary>
    /// 远程桌面
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent09 : Reqevent
    {
        public SubReqEvent09() { }
    }


    /// <summary>
    /// 恢复设置（迁移Data包事件上报EventID:FI-PCTOOL-20283-10）
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent10 : Reqevent
    {
        /// <summary>
        /// data包内数据条数
        /// </summary>
        [DataMember(IsRequired = false)]
        public string eventcount { get; set; }
        /// <summary>
        /// 执行过程时长（单位：毫秒）
        /// 实际为写文件的时长
        /// </summary>
        [DataMember(IsRequired = false)]
        public string eventdurition { get; set; }

        /// <summary>
        /// The string eventcount declared here differs from the inherited int eventCount only in
        /// letter case, so the two are separate data members and both are written.
        /// </summary>
        public SubReqEvent10()
        {

        }
    }

    /// <summary>
    /// 通知栏使用情况（上报方式：单次上报）
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent11 : Reqevent
    {
        /// <summary>
        /// 通知栏点击次数
        /// </summary>
        [DataMember(IsRequired = false)]
        public string totalcount { get; set; }

        /// <summary>
        /// 通知栏操作
        /// 0       点击
        /// 1       侧滑删除
        /// 2       清除所有
        /// 
        /// </summary>
        [DataMember(IsRequired = false)]
        public string actiontype { get; set; }

        public SubReqEvent11()
        {

        }
    }
    /// <summary>
    /// 连接开始、结束，识别速度测训 测速开始
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent19 : Reqevent
    {
        /// <summary>
        /// 连接-开始的系统时间
        /// </summary>
        [DataMember(IsRequired = false)]
        public string connect_starttime{ get; set; }

        /// <summary>
        /// 连接-结束的系统时间
        /// </summary>
        [DataMember(IsRequired = false)]
        public string connect_endtime { get; set; }

        /// <summary>
        /// 耗时
        /// </summary>
        [DataMember(IsRequired = false)]
        public string coast_time { get; set; }

        public SubReqEvent19()
        {

        }
    }

    /// <summary>
    /// 智能推荐 之 登录服务 sharing login服务
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent21 : Reqevent
    {
        [DataMember(IsRequired = false)]
        public bool login_result { get; set; }

        /// <summary>
        /// login_result is a plain bool, so an unset value is serialized as false.
        /// </summary>
        public SubReqEvent21() { }
    }
    /// <summary>
    /// 智能推荐 之 连接服务sharing connect服务
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent22 : Reqevent
    {
        [DataMember(IsRequired = false)]
        public bool connect_result { get; set; }

        [DataMember(IsRequired = false)]
        public long during_seconds { get; set; }

        [DataMember(IsRequired = false)]
        public bool same_user { get; set; }

        /// <summary>
        /// connect_result and same_user default to false and during_seconds to zero when not
        /// assigned.
        /// </summary>
        public SubReqEvent22() { }
    }

    /// <summary>
    /// 伙伴文件传输，单通道上报事件
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent23 : Reqevent
    {
        /// <summary>
        /// 手机->PC传文件：ALL->PC=1;per->PC=2;音乐-》PC=3;图片=》PC=4
        /// PC->手机传文件：PC->ALL=11；PC->per=12；PC->音乐=13；PC->图片=14
        /// </summary>
        [DataMember(IsRequired = false)]
        public int type { get; set; }

        public SubReqEvent23() { }
    }

    /// <summary>
    /// 伙伴推送弹窗事件上报
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent24 : Reqevent
    {
        /// <summary>
        ///  弹窗次数，不能批量上报
        /// </summary>
        [DataMember(IsRequired = false)]
        public int toastCount { get; set; }

        /// <summary>
        /// 弹窗的类型 1-系统的textbox 且获取到了热点  2-系统的textbox 但是暂时没获取到热点   3-我们写入的自定义热点
        /// </summary>
        [DataMember(IsRequired = false)]
        public int type { get; set; }

        /// <summary>
        /// 实际投射的视窗名称
        /// </summary>
        [DataMember(IsRequired = false)]
        public string appname { get; set; }

        public SubReqEvent24() { }
    }

    /// <summary>
    /// 伙伴开启镜像服务事件上报
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent25 : Reqevent
    {
        /// <summary>
        /// 成功转成投屏操作次数，除开启动投屏时触发算1次，后续如果已经是在投屏，就不算
        /// </summary>
        [DataMember(IsRequired = false)]
        public int MirrorRelayCount { get; set; }

        /// <summary>
        /// 投屏方式：0-视窗投屏  2-全部视窗投屏  20-全部视窗模拟操作投屏
        /// </summary>
        [DataMember(IsRequired = false)]
        public int type { get; set; }

        /// <summary>
        /// 上一次模拟操作的视窗
        /// </summary>
        [DataMember(IsRequired = false)]
        public string appname { get; set; }

        public SubReqEvent25() { }
    }

    /// <summary>
    /// 伙伴转视窗投屏失败上报
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent26 : Reqevent
    {
        /// <summary>
        /// 转视窗投屏失败的次数
        /// </summary>
        [DataMember(IsRequired = false)]
        public int MirrorRelayFaildCount { get; set; }

        /// <summary>
        /// 投屏方式：0-视窗投屏  2-全部视窗投屏  20-全部视窗模拟操作投屏
        /// </summary>
        [DataMember(IsRequired = false)]
        public int type { get; set; }

        /// <summary>
        /// 上一次模拟操作的视窗
        /// </summary>
        [DataMember(IsRequired = false)]
        public string appname { get; set; }

        public SubReqEvent26() { }
    }

    /// <summary>
    /// 智能推荐 之 投屏绑定声卡 事件
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent27 : Reqevent
    {
        /// <summary>
        /// 声卡型号
        /// SoundCardInfoUtils.SoundCardInfoFileName -> json-> Win32_Name
        /// </summary>
        [DataMember(IsRequired = false)]
        public string SoundCardType { get; set; }

        /// <summary>
        /// 网卡型号
        /// SoundCardInfoUtils
        /// </summary>
        public new string NetworkCardType
        {
            // The property has no DataMember attribute and forwards to the base property, so a
            // value set through this class still lands in the base member and is serialized from
            // there.
            get { return base.NetworkCardType; }
            set { base.NetworkCardType = value; }
        }

        /// <summary>
        /// 声卡驱动日期
        /// </summary>
        [DataMember(IsRequired = false)]
        public string DriveDate { get; set; }

        public SubReqEvent27() { }
    }

    /// <summary>
    /// 文件操作记录点击打开
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent28 : Reqevent
    {
        /// <summary>
        /// 0-手机到电脑 1-电脑到手机
        /// </summary>
        [DataMember(IsRequired = false)]
        public int actionType { get; set; }

        public SubReqEvent28() { }
    }

    /// <summary>
    /// p2p连上后开启投屏事件上报
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent29 : Reqevent
    {
        /// <summary>
        /// 投屏方式：ALL-全部视窗  PC-单视窗
        /// </summary>
        [DataMember(IsRequired = false)]
        public string castType { get; set; }

        /// <summary>
        /// 开始协商p2p时间
        /// </summary>
        [DataMember(IsRequired = false)]
        public string startTime { get; set; }

        /// <summary>
        /// p2p协商成功的时间
        /// </summary>
        [DataMember(IsRequired = false)]
        public string p2pNegoTime { get; set; }

        /// <summary>
        /// 开启投射的时间
        /// </summary>
        [DataMember(IsRequired = false)]
        public string castTime { get; set; }

        /// <summary>
        /// 是否是直连 1-直连 0-STUN中继
        /// </summary>
        [DataMember(IsRequired = false)]
        public string result { get; set; }

        public SubReqEvent29() { }
    }

    #region WPS000005527 文件处理之WPS文档编辑
    /// <summary>
    /// Watches one file opened by an external process. Each detected change copies the file and
    /// passes the copy to SaveAction. The watcher is disposed once no process with the target's
    /// name remains.
    /// </summary>
    public class FileEditWatcherHelper
    {
        #region 引入API函数
        //打开现有的文件,这是个API函数
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);

        //关闭由函数_lopen或_lcreat创建的文件
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Combined with OF_SHARE_DENY_NONE in IsFileOpen, so the probe asks for read/write access
        /// without denying sharing.
        /// </summary>
        public const int OF_READWRITE = 2;

        public const int OF_SHARE_DENY_NONE = 0x40;

        /// <summary>
        /// Handle value _lopen returns on failure; IsFileOpen compares against it.
        /// </summary>
        public static readonly IntPtr HFILE_ERROR = new IntPtr(-1);
        #endregion

        /// <summary>
        /// When null, StartWatcher still creates the watcher but never starts the exit-polling
        /// task, so ProcessEnd is not called and the watcher stays active.
        /// </summary>
        public Process TargetProcess { get; set; }

        public System.IO.FileSystemWatcher TargetWatcher { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// FilePath and FileName are joined with no separator added, both in StartWatcher and in
        /// the copy made by SaveFile2Phone.
        /// </summary>
        public string FilePath { get; set; }

        public string FilePhonePath { get; set; }


        /// <summary>
        /// Receives the path of the fresh copy first and FilePhonePath second.
        /// </summary>
        public Action<string, string> SaveAction { get; set; }

        /// <summary>
        /// fullPath and the two baselines below are set by StartWatcher and updated by
        /// TargetWatcher_Changed. A later event is compared against them to decide whether the file
        /// really changed.
        /// </summary>
        string fullPath = string.Empty;
        DateTime lastWriteTime = DateTime.Now;
        long lastFileLength = 0;

        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(FileEditWatcherHelper));

        
        /// <summary>
        /// fileExtension is initialized by its field declaration before this body runs, so adding
        /// to it here is valid. Both entries are lower case, matching the lowered extension
        /// compared in TargetWatcher_Changed.
        /// </summary>
        public FileEditWatcherHelper()
        {
            fileExtension.Add(".xls");
            fileExtension.Add(".xlsx");
        }

        /// <summary>
        /// The finalizer only logs. Watcher and process cleanup happens solely in ProcessEnd.
        /// </summary>
        ~FileEditWatcherHelper()
        {
            log.Debug("dispose FileEditWatcherHelper");
        }

        /// <summary>
        /// 启动文件监控
        /// </summary>
        public void StartWatcher()
        {
            // The task is kept so the exit task can wait for it before tearing down, which
            // guarantees TargetWatcher has been assigned by then. Exceptions here, such as a
            // missing file when reading its length, end the task before the watcher exists.
            var watcherTask = System.Threading.Tasks.Task.Run(() =>
            {
                fullPath = FilePath + FileName;
                // The baseline is taken before the watcher starts, so the first reported change is
                // compared against the file as it was when watching began.
                lastWriteTime = File.GetLastWriteTime(fullPath);
                lastFileLength = new FileInfo(fullPath).Length;

                string dir = Path.GetDirectoryName(fullPath);
                string fname = Path.GetFileName(fullPath);
                log.Debug("dir:" + dir + ";fname:" + fname);

                // Changes made during this one-second pause happen before the watcher exists and
                // are never reported.
                System.Threading.Thread.Sleep(1000);

                // The watcher covers the whole directory, not just the target. An event for any
                // file there triggers a re-check of fullPath itself, and the baseline comparison
                // filters out events that left the target untouched.
                TargetWatcher = new System.IO.FileSystemWatcher(dir, "*.*");
                
                TargetWatcher.NotifyFilter = NotifyFilters.FileName
                                               | NotifyFilters.DirectoryName
                                               | NotifyFilters.Size
                                               | NotifyFilters.LastWrite
                                               | NotifyFilters.CreationTime;

                // Only Changed is subscribed, so creations, deletions and renames in the directory
                // raise no handler call.
                TargetWatcher.Changed += TargetWatcher_Changed;
                TargetWatcher.EnableRaisingEvents = true;

                try
                {
                    // Called with a null destination and flag 4 on the same path as fullPath. Any
                    // exception is swallowed so that watching continues.
                    Commonlib.NativeMethods.MoveFileEx(FilePath + FileName, null, 4);
                }
                catch
                {
                }
            });

            // This task runs in parallel with the watcher setup and does nothing when
            // TargetProcess is null.
            System.Threading.Tasks.Task.Run(() =>
            {
                if (TargetProcess != null)
                {
                    try
                    {
                        log.Debug("TargetProcess not null");
                        // The name is read before waiting because it cannot be read once the
                        // process has exited. If the process is already gone, no name is read and
                        // polling is skipped.
                        string pName = null;
                        // If the process has already exited, the name read fails, pName stays
                        // null, and the polling loop below is skipped.
                        try { pName = TargetProcess.ProcessName; } catch { }
                        TargetProcess.WaitForExit();
                        log.Debug("TargetProcess.WaitForExit");
                        try
                        {
                            // Waiting for one process is not enough, so polling continues every
                            // two seconds until no process with the same name is running. An
                            // unrelated process with that name keeps the watcher alive too.
                            while (pName != null)
                            {
                                Process[] processes = Process.GetProcessesByName(pName);
                                if ( processes.Length == 0)
                                {
                                    //文件没有使用
                                    break;
                                }

                                System.Threading.Thread.Sleep(2000);
                            }

                            // Waiting here ensures ProcessEnd sees the TargetWatcher assigned by
                            // the first task. A failure in that task is ignored, and teardown
                            // proceeds anyway.
                            try { watcherTask.Wait(); } catch { }
                            ProcessEnd();
                        }
                        catch { }
                    }
                    catch { }
                }
            });
        }

        /// <summary>
        /// 文件改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TargetWatcher_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
            try
            {
                // Other change kinds are ignored. The target's current write time and length are
                // read even when the event came from another file.
                if (e.ChangeType == System.IO.WatcherChangeTypes.Changed)
                {
                    DateTime writeTime = File.GetLastWriteTime(fullPath);
                    long fileLength = new FileInfo(fullPath).Length;

                    // For .xls and .xlsx only the size is compared. For example, a baseline of
                    // 8000 bytes and a new reading of 8000 bytes is treated as no change even if
                    // the write time moved.
                    if (fileExtension.Contains(Path.GetExtension(fullPath).ToLower()))
                    {
                        //Excel只匹配文件大小

                        //TASK.PAPC-6527 【PC】文件处理-8.1M的工作簿编辑保存改动1个数字没有保存到手机回传文件
                        //excel编辑保存文件时，先把文件另存为一个临时文件.xls,此时会检测到文件改动，但之后的写文件会将xls再次删除并在原路径增加xlsx文件
                        //因此逻辑可以为：检测到.xlsx文件发生变动时，临时文件不回传，默认xlsx作为编辑源文件
                        if (fileLength == lastFileLength)
                        {
                            log.Debug("FileEditWatcherHelper.TargetWatcher_Changed:fileLength not changed");
                            return;
                        }
                    }
                    else
                    {
                        // For other types both values must match to skip. A newer write time
                        // alone, with the size unchanged, still counts as a change.
                        if (writeTime == lastWriteTime && fileLength == lastFileLength)
                        {
                            log.Debug("FileEditWatcherHelper.TargetWatcher_Changed:writeTime or fileLength not changed");
                            return;
                        }
                    }

                    // The baseline is updated before the copy is attempted, so the same state is
                    // not sent twice even if the copy fails.
                    lastWriteTime = writeTime;
                    lastFileLength = fileLength;

                    //开始文件传输回手机
                    SaveFile2Phone();
                }
            }
            catch (Exception ex)
            {
                log.Debug("FileEditWatcherHelper.TargetWatcher_Changed.Err:" + ex.ToString());
            }
        }

        /// <summary>
        /// 保存文件到手机
        /// </summary>
        private void SaveFile2Phone()
        {
            //3 保存到手机
            log.Debug("end save");

            if(SaveAction != null)
            {
                // ActionStatus lets only one save run at a time. Changes that arrive while it is
                // set are dropped, not queued, although their sizes and times already became the
                // new baseline.
                if(!ActionStatus)
                {
                    ActionStatus = true;
                    // The one-second wait happens on the watcher's event thread, before the file
                    // is copied.
                    System.Threading.Thread.Sleep(1000);
                    try
                    {
                        try
                        {
                            //多个文件编辑时上一个文件回传不完整问题  每次拷贝回传文件在新的目录
                            string filePath = FilePath + "\\" + FileName;

                            // Each copy goes into a new subfolder named after the local time to
                            // the second. A save at 14:05:09 on a given day produces a folder such
                            // as 20240301140509 beside the file.
                            string tempSavePath = Path.GetDirectoryName(filePath) + "\\" + DateTime.Now.ToString("yyyyMMddHHmmss");
                            System.IO.Directory.CreateDirectory(tempSavePath);

                            string fileCopyPath = tempSavePath + "\\" + Path.GetFileName(filePath);
                            // The source is the same concatenated path as fullPath. The
                            // destination keeps only the file name, placed inside the timestamped
                            // folder.
                            System.IO.File.Copy(FilePath + FileName, fileCopyPath);
                            SaveAction(fileCopyPath, FilePhonePath);
                        }
                        catch
                        {
                            // Any failure in creating the folder, copying or running SaveAction
                            // ends the save silently. The finally block below still runs, so the
                            // flag is reset.
                            return;
                        }
                    }
                    finally
                    {
                        // The flag is cleared two seconds later on a background thread. Together
                        // with the earlier one-second wait, further changes are ignored for
                        // roughly three seconds after a save begins.
                        System.Threading.Thread thread = new System.Threading.Thread(() =>
                        {
                            System.Threading.Thread.Sleep(2000);
                            ActionStatus = false;
                        });

                        thread.IsBackground = true;
                        thread.Start();
                    }
                }
            }

            
        }
        /// <summary>
        /// The field is public and read and written from watcher and background threads without
        /// locking.
        /// </summary>
        public bool ActionStatus = false;
        /// <summary>
        /// 监控软件退出时各项状态清理
        /// </summary>
        private void ProcessEnd()
        {
            // Errors from disposing the process are swallowed, so watcher cleanup below still
            // runs.
            try
            {
                if (TargetProcess != null)
                {
                    TargetProcess.Dispose();
                }
            }
            catch { }


            try
            {
                // If TargetWatcher was never created, the null access throws and is swallowed,
                // leaving nothing else to clean up.
                TargetWatcher.Changed -= TargetWatcher_Changed;
                TargetWatcher.EnableRaisingEvents = false;
                log.Debug("end!");
                TargetWatcher.Dispose();
            }
            catch
            {
            }
        }

        #region 判断文件是否使用
        /// <summary>
        /// 判断文件是否被使用
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool IsFileOpen(string path)
        {
            // A missing file is reported as not in use.
            if (!System.IO.File.Exists(path))
                return false;
            // The file is opened for read/write with no sharing denied. A failure is taken to mean
            // another process holds it.
            IntPtr vHandle = _lopen(path, OF_READWRITE | OF_SHARE_DENY_NONE);
            if (vHandle == HFILE_ERROR)
                return true;
            // The handle from a successful probe is closed immediately, so the check leaves
            // nothing open.
            CloseHandle(vHandle);
            return false;
        }
        #endregion

        /// <summary>
        /// 特殊文件类型 unFull，需要全比较时排出处理
        /// </summary>
        List<string> fileExtension = new List<string>();
    }
    #endregion
}
