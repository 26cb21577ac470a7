/*
 * Bindable state for an expanded big-text notification layout: a title, a summary line and the
 * long body text in bitText. Each setter stores the value and calls the inherited
 * NotifyPropertyChanged with its own name, even when the value is unchanged.
 */
namespace Slogan.Model
{
    public class BigTextStyleStateCRedef : BaseModel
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

        private string _bitText;

        public string bitText
        {
            get { return _bitText; }
            set 
            {
                _bitText = value;
                NotifyPropertyChanged("bitText");
            }
        }

    }
}
