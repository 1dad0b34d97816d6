/*
 * WPF user control whose constructor only loads its XAML-defined markup.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Points {
    public partial class ToolPanelView : UserControl {

        public ToolPanelView() {
            InitializeComponent();
        }
    }
}
