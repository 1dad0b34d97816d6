/*
 * Code-behind for the tool's settings view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Offset
{
    public partial class ToolSettingsView : UserControl
    {
        public ToolSettingsView()
        {
            InitializeComponent();
        }
    }
}
