using System;
using System.IO;
using System.IO.Compression;

namespace SetUp
{
    public static class ZipArchive
    {
        /// <summary>
        /// Extracts every entry of zipFile into targetDir, overwriting existing files. After each entry
        /// progress gets (done, 1600) with done running up to 800: unpacking fills the first half of
        /// the progress window's scale, whose later steps start at 800 ("50%").
        /// False when the archive cannot be read or a file cannot be written.
        /// </summary>
        public static bool UnZip2(string zipFile, string targetDir, Action<int, int> progress)
        {
            try
            {
                using (System.IO.Compression.ZipArchive archive = ZipFile.OpenRead(zipFile))
                {
                    int count = archive.Entries.Count;
                    int index = 0;
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string path = Path.Combine(targetDir, entry.FullName);
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            Directory.CreateDirectory(path);
                        }
                        else
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            entry.ExtractToFile(path, true);
                        }
                        index++;
                        if (progress != null)
                        {
                            progress(index * 800 / count, 1600);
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
    }
}
