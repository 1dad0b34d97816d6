/*
 * Code-behind for the WPF view of these settings; its constructor only loads the XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Array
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
