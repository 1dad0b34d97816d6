/*
 * A user control displaying a single item in the part browser.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Part
{
    public partial class PartBrowserItemView : UserControl
    {
        public PartBrowserItemView()
        {
            InitializeComponent();    
        }
    }
}
