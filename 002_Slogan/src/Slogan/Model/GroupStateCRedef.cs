/*
 * Bindable grouping data for a notification: a group name, two boolean flags and groupLines, typed
 * as IcdfHybridNotificationCRedef. Setters store the value and raise the inherited change
 * notification under the property's name.
 */
namespace Slogan.Model
{
    public class GroupStateCRedef : BaseModel
    {
        private string _groupName;

        public string groupName
        {
            get { return _groupName; }
            set 
            {
                _groupName = value;
                NotifyPropertyChanged("groupName");
            }
        }

        /// <summary>
        /// Set separately from childrenInGroup; this class does not keep the two flags consistent
        /// with each other.
        /// </summary>
        private bool _groupSummary;

        public bool groupSummary
        {
            get { return _groupSummary; }
            set 
            {
                _groupSummary = value;
                NotifyPropertyChanged("groupSummary");
            }
        }


        private bool _childrenInGroup;

        public bool childrenInGroup
        {
            get { return _childrenInGroup; }
            set 
            {
                _childrenInGroup = value;
                NotifyPropertyChanged("childrenInGroup");
            }
        }

        /// <summary>
        /// Replacing this object notifies "groupLines"; changes inside the held object are not
        /// reported by this class.
        /// </summary>
        private IcdfHybridNotificationCRedef _groupLines;

        public IcdfHybridNotificationCRedef groupLines
        {
            get { return _groupLines; }
            set 
            {
                _groupLines = value;
                NotifyPropertyChanged("groupLines");
            }
        }

    }
}
