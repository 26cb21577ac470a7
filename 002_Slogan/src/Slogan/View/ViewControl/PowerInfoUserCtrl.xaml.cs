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
                // The bar is filled to the percent, e.g. 85 on the 24 px card gives 20.4 px. The
                // value comes from the phone's message thread, so the bar is set on the UI thread.
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    ForeRe.Width = ActualWidth * System.Math.Max(0, System.Math.Min(100, _powerinfo)) / 100.0;
                }));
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
