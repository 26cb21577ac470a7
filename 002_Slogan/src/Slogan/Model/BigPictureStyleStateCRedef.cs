/*
 * Holds the content of an expanded big-picture notification layout as bindable properties: a
 * title, a summary line, the picture and large icon as raw byte arrays, and a decoded BitmapImage.
 * Every setter stores the value and then calls the inherited NotifyPropertyChanged with the
 * property name as a string literal, with no equality check. Renaming a property therefore means
 * changing that literal too.
 */
using System.Windows.Media.Imaging;

namespace Slogan.Model
{
    public class BigPictureStyleStateCRedef : BaseModel
    {
        private string _expandedTitle;

        public string expandedTitle
        {
            get { return _expandedTitle; }
            set 
            {
                _expandedTitle = value;
                NotifyPropertyChanged("expandedTitle");
            }
        }

        private string _expandedSummaryText;

        public string expandedSummaryText
        {
            get { return _expandedSummaryText; }
            set 
            {
                _expandedSummaryText = value;
                NotifyPropertyChanged("expandedSummaryText");
            }
        }

        private byte[] _bigLargeIcon;

        public byte[] bigLargeIcon
        {
            get { return _bigLargeIcon; }
            set 
            {
                _bigLargeIcon = value;
                NotifyPropertyChanged("bigLargeIcon");
            }
        }

        private byte[] _bigPicture;

        public byte[] bigPicture
        {
            get { return _bigPicture; }
            set 
            {
                _bigPicture = value;
                NotifyPropertyChanged("bigPicture");
            }
        }

        /// <summary>
        /// Kept beside bigPicture but assigned on its own: setting the byte array in this class
        /// neither creates nor refreshes this image.
        /// </summary>
        private BitmapImage _bigPictureImage;

        public BitmapImage bigPictureImage
        {
            get { return _bigPictureImage; }
            set 
            {
                _bigPictureImage = value;
                NotifyPropertyChanged("bigPictureImage");
            }
        }
    }
}
