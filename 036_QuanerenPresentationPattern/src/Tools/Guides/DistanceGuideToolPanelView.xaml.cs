namespace Quaneren.Presentation.Pattern.Tools.Guides {
    /// <summary>
    /// Interaction logic for DistanceGuideToolPanelView.xaml
    /// </summary>
    public partial class DistanceGuideToolPanelView {
        /// <summary>
        /// Builds the empty panel declared in XAML.
        /// </summary>
        public DistanceGuideToolPanelView() {
            InitializeComponent();
        }
    }
}
