/*
 * Code-behind for the Bezier fit tool panel; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier.Fit
{
    public partial class ToolPanelView : UserControl
    {
        public ToolPanelView()
        {
            InitializeComponent();
        }
    }
}
