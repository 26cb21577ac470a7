/*
 * Code-behind for a themed notification card whose message text toggles between a fixed 16-unit
 * height and its full content height when the arrow image is clicked. Clicking the close image
 * does not close the card itself; it broadcasts a CloseMessageTemplate03 through the MVVM Light
 * default messenger for whichever recipient handles it.
 */
using GalaSoft.MvvmLight.Messaging;
using PelveFen.Entity.Message;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Commonlib;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// MessageBoxTemplate03.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxTemplate03 : BaseControl
    {
        /// <summary>
        /// True while the text is expanded; starts false to match the down arrow loaded in the
        /// constructor.
        /// </summary>
        private bool isExtend = false;
        public MessageBoxTemplate03()
        {
            InitializeComponent();
            // The theme name is joined directly to "images/", so it must supply its own folder
            // separator for the pack URI to resolve.
            this.ImageIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/xiecheng.png"));
            this.ImageClose.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/NotifyMessageClose.png"));
            this.ImageExtend.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/NotifyMessageDown.png"));
        }

        private void ExtendMessage(object sender, MouseButtonEventArgs e)
        {
            if (isExtend == false)
            {
                // A NaN height tells WPF to size the text block to its content, so the whole
                // message shows.
                MessageText.Height = double.NaN; //无效的特殊浮点整值
                this.ImageExtend.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/NotifyMessageUp.png"));
                isExtend = true;
            }
            else
            {
                // Collapsing restores the fixed 16-unit height, clipping any text beyond it, and
                // the arrow goes back to pointing down.
                MessageText.Height = 16;
                this.ImageExtend.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/NotifyMessageDown.png"));
                isExtend = false;
            }
        }
        //关闭图片
        private void CloseMessageTemplate03(object sender, MouseButtonEventArgs e)
        {
            // Every registered recipient of this message type is notified; removing the card is
            // left to them.
            Messenger.Default.Send<CloseMessageTemplate03>(new CloseMessageTemplate03());
        }
        public override void InitView()
        {
        }
    }
}
