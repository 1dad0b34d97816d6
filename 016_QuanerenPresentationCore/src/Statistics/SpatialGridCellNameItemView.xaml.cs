/*
 * Code-behind for the view of a spatial grid cell name; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Statistics
{
    /// <summary>
    /// Interaction logic for SpatialGridCellNameItemView.xaml
    /// </summary>
    public partial class SpatialGridCellNameItemView : UserControl
    {
        public SpatialGridCellNameItemView()
        {
            InitializeComponent();
        }
    }
}
