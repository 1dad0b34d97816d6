/*
 * Code-behind for the Move tool's panel; Tool creates it lazily and sets itself as its
 * DataContext.
 */
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Move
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
