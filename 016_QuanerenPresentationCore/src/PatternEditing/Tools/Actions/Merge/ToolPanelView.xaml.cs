/*
 * Code-behind for the merge tool's panel, which Tool creates lazily with itself as DataContext.
 */
using System.Windows.Controls;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Merge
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
