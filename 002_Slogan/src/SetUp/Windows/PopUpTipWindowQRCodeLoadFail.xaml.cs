/*
 * Shows a small modal notice, used when a QR code fails to load, with a caller-supplied title,
 * message and button text. The close icon uses images under the current theme folder and swaps
 * between two images on hover. When loaded the window sets a flag in its window long and takes the
 * foreground. The confirm button returns true, while the close icon or any other close returns
 * false.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan;
using Slogan.Entity.Message;
using Slogan.View;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace SetUp.Windows
{
    /// <summary>
    /// PopUpTipWindowQRCodeLoadFail.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class PopUpTipWindowQRCodeLoadFail : BaseWindow
    {
        //标题头
        private string _Lab_Tip;
        public string Lab_Tip
        {
            get
            {
                return _Lab_Tip;
            }
            set
            {
                _Lab_Tip = value;
                NotifyPropertyChanged("Lab_Tip");
            }
        }

        //提示语
        private string _Txt_Str1;
        public string Txt_Str1
        {
            get
            {
                return _Txt_Str1;
            }
            set
            {
                _Txt_Str1 = value;
                NotifyPropertyChanged("Txt_Str1");
            }
        }

        //按钮文字
        private string _Btn_Str1;
        public string Btn_Str1
        {
            get
            {
                return _Btn_Str1;
            }
            set
            {
                _Btn_Str1 = value;
                NotifyPropertyChanged("Btn_Str1");
            }
        }

        private string _Btn_Str2;
        public string Btn_Str2
        {
            get
            {
                return _Btn_Str2;
            }
            set
            {
                _Btn_Str2 = value;
                NotifyPropertyChanged("Btn_Str2");
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="lab_Tip">标题头</param>
        /// <param name="txt_Str1">提示语</param>
        /// <param name="btn_Str1">按钮1</param>
        public PopUpTipWindowQRCodeLoadFail(string lab_Tip, string txt_Str1, string btn_Str1)
        {
            // The XAML must be built first so that ImageClose exists when its source is set.
            InitializeComponent();

            Lab_Tip = lab_Tip;
            Txt_Str1 = txt_Str1;
            Btn_Str1 = btn_Str1;
            // The URI inserts AppConfigDefined.ThemeName between the resource root and "images/",
            // so the icon follows the current theme.
            ImageClose.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/close2.png"));
            Loaded += PopUpWindow_Loaded;
            Unloaded += PopUpWindow_Unloaded;
            Closed += PopUpTipWindow_Closed;
        }

        /// <summary>
        /// A close with no button pressed, such as Alt+F4, reports false to the caller rather than
        /// null.
        /// </summary>
        private void PopUpTipWindow_Closed(object sender, EventArgs e)
        {
            //默认状态设置为False
            if (DialogResult==null)
            {
                DialogResult = false;
            }
        }

        private void InitInfo()
        {

        }

        /// <summary>
        /// Removes all messenger registrations for this window once it unloads.
        /// </summary>
        private void PopUpWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }


        private void PopUpWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.InitInfo();

            // Reads the window long at index -20, ORs in 0x80 and writes it back, keeping existing
            // bits, then asks for the foreground. Unlike the other popups, Topmost is not toggled
            // here.
            IntPtr handle = new WindowInteropHelper(this).Handle;
            SetWindowLong(handle, -20, GetWindowLong(handle, -20) | 0x00000080);
            SetForegroundWindow(handle);
        }

        /// <summary>
        /// The only path that returns true.
        /// </summary>
        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        //取消操作
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Only presses within the top 40 pixels drag the window.
            int titleHeight = 40;
            if (e.GetPosition(this).Y > titleHeight) return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Hovering swaps in the highlighted close icon, and leaving restores the normal one. Both
        /// images come from the theme's newUI folder, while the constructor loaded close2.png from
        /// a different path.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            ImageClose.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close_on.png"));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            ImageClose.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close.png"));
        }


        [DllImport("user32.dll", SetLastError = true)]
        extern static int SetForegroundWindow(IntPtr handler);

    }
}
