/*
 * Ribbon Group code-behind whose constructor only calls InitializeComponent to build the content
 * defined in its XAML markup.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace Quaneren.PatternSmith.PatternEditing.Design
{
    /// <summary>
    /// Interaction logic for EditRibbonGroup.xaml
    /// </summary>
    public partial class EditRibbonGroup : Group
    {
        public EditRibbonGroup()
        {
            this.InitializeComponent();
        }
    }
}
