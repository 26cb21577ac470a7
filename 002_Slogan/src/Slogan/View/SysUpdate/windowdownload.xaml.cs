/*
 * Downloads the installer to the user's temp folder on a background thread, shows progress through
 * bound properties, then launches the installer elevated. Rendering the window starts the thread.
 * DownLoad first reads the content length to size the progress bar, then hands the transfer to
 * UpdateCheckHelper.DownloadFile, whose callback updates the percentage. The outcome is marshalled
 * to the UI thread: success runs the installer and closes the window, while failure shows the
 * retry panel, whose button starts a fresh thread. Static fields carry the link, installer path
 * and update type between these steps, and closing the window sets a flag so that a finishing
 * download launches nothing.
 */
using CefSharp;
using GalaSoft.MvvmLight.Messaging;
using NAudio.CoreAudioApi;
using Newtonsoft.Json;
using Slogan.Entity;
using Slogan.Entity.Message;
using Slogan.Model;
using Slogan.View;
using System;
using System.Net;
using System.Threading;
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

namespace Slogan.View.SysUpdate
{
    /// <summary>
    /// WindowDownload.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bordHei", "8", IsEnabledCorner = false)]
    public partial class WindowDownload : BaseWindow
    {
        /// <summary>
        /// Static and replaced on each start or retry, so only the latest thread is referenced.
        /// </summary>
        public static Thread downloadThread;
        public static string downloadUrl = "";
        /// <summary>
        /// Full path of the downloaded installer. DownLoad sets it, and it is used both to launch
        /// the file and to delete it on close.
        /// </summary>
        public static string exeUrl = "";
        public static string updateType = "";
        /// <summary>
        /// Bound progress maximum. It is set to the response's byte length, so CurentValueS can
        /// take raw byte counts.
        /// </summary>
        public double MaxValueS { get { return _MaxValueS; } set { _MaxValueS = value; NotifyPropertyChanged("MaxValueS"); } }
        public double CurentValueS { get { return _CurentValueS; } set { _CurentValueS = value; NotifyPropertyChanged("CurentValueS"); } }
        public string LabelText { get { return _LabelText; } set { _LabelText = value; NotifyPropertyChanged("LabelText"); } }
        public string WinTitle { get { return _WinTitle; } set { _WinTitle = value; NotifyPropertyChanged("WinTitle"); } }
        private string _LabelText = "";
        private string _WinTitle = "";
        private double _MaxValueS = 100;
        private double _CurentValueS = 0;
        /// <summary>
        /// Format string with one placeholder for the percentage text, e.g. "25%".
        /// </summary>
        public string DownLoadStr = "";
        public string RetryStr = "";
        public string DownloadFailStr2 = "";
        /// <summary>
        /// Set when the user closes the window: a download still running then ends without
        /// starting the installer.
        /// </summary>
        private volatile bool isClosedByUser = false;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="url"></param>
        public WindowDownload(string url)
        {
            InitializeComponent();
            try
            {
                // Picks a logo for the current UI language; if the image fails to load, the
                // exception is ignored and the default source stays.
                string uri = string.Format("pack://application:,,,/Static/res/images/UpdateLogo_{0}.png", SystemInfoes.GetCurrentLanguageForPic());
                updateLogoimg.Source = new BitmapImage(new Uri(uri));
            }
            catch
            {

            }
            DownLoadStr = LANBETECMethod.GetLanguageText("Alread_Download");
            RetryStr = LANBETECMethod.GetLanguageText("Retry");
            DownloadFailStr2 = LANBETECMethod.GetLanguageText("ERROR_Tips2");
            RetryBut.Text = RetryStr;
            Loaded += WindowDownload_Loaded;
            downloadUrl = url;
            Topmost = true;
            // Title and label show 0% until the first progress report arrives.
            WinTitle = string.Format(DownLoadStr, "0%");
            LabelText = string.Format(DownLoadStr, "0%");
        }
        private void WindowDownload_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// 加载完成后触发事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnContentRendered(EventArgs e)
        {
            // Starting here rather than in the constructor means the window is already on screen
            // when the download begins. IsBackground lets the process exit without waiting for
            // this thread.
            downloadThread = new Thread(() =>
            {
                DownLoad();
            });
            downloadThread.IsBackground = true;
            downloadThread.Start();
        }

