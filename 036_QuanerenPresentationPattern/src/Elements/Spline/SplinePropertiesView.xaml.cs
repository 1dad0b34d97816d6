/*
 * Code-behind for the spline properties view; its constructor just loads the XAML content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    /// <summary>
    /// Interaction logic for SplinePropertiesView.xaml.
    /// </summary>
    public partial class SplinePropertiesView : UserControl
    {
        public SplinePropertiesView()
        {
            InitializeComponent();
        }
    }
}
