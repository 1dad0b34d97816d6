/*
 * Code-behind for the Measure tool's panel, which only loads its XAML. The Tool supplies it as
 * View with itself as DataContext.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Measure
{
    /// <summary>
    /// Interaction logic for ToolPanelView.xaml
    /// </summary>
    public partial class ToolPanelView : UserControl
    {
        public ToolPanelView()
        {
            InitializeComponent();
        }
    }
}
