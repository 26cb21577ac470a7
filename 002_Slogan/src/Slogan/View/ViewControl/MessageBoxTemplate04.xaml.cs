/*
 * Code-behind for a themed notification card that switches between a summary element and a detail
 * element when its arrow image is clicked. The constructor loads four images from theme-prefixed
 * pack URIs. The toggle state lives in a public field, so other code can read which view is
 * showing.
 */
using Commonlib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// MessageBoxTemplate04.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxTemplate04 : BaseControl
    {
        /// <summary>
        /// True while DetailContent is shown; starts false. Setting it from outside changes neither
        /// the visibilities nor the arrow, so it only decides what the next click does.
        /// </summary>
        public bool IsExtend;
        public MessageBoxTemplate04()
        {
            InitializeComponent();
            // AppConfigDefined.ThemeName is concatenated straight before "images/", so the theme
            // value carries its own separator.
            this.ImageIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/downLoad.png"));
            this.ImageClose.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/NotifyMessageClose.png"));
            this.ImageExtend.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/NotifyMessageDown.png"));
            this.ImageChatPic.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/gongshang.png"));
        }

        public override void InitView()
        {
        }
        private void CloseMessage(object sender, MouseButtonEventArgs e)
        {

        }
        private void ExtendMessage(object sender, MouseButtonEventArgs e)
        {
            // Expanding shows the up arrow, collapses the summary (TextVisibility) and shows
            // DetailContent; collapsing reverses all three. Collapsed rather than Hidden means the
            // unseen element takes no layout space.
            if (IsExtend == false)
            {
                this.ImageExtend.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/NotifyMessageUp.png"));
                TextVisibility.Visibility = System.Windows.Visibility.Collapsed;
                DetailContent.Visibility = System.Windows.Visibility.Visible;
                IsExtend = true;
            }
            else
            {
                this.ImageExtend.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/NotifyMessageDown.png"));
                TextVisibility.Visibility = System.Windows.Visibility.Visible;
                DetailContent.Visibility = System.Windows.Visibility.Collapsed;
                IsExtend = false;
            }
        }
    }
}
