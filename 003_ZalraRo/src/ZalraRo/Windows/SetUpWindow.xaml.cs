/*
 * Runs an installer's progress window. Once the window has rendered, a background thread writes an
 * embedded zip to the TEMP folder, unpacks it into the install folder and then configures what it
 * unpacked. Configuration is split between short-lived threads and the main worker: the threads
 * install drivers, set firewall rules, set folder permissions and register a shell extension,
 * while the worker writes uninstall and per-user registry values, creates shortcuts through a
 * helper executable and starts the installed program and service. Progress is shared through the
 * notifying CurentValueS and LabelText properties, which both the unzip callback and fixed
 * milestones write. Success ends in Func on the UI thread, which swaps this window for a Finish
 * window once; failure reports and shows a dialog that closes the window either way.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Threading;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Reflection;
using System.Runtime.InteropServices;
using Commonlib;
using SetUp;

namespace ZalraRo.Windows
{
    /// <summary>
    /// SetUpWindow.xaml 的交互逻辑
    /// </summary>
    [Slogan.View.SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false, IsIgnoreGlobalEnable = false)]
    public partial class SetUpWindow : BaseWindow
    {
        /// <summary>
        /// pc connect install path
        /// </summary>
        public static string SetupAddress = "C:\\Program Files (x86)\\" + SetUp.ConstDefine.ExeName;
        /// <summary>
        /// Static, like SetupAddress above, so every instance sees the same value. The constructor
        /// fills it from the language table and falls back to ConstDefine.ChinessExeName when the
        /// lookup is empty; DeleteOldIcon later uses it to find old shortcut names.
        /// </summary>
        public static string ExeNameInter = "";
        public static string NewExeNameInter = "";
        /// <summary>
        /// Language text is read before InitializeComponent, so LabelText already holds its
        /// starting value, the TextBlock_7 text followed by " 0%", when the XAML loads.
        /// </summary>
        public SetUpWindow(string setupAddress, string dataAddress, bool autoStart, bool desktop, bool fastStart)
        {
            TextBlock_7 = Commonlib.LANBETECMethod.GetLanguageText("TextBlock_7");
            LabelText = TextBlock_7 + " 0%";
            InitializeComponent();
			// Picks a language-specific icon from the application's packed resources, named
			// icon_{code}.png, with the code from GetCurrentLanguageForPic.
			string pathStr = string.Format("pack://application:,,,/Source/imgs/icon_{0}.png", Commonlib.SystemInfoes.GetCurrentLanguageForPic());
            backImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(pathStr, UriKind.RelativeOrAbsolute));

            // SetupAddress is static, so constructing another SetUpWindow would change the install
            // folder for every reader, including a running worker thread.
            SetupAddress = setupAddress;
            DataAddress = dataAddress;
            AutoStart = autoStart;
            Desktop = desktop;
            FastStart = fastStart;

            TextBlock_5 = Commonlib.LANBETECMethod.GetLanguageText("TextBlock_5");
            TextBlock_18 = Commonlib.LANBETECMethod.GetLanguageText("TextBlock_18");

            // Both names fall back to the same constant whenever their key yields null or an empty
            // string.
            ExeNameInter = Commonlib.LANBETECMethod.GetLanguageText("ExeName");
            if(String.IsNullOrEmpty(ExeNameInter))
            {
                ExeNameInter = SetUp.ConstDefine.ChinessExeName;
            }

            NewExeNameInter = Commonlib.LANBETECMethod.GetLanguageText("ExeName_NEW");
            if (String.IsNullOrEmpty(NewExeNameInter))
            {
                NewExeNameInter = SetUp.ConstDefine.ChinessExeName;
            }

            string str = Commonlib.LANBETECMethod.GetLanguageText("ExeName_NEW");
            this.Title = str;
        }

        /// <summary>
        /// Prefix for every progress label; the worker appends a percentage, giving for example the
        /// text plus " 55%".
        /// </summary>
        public string TextBlock_7 { get; set; }

        /// <summary>
        /// Message body of the failure dialog; TextBlock_18 is what ProgressBar shows when creating
        /// the folder or starting the thread throws.
        /// </summary>
        public string TextBlock_5 { get; set; }

        public string TextBlock_18 { get; set; }

        /// <summary>
        /// The constructor replaces this default. The worker later creates the folder if it is
        /// missing, stores its path in the current user's registry and grants that user modify
        /// rights on it.
        /// </summary>
        public string DataAddress = "C:\\Program Files (x86)\\"+SetUp.ConstDefine.ExeName;
        /// <summary>
        /// These flags choose the desktop shortcut, the quick-launch shortcut and the
        /// DisableAutoBoot registry value.
        /// </summary>
        public bool AutoStart = true;
        public bool Desktop = true;
        public bool FastStart = true;

         /// <summary>
         /// Progress value. The unzip callback writes its raw count into it, and after extraction
         /// the worker jumps it to fixed values from 800 up to 1355.
         /// </summary>
         private double _CurentValueS=0;
        public double CurentValueS
        {
            get { return _CurentValueS; }
            set
            {
                _CurentValueS = value;
                NotifyPropertyChanged("CurentValueS");
            }
        } 
        /// <summary>
        /// Text bound next to the progress bar, always TextBlock_7 followed by a percentage.
        /// </summary>
        private string _LabelText;
        public string LabelText
        {
            get { return _LabelText; }
            set
            {
                _LabelText = value;
                NotifyPropertyChanged("LabelText");
            }
        } 
        /// <summary>
        /// Stays null until Func runs for the first time. It then acts as a guard, so the second of
        /// the two Func calls does nothing.
        /// </summary>
        private Finish finish = null;
		

		/// <summary>
		/// Fires after the window's first render, so the window is visible before the install work
		/// begins.
		/// </summary>
		protected override void OnContentRendered(EventArgs e)
        {
            //模拟进度条      
            ProgressBar();
        }
        /// <summary>
        /// The try only covers creating the install folder and starting the worker. Exceptions
        /// inside the worker never reach it and are handled by the worker's own catch blocks.
        /// </summary>
        private void ProgressBar()
        {
            try
            {
                if (!Directory.Exists(SetupAddress))
                {
                    Directory.CreateDirectory(SetupAddress);
                }
                // Steps on this thread run strictly in order. The threads it spawns are started
                // and never joined, so those stages overlap with the rest.
                thread = new Thread(() =>
                {
                    //清除可能移走文件的命令
                    if (SetUp.ConstDefine.NeedMoveOldFiles) { SetUp.InstalledFilePath.DeleteOldFiles(SetUp.ConstDefine.olddir); }
                    Thread.Sleep(1000);
                    // If TEMP is unset, concatenation treats null as empty and the paths become
                    // rooted at the current drive.
                    string tmppath = Environment.GetEnvironmentVariable("TEMP");
                    string zippath = tmppath + "\\PC Connect";
                    // Clears a leftover extraction folder from an earlier run before extracting
                    // again.
                    RemoveDirectory(zippath);
                    // The timestamp, accurate to the second, makes the zip name unique per run.
                    // ReleaseFile opens with OpenOrCreate, which does not truncate, so deleting
                    // any existing file first matters.
                    string ziptmppath = tmppath + "\\lanbetec" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";
                    try { if (System.IO.File.Exists(ziptmppath)) { System.IO.File.Delete(ziptmppath); } }
                    catch { }

                    // ReleaseFile gets one first attempt plus up to four retries 2 s apart. The
                    // counter goes from 0 to 4, and the loop breaks once it exceeds 3, so there
                    // are five attempts and about 8 s of waiting at most.
                    bool releaseRes = false, zipRes = false;
                    int releaseTimers = 0;

                    releaseRes = ReleaseFile(ziptmppath);
                    while (releaseRes == false)
                    {
                        if (releaseTimers > 3)
                        {
                            break;
                        }
                        releaseTimers++;
                        Thread.Sleep(2000);
                        releaseRes = ReleaseFile(ziptmppath);
                    }
                    Thread.Sleep(500);
                    // The counter is reset so extraction gets the same five-attempt budget.
                    releaseTimers = 0;

                    //解压缩包
                    zipRes = SetUp.ZipArchive.UnZip2(ziptmppath, SetupAddress, callback);
                    while (zipRes == false)
                    {
                        if (releaseTimers > 3)
                        {
                            break;
                        }
                        releaseTimers++;
                        Thread.Sleep(2000);
                        zipRes = SetUp.ZipArchive.UnZip2(ziptmppath, SetupAddress, callback);
                    }
                    Thread.Sleep(500);

                    // Both results are already computed, so the non-short-circuit & behaves like
                    // &&: configuration runs only if writing and unzipping both succeeded.
                    if (releaseRes & zipRes)
                    {
                        // Installs three INF drivers with pnputil in sequence, pausing 1 s after
                        // each. The results are ignored, and the background flag keeps this thread
                        // from holding the process open.
                        driverThread = new Thread(() =>
                        {
                            try
                            {
                                //安装驱动
                                string path = SetupAddress + "\\PIE\\PieComponent.INF";
                                string res = SetUp.Models.SetupVerCheckHelper.executeCmd("pnputil /add-driver \"" + path + "\" /install", "cmd.exe", true);
                                Thread.Sleep(1000);
                                path = SetupAddress + "\\PIE\\PieExtension.INF";
                                res = SetUp.Models.SetupVerCheckHelper.executeCmd("pnputil /add-driver \"" + path + "\" /install", "cmd.exe", true);
                                Thread.Sleep(1000);
                                string dokanpath = SetupAddress + "\\DFM\\dokan.inf";
                                string resdok = SetUp.Models.SetupVerCheckHelper.executeCmd("pnputil /add-driver \"" + dokanpath + "\" /install", "cmd.exe", true);

                                Thread.Sleep(1000);
                            }
                            catch
                            {
                            }
                        });
                        driverThread.IsBackground = true;
                        driverThread.Start();

                            // These are fixed milestones. The worker sleeps about 3 s here without
                            // waiting for the driver thread, so the percentages do not track
                            // driver progress.
                            CurentValueS = 800; LabelText = TextBlock_7 + " 50%";
                            Thread.Sleep(1000); 
                            CurentValueS = 850; LabelText = TextBlock_7 + " 55%";
                            Thread.Sleep(1000); 
                            CurentValueS = 900; LabelText = TextBlock_7 + " 60%";
                            Thread.Sleep(500);
                            CurentValueS = 940; LabelText = TextBlock_7 + " 70%";
                            Thread.Sleep(500);
                            CurentValueS = 990; LabelText = TextBlock_7 + " 80%";
                            // The optional Wi-Fi driver install adds the 85% step and about 1 s
                            // more of waiting.
                            if (SetUp.ConstDefine.UpdateWifiDriver)
                            {
                                wifidriverThread = new Thread(() =>
                                {
                                    try
                                    {
                                        //安装驱动
                                        string path = SetupAddress + "\\Drivers\\Netwtw08.INF";
                                        string res = SetUp.Models.SetupVerCheckHelper.executeCmd("pnputil /add-driver \"" + path + "\" /install", "cmd.exe", true);
                                    }
                                    catch
                                    {
                                    }
                                });
                                wifidriverThread.IsBackground = true;
                                wifidriverThread.Start();
                                Thread.Sleep(500);
            CurentValueS = 1040; LabelText = TextBlock_7 + " 85%";
            Thread.Sleep(500); 
                            }
                    CurentValueS = 1090;LabelText = TextBlock_7 + " 90%";
            //删除老版本快捷方式和菜单
            DeleteOldIcon();
                        Thread.Sleep(1000);
                        //创建普通桌面快捷方式、创建快速启动快捷方式、启动PCTool
                        try
                        {
						    // TaskStart.exe comes from the extracted files. It receives either a
						    // verb ("shortcut" or "quicklanuch") with the display name and folder,
						    // or a quoted executable to launch. executeCmd does not wait, so these
						    // launches overlap.
						    string taskPath = SetupAddress + "\\TaskStart.exe";
                            if (Desktop)//是否创建普通桌面快捷方式
                            {
                                executeCmd("shortcut \"" + NewExeNameInter + "\" \"" + SetupAddress + "\"", taskPath);
                            }
							//启动助手
                                executeCmd("\"" + SetupAddress+"\\PC Connect.exe\"", taskPath);
                            if (FastStart)//是否创建快速启动方式
                            {
                                executeCmd("quicklanuch \"" + NewExeNameInter + "\" \"" + SetupAddress + "\"", taskPath);
                            }
							//启动服务
                            string serviceTaskPath = SetupAddress + "\\Servicetask.exe";
                            executeCmd("\"" + SetupAddress + "\\PCConnectService.exe\"", serviceTaskPath);
                            // SHCNE_ASSOCCHANGED asks the shell to refresh icons and file
                            // associations so the new shortcuts display correctly.
                            SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
                            Thread.Sleep(1000);
                        }
                        catch
                        {
                        }
                        CurentValueS = 1350;LabelText = TextBlock_7 + " 98%";
                        // This is queued to the UI thread. The end thread is not marked as
                        // background, so it keeps the process alive through its 20 s wait.
                        // Whichever Func call comes first, this one or the call at the end of the
                        // worker, shows Finish, and the other does nothing.
                        this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                        {
                            end = new Thread(() =>
                            {
                                Thread.Sleep(20000);
								//进程启动20s后发送安装成功数据
                                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new DeleFunc(Func));
                            });
                            end.Start();
                        }));
                        // For both the main executable and the service executable: remove the
                        // named rule (called twice), drop the application entry, then add inbound
                        // UDP and TCP rules. Each call has its own try, so one failure does not
                        // skip the rest.
                        tt = new Thread(() =>
                        {
						    //防火墙
                            try { FireWall4App.DeleteRule("Lanbetec_Main_App"); FireWall4App.DeleteRule("Lanbetec_Main_App"); }
                            catch { }
                            try { FireWall4App.NetFwDelApps(SetupAddress + "\\PC Connect.exe"); }
                            catch { }
                            try { FireWall4App.CreateUDPInRule(SetupAddress + "\\PC Connect.exe", "Lanbetec_Main_App", null, null, null, null); }
                            catch { }
                            try { FireWall4App.CreateTCPInRule(SetupAddress + "\\PC Connect.exe", "Lanbetec_Main_App", null, null, null, null); }
                            catch { }
                            try { FireWall4App.DeleteRule("Lanbetec_pantaConn_Service"); FireWall4App.DeleteRule("Lanbetec_pantaConn_Service"); }
                            catch { }
                            try { FireWall4App.NetFwDelApps(SetupAddress + "\\service\\pantaConnService.exe"); }
                            catch { }
                            try { FireWall4App.CreateUDPInRule(SetupAddress + "\\service\\pantaConnService.exe", "Lanbetec_pantaConn_Service", null, null, null, null); }
                            catch { }
                            try { FireWall4App.CreateTCPInRule(SetupAddress + "\\service\\pantaConnService.exe", "Lanbetec_pantaConn_Service", null, null, null, null); }
                            catch { }
                        });
                        tt.IsBackground = true;
                        tt.Start();
                        CurentValueS = 1355;LabelText = TextBlock_7 + " 99%";
                        // Writes the uninstall entry under HKLM, which Windows reads for its
                        // installed-programs list. DisplayVersion comes from GetVersion, and
                        // UninstallString points at Uninstall.exe in the install folder.
                        try
                        {
						//保存注册表信息
                            Register re = new Register();
                            RegDomain regdomain = RegDomain.LocalMachine;
                            string SubKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + SetUp.ConstDefine.ExeName + "\\";
                            re.SubKey = SubKey;
                            re.Domain = regdomain;
                            re.CreateSubKey(SubKey, re.Domain);
                            re.WriteRegeditKey("DisplayName", NewExeNameInter);
                            re.WriteRegeditKey("DisplayVersion", GetVersion());
                            re.WriteRegeditKey("DisplayIcon", SetupAddress + "\\PC Connect.exe");
                            re.WriteRegeditKey("InstallLocation", SetupAddress + "\\");
                            re.WriteRegeditKey("UninstallString", SetupAddress + "\\Uninstall.exe");
                            re.WriteRegeditKey("Publisher", "");
                            // Either branch writes the same three values, debug=1, logpath and
                            // release=1, only in a different order.
                            if (!SetUp.ConstDefine.IsBradaviaPC)
                            {
                                string logpath = "C:\\Logs";
                                re.WriteRegeditKey("debug", 1);
                                re.WriteRegeditKey("logpath", logpath);
                                re.WriteRegeditKey("release", 1);
                            }
                            else
                            {
                                re.WriteRegeditKey("release", 1);

                                string logpath = "C:\\Logs";
                                re.WriteRegeditKey("debug", 1);
                                re.WriteRegeditKey("logpath", logpath);
                            }

                            //记录安装包语言到注册表
                            try
                            {
                                // The UI language code is stored as hex with a "0X" prefix; for
                                // example, 1033 becomes "0X409".
                                re.WriteRegeditKey("InstallLanguageCode", "0X" + Commonlib.SystemInfoes.GetUserDefaultUILanguageCode().ToString("X"));
                            }
                            catch
                            {
                            }
                            try
                            {
                                re.WriteRegeditKey("InstallLanguage", Commonlib.SystemInfoes.GetCurrentLanguage());
                            }
                            catch
                            {
                            }
                            try
                            {
                                // Records the flag as the string "1" or "0" rather than as a
                                // number.
                                re.WriteRegeditKey("IsRM", SetUp.ConstDefine.IsBradaviaPC ? "1" : "0");
                            }
                            catch
                            {
                            }
                        }
                        catch
                        {
                        }

                        // These values go under the HKCU hive of the account running the
                        // installer, unlike the HKLM entry above.
                        try
                        {
						    //保存PCTOOL数据相关的目录到Current user的注册表中
                            Register re = new Register();
                            RegDomain regdomain = RegDomain.CurrentUser;
                            string SubKey = "SOFTWARE\\" + SetUp.ConstDefine.ExeName + "\\";
                            re.SubKey = SubKey;
                            re.Domain = regdomain;
                            re.CreateSubKey(SubKey, re.Domain);
                            re.WriteRegeditKey("DataFileName", DataAddress);
                            re.WriteRegeditKey("IgnoreVersion", "");     
                            //如果是大版本升级不需要初始化快启 和 登录设置
                            if (!SetUp.ConstDefine.IsUpdate)
                            {
							//保存开机启动的设置到Current user的注册表中
                                if (AutoStart)
                                {
                                    re.WriteRegeditKey("DisableAutoBoot", "0");
                                }
                                else
                                {
                                    re.WriteRegeditKey("DisableAutoBoot", "1");
                                }
                            }
                        }
                        catch
                        {
                        }
						// The installing user, whose registry names this data folder, gets modify rights on it.
                        t = new Thread(() =>
                        {
                            try
                            {
                                if (!Directory.Exists(DataAddress))
                                {
                                    Directory.CreateDirectory(DataAddress);
                                }
                                // The '*' prefix tells icacls the account is given as a SID.
                                // (OI)(CI) makes the grant inherit to files and subfolders, and M
                                // is modify access.
                                string cmd1 = "\"" + DataAddress + "\" /grant *" + System.Security.Principal.WindowsIdentity.GetCurrent().User.Value + ":(OI)(CI)M";
                                executeCmd(cmd1, "icacls.exe");
                            }
                            catch
                            {
                            }
                        });
                        t.IsBackground = true;
                        t.Start();

                        // Registers the shell extension DLL only if it exists in the install
                        // folder. A trailing backslash is added first so the file path joins
                        // correctly.
                        t2 = new Thread(() =>
                        {
						    //安装PC Tool的ShellExt插件
                            try
                            {
                                string exeaddr = SetupAddress;
                                if(!exeaddr.EndsWith("\\"))
                                {
                                    exeaddr += "\\";
                                }
                                if (System.IO.File.Exists(exeaddr + "PCConnectShellEx.dll"))
                                {
                                    SetUp.ConstDefine.InstallShell(exeaddr + "PCConnectShellEx.dll");
                                }
                            }
                            catch
                            {
                            }
                        });
                        t2.IsBackground = true;
                        t2.Start();

                        try
                        {
                            // The temporary zip is removed only after extraction has finished; any
                            // error is ignored.
                            if (System.IO.File.Exists(ziptmppath)) { System.IO.File.Delete(ziptmppath); }
                        }
                        catch { }
                        try
                        {
                            // Sets SDL_AUDIODRIVER to "directsound" through SysEnvironment.
                            SetUp.Models.SysEnvironment.SetSysEnvironment("SDL_AUDIODRIVER", "directsound");
                        }
                        catch (Exception)
                        {
                        }

                        //创建r5专用配置，并删除
                        if (SetUp.ConstDefine.IsBradaviaPC)
                        {
                            // With the flag set, the _RM config overwrites the main .Config
                            // (overwrite is allowed), and then the source file is removed.
                            try
                            {
                                string dstFile = SetupAddress+"\\PC Connect.exe.Config";
                                string srcFile = SetupAddress+"\\PC Connect.exe_RM.Config";
                                System.IO.File.Copy(srcFile, dstFile, true);
                                System.IO.File.Delete(srcFile);
                            }
                            catch
                            {}
                        }
                        else
                        {
                            // Without the flag, the _RM config is simply deleted; File.Delete does
                            // not throw for a file that does not exist.
                            try
                            {
                                string delFile = SetupAddress + "\\PC Connect.exe_RM.Config";
                                 System.IO.File.Delete(delFile);
                            }
                            catch
                            {
                            }
                        }
                        // Runs after every other configuration step, just before the worker hands
                        // off to Func.
                        ClosCast();

                        Thread.Sleep(500);
                        // Invoke blocks the worker until Func has run on the UI thread, which
                        // shows Finish and hides this window.
                        System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DeleFunc(Func));
                    }

                    else
                    {
                        //安装失败数据上报
                        Slogan.DataReportHelper.ReportC005();
                        // The failure dialog must run on the UI thread. Both dialog results close
                        // this window, so retry and close end the same way.
                        this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                        {
                            string btnRetry = Commonlib.LANBETECMethod.GetLanguageText("BUTTON_3");
                            string btnClose = Commonlib.LANBETECMethod.GetLanguageText("BUTTON_2");
                            string tips = Commonlib.LANBETECMethod.GetLanguageText("Tips_Str");
                            SetUp.Windows.PopUpWindowWithURL p = new SetUp.Windows.PopUpWindowWithURL(tips, TextBlock_5, btnRetry, btnClose, Visibility.Collapsed, Visibility.Collapsed, "", null, Visibility.Visible);
                            bool? show = p.ShowDialog();
                            if (show.Value)
                            {
                                FunClose();
                            }
                            else
                            {
                                FunClose();
                            }

                        }));

                    }

                });
                // Named so it can be identified in a debugger. As a background thread, it does not
                // keep the process alive after the UI closes.
                thread.Name = "progressBar";
                thread.IsBackground = true;
                thread.Start();

            }
            catch
            {
                // Reached only if creating the install folder or starting the worker throws; the
                // install then never starts.
                MessageBox.Show(TextBlock_18);
            }


        }

        /// <summary>
        /// 获取所有用户的桌面目录
        /// </summary>
        /// <returns></returns>
        public string GetAllUsersDesktopFolderPath()
        {
            // The buffer holds MAX_PATH * 2 characters. The return code of SHGetFolderPath is not
            // checked, so the method returns whatever the builder holds after the call.
            StringBuilder sb = new StringBuilder(MAX_PATH * 2);
            SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DESKTOPDIRECTORY, IntPtr.Zero, 0, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Deletes shortcuts left by installs older than 3.2. It reads the previous version from
        /// the uninstall key, so it only acts on a machine that already has that entry.
        /// </summary>
        private void DeleteOldIcon()
        {
            try
            {
                RegDomain regdomain = RegDomain.LocalMachine;
                string SubKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + SetUp.ConstDefine.ExeName + "\\";
                Register re = new Register();
                re.SubKey = SubKey;
                re.Domain = regdomain;
                // No DisplayVersion means no previous install, so there is nothing to remove.
                if (re.ReadRegeditKey("DisplayVersion") == null) 
                {
                    return;
                }

                string olddata = re.ReadRegeditKey("DisplayVersion").ToString();
                string[] aft = olddata.Split('.');
                // The version needs four numeric dotted parts. Fewer parts or text throw, the
                // outer catch swallows it, and nothing is deleted.
                Version ActiveVersion = new Version(Convert.ToInt32(aft[0].ToString()), Convert.ToInt32(aft[1].ToString()), Convert.ToInt32(aft[2].ToString()), Convert.ToInt32(aft[3].ToString()));
                try
                {
                    if (ActiveVersion < new Version(3, 2))
                    {                   
						//小于3.2，直接删除掉桌面和菜单快捷方式
                        try
                        {
                            try
                            {
                                    // Checks the current user's desktop for three possible names:
                                    // the constant name, the Chinese name and ExeNameInter.
                                    String desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                                    desktopPath += "\\";
                                    if (System.IO.File.Exists(desktopPath + SetUp.ConstDefine.ExeName + ".lnk"))
                                    { System.IO.File.Delete(desktopPath + SetUp.ConstDefine.ExeName + ".lnk"); }
                                    if (System.IO.File.Exists(desktopPath + SetUp.ConstDefine.ChinessExeName + ".lnk"))
                                    { System.IO.File.Delete(desktopPath + SetUp.ConstDefine.ChinessExeName + ".lnk"); }
                                    if (System.IO.File.Exists(desktopPath + ExeNameInter + ".lnk"))
                                    { System.IO.File.Delete(desktopPath + ExeNameInter + ".lnk"); }
                            }
                            catch{ }

                            try
                            {
                                // The all-users desktop check uses NewExeNameInter as its third
                                // name, not ExeNameInter as on the per-user desktop.
                                String alldesktopPath = GetAllUsersDesktopFolderPath();
                                if (!alldesktopPath.EndsWith("\\"))
                                {
                                    alldesktopPath += "\\";
                                }
                                if (System.IO.File.Exists(alldesktopPath + SetUp.ConstDefine.ExeName + ".lnk"))
                                { System.IO.File.Delete(alldesktopPath + SetUp.ConstDefine.ExeName + ".lnk"); }
                                if (System.IO.File.Exists(alldesktopPath + SetUp.ConstDefine.ChinessExeName + ".lnk"))
                                { System.IO.File.Delete(alldesktopPath + SetUp.ConstDefine.ChinessExeName + ".lnk"); }
                                if (System.IO.File.Exists(alldesktopPath + NewExeNameInter + ".lnk"))
                                { System.IO.File.Delete(alldesktopPath + NewExeNameInter + ".lnk"); }
                            }
                            catch
                            { }

                            // Start Menu entries are looked up only at this fixed all-users path
                            // and only under the two constant names.
                            String menuPath1 = "C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\" + SetUp.ConstDefine.ExeName + ".lnk";
                            if (System.IO.File.Exists(menuPath1))
                            { System.IO.File.Delete(menuPath1); }
                            String menuPath2 = "C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\" + SetUp.ConstDefine.ChinessExeName + ".lnk"; 
                            if (System.IO.File.Exists(menuPath2))
                            { System.IO.File.Delete(menuPath2); }
                        }
                        catch (Exception)
                        { }
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }

        }


        /// <summary>
        /// Used once, after shortcuts are created, to make the shell refresh.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        public const uint SHCNF_IDLIST = 0x0000;
        public const uint SHCNE_ASSOCCHANGED = 0x08000000;  //文件关联改变

        /// <summary>
        /// Backs GetAllUsersDesktopFolderPath. CSIDL_COMMON_DESKTOPDIRECTORY selects the desktop
        /// folder shared by all users.
        /// </summary>
        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder lpszPath);
        private const Int32 MAX_PATH = 260;
        private const Int32 CSIDL_COMMON_DESKTOPDIRECTORY = 0x19;

        /// <summary>
        /// Deletes a folder tree depth-first: files are deleted directly and subfolders by
        /// recursion, then the folder itself. Directory.Delete is non-recursive here, so it needs
        /// the folder empty. Any exception stops that level quietly, and on a missing path the
        /// attribute calls throw before anything is deleted.
        /// </summary>
        private void RemoveDirectory(String path)
        {
            try
            {
                DirectoryInfo folder = new DirectoryInfo(path);
                folder.Attributes = FileAttributes.Normal & FileAttributes.Directory;
                File.SetAttributes(path, System.IO.FileAttributes.Normal);
                if (Directory.Exists(path))
                {
                    Directory.GetFileSystemEntries(path).ToList().ForEach(t =>
                   {
                       //文件夹必须用递归删除
                       if (File.Exists(t))
                           File.Delete(t);
                       else
                           RemoveDirectory(t);
                   });
                    Directory.Delete(path);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Delegate type used to pass Func to Dispatcher.Invoke.
        /// </summary>
        public delegate void DeleFunc();
        /// <summary>
        /// Writes AutoEnabled = 0 under the PlayToReceiver key in HKLM. Any failure is ignored.
        /// </summary>
        public static void ClosCast()
        {
            try
            {
                Register re = new Register();
                RegDomain regdomain = RegDomain.LocalMachine;
                string SubKey = "SOFTWARE\\Microsoft\\PlayToReceiver\\";
                re.SubKey = SubKey;
                re.Domain = regdomain;
                // Registry64 stops a 32-bit process on 64-bit Windows from having this write
                // redirected into the WOW6432Node view.
                re.View = Microsoft.Win32.RegistryView.Registry64;
                re.CreateSubKey(SubKey, re.Domain);
                re.WriteRegeditKey("AutoEnabled", 0);
            }
            catch
            {
            }
        }
        public static String GetVersion()
        {

            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                string[] array = asm.FullName.Split(',');
                string r = array[1].Split('=')[1].ToString();
                return r;
            }
            catch
            {
                return "1.0.0.0";
            }

        }
        /// <summary>
        /// Must run on the UI thread, because it creates and shows a window. The finish guard means
        /// the success report and the Finish window happen only once, however many times Func is
        /// invoked.
        /// </summary>
        public void Func()
        {
            if (finish == null)
            {
                //安装成功数据上报
                Slogan.DataReportHelper.ReportC004();
               
                {
                    finish = new Finish();
                    finish.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    finish.Show();
                    this.Hide();
                }
            }
        }
        /// <summary>
        /// Closes the window. Used by the failure dialog for both of its outcomes.
        /// </summary>
        public void FunClose()
        { 
            Close();
        }
        /// <summary>
        /// Starts exePath with command as its arguments, hidden and with standard input and output
        /// redirected. It does not wait for the process or read its output, and it always returns
        /// an empty string whether or not the start succeeded.
        /// </summary>
        public static String executeCmd(string command, string exePath)
        {
            Process p = null;
            try
            {

                p = new Process();
                p.StartInfo.FileName = exePath;
                p.StartInfo.UseShellExecute = false;        //是否使用操作系统shell启动  
                p.StartInfo.RedirectStandardInput = true;   //接受来自调用程序的输入信息  
                p.StartInfo.RedirectStandardOutput = true;  //由调用程序获取输出信息  
                p.StartInfo.CreateNoWindow = true;          //不显示程序窗口  

                p.StartInfo.Arguments = command;//执行的参数
                p.Start();
            }
            catch
            {
                p.Close();
            }
            return "";
        }
        /// <summary>
        /// Moves the bar forward only. A count not above the current value is ignored, so a retried
        /// unzip cannot push progress back. For example, num 400 with max 1000 shows 40%. A max of
        /// zero gives infinity or NaN instead of throwing.
        /// </summary>
        private void callback(int num, int max)
        {
            double percent = Math.Round((num * 1.0 / max) * 100, 0);
            if (CurentValueS < num)
            {
                
                    CurentValueS = num;
                    LabelText = TextBlock_7 + " " + percent.ToString() + "%";
                
            }
        }
        /// <summary>
        /// Lets the borderless window be dragged while the left button is held and the pointer is
        /// within the window's height.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            int tpheight = ((int)this.Height);
            if (e.GetPosition(this).Y > tpheight ) return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }

        }
        /// <summary>
        /// Copies the embedded zip resource to filePath in 4096-byte blocks. If the resource name
        /// is not found, GetManifestResourceStream returns null, the read throws, and the method
        /// returns false, as it does for any I/O failure.
        /// </summary>
        public static bool ReleaseFile(string filePath)
        {
            try
            {
                int BLOCK_SIZE = 4096;
                byte[] buffer = new byte[BLOCK_SIZE];
                int readLength = 0;
                int len = 0;
                Assembly assembly = Assembly.GetExecutingAssembly();
                using (Stream stream = assembly.GetManifestResourceStream("SetUp.Source.Release.Release.zip"))
                {
                    using (FileStream fileStream = System.IO.File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                        while ((readLength = stream.Read(buffer, 0, BLOCK_SIZE)) > 0)
                        {
                            fileStream.Write(buffer, 0, readLength);
                            len += readLength;
                        }
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// The worker stages are kept in fields, and none is ever joined, so each stage runs on its
        /// own once started.
        /// </summary>
        private Thread thread;
        private Thread thread2;
        private Thread driverThread;
        private Thread wifidriverThread;
        private Thread end;
        private Thread tt;
        private Thread t;
        private Thread t2;
        private Thread dfmThread;
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Minimize button handler; installation keeps running on its threads.
            this.WindowState = WindowState.Minimized;
        }

        private void Image_MouseLeftButtonUp2(object sender, MouseButtonEventArgs e)
        {
            // Close button handler; any install steps still running are not waited for.
            this.Close();
        }

        //关闭/最小化按钮变化
        private void closeDownChange1(object sender, MouseEventArgs e)
        {           
            // Hover image for the minimize button; closeLeveChange1 restores the normal image when
            // the pointer leaves.
            imgMix.Source = new BitmapImage(new Uri("pack://application:,,,/Source/imgs/min_on.png", UriKind.Absolute));           
        }

        /// <summary>
        /// 关闭/最小化/按钮恢复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void closeLeveChange1(object sender, MouseEventArgs e)
        {            
            // Puts back the normal minimize image that closeDownChange1 swapped out on hover.
            imgMix.Source = new BitmapImage(new Uri("pack://application:,,,/Source/imgs/min.png", UriKind.Absolute));           
        }
    }
}
