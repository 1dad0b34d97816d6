/*
 * Code-behind for the Move tool settings view; it does nothing beyond loading its XAML in the
 * constructor.
 */
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Move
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
