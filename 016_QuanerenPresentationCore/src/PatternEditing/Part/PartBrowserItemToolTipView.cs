/*
 * A user control displaying a part browser item's tooltip content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Part
{
    public partial class PartBrowserItemToolTipView : UserControl
    {
        public PartBrowserItemToolTipView()
        {
            InitializeComponent();    
        }
    }
}
