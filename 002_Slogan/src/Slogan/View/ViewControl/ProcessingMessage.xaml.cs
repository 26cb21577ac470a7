/*
 * Shows only the layout defined in its XAML; the InitView override is empty.
 */
using Commonlib;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// Interaction logic for ProcessingMessage.xaml
    /// </summary>
    public partial class ProcessingMessage:BaseControl
    {
        public ProcessingMessage()
        {
            InitializeComponent();     
        }
        public override void InitView()
        {
        }
    }
}
