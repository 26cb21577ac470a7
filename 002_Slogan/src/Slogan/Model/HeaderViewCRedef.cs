/*
 * Bindable header data for a rendered notification: a label, primary and secondary header text, a
 * timestamp with a flag for showing it, and a preformatted time string. It also holds the small
 * icon both as raw bytes and as a BitmapImage. Each setter stores the value and raises the
 * inherited change notification under a literal name.
 */
using System.Windows.Media.Imaging;

namespace Slogan.Model
{
    public class HeaderViewCRedef : BaseModel
    {
        private string _label;

        public string label
        {
            get { return _label; }
            set 
            {
                _label = value;
                NotifyPropertyChanged("label");
            }
        }
        private bool _ShowWhen;

        public bool ShowWhen
        {
            get { return _ShowWhen; }
            set 
            {
                _ShowWhen = value;
                NotifyPropertyChanged("ShowWhen");
            }
        }

        /// <summary>
        /// Setting when neither recomputes pageWhen nor toggles ShowWhen. The three values are
        /// assigned separately, so the shown string only changes when pageWhen itself is set.
        /// </summary>
        private long _when;

        public long when
        {
            get { return _when; }
            set 
            {
                _when = value;
                NotifyPropertyChanged("when");
            }
        }

        private string _pageWhen;

        public string pageWhen
        {
            get { return _pageWhen; }
            set 
            {
                _pageWhen = value;
                NotifyPropertyChanged("pageWhen");
            }
        }

        private byte[] _smallIcon;

        public byte[] smallIcon
        {
            get { return _smallIcon; }
            set 
            {
                _smallIcon = value;
                NotifyPropertyChanged("smallIcon");
            }
        }

        private BitmapImage _smallIconImage;

        /// <summary>
        /// Unlike the other properties this one starts with a capital letter, and the notification
        /// uses "SmallIconImage", so bindings must use that exact spelling.
        /// </summary>
        public BitmapImage SmallIconImage
        {
            get { return _smallIconImage; }
            set 
            {
                _smallIconImage = value;
                NotifyPropertyChanged("SmallIconImage");
            }
        }


        private string _headerTextSecondary;

        public string headerTextSecondary
        {
            get { return _headerTextSecondary; }
            set 
            {
                _headerTextSecondary = value;
                NotifyPropertyChanged("headerTextSecondary");
            }
        }

        private string _headerText;

        public string headerText
        {
            get { return _headerText; }
            set 
            {
                _headerText = value;
                NotifyPropertyChanged("headerText");
            }
        }

    }
}
