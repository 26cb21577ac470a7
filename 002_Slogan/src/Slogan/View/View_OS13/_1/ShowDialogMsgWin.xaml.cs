/*
 * Modal confirmation dialog with a title, a message, cancel and confirm buttons, and a
 * don't-ask-again flag. Each of these is a property that raises a change notification through the
 * base window, so bound elements refresh. The caller sets the texts and visibilities, can assign
 * Owner and the two offsets, then shows the window. On Loaded it centers itself inside the owner.
 * Cancel, confirm and close each set DialogResult, which is how the caller reads the choice. The
 * border's mouse handlers set and clear a press flag, and the window's mouse-move handler checks
 * that flag before dragging.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Slogan.Model;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// ShowDialogMsgWin.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "16", IsEnabledCorner = false)]
    public partial class ShowDialogMsgWin : BaseWindow
    {
        /// <summary>
        /// Backing fields for the properties below. Each setter stores the value first and then
        /// raises a notification. The name string it passes must equal the property name, or
        /// bindings will not refresh.
        /// </summary>
        private string title_Text;
        private string content_Text;
        private string cancel_Text;
        private string confirm_Text;
        private string notPromptAgain_Text;
        private bool dontAskAgain;
        private Visibility isCancelVisiable;
        private Visibility isConfirmVisiable;
        /// <summary>
        /// Pixels reserved at the owner's left and top edges, so centering happens in the area that
        /// remains. Both default to 0, which gives plain centering on the owner.
        /// </summary>
        public int LeftOffset { get; set; }
        public int TopOffset { get; set; }

        public string Title_Text
        {
            get => title_Text;
            set
            {
                title_Text = value;
                this.NotifyPropertyChanged("Title_Text");
            }
        }
        public string Content_Text
        {
            get => content_Text;
            set
            {
                content_Text = value;
                this.NotifyPropertyChanged("Content_Text");
            }
        }
        public string Cancel_Text
        {
            get => cancel_Text;
            set
            {
                cancel_Text = value;
                this.NotifyPropertyChanged("Cancel_Text");
            }
        }
        public string Confirm_Text
        {
            get => confirm_Text;
            set
            {
                confirm_Text = value;
                this.NotifyPropertyChanged("Confirm_Text");
            }
        }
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
        /// No code in this class assigns this value. It is exposed for the bound check box and for
        /// the caller to read once the dialog has closed.
        /// </summary>
        public bool DontAskAgain
        {
            get => dontAskAgain; set
            {
                dontAskAgain = value;
                NotifyPropertyChanged("DontAskAgain");
            }
        }


        public Visibility IsCancelVisiable
        {
            get => isCancelVisiable; set
            {
                isCancelVisiable = value;
                NotifyPropertyChanged("IsCancelVisiable");
            }
        }
        public Visibility IsConfirmVisiable
        {
            get => isConfirmVisiable; set
            {
                isConfirmVisiable = value;
                NotifyPropertyChanged("IsConfirmVisiable");
            }
        }

        public ShowDialogMsgWin()
        {
            this.InitializeComponent();
            this.Loaded += ShowDialogMsgWin_Loaded;
            // Both buttons start visible, and setting them here raises their notifications after
            // InitializeComponent. A caller can hide a button by setting Collapsed after
            // construction.
            this.IsCancelVisiable = Visibility.Visible;
            this.IsConfirmVisiable = Visibility.Visible;
        }

        private void ShowDialogMsgWin_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs on Loaded because ActualWidth and ActualHeight are measured by then.
            // Without an owner the window keeps its default placement. Example: owner Top 100,
            // ActualHeight 600, TopOffset 40 and dialog height 200 give 100 + 40 + (600 - 40 -
            // 200) / 2 = 320.
            if (this.Owner != null)
            {
                this.Top = (this.Owner.Top + this.TopOffset + (this.Owner.ActualHeight - this.TopOffset - this.ActualHeight) / 2);
                this.Left = (this.Owner.Left + this.LeftOffset + (this.Owner.ActualWidth - this.LeftOffset - this.ActualWidth) / 2);
            }
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // The close button gives the same false result as cancel. It also calls Close
            // explicitly after assigning the result.
            this.DialogResult = false;
            this.Close();
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // On a window opened with ShowDialog, assigning DialogResult closes it and makes
            // ShowDialog return this value, so no Close call is needed.
            this.DialogResult = false;
        }

        private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }

        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Drags only when IsDownKey reports a press for this sender and the left button is
            // still held. DragMove requires the left button to be pressed.
            if (!IsDownKey(sender)) return;
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
