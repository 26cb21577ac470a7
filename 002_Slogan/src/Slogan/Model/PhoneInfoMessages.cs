/*
 * Phone-call data for binding. PhoneCallMessage holds a number, a contact and two more strings
 * named Remake and Adress, and each setter raises the inherited change notification under that
 * literal spelling. PhoneInfoMessages wraps one PhoneCallMessage in a plain property that raises
 * no notification, so replacing Phoneinfo is not reported to bindings.
 */
using Slogan.Model;

namespace Slogan.Model
{
    public class PhoneInfoMessages
    {
        private PhoneCallMessage phoneinfo;

        public PhoneCallMessage Phoneinfo
        {
            get => phoneinfo;
            set => phoneinfo = value;
        }
    }

    public class PhoneCallMessage : BaseModel
    {
        private string _number;
        public string Number
        {
            get
            {
                return _number;
            }

            set
            {
                _number = value;
                this.NotifyPropertyChanged("Number");
            }
        }

        private string _remake;

        public string Remake
        {
            get
            {
                return _remake;
            }

            set
            {
                _remake = value;
                this.NotifyPropertyChanged("Remake");
            }
        }

        /// <summary>
        /// Binding paths and the notification both use the spelling "Adress", so a rename has to
        /// change both together.
        /// </summary>
        private string _adress;

        public string Adress
        {
            get
            {
                return _adress;
            }

            set
            {
                _adress = value;
                this.NotifyPropertyChanged("Adress");
            }
        }

        private string _contact;

        public string Contact
        {
            get
            {
                return _contact;
            }

            set
            {
                _contact = value;
                this.NotifyPropertyChanged("Contact");
            }
        }
    }
}
