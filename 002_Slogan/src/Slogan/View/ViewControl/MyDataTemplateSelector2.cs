/*
 * Gives every non-null chat item the "ChatListTemplate" resource from a new MessageCollection;
 * null items get null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// 描述：聊天消息模板选择器
    /// </summary>
    public class MyDataTemplateSelector2 : DataTemplateSelector
    {
        /// <summary>
        /// 此方法必须要重载
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            MessageCollection mc = new MessageCollection();
            if (item != null)
            {
                return mc.FindResource("ChatListTemplate") as DataTemplate;
            }
            return null;
        }
    }
}
