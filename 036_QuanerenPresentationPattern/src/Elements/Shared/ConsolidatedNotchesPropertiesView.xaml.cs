/*
 * Code-behind for a WPF user control whose constructor only loads the markup for the notch
 * properties view.
 */
namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Windows.Controls;

    /// <summary>
    ///     Interaction logic for ConsolidatedNotchesPropertiesView.xaml
    /// </summary>
    public partial class ConsolidatedNotchesPropertiesView : UserControl
    {
        public ConsolidatedNotchesPropertiesView()
        {
            this.InitializeComponent();
        }
    }
}
