using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Commonlib;

namespace SetUp
{
    /// <summary>
    /// The installer's shared state and the process, shell-extension and registry helpers that
    /// its windows and the silent mode call.
    /// </summary>
    public static class ConstDefine
    {
        private static bool _isEnabledWindowCorner;

        /// <summary>
        /// Every set is pushed to the corner attribute, so all windows follow it unless their
        /// attribute ignores the global switch.
        /// </summary>
        public static bool IsEnabledWindowCorner
        {
            get { return _isEnabledWindowCorner; }
            set
            {
                _isEnabledWindowCorner = value;
                Slogan.View.SetCornerForWindowAttribute.IsGlobalEnabledCorner = value;
            }
        }

        public static string ExeName = "PC Connect";

        /// <summary>
        /// The display name used when the language table has no "ExeName" text.
        /// </summary>
        public static string ChinessExeName = "PC Connect";

        /// <summary>
        /// The oldest Wi-Fi driver date accepted (yyyyMMdd); the driver prompt names its year and month.
        /// </summary>
        public static string DriverData = "20181001";

        public static bool IsBradaviaPC;

        /// <summary>
        /// Set by /update: the install runs without the main window.
        /// </summary>
        public static bool IsUpdate;

        /// <summary>
        /// Set when the earlier install sat directly in a drive root (olddir), whose files are deleted
        /// before the new install.
        /// </summary>
        public static bool NeedMoveOldFiles;

        public static string olddir = "";

        /// <summary>
        /// Set when the user chose to install the bundled Intel Wi-Fi driver.
        /// </summary>
        public static bool UpdateWifiDriver;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, uint dwFlags);

        /// <summary>
        /// Registers the shell extension and waits for regsvr32.
        /// </summary>
        public static void InstallShell(string dll)
        {
            RunAndWait("regsvr32", "/s \"" + dll + "\"");
        }

        /// <summary>
        /// Unregisters the shell extension and waits for regsvr32, so that the file can be renamed.
        /// </summary>
        public static void UninstallShell(string dll)
        {
            RunAndWait("regsvr32", "/s /u \"" + dll + "\"");
        }

        /// <summary>
        /// Starts exePath with the arguments and does not wait for it.
        /// </summary>
        public static void executeCmd(string command, string exePath)
        {
            Process.Start(new ProcessStartInfo(exePath, command) { UseShellExecute = false, CreateNoWindow = true });
        }

        /// <summary>
        /// Ends every process of that name, so that its files can be replaced.
        /// </summary>
        public static void KillProcess(string name)
        {
            foreach (Process process in Process.GetProcessesByName(name))
            {
                try
                {
                    process.Kill();
                    process.WaitForExit(3000);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Ends the processes of that name whose executable lies under installDir.
        /// </summary>
        public static void KillChildProcess(string name, string installDir)
        {
            foreach (Process process in Process.GetProcessesByName(name))
            {
                try
                {
                    if (!string.IsNullOrEmpty(installDir) && process.MainModule.FileName.StartsWith(installDir, StringComparison.OrdinalIgnoreCase))
                    {
                        process.Kill();
                        process.WaitForExit(3000);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes a value of the product's per-user key, HKCU\SOFTWARE\{ExeName}.
        /// </summary>
        public static void WriteRegist(string name, string value)
        {
            Register register = new Register();
            register.SubKey = "SOFTWARE\\" + ExeName + "\\";
            register.Domain = RegDomain.CurrentUser;
            register.WriteRegeditKey(name, value);
        }

        private static void RunAndWait(string exePath, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(exePath, arguments) { UseShellExecute = false, CreateNoWindow = true }))
            {
                process.WaitForExit();
            }
        }
    }
}
