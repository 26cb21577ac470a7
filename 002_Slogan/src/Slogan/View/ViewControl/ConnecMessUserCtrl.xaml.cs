/*
 * Hosts an empty user control: its Loaded and Unloaded handlers and InitView have no body, and
 * InitView is called once from the constructor after InitializeComponent.
 */
using System.Windows;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Entity.Message;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// ConnecMessUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class ConnecMessUserCtrl : BaseControl
    {
        /// <summary>
        /// 构造器
        /// </summary>
        public ConnecMessUserCtrl()
        {
            InitializeComponent();

            Loaded += UserCtrl_Loaded;
            Unloaded += UserCtrl_Unloaded;

            InitView();
        }

        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
        }


        #region 接口实现 

        public override void InitView()
        {
        }

        #endregion
    }
}
