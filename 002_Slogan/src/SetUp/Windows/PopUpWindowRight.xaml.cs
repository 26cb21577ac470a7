/*
 * Shows a modal message popup like PopUpWindow, and also records which popups are open in a static
 * list shared by every instance. Each instance adds the key Lab_Tip + Txt_Str1 when it is
 * constructed and removes that key when its Closed event fires. The static ExistByKey can
 * therefore tell a caller whether a popup with the same title and text is already open. As in the
 * other popups, Loaded raises ConstDefine.ModeDialog and the button and close-image handlers lower
 * it before setting DialogResult. Here, though, btn2 rather than btn1 yields true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Commonlib;
using Slogan;

namespace SetUp.Windows
{
    /// <summary>
    /// PopUpWindowRight.xaml 
    /// </summary>
    [Slogan.View.SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class PopUpWindowRight : Slogan.View.BaseWindow
    {
        /// <summary>
        /// The setter stores the value and raises NotifyPropertyChanged under the property's own
        /// name, which must match exactly for bindings to refresh. The other string and Visibility
        /// properties below follow the same pattern.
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


        /// <summary>
        /// The list is static, so one instance is shared by all PopUpWindowRight windows in the
        /// process. Because it is a List, duplicate keys are kept, and ExistByKey stays true while
        /// at least one copy remains.
        /// </summary>
        static List<string> keyList = new List<string>();
        public PopUpWindowRight(string lab_Tip, string txt_Str1, string btn_Str1, string btn_Str2, Visibility cancelVisibility = Visibility.Collapsed, bool showDefaultBut = true)
        {
            // This must run before the lines that use ImageClose, btn1 and btn2Style, because it
            // creates them.
            InitializeComponent();
            Lab_Tip = lab_Tip;
            Txt_Str1 = txt_Str1;
            Btn_Str1 = btn_Str1;
            Btn_Str2 = btn_Str2;
            CancelVisibility = cancelVisibility;
            // ThemeName is joined with no separator, so a value such as "blue/" yields
            // /Static/res/blue/images/newUI/close.png.
            ImageClose.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" +AppConfigDefined.ThemeName+"images/newUI/close.png", UriKind.RelativeOrAbsolute));
            // true shows btn1 and collapses btn2Style; false swaps them.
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
            // Removal from keyList hangs on Closed, which fires however the window closes,
            // including through a DialogResult assignment.
            this.Closed += PopUpWindowRight_Closed;
            // The key is a plain concatenation, so different pairs can collide: "ab" + "c" and "a"
            // + "bc" both give "abc". A null part counts as empty.
            keyList.Add(Lab_Tip + Txt_Str1);
        }

        private void PopUpWindowRight_Closed(object sender, EventArgs e)
        {
            // List.Remove drops only the first match, so two open popups with the same key need
            // two closes before ExistByKey returns false. The key is rebuilt from the current
            // property values, so it matches the one added only if Lab_Tip and Txt_Str1 are
            // unchanged since construction.
            keyList.Remove(Lab_Tip + Txt_Str1);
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
            // This is a shared static flag, and only btn1, btn2 and the close image reset it.
            ConstDefine.ModeDialog = true;
        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            ConstDefine.ModeDialog = false;
            // In this class btn1 returns false and btn2 returns true, the reverse of PopUpWindow,
            // so callers must read ShowDialog's result accordingly.
            DialogResult = false;
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            ConstDefine.ModeDialog = false;
            DialogResult = true;
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Any exception from setting DialogResult is swallowed. WPF throws
            // InvalidOperationException when DialogResult is set on a window not opened with
            // ShowDialog. In that case the window stays open, with the flag already lowered.
            try
            {
                ConstDefine.ModeDialog = false;
                        DialogResult = false;
            }
            catch
            {
            }
        }
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {

            // Only the top 40 pixels act as a drag area. At Y = 25 with the left button held,
            // DragMove is called; at Y = 60 the handler returns. The button check matters because
            // DragMove requires the left button to be down.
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
            // Shows the hover icon while the pointer is over the panel. Grid_MouseLeave puts back
            // close.png.
            ImageClose.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close_on.png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// 鼠标离开面板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            ImageClose.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/close.png", UriKind.RelativeOrAbsolute));
        }
        /// <summary>
        /// 判断是否存在指定关键字
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool ExistByKey(string key)
        {
            // Performs an exact, case-sensitive match against the Lab_Tip + Txt_Str1 keys of
            // instances that have been constructed and not yet closed.
            return keyList.Contains(key);
        }
    }
}
