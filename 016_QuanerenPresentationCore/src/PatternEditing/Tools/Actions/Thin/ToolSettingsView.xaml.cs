/*
 * Code-behind for the Thin tool's settings view. It only loads the markup defined in its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Thin
{
    /// <summary>
    /// Interaction logic for ToolSettingsView.xaml
    /// </summary>
    public partial class ToolSettingsView : UserControl
    {
        public ToolSettingsView()
        {
            InitializeComponent();
        }
    }
}
