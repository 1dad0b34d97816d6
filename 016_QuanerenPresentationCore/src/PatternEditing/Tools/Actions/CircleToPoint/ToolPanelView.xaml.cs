/*
 * Loads the XAML panel that the circle-to-point tool binds to itself as its data context.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.CircleToPoint
{
    public partial class ToolPanelView : UserControl
    {
        public ToolPanelView() => InitializeComponent();
    }
}
