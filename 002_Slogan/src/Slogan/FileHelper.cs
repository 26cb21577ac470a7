using System.IO;

namespace Slogan
{
    public static class FileHelper
    {
        /// <summary>
        /// True when another process has the file open, so that it cannot be opened alone. A
        /// missing file is not occupied.
        /// </summary>
        public static bool IsOccupied(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }
            try
            {
                using (new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }
}
