/*
 * View-model types for notifications shown in a WPF UI. Every class derives from BaseModel, and
 * every setter stores the value and then raises PropertyChanged with a hard-coded name string,
 * even when the new value equals the old one. Renaming a property therefore means changing that
 * string too, or bindings stop updating. IcdfNotificationCRedef is the central item: it holds
 * package name, key, flags, child parts, images and many Visibility switches, and it counts as
 * equal to another item when their keys match. The smaller classes describe actions, conversation
 * messages, people, replies, progress, ranking maps and error codes.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Slogan.Model
{

    /// <summary>
    /// value and max are stored as given: nothing clamps value into the range 0..max or rejects
    /// negatives, and indeterminate does not depend on either.
    /// </summary>
    public class ProgressStateCRedef : BaseModel
    {
        private bool _indeterminate;
        private int _value;
        private int _max;


        public bool indeterminate
        {
            get { return _indeterminate; }
            set
            {
                _indeterminate = value;
                NotifyPropertyChanged("indeterminate");
            }
        }
        public int value
        {
            get { return _value; }
            set
            {
                _value = value;
                NotifyPropertyChanged("value");
            }
        }
        public int max
        {
            get { return _max; }
            set
            {
                _max = value;
                NotifyPropertyChanged("max");
            }
        }

    }

    /// <summary>
    /// Wraps a single key string with change notification.
    /// </summary>
    public class IcdfNotificationKeyCRedef : BaseModel
    {
        private string _Key;


        public string Key
        {
            get { return _Key; }
            set
            {
                _Key = value;
                NotifyPropertyChanged("Key");
            }
        }
    }

    /// <summary>
    /// One action tied to a notification by notificationKey, with an integer id, a label, raw icon
    /// bytes and a smartReply flag.
    /// </summary>
    public class IcdfActionCRedef : BaseModel
    {
        private string _notificationKey;
        private int _actionId;
        private string _label;
        private byte[] _Icon;
        private bool _smartReply;

        public string notificationKey
        {
            get { return _notificationKey; }
            set
            {
                _notificationKey = value;
                NotifyPropertyChanged("notificationKey");
            }
        }

        public int actionId
        {
            get { return _actionId; }
            set
            {
                _actionId = value;
                NotifyPropertyChanged("actionId");
            }
        }

        public string label
        {
            get { return _label; }
            set
            {
                _label = value;
                NotifyPropertyChanged("label");
            }
        }

        /// <summary>
        /// The array is kept by reference. Changing its bytes in place raises nothing, and only
        /// assigning a new array notifies.
        /// </summary>
        public byte[] Icon
        {
            get { return _Icon; }
            set
            {
                _Icon = value;
                NotifyPropertyChanged("Icon");
            }
        }

        public bool smartReply
        {
            get { return _smartReply; }
            set
            {
                _smartReply = value;
                NotifyPropertyChanged("smartReply");
            }
        }
    }

    /// <summary>
    /// Only replacing the whole dictionary notifies; adding or removing entries in the current one
    /// does not.
    /// </summary>
    public class IcdfRankingMapCRedef : BaseModel
    {
        private System.Collections.Generic.Dictionary<int, string> _rankingMap;

        public System.Collections.Generic.Dictionary<int, string> rankingMap
        {
            get { return _rankingMap; }
            set
            {
                _rankingMap = value;
                NotifyPropertyChanged("rankingMap");
            }
        }
    }


    /// <summary>
    /// A title and text pair with no other state.
    /// </summary>
    public class IcdfHybridNotificationCRedef : BaseModel
    {

        private string _title;
        private string _text;

        public string title
        {
            get { return _title; }
            set
            {
                _title = value;
                NotifyPropertyChanged("title");
            }
        }

        public string text
        {
            get { return _text; }
            set
            {
                _text = value;
                NotifyPropertyChanged("text");
            }
        }

    }

    /// <summary>
    /// A conversation entry made of a message collection and a person. The ObservableCollection
    /// reports its own adds and removes, while this setter only fires when the collection is
    /// replaced.
    /// </summary>
    public class IcdfMessageCRedef : BaseModel
    {
        private ObservableCollection<IcdfMessagingMessageCRedef> _messaginMessage;

        private IcdfPersonCRedef _person;



        public ObservableCollection<IcdfMessagingMessageCRedef> messaginMessage
        {
            get { return _messaginMessage; }
            set
            {
                _messaginMessage = value;
                NotifyPropertyChanged("messaginMessage");
            }
        }

        public IcdfPersonCRedef person
        {
            get { return _person; }
            set
            {
                _person = value;
                NotifyPropertyChanged("person");
            }
        }
    }

    /// <summary>
    /// Keeps text, a ready BitmapImage and raw icon bytes side by side. Nothing here converts
    /// between the two image forms, so each must be set separately.
    /// </summary>
    public class IcdfMessagingMessageCRedef : BaseModel
    {
        private string _text;
        private BitmapImage _imageMessaging;
        private byte[] _iconMessage;


        public string text
        {
            get { return _text; }
            set
            {
                _text = value;
                NotifyPropertyChanged("text");
            }
        }

        public BitmapImage imageMessaging
        {
            get { return _imageMessaging; }
            set
            {
                _imageMessaging = value;
                NotifyPropertyChanged("imageMessaging");
            }
        }

        public byte[] iconMessage
        {
            get { return _iconMessage; }
            set
            {
                _iconMessage = value;
                NotifyPropertyChanged("iconMessage");
            }
        }
    }

    /// <summary>
    /// Same pattern as the message class: name, a BitmapImage and separate raw icon bytes, with no
    /// conversion between them.
    /// </summary>
    public class IcdfPersonCRedef : BaseModel
    {
        private string _name;
        private BitmapImage _imageMessage;
        private byte[] _icon;


        public string name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("name");
            }
        }

        public BitmapImage imageMessage
        {
            get { return _imageMessage; }
            set
            {
                _imageMessage = value;
                NotifyPropertyChanged("imageMessage");
            }
        }

        public byte[] icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                NotifyPropertyChanged("icon");
            }
        }
    }

    /// <summary>
    /// A reply text matched to its notification by notificationKey.
    /// </summary>
    public class ReplyMsgCRedef : BaseModel
    {
        private string _notificationKey;
        private string _replyText;

        public string notificationKey
        {
            get { return _notificationKey; }
            set
            {
                _notificationKey = value;
                NotifyPropertyChanged("notificationKey");
            }
        }

        public string replyText
        {
            get { return _replyText; }
            set
            {
                _replyText = value;
                NotifyPropertyChanged("replyText");
            }
        }
    }


    /// <summary>
    /// Holds a single integer Code with change notification.
    /// </summary>
    public class IcdfErrorCodeCRedef : BaseModel
    {
        private int _Code;

        public int Code
        {
            get { return _Code; }
            set
            {
                _Code = value;
                NotifyPropertyChanged("Code");
            }
        }
    }

    /// <summary>
    /// Central notification item bound to the UI. Child part types are referenced by type only, and
    /// every Visibility field except visibilityClose starts as Visibility.Visible, because Visible
    /// is the enum's zero value.
    /// </summary>
    public class IcdfNotificationCRedef : BaseModel
    {
        private string _pkgName;
        private bool _pinned;
        private int _order;
        private bool _onGoing;
        private string _key;
        private HeaderViewCRedef _headerView;
        private ContractedChildCRedef _contractedChild;
        private ExpandedChildCRedef _expandedChild;
        private GroupStateCRedef _groupState;
        private bool _isCustomContent;

        private string _messageReply;

        public string pkgName
        {
            get { return _pkgName; }
            set
            {
                _pkgName = value;
                NotifyPropertyChanged("pkgName");
            }
        }

        public bool pinned
        {
            get { return _pinned; }
            set
            {
                _pinned = value;
                NotifyPropertyChanged("pinned");
            }
        }

        /// <summary>
        /// The raised name is "Order", capitalised like the property, and it must stay identical to
        /// the property name for bindings.
        /// </summary>
        public int Order
        {
            get { return _order; }
            set
            {
                _order = value;
                NotifyPropertyChanged("Order");
            }
        }

        public bool onGoing
        {
            get { return _onGoing; }
            set
            {
                _onGoing = value;
                NotifyPropertyChanged("onGoing");
            }
        }


        /// <summary>
        /// key drives Equals. ObservableCollection Contains, IndexOf and Remove on DataContainer
        /// lists find items by key, so changing key on an item already in a list changes which
        /// entries match it.
        /// </summary>
        public string key
        {
            get { return _key; }
            set
            {
                _key = value;
                NotifyPropertyChanged("key");
            }
        }

        public HeaderViewCRedef headerView
        {
            get { return _headerView; }
            set
            {
                _headerView = value;
                NotifyPropertyChanged("headerView");
            }
        }

        public ContractedChildCRedef contractedChild
        {
            get { return _contractedChild; }
            set
            {
                _contractedChild = value;
                NotifyPropertyChanged("contractedChild");
            }
        }

        public ExpandedChildCRedef expandedChild
        {
            get { return _expandedChild; }
            set
            {
                _expandedChild = value;
                NotifyPropertyChanged("expandedChild");
            }
        }

        public GroupStateCRedef groupState
        {
            get { return _groupState; }
            set
            {
                _groupState = value;
                NotifyPropertyChanged("groupState");
            }
        }

        public bool isCustomContent
        {
            get { return _isCustomContent; }
            set
            {
                _isCustomContent = value;
                NotifyPropertyChanged("isCustomContent");
            }
        }

        public string messageReply
        {
            get
            {
                return _messageReply;
            }
            set
            {
                _messageReply = value;
                NotifyPropertyChanged("messageReply");
            }
        }

        private string _type;

        public string Type
        {
            get { return _type; }
            set { _type = value;
                NotifyPropertyChanged("Type");
            }
        }

        /// <summary>
        /// The explicit false is the same as the default value.
        /// </summary>
        private bool _isExtendVis = false;

        public bool isExtendVis
        {
            get { return _isExtendVis; }
            set { _isExtendVis = value;
                NotifyPropertyChanged("isExtendVis");
            }
        }

        /// <summary>
        /// Extend, isExtendVis and IsExtend are three independent booleans; setting one never
        /// updates the others.
        /// </summary>
        private bool _extend;

        public bool Extend
        {
            get { return _extend; }
            set { _extend = value;
                NotifyPropertyChanged("Extend");

            }
        }


        /// <summary>
        /// Starts Hidden, so the close control stays invisible until code sets it, unlike the other
        /// Visibility fields, which start Visible.
        /// </summary>
        private Visibility _visibilityClose = Visibility.Hidden;

        public Visibility visibilityClose
        {
            get { return _visibilityClose; }

            set { _visibilityClose = value; NotifyPropertyChanged("visibilityClose"); }
        }

        private Visibility _extendIconVisi;

        public Visibility ExtendIconVisi
        {
            get { return _extendIconVisi; }
            set { _extendIconVisi = value;
                NotifyPropertyChanged("ExtendIconVisi");
            }
        }


        /// <summary>
        /// ReplyMessage1 and ReplyMessage2 are Visibility switches despite their names, and they
        /// start Visible.
        /// </summary>
        private Visibility _replyMessage1;

        public Visibility ReplyMessage1
        {
            get { return _replyMessage1; }
            set { _replyMessage1 = value;
                NotifyPropertyChanged("ReplyMessage1");
            }
        }

        private Visibility _replyMessage2;

        public Visibility ReplyMessage2
        {
            get { return _replyMessage2; }
            set { _replyMessage2 = value;
                NotifyPropertyChanged("ReplyMessage2");
            }
        }


        private bool isExtend;

        public bool IsExtend
        {
            get { return isExtend; }
            set { isExtend = value;
                NotifyPropertyChanged("IsExtend");
            }
        }



        /// <summary>
        /// All four images are null until assigned.
        /// </summary>
        private BitmapImage _extendIconImage;
        private BitmapImage _contentImage;
        private BitmapImage _headerImage;
        private BitmapImage _bigImage;

        public BitmapImage ExtendIconImage
        {
            get { return _extendIconImage; }
            set { _extendIconImage = value;
                NotifyPropertyChanged("ExtendIconImage");
            }
        }

        public BitmapImage ContentImage
        {
            get { return _contentImage; }
            set { _contentImage = value;
                NotifyPropertyChanged("ContentImage");
            }
        }

        public BitmapImage HeaderImage
        {
            get { return _headerImage; }
            set { _headerImage = value;
                NotifyPropertyChanged("HeaderImage");
            }
        }

        public BitmapImage BigImage
        {
            get { return _bigImage; }
            set { _bigImage = value;
                NotifyPropertyChanged("BigImage");
            }
        }

        /// <summary>
        /// All nine start as Visibility.Visible (enum value 0), so a new item shows image, default,
        /// time, secondary, text, picture, progress bar and other parts until code hides them.
        /// </summary>
        private Visibility _visibilityImage;
        private Visibility _visibilityImageDefault;
        private Visibility _visibilityDefault;
        private Visibility _visibilityTime;
        private Visibility _visibilitySecondary;
        private Visibility _visibilityText;
        private Visibility _visibilityPicture;
        private Visibility _visibilityProgressBar;
        private Visibility _visibilityAnother;


        public Visibility visibilityImage
        {
            get { return _visibilityImage; }
            set { _visibilityImage = value;
                NotifyPropertyChanged("visibilityImage");
            }
        }

        public Visibility visibilityImageDefault
        {
            get { return _visibilityImageDefault; }
            set { _visibilityImageDefault = value;
                NotifyPropertyChanged("visibilityImageDefault");
            }
        }

        public Visibility visibilityDefault
        {
            get { return _visibilityDefault; }
            set { _visibilityDefault = value;
                NotifyPropertyChanged("visibilityDefault");
            }
        }

        public Visibility visibilityTime
        {
            get { return _visibilityTime; }
            set { _visibilityTime = value;
                NotifyPropertyChanged("visibilityTime");
            }
        }

        public Visibility visibilitySecondary
        {
            get { return _visibilitySecondary; }
            set { _visibilitySecondary = value;
                NotifyPropertyChanged("visibilitySecondary");
            }
        }

        public Visibility visibilityText
        {
            get { return _visibilityText; }
            set { _visibilityText = value;
                NotifyPropertyChanged("visibilityText");
            }
        }

        public Visibility visibilityPicture
        {
            get { return _visibilityPicture; }
            set { _visibilityPicture = value;
                NotifyPropertyChanged("visibilityPicture");
            }
        }

        public Visibility visibilityProgressBar
        {
            get { return _visibilityProgressBar; }
            set { _visibilityProgressBar = value;
                NotifyPropertyChanged("visibilityProgressBar");
            }
        }

        public Visibility visibilityAnother
        {
            get { return _visibilityAnother; }
            set { _visibilityAnother = value;
                NotifyPropertyChanged("visibilityAnother");
            }
        }

        /// <summary>
        /// Two items are equal when their keys match under string ==, which is an ordinal,
        /// case-sensitive comparison. Two items whose keys are both null also count as equal. A
        /// null argument or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj is IcdfNotificationCRedef)
            {
                return key == ((obj) as IcdfNotificationCRedef).key;
            }
            else
                return false;
        }

        /// <summary>
        /// Builds a one-line text dump. The ?. calls turn missing child parts into empty text
        /// instead of throwing, and the labels for the child parts carry no colon, so each value
        /// follows its label directly.
        /// </summary>
        public override string ToString()
        {
            return " pkgName:" + pkgName + " pinned:" + pinned + " onGoing:" + onGoing + " key:" + key + " headerView:" + headerView?.ToString() + " contractedChild" + contractedChild?.ToString()
                     + " expandedChild" + expandedChild?.ToString() + " groupState" + groupState?.ToString() + " isCustomContent:" + isCustomContent;
        }
    }
}
