/*
 * Device discovery step, built on Detection with a vision discovery host, where the user selects
 * one or more cameras to calibrate. Forward stops the search and hands the selected vision devices
 * to the shared CalibrationDataSource. It then uploads the current mat settings to those devices
 * and goes to positioning or to device reordering, depending on how many were chosen.
 */
using Quaneren.Common.UI.CallabexDiscovery;
using Quaneren.Common.UI.CallabexDiscovery.Screens;
using Quaneren.Common.UI;
using Quaneren.Core.CallabexDiscovery;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Common.UI.WizardFramework;
using Quaneren.Core;
using System.Windows.Media;

namespace Quaneren.Vision.Calibration.Screens
{
    public sealed class MultiDeviceSelectionScreen : Detection, ICalibrationScreen
    {
        private readonly CalibrationDataSource _dataSource;

        public MultiDeviceSelectionScreen(CalibrationDataSource dataSource) : base(new VisionCallabexDiscoveryHost(), false)
        {
            _dataSource = dataSource;
        }

        public override bool CanMultiSelect { get { return true; } }

        #region ICalibrationScreen Members

        public bool ShowPromptIcon
        {
            get { return false; }
        }

        public ImageSource PromptIcon
        {
            get { return null; }
        }

        public string Prompt
        {
            get { return Common.UI.Properties.Resources.CalibrationSelectDevices; }
        }

        #endregion

        #region ICamWizardStep Members

        public override string Header
        {
            get { return Common.UI.Properties.Resources.Calibrate; }
        }

        public override bool CanNavigateForward { get { return !CanFinish; } }

        public override bool ClearForwardHistoryOnBack { get { return true; } }

        public override bool CanFinish { get { return false; } }

        public override bool CanCancel { get { return true; } }

        #endregion

        #region Wizard Support

        /// <summary>
        /// At least one selection is needed to continue.
        /// </summary>
        public override bool NavigateForwardEnabled { get { return SelectedDevices.Count >= 1; } }

        public override bool CanNavigateBack { get { return true; } }

        public override bool BackEnabled {
            get { return true; }
            // The setter ignores its value, so Back stays enabled.
            set
            {
            }
        }

        protected override void Back()
        {
            // Back always returns to the mat info screen.
            NavigateToScreenOfType(typeof(MatInfoScreen));
        }

        protected override void Forward()
        {
            CancelSearch();
            // Only selections whose device is an IVisionSystemDevice are kept; OfType drops the
            // others.
            List<IVisionSystemDevice> devices = SelectedDevices.Select(d => d.Device).OfType<IVisionSystemDevice>().ToList();
            _dataSource.SetDevices(devices.Select(d => new CalibratingDevice(d)).ToList());

            // The upload result is not checked, so navigation continues whatever it returns.
            CalibrationUtilities.UpdateVisionSystemSettings(WizardWindow, devices, _dataSource.CalibrationSettings);
            // If only 1 device was selected, maybe the 'multi' device detection screen was need due to the
            // device being a container for more than 1 camera. In that case don't navigate to the
            // device reordering screen
            if (devices.Count == 1)
            {
                NavigateToScreen(new MatPositioningScreen(_dataSource));
            }
            else
            {
                // A count of zero, when no selection is a vision device, also takes this branch.
                NavigateToScreen(new DeviceReorderingScreen(_dataSource));
            }
        }

        #endregion


    }
}
