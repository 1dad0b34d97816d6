/*
 * Code-behind for the spline tool's panel view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public partial class SplineCreationToolPanelView : UserControl
    {
        public SplineCreationToolPanelView()
        {
            InitializeComponent();
        }
    }
}
