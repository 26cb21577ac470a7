/*
 * Shows a "setup downloaded" window that lets the user start an already downloaded installer
 * elevated. The constructor localizes the texts and stores the installer path and update type in
 * static fields that the button and close handlers read. Starting the installer asks the app,
 * through the messenger, to close its dialog. With update type "3", a failed start exits the
 * process. Closing this window then sends the close-dialog message instead of only closing the
 * window, and falls back to exiting if that send throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Clipboard = System.Windows.Clipboard;
using Cursors = System.Windows.Input.Cursors;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using MessageBox = System.Windows.MessageBox;
using LanbetecUpdate;
using Commonlib;
using System.Windows.Threading;
using CefSharp.Wpf;
using Microsoft.Win32;
using System.Management;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using ContextMenu = System.Windows.Controls.ContextMenu;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using DataObject = System.Windows.DataObject;
using Image = System.Windows.Controls.Image;
using Label = System.Windows.Controls.Label;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBoxResult = System.Windows.MessageBoxResult;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Panel = System.Windows.Controls.Panel;
using Point = System.Windows.Point;
using ProgressBar = System.Windows.Controls.ProgressBar;
using SystemColors = System.Windows.SystemColors;
using System.Windows.Interop;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using System.Windows.Threading;
using System.Diagnostics;
using Slogan.Entity;
using GalaSoft.MvvmLight.Messaging;

namespace Slogan.View.SysUpdate
{
    /// <summary>
    /// WindowFinish.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "2", IsEnabledCorner = false)]
    public partial class WindowFinish : BaseWindow
    {
        /// <summary>
        /// These fields are static, so a second instance overwrites the path and type of the first.
        /// </summary>
        public static string exePath = "";
        public static string updateType = "";
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="fZipPath">下载文件路径</param>
        /// <param name="_updateType">是否强制升级</param>
        public WindowFinish(string fZipPath, string _updateType)
        {
            InitializeComponent();
            try
            {
                // Language-specific logo; if it fails to load, the default stays.
                string uri = string.Format("pack://application:,,,/Static/res/images/UpdateLogo_{0}.png", SystemInfoes.GetCurrentLanguageForPic());
                updateLogoimg.Source = new BitmapImage(new Uri(uri));
            }
            catch
            {

            }
            string DownloadFinishStr = LANBETECMethod.GetLanguageText("SetUp_Download");
            DownLoadFinish.Content = DownloadFinishStr;
            Title = DownloadFinishStr;
            Loaded += WindowFinish_Loaded;
            // fZipPath goes straight to ProcessStartInfo.FileName, so it must be the path of a
            // runnable installer.
            exePath = fZipPath;
            updateType = _updateType;
            Topmost = true;
        }
        private void WindowFinish_Loaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// 启动exe进程
        /// </summary>
        private void OpenExe(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.ProcessStartInfo pro = new System.Diagnostics.ProcessStartInfo();
            // Unlike the launch in the download window, no /update argument is passed here.
            pro.FileName = exePath;
            pro.Verb = "RunAs";
            // The verb takes effect only through the shell.
            pro.UseShellExecute = true;
            using (System.Diagnostics.Process process = new System.Diagnostics.Process())
            {
                try
                {
                    // Declining the elevation prompt makes Start throw. Only type "3" then exits;
                    // other types leave this window open so the user can try again.
                    System.Diagnostics.Process.Start(pro);
                    // Sent only after the start has succeeded.
                    Messenger.Default.Send<CloseDialogMessage>(new CloseDialogMessage());
                }
                catch (Exception ex)
                {
                    if (updateType == "3")
                    {
                        Environment.Exit(0);
                    }
                }
            }
        }
        /// <summary>
        ///关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // For type "3", closing does not just dismiss this window. It asks the app through the
            // messenger to close its dialog, and if that send throws, it reports the end, kills
            // processes and exits.
            if (updateType == "3")
            {
                try
                {
                    Messenger.Default.Send<CloseDialogMessage>(new CloseDialogMessage());
                }
                catch
                {
                    (App.Current as App).ReportEnd();
                    (App.Current as App).KillAllProcess();
                    Environment.Exit(0);
                }
            }
            else
            {
                this.Close();
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // The limit is the window's own Height, so a press anywhere within that height drags
            // the window, unlike the fixed top bands in the other update windows.
            int height = (int)this.Height;
            if (e.GetPosition(this).Y > height) return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover swaps the close icon for the theme's highlighted image, and leaving restores
            // the plain one.
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close_on.png"));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close.png"));
        }

        private void Grid_MouseEnter2(object sender, MouseEventArgs e)
        {
            // Same hover swap for the minimize icon.
            ImMix.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/min_on.png"));
        }

        private void Grid_MouseLeave2(object sender, MouseEventArgs e)
        {
            ImMix.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/min.png"));
        }

        private void Image_MouseLeftButtonUpMin(object sender, MouseButtonEventArgs e)
        {
            // Minimizes the window and leaves the installer choice open.
            this.WindowState = WindowState.Minimized;
        }
    }
}
