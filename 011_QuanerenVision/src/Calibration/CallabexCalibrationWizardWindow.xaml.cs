/*
 * Code-behind for the calibration wizard window; its constructor only loads the XAML-defined
 * content.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Vision.Calibration
{
    /// <summary>
    /// Interaction logic for CallabexCalibrationWizardWindow.xaml
    /// </summary>
    public partial class CallabexCalibrationWizardWindow : UniformWindow
    {
        public CallabexCalibrationWizardWindow()
        {
            InitializeComponent();
        }
    }
}
