using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Commonlib;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// PowerInfoUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class PowerInfoUserCtrl : BaseControl
    {
        private int _powerinfo = 0;
        /// <summary>
        /// Battery percent as a whole number. ShowPhoneInfoUserCtrl sets it from text such as
        /// "85%", giving 85.
        /// </summary>
        public int Powerinfo 
        { 
            get
            {
                return _powerinfo;
            }
            set
            {
                _powerinfo = value;
                NotifyPropertyChanged("Powerinfo");
            } 
        }

        public PowerInfoUserCtrl()
        {
            InitializeComponent();

        }

        public override void InitView() 
        {
        }
    }
}
