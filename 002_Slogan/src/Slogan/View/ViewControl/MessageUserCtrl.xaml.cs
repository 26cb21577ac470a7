/*
 * Notification template showing a chat message: the constructor loads its four images from the
 * current theme folder, and the close handler broadcasts a ClosePopMessage for whichever receiver
 * owns the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using PelveFen.Entity.Message;
using Commonlib;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// 微信消息窗口模板
    /// </summary>
    public partial class MessageBoxTemplate01 : BaseControl
    {
        public MessageBoxTemplate01()
        {
            InitializeComponent();
            ImageIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + $"{AppConfigDefined.ThemeName}" + "images/xiecheng.png"));
            ImageClose.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + $"{AppConfigDefined.ThemeName}" + "images/NotifyMessageClose.png"));
            ImageExtend.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + $"{AppConfigDefined.ThemeName}" + "images/NotifyMessageDown.png"));
            ImageChatPic.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + $"{AppConfigDefined.ThemeName}" + "images/weixin.png"));
        }
        public override void InitView()
        {
        }

        private void CloseMessage(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ClosePopMessage());
        }
    }

}
