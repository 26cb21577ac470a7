using System;
using System.Collections.Generic;
using System.IO;

namespace Commonlib
{
    /// <summary>
    /// Finds where Explorer puts the placeholder files ("temp.download") that the client drags out
    /// of its window: the folder of such a copy is where the user dropped them.
    /// </summary>
    public class FileDDWatcher
    {
        private const string PlaceholderName = "temp.download";

        public static FileDDWatcher Instance { get; } = new FileDDWatcher();

        private readonly object lockObj = new object();
        private readonly List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();
        private readonly List<string> paths = new List<string>();
        private int expected;

        private FileDDWatcher()
        {
        }

        /// <summary>
        /// Starts watching every ready fixed drive for new copies of the placeholder, forgetting
        /// those found before; at most fileNum of them are kept.
        /// </summary>
        public void StartWatcher(int fileNum)
        {
            StopWatcher();
            lock (lockObj)
            {
                paths.Clear();
                expected = fileNum;
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    if (drive.DriveType != DriveType.Fixed || !drive.IsReady)
                    {
                        continue;
                    }
                    try
                    {
                        FileSystemWatcher watcher = new FileSystemWatcher(drive.RootDirectory.FullName, PlaceholderName)
                        {
                            IncludeSubdirectories = true,
                            NotifyFilter = NotifyFilters.FileName
                        };
                        watcher.Created += OnFileCreated;
                        watcher.EnableRaisingEvents = true;
                        watchers.Add(watcher);
                    }
                    catch (Exception)
                    {
                        // A drive that cannot be watched is left out.
                    }
                }
            }
        }

        public void StopWatcher()
        {
            lock (lockObj)
            {
                foreach (FileSystemWatcher watcher in watchers)
                {
                    watcher.EnableRaisingEvents = false;
                    watcher.Dispose();
                }
                watchers.Clear();
            }
        }

        /// <summary>
        /// The copies found since StartWatcher, in the order they appeared.
        /// </summary>
        public string[] GetTempFilePath()
        {
            lock (lockObj)
            {
                return paths.ToArray();
            }
        }

        private void OnFileCreated(object sender, FileSystemEventArgs e)
        {
            // The originals are created in the temp folder and are not a drop target.
            string tempFolder = Path.Combine(Path.GetTempPath(), "TempDirectory");
            if (e.FullPath.StartsWith(tempFolder, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            lock (lockObj)
            {
                if (paths.Count < expected && !paths.Contains(e.FullPath))
                {
                    paths.Add(e.FullPath);
                }
            }
        }
    }
}
