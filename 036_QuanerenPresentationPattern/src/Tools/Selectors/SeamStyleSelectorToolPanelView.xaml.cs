/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Selectors
{
    public partial class SeamStyleSelectorToolPanelView : UserControl
    {
        public SeamStyleSelectorToolPanelView()
        {
            InitializeComponent();
        }
    }
}
