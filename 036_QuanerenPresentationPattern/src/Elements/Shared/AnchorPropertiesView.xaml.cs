namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AnchorPropertiesView.xaml
    /// </summary>
    public partial class AnchorPropertiesView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnchorPropertiesView"/> class.
        /// </summary>
        public AnchorPropertiesView() {
            // Builds the empty panel declared in the markup; all field and property content comes
            // from the data context.
            this.InitializeComponent();
        }
    }
}
