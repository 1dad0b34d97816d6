/*
 * Code-behind for a WPF user control: the constructor only loads the markup, and the class holds
 * one static object instance, SwitchSharedGroup.
 */
namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Windows.Controls;

    /// <summary> Interaction logic for AttributePropertiesView.xaml </summary>
    public partial class AttributePropertiesView : UserControl
    {
        public static readonly object SwitchSharedGroup = new object();

        public AttributePropertiesView()
        {
            this.InitializeComponent();
        }
    }
}
