/*
 * Code-behind for the perimeter start selection panel view; its constructor only loads the
 * XAML-defined layout.
 */
namespace Quaneren.Presentation.Pattern.Tools.Optimizing {
    /// <summary>
    /// Interaction logic for PerimeterStartSelectionToolPanelView.xaml
    /// </summary>
    public partial class PerimeterStartSelectionToolPanelView {
        public PerimeterStartSelectionToolPanelView() {
            InitializeComponent();
        }
    }
}
