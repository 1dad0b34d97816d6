/*
 * Runs the Callabex calibration wizard as a modal dialog. ShowDialog builds the window, creates
 * the wizard with the mat information screen as its first screen, and makes the wizard the
 * window's data context. It then marks the data source as in a modal dialog and blocks until the
 * window closes. The result is true only if the dialog returned true and the data source reports
 * that the current device calibrated successfully.
 */
using Quaneren.Common.UI;
using Quaneren.Common.UI.Properties;
using Quaneren.Common.UI.WizardFramework;
using Quaneren.Common.UI.WizardFramework.Navigation;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Vision.Calibration.Screens;

namespace Quaneren.Vision.Calibration
{
    public class CallabexCalibrationWizard : ScreenHost
    {
        private object _view;
        
        protected CallabexCalibrationWizard(IVisionSystemDevice visionSystem, CalibrationDataSource dataSource, System.Windows.Window wizardWindow) : 
            base(wizardWindow)
        {
            var informationScreen = new MatInfoScreen(visionSystem, dataSource);

            SetCurrentScreen(informationScreen, false, true);
        }

        public string WindowTitle => Resources.CalibrationWindowTitle;

        /// <summary>
        /// Created on first read and cached in _view, so every read returns the same navigation
        /// control bound to this wizard.
        /// </summary>
        public override object NavigationView => _view ?? (_view = new NavigationControls { DataContext = this });

        public static bool ShowDialog(IVisionSystemDevice visionSystem, CalibrationDataSource dataSource, System.Windows.Window ownerWindow)
        {
            var wizardWindow = new CallabexCalibrationWizardWindow
            {
                Owner = ownerWindow,
                WindowStartupLocation = ownerWindow != null
                    ? System.Windows.WindowStartupLocation.CenterOwner
                    : System.Windows.WindowStartupLocation.CenterScreen
            };

            var wizard = new CallabexCalibrationWizard(visionSystem, dataSource, wizardWindow);
            wizardWindow.DataContext = wizard;

            dataSource.InModalDialog = true;

            // A null dialog result is treated as false.
            bool showDialog = wizardWindow.ShowDialog() ?? false;
            
            return showDialog && dataSource.CurrentDeviceCalibrationSuccessful;
        }
    }
}
