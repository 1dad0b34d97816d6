using System.Windows.Controls;

namespace Quaneren.Vision.Calibration.Screens
{
    /// <summary>
    /// Shows the mat photo with the commands that retake it lighter, darker or as it is.
    /// </summary>
    public partial class MatPositioningView : UserControl
    {
        public MatPositioningView()
        {
            InitializeComponent();
        }
    }
}
