/*
 * Runs the WPF application's whole lifetime. The constructor sets the language, logging and
 * restart rules and subscribes to session and power events. App_Startup keeps a single instance
 * per session, clears leftover helper processes and starts the websocket, the heartbeat and the
 * elevated sylaraConnService. It then opens the first window, and App_Startup1 sets up CefSharp
 * for areas other than 1. WatchServiceProcess blocks on the service and turns its exit code into
 * an error message or a shutdown. App_Exit and the unhandled-exception handler undo the native
 * setup and kill the helper processes. Much of the state lives in static ConstDefine flags, which
 * the heartbeat and session handlers read and write from background threads.
 */
using CefSharp;
using CefSharp.Wpf;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using log4net;
using Microsoft.Win32;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Dll;
using Slogan.Entity.Message;
using SetUp.Models;
using Slogan.Model;
using Slogan.View;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Slogan
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Named mutex that App_Startup uses to detect another running instance; the "Local\"
        /// prefix scopes the kernel object to the current logon session, so instances in other
        /// sessions do not see it.
        /// </summary>
        public static string LSS_MUTEX_GUID_LOCAL = @"Local\{5AA775BF-E6F3-4673-A7E1-EA7864DDBBBD}";

        /// <summary>
        /// Taken in App_Startup and held until ReleaseMutex disposes it; on a second start it is
        /// replaced by a new request for the same name.
        /// </summary>
        private System.Threading.Mutex mutex;

        /// <summary>
        /// Filled by Report while EnumWindows runs, and then used by App_Startup to bring the
        /// window of the already running instance to the front.
        /// </summary>
        private IntPtr hwndPtr;
        protected ILog log = LogManager.GetLogger(typeof(App));

        /// <summary>
        /// Started in App_Startup and waited on in WatchServiceProcess; KillAllProcess kills it and
        /// sets it to null.
        /// </summary>
        public Process sylaraProcess = null;
        /// <summary>
        /// In this class it is only cleared by KillAllProcess, which kills the "dsf" process by
        /// name rather than through this handle.
        /// </summary>
        public Process DsfProcess = null;
        /// <summary>
        /// Started and registered in WatchServiceProcess; KillAllProcess kills it first.
        /// </summary>
        public Process DragPorcess = null;

        /// <summary>
        /// Holds the current process so that the constructor can raise its priority class.
        /// </summary>
        Process process1 = null;

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpWindowClass, string lpWindowName);

        /// <summary>
        /// The string lParam is marshalled as a Unicode pointer; App_Startup uses this to send
        /// message 91 to the existing instance's window.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]

        static extern bool SendMessage(IntPtr hWnd, int Msg,

        IntPtr wParam, string lParam);

        /// <summary>
        /// Callback shape for EnumWindows; returning true asks Windows to continue to the next
        /// top-level window.
        /// </summary>
        public delegate bool CallBack(IntPtr hwnd, int lParam);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]

        public static extern IntPtr EnumWindows(CallBack x, IntPtr y);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]

        public static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder lpString, int nMaxCount);

        /// <summary>
        /// Lets Report compare a window's owning process id with the ids of the running app
        /// processes.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern int GetWindowThreadProcessId(IntPtr hwnd, out int pid);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Used to run taskkill commands; uCmdShow 0 keeps the console hidden, and the call returns
        /// without waiting for the command to finish.
        /// </summary>
        [DllImport("kernel32.dll")]

        public static extern uint WinExec(string lpCmdLine, uint uCmdShow);

        /// <summary>
        /// Set by KillAllProcess so that WatchServiceProcess, which wakes when the service dies,
        /// does not start a second KillAllProcess and exit of its own.
        /// </summary>
        private bool exitByKill = false;


        /// <summary>
        /// Counts consecutive failed ping/pong rounds in the heartbeat thread; it is reset at
        /// thread start, during file transfers and after any successful round.
        /// </summary>
        private int failedTime = 0;

        /// <summary>
        /// The delegate is held in an instance field, so it stays reachable while the shell library
        /// may call it back with file lists from shared memory.
        /// </summary>
        public Dll.ShellLoadDll.FN_ADD_FILE ProcessMemoryNotify = ProcessMemoryNotifyAct;

        /// <summary>
        /// Cleared by StartHeartThread; StopHeartThread aborts the heartbeat thread only while it
        /// is false.
        /// </summary>
        private bool IsTimeOut = false;

        #region Prevent Sleep
        [DllImport("kernel32.dll")]
        static extern uint SetThreadExecutionState(uint esFlags);


        /// <summary>
        /// These are the standard execution-state flags: StartSunpendSleep combines CONTINUOUS with
        /// DISPLAY_REQUIRED, and StopSuspendSleep passes CONTINUOUS alone to clear the earlier
        /// requirement.
        /// </summary>
        const uint ES_AWAYMODE_REQUIRED = 0x00000040;
        const uint ES_CONTINUOUS = 0x80000000;
        const uint ES_DISPLAY_REQUIRED = 0x00000002;
        const uint ES_SYSTEM_REQUIRED = 0x00000001;
        #endregion

        /// <summary>
        /// Ends the current process at once, skipping whatever shutdown work would follow; App_Exit
        /// calls it last. Returns false only if Kill throws.
        /// </summary>
        public bool CloseProcess()
        {
            try
            {
                Process current = Process.GetCurrentProcess();

                current.Kill();

            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 杀死那些已经提前打开的进程，如果不杀死的话，就会导致同时打开了多个进程
        /// </summary>

        private void CheckService()
        {
            #region 检查 SylaraConnService.exe

            // Each service name gets its own try block, so a failure to kill one process (for
            // example access denied) does not skip the next name. GetProcessesByName takes the
            // name without ".exe".
            try
            {
                Process[] processlist = Process.GetProcessesByName("sylaraConnService");
                if (processlist != null && processlist.Length > 0)
                {
                    foreach (Process thisproc in processlist)
                    {
                        thisproc.Kill();
                    }
                }
            }
            catch
            {
            }
            #endregion

            #region 检查 oafService.exe

            try
            {
                Process[] processlist = Process.GetProcessesByName("oafService");
                if (processlist != null && processlist.Length > 0)
                {
                    foreach (Process thisproc in processlist)
                    {
                        thisproc.Kill();
                    }
                }
            }
            catch
            {
            }
            #endregion

            #region 检查 onetService.exe

            try
            {
                Process[] processlist = Process.GetProcessesByName("onetService");
                if (processlist != null && processlist.Length > 0)
                {
                    foreach (Process thisproc in processlist)
                    {
                        thisproc.Kill();
                    }
                }
            }
            catch
            {
            }
            #endregion
        }


        /// <summary>
        /// Filled by PowerRegisterSuspendResumeNotification; App_Exit and the unhandled-exception
        /// handler unregister it only when it is non-zero, which means registration succeeded.
        /// </summary>
        static IntPtr registrationHandle = default(IntPtr);

        /// <summary>
        /// Static so that the struct holding the Callback delegate stays reachable for as long as
        /// the native power registration may invoke it.
        /// </summary>
        private static CommManager.LoadDll.DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS recipient;

        /// <summary>
        /// Thread that runs CheckService during the exit paths; callers Join it, so the services
        /// are gone before the next step.
        /// </summary>
        Thread th;


        /// <summary>
        /// Kills every running process whose name matches the file name of path, then starts path
        /// with shell execute in its own folder. For ".../service/sylaraConnService.exe" the name
        /// checked is "sylaraConnService". Returns null when the file is missing (nativeErrorCode
        /// stays 0) or the start throws. A Win32Exception passes its native code out, which lets
        /// App_Startup retry without elevation.
        /// </summary>
        private Process StartProcess(string path, out int nativeErrorCode, string command = "", bool asAdmin = false)
        {
            Process process = null;
            nativeErrorCode = 0;
            try
            {
                string processName = Path.GetFileNameWithoutExtension(path);
                Process[] runningList = Process.GetProcessesByName(processName);
                if (runningList != null && runningList.Length > 0)
                {
                    foreach (Process one in runningList)
                    {
                        KillProcess(one);
                    }
                    // Process.Kill only requests termination, so the half-second pause gives the
                    // old instances time to go before the new one starts.
                    Thread.Sleep(500);
                }

                if (File.Exists(path))
                {
                    try
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo
                        {
                            FileName = path,
                            UseShellExecute = true,
                            RedirectStandardInput = false,
                            RedirectStandardOutput = false,
                            CreateNoWindow = false,
                            Arguments = command,
                            WorkingDirectory = Path.GetDirectoryName(path)
                        };
                        // The "runas" verb brings up the elevation prompt; the Verb property is
                        // honoured only because UseShellExecute is true.
                        if (asAdmin)
                        {
                            startInfo.Verb = "runas";
                        }
                        process = Process.Start(startInfo);
                    }
                    catch (Win32Exception ex)
                    {
                        nativeErrorCode = ex.NativeErrorCode;
                        log.Debug($"StartProcess error:【{path}】【command:{command}】" + ex.ToString());
                        return null;
                    }
                    catch (Exception ex)
                    {
                        log.Debug($"StartProcess error:【{path}】【command:{command}】" + ex.ToString());
                        return null;
                    }
                }
            }
            catch
            {
            }
            // A missing file and a swallowed outer exception both end here and are logged as
            // "Failed".
            string result = process == null ? "Failed" : "Success";
            log.Debug($"StartProcess {result}:【{path}】【command:{command}】");
            return process;
        }

        /// <summary>
        /// 杀掉指定进程
        /// </summary>
        /// <param name="process"></param>
        private void KillProcess(Process process)
        {
            // A null process is ignored, and exceptions such as one for an already exited process
            // are swallowed, so KillAllProcess can call this on any field.
            try
            {

                if (process != null)
                {
                    log.Debug("KillProcess:" + process.ProcessName);
                    process.Kill();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// With no matching process the loop does not run and nothing happens; errors are logged
        /// rather than thrown.
        /// </summary>
        private void KillProcess(string ProcessName)
        {
            Process proc = new Process();
            try
            {
                Process[] oProcess = Process.GetProcessesByName(ProcessName);
                for (int i = 0; i < oProcess.Length; i++)//取指定名称的第一个进程。
                {
                    proc = oProcess[i];
                    proc.Kill();//杀进程。
                    return;
                }
            }
            catch (Exception ex)
            {
                log.Error("kill process error;message=" + ex.Message);
            }
        }

        /// <summary>
        /// The buffer holds 512 characters, so longer window titles come back cut off.
        /// </summary>
        private string GetWndText(IntPtr HWND)

        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(512);

            GetWindowText(HWND, sb, sb.Capacity);

            return sb.ToString();
        }

        /// <summary>
        /// EnumWindows callback: it keeps the handle of a window whose title equals the localized
        /// HOME_TOOLTIP_TITILT text and whose owner is a process named "PC Connect". It always
        /// returns true, so every window is visited, and the last match wins.
        /// </summary>
        private bool Report(IntPtr hwnd, int lParam)

        {
            string text = GetWndText(hwnd);
            if (!string.IsNullOrEmpty(text))
            {
                if (text == LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT"))
                {
                    string proName = "PC Connect";
                    Process[] processes = Process.GetProcessesByName(proName);
                    for (int i = 0; i < processes.Length; i++)
                    {
                        int processid;
                        GetWindowThreadProcessId(hwnd, out processid);
                        if (processid == processes[i].Id)
                        {
                            hwndPtr = hwnd;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the clipboard-sharing and do-not-disturb flags from
        /// HKCU\Software\&lt;ExeName&gt;\, creating the key first. A missing value is written back
        /// with its default: true for IsShareCut, and the current DataContainer value for
        /// IsNonDisturb. Boolean.Parse accepts the "True"/"False" strings that bool.ToString
        /// writes. Any other text throws, and the inner catch then resets both flags to true and
        /// false.
        /// </summary>
        private void ReadConfigFormReg()
        {
            try
            {
                try
                {
                    Register register = new Register();
                    RegDomain regDomain = RegDomain.CurrentUser;
                    string _subKey = "Software\\" + ConstDefine.ExeName + "\\";
                    register.SubKey = _subKey;
                    register.Domain = regDomain;
                    register.CreateSubKey(_subKey, regDomain);

                    object isShareCut = register.ReadRegeditKey("IsShareCut");
                    object isNonDisturb = register.ReadRegeditKey("IsNonDisturb");
                    if (isShareCut == null)
                    {
                        Commonlib.Global.CutBoardState = true;
                        register.WriteRegeditKey("IsShareCut", Commonlib.Global.CutBoardState.ToString());
                    }
                    else
                    {
                        Commonlib.Global.CutBoardState = Boolean.Parse(isShareCut.ToString());
                    }

                    if (isNonDisturb == null)
                    {
                        register.WriteRegeditKey("IsNonDisturb", Slogan.Model.DataContainer.IsNonDisturb.ToString());
                    }
                    else
                    {
                        Slogan.Model.DataContainer.IsNonDisturb = Boolean.Parse(isNonDisturb.ToString());
                    }
                }
                catch (Exception)
                {
                    Commonlib.Global.CutBoardState = true;
                    Slogan.Model.DataContainer.IsNonDisturb = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 检测系统是否是管理员模式
        /// </summary>
        /// <returns></returns>
        private bool IsAdministrator()
        {
            //获取当前Windows账户
            WindowsIdentity current = WindowsIdentity.GetCurrent();
            //创建Windows账户类型的WindowsPrincipal对象
            WindowsPrincipal windowsPrincipal = new WindowsPrincipal(current);
            //WindowsBuiltInRole可以枚举出很多权限，例如系统用户、User、Guest等等
            return windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Set in App_Startup; ReportEnd reports the minutes that have passed since then.
        /// </summary>
        public DateTime StartTime;

        /// <summary>
        /// Runs before any Startup handler. It applies a forced language, reads version and logging
        /// settings from the uninstall key, and relaunches from the exe folder when needed. Only
        /// after that does it wire the application and system events and register for power
        /// notifications.
        /// </summary>
        public App() : base()
        {
            // A non-empty "SL" setting forces the language and shows the language window. Any
            // language other than SimplifiedChinese uses the English picture set.
            if (!string.IsNullOrEmpty(ConfigurationSettings.AppSettings["SL"]))
            {
                Commonlib.SystemInfoes.CurrentLanguageName = ConfigurationSettings.AppSettings["SL"];
                if (Commonlib.SystemInfoes.CurrentLanguageName != "SimplifiedChinese")
                {
                    Commonlib.SystemInfoes.CurrentLanguageNameForPic = "English";
                }
                else
                {
                    Commonlib.SystemInfoes.CurrentLanguageNameForPic = SystemInfoes.CurrentLanguageName;
                }
                LanguageMethod.CurrentLanPath = "";
                ChangeLanguage changLan = new ChangeLanguage();
                changLan.Show();
            }

            // This only logs; an elevated app with a non-elevated explorer is noted because, per
            // the log text, dragging files then does not work.
            if (IsAdministrator())
            {
                log.Info("Current user role:Administrator");
                if (!NativeMethods.IsProcessOwnerAdmin("explorer"))
                {
                    log.Info("explorer.exe is not run as Admin, can not drag file!");
                }
            }

            // A null DisplayVersion makes the ToString call throw, and the outer catch then skips
            // the debug and logpath reads as well.
            try
            {
                RegDomain regDomain = RegDomain.LocalMachine;
                string _subKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + ConstDefine.ExeName + "\\";
                Register register = new Register { SubKey = _subKey, Domain = regDomain };
                object result = register.ReadRegeditKey("DisplayVersion");
                log.Info("CurrentVersion:" + result.ToString());
                ConstDefine.ClientVersion = result.ToString();

                // "debug" becomes ConstDefine.LogEnabled when it converts to an integer; a
                // non-numeric value is ignored and the old value is kept.
                object obj = register.ReadRegeditKey("debug");
                if (obj != null)
                {
                    try
                    {
                        ConstDefine.LogEnabled = Convert.ToInt32(obj);
                    }
                    catch
                    {
                    }
                }
                // The log path gets a trailing backslash and is created if absent: "C:\logs"
                // becomes "C:\logs\". If creation fails, logging is turned off and the path is
                // cleared.
                object logPathObj = register.ReadRegeditKey("logpath");
                if (logPathObj != null)
                {
                    try
                    {
                        string logPath = logPathObj.ToString();
                        if (!logPath.EndsWith(@"\"))
                        {
                            logPath += @"\";
                        }
                        if (!Directory.Exists(logPath))
                        {
                            Directory.CreateDirectory(logPath);
                        }
                        ConstDefine.LogPath = logPath;
                    }
                    catch
                    {
                        ConstDefine.LogEnabled = 0;
                        ConstDefine.LogPath = "";
                    }
                }
            }
            catch
            {
            }
            #region restart
            // When the working directory differs from the exe folder (for example a shortcut whose
            // start-in folder is elsewhere), the exe is relaunched from its own folder with the
            // same arguments. Argument 0, the exe path, is blanked. This process then exits before
            // any window or event wiring happens.
            string o = System.IO.Directory.GetCurrentDirectory();
            string u = AppDomain.CurrentDomain.BaseDirectory;
            if (!o.EndsWith("\\"))
            {
                o += "\\";
            }
            if (!u.EndsWith("\\"))
            {
                u += "\\";
            }
            if (o != u)
            {
                string workDirectory = u;
                string flieName = u + "PC Connect.exe";
                var paraList = Environment.GetCommandLineArgs();
                paraList[0] = "";
                string arguments = string.Join(" ", paraList);
                ExecCommand.RunTargetAppDebug(flieName, arguments, workDirectory, false);
                System.Environment.Exit(0);
            }
            #endregion

            // MvvmLight's DispatcherHelper captures the dispatcher of the calling thread, so it
            // has to be initialized here on the UI thread before any background code marshals
            // through it.
            DispatcherHelper.Initialize();
            this.Startup += App_Startup;
            this.Exit += App_Exit;
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;

            //Hook SystemEvents.SessionEnding
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            // SessionEnding is only logged; the handler does not cancel logoff or shutdown.
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;

            RegistSystemPowerNotify();
            try
            {
                // RealTime priority is requested for the whole process; if Windows refuses, the
                // exception is swallowed and the current priority stays.
                process1 = Process.GetCurrentProcess();
                process1.PriorityClass = ProcessPriorityClass.RealTime;
            }
            catch
            {

            }
        }


        /// <summary>
        /// Builds the subscribe struct with DeviceNotifyCallback and registers it with
        /// PowerRegisterSuspendResumeNotification. The flag value 2 is the Windows
        /// DEVICE_NOTIFY_CALLBACK, which marks the recipient as a callback structure. A non-zero
        /// result is logged together with the last Win32 error.
        /// </summary>
        private void RegistSystemPowerNotify()
        {
            try
            {
                recipient = new CommManager.LoadDll.DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS();
                recipient.Callback = DeviceNotifyCallback;
                recipient.Context = IntPtr.Zero;
                IntPtr recipientPtr = Marshal.AllocHGlobal(
               Marshal.SizeOf(recipient));
                Marshal.StructureToPtr(recipient, recipientPtr, false);

                const uint DEVICE_NOTIFY_CALLBACK = 2;
                uint result = CommManager.LoadDll.PowerRegisterSuspendResumeNotification(
                    DEVICE_NOTIFY_CALLBACK, ref recipient, ref registrationHandle);

                if (result != 0)
                    log.Info("Error registering for power notifications: " + Marshal.GetLastWin32Error());
                else
                    log.Info("Successfully Registered for power notifications!");
            }
            catch (Exception ex)
            {
                log.Error("RegistSystemPowerNotify exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// Static callback for suspend and resume. Resume clears IsOSSleep. Suspend sets it,
        /// broadcasts SystemPowerSuspendMessage and stops all accessories through the library.
        /// Other event types are ignored, and 0 is always returned. The logger is fetched locally
        /// because a static method cannot use the instance field.
        /// </summary>
        private static int DeviceNotifyCallback(IntPtr context, int type, IntPtr setting)
        {
            ILog log = LogManager.GetLogger(typeof(App));
            log.Info($"Device notify callback called, type = {type}");
            try
            {
                switch (type)
                {
                    case CommManager.LoadDll.PBT_APMRESUMESUSPEND:
                    case CommManager.LoadDll.PBT_APMRESUMEAUTOMATIC:
                        {
                            ConstDefine.IsOSSleep = false;
                            log.Info("PowerModes.Resume!1");
                        }
                        break;
                    case CommManager.LoadDll.PBT_APMSUSPEND:
                        {
                            ConstDefine.IsOSSleep = true;
                            log.Info("PowerModes.Suspend!DISCONNECT ALL2");

                            Messenger.Default.Send(new SystemPowerSuspendMessage());
                            CommManager.LoadDll.GetInstance().CS_API_ONet_StopAllOAccessory(0, 1, "0.0.0.0");
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                log.Error("DeviceNotifyCallback exception:" + ex.ToString());
            }
            return 0;
        }
        /// <summary>
        /// Mirrors the suspend handling in DeviceNotifyCallback, but on Resume it only logs and
        /// leaves IsOSSleep as it was.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    {

                        log.Info("PowerModes.Resume!");
                    }
                    break;
                case PowerModes.Suspend:
                    {
                        ConstDefine.IsOSSleep = true;
                        log.Info("PowerModes.Suspend!DISCONNECT ALL");
                        Messenger.Default.Send(new SystemPowerSuspendMessage());
                        CommManager.LoadDll.GetInstance().CS_API_ONet_StopAllOAccessory(0, 1, "0.0.0.0");
                    }
                    break;
            }
        }

        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            log.Info("session ending!");
        }

        /// <summary>
        /// Lock or logoff sets LockOs, and a background thread then sends OSLockMessage and stops
        /// both kinds of advertising. TypeBeforeLogout is read before the two stop calls and
        /// written back after them, so its pre-lock value survives whatever those calls do. Unlock
        /// or logon clears LockOs and IsOSSleep and restarts senseless advertising. Other switch
        /// reasons are ignored.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            log.Info("session switch!");
            switch (e.Reason)
            {
                case SessionSwitchReason.SessionLogoff:
                case SessionSwitchReason.SessionLock:
                    {
                        ConstDefine.LockOs = true;

                        log.Info("session logout!");
                        // The lock work runs on a background thread, so the system event thread is
                        // not held up by the library calls.
                        Thread pptThread = new Thread(delegate ()
                        {
                            Messenger.Default.Send(new OSLockMessage());
                            int typeBeforeLogout = ConstDefine.TypeBeforeLogout;
                            CommManager.LoadDll.GetInstance().CS_API_ONet_StopAdvertise(0, ConstDefine.PairType, ConstDefine.SessionId, false, 0);
                            CommManager.LoadDll.GetInstance().StopOAFAdvertise(true, 0);
                            ConstDefine.TypeBeforeLogout = typeBeforeLogout;
                        });
                        pptThread.IsBackground = true;
                        pptThread.Start();
                    }
                    break;
                case SessionSwitchReason.SessionLogon:
                case SessionSwitchReason.SessionUnlock:
                    {
                        ConstDefine.LockOs = false;
                        ConstDefine.IsOSSleep = false;
                        Thread pptThread = new Thread(delegate ()
                        {
                            Messenger.Default.Send(new OSUnlockMessage());
                        });
                        pptThread.IsBackground = true;
                        pptThread.Start();

                        log.Info($"SessionUnlock!ConningState:[{ConstDefine.ConningState}] CanSenseless:[{ConstDefine.CanSenseless}]");
                        // Unlike the unlock message, the restart of senseless advertising runs on
                        // the event thread itself.
                        CommManager.LoadDll.GetInstance().StartSenselessAdvertise();
                    }
                    break;
            }
        }

        /// <summary>
        /// Last-chance cleanup for UI-thread exceptions. It logs, uninitializes the OAF library,
        /// drops the power registration and stops the websocket on a background thread without
        /// waiting for it. It then kills the service processes through CheckService, joined, and
        /// finally issues forced taskkill commands for the service and helper executables.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            log.Error(e.Exception.Message);
            log.Error(e.Exception.StackTrace);
            log.Error(e);

            try
            {
                CommManager.LoadDll.GetInstance().CS_API_ICDF_OAF_UnInit();
            }
            catch { }

            try
            {
                if (registrationHandle != IntPtr.Zero)
                    CommManager.LoadDll.PowerUnregisterSuspendResumeNotification(registrationHandle);
            }
            catch { }
            Thread _thread = new Thread(delegate ()
            {
                try
                {
                    CommManager.LoadDll.GetInstance().StopWebSocket();
                }
                catch (Exception)
                {

                }
            });
            _thread.IsBackground = true;
            _thread.Start();
            th = new Thread(delegate ()
            {
                CheckService();
            });
            th.IsBackground = true;
            th.Start();
            th.Join();
            // WinExec returns once taskkill has started, so these three kills run without this
            // method waiting on them.
            WinExec("taskkill /f /IM sylaraConnService.exe", 0);
            WinExec("taskkill /f /IM DragIconWindow.exe", 0);
            WinExec("taskkill /f /IM dsf.exe", 0);
        }

        /// <summary>
        /// Sends D003, then D001 with the session length in minutes. Convert.ToInt32 rounds half to
        /// even: a start at 10:00:00 and an end at 11:30:30 give 90.5 minutes, which is sent as 90.
        /// </summary>
        public void ReportEnd()
        {
            DataReportHelper.ReportD003();
            try
            {
                DataReportHelper.ReportD001(Convert.ToInt32(System.DateTime.Now.Subtract(StartTime).TotalMinutes));
            }
            catch
            {

            }
        }

        /// <summary>
        /// 结束掉app关联的进程
        /// </summary>
        public void KillAllProcess()
        {
            // exitByKill must be set before the service dies, because WatchServiceProcess checks
            // it as soon as WaitForExit returns. The drag helper, "dsf" and the Owork process
            // (through a message) are ended before sylaraConnService, and each field is cleared
            // after its kill.
            exitByKill = true;
            KillProcess(DragPorcess);
            DragPorcess = null;
            KillProcess("dsf");
            DsfProcess = null;
            Messenger.Default.Send<CommonNoParamMessage>(new CommonNoParamMessage(), CommonMVVMToken.KillOworkProcess);
            KillProcess(sylaraProcess);
            sylaraProcess = null;
        }

        /// <summary>
        /// Order of teardown: audio watcher, CefSharp, the OAF library, the power registration,
        /// then the websocket on a background thread that is not waited for. CheckService is joined
        /// next, so the services are gone before KillAllProcess. CloseProcess sits in finally, so
        /// the process is killed even if KillAllProcess throws, and nothing after this handler
        /// runs.
        /// </summary>
        private void App_Exit(object sender, ExitEventArgs e)
        {
            AudioDeviceHelper.GetInstance().UnRegisterDeviceWatcher();
            Cef.Shutdown();
            try
            {
                CommManager.LoadDll.GetInstance().CS_API_ICDF_OAF_UnInit();
            }
            catch { }

            try
            {
                if (registrationHandle != IntPtr.Zero)
                    CommManager.LoadDll.PowerUnregisterSuspendResumeNotification(registrationHandle);
            }
            catch
            {

            }
            Thread _thread = new Thread(delegate ()
            {
                try
                {
                    CommManager.LoadDll.GetInstance().StopWebSocket();
                }
                finally
                {

                }
            });
            _thread.IsBackground = true;
            _thread.Start();
            th = new Thread(delegate ()
            {
                CheckService();
            });
            th.IsBackground = true;
            th.Start();
            th.Join();
            try
            {
                KillAllProcess();
            }
            finally
            {
                CloseProcess();
            }
        }

        /// <summary>
        /// Kills other app processes named "PC Connect" (never the current PID), the three drag
        /// helper executables and then the services through CheckService. Each group has its own
        /// try, so an exception stops only the rest of that group's loop.
        /// </summary>
        private void KillDeadProcess()
        {
            try
            {
                Process[] processlist = Process.GetProcessesByName("PC Connect");
                Process p = Process.GetCurrentProcess();
                foreach (Process thisproc in processlist)
                {
                    if (thisproc.Id != p.Id)
                    {
                        thisproc.Kill();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
            }

            try
            {
                Process[] processlist = Process.GetProcessesByName("DragIconWindow");
                foreach (Process thisproc in processlist)
                {
                    thisproc.Kill();
                }
            }
            catch
            {
            }
            finally
            {
            }
            try
            {
                Process[] processlist = Process.GetProcessesByName("DragMaskHelper");

                foreach (Process thisproc in processlist)
                {
                    thisproc.Kill();
                }
            }
            catch
            {
            }
            try
            {
                Process[] processlist = Process.GetProcessesByName("DragFileProcessHelper");

                foreach (Process thisproc in processlist)
                {
                    thisproc.Kill();
                }
            }
            catch
            {
            }
            CheckService();
        }

        /// <summary>
        /// Kills every "AsmQos" process; App_Startup calls this unless the "keepams" setting is
        /// "1".
        /// </summary>
        private void KillAmsQos()
        {
            try
            {
                Process[] processlist = Process.GetProcessesByName("AsmQos");
                foreach (Process thisproc in processlist)
                {
                    thisproc.Kill();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ReleaseMutex throws if the calling thread does not own the mutex, and that exception is
        /// swallowed. On success the mutex is disposed and nulled, so later calls do nothing.
        /// </summary>
        public void ReleaseMutex()
        {
            try
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex.Dispose();
                    mutex = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// Main startup on the UI thread. It handles the "delay" and "-boot" arguments and settles
        /// single-instance ownership. It then loads skins and flags, loads the native libraries and
        /// starts the websocket; on failure the process exits. After that come the heartbeat, the
        /// elevated service with a non-elevated retry, the service watcher, reports, shell file
        /// intake and finally the first window.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void App_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args != null && e.Args.Length > 0)
            {
                // "delay" waits 200 ms and then kills other instances, helpers and services before
                // this instance continues.
                if ("delay".Equals(e.Args[0]))
                {
                    Thread.Sleep(200);
                    try
                    {
                        KillDeadProcess();
                    }
                    catch (Exception ex)
                    {
                        log.Debug("KillDeadProcess ex: " + ex.StackTrace);
                    }
                }

                // "-boot" exits when auto-boot is disabled, or else polls once a second for a
                // wireless network. The exit check runs before waitTimes is increased, so it fires
                // after 1001 failed polls, roughly 1001 seconds, during which the UI thread is
                // blocked.
                if ("-boot".Equals(e.Args[0]))
                {
                    log.Debug("start up by boot");
                    if (ConfigDataInfoHelper.IsDisabledAutoBoot())
                    {
                        log.Debug("disable auto run exit!!");
                        System.Environment.Exit(0);
                        Shutdown();
                        return;
                    }
                    int waitTimes = 0;
                    while (!SystemInfoes.IsWireless80211Network())
                    {
                        log.Debug("Wireless80211Network does not ready，wait...");
                        if (waitTimes > 1000)
                        {
                            log.Debug("Wireless80211Network does not ready，exit app!");
                            System.Environment.Exit(0);
                            Shutdown();
                            return;
                        }
                        waitTimes++;
                        Thread.Sleep(1000);
                    }
                }
            }

            // ret is false when the named mutex already existed. If exactly one service process
            // runs and more than one app process (this one plus another), the other instance is
            // brought to the front, sent message 91 and this one exits. Otherwise the old owner is
            // treated as stale: KillDeadProcess runs, and the mutex is requested again.
            mutex = new System.Threading.Mutex(true, LSS_MUTEX_GUID_LOCAL, out var ret);

            bool isSecondStart = false;

            if (!ret)
            {
                Process[] processlist = Process.GetProcessesByName("PC Connect");
                Process[] serverlist = Process.GetProcessesByName("sylaraConnService");
                if (serverlist.Length == 1 && processlist.Length > 1)
                {
                    CallBack call = new CallBack(Report);

                    EnumWindows(call, IntPtr.Zero);

                    SetForegroundWindow(hwndPtr);

                    SendMessage(hwndPtr, 91, IntPtr.Zero, "");

                    System.Environment.Exit(0);
                    Shutdown();
                    return;
                }
                else
                {
                    isSecondStart = true;
                }

            }
            KillDeadProcess();
            if (isSecondStart)
                mutex = new System.Threading.Mutex(true, LSS_MUTEX_GUID_LOCAL, out ret);
            if (ConfigurationSettings.AppSettings["keepams"] != "1")
            {
                KillAmsQos();
            }

            // Merged dictionaries are rebuilt so that the language font file (for example
            // ".../FontDefine/English.xaml") comes first and MainSkin second. In WPF a later
            // merged dictionary wins for keys defined in both.
            Current.Resources.MergedDictionaries.Clear();
            string path = "/PC Connect;component/static/Skins/FontDefine/" + Commonlib.SystemInfoes.GetCurrentLanguageForPic() + ".xaml";
            var res1 = (ResourceDictionary)LoadComponent(new Uri(path, UriKind.Relative));
            Resources.MergedDictionaries.Add(res1);
            var res2 = (ResourceDictionary)LoadComponent(new Uri("/PC Connect;component/static/Skins/MainSkin.xaml", UriKind.Relative));
            Resources.MergedDictionaries.Add(res2);
            ConstDefine.AutoTryReconnect = ConfigDataInfoHelper.getAutoReConnect();
            ConstDefine.IsAp = ConfigurationSettings.AppSettings["IsAp"] == "1";

            try
            {
                // If the detection throws, IsBradaviaPC keeps its previous value, and the location
                // tag is read only when it is true.
                ConstDefine.IsBradaviaPC = SetupVerCheckHelper.IsBradaviaPC();
            }
            catch
            { }
            log.Debug("is bradavia pc:" + Slogan.ConstDefine.IsBradaviaPC);
            if (ConstDefine.IsBradaviaPC)
            {
                ConstDefine.BradaviaPCLoactionTag = ConstDefine.GetBradaviaPCLoaction();
                log.Debug("bradavia tag:" + Slogan.ConstDefine.BradaviaPCLoactionTag);
            }

            if (ConfigDataInfoHelper.IsRemeber())
            {
                Global.IsSavaPhoneInfo = true;
            }
            else
            {
                Global.IsSavaPhoneInfo = false;
            }

            // OverrideMetadata can be applied only once per type, so this default of 30 frames per
            // second for all timelines must stay on this one-time startup path.
            Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata { DefaultValue = 30 });
            LANBETECMethod.GetScreenScale();
            // Both connection states start at None before the native libraries are loaded and
            // their callbacks registered.
            Commonlib.Global.ConnedState = Commonlib.ConnState.None;
            ConstDefine.ConningState = Commonlib.ConnState.None;
            CommManager.LoadDll.GetInstance().LoadDatSafeDll();
            CommManager.LoadDll.GetInstance().RegisterCallBack4Log();
            CommManager.LoadDll.GetInstance().phoneInfoInfodll();

            // Runs before CS_API_StartWebSocket, which is given ConstDefine.CurrentPort.
            CommManager.LoadDll.GetInstance().GetCanUsedPort();

            log.Info("CS_API_StartWebSocket!");
            // The signature bytes come from WSSCrtHelper for the configured oafPeerDevName; the
            // restart handler below reuses them.
            byte[] siginature = WSSCrtHelper.GetCRTI(System.Configuration.ConfigurationManager.AppSettings["oafPeerDevName"]);
            var webSocketStatus = CommManager.LoadDll.GetInstance().CS_API_StartWebSocket(ConstDefine.CurrentPort, siginature, 7, 6);

            // Without a websocket the app exits here, before any service process or window is
            // started.
            if (!webSocketStatus)
            {
                log.Debug("websocket error!! exited!!");
                System.Environment.Exit(0);
                Shutdown();
            }
            else
            {
                // Starts the ICDF/OAF service (CS_API_ICDF_OAF_Init) that App_Exit ends, the
                // heartbeat to the phone, and the restart of the websocket when the library asks.
                // The restart is a closure over siginature, which the Messenger would hold only
                // weakly; keepTargetAlive (true) keeps it for the life of the application.
                CommManager.LoadDll.GetInstance().Initdll();
                StartHeartThread();
                Messenger.Default.Register<RestartWebSocketMessage>(this, msg =>
                {
                    log.Info("RestartWebSocket!");
                    CommManager.LoadDll.GetInstance().StopWebSocket();
                    CommManager.LoadDll.GetInstance().CS_API_StartWebSocket(ConstDefine.CurrentPort, siginature, 7, 6);
                }, true);
                log.Info("CheckService!");
                // Clears leftover service processes before sylaraConnService is started again.
                CheckService();

                // For LogEnabled 1 and LogPath "C:\logs\" this builds ` "1" "C:\logs\\"`. Under
                // the usual command-line rules a doubled backslash before a quote yields one
                // backslash, so the service receives C:\logs\ and the closing quote is not
                // escaped.
                string parms = string.Empty;
                if (ConstDefine.LogEnabled > 0 && !string.IsNullOrEmpty(ConstDefine.LogPath))
                {
                    parms = " \"" + ConstDefine.LogEnabled.ToString() + "\" \"" + ConstDefine.LogPath + "\\\"";
                }
                int errorCode = 0;
                // The service is started elevated; StartProcess first kills any running copy.
                sylaraProcess = StartProcess(AppDomain.CurrentDomain.BaseDirectory + "\\service\\sylaraConnService.exe", out errorCode, parms, true);
                if (sylaraProcess == null && errorCode == 1223)//用户取消了以管理员身份运行。
                {
                    log.Debug("start sylaraConnService as administrator canceled, retry as user!");
                    sylaraProcess = StartProcess(AppDomain.CurrentDomain.BaseDirectory + "\\service\\sylaraConnService.exe", out errorCode, parms, false);
                }

                // WatchServiceProcess blocks on the service for the app's lifetime, so it runs on
                // the thread pool rather than the UI thread.
                Task.Run(WatchServiceProcess);

                #region 设置变量及杂项
                try
                {
                    log.Info("Current language code:0X" + SystemInfoes.GetUserDefaultUILanguageCode().ToString("X"));
                    log.Info("Lan:" + SystemInfoes.GetCurrentLanguage());
                }
                catch { }

                // Startup reports are sent in the background, so a slow report does not delay the
                // first window.
                Task.Run(() =>
                {
                    DataReportHelper.ReportA001("");
                    DataReportHelper.ReportA003("");
                    DataReportHelper.ReportA004("");
                    DataReportHelper.ReportA006("");
                    DataReportHelper.ReportD002();
                });
                // StartTime is stamped after the service start, so ReportEnd's session length
                // counts from here.
                StartTime = System.DateTime.Now;

                ReadConfigFormReg();

                // The shell library is loaded before StartGetFileFromShell; only the "-s" argument
                // passes true, and every other case, including no arguments, passes false.
                Dll.ShellConstantMethod.LoadShellDll();
                //启动参数为 -s 时视为从快捷方式启动，尝试读取共享内存
                if (e.Args != null && e.Args.Length > 0)
                {
                    if ("-s".Equals(e.Args[0]))
                    {
                        Dll.ShellConstantMethod.StartGetFileFromShell(ProcessMemoryNotify, true, ConstDefine.SHARE_MEM_NAME, ConstDefine.HASCONTENTEVENT_NAME);
                    }
                    else
                    {
                        Dll.ShellConstantMethod.StartGetFileFromShell(ProcessMemoryNotify, false, ConstDefine.SHARE_MEM_NAME, ConstDefine.HASCONTENTEVENT_NAME);
                    }
                }
                else
                {
                    Dll.ShellConstantMethod.StartGetFileFromShell(ProcessMemoryNotify, false, ConstDefine.SHARE_MEM_NAME, ConstDefine.HASCONTENTEVENT_NAME);
                }

                #endregion

                // Registered here and unregistered at the start of App_Exit.
                AudioDeviceHelper.GetInstance().RegisterDeviceWatcher();
                ConstDefine.IsEnabledWindowCorner = false;

                // First run shows the welcome page, which opens the main window; later runs open
                // the main window at once.
                if (ConfigDataInfoHelper.IsFirst())
                {
                    // The EU area gets its own welcome page; every other area gets the default
                    // one.
                    if (ConstDefine.VerArea == (int)ConstDefine.AREA_TYPE.EU)
                    {
                        new View.View_OS13._1.WelcomePage_EU().Show();
                    }
                    else
                    {
                        new View.View_OS13._1.WelcomePage().Show();
                    }
                }
                else
                {
                    new NewHomeWindow().Show();
                }



            }

        }

        /// <summary>
        /// The extra handler is added before base.OnStartup raises Startup. Handlers run in
        /// subscription order, so App_Startup1 runs after App_Startup, which was subscribed in the
        /// constructor. For area 1, CefSharp is never initialized here.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            if (ConstDefine.VerArea != 1)
            {
                this.Startup += new System.Windows.StartupEventHandler(this.App_Startup1);
            }
            base.OnStartup(e);
        }

        #region cef关键参数
        /// <summary>
        /// Static because InitCefsharp is static. App_Startup1 fills them, and InitCefsharp passes
        /// them into CefSettings.
        /// </summary>
        private static string lib;
        private static string browser;
        private static string locales;
        private static string res;
        private static string cefLog;
        private static string UserDataPath;
        private static string cachePath;
        #endregion

        /// <summary>
        /// Builds the CefSharp paths under CefSharpRun\x64 and deletes the cache under
        /// %TEMP%\CefsharpCachePath\ when the configuration asks. It makes sure the user data
        /// folder exists, then initializes CefSharp only if libcef.dll loads through
        /// CefLibraryHandle. Any exception is logged and startup continues without CefSharp.
        /// </summary>
        private void App_Startup1(object sender, StartupEventArgs e)
        {
            #region cef关键参数
            try
            {
                string CefRootPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "CefSharpRun\\");
                lib = Path.Combine(CefRootPath, "x64\\libcef.dll");
                browser = Path.Combine(CefRootPath, "x64\\CefSharp.BrowserSubprocess.exe");
                locales = Path.Combine(CefRootPath, "x64\\locales\\");
                res = Path.Combine(CefRootPath, "x64\\");
                // With LogPath "" Path.Combine yields plain "ceflog.log", a path relative to the
                // working directory.
                cefLog = Path.Combine(ConstDefine.LogPath, "ceflog.log");
                UserDataPath = ConfigDataInfoHelper.UserDataPath() + "\\temp";
                cachePath = Environment.GetEnvironmentVariable("TEMP") + "\\CefsharpCachePath\\";
                try
                {
                    if (ConfigDataInfoHelper.GetNeedClearWebCache())
                    {
                        if (System.IO.Directory.Exists(cachePath))
                        {
                            log.Debug("delete webpage cache start.");
                            System.IO.Directory.Delete(cachePath, true);
                        }
                    }
                }
                catch (Exception exx)
                {
                    log.Error("delete webpage cache fail.error:" + exx.ToString());
                }
                if (!Directory.Exists(UserDataPath))
                {
                    Directory.CreateDirectory(UserDataPath);
                }
                var libhandle = new CefLibraryHandle(lib);
                bool isLibhandleLoadSuccess = !libhandle.IsInvalid;
                if (isLibhandleLoadSuccess)
                {
                    InitCefsharp();
                }
            }
            catch (Exception ex)
            {
                log.Error("App_Startup1 on error:" + ex.ToString());
            }


            #endregion
        }

        /// <summary>
        /// NoInlining keeps the CefSettings construction inside its own method, so the JIT resolves
        /// CefSharp.Wpf types only when InitCefsharp is actually called.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void InitCefsharp()
        {
            // This switch must be set before any browser is created for legacy JavaScript binding
            // to take effect.
            CefSharpSettings.LegacyJavascriptBindingEnabled = true;
            var settings = new CefSharp.Wpf.CefSettings
            {
                Locale = CultureInfo.CurrentCulture.Name,
                BrowserSubprocessPath = browser,
                LocalesDirPath = locales,
                ResourcesDirPath = res,
                LogFile = cefLog,
                UserDataPath = UserDataPath,
                CachePath = cachePath
            };
            // These switches turn off proxy auto-detection and proxy use and disable GPU
            // acceleration in all browser processes.
            settings.CefCommandLineArgs.Add("proxy-auto-detect", "0");
            settings.CefCommandLineArgs.Add("no-proxy-server", "1");
            settings.CefCommandLineArgs.Add("disable-gpu", "1");
            // Cef.Initialize may run only once per process, hence the IsInitialized guard.
            if (!Cef.IsInitialized)
            {
                Cef.Initialize(settings);
                Cef.EnableHighDPISupport();
            }
        }

        /// <summary>
        /// Starts a background thread that, once a minute, asks Windows to keep the display on. The
        /// first request comes only after the first 60-second sleep. The loop ends only when
        /// StopSuspendSleep aborts the thread, and the abort exception is swallowed.
        /// </summary>
        public void StartSunpendSleep()
        {
            suspendSysSleepT = new System.Threading.Thread(
                                               delegate ()
                                               {
                                                   try
                                                   {
                                                       while (true)
                                                       {
                                                           System.Threading.Thread.Sleep(60000);
                                                           SetThreadExecutionState(ES_CONTINUOUS | ES_DISPLAY_REQUIRED);
                                                       }
                                                   }
                                                   catch
                                                   {

                                                   }
                                               });
            suspendSysSleepT.IsBackground = true;
            suspendSysSleepT.Start();
        }

        #region Prevent Sleep
        private Thread suspendSysSleepT;
        /// <summary>
        /// Aborts the keep-awake thread, then passes ES_CONTINUOUS alone to clear the display
        /// requirement; the second step runs even if the abort throws.
        /// </summary>
        public void StopSuspendSleep()
        {
            try
            {
                if (suspendSysSleepT != null)
                {
                    suspendSysSleepT.Abort();
                    suspendSysSleepT = null;
                }
            }
            catch { }
            SetThreadExecutionState(ES_CONTINUOUS);
        }

        #endregion

        #region heart bit
        private Thread heartThread;
        /// <summary>
        /// Replaces any running heartbeat thread with a new one. Every stop is followed by a fresh
        /// start, and IsTimeOut is reset first so StopHeartThread may abort the old thread.
        /// </summary>
        public void StartHeartThread()
        {
            IsTimeOut = false;
            StopHeartThread();
            heartThread = new System.Threading.Thread(
                                               delegate ()
                                               {
                                                   try
                                                   {
                                                       // The thread waits 10 s before its first check.
                                                       // While neither P2P nor QR is connected, it keeps
                                                       // refreshing lastCheckTime every 10 s, so a new
                                                       // connection starts with a fresh heartbeat window.
                                                       failedTime = 0;
                                                       System.Threading.Thread.Sleep(10000);
                                                       while (true)
                                                       {
                                                           if (!ConstDefine.IsP2P_Connect && !ConstDefine.ConnectByQR)
                                                           {
                                                               System.Threading.Thread.Sleep(10000);
                                                               ConstDefine.lastCheckTime = DateTime.Now;

                                                           }
                                                           else
                                                           {
                                                               // During any file transfer the ping is skipped,
                                                               // failures reset and lastCheckTime refreshed, so a
                                                               // long transfer does not count as a lost heartbeat.
                                                               if (ConstDefine.ReciveFileFormPhone || ConstDefine.SendFileToPhone || ConstDefine.DragFileFromPhone)
                                                               {
                                                                   log.Debug("file transfering , suspend ping/pong");
                                                                   System.Threading.Thread.Sleep(10000);
                                                                   failedTime = 0;
                                                                   try
                                                                   {
                                                                       ConstDefine.lastCheckTime = DateTime.Now;
                                                                   }
                                                                   catch
                                                                   {
                                                                   }
                                                                   continue;
                                                               }

                                                               //ping/pong
                                                               CmdDevData cmddata = new CmdDevData();
                                                               // The ping is a JSON "cmd" message of type
                                                               // "ping/pong" from role "pc" in category "synergy",
                                                               // stamped with the current timestamp.
                                                               cmddata.cmd_body = "";
                                                               cmddata.cmd_type = "ping/pong";
                                                               CmdDataJson json = new CmdDataJson();
                                                               json.msg_type = "cmd";
                                                               json.msg_body = cmddata;
                                                               json.src_role = "pc";
                                                               json.category = "synergy";
                                                               json.timestamp = LANBETECMethod.GetTimeStamp();
                                                               string jsonDataStr = JsonHelper.SerializeObject(json);

                                                               log.Debug("ping/pong");
                                                               var sendStatus = CommManager.LoadDll.GetInstance().WebSocketSendMessage(jsonDataStr, jsonDataStr.Length, (int)Dll.ShellConstantMethod.ENUM_ST_MESSAGE_TYPE.ESMT_JSON);

                                                               var checkPhoneHeartOK = true;
                                                               // When the phone's heartbeats are tracked, the age
                                                               // of lastCheckTime decides health. At 12 s the link
                                                               // counts as alive but a lag notice may be sent; at
                                                               // 35 s the round fails. A null lastCheckTime makes
                                                               // the cast throw, and the round is then treated as
                                                               // healthy.
                                                               if (ConstDefine.ReceiveHeartBit)
                                                               {
                                                                   try
                                                                   {
                                                                       DateTime now = DateTime.Now;
                                                                       double tickSecondsSinceLastHeartBit = now.Subtract((DateTime)ConstDefine.lastCheckTime).TotalSeconds;
                                                                       if (tickSecondsSinceLastHeartBit < 30)
                                                                       {
                                                                           checkPhoneHeartOK = true;
                                                                           log.Debug($"checkPhoneHeartOK:true");
                                                                           if (tickSecondsSinceLastHeartBit > 10)
                                                                           {
                                                                               if (ConstDefine.LastNoticeNetBadTime == null)
                                                                               {
                                                                                   Messenger.Default.Send(new ShowDisplayLagMsg());
                                                                               }
                                                                               else
                                                                               {
                                                                                   double diffTick = now.Subtract((DateTime)ConstDefine.lastCheckTime).TotalMinutes;

                                                                                   if (diffTick > 5)
                                                                                       Messenger.Default.Send(new ShowDisplayLagMsg());
                                                                               }
                                                                           }
                                                                       }
                                                                       else
                                                                       {
                                                                           checkPhoneHeartOK = false;
                                                                           log.Debug($"checkPhoneHeartOK:false");
                                                                       }


                                                                   }
                                                                   catch { }
                                                               }
                                                               // A round fails if the send fails or the phone
                                                               // heartbeat is too old, and any success resets the
                                                               // count; rounds repeat about every 5 s.
                                                               if (!sendStatus || !checkPhoneHeartOK)
                                                               {
                                                                   failedTime++;
                                                                   log.Debug($"ping/pong fialed,times({failedTime})");
                                                               }
                                                               else
                                                               {
                                                                   failedTime = 0;
                                                               }
                                                               System.Threading.Thread.Sleep(5000);

                                                           }

                                                       }
                                                   }
                                                   catch
                                                   {

                                                   }
                                               });
            heartThread.IsBackground = true;
            heartThread.Start();
        }

        /// <summary>
        /// Aborts the heartbeat thread only while IsTimeOut is false; exceptions from Abort are
        /// swallowed, and the field keeps pointing at the old thread.
        /// </summary>
        public void StopHeartThread()
        {
            try
            {
                if (heartThread != null && !IsTimeOut)
                {
                    heartThread.Abort();
                }
            }
            catch
            {

            }
        }
        #endregion

        #region 3.1.6 memshare
        /// <summary>
        /// A shell notification is accepted only when it carries both tags; the text between them
        /// is a newline-separated list of paths.
        /// </summary>
        public static string MouseAddFileEndTag = "Mouse button and right is adding the files and folders to share end!";
        public static string MouseAddFileStartTag = "Mouse right key is adding the files and folders to share head!";
        /// <summary>
        /// 共享内存 被动通知 处理方法
        /// </summary>
        /// <param name="fileInfo"></param>
        private static bool ProcessMemoryNotifyAct(string fileInfo)
        {
            // The list is reset on every call, so a message without both tags leaves it empty. For
            // start + "C:\a.txt\nC:\b\n" + end, the tags are stripped and empty pieces dropped,
            // leaving "C:\a.txt" and "C:\b". Receivers get a separate copy of the list. The method
            // returns true in every case.
            ConstDefine.ShellSendFileList = new List<string>();

            //判断 头 尾 必须包含指令时才允许注入
            if (fileInfo.Contains(MouseAddFileStartTag) && fileInfo.Contains(MouseAddFileEndTag))
            {

                string realFileArr = fileInfo.Replace(MouseAddFileEndTag, "").Replace(MouseAddFileStartTag, "");
                foreach (var one in realFileArr.Split('\n'))
                {
                    if (!string.IsNullOrEmpty(one))
                    {
                        ConstDefine.ShellSendFileList.Add(one);
                    }
                }

                #region 发送关闭失败视图及发送文件消息
                var sendFileList = new List<string>();
                sendFileList.AddRange(ConstDefine.ShellSendFileList);
                Messenger.Default.Send(new CloseFailedProcessViewMessage());
                Messenger.Default.Send(new ShellSendFileMessage { ShellSendFileList = sendFileList });
                #endregion
            }

            return true;
        }

        #endregion
        /// <summary>
        /// Watches WMI process-deletion events, polled every second, for the PID of sylaraProcess.
        /// A non-zero exit code other than -1 raises AppExceptionMessage(2); otherwise the process
        /// exits. If ExitCode cannot be read, the code stays 0 and the app exits.
        /// </summary>
        private void StartOAFServiceMonitor()
        {
            try
            {
                WqlEventQuery eventQuery = new WqlEventQuery(
                "__InstanceDeletionEvent",
                new TimeSpan(0, 0, 1),
                "TargetInstance ISA 'Win32_Process'");
                ManagementEventWatcher watcher = new ManagementEventWatcher(eventQuery);
                watcher.EventArrived += ((object sender, EventArrivedEventArgs e) =>
                {
                    try
                    {
                        if (sylaraProcess != null && sylaraProcess.Id == GetTargetPid(e.NewEvent))
                        {
                            int exceCode = 0;
                            try
                            {
                                exceCode = sylaraProcess.ExitCode;
                                log.Error("oaf exit with code:" + exceCode);
                            }
                            catch { }
                            log.Error("OafService exited!");
                            if (exceCode != -1 && exceCode != 0)
                            {
                                Messenger.Default.Send(new AppExceptionMessage(2));
                            }
                            else
                            {
                                Environment.Exit(0);
                                Shutdown();
                            }
                        }
                    }
                    catch { }
                });
                watcher.Start();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }


        /// <summary>
        /// TargetInstance is the deleted Win32_Process; its ProcessId is converted to int for
        /// comparison with Process.Id.
        /// </summary>
        private int GetTargetPid(ManagementBaseObject mobj)
        {
            ManagementBaseObject instance = (ManagementBaseObject)mobj["TargetInstance"];
            return Convert.ToInt32(instance["ProcessId"]);
        }

        /// <summary>
        /// Runs on the thread pool. It initializes account info, starts DragIconWindow (killing any
        /// copy first) and registers both child processes with ChildProcessTracker. It then blocks
        /// until sylaraConnService exits and maps its exit code to an app exception message or a
        /// full shutdown.
        /// </summary>
        private void WatchServiceProcess()
        {
            CommManager.LoadDll.GetInstance().InitAccountInfo();
            Thread.Sleep(1000);

            int nativeErrorCode;
            {
                DragPorcess = StartProcess(AppDomain.CurrentDomain.BaseDirectory + "\\DragIconWindow.exe", out nativeErrorCode, "", false);
                if (DragPorcess != null)
                {
                    ChildProcessTracker.AddProcess(DragPorcess);
                }
                Thread.Sleep(500);
            }

            #region WaitForExit
            if (sylaraProcess != null)
            {
                ChildProcessTracker.AddProcess(sylaraProcess);
                // Blocks this pool thread for as long as the service runs.
                sylaraProcess.WaitForExit();
            }
            else
            {
                log.Error("sylaraConnProcess=null,cannot WaitForExit()");
            }
            #endregion
            int? exitCode = 0;
            try
            {
                // If reading ExitCode throws, exitCode keeps its initial 0 and the exit is treated
                // as normal.
                exitCode = sylaraProcess?.ExitCode;
                log.Error("sylara exit with code:" + exitCode);
            }
            catch { }
            log.Error("sylaraConnProcess exited!");

            // A null exit code, from sylaraProcess never having started, fails both comparisons
            // and lands in the abnormal branch as AppExceptionMessage(2). Only 0 and -1 count as a
            // normal stop.
            if (exitCode != -1 && exitCode != 0)
            {
                // -3 maps to AppExceptionMessage(1), -5 to AppExceptionMessage(3), and any other
                // abnormal code to AppExceptionMessage(2).
                if (exitCode == -3)
                {
                    Messenger.Default.Send(new AppExceptionMessage(1));
                }
                else if (exitCode == -5)
                {
                    Messenger.Default.Send(new AppExceptionMessage(3));
                }
                else
                {
                    Messenger.Default.Send(new AppExceptionMessage(2));
                }
            }
            else
            {
                // A normal service exit shuts the app down, unless KillAllProcess caused it, in
                // which case exitByKill is already true and the other shutdown path is left to
                // finish.
                if (!exitByKill)
                {
                    log.Debug("KillAllProcess();");
                    KillAllProcess();
                    System.Environment.Exit(0);
                    Shutdown();
                }
            }
        }
    }
}
