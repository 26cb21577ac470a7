/*
 * Floating window that can be dragged with the left mouse button and accepts dropped files. Only
 * the first dropped path is inspected: when it is a folder, every file below it is collected into
 * the files list by a recursive walk; when it is a plain file, nothing is added. The window is
 * shared through a lazily created Instance.
 */
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Slogan.View
{
	public partial class SuspendedWindow : BaseWindow
    {
        /// <summary>
        /// Volatile so the unlocked first check in Instance sees a fully published window once
        /// another thread has created it.
        /// </summary>
        private static volatile SuspendedWindow instance = null;
        private static object locke = new object();
        /// <summary>
        /// Collected paths accumulate across drops; nothing here clears the list.
        /// </summary>
        List<string> files = new List<string>();
        public SuspendedWindow()
        {
            InitializeComponent();
        }
        public static SuspendedWindow Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the window exists,
                // the inner one keeps two racing callers from both creating it.
                if (instance == null)
                {
                    lock (locke)
                    {
                        if (instance == null)
                        {
                            instance = new SuspendedWindow();
                        }
                    }
                }
                return instance;
            }
            // Assigning null makes the next read create a fresh window.
            set
            {
                instance = value;
            }
        }

        private void SuspendedWin_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        private void Window_DragEnter(object sender, DragEventArgs e)
        {
            // Only file-drop data is offered a copy effect; anything else gets no drop effect.
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) e.Effects = DragDropEffects.Copy;
            else e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
        private void Window_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) e.Effects = DragDropEffects.Copy;
            else e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
        private void Window_Drop(object sender, DragEventArgs e)
        {
            string[] droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
            // Only element 0 is read, so when several items are dropped the rest are ignored.
            string firstPath = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
            System.IO.FileInfo file = new System.IO.FileInfo(firstPath);
            if ((file.Attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
            {
                DoDir(firstPath);
            }
        }
        void DoDir(string dir)
        {
            AddDirFiles(dir);
        }
        /// <summary>
        /// A folder's files are listed before its subfolders: a holding x and b\y gives a\x, then
        /// a\b\y. A folder that cannot be read is skipped, and the walk goes on with the rest.
        /// </summary>
        void AddDirFiles(string dir)
        {
            try
            {
                System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(dir);
                foreach (System.IO.FileInfo f in d.GetFiles())
                {
                    files.Add(f.FullName); 
                    Console.WriteLine(f.FullName + "   " + f.Length.ToString());
                }
                foreach (System.IO.DirectoryInfo dd in d.GetDirectories()) AddDirFiles(dd.FullName);
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
	}
}
