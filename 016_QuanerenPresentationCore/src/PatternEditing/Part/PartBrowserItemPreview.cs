/*
 * A user control displaying a preview of a part browser item.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Part
{
    public partial class PartBrowserItemPreview : UserControl
    {
        public PartBrowserItemPreview()
        {
            InitializeComponent();    
        }
    }
}
