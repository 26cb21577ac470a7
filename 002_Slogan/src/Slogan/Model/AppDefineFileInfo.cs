
/*
 * Describes one file being handled: its local path and FileInfo, a phone-side full path, sending
 * and shell-origin flags, and integer position and size values. It is a bare holder with no logic,
 * and nothing here checks or links these values.
 */
namespace Slogan.Model
{
    public class AppDefineFileInfo
    {
        private string path;
        private System.IO.FileInfo targetFileInfo;
        private string phoneFullPath;
        public string FilePath { get => path; set => path = value; }
        public System.IO.FileInfo TargetFileInfo { get => targetFileInfo; set => targetFileInfo = value; }

        public string PhoneFullPath { get => phoneFullPath; set => phoneFullPath = value; }
        public bool IsSending { get; set; }

        public bool IsFromShell { get; set; }

        /// <summary>
        /// pointx, pointy, castwidth and castheight start at 0 and are stored as given, with no
        /// range check.
        /// </summary>
        public int pointx { get; set; }

        public int pointy { get; set; }

        public int castwidth { get; set; }
        public int castheight { get; set; }
    }

}
