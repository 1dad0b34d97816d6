/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
    public partial class ConsolidatedCirclePropertiesView : UserControl
    {
        public ConsolidatedCirclePropertiesView()
        {
            InitializeComponent();
        }
    }
}
