/*
 * Runs the first window of an installer. The constructor loads every visible text from the
 * language table, proposes an install folder and a data folder, and locks the install folder to a
 * previous install's location when the registry has one. The setup button stays disabled until the
 * agreement checkbox is ticked. Clicking it calls DoInstallStart, which first stops any running
 * copy of the product and then calls SetUpProgress. SetUpProgress runs the network, Windows build
 * and driver checks through modal dialogs, clears the old shell extension and stops helper
 * processes. It then opens SetUpWindow with the chosen folders and option checkboxes and closes
 * this window. Static flags on ConstDefine (NeedMoveOldFiles, olddir, UpdateWifiDriver) carry
 * decisions made here into the later install steps.
 */
using System;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Diagnostics;
using SetUp;
using SetUp.Windows;
using System.Windows.Threading;
using Slogan;
using ZalraRo.Windows;
using ZalraRo;
using System.Windows.Markup;
using SetUp.Models;
using System.IO;
using Commonlib;
namespace ZalraRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    /// 
    [Slogan.View.SetCornerForWindow("bdRoot", "8",IsEnabledCorner = false, IsIgnoreGlobalEnable = false)]
    public partial class MainWindow : BaseWindow
    {
        protected Window window = null;
        string button_Setup = "";
        /// <summary>
        /// Each bound text property raises NotifyPropertyChanged in its setter, so the XAML
        /// bindings show the localized text once the constructor assigns it from the language
        /// table.
        /// </summary>
        public string Button_SetUp { get { return button_Setup; } set { button_Setup = value; NotifyPropertyChanged("Button_SetUp"); } }
        string check_btn_1 = "";
        public string Check_Btn_1 { get { return check_btn_1; } set { check_btn_1 = value; NotifyPropertyChanged("Check_Btn_1"); } }
        string check_btn_2 = "";
        public string Check_Btn_2 { get { return check_btn_2; } set { check_btn_2 = value; NotifyPropertyChanged("Check_Btn_2"); } }
        string check_btn_3 = "";
        public string Check_Btn_3 { get { return check_btn_3; } set { check_btn_3 = value; NotifyPropertyChanged("Check_Btn_3"); } }
        string check_btn_4 = "";
        public string Check_Btn_4 { get { return check_btn_4; } set { check_btn_4 = value; NotifyPropertyChanged("Check_Btn_4"); } }
        string button_Look = "";
        public string Button_Look { get { return button_Look; } set { button_Look = value; NotifyPropertyChanged("Button_Look"); } }
        string label_1 = "";
        public string Label_1 { get { return label_1; } set { label_1 = value; NotifyPropertyChanged("Label_1"); } }
        string textBlock_1 = "";
        public string TextBlock_1 { get { return textBlock_1; } set { textBlock_1 = value; NotifyPropertyChanged("TextBlock_1"); } }
        string textBlock_2 = "";
        public string TextBlock_2 { get { return textBlock_2; } set { textBlock_2 = value; NotifyPropertyChanged("TextBlock_2"); } }

        /// <summary>
        /// Message texts for the pop-up dialogs. They are plain fields without change notification
        /// because the code only reads them when it builds a PopUpWindowWithURL, never through a
        /// binding.
        /// </summary>
        public string SetUpMessage1 = "";
        public string SetUpMessage2 = "";
        public string SetUpMessage3 = "";
        public string SetUpMessage4 = "";
        public string SetUpMessage5 = "";
        public string SetUpMessage6 = "";
        public string SetUpMessage7 = "";
        public string SetUpMessage8 = "";
        public string SetUpMessage9 = "";
        public string SetUpMessage10 = "";
        public string SetUpMessage11 = "";
        public string NEWSTRING_N0062 = "";
        public string TextBlock_5 = "";
        
        string tipStr = "";
        public string TipStr { get { return tipStr; } set { tipStr = value; NotifyPropertyChanged("TipStr"); } }
        string confirm = "";
        public string Confirm { get { return confirm; } set { confirm = value; NotifyPropertyChanged("Confirm"); } }
        string continueStr = "";
        public string ContinueStr { get { return continueStr; } set { continueStr = value; NotifyPropertyChanged("ContinueStr"); } }
        string cancel = "";
        public string Cancel { get { return cancel; } set { cancel = value; NotifyPropertyChanged("Cancel"); } }
        string exit = "";
        public string Exit { get { return exit; } set { exit = value; NotifyPropertyChanged("Exit"); } }

        /// <summary>
        /// Declares the kernel32 WinExec call, which runs a command line with a window show flag.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint WinExec(string lpCmdLine, uint uCmdShow);

        [DllImport("kernel32.dll")]
        public static extern bool AllocConsole();

        string ExeName = "";
        string NewExeName = "";
        /// <summary>
        /// The one timer that animates the window height. It is null when no animation is running,
        /// and the Tick handler sets it back to null when it reaches its target.
        /// </summary>
        DispatcherTimer storytimer;

        public MainWindow()
        {
            InitializeComponent();//初始化窗体。            
            // The header image is picked by the picture language code, so each language needs a
            // matching icon_<code>.png under Source/imgs in the application resources.
            String pic = string.Format("pack://application:,,,/Source/imgs/icon_{0}.png", Commonlib.SystemInfoes.GetCurrentLanguageForPic());
            this.backImg.Source = new BitmapImage(new Uri(pic));
            this.dropImg.Source = new BitmapImage(new Uri("pack://application:,,,/Source/imgs/icon1.png"));
            // Text lookups happen before the folder defaults and CheckInstallPath, so the dialogs
            // built later in DoInstallStart and SetUpProgress already have their strings.
            Button_SetUp = Commonlib.LANBETECMethod.GetLanguageText("Button_SetUp");
            Check_Btn_1 = Commonlib.LANBETECMethod.GetLanguageText("Check_Btn_1");
            Check_Btn_2 = Commonlib.LANBETECMethod.GetLanguageText("Check_Btn_2");
            Check_Btn_3 = Commonlib.LANBETECMethod.GetLanguageText("Check_Btn_3");
            Check_Btn_4 = Commonlib.LANBETECMethod.GetLanguageText("Check_Btn_4");
            Button_Look = Commonlib.LANBETECMethod.GetLanguageText("Button_Look");
            Label_1 = Commonlib.LANBETECMethod.GetLanguageText("NEW_LABEL_TEXT_001");
            TextBlock_1 = Commonlib.LANBETECMethod.GetLanguageText("TextBlock_1");
            TextBlock_2 = Commonlib.LANBETECMethod.GetLanguageText("TextBlock_2");
            SetUpMessage1= Commonlib.LANBETECMethod.GetLanguageText("SetUpMessage1");
            SetUpMessage2= Commonlib.LANBETECMethod.GetLanguageText("SetUpMessage2");
            SetUpMessage3= Commonlib.LANBETECMethod.GetLanguageText("SetUpMessage3");
            SetUpMessage4= Commonlib.LANBETECMethod.GetLanguageText("SetUpMessage4");
            SetUpMessage5= Commonlib.LANBETECMethod.GetLanguageText("SetUpMessage5");
            SetUpMessage6= Commonlib.LANBETECMethod.GetLanguageText("SetUpMessage6");
            SetUpMessage7= Commonlib.LANBETECMethod.GetLanguageText("SetUpMessage7");
            SetUpMessage8= Commonlib.LANBETECMethod.GetLanguageText("SetUpMessage8");
            SetUpMessage9= Commonlib.LANBETECMethod.GetLanguageText("SetUpMessage9");
            SetUpMessage10= Commonlib.LANBETECMethod.GetLanguageText("SetUpMessage10");
            SetUpMessage11= Commonlib.LANBETECMethod.GetLanguageText("SetUpMessage11");
            NEWSTRING_N0062= Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_N0062");
            TextBlock_5 = Commonlib.LANBETECMethod.GetLanguageText("TextBlock_5");
            TipStr = Commonlib.LANBETECMethod.GetLanguageText("Tips_Str");
            Confirm = Commonlib.LANBETECMethod.GetLanguageText("BUTTON_3");
            ContinueStr = Commonlib.LANBETECMethod.GetLanguageText("BUTTON_4");
            Cancel = Commonlib.LANBETECMethod.GetLanguageText("BUTTON_2");
            Exit = Commonlib.LANBETECMethod.GetLanguageText("EXIT");
            ExeName = Commonlib.LANBETECMethod.GetLanguageText("ExeName");
            NewExeName = Commonlib.LANBETECMethod.GetLanguageText("ExeName_NEW");
            // The window title uses the ExeName_NEW text, while the default folders below are
            // built from ConstDefine.ExeName.
            this.Title = this.NewExeName;
            // The default install folder is Program Files (x86)\ExeName, which an earlier install's
            // folder replaces (CheckInstallPath). The default data folder is Documents\ExeName. It
            // is editable whether or not an earlier install was found.
            this.setupAddress.Text = "C:\\Program Files (x86)\\" + SetUp.ConstDefine.ExeName;
            this.dataAddress.Text = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) +"\\"+ SetUp.ConstDefine.ExeName;
            this.Closed += MainWindow_Closed;
            // Two report events are sent as soon as the window is built. ReportC002 is sent from
            // the Closed handler, and ReportC003 is sent when the agreement box is ticked.
            DataReportHelper.ReportA007();
            DataReportHelper.ReportC001();
            // The setup button starts grey (#E5E5E5) and disabled. Only the agreement checkbox
            // handlers turn it blue and enable it.
            BrushConverter brushConverter = new BrushConverter();
            Brush brush = (Brush)brushConverter.ConvertFromString("#E5E5E5");
            SetUpButton.Background = brush;
            SetUpButton.IsEnabled = false;
            //安装程序找到现有program files路径进行升级安装;
            CheckInstallPath();
            //根据pm需求，关闭该选项
            if (SetUp.ConstDefine.IsBradaviaPC)
            {
                // When the ConstDefine flag tested above is set, the third option box (passed on
                // later as driverInstall) starts unchecked, though the user can still tick it.
                chcBtn3.IsChecked = false;
            }
        }
        /// <summary>
        /// 安装路径
        /// </summary>
        void CheckInstallPath()
        {
            // The whole lookup is wrapped in one empty catch, so a missing key, denied registry
            // access or an odd value leaves the defaults from the constructor in place.
            try
            {
                // Reads the previous install's InstallLocation from the machine-wide uninstall
                // key. When it exists, the install path is locked to it so the upgrade lands in
                // the same folder. Any failure leaves the default path, editable.
                RegDomain regDomain = RegDomain.LocalMachine;
                String rargetKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + ConstDefine.ExeName + "\\";
                Register register = new Register();
                register.SubKey = rargetKey;
                register.Domain = regDomain;

                object objLocation = register.ReadRegeditKey("InstallLocation");
                if (objLocation != null)
                {
                    string path = objLocation.ToString();
                    // TrimEnd removes every trailing backslash, not only one, so "D:\\\\" also
                    // becomes "D:".
                    if (path.EndsWith("\\"))
                    {
                        path = path.TrimEnd('\\');
                    }
                    // A path of three characters or fewer is a bare drive root. For example "D:\"
                    // trims to "D:", which sets NeedMoveOldFiles, stores "D:\" as olddir and moves
                    // the target to "D:\ExeName", so the new files go into a subfolder rather than
                    // the root.
                    if (path.Length <= 3)
                    {
                        ConstDefine.NeedMoveOldFiles = true;
                        ConstDefine.olddir = path + "\\";
                        path = path + "\\" + ConstDefine.ExeName;
                    }
                    // A path with no "(x86)" anywhere has "Program Files" switched to "Program
                    // Files (x86)". For example "C:\Program Files\X" becomes "C:\Program Files
                    // (x86)\X", while "D:\X" is unchanged because it has nothing to replace.
                    if (path.LastIndexOf("(x86)") == -1)
                    {
                        path = path.Replace("Program Files", "Program Files (x86)");
                    }

                    // "Program Files(x86)" already contains "(x86)" and skips the step above, so
                    // its missing space is added here.
                    if (path.Contains("Program Files(x86)"))
                    {
                        path = path.Replace("Program Files(x86)", "Program Files (x86)");
                    }


                    // Once a previous location is found, the text box is read-only and the browse
                    // button is disabled, so Button_Click cannot change the install folder later.
                    this.setupAddress.Text = path;
                    this.setupAddress.IsReadOnly = true;
                    this.BrowserBut.IsEnabled = false;

                }
            }
            catch
            {}
        }

        /// <summary>
        /// Raised once when this window closes, including the Close call at the end of
        /// SetUpProgress that hands over to SetUpWindow.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            DataReportHelper.ReportC002();
        }

        private void ShowMessageText(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Builds the agreement page address from the server base that SetupVerCheckHelper
                // returns, the LANGUAGE_CODE text and "/agreement", and opens it through the
                // shell. Any failure to start it is ignored.
                Process.Start(new ProcessStartInfo(SetupVerCheckHelper.GetUrlByLoactionR() + "/" + Commonlib.LANBETECMethod.GetLanguageText("LANGUAGE_CODE") + "/agreement") { UseShellExecute = true });
            }
            catch
            {
            }
        }
        private void ShowMoreTips(object sender, MouseButtonEventArgs e)
        {
            // panel3's visibility tells which way to animate. The window grows 136 pixels to show
            // the extra options and shrinks 136 pixels to hide them, and the arrow icon is swapped
            // first.
            if (this.panel3.Visibility == Visibility.Hidden)
            {
                dropImg.Source = new BitmapImage(new Uri("pack://application:,,,/Source/imgs/icon11.png"));
                StoryChange(this.MainWindowHandle.Height, this.MainWindowHandle.Height + 136, true);
            }
            else
            {
                dropImg.Source = new BitmapImage(new Uri("pack://application:,,,/Source/imgs/icon1.png"));
                StoryChange(this.MainWindowHandle.Height, this.MainWindowHandle.Height - 136, false);
            }
        }

        /// <summary>
        /// Animates MainWindowHandle.Height toward "to" in 20-pixel steps every 15 ms. The final
        /// step snaps exactly to "to". For example, growing from 400 to 536 passes 420 through 520,
        /// and the seventh tick would reach 540, so it sets 536, shows panel3 and stops after about
        /// 105 ms.
        /// </summary>
        private void StoryChange(double from, double to, bool add)
        {
            int step = 20;

            if (storytimer == null)
            {
                storytimer = new DispatcherTimer();
                // The handler captures "add" and "to" from the call that created the timer, and
                // the timer is dropped when it finishes, so the next toggle builds a new timer
                // with its own target.
                storytimer.Interval = TimeSpan.FromMilliseconds(15);
                storytimer.Tick += (s, e) => {
                    if (add)
                    {
                        double newheight = this.MainWindowHandle.Height + step;
                        if (newheight > to)
                        {
                            this.MainWindowHandle.Height = to;
                            // panel3 becomes visible only after the window reaches full height, so
                            // the panel never shows inside a window too short for it. On shrinking
                            // it is hidden only at the end.
                            this.panel3.Visibility = Visibility.Visible;
                            storytimer.Stop();
                            storytimer = null;
                        }
                        else
                        {
                            this.MainWindowHandle.Height = newheight;
                        }
                    }
                    else
                    {
                        double newheight = this.MainWindowHandle.Height - step;
                        if (newheight < to)
                        {
                            this.MainWindowHandle.Height = to;
                            this.panel3.Visibility = Visibility.Hidden;
                            storytimer.Stop();
                            storytimer = null;
                        }
                        else
                        {
                            this.MainWindowHandle.Height = newheight;
                        }
                    }
                };
            }

            // A timer that is already running is not restarted. Start is called only for a newly
            // created or stopped timer.
            if (!storytimer.IsEnabled)
            {
                storytimer.Start();
            }

        }

        private void ButtonClickSetUp(object sender, RoutedEventArgs e)
        {
                // The button is enabled only while the agreement checkbox is ticked, so this runs
                // only after the user agreed.
                DoInstallStart();
        }

        public void DoInstallStart()
        {
            // Any exception thrown here, including one from SetUpProgress such as a malformed
            // version string, ends in the catch below, which shows the TextBlock_5 dialog and
            // shuts the application down whichever button is pressed.
            try
            {
                Process[] myProcesses;
                // Looks up running processes by the product's executable name. The loop stops at
                // the first one whose Id differs from this installer's own, because a single other
                // instance is enough to ask the user.
                myProcesses = System.Diagnostics.Process.GetProcessesByName("PC Connect");
                bool shouldKillProcess = false;
                if (myProcesses != null && myProcesses.Length != 0)
                {
                    foreach (Process processes in myProcesses)
                    {
                        try
                        {
                            if (processes.Id != Process.GetCurrentProcess().Id)
                            {
                                shouldKillProcess = true;
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                if (shouldKillProcess)
                {
                    // Asks whether to stop the running copy. A false dialog result continues with
                    // stopping processes and installing, and a true result shuts the installer
                    // down.
                    PopUpWindowWithURL popup = new PopUpWindowWithURL(TipStr, SetUpMessage1, Cancel, ContinueStr, Visibility.Visible, Visibility.Collapsed, "", null);
                    bool popres = popup.ShowDialog().Value;
                    if (!popres)
                    {
                        // Helper and service processes are stopped before the main instances so
                        // that files in the install folder are not held open during the copy.
                        ConstDefine.KillProcess("oafservice");
                        ConstDefine.KillProcess("pantaConnService");
                        ConstDefine.KillProcess("DragIconWindow");
                        ConstDefine.KillProcess("DragMaskHelper");
                        ConstDefine.KillProcess("PCConnectService");
                        ConstDefine.KillProcess("AsmQos");
                        ConstDefine.KillProcess("Ant");
                        ConstDefine.KillProcess("dsf");
                        ConstDefine.KillProcess("owork");
                        ConstDefine.KillProcess("onetService");
                        // These two calls also pass the install folder text, so the browser
                        // subprocess names are only handled together with that path.
                        ConstDefine.KillChildProcess("msedgewebview2", setupAddress.Text);
                        ConstDefine.KillChildProcess("CefSharp.BrowserSubprocess", setupAddress.Text);

                        // Reuses the process list captured before the dialog. Each kill runs in
                        // its own try, so a process that has already exited or cannot be stopped
                        // does not halt the others.
                        foreach (Process processes in myProcesses)
                        {
                            try
                            {
                                if (processes.Id != Process.GetCurrentProcess().Id)
                                {
                                    processes.Kill();
                                }
                            }
                            catch
                            {
                            }
                        }
                        this.SetUpProgress();
                    }
                    else
                    {
                        System.Windows.Application.Current.Shutdown();
                    }
                }
                else
                {
                    this.SetUpProgress();
                }
            }
            catch
            {
                // Fallback dialog for any unexpected failure during the checks. Both answers lead
                // to Shutdown.
                PopUpWindowWithURL w = new PopUpWindowWithURL(TipStr, TextBlock_5, Confirm, Cancel, Visibility.Collapsed, Visibility.Collapsed, "", null, Visibility.Visible);
                bool res = w.ShowDialog().Value;
                if (res)
                {
                    System.Windows.Application.Current.Shutdown();
                }
                else
                {
                    System.Windows.Application.Current.Shutdown();
                }
            }
        }



        /// <summary>
        /// Shows in sequence the unsupported Windows dialog and the driver update dialog, whose
        /// link callback opens the Windows driver update help page. The results are not read.
        /// </summary>
        private void TestAlert()
        {
            PopUpWindowWithURL win = new PopUpWindowWithURL(TipStr, SetUpMessage3, Confirm, Cancel, Visibility.Collapsed, Visibility.Collapsed, "", null, Visibility.Visible);
            win.ShowDialog();
            PopUpWindowWithURL win2 = new PopUpWindowWithURL(TipStr, SetUpMessage8, SetUpMessage9, Exit, Visibility.Visible, Visibility.Visible, SetUpMessage11, (obj) =>
            {
                Process.Start(new ProcessStartInfo("https://support.microsoft.com/windows/update-drivers-in-windows-10-ec62f46c-ff14-c91d-eead-d7126dc1f7b6") { UseShellExecute = true });
            }, Visibility.Collapsed);
            win2.ShowDialog();
        }

        //原本的安装进度条代码；
        public void SetUpProgress()
        {
            #region 增加win10非wifi验证
            // A failed wireless network check always ends the installer. The dialog result is read
            // but not used, and Shutdown follows whatever button is pressed.
            if (!Commonlib.SystemInfoes.IsWireless80211Network())
            {
                PopUpWindowWithURL w = new PopUpWindowWithURL(TipStr, NEWSTRING_N0062, Cancel, Exit, Visibility.Visible, Visibility.Collapsed, "", null, Visibility.Collapsed);
                bool res = w.ShowDialog().Value;
                System.Windows.Application.Current.Shutdown();
                return;
            }
            #endregion
            #region 检测环境并启动安装
            //1、Win10检测
            if (!CheckEnv.IsWin10Later())
            {
                // On systems older than Windows 10 the dialog is shown and the application shuts
                // down. The else branch below holds the whole rest of the install, so nothing else
                // runs here.
                PopUpWindowWithURL w = new PopUpWindowWithURL(TipStr, SetUpMessage3, Confirm, Cancel, Visibility.Collapsed, Visibility.Collapsed, "", null, Visibility.Visible);
                bool res = w.ShowDialog().Value;
                System.Windows.Application.Current.Shutdown();
            }
            else
            {
                bool isSupport = true;
                #region 检测Win10

                // Reads the OS version from WMI. If the query fails, isSupport stays true and the
                // install goes on as if the build were supported.
                try
                {
                    string queryString = "select * from win32_OperatingSystem";
                    SelectQuery query = new SelectQuery(queryString);
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
                    foreach (ManagementObject mobj in searcher.Get())
                    {
                        if (mobj["Version"] != null)
                        {
                            Version winV = new Version(mobj["Version"].ToString());
                            Version mini = new Version(10, 0, 18362);

                            // Only builds below 10.0.18362 are flagged. For example "10.0.17763"
                            // compares lower and sets isSupport false, while "10.0.19045" passes.
                            if (mini > winV)
                            {
                                isSupport = false;
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }


                #endregion

                #region 当前OS版本小于18362 提示不兼容
                // For an old build the user may still go on. A false dialog result shuts down, and
                // a true one continues with the driver checks.
                if (!isSupport)
                {
                    PopUpWindowWithURL w = new PopUpWindowWithURL(TipStr, SetUpMessage3, Confirm, Cancel, Visibility.Collapsed, Visibility.Collapsed, "", null, Visibility.Visible);
                    bool res = w.ShowDialog().Value;
                    if (!res)
                    {
                        System.Windows.Application.Current.Shutdown();
                        return;
                    }
                }
                #endregion
                #region 检测是否需要升级驱动
                if (SetupVerCheckHelper.NeedUpdateDriver())
                {
                    //建议先关闭“驱动器自动安装搜索”
                    PopUpWindowWithURL popup = new PopUpWindowWithURL(TipStr,
                        Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_N0060"), 
                        Commonlib.LANBETECMethod.GetLanguageText("EXIT"), 
                        Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_N0061"), 
                        Visibility.Visible, Visibility.Collapsed, "", null);
                    var dd = popup.ShowDialog().Value;
                    // The install goes on only when the dialog returns false through the cancel
                    // button, which sets UpdateWifiDriver. Any other way of closing the dialog
                    // ends the installer.
                    if (!dd && popup.ButCancle)
                    {
                        ConstDefine.UpdateWifiDriver = true;//仅在无线网卡驱动无法升级情况下触发
                    }
                    else
                    {
                        System.Windows.Application.Current.Shutdown();
                        return;
                    }
                }
                #endregion
                #region 检测无线网卡驱动，如果检测无线网卡驱动不符合要求则提示升级
                // UpdateWifiDriver set above skips this check, so the user is not asked about the
                // wireless driver twice.
                if (!ConstDefine.UpdateWifiDriver && !SetupVerCheckHelper.CheckWifiDriverOK())
                {
                    //写死版本提醒；
                    var title = Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_N0063");//无线网卡驱动不符合要求
                    var strMes = Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_N0064");//升级驱动到{0}年{1}月及以上版本
                    // DriverData is the oldest accepted driver date and starts with a year and a
                    // month, for example "20181001" gives "2018" and "10". If that string is too
                    // short or the format fails, the same fixed year and month are used instead.
                    try { strMes = string.Format(strMes, ConstDefine.DriverData.Substring(0, 4), ConstDefine.DriverData.Substring(4, 2)); } catch { try { strMes = string.Format(strMes, "2018", "10"); } catch { } }
                    // The fourth-button callback opens the Windows driver update help page in the
                    // browser. A false dialog result shuts down, and a true one continues.
                    PopUpWindowWithURL ww = new PopUpWindowWithURL(title, strMes, SetUpMessage9, Exit, Visibility.Visible, Visibility.Visible, SetUpMessage11, (obj) =>
                    {
                        Process.Start(new ProcessStartInfo("https://support.microsoft.com/windows/update-drivers-in-windows-10-ec62f46c-ff14-c91d-eead-d7126dc1f7b6") { UseShellExecute = true });
                    }, Visibility.Collapsed);
                    bool rrr = ww.ShowDialog().Value;
                    if (!rrr)
                    {
                        System.Windows.Application.Current.Shutdown();
                        return;
                    }
                }
                #endregion
                string versionDateStr= ZalraRo.Windows.SetUpWindow.GetVersion();
                
                string[] str = versionDateStr.Split('.');
                Version uilibver = new Version(Convert.ToInt32(str[0].ToString()), Convert.ToInt32(str[1].ToString()), Convert.ToInt32(str[2].ToString()), Convert.ToInt32(str[3].ToString()));
                //检查版本；
                RegDomain regDomain = RegDomain.LocalMachine;
                String rargetKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + ConstDefine.ExeName + "\\";
                Register register = new Register();
                register.SubKey = rargetKey;
                register.Domain = regDomain;
                // DisplayVersion exists only when a previous install registered itself. Without it
                // the block below is skipped, along with the downgrade prompt, shell extension
                // cleanup and cache removal.
                if (register.ReadRegeditKey("DisplayVersion") != null)
                {
                    string version = register.ReadRegeditKey("DisplayVersion").ToString();
                    string[] Olds = version.Split('.');
                    Version setupversion = new Version(Convert.ToInt32(Olds[0].ToString()), Convert.ToInt32(Olds[1].ToString()), Convert.ToInt32(Olds[2].ToString()), Convert.ToInt32(Olds[3].ToString()));
                    // The prompt appears only when the installed version is newer than this
                    // package. A true result shuts down, and a false one goes on and installs the
                    // older version over it.
                    if (uilibver < setupversion)
                    {
                        PopUpWindowWithURL popwin = new PopUpWindowWithURL(TipStr, SetUpMessage2, Cancel, Confirm, Visibility.Visible, Visibility.Collapsed, "", null);
                        bool r = popwin.ShowDialog().Value;
                        if (r)
                        {
                            // Shutdown is queued on the dispatcher rather than called at once, and
                            // the return stops the rest of SetUpProgress in the meantime.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                System.Windows.Application.Current.Shutdown();
                            }));
                            return;
                        }
                    }
                    #region 判断dll是否现在overlay中文件是否占用并移除；
                    // Clears the previous install's shell extension files so they do not block the
                    // copy. Every failure in this block, including a missing InstallLocation
                    // value, is swallowed and the install goes on.
                    try
                    {
                        var path = (register.ReadRegeditKey("InstallLocation").ToString());
                        if (!path.EndsWith("\\"))
                        { path = path + "\\"; }
                        // The first extension dll is unregistered through
                        // ConstDefine.UninstallShell and then renamed further down.
                        if (File.Exists(path + "PCConnectShellEx.dll"))
                        {
                            ConstDefine.UninstallShell(path + "PCConnectShellEx.dll");
                        }
                        if (File.Exists(path + "PCConnectShellEx2.dll"))
                        {
                            try
                            {
                                File.Delete(path + "PCConnectShellEx2.dll");
                            }
                            catch
                            {
                                // If the second dll cannot be deleted, Explorer is force-closed
                                // with taskkill. After a 500 ms pause the delete is tried once
                                // more, and Explorer is restarted whether or not that delete
                                // worked.
                                ConstDefine.executeCmd(" /f /im explorer.exe", "taskkill");
                                Thread.Sleep(500);
                                try { File.Delete(path + "PCConnectShellEx2.dll"); } catch { }
                                try
                                {
                                    // Starts explorer.exe directly. If that throws,
                                    // ConstDefine.executeCmd is used as a second way to start it.
                                    Process p = new Process();
                                    p.StartInfo.FileName = "explorer.exe";     //设置要启动的应用程序
                                    p.StartInfo.UseShellExecute = false;       // 是否使用操作系统shell启动
                                    p.StartInfo.RedirectStandardInput = false;  //接受来自调用程序的输入信息
                                    p.StartInfo.RedirectStandardOutput = false; //由调用程序获取输出信息
                                    p.StartInfo.CreateNoWindow = false;
                                    p.Start();   //启动程序
                                }
                                catch
                                {
                                    ConstDefine.executeCmd("", "explorer.exe");
                                }
                            }
                        }
                        // The tick count gives the renamed dll a name that differs from run to
                        // run. A failed rename is ignored, and the MoveFileEx call is then made on
                        // a file name that may not exist.
                        var rName = DateTime.Now.Ticks.ToString();
                        //重命名下之前的dll
                        try { File.Move(path + "PCConnectShellEx.dll", path + "PCConnectShellEx" + rName + ".dll"); } catch
                        {
                        }
                        // Hands the renamed file to MoveFileEx with no destination and flag 4. The
                        // original file name has already been freed for the new copy by the rename
                        // above.
                        ConstDefine.MoveFileEx(path + "PCConnectShellEx" + rName + ".dll", null, 4u);

                    }
                    catch (Exception ex)
                    { }

                    #endregion

                    // Removes the old per-user data folder on a separate thread so the UI does not
                    // wait for it. Any exception inside is swallowed.
                    var thr = new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                            if (setupversion < new Version(3, 0, 6))
                            {
                                try
                                {
                                    var path = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                                    Directory.Delete(path + "\\PC Connect", true);
                                }
                                catch (Exception ex) { }
                            }
                        }
                        catch
                        {

                        }
                    }));
                    thr.Start();
                }

                //初始化db
                var path1 = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\PC Connect\\db\\eventTrack.db";
                // Records the event database path under LocalApplicationData and the default
                // report address through ConstDefine.WriteRegist before SetUpWindow starts.
                ConstDefine.WriteRegist("DbFileName", path1);
                ConstDefine.WriteRegist("DefaultReportUrl", "https://event.stats.example/stat/event");

                //先杀死任务防止弹窗dll文件正在使用
                ConstDefine.KillProcess("oafservice");
                // Stops the product and its helper processes again before copying, because they
                // may have started again since DoInstallStart stopped them or, on the no-prompt
                // path, were never stopped.
                ConstDefine.KillProcess("pantaConnService");
                ConstDefine.KillProcess("AsmQos");
                ConstDefine.KillProcess("DragIconWindow");
                ConstDefine.KillProcess("DragFileProcessHelper");
                ConstDefine.KillProcess("PC Connect");
                ConstDefine.KillProcess("DragMaskHelper");
                ConstDefine.KillProcess("PCConnectService");
                ConstDefine.KillProcess("Ant");
                ConstDefine.KillProcess("dsf");
                ConstDefine.KillProcess("owork");
                ConstDefine.KillProcess("onetService");
                
                // Reads the user's choices now, after all the dialogs, so edits made while they
                // were open are included.
                string installdir = setupAddress.Text;
                string datadir = dataAddress.Text;
                // The option checkboxes map by number to the arguments: the third is
                // driverInstall, the second is wifiInstall and the fourth is bluetoothInstall.
                bool driverInstall = chcBtn3.IsChecked.Value;
                bool wifiInstall = chcBtn2.IsChecked.Value;
                bool bluetoothInstall = chcBtn4.IsChecked.Value;
                var spWin = new SetUpWindow(installdir, datadir, driverInstall, wifiInstall, bluetoothInstall);

                spWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                // Show comes before Close, so the setup window is already open when this one
                // closes and raises ReportC002.
                spWin.Show();
                Close();

            }
            #endregion
        }
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The minimize image only minimizes the window.
            this.WindowState = System.Windows.WindowState.Minimized;
        }
        private void Image_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            // The close image queues Shutdown on the dispatcher, so the click handler finishes
            // before the application exits.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                System.Windows.Application.Current.Shutdown();
            }));
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Sets the install folder from a folder picker. Cancel leaves the text unchanged.
            System.Windows.Forms.FolderBrowserDialog f = new System.Windows.Forms.FolderBrowserDialog();
            DialogResult chosen = f.ShowDialog();
            if (chosen == System.Windows.Forms.DialogResult.Cancel)
            { }
            else
            {
                string path = f.SelectedPath.Trim();

                // ExeName is always appended as a subfolder. For example "D:\Apps" becomes
                // "D:\Apps\ExeName" and the root "D:\" becomes "D:\ExeName", with no doubled
                // separator.
                if (!path.EndsWith("\\"))
                {
                    path = path + "\\" + ConstDefine.ExeName;
                }
                else
                {
                    path = path + ConstDefine.ExeName;
                }
                this.setupAddress.Text = path;
            }
        }

        private void Button_Click2(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog f = new System.Windows.Forms.FolderBrowserDialog();
            DialogResult chosen = f.ShowDialog();
            if (chosen == System.Windows.Forms.DialogResult.Cancel)
            { }
            else
            {
                string path = f.SelectedPath.Trim();
                // Unlike the install folder, the chosen data folder is used exactly as picked,
                // with no ExeName subfolder added.
                this.dataAddress.Text = path;
            }
        }

        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var p = this.Height;
            // Only a press within the top 42 pixels starts a drag, so clicks on controls lower in
            // the window do not move it.
            if (e.GetPosition(this).Y > 42)//未拖动到顶部区域则不允许窗体移动
                return;
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Ticking the agreement box sends ReportC003 and turns the setup button blue (#0D62FE) and
        /// enabled. This is the only way, apart from the text click handler below, that the button
        /// becomes enabled.
        /// </summary>
        private void chcBtn1_Checked(object sender, RoutedEventArgs e)
        {
            DataReportHelper.ReportC003();
            BrushConverter brushConverter = new BrushConverter();
            Brush brush = (Brush)brushConverter.ConvertFromString("#0D62FE");
            SetUpButton.Background = brush;
            SetUpButton.IsEnabled = true;
        }

        /// <summary>
        /// Unticking puts back the grey, disabled state set in the constructor.
        /// </summary>
        private void chcBtn1_Unchecked(object sender, RoutedEventArgs e)
        {
            BrushConverter brushConverter = new BrushConverter();
            Brush brush = (Brush)brushConverter.ConvertFromString("#E5E5E5");
            SetUpButton.Background = brush;
            SetUpButton.IsEnabled = false;
        }
         
        /// <summary>
        /// Hover images for the close and minimize icons: the "_on" image shows while the pointer
        /// is over the icon, and the plain image comes back when it leaves.
        /// </summary>
        private void closeDownChange(object sender, System.Windows.Input.MouseEventArgs e)
        { imgClose.Source = new BitmapImage(new Uri("pack://application:,,,/Source/imgs/close_on.png")); }
        private void closeLeveChange(object sender, System.Windows.Input.MouseEventArgs e)
        { imgClose.Source = new BitmapImage(new Uri("pack://application:,,,/Source/imgs/close.png")); }

        private void closeDownChange1(object sender, System.Windows.Input.MouseEventArgs e)
        { imgMix.Source = new BitmapImage(new Uri("pack://application:,,,/Source/imgs/min_on.png")); }
        private void closeLeveChange1(object sender, System.Windows.Input.MouseEventArgs e)
        { imgMix.Source = new BitmapImage(new Uri("pack://application:,,,/Source/imgs/min.png")); }

        /// <summary>
        /// Clicking the agreement text toggles the box from code. It also updates the setup button
        /// directly, so the button state is right whether or not the Checked and Unchecked handlers
        /// also run when IsChecked changes.
        /// </summary>
        private void chcBtn1_CheckedText(object sender, MouseButtonEventArgs e)
        {
            if (chcBtn1.IsChecked.Value == false)
            {
                DataReportHelper.ReportC003();
                BrushConverter brushConverter = new BrushConverter();
                Brush brush = (Brush)brushConverter.ConvertFromString("#0D62FE");
                SetUpButton.Background = brush;
                SetUpButton.IsEnabled = true;
                chcBtn1.IsChecked = true;
            }
            else
            {
                SetUpButton.Background = Brushes.LightGray;
                SetUpButton.IsEnabled = false;
                chcBtn1.IsChecked = false;
            }
        }
    }    
}
