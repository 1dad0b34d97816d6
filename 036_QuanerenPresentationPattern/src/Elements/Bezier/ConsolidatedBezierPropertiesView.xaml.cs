/*
 * The code-behind for the Bezier properties view: the constructor only loads the layout defined in
 * XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
    public partial class ConsolidatedBezierPropertiesView : UserControl
    {
        public ConsolidatedBezierPropertiesView()
        {
            this.InitializeComponent();
        }
    }
}
