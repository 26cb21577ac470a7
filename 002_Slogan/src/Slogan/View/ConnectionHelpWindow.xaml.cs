/*
 * A dialog that shows connection-help text in three body paragraphs, with a confirm button and a
 * help-and-feedback button. The constructor loads all six strings from the language table, and
 * each property setter raises PropertyChanged so any bindings to those properties refresh. The
 * feedback button opens nothing itself. It broadcasts a ShowDialogMsg through the MVVM Light
 * default messenger for whichever recipient is registered under that token. Confirm just closes
 * the window.
 */
using System.Windows;
using System.Windows.Controls;
using Slogan.Entity.Message;
using Slogan.View.Controls;

namespace Slogan.View
{
    /// <summary>
    /// ConnectionHelpWindow.xaml 的交互逻辑
    /// </summary>
    [SetCornerForEffectBorder("bdRoot", "16", IsEnabledCorner =false)]
    public partial class ConnectionHelpWindow : GlobalBaseWindow,System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Named logger; in this class it only traces outgoing dialog messages.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("ConnectionHelpWindow");

        /// <summary>
        /// 窗体Title
        /// </summary>
        private string windowTitle;
        /// <summary>
        /// 正文第一段
        /// </summary>
        private string contentText_Part1;
        /// <summary>
        /// 正文第二段
        /// </summary>
        private string contentText_Part2;
        /// <summary>
        /// 正文第三段
        /// </summary>
        private string contentText_Part3;

        /// <summary>
        /// 确认按钮文本
        /// </summary>
        private string confirmButttonText;
        /// <summary>
        /// 帮助反馈按钮字符串
        /// </summary>
        private string helpAndFeedbackButtonText;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters pass their names explicitly, and each must match its property's spelling
        /// exactly, including ConfirmButttonText, or bound controls never update.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            // The null-conditional call lets setters run before anything has subscribed.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// 窗体Title
        /// </summary>
        public string WindowTitle
        {
            get { return this.windowTitle; }
            set
            {
                // The event is raised on every assignment, even when the new value equals the old
                // one.
                this.windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }
        /// <summary>
        /// 正文第一段
        /// </summary>
        public string ContentText_Part1
        {
            get { return this.contentText_Part1; }
            set
            {
                this.contentText_Part1 = value;
                OnPropertyChanged("ContentText_Part1");
            }
        }
        /// <summary>
        /// 正文第二段
        /// </summary>
        public string ContentText_Part2
        {
            get { return this.contentText_Part2; }
            set
            {
                this.contentText_Part2 = value;
                OnPropertyChanged("ContentText_Part2");
            }
        }
        /// <summary>
        /// 正文第三段
        /// </summary>
        public string ContentText_Part3
        {
            get { return this.contentText_Part3; }
            set
            {
                this.contentText_Part3 = value;
                OnPropertyChanged("ContentText_Part3");
            }
        }
        /// <summary>
        /// 确认按钮文本
        /// </summary>
        public string ConfirmButttonText
        {
            get { return this.confirmButttonText; }
            set
            {
                this.confirmButttonText = value;
                OnPropertyChanged("ConfirmButttonText");
            }
        }
        /// <summary>
        /// 帮助反馈按钮字符串
        /// </summary>
        public string HelpAndFeedbackButtonText
        {
            get { return this.helpAndFeedbackButtonText; }
            set
            {
                this.helpAndFeedbackButtonText = value;
                OnPropertyChanged("HelpAndFeedbackButtonText");
            }
        }

        public ConnectionHelpWindow()
        {
            // The XAML tree is built first, so the property assignments below reach controls that
            // already exist through their change notifications.
            InitializeComponent();
            // Texts are resolved only here, once per window instance, so a language switch made
            // while the window is open is not reflected.
            this.WindowTitle = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0223");
            this.ContentText_Part1 = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0224");
            this.ContentText_Part2 = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0225");
            this.ContentText_Part3 = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0226");
            this.ConfirmButttonText = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0227");
            this.HelpAndFeedbackButtonText = Commonlib.LANBETECMethod.GetLanguageText("OS140_0004");
        }

        /// <summary>
        /// 帮助反馈按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnHelpAndFeedback_Click(object sender, RoutedEventArgs e)
        {
            // The message carries the string "HelpFeedback" and the value 1 for the receiver to
            // interpret.
            ShowDialogMsg sendMsg = new ShowDialogMsg("HelpFeedback", 1);
            log.Debug(string.Format("send {0}, MsgID:[{1}]", nameof(ShowDialogMsg), sendMsg?.MessageID));
            // Only recipients registered for ShowDialogMsg with the token "ShowDialogMsg" get this
            // message, and this window stays open after sending it.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(sendMsg, "ShowDialogMsg");
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // The window closes without sending a message or setting a dialog result.
            this.Close();
        }
    }
}
