/*
 * Loads the XAML layout for the rotate tool's settings view.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Rotate
{
    public partial class ToolSettingsView : UserControl
    {
        public ToolSettingsView() => InitializeComponent();
    }
}
