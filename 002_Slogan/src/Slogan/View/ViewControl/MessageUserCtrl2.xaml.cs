/*
 * Second notification template: the constructor loads its icon, close, expand and content images
 * from the current theme folder, the close handler broadcasts CloseMessageTemplate02, and a mouse
 * handler toggles the message text between a fixed 16-unit height and its full size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using PelveFen.Entity.Message;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// 拼多多消息模板
    /// </summary>
    public partial class MessageBoxTemplate02 : BaseControl
    {
        /// <summary>
        /// Starts false, so the first click on the expand control expands the text.
        /// </summary>
        private bool IsExtend = false;
        public MessageBoxTemplate02()
        {
            InitializeComponent();
            ImageIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + $"{AppConfigDefined.ThemeName}" + "images/pinduoduo.png"));
            ImageClose.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + $"{AppConfigDefined.ThemeName}" + "images/NotifyMessageClose.png"));
            ImageExtend.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + $"{AppConfigDefined.ThemeName}" + "images/NotifyMessageDown.png"));
            ImageContext.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + $"{AppConfigDefined.ThemeName}" + "images/oppopic.png"));
        }
        public override void InitView()
        {
        }

        private void CloseMessageTemplate02(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new CloseMessageTemplate02());  
        }

        private void ExtendMessage(object sender, MouseButtonEventArgs e)
        {
            if (!IsExtend)
            {
                // NaN lets WPF size the text to its content, so the whole message shows; the arrow
                // switches to the up image to offer collapsing.
                MessageText.Height = double.NaN;
                ImageExtend.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + $"{AppConfigDefined.ThemeName}" + "images/NotifyMessageUp.png"));
                IsExtend = true;

            }
            else
            {
                // Back to a fixed 16-unit height, with the down arrow shown again.
                MessageText.Height = 16;
                ImageExtend.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + $"{AppConfigDefined.ThemeName}" + "images/NotifyMessageDown.png"));
                IsExtend = false;
            }
        }
    }
}
