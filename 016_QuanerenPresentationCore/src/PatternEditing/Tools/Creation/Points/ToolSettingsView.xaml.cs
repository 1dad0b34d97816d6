/*
 * Code-behind for a WPF user control; the constructor only calls InitializeComponent to load the
 * XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Points {
    public partial class ToolSettingsView : UserControl {
        public ToolSettingsView() {
            InitializeComponent();
        }
    }
}
