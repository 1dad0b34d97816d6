/*
 * Code-behind for the measure tool's panel, which only loads its XAML content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Coordinates
{
    public partial class MeasureToolPanelView : UserControl
    {
        public MeasureToolPanelView()
        {
            InitializeComponent();
        }
    }
}
