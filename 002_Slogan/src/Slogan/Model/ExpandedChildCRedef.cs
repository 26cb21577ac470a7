/*
 * Bindable state for the expanded form of a notification: its action list, canned reply strings, a
 * notificationStyle value, and one state object for each expanded layout (big picture, big text,
 * inbox, messaging). Nothing in the class links notificationStyle to the four style objects. Each
 * may be null or filled independently, and the reading code decides which one to use. Each setter
 * stores the value and raises the inherited change notification under the property's name.
 */
using System.Collections.ObjectModel;

namespace Slogan.Model
{
    public class ExpandedChildCRedef : BaseModel
    {
        /// <summary>
        /// Assigning a new collection notifies "actions"; adding or removing items in the existing
        /// one is reported through the collection's own CollectionChanged event instead.
        /// </summary>
        private ObservableCollection<IcdfActionCRedef> _actions;

        public ObservableCollection<IcdfActionCRedef> actions
        {
            get { return _actions; }
            set 
            {
                _actions = value;
                NotifyPropertyChanged("actions");
            }
        }

        /// <summary>
        /// Same split as actions: replacing the list notifies "replyContent", while editing its
        /// items goes through CollectionChanged only.
        /// </summary>
        private ObservableCollection<string> _replyContent;

        public ObservableCollection<string> replyContent
        {
            get { return _replyContent; }
            set 
            {
                _replyContent = value;
                NotifyPropertyChanged("replyContent");
            }
        }


        private NotificationStyleCRedef _notificationStyle;

        public NotificationStyleCRedef notificationStyle
        {
            get { return _notificationStyle; }
            set 
            {
                _notificationStyle = value;
                NotifyPropertyChanged("notificationStyle");
            }
        }

        private BigPictureStyleStateCRedef _bigPictureStyleState;

        public BigPictureStyleStateCRedef bigPictureStyleState
        {
            get { return _bigPictureStyleState; }
            set 
            {
                _bigPictureStyleState = value;
                NotifyPropertyChanged("bigPictureStyleState");
            }
        }

        private BigTextStyleStateCRedef _bigTextStyleState;

        public BigTextStyleStateCRedef bigTextStyleState
        {
            get { return _bigTextStyleState; }
            set 
            {
                _bigTextStyleState = value;
                NotifyPropertyChanged("bigTextStyleState");
            }
        }

        private InboxStyleStateCRedef _inboxStyleState;

        public InboxStyleStateCRedef inboxStyleState
        {
            get { return _inboxStyleState; }
            set 
            {
                _inboxStyleState = value;
                NotifyPropertyChanged("inboxStyleState");
            }
        }

        private MessagingStyleStateCRedef _messagingStyleState;

        public MessagingStyleStateCRedef messagingStyleState
        {
            get { return _messagingStyleState; }
            set 
            {
                _messagingStyleState = value;
                NotifyPropertyChanged("messagingStyleState");
            }
        }
    }
}
