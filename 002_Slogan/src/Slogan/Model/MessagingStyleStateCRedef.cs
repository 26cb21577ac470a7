/*
 * Bindable state for an expanded messaging-style notification: a conversation title, a person, and
 * two separate message lists of the same IcdfMessageCRedef type, one current and one historic.
 * Each setter stores its value and raises the inherited change notification under a literal name.
 */
using System.Collections.ObjectModel;

namespace Slogan.Model
{
    public class MessagingStyleStateCRedef : BaseModel
    {
        private ObservableCollection<IcdfMessageCRedef> _message;

        public ObservableCollection<IcdfMessageCRedef> message
        {
            get { return _message; }
            set 
            {
                _message = value;
                NotifyPropertyChanged("message");
            }
        }

        private string _conversationTitle;

        public string conversationTitle
        {
            get { return _conversationTitle; }
            set 
            {
                _conversationTitle = value;
                NotifyPropertyChanged("conversationTitle");
            }
        }

        /// <summary>
        /// Kept apart from message. Nothing here moves items between the two lists, and replacing
        /// either list notifies only its own name.
        /// </summary>
        private ObservableCollection<IcdfMessageCRedef> _historicMessages;

        public ObservableCollection<IcdfMessageCRedef> historicMessages
        {
            get { return _historicMessages; }
            set 
            {
                _historicMessages = value;
                NotifyPropertyChanged("historicMessages");
            }
        }

        private IcdfPersonCRedef _person;

        public IcdfPersonCRedef person
        {
            get => _person;
            set
            {
                _person = value;
                NotifyPropertyChanged("person");
            }
        }
    }
}
