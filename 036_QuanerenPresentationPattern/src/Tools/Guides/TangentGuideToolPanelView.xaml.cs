namespace Quaneren.Presentation.Pattern.Tools.Guides {
    /// <summary>
    /// Interaction logic for TangentGuideToolPanelView.xaml
    /// </summary>
    public partial class TangentGuideToolPanelView {
        /// <summary>
        /// Builds the empty panel declared in XAML.
        /// </summary>
        public TangentGuideToolPanelView() {
            InitializeComponent();
        }
    }
}
