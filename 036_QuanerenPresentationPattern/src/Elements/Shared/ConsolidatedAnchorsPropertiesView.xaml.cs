/*
 * Code-behind for a WPF user control whose constructor only loads the markup for the anchor
 * properties view.
 */
namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Windows.Controls;

    /// <summary>
    ///     Interaction logic for ConsolidatedAnchorsPropertiesView.xaml
    /// </summary>
    public partial class ConsolidatedAnchorsPropertiesView : UserControl
    {
        public ConsolidatedAnchorsPropertiesView()
        {
            this.InitializeComponent();
        }
    }
}
