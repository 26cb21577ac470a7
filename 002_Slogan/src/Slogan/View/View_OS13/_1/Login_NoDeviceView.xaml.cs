/*
 * A user control that shows three localized strings through bindable properties and turns two
 * clicks into messenger broadcasts. When the control loads, it fills the strings from the language
 * lookup and subscribes to language-change messages so the text can be refreshed. When it unloads,
 * it drops every registration held for this instance. The connect button always asks for the
 * new-device flow, and the help button asks for the help dialog.
 */
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.newUIMessage;
using Slogan.Entity.OS13Message;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// Login_NoDeviceView.xaml 的交互逻辑
    /// </summary>
    public partial class Login_NoDeviceView : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        private string _OS130OSHARESTRING_0142;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged,
        /// so the XAML bindings repaint on each reload.
        /// </summary>
        public string OS130OSHARESTRING_0142
        {
            get { return _OS130OSHARESTRING_0142; }
            set
            {
                _OS130OSHARESTRING_0142 = value;
                this.Notify("OS130OSHARESTRING_0142");
            }
        }

        private string _OS130OSHARESTRING_0150;
        public string OS130OSHARESTRING_0150
        {
            get { return this._OS130OSHARESTRING_0150; }
            set
            {
                this._OS130OSHARESTRING_0150 = value;
                this.Notify("OS130OSHARESTRING_0150");
            }
        }

        private string _OS130OSHARESTRING_0151;
        public string OS130OSHARESTRING_0151
        {
            get { return this._OS130OSHARESTRING_0151; }
            set
            {
                this._OS130OSHARESTRING_0151 = value;
                this.Notify("OS130OSHARESTRING_0151");
            }
        }

        public Login_NoDeviceView()
        {
            InitializeComponent();
            // Because the messenger is tied to Loaded and Unloaded, the registration follows the
            // control in and out of the visual tree, and a control loaded again registers again.
            this.Loaded += Login_NoDeviceView_Loaded;
            this.Unloaded += Login_NoDeviceView_Unloaded;
        }

        private void Login_NoDeviceView_Loaded(object sender, RoutedEventArgs e)
        {
            LoadText();
            // LoadText runs before the subscription, so the first text comes from the current
            // language and later text comes through LanguageChange.
            Messenger.Default.Register<NotifyLanguageChangedMessage>(this, LanguageChange);
        }

        private void Login_NoDeviceView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unregister with only the recipient removes every registration of this instance,
            // whatever its message type or token.
            Messenger.Default.Unregister(this);
        }

        private void LanguageChange(NotifyLanguageChangedMessage param)
        {
            LoadText();
        }

        private void LoadText()
        {
            // Each result goes through its property setter, so each line raises its own change
            // notification.
            OS130OSHARESTRING_0142 = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0142");
            OS130OSHARESTRING_0150 = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0150");
            OS130OSHARESTRING_0151 = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0151");
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void Notify([CallerMemberName] string propName = "")
        {
            // The handler is copied to a local before the null check, so the delegate that was
            // tested is the one invoked.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }

        private void Btn_Connect_Click(object sender, RoutedEventArgs e)
        {
            // IsOldDevice is set to false explicitly, so receivers get the new-device request even
            // though a last device may be stored.
            Messenger.Default.Send<ShowNewDeviceMessage>(new ShowNewDeviceMessage() { IsOldDevice = false });
        }

        private void btnHelp_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Messenger.Default.Send(new Entity.Message.ShowDialogMsg("Help"), "ShowDialogMsg");
        }
    }
}
