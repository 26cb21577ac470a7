/*
 * Shows a modal message popup whose title, body and two button captions live in change-notifying
 * properties for the window's bindings. The constructor fills them, chooses between the btn1
 * layout and the btn2Style layout, and loads a theme-specific close icon. Once loaded, the window
 * raises the shared ConstDefine.ModeDialog flag. btn1 (returning true), btn2 and the close image
 * (both returning false) each clear the flag and set DialogResult, which ends a ShowDialog call.
 * The top 40 pixels act as a drag area, and the close icon changes on hover.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Commonlib;
using Slogan;


namespace SetUp.Windows
{
    /// <summary>
    /// PopUpWindowRun.xaml 
    /// </summary>
    [Slogan.View.SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class PopUpWindowRun : Slogan.View.BaseWindow
    {
        /// <summary>
        /// Each property setter stores the value and then calls NotifyPropertyChanged with its own
        /// name. That string has to match the property name for bindings to pick up the change.
        /// </summary>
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
        /// This holds Visibility.Visible, the enum's zero value, until the constructor applies
        /// cancelVisibility, which is Collapsed unless the caller passes another value.
        /// </summary>
        private Visibility _CancelVisibility;

        public Visibility CancelVisibility
        {
            get { return _CancelVisibility; }
            set
            {
                _CancelVisibility = value;
                NotifyPropertyChanged("CancelVisibility");
            }
        }


        public PopUpWindowRun(string lab_Tip, string txt_Str1, string btn_Str1, string btn_Str2, Visibility cancelVisibility = Visibility.Collapsed, bool showDefaultBut = true)
        {
            // This must come before the lines below, which use ImageClose, btn1 and btn2Style
            // created by it.
            InitializeComponent();
            Lab_Tip = lab_Tip;
            Txt_Str1 = txt_Str1;
            Btn_Str1 = btn_Str1;
            Btn_Str2 = btn_Str2;
            CancelVisibility = cancelVisibility;
            // ThemeName is inserted without a separator, so for example "blue/" gives
            // /Static/res/blue/images/newUI/close.png.
            ImageClose.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" +AppConfigDefined.ThemeName+"images/newUI/close.png", UriKind.RelativeOrAbsolute));
            // showDefaultBut set to true leaves btn1 visible and hides btn2Style; false hides btn1
            // and shows btn2Style.
            if (showDefaultBut)
            {
                btn1.Visibility = Visibility.Visible;
                btn2Style.Visibility = Visibility.Collapsed;
            }
            else
            {
                btn1.Visibility = Visibility.Collapsed;
                btn2Style.Visibility = Visibility.Visible;
            }
            // The window title takes the tip passed in here. The Lab_Tip setter does not touch
            // Title, so later changes to Lab_Tip don't reach it.
            Title = lab_Tip;
            Loaded += PopUpWindow_Loaded;
            this.Unloaded += PopUpWindow_Unloaded;
        }

        /// <summary>
        /// 页面卸载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PopUpWindow_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 页面加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PopUpWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Raises the shared static flag. A close by any route other than the three handlers
            // below leaves it true.
            ConstDefine.ModeDialog = true;
        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            ConstDefine.ModeDialog = false;
            // Assigning DialogResult closes the window and becomes ShowDialog's return value. btn1
            // is the only path that returns true.
            DialogResult = true;
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            ConstDefine.ModeDialog = false;
            DialogResult = false;
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ConstDefine.ModeDialog = false;
            // This gives the same result as btn2, so a false result does not tell the caller which
            // of the two was used.
            DialogResult = false;
        }
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {

            // At Y = 25 with the left button held, the window is dragged; at Y = 60 the handler
            // returns. The button check matters because DragMove throws if the left button is up.
            var titleHeight = 40;
            if (e.GetPosition(this).Y > titleHeight) return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// 鼠标进入面板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Shows the hover version of the close icon, built from the same ThemeName path.
            // Grid_MouseLeave puts back close.png.
            ImageClose.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" +AppConfigDefined. ThemeName+"images/newUI/close_on.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// 鼠标离开面板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            ImageClose.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" +AppConfigDefined. ThemeName+"images/newUI/close.png", UriKind.RelativeOrAbsolute));
        }
    }
}
