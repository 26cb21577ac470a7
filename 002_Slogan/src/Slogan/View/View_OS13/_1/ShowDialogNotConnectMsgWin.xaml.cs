/*
 * Modal prompt with a title, a content heading, two lines of content, cancel and confirm buttons,
 * and a don't-ask-again flag. Each of these is a property that raises a change notification
 * through the base window. The caller fills the texts, picks which buttons are visible, can set
 * Owner and the offsets, and then shows the dialog. Loaded centers it inside the owner, and the
 * buttons end it by setting DialogResult. A press flag set and cleared by the border's mouse
 * handlers gates dragging in the window's mouse-move handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Slogan.Model;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// ShowDialogNotConnectMsgWin.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "16", IsEnabledCorner = false)]
    public partial class ShowDialogNotConnectMsgWin : BaseWindow
    {
        /// <summary>
        /// Backing fields for the region below. Every setter writes the field before raising the
        /// notification, so a handler reacting to the change sees the new value.
        /// </summary>
        private string title_Text;
        private string contentTitle_Text;
        private string firstContent_Text;
        private string secondContent_Text;
        private string cancel_Text;
        private string confirm_Text;
        private string notPromptAgain_Text;
        private bool dontAskAgain;
        private Visibility isCancelVisiable;
        private Visibility isConfirmVisiable;
        #region 属性定义
        /// <summary>
        /// Pixels left free at the owner's left and top edges before centering. They are plain
        /// auto-properties without notification, so set them before the window loads.
        /// </summary>
        public int LeftOffset { get; set; }
        public int TopOffset { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title_Text
        {
            get => title_Text;
            set
            {
                title_Text = value;
                this.NotifyPropertyChanged("Title_Text");
            }
        }
        /// <summary>
        /// 内容标题
        /// </summary>
        public string ContentTitle_Text
        {
            get => contentTitle_Text;
            set
            {
                contentTitle_Text = value;
                this.NotifyPropertyChanged("ContentTitle_Text");
            }
        }
        /// <summary>
        /// 第一个需要显示的内容信息
        /// </summary>
        public string FirstContent_Text
        {
            get => firstContent_Text;
            set
            {
                firstContent_Text = value;
                this.NotifyPropertyChanged("FirstContent_Text");
            }
        }
        /// <summary>
        /// 第二个需要显示的内容信息
        /// </summary>
        public string SecondContent_Text
        {
            get => secondContent_Text;
            set
            {
                secondContent_Text = value;
                this.NotifyPropertyChanged("SecondContent_Text");
            }
        }
        /// <summary>
        /// 取消按钮文本
        /// </summary>
        public string Cancel_Text
        {
            get => cancel_Text;
            set
            {
                cancel_Text = value;
                this.NotifyPropertyChanged("Cancel_Text");
            }
        }
        /// <summary>
        /// 确认按钮文本
        /// </summary>
        public string Confirm_Text
        {
            get => confirm_Text;
            set
            {
                confirm_Text = value;
                this.NotifyPropertyChanged("Confirm_Text");
            }
        }
        /// <summary>
        /// 不再提示按钮
        /// </summary>
        public string NotPromptAgain_Text
        {
            get => notPromptAgain_Text;
            set
            {
                notPromptAgain_Text = value;
                this.NotifyPropertyChanged("NotPromptAgain_Text");
            }
        }
        /// <summary>
        /// 是否不再提示
        /// </summary>
        public bool DontAskAgain
        {
            get => dontAskAgain; set
            {
                // The value is written only through this setter. In the shown code it is read back
                // by the caller after the dialog has closed.
                dontAskAgain = value;
                NotifyPropertyChanged("DontAskAgain");
            }
        }

        /// <summary>
        /// 取消按钮是否显示
        /// </summary>
        public Visibility IsCancelVisiable
        {
            get => isCancelVisiable; set
            {
                isCancelVisiable = value;
                NotifyPropertyChanged("IsCancelVisiable");
            }
        }
        /// <summary>
        /// 确定按钮是否显示
        /// </summary>
        public Visibility IsConfirmVisiable
        {
            get => isConfirmVisiable; set
            {
                isConfirmVisiable = value;
                NotifyPropertyChanged("IsConfirmVisiable");
            }
        }
        #endregion
        public ShowDialogNotConnectMsgWin()
        {
            this.InitializeComponent();
            // This handler shares its name with the Loaded handler in ShowDialogMsgWin and
            // performs the same centering.
            this.Loaded += ShowDialogMsgWin_Loaded;
            this.IsCancelVisiable = Visibility.Visible;
            // Both buttons start visible. Because the setters notify, this also refreshes bindings
            // created by InitializeComponent.
            this.IsConfirmVisiable = Visibility.Visible;
        }

        private void ShowDialogMsgWin_Loaded(object sender, RoutedEventArgs e)
        {
            // Centers the dialog within the part of the owner that lies right of LeftOffset and
            // below TopOffset. Example: owner Left 0, ActualWidth 1000, LeftOffset 200 and dialog
            // width 400 give 0 + 200 + (1000 - 200 - 400) / 2 = 400. The dialog then spans 400 to
            // 800, centered in the 200 to 1000 band.
            if (this.Owner != null)
            {
                this.Top = (this.Owner.Top + this.TopOffset + (this.Owner.ActualHeight - this.TopOffset - this.ActualHeight) / 2);
                this.Left = (this.Owner.Left + this.LeftOffset + (this.Owner.ActualWidth - this.LeftOffset - this.ActualWidth) / 2);
            }
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Closing through this button returns false, the same as cancel.
            this.DialogResult = false;
            this.Close();
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Assigning DialogResult on a modal window closes it, and ShowDialog returns false.
            this.DialogResult = false;
        }

        private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Closes the modal window, and ShowDialog returns true.
            this.DialogResult = true;
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Records a left-button press on the border, which the mouse-move handler checks
            // before dragging.
            SetDownEventTag(sender, true);
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clears the flag set on press when the pointer leaves the border.
            SetDownEventTag(sender, false);
        }

        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // DragMove is called only for a recorded press and while the left button is held,
            // because it requires the left button to be down.
            if (!IsDownKey(sender)) return;
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
