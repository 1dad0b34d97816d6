/*
 * Code-behind for the array duplicate tool's panel, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Array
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
