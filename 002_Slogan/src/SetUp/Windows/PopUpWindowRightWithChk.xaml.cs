/*
 * Shows a modal confirmation with a title, message, two buttons and a checkbox drawn as an image,
 * all texts supplied by the caller. While it is open ConstDefine.ModeDialog is true, and each of
 * the three close controls clears it and sends its own DataReportHelper report. Clicking the
 * checkbox writes the setting through ConfigDataInfoHelper at once, on every toggle, whichever
 * button later closes the dialog.
 */
using Newtonsoft.Json.Linq;
using Slogan;
using Slogan.View;
using System.Windows.Media.Imaging;

namespace SetUp.Windows
{
    /// <summary>
    /// PopUpWindowRightWithChk.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class PopUpWindowRightWithChk : BaseWindow
    {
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

        private System.Windows.Visibility _CancelVisibility;
        public System.Windows.Visibility CancelVisibility
        {
            get
            {
                return _CancelVisibility;
            }
            set
            {
                _CancelVisibility = value;
                NotifyPropertyChanged("CancelVisibility");
            }
        }

        // 复选框内容
        private string _ChkContent;
        public string ChkContent
        {
            get
            {
                return _ChkContent;
            }
            set
            {
                _ChkContent = value;
                NotifyPropertyChanged("ChkContent");
            }
        }

        /// <summary>
        /// Checkbox state: 0 means unchecked and 1 means checked. It starts at 0 to match the
        /// unchecked image set in the constructor.
        /// </summary>
        private int chkState = 0;
        /// <summary>
        /// cancelVisibility defaults to Collapsed, and it is only stored in CancelVisibility for
        /// the XAML to use. showDefaultBut picks which of btn1 and btn2Style is visible.
        /// </summary>
        public PopUpWindowRightWithChk(string lab_Tip,
            string txt_Str1,
            string btn_Str1,
            string btn_Str2, 
            string chkContent,
            System.Windows.Visibility cancelVisibility = System.Windows.Visibility.Collapsed,
            bool showDefaultBut = true)
        {
            InitializeComponent();

            this.Lab_Tip = lab_Tip;
            this.Txt_Str1 = txt_Str1;
            this.Btn_Str1 = btn_Str1;
            this.Btn_Str2 = btn_Str2;
            this.ChkContent = chkContent;
            this.CancelVisibility = cancelVisibility;
            this.ImageClose.Source = new BitmapImage(new System.Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close.png"));
            this.CloseImage04.Source= new BitmapImage(new System.Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseCheckNon.png"));
            // Exactly one of the two is visible: true shows btn1 and collapses btn2Style, and
            // false does the reverse.
            if (showDefaultBut)
            {
                this.btn1.Visibility = System.Windows.Visibility.Visible;

                this.btn2Style.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.btn1.Visibility = System.Windows.Visibility.Collapsed;
                this.btn2Style.Visibility = System.Windows.Visibility.Visible;
            }

            // The window title repeats the header text.
            Title = lab_Tip;
            Loaded += PopUpWindow_Loaded;
            Unloaded += PopUpWindow_Unloaded;
        }

        private void PopUpWindow_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }


        private void PopUpWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // 400 is the OpenType weight for normal text, so the header is drawn at normal weight.
            lab_tip.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(400);
            DataReportHelper.ReportO001();
            // Marks a modal dialog as open. The btn1, btn2 and close-icon handlers set it back to
            // false before closing.
            ConstDefine.ModeDialog = true;
        }

        /// <summary>
        /// Returns false after sending report O005.
        /// </summary>
        private void btn1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataReportHelper.ReportO005();
            ConstDefine.ModeDialog = false;
            DialogResult = false;
        }

        /// <summary>
        /// The only path that returns true. It sends report O004 first.
        /// </summary>
        private void btn2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataReportHelper.ReportO004();
            ConstDefine.ModeDialog = false;
                DialogResult = true;
        }

        //取消操作
        private void Image_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataReportHelper.ReportO002();
            ConstDefine.ModeDialog = false;
            DialogResult = false;
        }

        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Only presses within the top 40 pixels drag the window.
            int titleHeight = 40;
            if (e.GetPosition(this).Y > titleHeight) return;

            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ImageClose.Source = new BitmapImage(new System.Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close_on.png"));
        }

        private void Grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ImageClose.Source = new BitmapImage(new System.Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close.png"));
        }

        /// <summary>
        /// Toggles between two states. From 0 it shows the checked image, stores 1, writes 1
        /// through UpdateDisabledPowerNet24 and sends report O003. From 1 it writes 0, shows the
        /// unchecked image and stores 0, without sending a report.
        /// </summary>
        private void MouseLeftButtonUpRadio03(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.chkState == 0)
            {
                this.CloseImage04.Source = new BitmapImage(new System.Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseCheckOn.png"));
                this.chkState = 1;
                ConfigDataInfoHelper.UpdateDisabledPowerNet24(1);
                DataReportHelper.ReportO003();
            }
            else
            {
                ConfigDataInfoHelper.UpdateDisabledPowerNet24(0);
                this.CloseImage04.Source = new BitmapImage(new System.Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseCheckNon.png"));
                this.chkState = 0;
            }
        }

    }
}
