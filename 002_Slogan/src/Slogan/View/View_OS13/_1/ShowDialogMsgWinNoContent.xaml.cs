/*
 * Modal dialog with only a title and cancel and confirm buttons. Each text and visibility raises a
 * change notification through the base window, so bound elements update. The caller sets the
 * texts, the visibilities, Owner and the offsets before showing it. The Loaded handler then
 * centers it within the owner, and the buttons report the choice through DialogResult. Dragging is
 * gated on IsDownKey in the same way as the other dialogs, but this class has no handler that
 * records the press itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Slogan.Model;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// ShowDialogMsgWinNoContent.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "16", IsEnabledCorner = false)]
    public partial class ShowDialogMsgWinNoContent : BaseWindow
    {
        /// <summary>
        /// Backing fields. Each setter below stores the value, then notifies using the property's
        /// exact name.
        /// </summary>
        private string title_Text;
        private string cancel_Text;
        private string confirm_Text;
        private Visibility isCancelVisiable;
        private Visibility isConfirmVisiable;
        /// <summary>
        /// Offsets in pixels that shift the centering area right and down inside the owner. The
        /// default of 0 centers the dialog on the whole owner.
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

        public ShowDialogMsgWinNoContent()
        {
            this.InitializeComponent();
            this.Loaded += ShowDialogMsgWinNoContent_Loaded;
            // Buttons start visible, and a caller can collapse one after construction.
            this.IsCancelVisiable = Visibility.Visible;
            this.IsConfirmVisiable = Visibility.Visible;
        }

        private void ShowDialogMsgWinNoContent_Loaded(object sender, RoutedEventArgs e)
        {
            // Centering waits for Loaded so the dialog's actual size is known, and it is skipped
            // when there is no owner. Example: owner Left 50, ActualWidth 800, LeftOffset 0 and
            // dialog width 400 give 50 + 0 + (800 - 0 - 400) / 2 = 250.
            if (this.Owner != null)
            {
                this.Top = (this.Owner.Top + this.TopOffset + (this.Owner.ActualHeight - this.TopOffset - this.ActualHeight) / 2);
                this.Left = (this.Owner.Left + this.LeftOffset + (this.Owner.ActualWidth - this.LeftOffset - this.ActualWidth) / 2);
            }
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // The close button reports false like cancel, then calls Close explicitly.
            this.DialogResult = false;
            this.Close();
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Assigning DialogResult to a window shown with ShowDialog closes it, and ShowDialog
            // returns this value.
            this.DialogResult = false;
        }

        private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Moves the window only when IsDownKey reports true for the sender and the left button
            // is held, since DragMove needs a pressed left button.
            if (!IsDownKey(sender)) return;
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
