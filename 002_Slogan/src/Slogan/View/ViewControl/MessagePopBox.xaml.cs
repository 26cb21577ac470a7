using System;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.CommManager;
using Slogan.Entity;
using Slogan.Entity.Message;

namespace Slogan.View.ViewControl
{
    [SetCornerForWindow("bdRoot", "8",IsEnabledCorner = false)]
    public partial class MessagePopBox : BaseWindow
    {
        /// <summary>
        /// Pop-up for the PhoneCallMessage form of an incoming call. Closing it clears
        /// PhoneInfoMessages.phoneCall.
        /// </summary>
        PhoneCallMessage _phone;
        public double TopForm { get; set; }
        public PhoneCallMessage Phone
        {
            get { return _phone; }
            set { _phone = value; NotifyPropertyChanged("Phone"); }
        }
        
        string _messagePhoneCall;
        public string messagePhoneCall
        {
            get { return _messagePhoneCall; }
            set { _messagePhoneCall = value; NotifyPropertyChanged("messagePhoneCall"); }
        }
        ILog log =  LogManager.GetLogger(typeof(MessagePopBox));

        public static MessagePopBox self;
        public static double right;
       
        public MessagePopBox(Slogan.Entity.Message.PhoneCallMessage phoneInfo)
        {
            // Phone is set before InitializeComponent so the bindings see it. It must be non-null,
            // because the photo brush reads it.
            this.Phone = phoneInfo;
            InitializeComponent();
           
            this.ThisLevel = NotifyLevel.PHONECALL;
            messagePhoneCall = LANBETECMethod.GetLanguageText("Message_PhoneCall");
            this.Title = LANBETECMethod.GetLanguageText("Message_PhoneCall");
            
            ImagePopBox.Background = new System.Windows.Media.ImageBrush
                        { ImageSource = Phone.photoImage };
            this.Loaded += NotificationWindow_Loaded;
            

            this.Closed += MessagePopBox_Closed;
        }

        private void MessagePopBox_Closed(object sender, EventArgs e)
        {
            // Clears the global state unless another pop-up is the one held in self.
            if (self != null && self != this)
            {
                return;
            }
            self = null;
            ConstDefine.NotifyFocused = false;
            ConstDefine.CurrentLevel = NotifyLevel.NONE;
            PhoneInfoMessages.phoneCall = null;
        }

        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Refused notifications close at once, and Closed still resets the global state.
            if (!this.CanbeShowThisNotify())
            {
                this.CloseDirect = true;
                this.Close();
                return;
            }
            Messenger.Default.Send<NewNotifyWillShowMessage>(new NewNotifyWillShowMessage());
            
            ConstDefine.CurrentLevel = ThisLevel;
            CurrentTicker = DateTime.Now.Ticks;
            ConstDefine.NotifyTicker = CurrentTicker;
            self = this;
            // Only a RINGING call is shown as a banner.
            if (self != null && Phone?.state == PhoneState.RINGING)
            {
                NoticeManager.Instance.DirectShowNotice(this);
            }
            else
            {
                log.Info("横幅通知self is null");
            }


        }

        private void ClosePhone_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    NoticeManager.Instance.DirectCloseNotice(this, () =>
                    {
                        // The callback closes this window.
                        this.Close();
                    });
                    PhoneInfoMessages.phoneCall = null;
                });
            }
            catch (Exception)
            {
            }
        }

        private void Phone_MouseMove(object sender, MouseEventArgs e)
        {
            // The close icon shows only while the pointer is over the pop-up or the name, and
            // hides when it leaves.
            PopImageClose.Visibility = Visibility.Visible;
        }

        private void Phone_MouseLeave(object sender, MouseEventArgs e)
        {
            PopImageClose.Visibility = Visibility.Hidden;
        }

        private void MessageBoxPopName_MouseEnter(object sender, MouseEventArgs e)
        {
            PopImageClose.Visibility = Visibility.Visible;
        }

        private void ImagePopBox_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }
    }

}
