/*
 * Shows a modal prompt asking whether to take a file sent from a phone, and reports the outcome to
 * the native layer through LoadDll when the window closes. On load it fills the localized texts,
 * hides the window from Alt+Tab, brings it forward, sets the shared IsCheckFileShown flag and
 * subscribes to three messenger messages; on unload it clears the flag and drops those
 * subscriptions. Update messages refresh AppName and FileNumber. Cancel or broken-check messages,
 * btn2 and the close image set DialogResult to false, and btn1 sets it to true.
 */
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.Message;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using static Commonlib.LANBETECMethod;
using Image = System.Windows.Controls.Image;

namespace SetUp.Windows
{
    /// <summary>
    /// PopUpTipWindow.xaml 的交互逻辑 CornerRadius="8"
    /// </summary>
    [Slogan.View.SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
	public partial class PopUpTipWindow : Slogan.View.BaseWindow
    {
        public PopUpTipWindow()
        {
            InitializeComponent();
            // The icon path is built from the theme name, so each theme folder needs
            // images/close2.png; the hover handlers later swap in icons from newUI.
            ImageClose.Source = new BitmapImage(new Uri($"pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/close2.png"));
            Loaded += PopUpWindow_Loaded;
            Unloaded += PopUpWindow_Unloaded;
            Closed += PopUpTipWindow_Closed;
        }

        /// <summary>
        /// An unset DialogResult is turned into false, so closing by any route other than btn1
        /// sends 0; only a true result passes FileNumber, which holds whatever the last update
        /// message supplied.
        /// </summary>
        private void PopUpTipWindow_Closed(object sender, EventArgs e)
        {
            if (!DialogResult.HasValue)
            {
                DialogResult = false;
            }
            if (DialogResult == false)
            {
                Slogan.CommManager.LoadDll.GetInstance().CS_API_IsReceiveFileSet(0);
            }
            else
            {
                Slogan.CommManager.LoadDll.GetInstance().CS_API_IsReceiveFileSet(FileNumber);
            }
        }

        private void InitInfo()
        {
            // The setters raise change notifications, so bound XAML elements show these texts even
            // though they are filled at load rather than in the constructor.
            Lab_Tip = Commonlib.LANBETECMethod.GetLanguageText("FILE_FROM_PHONE_TIP");
            Txt_Str1 = Commonlib.LANBETECMethod.GetLanguageText("FILE_FROM_PHONE_DEFAULT_APP");
            Btn_Str1 = Commonlib.LANBETECMethod.GetLanguageText("FILE_FROM_PHONE_REJ");
            Btn_Str2 = Commonlib.LANBETECMethod.GetLanguageText("FILE_FROM_PHONE_ACCEPT");
            Title = Commonlib.LANBETECMethod.GetLanguageText("FILE_FROM_PHONE_TIP");
        }

        private void PopUpWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Undoes what Loaded set up, so a closed prompt no longer reacts to file updates or
            // cancellations.
            Slogan.ConstDefine.IsCheckFileShown = false;
            Messenger.Default.Unregister(this);
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetForegroundWindow", SetLastError = true)]
        private static extern int SetForegroundWindow(IntPtr handler);
        private const int GWL_EXSTYLE = -20;
        private const uint WS_EX_TOOLWINDOW = 0x80;
        private void PopUpWindow_Loaded(object sender, RoutedEventArgs e)
        {
            InitInfo();
            var handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // The tool-window bit is ORed into the current extended style rather than replacing
            // it, which keeps any other flags already on the handle.
            SetWindowLong(handle, GWL_EXSTYLE, GetWindowLong(handle, GWL_EXSTYLE) | WS_EX_TOOLWINDOW);//可以把窗口从ALT TAB之间拿掉
            SetForegroundWindow(handle);
            Slogan.ConstDefine.IsCheckFileShown = true;
            // Subscriptions start only after load, so messages sent before the window is shown
            // never reach it.
            Messenger.Default.Register<ReceiveFileInfoUpdateMessage>(this, UpdateInfoAct);
            Messenger.Default.Register<AcceptFileCheckBrokenMessage>(this, CancelCheckAct);
            Messenger.Default.Register<ReceiveNewFileCancelMessage>(this, CancelSendFileAct);
        }

        private void CancelSendFileAct(ReceiveNewFileCancelMessage obj)
        {
            // Setting DialogResult through Dispatcher.Invoke runs on the window's UI thread, and
            // setting it there closes the modal dialog.
            Dispatcher.Invoke(() =>
            {
                DialogResult = false;
            });
        }

        private void CancelCheckAct(AcceptFileCheckBrokenMessage obj)
        {
            // Here DialogResult is set directly on whatever thread delivers the message.
            DialogResult = false;
        }

        private void UpdateInfoAct(ReceiveFileInfoUpdateMessage obj)
        {
            AppName = obj.AppName;
            // FileNumber is the value the Closed handler passes to CS_API_IsReceiveFileSet when
            // the result is true.
            FileNumber = obj.FileNumber;
        }

        #region 设置输入框属性
        public string Lab_Tip
        {
            get => _Lab_Tip;
            set { _Lab_Tip = value; NotifyPropertyChanged("Lab_Tip"); }
        }
        public string Txt_Str1
        {
            get => _Txt_Str1;
            set { _Txt_Str1 = value; NotifyPropertyChanged("Txt_Str1"); }
        }
        public string Btn_Str1
        {
            get => _Btn_Str1;
            set { _Btn_Str1 = value; NotifyPropertyChanged("Btn_Str1"); }
        }
        public string Btn_Str2
        {
            get => _Btn_Str2;
            set { _Btn_Str2 = value; NotifyPropertyChanged("Btn_Str2"); }
        }
        public string AppName
        {
            get => _AppName;
            set { _AppName = value; NotifyPropertyChanged("AppName"); }
        }
        public int FileNumber
        {
            get => _FileNumber;
            set { _FileNumber = value; NotifyPropertyChanged("FileNumber"); }
        }

        string _Lab_Tip;
        string _Txt_Str1;
        string _Btn_Str1;
        string _Btn_Str2;
        string _AppName;
        int _FileNumber;
        #endregion

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            // This is the only place that sets DialogResult to true.
            DialogResult = true;
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Only the top 40 pixels act as a drag strip: with the left button down at Y = 25
            // DragMove starts, while at Y = 60 the handler returns.
            var p = e.GetPosition(this);
            var resizeTH = 40;
            if (p.Y > resizeTH)
                return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // The highlighted icon shows on hover; leaving restores the plain newUI icon, not the
            // close2.png set in the constructor.
            ImageClose.Source = new BitmapImage(new Uri($"pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close_on.png"));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            ImageClose.Source = new BitmapImage(new Uri($"pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close.png"));
        }
    }
}
