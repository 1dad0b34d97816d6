/*
 * Code-behind for the tool's options panel; Tool.View creates it with the tool as DataContext.
 */
using System.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim
{
    public partial class ToolPanelView : UserControl
    {
        public ToolPanelView()
        {
            InitializeComponent();
        }
    }
}
