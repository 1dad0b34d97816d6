namespace Quaneren.Presentation.Pattern.Tools.Guides {
    /// <summary>
    /// Interaction logic for NormalGuideToolPanelView.xaml
    /// </summary>
    public partial class NormalGuideToolPanelView {
        /// <summary>
        /// Builds the empty panel declared in XAML.
        /// </summary>
        public NormalGuideToolPanelView() {
            InitializeComponent();
        }
    }
}
