/*
 * Shows a small always-on-top window that offers to open the location of a file path given to the
 * constructor. The static IsExist flag is set when an instance is constructed and cleared when an
 * instance closes. On Loaded, the window is placed beside ConstDefine.CaseWindow and centred
 * vertically in the work area, or centred on screen if there is no case window. It then loads
 * three localized strings into bindable properties. The folder button closes the window and passes
 * the stored path to Commonlib.NativeMethods.ExplorerFile.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.newUIMessage;
using System;
using System.Windows;
using System.Windows.Input;
using Win32ControlInWpfWindow;

namespace Slogan.View.PopWindows
{
    /// <summary>
    /// OnLoadFileManagerAdapt.xaml 的交互逻辑
    /// </summary>
    public partial class OnLoadFileManagerAdapt : BaseWindow
    {
        #region 窗口多语言描述

        /// <summary>
        /// Backing field for a bound text property; the setter raises NotifyPropertyChanged so the
        /// XAML refreshes when LoadLanguageText assigns it after load.
        /// </summary>
        private string _OS130NEWSTRING_1000;

        public string OS130NEWSTRING_1000
        {
            get => _OS130NEWSTRING_1000;
            set
            {
                _OS130NEWSTRING_1000 = value;
                NotifyPropertyChanged("OS130NEWSTRING_1000");
            }
        }

        private string _OS130NEWSTRING_1001;

        public string OS130NEWSTRING_1001
        {
            get => _OS130NEWSTRING_1001;
            set
            {
                _OS130NEWSTRING_1001 = value;
                NotifyPropertyChanged("OS130NEWSTRING_1001");
            }
        }

        private string _OS130NEWSTRING_1002;

        public string OS130NEWSTRING_1002
        {
            get => _OS130NEWSTRING_1002;
            set
            {
                _OS130NEWSTRING_1002 = value;
                NotifyPropertyChanged("OS130NEWSTRING_1002");
            }
        }

        #endregion 窗口多语言描述

        /// <summary>
        /// Static, so it is shared by every instance: each constructor sets it and any instance's
        /// Closed handler clears it.
        /// </summary>
        public static bool IsExist { get; private set; }

        public int LeftOffset { get; set; }

        public int TopOffset { get; set; }

        private string Path { get; set; }

        /// <summary>
        /// The path is only kept here; nothing uses it until the folder button is clicked.
        /// </summary>
        public OnLoadFileManagerAdapt(string path)
        {
            InitializeComponent();
            Path = path;
            Loaded += ShowDialogMsgWin_Loaded;
            Closed += OnLoadFileManagerAdapt_Closed;
            IsExist = true;
        }

        private void OnLoadFileManagerAdapt_Closed(object sender, EventArgs e)
        {
            IsExist = false;
        }

        private void ShowDialogMsgWin_Loaded(object sender, RoutedEventArgs e)
        {
            if (ConstDefine.CaseWindow != null)
            {
                Messenger.Default.Send(new ShowNewUIMessage());
                Messenger.Default.Send(new object(), "SetForegroundWindow");
                // Prefers the left side of the case window with a 5-pixel gap, e.g. case Left 300
                // and this Width 250 give 45. If the case window's Left were 100, the result would
                // be -155, so the window goes to the right edge plus 5 instead.
                double left = ConstDefine.CaseWindow.Left - Width - 5;
                if (left >= 0)
                {
                    Left = left;
                }
                else
                {
                    Left = ConstDefine.CaseWindow.Left + ConstDefine.CaseWindow.Width + 5;
                }

                // Centres using only the work-area height; WorkArea.Top is not added.
                Top = (SystemParameters.WorkArea.Height - Height) / 2;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            Topmost = true;
            LoadLanguageText();
        }

        private void LoadLanguageText()
        {
            OS130NEWSTRING_1000 = LANBETECMethod.GetLanguageText("OS130NEWSTRING_1000");
            OS130NEWSTRING_1001 = LANBETECMethod.GetLanguageText("OS130NEWSTRING_1001");
            OS130NEWSTRING_1002 = LANBETECMethod.GetLanguageText("OS130NEWSTRING_1002");
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Only the top 30 units of the window act as a drag handle, and DragMove is called
            // only while the left button is down, which WPF requires.
            double y = e.GetPosition(this).Y;
            if (y > 30)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Btn_ShowInFloder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window closes before the path is handed on, and the empty catch drops any
                // failure without telling the user.
                Close();
                Commonlib.NativeMethods.ExplorerFile(Path);
            }
            catch
            {
            }
        }
    }
}
