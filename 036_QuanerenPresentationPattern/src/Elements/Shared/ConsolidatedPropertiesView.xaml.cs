namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Windows.Controls;

    /// <summary>
    ///     Interaction logic for ConsolidatedPropertiesView.xaml
    /// </summary>
    public partial class ConsolidatedPropertiesView : UserControl
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ConsolidatedPropertiesView" /> class.
        /// </summary>
        public ConsolidatedPropertiesView()
        {
            // Loads the XAML-defined visual tree and its bindings; it must run before any named
            // element of this view is touched.
            InitializeComponent();
        }
    }
}
