/*
 * Code-behind for a WPF user control whose constructor only loads its markup, plus one static
 * object instance, SwitchSharedGroup.
 */
namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Windows.Controls;

    /// <summary> Interaction logic for ConsolidatedAttributePropertiesView.xaml </summary>
    public partial class ConsolidatedAttributePropertiesView : UserControl
    {
        public static readonly object SwitchSharedGroup = new object();

        public ConsolidatedAttributePropertiesView()
        {
            this.InitializeComponent();
        }
    }
}
