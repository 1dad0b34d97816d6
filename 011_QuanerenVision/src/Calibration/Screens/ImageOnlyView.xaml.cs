using System.Windows.Controls;

namespace Quaneren.Vision.Calibration.Screens
{
    /// <summary>
    /// Shows the screen's ImageSource alone (the missing circles and missing markers images).
    /// </summary>
    public partial class ImageOnlyView : UserControl
    {
        public ImageOnlyView()
        {
            InitializeComponent();
        }
    }
}
