/*
 * Shows the About dialog: it fills its labels from the language text table, reads the installed
 * version from the uninstall registry entry, and checks for a newer package on a background
 * thread. When the check returns package details, the download address goes into the static
 * downloadUrl and the update button appears; otherwise the up-to-date label is shown. Clicking
 * that button opens the download window with the stored address and closes this one. The other
 * handlers open the agreement page through the shell, keep a single open-source notice window,
 * drag the window and swap the close icon on hover.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using LanbetecUpdate;
using Commonlib;
using Slogan.View.SysUpdate;

namespace Slogan.View
{
    [SetCornerForWindow("bdRoot", "16", IsEnabledCorner = true)]
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Slogan.View.BaseWindow
    {
        /// <summary>
        /// Shared by all instances; written on the UI thread when the update check finds a package
        /// and read by Button_Click, so it stays empty until a check succeeds.
        /// </summary>
        public static string downloadUrl = "";
        public static Version curverion = null;
        public static kaiyuan ky = null;
        /// <summary>
        /// Localized prefix placed before the version string in versionLabel.
        /// </summary>
        public string CurrentInternation = "";
        /// <summary>
        /// TextBlock_16 and TextBlock_17 hold the localized texts for the up-to-date label and the
        /// update button, loaded once in the constructor.
        /// </summary>
        public string TextBlock_16 = "";
        public string TextBlock_17 = "";
        public AboutWindow()
        {
            InitializeComponent();
            try
            {
                // Picks a logo per language; if the pack resource cannot be loaded, the exception
                // is swallowed and the image keeps whatever source it had.
                string uri = string.Format("pack://application:,,,/Static/res/images/UpdateLogo_{0}.png", SystemInfoes.GetCurrentLanguageForPic());
                updateLogoimg.Source = new BitmapImage(new Uri(uri));
            }
            catch
            {
            }
            var userXieyi = LANBETECMethod.GetLanguageText("TextBlock_14");
            this.UserXieYi.Text = userXieyi;
            var xiyi = LANBETECMethod.GetLanguageText("TextBlock_15");
            this.KaiYuanShengMing.Text = xiyi;
            CurrentInternation = LANBETECMethod.GetLanguageText("TextBlock_13");
            TextBlock_17 = LANBETECMethod.GetLanguageText("TextBlock_17");
            TextBlock_16 = LANBETECMethod.GetLanguageText("TextBlock_16");
            updataBtnText.Text = this.TextBlock_17;
            this.CurrentNewest.Text = this.TextBlock_16;

            var HOME_MENU_ABOUT = LANBETECMethod.GetLanguageText("HOME_MENU_ABOUT");
            this.AboutLab.Text = HOME_MENU_ABOUT;
            this.Title = HOME_MENU_ABOUT;
            // Deferring init to Loaded means the registry read and the network check start only
            // once the window is being shown.
            this.Loaded += AboutWindow_Loaded;
            this.Topmost = true;
        }

        private void AboutWindow_Loaded(object sender, RoutedEventArgs e)
        {
            init();
        }

        /// <summary>
        /// Each call starts a new background check thread, so calling it again repeats the whole
        /// check.
        /// </summary>
        public void init()
        {
            try
            {
                RegDomain kct = RegDomain.LocalMachine;
                // The version comes from the DisplayVersion value of this application's uninstall
                // entry in the LocalMachine domain.
                string subkey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + ConstDefine.ExeName + "\\";
                Commonlib.Register register = new Commonlib.Register();
                register.SubKey = subkey;
                register.Domain = kct;
                Object obj = register.ReadRegeditKey("DisplayVersion");
                // The value needs at least three dot-separated integer parts: "3.2.1" builds
                // Version(3,2,1) and shows prefix + "3.2.1". A missing value, fewer parts or a
                // non-number throws, the catch below hides it, and neither the label nor the
                // update check happens. The local declared here has the same name as the static
                // field, which stays unchanged.
                var cvs = obj.ToString();
                string[] visList = cvs.Split('.');
                Version curverion = new Version(Convert.ToInt32(visList[0].ToString()), Convert.ToInt32(visList[1].ToString()), Convert.ToInt32(visList[2].ToString()));
                versionLabel.Text = this.CurrentInternation + cvs;
                // The check runs off the UI thread; the surrounding try covers only the registry
                // read and the thread start, not the work done inside this lambda.
                Thread thread = new Thread(() =>
                {
                    var updateUrl = ConstDefine.GetUpdateUrlNew();
                    var finalUpdateUrl = updateUrl + "?langCode=" + LANBETECMethod.GetLanguageText("LANGUAGE_CODE");
                    // With an empty update address nothing is requested and both update controls
                    // keep their initial state; inside, the bare address is used and the language
                    // travels in the query object instead.
                    if (!string.IsNullOrEmpty(updateUrl))
                    {
                        finalUpdateUrl = updateUrl;
                        var queryPackageVO = new QueryPackageVO();
                        queryPackageVO.currentVersion = string.Format("{0}.{1}.{2}", visList);
                        queryPackageVO.language = LANBETECMethod.GetLanguageText("LANGUAGE_CODE");
                        queryPackageVO.pcBrand = DataReportHelper.PCVendor;
                        // The model falls back from PC name to PC version to vendor, taking the
                        // first non-empty one.
                        if (!string.IsNullOrEmpty(DataReportHelper.PCName))
                        {
                            queryPackageVO.pcModel = DataReportHelper.PCName;
                        }
                        else if (!string.IsNullOrEmpty(DataReportHelper.PCVersion))
                        {
                            queryPackageVO.pcModel = DataReportHelper.PCVersion;
                        }
                        else
                        {
                            queryPackageVO.pcModel = DataReportHelper.PCVendor;
                        }
                        queryPackageVO.windowsVersion = DataReportHelper.OSVersion;
                        // The locale code is sent as uppercase hexadecimal, e.g. 1033 becomes
                        // "409".
                        queryPackageVO.userRegion = SystemInfoes.GetUserDefaultLocalCode().ToString("X");
                        // A non-null result means a newer package is available; null leaves the
                        // installed version shown as current.
                        DetailData dataNew = UpdateCheckHelper.UpdateInfoExist(finalUpdateUrl, curverion, LANBETECMethod.GetLanguageText("LANGUAGE_CODE"), false, queryPackageVO);
                        if (dataNew != null)
                        {
                            // Control changes go through the window's dispatcher because this code
                            // runs on the worker thread.
                            this.Dispatcher.Invoke(() =>
                            {
                                downloadUrl = dataNew.downloadUrl;
                                updataBtn.IsEnabled = true;
                                updataBtn.Visibility = Visibility.Visible;
                                CurrentNewest.Visibility = Visibility.Hidden;
                            });
                        }
                        else
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                updataBtn.Visibility = Visibility.Hidden;
                                CurrentNewest.Visibility = Visibility.Visible;
                            });
                        }
                    }
                });
                // As a background thread it does not keep the process alive if the application
                // exits during the check.
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception)
            {
            }

        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses whatever downloadUrl holds; the button is made visible and enabled only in
                // the branch that assigns it.
                var updata = new WindowDownload(downloadUrl);
                updata.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                updata.Show();
                this.Close();
            }
            catch (Exception)
            {
            }
        }
        private void softwareShow(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens the base address + "/" + language code + "/agreement" through the shell,
                // so the default handler for the address opens it; failures are ignored.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(string.Concat(new object[]
                   {
                           ConstDefine.GetUrlByLoactionR() +
                           "/"+ LANBETECMethod.GetLanguageText("LANGUAGE_CODE") +"/" + "agreement"
                   })) { UseShellExecute = true });
            }
            catch (Exception)
            {
            }
        }
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            int height = (int)this.Height;
            // Dragging is ignored while the pointer is below the window's Height.
            if (e.GetPosition(this).Y > height)
                return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        private void kaiyuanShow(object sender, MouseButtonEventArgs e)
        {
            // Keeps at most one notice window through the static ky: a new one is created when
            // none exists or the previous one is no longer visible; otherwise the existing one is
            // restored if minimized or else brought to the front.
            if (ky == null || !ky.IsVisible)
            {
                ky = new kaiyuan();
                ky.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                ky.Show();
            }
            else
            {
                if (ky != null)
                {
                    if (ky.WindowState == WindowState.Minimized)
                    {
                        ky.WindowState = WindowState.Normal;
                    }
                    else
                    { ky.Activate(); }
                }

            }
        }
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // The icon path includes the current theme name, so both hover and normal icons come
            // from the active theme folder.
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close_on.png"));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            ImColse.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close.png"));
        }
    }
}
