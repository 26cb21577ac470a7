/*
 * Provides a screen whose code-behind does nothing beyond loading its XAML: Loaded calls an empty
 * InitView and Unloaded has no body, so any content comes from the markup.
 */
using log4net;
using Slogan.Dll;
using Slogan.Entity.ConMessage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// UserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class HomeWinCtrl : BaseControl
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public HomeWinCtrl()
        {
            // Loaded and Unloaded are wired here so InitView runs each time the control enters the
            // tree.
            InitializeComponent();
            this.Loaded += UserCtrl_Loaded;
            this.Unloaded += UserCtrl_Unloaded;
        }

        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 控件载入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            InitView();
        }

        public override void InitView()
        {
        }
    }
}
