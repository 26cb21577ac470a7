/*
 * A user control for the not-logged-in, not-connected state that shows localized text and sends
 * messenger requests for login, connection and help. On Loaded it loads the text and subscribes to
 * language changes, and on Unloaded it drops every registration held for this instance. One text
 * property changes its lookup key according to VerArea. The connect button decides between the
 * new-device and old-device flows by reading the last stored device name.
 */
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.newUIMessage;
using Slogan.Entity.OS13Message;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// NotLogin_NotConnectView_1.xaml 的交互逻辑
    /// </summary>
    public partial class NotLogin_NotConnectView_1 : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        private string _OS130OSHARESTRING_0142;
        public string OS130OSHARESTRING_0142
        {
            get { return _OS130OSHARESTRING_0142; }
            set
            {
                _OS130OSHARESTRING_0142 = value;
                this.Notify("OS130OSHARESTRING_0142");
            }
        }

        private string _OS130OSHARESTRING_0147;
        public string OS130OSHARESTRING_0147
        {
            get { return this._OS130OSHARESTRING_0147; }
            set
            {
                this._OS130OSHARESTRING_0147 = value;
                this.Notify("OS130OSHARESTRING_0147");
            }
        }

        private string _OS130OSHARESTRING_0148;
        public string OS130OSHARESTRING_0148
        {
            get { return this._OS130OSHARESTRING_0148; }
            set
            {
                this._OS130OSHARESTRING_0148 = value;
                this.Notify("OS130OSHARESTRING_0148");
            }
        }

        private string _OS130OSHARESTRING_0149;
        public string OS130OSHARESTRING_0149
        {
            get { return this._OS130OSHARESTRING_0149; }
            set
            {
                this._OS130OSHARESTRING_0149 = value;
                this.Notify("OS130OSHARESTRING_0149");
            }
        }

        private string _OS130OSHARESTRING_0146;
        public string OS130OSHARESTRING_0146
        {
            get { return this._OS130OSHARESTRING_0146; }
            set
            {
                this._OS130OSHARESTRING_0146 = value;
                this.Notify("OS130OSHARESTRING_0146");
            }
        }

        /// <summary>
        /// VerArea is copied from ConstDefine.VerArea when the control is constructed. LoadText
        /// reads it, but setting VerArea does not reload the text, so a new value only shows after
        /// the next language change or reload.
        /// </summary>
        private short _verArea = ConstDefine.VerArea;

        public short VerArea
        {
            get { return _verArea; }
            set { _verArea = value; this.Notify("VerArea"); }
        }

        public NotLogin_NotConnectView_1()
        {
            InitializeComponent();
            this.Loaded += NotLogin_NotConnectView_1_Loaded;
            this.Unloaded += NotLogin_NotConnectView_1_Unloaded;
        }

        private void NotLogin_NotConnectView_1_Loaded(object sender, RoutedEventArgs e)
        {
            LoadText();
            Messenger.Default.Register<NotifyLanguageChangedMessage>(this, LanguageChange);
        }

        private void NotLogin_NotConnectView_1_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }

        private void LanguageChange(NotifyLanguageChangedMessage param)
        {
            LoadText();
        }

        private void LoadText()
        {
            // OS130OSHARESTRING_0147 is missing from this group because its key depends on
            // VerArea, which is handled below.
            OS130OSHARESTRING_0142 = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0142");          
            OS130OSHARESTRING_0148 = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0148");
            OS130OSHARESTRING_0149 = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0149");
            OS130OSHARESTRING_0146 = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0146");
            // VerArea 1 fills OS130OSHARESTRING_0147 from key 0219. Any other value, for example 0
            // or 2, fills it from key 0232.
            if (VerArea.Equals((short)1))
            {
                OS130OSHARESTRING_0147 = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0219");
            }
            else
            {
                OS130OSHARESTRING_0147 = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0232");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter passes its property name explicitly. CallerMemberName only supplies the
        /// name when a caller leaves the argument out.
        /// </summary>
        public void Notify([CallerMemberName] string propName = "")
        {
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }

        private void Btn_Login_Click(object sender, RoutedEventArgs e)
        {
            // The payload 0 is sent as an int on the "OpenLoginView" token, so only int receivers
            // registered with that token get it.
            Messenger.Default.Send<int>(0, "OpenLoginView");
        }

        private void Btn_Connect_Click(object sender, RoutedEventArgs e)
        {
            // If getLastDevName returns null or empty, a ShowNewDeviceMessage with default fields
            // is sent. Otherwise a ShowOldDevicedMessage is sent carrying that name and the type
            // from getLastDevType. Example: a stored name selects the old-device branch, and an
            // empty string selects the new-device branch.
            String name = ConfigDataInfoHelper.getLastDevName();
            if (string.IsNullOrEmpty(name))
            {
                Messenger.Default.Send<ShowNewDeviceMessage>(new ShowNewDeviceMessage());
            }
            else
            {
                Messenger.Default.Send<ShowOldDevicedMessage>(new ShowOldDevicedMessage() { OldDevicedName = name, OldDeviceType = ConfigDataInfoHelper.getLastDevType() });
            }
        }

        private void btnHelp_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The payload "Help" travels on the "ShowDialogMsg" token, the same request the
            // no-device view sends.
            Messenger.Default.Send(new Entity.Message.ShowDialogMsg("Help"), "ShowDialogMsg");
        }
    }
}
