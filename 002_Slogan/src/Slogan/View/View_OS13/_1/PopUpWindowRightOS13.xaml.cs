/*
 * Shows a confirm/cancel dialog with a title tip, a message, two button captions and an optional X
 * button, and returns the choice through DialogResult. ConstDefine.ModeDialog is true while the
 * dialog is loaded, and each of the three close paths sets it back to false before setting
 * DialogResult. The showDefaultBut flag picks one of two button layouts. The close image swaps
 * between a normal and a hover picture from the current theme folder. Dragging is limited to the
 * top 48 units of the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Slogan.CommManager;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// PopUpWindowRightOS13.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "16", IsEnabledCorner = false)]
    public partial class PopUpWindowRightOS13 : BaseWindow
    {
        #region 属性变量
        /// <summary>
        /// Backing fields for the bound properties; each setter stores the value and calls
        /// NotifyPropertyChanged with the property's name.
        /// </summary>
        private string _Lab_Tip;
        private string _Txt_Str1;
        private string _Btn_Str1;//左边显示系统默认按钮
        private string _Btn_Str2;//右边显示系统默认按钮
        private System.Windows.Visibility _CancelVisibility;//x关闭是否显示
                                                            /// <summary>
                                                            /// 提示Title
                                                            /// </summary>
        public string Lab_Tip
        {
            get { return _Lab_Tip; }
            set
            {
                _Lab_Tip = value;
                NotifyPropertyChanged("Lab_Tip");
            }
        }
        /// <summary>
        /// 露出的弹框内容
        /// </summary>
        public string Txt_Str1
        {
            get { return _Txt_Str1; }
            set
            {
                _Txt_Str1 = value;
                NotifyPropertyChanged("Txt_Str1");
            }
        }

        /// <summary> 
        /// 左边显示系统默认按钮 
        /// </summary> 
        public string Btn_Str1
        {
            get { return _Btn_Str1; }
            set
            {
                _Btn_Str1 = value;
                NotifyPropertyChanged("Btn_Str1");
            }
        }

        /// <summary> 
        /// 右边显示系统默认按钮 
        /// </summary> 
        public string Btn_Str2
        {
            get { return _Btn_Str2; }
            set
            {
                _Btn_Str2 = value;
                NotifyPropertyChanged("Btn_Str2");
            }
        }

        /// <summary> 
        /// X按钮是否显示
        /// </summary> 
        public System.Windows.Visibility CancelVisibility
        {
            get { return _CancelVisibility; }
            set
            {
                _CancelVisibility = value;
                NotifyPropertyChanged("CancelVisibility");
            }
        }
        public bool isP2PConflict = false;//p2p冲突，请求不显示其他弹框
        /// <summary>
        /// Set true by btn1_Click and clickCancel; the close-image handler leaves it as it was.
        /// </summary>
        private bool bOperator = false;//控制是否发送操作标识，默认为false
        #endregion

        /// <summary>
		/// 实例化窗体。
		/// </summary>
        public PopUpWindowRightOS13(string lab_Tip, string txt_Str1, string btn_Str1, string btn_Str2,
            System.Windows.Visibility cancelVisibility = System.Windows.Visibility.Collapsed, bool showDefaultBut = true)
        {
            // InitializeComponent must run first because ImageClose, btn1 and btn2Style are
            // elements it creates.
            InitializeComponent();
            this.Lab_Tip = lab_Tip;
            this.Txt_Str1 = txt_Str1;
            this.Btn_Str1 = btn_Str1;
            this.Btn_Str2 = btn_Str2;
            this.CancelVisibility = cancelVisibility;

            // The theme name is joined straight into the path with no separator added, so a theme
            // "dark/" gives .../res/dark/images/newUI/close.png.
            this.ImageClose.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName+ "images/newUI/close.png"));

            // True shows btn1 and hides btn2Style, and false does the opposite, so exactly one of
            // the two layouts is visible.
            if (showDefaultBut)
            {
                this.btn1.Visibility = Visibility.Visible;
                this.btn2Style.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.btn1.Visibility = Visibility.Collapsed;
                this.btn2Style.Visibility = Visibility.Visible;
            }

            // The window title repeats the tip text, so the same string appears wherever the
            // system shows the title.
            this.Title = lab_Tip;

            this.Loaded += new RoutedEventHandler(PopUpWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(PopUpWindow_Unloaded);
        }

        void PopUpWindow_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 窗体加载事件。
        /// </summary>
        void PopUpWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Marks a modal dialog as open; every close path in this class clears the flag again.
            ConstDefine.ModeDialog = true;
        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            bOperator = true;
            ConstDefine.ModeDialog = false;
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true. WPF throws instead if the window was not opened with ShowDialog, so
            // callers must use ShowDialog.
            this.DialogResult = true;
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            clickCancel();
        }

        //点击X
        public void clickCancel()
        {
            // Public so other code can dismiss the dialog as a cancel; it clears ModeDialog and
            // returns false, just as the right-hand button does.
            ConstDefine.ModeDialog = false;
            this.DialogResult = false;
            bOperator = true;
        }

        private void Image_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ConstDefine.ModeDialog = false;
            // Marking the event handled stops further routing of this mouse-up, so handlers beyond
            // the close image do not also react to the click.
            e.Handled = true;
            this.DialogResult = false;
        }

        //拖动窗口
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            int titleHeight = 48;       //标题栏高度
            // Only presses inside the title strip start a drag, so clicks on the body and on the
            // buttons are not taken as drags; for example Y = 30 drags, while Y = 60 returns.
            if (e.GetPosition(this).Y > titleHeight)
                return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is valid only while the left button is down, hence the check just
                // before it.
                DragMove();
            }
        }

        //关闭按钮的处理，鼠标移动上去的外观
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // On hover the close_on image is loaded from the same theme folder, and MouseLeave
            // puts close.png back.
            this.ImageClose.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close_on.png"));
        }
        //关闭按钮的处理，鼠标移开的外观
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ImageClose.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close.png"));
        }
    }
}
