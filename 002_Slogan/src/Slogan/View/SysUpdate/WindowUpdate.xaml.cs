/*
 * Shows the new-version prompt and routes the user's choice. "Update now" opens the download
 * window, "not now" or the close image dismisses the prompt, and the ignore label writes the
 * version to the registry. The constructor fills in the localized texts and stores the version,
 * link and update type in static fields that the click handlers read later. It also hides choices
 * according to the type. With type "3" neither the ignore nor the not-now choice is shown, and
 * closing ends the app through an exit message.
 */
using Slogan.Entity;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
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
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Windows.Threading;
using Slogan.Entity.Message;
using Slogan.View;
using GalaSoft.MvvmLight.Messaging;

namespace Slogan.View.SysUpdate
{
    /// <summary>
    /// WindowUpdate.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class WindowUpdate : BaseWindow
    {
        /// <summary>
        /// These fields are static, so each new prompt overwrites the values of any earlier one,
        /// and the handlers read these rather than instance state.
        /// </summary>
        public static string downloadUrl = "";
        public static string updateVersion = "";
        public static string update_typeStr = "";
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="version">newVesion</param>
        /// <param name="url">downUrl</param>
        public WindowUpdate(string version, string update_desc, string url, string update_type)
        {
            InitializeComponent();
            string LabelIgnore = LANBETECMethod.GetLanguageText("LABEL_Ignore");//忽略此版本（自动更新过程将不再检查此版本）
            labIgnore.Text = LabelIgnore;
            string NotUpdate = LANBETECMethod.GetLanguageText("NOT_Update");//暂不更新
            CancelBut.Text = NotUpdate;
            string UpdateNow = LANBETECMethod.GetLanguageText("Update_Now");//马上更新
            OkBut.Text = UpdateNow;
            string Vision = LANBETECMethod.GetLanguageText("NewVision");//发现新版本
            FindNewVision.Text = Vision;
            Title = Vision;
            descName.Text = update_desc;
            
            // Read only by the update-now handler, which hands it to the download window.
            downloadUrl = url;
           
            updateVersion = version;
            // Button widths are known only after layout, so the ignore label is sized in Loaded
            // rather than here.
            Loaded += WindowUpdate_Loaded;

            update_typeStr = update_type;
            // Type "2" keeps both buttons but drops the ignore option; any type other than "2" or
            // "3" shows all three choices.
            if (update_type == "2")//选填强制更新，第三种为必须强制更新
            {
                labIgnore.Visibility = Visibility.Hidden;
            }
            if (update_type == "3")
            {
                labIgnore.Visibility = Visibility.Hidden;
                notUpdate.Visibility = Visibility.Hidden;
            }
        }

        private void WindowUpdate_Loaded(object sender, RoutedEventArgs e)
        {
            // Gives the ignore text whatever width the two buttons and an 85-pixel margin leave;
            // e.g. a 520-wide window with 110- and 125-wide buttons caps it at 200.
            labIgnore.MaxWidth = ActualWidth - notUpdate.ActualWidth - updateNow.ActualWidth - 85;
        }
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Type "3" offers no way to keep running the old version: closing reports the end,
            // asks the app to exit via the messenger, then closes this window.
            if(update_typeStr == "3")
            {
                (Application.Current as App).ReportEnd();
                Messenger.Default.Send<ExitAppMessage>(new ExitAppMessage());
                this.Close();
            }
            else
            {
                this.Close();
            }
        }
        /// <summary>
        /// 暂不更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 马上更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            WindowDownload winDownload = new WindowDownload(downloadUrl);
            // Set on the static field after construction but before Show. The download starts only
            // once the new window's content is rendered, so the type is in place when the
            // installer launch reads it.
            WindowDownload.updateType = update_typeStr;
            winDownload.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            winDownload.Show();
            // The prompt closes at once; from here on the download window drives the flow.
            this.Close();
        }
        /// <summary>
        /// 屏蔽此版本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Label_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Any failure while writing the key, such as lacking rights to the machine hive, is
            // swallowed, and the window still closes.
            try
            {
                // Stores the declined version as IgnoreVersion under SOFTWARE\<exe name>\ in the
                // local machine hive, creating the key first.
                Commonlib.Register reg = new Commonlib.Register();
                Commonlib.RegDomain domain = Commonlib.RegDomain.LocalMachine;
                string subKey = "SOFTWARE\\"+ ConstDefine.ExeName + "\\";
                reg.SubKey = subKey;
                reg.Domain = domain;
                reg.CreateSubKey(subKey, domain);//创建注册表
                reg.WriteRegeditKey("IgnoreVersion", updateVersion);
            }
            catch (Exception ec)
            {

            }

            this.Close();
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging works only from the top 40 pixels, the title area.
            if (e.GetPosition(this).Y > 40) return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void closeMouseEnter(object sender, MouseEventArgs e)
        {
            // Hover swaps the close icon for the theme's highlighted image; ThemeName is a path
            // prefix placed before "images/".
            imgClose.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close_on.png"));
        }

        private void closeMouseLeave(object sender, MouseEventArgs e)
        {
            imgClose.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close.png"));
        }

        private void closeMouseEnter2(object sender, MouseEventArgs e)
        {
            // Hover raises the ignore label from 0.5 to 0.85 opacity, and leaving restores 0.5.
            labIgnore.Opacity = 0.85;
        }

        private void closeMouseLeave2(object sender, MouseEventArgs e)
        {
            labIgnore.Opacity = 0.5;
        }
    }
}
