/*
 * Code-behind for the distance guide's tool panel; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.DistanceGuide
{
    public partial class ToolPanelView : UserControl
    {
        public ToolPanelView()
        {
            InitializeComponent();
        }
    }
}
