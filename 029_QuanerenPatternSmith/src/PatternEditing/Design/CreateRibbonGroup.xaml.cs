/*
 * Ribbon Group code-behind whose constructor only calls InitializeComponent, which builds the
 * content declared in the matching XAML.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace Quaneren.PatternSmith.PatternEditing.Design
{
    /// <summary>
    /// Interaction logic for CreateRibbonGroup.xaml
    /// </summary>
    public partial class CreateRibbonGroup : Group
    {
        public CreateRibbonGroup()
        {
            this.InitializeComponent();
        }
    }
}
