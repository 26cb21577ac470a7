/*
 * Bindable state for an expanded inbox-style notification: a title, a summary, and a list of
 * lines, each wrapped in its own InBoxText object. Because each line is wrapped, a change to one
 * line's text is announced by that item. Adding or removing lines is reported by the
 * ObservableCollection itself, and replacing the whole list notifies "inboxLines".
 */
using System.Collections.ObjectModel;

namespace Slogan.Model
{
    public class InboxStyleStateCRedef : BaseModel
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

        private ObservableCollection<InBoxText> _inboxLines;

        public ObservableCollection<InBoxText> inboxLines
        {
            get { return _inboxLines; }
            set 
            {
                _inboxLines = value;
                NotifyPropertyChanged("inboxLines");
            }
        }

    }

    /// <summary>
    /// One inbox line; its setter notifies "inBoxText", so a bound row refreshes when the text is
    /// replaced.
    /// </summary>
    public class InBoxText : BaseModel
    {
        private string _inBoxText;

        public string inBoxText
        {
            get { return _inBoxText; }
            set 
            {
                _inBoxText = value;
                NotifyPropertyChanged("inBoxText");
            }
        }

    }
}
