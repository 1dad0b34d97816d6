/*
 * Code-behind for the view that CalibratingScreen shows; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Vision.Calibration.Screens
{
    public partial class CalibratingView : UserControl
    {
        public CalibratingView()
        {
            InitializeComponent();
        }
    }
}
