/*
 * Code-behind for the consolidated Duplicate settings view; the constructor only loads its XAML
 * layout.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate
{
    public partial class ConsolidatedSettingsView : UserControl
    {
        public ConsolidatedSettingsView()
        {
            InitializeComponent();
        }
    }
}
