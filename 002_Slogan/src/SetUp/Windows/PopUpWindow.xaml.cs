/*
 * Shows a modal message popup whose title, body text and button captions are held in
 * change-notifying properties that the window binds to. The constructor fills those properties,
 * picks which of two button layouts is visible and loads a themed close icon. The Loaded handler
 * then raises the shared ConstDefine.ModeDialog flag. btn1, btn2 and the close image each lower
 * that flag and then set DialogResult, which closes a window opened with ShowDialog. The close
 * icon swaps between a normal and a hover image as the pointer enters and leaves the panel.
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
    /// PopUpWindow.xaml 
    /// </summary>
    [Slogan.View.SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class PopUpWindow : Slogan.View.BaseWindow
    {
        /// <summary>
        /// Backing field for Lab_Tip. The setter stores the value and then calls
        /// NotifyPropertyChanged, so anything bound to the title refreshes when it is reassigned.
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

        /// <summary>
        /// 可用于中转的Tag
        /// </summary>
        public string PopTag { get; set; }
        /// <summary>
        /// Txt_Str1, Btn_Str1 and Btn_Str2 follow the same store-then-notify pattern. The string
        /// passed to NotifyPropertyChanged must match the property name exactly, or bound elements
        /// won't update.
        /// </summary>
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
        /// Visibility is a value type, so this starts as Visibility.Visible, the enum's zero value.
        /// The constructor then assigns cancelVisibility, which defaults to Collapsed.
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


        public PopUpWindow(string lab_Tip, string txt_Str1, string btn_Str1, string btn_Str2,Visibility cancelVisibility=Visibility.Collapsed,bool showDefaultBut=true)
        {
            // InitializeComponent must run first, because it creates ImageClose, btn1 and
            // btn2Style, which the lines below use.
            InitializeComponent();
            Lab_Tip = lab_Tip;
            Txt_Str1 = txt_Str1;
            Btn_Str1 = btn_Str1;
            Btn_Str2 = btn_Str2;
            CancelVisibility = cancelVisibility;
             // Builds a pack URI into the application's resources. ThemeName is joined with no
             // separator, so it must be empty or end in a slash; for example "blue/" gives
             // /Static/res/blue/images/newUI/close.png.
             ImageClose.Source=new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" +AppConfigDefined. ThemeName+"images/newUI/close.png", UriKind.RelativeOrAbsolute));
            // Exactly one button layout is shown. true (the default) shows btn1 and collapses
            // btn2Style, and false does the reverse.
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
            // Only btn1, btn2 and the close image reset this static flag. Closing the window by
            // any other route leaves it true.
            ConstDefine.ModeDialog = true;
        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            ConstDefine.ModeDialog = false;
            // Assigning DialogResult closes the window and becomes ShowDialog's return value. btn1
            // is the only path here that returns true.
            DialogResult = true;
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            ConstDefine.ModeDialog = false;
            // btn2 and the close image both return false, so the caller cannot tell them apart
            // from the result alone.
            DialogResult = false;
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ConstDefine.ModeDialog = false;
            DialogResult = false;
        }
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {

            // Only the top 40 device-independent pixels act as a drag area. At Y = 25 with the
            // left button held the window is dragged; at Y = 60 the handler returns.
            var titleHeight = 40;
            if (e.GetPosition(this).Y > titleHeight) return;

            // DragMove throws unless the left button is down, which is why this check comes first.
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
            // Shows the hover version of the close icon. Grid_MouseLeave restores close.png using
            // the same ThemeName-based path.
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
