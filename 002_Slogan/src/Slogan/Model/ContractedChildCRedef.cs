/*
 * Bindable state for the collapsed form of a notification: a title, the content, a reply message,
 * the large icon as raw bytes and as a BitmapImage, and a nested progress object. Each setter
 * stores its value and then raises the inherited change notification with the property name as a
 * literal.
 */
using System.Windows.Media.Imaging;

namespace Slogan.Model
{
    public class ContractedChildCRedef : BaseModel
    {
        private string _contractedTitle;

        public string contractedTitle
        {
            get { return _contractedTitle; }
            set 
            {
                _contractedTitle = value;
                NotifyPropertyChanged("contractedTitle");
            }
        }
        private string _replyMessage;

        public string replyMessage
        {
            get { return _replyMessage; }
            set 
            {
                _replyMessage = value;
                NotifyPropertyChanged("replyMessage");
            }
        }

        private string _contractedContent;

        public string contractedContent
        {
            get { return _contractedContent; }
            set 
            {
                _contractedContent = value;
                NotifyPropertyChanged("contractedContent");
            }
        }

        /// <summary>
        /// Nothing in this class decodes these bytes into largeIconImage; the two properties are
        /// set independently.
        /// </summary>
        private byte[] _largeIcon;

        public byte[] largeIcon
        {
            get { return _largeIcon; }
            set 
            {
                _largeIcon = value;
                NotifyPropertyChanged("largeIcon");
            }
        }

        private BitmapImage _largeIconImage;

        public BitmapImage largeIconImage
        {
            get { return _largeIconImage; }
            set 
            {
                _largeIconImage = value;
                NotifyPropertyChanged("largeIconImage");
            }
        }

        /// <summary>
        /// Replacing this object notifies "progress", but changes made inside the existing
        /// ProgressStateCRedef raise no notification from this class.
        /// </summary>
        private ProgressStateCRedef _progress;

        public ProgressStateCRedef progress
        {
            get { return _progress; }
            set 
            {
                _progress = value;
                NotifyPropertyChanged("progress");
            }
        }
    }
}
