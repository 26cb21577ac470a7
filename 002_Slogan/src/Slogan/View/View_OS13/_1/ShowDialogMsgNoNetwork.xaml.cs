/*
 * Shows a message box for the no-network case, with a bound title, message, button captions, a
 * don't-ask-again flag and the confirm button's visibility. On Loaded it centres itself over its
 * owner, shifted by LeftOffset and TopOffset. Both buttons just close the window. A drag is
 * possible only after a left press on the border has been recorded through SetDownEventTag, and
 * that record is cleared when the mouse leaves the border.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Slogan.CommManager;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// ShowDialogMsgNoNetwork.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "16", IsEnabledCorner = false)]
    public partial class ShowDialogMsgNoNetwork : BaseWindow
    {
        #region 属性变量
        /// <summary>
        /// Backing fields for the bound properties; each setter stores the value and calls
        /// NotifyPropertyChanged with the property's name.
        /// </summary>
        private string title_Text;
        /// <summary>
        /// Title
        /// </summary>
        public string Title_Text
        {
            get { return title_Text; }
            set
            {
                title_Text = value;
                NotifyPropertyChanged("Title_Text");
            }
        }
        private string content_Text;
        /// <summary>
        /// 标题栏旁[*可换行]
        /// </summary>
        public string Content_Text
        {
            get { return content_Text; }
            set
            {
                content_Text = value;
                NotifyPropertyChanged("Content_Text");
            }
        }

        private string cancel_Text;
        /// <summary>
        /// 指定控件的名称。
        /// </summary>
        public string Cancel_Text
        {
            get { return cancel_Text; }
            set
            {
                cancel_Text = value;
                NotifyPropertyChanged("Cancel_Text");
            }
        }
        private string confirm_Text;
        /// <summary>
        /// 指定控件的名称。
        /// </summary>
        public string Confirm_Text
        {
            get { return confirm_Text; }
            set
            {
                confirm_Text = value;
                NotifyPropertyChanged("Confirm_Text");
            }
        }
        private string notPromptAgain_Text;
        /// <summary>
        /// 指定控件的名称。
        /// </summary>
        public string NotPromptAgain_Text
        {
            get { return notPromptAgain_Text; }
            set
            {
                notPromptAgain_Text = value;
                NotifyPropertyChanged("NotPromptAgain_Text");
            }
        }
        /// <summary>
        /// Bound flag for the don't-ask-again choice; this class only stores it and reports
        /// changes.
        /// </summary>
        private bool dontAskAgain;
        public bool DontAskAgain
        {
            get { return dontAskAgain; }
            set
            {
                dontAskAgain = value;
                NotifyPropertyChanged("DontAskAgain");
            }
        }
        private System.Windows.Visibility isConfirmVisiable;
        public System.Windows.Visibility IsConfirmVisiable
        {
            get { return isConfirmVisiable; }
            set
            {
                isConfirmVisiable = value;
                NotifyPropertyChanged("IsConfirmVisiable");
            }
        }

        #endregion

        /// <summary>
        /// 弹出窗体位置
        /// LeftOffset 距离目标窗体左侧偏移量
        /// </summary>
        public int LeftOffset
        {
            // Both offsets default to 0, which gives plain centring over the owner.
            get; set;
        }

        /// <summary>
        /// TopOffset距离目标窗体顶部偏移量
        /// </summary>
        public int TopOffset
        {
            get; set;
        }

        /// <summary>
		/// 实例化窗体。
		/// </summary>
        public ShowDialogMsgNoNetwork()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ShowDialogMsgWin_Loaded);
            // The confirm button starts out visible; a caller sets IsConfirmVisiable after
            // construction to hide it.
            this.IsConfirmVisiable = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// 窗体加载事件。
        /// </summary>
        void ShowDialogMsgWin_Loaded(object sender, RoutedEventArgs e)
        {
            // Without an owner the position is left to the window's own startup settings.
            if (null != this.Owner)
            {
                // Centres the dialog inside the part of the owner left after the offset: with
                // owner Top 100, height 600, TopOffset 40 and dialog height 200, Top = 100 + 40 +
                // (600 - 40 - 200) / 2 = 320. Actual sizes are known only after layout, which is
                // why this runs on Loaded.
                this.Top = this.Owner.Top + this.TopOffset + (this.Owner.ActualHeight - TopOffset - this.ActualHeight) / 2;
                this.Left = this.Owner.Left + this.LeftOffset + (this.Owner.ActualWidth - LeftOffset - this.ActualWidth) / 2;
            }
        }
        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        //窗体拖动
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records a left press on the border so that Window_MouseMove may start a drag;
            // leaving the border clears the record.
            SetDownEventTag(sender, true);
        }
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }
        //拖动窗口
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only when IsDownKey reports a recorded press for this sender and the
            // left button is still held.
            if (!IsDownKey(sender))
                return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
