/*
 * Code-behind for a single resource key item's view; its constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Resources
{
    public partial class ResourceKeyItemView : UserControl
    {
        public ResourceKeyItemView()
        {
            InitializeComponent();
        }
    }
}
