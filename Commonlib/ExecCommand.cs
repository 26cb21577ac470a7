using System.Diagnostics;

namespace Commonlib
{
    /// <summary>
    /// Starts other programs and documents.
    /// </summary>
    public static class ExecCommand
    {
        /// <summary>
        /// Starts fileName with arguments in workDirectory ("" keeps the current one); with wait,
        /// returns only when it has exited. Returns the started process.
        /// </summary>
        public static Process RunTargetAppDebug(string fileName, string arguments, string workDirectory = "", bool wait = false)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = true
            };
            if (!string.IsNullOrEmpty(workDirectory))
            {
                info.WorkingDirectory = workDirectory;
            }
            Process process = Process.Start(info);
            if (wait && process != null)
            {
                process.WaitForExit();
            }
            return process;
        }

        /// <summary>
        /// Opens the (quoted) files or commands through cmd's start, as Explorer would.
        /// </summary>
        public static void executeCmd(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("cmd.exe", "/c start \"\" " + string.Join(" ", args))
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            Process.Start(info)?.Dispose();
        }
    }
}
