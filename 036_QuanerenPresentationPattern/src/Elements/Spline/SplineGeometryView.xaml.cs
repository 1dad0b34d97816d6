/*
 * Code-behind for the spline geometry view; the constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    /// <summary>
    /// Interaction logic for SplineGeometryView.xaml.
    /// </summary>
    public partial class SplineGeometryView : UserControl
    {
        public SplineGeometryView()
        {
            InitializeComponent();
        }
    }
}
