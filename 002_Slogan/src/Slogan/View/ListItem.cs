/*
 * Pairs display text with an arbitrary value for list entries.
 */
namespace Slogan.View
{
    public class ListItem
    {
        public string Text { get; set; }
        public object Value { get; set; }
        public ListItem()
        {
        }
    }
}
