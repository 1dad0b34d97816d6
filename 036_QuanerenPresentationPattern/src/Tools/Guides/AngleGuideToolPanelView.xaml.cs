namespace Quaneren.Presentation.Pattern.Tools.Guides {
    /// <summary>
    /// Interaction logic for AngleGuideToolPanelView.xaml
    /// </summary>
    public partial class AngleGuideToolPanelView {
        /// <summary>
        /// Builds the empty panel declared in XAML.
        /// </summary>
        public AngleGuideToolPanelView() {
            InitializeComponent();
        }
    }
}
