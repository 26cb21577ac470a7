/*
 * Bindable test message with a name, a message text and an image message string; each setter
 * raises the inherited change notification under its property name.
 */
namespace Slogan.Model
{
    public class TestMessage : BaseModel
    {
        /// <summary>
        /// This is a public field, so code that writes it directly skips the ImageMessage setter
        /// and raises no change notification.
        /// </summary>
        public string _imageMessage;


        private string _name;

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                this.NotifyPropertyChanged("Name");
            }
        }

        public string ImageMessage
        {
            get
            {
                return _imageMessage;
            }

            set
            {
                _imageMessage = value;
                this.NotifyPropertyChanged("ImageMessage");
            }
        }

        private string _Message;

        public string Message
        {
            get
            {
                return _Message;
            }

            set
            {
                _Message = value;
                this.NotifyPropertyChanged("Message");
            }
        }
    }
}
