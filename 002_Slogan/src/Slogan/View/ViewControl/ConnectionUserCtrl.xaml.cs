/*
 * User control whose Loaded event calls InitView, the BaseControl hook for setting up a view; here
 * that override and the Unloaded handler are empty, so loading it does no extra work.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// HomeWinCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectionUserCtrl : BaseControl
    {
        public ConnectionUserCtrl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserCtrl_Loaded);
            this.Unloaded += UserCtrl_Unloaded;
        }

        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            InitView();
        }

        public override void InitView()
        {

        }
    }
}