        public delegate void DeleFunc();
        public delegate void SuccessFunc();
        public void DownLoad()
        {
            // Without a link, the failure view is shown at once.
            if (String.IsNullOrEmpty(downloadUrl))
            {
                // Dispatcher.Invoke blocks this worker until the UI thread has run the handler,
                // because WPF controls may only be touched on that thread.
                App.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new DeleFunc(Func));
                return;
            }
            // The installer always lands at %TEMP%\PCSetUp.exe. Any old copy is deleted first, and
            // a failed delete is ignored.
            string Tmp = Environment.GetEnvironmentVariable("TEMP");
            string fileFullName = Tmp + "\\PCSetUp.exe";
            exeUrl = fileFullName;
            try
            {
                if (System.IO.File.Exists(fileFullName))
                {
                    System.IO.File.Delete(fileFullName);
                }
            }
            catch
            {
            }
            try
            {
                // A separate request made only to read the length; its response is disposed before
                // DownloadFile makes its own request.
                HttpWebRequest myWebRequest = (HttpWebRequest)WebRequest.Create(downloadUrl);
                using (HttpWebResponse myWebResponse = (HttpWebResponse)myWebRequest.GetResponse())
                {
                    long totalBytes = myWebResponse.ContentLength;
                    MaxValueS = totalBytes;
                }
                // DownloadFile reports progress through callback and returns whether the file was
                // saved.
                bool state = LanbetecUpdate.UpdateCheckHelper.DownloadFile(downloadUrl, fileFullName, callback);
                // The user closed the window mid-download, so the finished file is not run.
                if (state && isClosedByUser)
                {
                    return;
                }
                if (state)
                {
                    App.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new SuccessFunc(FuncDownLoadSuccess));
                }
                else
                {
                    App.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new DeleFunc(Func));
                }
            }
            catch (Exception ex)
            {
                App.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new DeleFunc(Func));
            }
        }
        public void FuncDownLoadSuccess()
        {
            // Launches the installer, then closes this window whether or not the launch succeeded.
            OpenExe(exeUrl, updateType);
            this.Close();
        }
        /// <summary>
        /// 启动 exe 进程
        /// </summary>
        /// <param name="exepath"></param>
        private void OpenExe(String exepath, string updatetype)
        {
            System.Diagnostics.ProcessStartInfo pro = new System.Diagnostics.ProcessStartInfo();
            pro.FileName = exepath;
            pro.Verb = "RunAs";
            // The verb takes effect only through the shell.
            pro.UseShellExecute = true;
            // The installer receives /update as its command-line argument.
            pro.Arguments = "/update";//下载任务，完成安装
            using (System.Diagnostics.Process process = new System.Diagnostics.Process())
            {
                try
                {
                    // An elevated start throws if, for example, the user declines the elevation
                    // prompt. Type "3" then ends the process; other types go on to close the
                    // window.
                    System.Diagnostics.Process.Start(pro);
                    if (updatetype == "3")
                    {
                        // For type "3" the app is told through the messenger to close its dialog
                        // once the installer has started.
                        Messenger.Default.Send<CloseDialogMessage>(new CloseDialogMessage());
                    }
                }
                catch (Exception e)
                {
                    if (updatetype == "3")
                    {
                        Environment.Exit(0);
                    }
                }
            }
        }
        /// <summary>
        /// Failure view: shows the error text, swaps the progress bar for the retry panel and puts
        /// the error in the title.
        /// </summary>
        public void Func()
        {
            ErrorInfo.Text = DownloadFailStr2;
            retryGrid.Visibility = Visibility.Visible;
            DefaultPro.Visibility = Visibility.Hidden;
            WinTitle = DownloadFailStr2;
        }
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A thread cannot be aborted on .NET; the flag keeps its download from starting
                // anything.
                isClosedByUser = true;
            }
            catch
            {

            }
            // Removes a partial or finished installer; if the file is still held open, Delete
            // throws and the exception is ignored.
            try
            {
                if (System.IO.File.Exists(exeUrl))
                {
                    System.IO.File.Delete(exeUrl);
                }
            }
            catch
            {
            }
            // Type "3" leaves no way to keep the app running without updating: it reports the end,
            // kills processes and exits.
            if (updateType == "3")
            {
                try
                {
                    (App.Current as App).ReportEnd();
                    (App.Current as App).KillAllProcess();
                    Environment.Exit(0);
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

        /// <summary>
        /// para1 of 0 means progress; -1 and any other value are ignored. Example: 2,500,000 of
        /// 10,000,000 bytes gives 25, so the label and title show the format filled with "25%", and
        /// the bar gets 2,500,000 against MaxValueS.
        /// </summary>
        private void callback(int para1, long downloadSize, long totalSize, string result)
        {
            if (para1 == 0)
            {
                // Rounds to a whole percent with Math.Round's default banker's rounding, so 12.5
                // becomes 12 and 13.5 becomes 14.
                double percentValue = Math.Round((downloadSize * 1.0 / totalSize) * 100, 0);
                CurentValueS = downloadSize;
                LabelText = string.Format(DownLoadStr, (percentValue.ToString() + "%"));
                WinTitle = string.Format(DownLoadStr, (percentValue.ToString() + "%"));
            }
            else if (para1 == -1)
            {
                return;
            }
        }
        private void retry(object sender, RoutedEventArgs e)
        {
            // Resets the bar and label to 0% and brings the progress bar back before the new
            // attempt.
            CurentValueS = 0;
            LabelText = string.Format(DownLoadStr, "0%");
            retryGrid.Visibility = Visibility.Hidden;
            DefaultPro.Visibility = Visibility.Visible;
            retryGrid.Visibility = Visibility.Hidden;
            // Each retry creates a new thread, and the static field now refers to it.
            downloadThread = new Thread(() =>
            {
                DownLoad();
            });
            downloadThread.Start();
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            int height = 50;
            // Dragging works only from the top 50 pixels.
            if (e.GetPosition(this).Y > height) return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close_on.png"));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close.png"));
        }

        private void Image_MouseLeftButtonUpMin(object sender, MouseButtonEventArgs e)
        {
            // Minimizes instead of closing, so the download thread keeps running.
            this.WindowState = WindowState.Minimized;
        }

        private void Grid_MouseEnter2(object sender, MouseEventArgs e)
        {
            ImMix.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/min_on.png"));
        }

        private void Grid_MouseLeave2(object sender, MouseEventArgs e)
        {
            ImMix.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/min.png"));
        }
    }
}
