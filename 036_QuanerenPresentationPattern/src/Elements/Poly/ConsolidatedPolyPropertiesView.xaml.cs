/*
 * Code-behind for a WPF user control; its constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Poly
{
    public partial class ConsolidatedPolyPropertiesView : UserControl
    {
        public ConsolidatedPolyPropertiesView()
        {
            InitializeComponent();
        }
    }
}
