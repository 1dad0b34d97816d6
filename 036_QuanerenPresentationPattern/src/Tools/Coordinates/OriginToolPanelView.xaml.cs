/*
 * Code-behind for the origin tool's panel, which only loads its XAML content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Coordinates
{
    public partial class OriginToolPanelView : UserControl
    {
        public OriginToolPanelView()
        {
            InitializeComponent();
        }
    }
}
