using System.IO;

namespace SetUp
{
    /// <summary>
    /// The files an install leaves in its folder.
    /// </summary>
    public static class InstalledFilePath
    {
        private static readonly string[] Files =
        {
            "PC Connect.exe", "PC Connect.exe.Config", "PC Connect.exe_RM.Config", "PCConnectService.exe",
            "TaskStart.exe", "Servicetask.exe", "Uninstall.exe", "PCConnectShellEx.dll", "PCConnectShellEx2.dll",
            "service\\pantaConnService.exe", "PIE\\PieComponent.INF", "PIE\\PieExtension.INF",
            "DFM\\dokan.inf", "Drivers\\Netwtw08.INF"
        };

        private static readonly string[] Folders = { "service", "PIE", "DFM", "Drivers" };

        /// <summary>
        /// Deletes the product's files from an earlier install made directly into olddir (a drive
        /// root), and its subfolders when they are left empty. Nothing else there is touched, and a
        /// file that cannot be deleted is left.
        /// </summary>
        public static void DeleteOldFiles(string olddir)
        {
            foreach (string file in Files)
            {
                try
                {
                    File.Delete(Path.Combine(olddir, file));
                }
                catch
                {
                }
            }
            foreach (string folder in Folders)
            {
                try
                {
                    string path = Path.Combine(olddir, folder);
                    if (Directory.Exists(path) && Directory.GetFileSystemEntries(path).Length == 0)
                    {
                        Directory.Delete(path);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
