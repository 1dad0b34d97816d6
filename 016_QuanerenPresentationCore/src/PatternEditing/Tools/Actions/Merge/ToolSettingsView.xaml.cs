/*
 * Code-behind for the merge tool's settings view; the constructor only loads the XAML markup and
 * holds no other logic.
 */
using System.Windows.Controls;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Merge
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
