/*
 * Shows a modal message popup that can add a third, link-style button, which runs a
 * caller-supplied action without closing the dialog. The constructor copies its arguments into
 * change-notifying properties that the window binds to, and the Lab_Tip setter also updates the
 * window title. btn1 closes with DialogResult true, while btn2 and the close image close with
 * false. Only btn2 sets ButCancle, so the caller can tell those two apart. Unlike the other
 * popups, it does not touch ConstDefine.ModeDialog and loads no close icon in its constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Commonlib;


namespace SetUp.Windows
{
    /// <summary>
    /// PopUpWindowWithURL.xaml 
    /// </summary>
    [Slogan.View.SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class PopUpWindowWithURL : Slogan.View.BaseWindow
    {

        /// <summary>
        /// Set only by btn2_Click and never reset. After ShowDialog returns false, it is true if
        /// btn2 was used and false if the close image was.
        /// </summary>
        public bool ButCancle { get; set; }

        /// <summary>
        /// A public field that btn1Url_Click invokes with a null argument. If it is null, the URL
        /// button does nothing.
        /// </summary>
        public Action<Object> UrlButAction;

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
                // Unlike the other popups, the title follows every later change to Lab_Tip, not
                // just the value passed to the constructor.
                Title = value;
                NotifyPropertyChanged("Lab_Tip");
            }
        }

        /// <summary>
        /// Txt_Str1, the button captions and the Visibility properties below all store the value
        /// and raise NotifyPropertyChanged under their own name. The name string must match the
        /// property for bindings to refresh.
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

        private string _BtnURL_Str;

        public string BtnURL_Str
        {
            get
            {
                return _BtnURL_Str;
            }
            set
            {
                _BtnURL_Str = value;
                NotifyPropertyChanged("BtnURL_Str");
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
        /// The constructor defaults this to Collapsed, so the URL button stays hidden unless the
        /// caller passes urlVisibility.
        /// </summary>
        private Visibility _urlVisibility;

        public Visibility UrlVisibility
        {
            get { return _urlVisibility; }
            set
            {
                _urlVisibility = value;
                NotifyPropertyChanged("UrlVisibility");
            }
        }

        private Visibility _SureVisibility;

        public Visibility SureVisibility
        {
            get
            {
                return _SureVisibility;
            }
            set
            {
                _SureVisibility = value;
                NotifyPropertyChanged("SureVisibility");
            }
        }
        /// <summary>
        /// cancelVisibility has no default here, unlike the other popups. sureVisibility defaults
        /// to Visible and urlText to an empty caption.
        /// </summary>
        public PopUpWindowWithURL(string lab_Tip, string txt_Str1, string btn_Str1, string btn_Str2, Visibility cancelVisibility, Visibility urlVisibility = Visibility.Collapsed, string urlText = "", Action<Object> urlButAct = null, Visibility sureVisibility = Visibility.Visible)
        {
            // This must run first so the named controls, including btn1Url and ImageClose, exist.
            InitializeComponent();
            Lab_Tip = lab_Tip;
            Txt_Str1 = txt_Str1;
            Btn_Str1 = btn_Str1;
            Btn_Str2 = btn_Str2;
            CancelVisibility = cancelVisibility;
            UrlVisibility = urlVisibility;
            BtnURL_Str = urlText;
            UrlButAction = urlButAct;
            SureVisibility = sureVisibility;
        }
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {

            // Only the top 40 pixels act as a drag area. At Y = 25 with the left button held,
            // DragMove is called; at Y = 60 the handler returns. The button check avoids the
            // exception DragMove raises when the left button is up.
            if (e.GetPosition(this).Y > 40) return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            ButCancle = true;
            DialogResult = false;
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
        }

        private void btn1Url_Click(object sender, RoutedEventArgs e)
        {
            if (UrlButAction != null)
            {
                // The action receives null rather than the sender, and the dialog stays open
                // afterwards.
                UrlButAction.Invoke(null);
            }
        }

        private void changeFontColoe(object sender, MouseEventArgs e)
        {
            // changeFontColoe and changeFontColoe2 switch btn1Url between this opacity and 0.5 as
            // their mouse events arrive.
            btn1Url.Opacity = 1.2;
        }

        private void changeFontColoe2(object sender, MouseEventArgs e)
        {
            btn1Url.Opacity = 0.5;
        }

        /// <summary>
        /// 鼠标进入面板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Builds the hover icon path from ThemeName with no separator. Grid_MouseLeave swaps
            // back to close.png.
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
