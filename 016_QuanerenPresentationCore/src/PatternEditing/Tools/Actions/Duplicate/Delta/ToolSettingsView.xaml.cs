/*
 * Code-behind for the offset tool's settings view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Delta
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
