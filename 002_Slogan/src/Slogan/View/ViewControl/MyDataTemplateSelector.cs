/*
 * Chooses a notification display template from the notification's expandedChild.notificationStyle.
 * Templates are looked up by key in the resources of a new MessageCollection, which is created on
 * every call. Items that are not IcdfNotificationCRedef get null, which leaves WPF's default
 * templating in place.
 */
using Slogan.Model;
using System.Windows;
using System.Windows.Controls;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// 描述：通知类型模板选择器
    /// </summary>
    public class MyDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 此方法必须要重载
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A new MessageCollection is built for every item, so each lookup runs against a fresh
            // instance.
            MessageCollection mc = new MessageCollection(true);
            if (item != null && item is IcdfNotificationCRedef)
            {
                IcdfNotificationCRedef iccr = item as IcdfNotificationCRedef;

                //大图模式
                if (iccr.expandedChild.notificationStyle == NotificationStyleCRedef.BIG_PICTURE_STYLE)
                {
                    return mc.FindResource("DataTempaleMessageBigPicture") as DataTemplate;
                }
                //默认模式
                else if (iccr.expandedChild.notificationStyle == NotificationStyleCRedef.DEFAULT)
                {
                    return mc.FindResource("DataTempaleMessageDefault") as DataTemplate;
                }
                //聊天模式
                else if (iccr.expandedChild.notificationStyle == NotificationStyleCRedef.MESSAGING_STYLE)
                {
                    return mc.FindResource("DataTempaleMessageMessaging") as DataTemplate;
                }
                //长文本模式
                else if (iccr.expandedChild.notificationStyle == NotificationStyleCRedef.BIG_TEXT_STYLE)
                {
                    return mc.FindResource("DataTempaleMessageBigText") as DataTemplate;
                }
                //“收件箱”样式
                else if (iccr.expandedChild.notificationStyle == NotificationStyleCRedef.InboxStyle)
                {
                    return mc.FindResource("DataTempaleMessageInBox") as DataTemplate;
                }
                else
                {
                    return mc.FindResource("DataTempaleMessageDefault") as DataTemplate;
                }
            }
            // Null is returned for null or non-notification items.
            return null;
        }
    }
}
