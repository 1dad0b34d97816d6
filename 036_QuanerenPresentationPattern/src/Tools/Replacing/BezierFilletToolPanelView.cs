/*
 * Code-behind for the Bezier fillet tool panel; it only loads the panel's XAML layout.
 */
namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
    using System.Windows.Controls;

    public partial class BezierFilletToolPanelView : UserControl
    {
        public BezierFilletToolPanelView()
        {
            InitializeComponent();
        }
    }
}
