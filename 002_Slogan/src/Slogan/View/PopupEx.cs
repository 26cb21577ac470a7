using System.Windows.Controls.Primitives;

namespace Slogan.View
{
    /// <summary>
    /// The popup over the cast picture that shows the text being typed for the phone.
    /// </summary>
    public class PopupEx : Popup
    {
    }
}
