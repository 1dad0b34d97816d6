/*
 * Shows the result of calibrating one device and decides what happens next in a wizard that may
 * calibrate several devices in turn. The constructor stores the success flag on the shared data
 * source, and that flag sets the icon, whether Finish is offered, and whether Forward moves on or
 * returns to mat positioning. Forward saves only the current device's calibration and moves to the
 * next device. Finish saves it along with the group layout, restarts devices on a background task
 * when needed, and then closes. Each save and restart runs in a Task behind a modal progress
 * dialog whose cancellation token the work checks.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core;
using System.Net;
using System.Threading;
using Quaneren.Common.UI.Progress;
using Quaneren.Common.UI.Properties;
using Quaneren.Common.UI.WizardFramework;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Plotting.Drivers;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Vision.Calibration.Screens
{
    public sealed class DoneScreen : CalibrationScreenBase
    {
        public DoneScreen(CalibrationDataSource dataSource, bool success, string result)
            : base(dataSource)
        {
            // Kept on the data source rather than the screen, so Forward, Finish, CanFinish and
            // PromptIcon all read the same value.
            DataSource.CurrentDeviceCalibrationSuccessful = success;
            Prompt = result;
        }

        public override bool ShowPromptIcon => true;

        public override object View => null;

        public override string Prompt { get; }

        public override bool NavigateForwardEnabled => true;

        /// <summary>
        /// Back and Cancel are hidden exactly when Finish is available, so after a successful last
        /// device the only way out is Finish.
        /// </summary>
        public override bool CanNavigateBack => !CanFinish;

        /// <summary>
        /// Both conditions must hold. A failed last device, or a successful device that is not
        /// last, leaves Finish off and the user goes Forward instead.
        /// </summary>
        public override bool CanFinish => (DataSource.CurrentDeviceCalibrationSuccessful && DataSource.IsLastDevice);

        public override bool CanCancel => !CanFinish;

        protected override void Back()
        {
            // The current device is not changed here, so mat positioning and calibration run again
            // on the same device.
            NavigateToScreenOfType(typeof(MatPositioningScreen));
        }

        /// <summary>
        /// Decides whether Finish can skip the restart step. With more than one device it returns
        /// false at once. With one device, that device must be a CallabexUdpDevice that reports
        /// support for the command checked here, or the result is false.
        /// </summary>
        private bool AllProjectorsSupportOsCacheFlushing()
        {
            if (DataSource.HasMultipleDevices)
                return false;
            foreach (var device in DataSource.Devices)
            {
                var udpDevice = device.Device as CallabexUdpDevice;
                if (udpDevice == null || !udpDevice.IsCommandSupported(11403295u))
                    return false;
            }
            return true;
        }

        protected override void Finish()
        {
            // Because finish is true, this also writes group layout data. On failure the wizard
            // stays on this screen with an error and no device is restarted.
            int result = SendCalibrationFileToDevice(true);
            if (result != CadShotEngineSuccess)
            {
                UniformMessageBox.ShowError(WizardWindow, Resources.CalibrationErrorUpdatingDeviceInfo);
                return;
            }

            if (!AllProjectorsSupportOsCacheFlushing())
            {
                // The dialog is given a 40000 ms (40 s) span. Its token is checked before each
                // device and is also passed to the reboot wait.
                var progressDialog = ProgressDialog.Create(WizardWindow, Quaneren.Common.UI.Properties.Resources.CalibrationRestartingVisionSystem, TimeSpan.FromMilliseconds(40000), false);
                progressDialog.ProgressDialog.CancellationToken = new CancellationTokenSource();
                var restartDevice = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    foreach (var calDevice in DataSource.Devices)
                    {
                        if (progressDialog.ProgressDialog.CancellationToken.Token.IsCancellationRequested)
                            break;
                        var udpDevice = calDevice.Device as CallabexUdpDevice;
                        // Only devices that lack the command are restarted. udpDevice is replaced
                        // by the instance the restart call returns, and that instance is the one
                        // cached below.
                        if (udpDevice != null && !udpDevice.IsCommandSupported(11403295u))
                            udpDevice = CallabexDiscoveryManager.RestartDeviceAndWaitForReboot(udpDevice, false, progressDialog.ProgressDialog.CancellationToken.Token);
                        // In a group, only the current device's entry is written: the
                        // discovered-device cache in AppDataDir is cleared and then set from a
                        // container built from it. Both steps are skipped if TryCreateContainer
                        // fails.
                        if (DataSource.HasMultipleDevices && calDevice == DataSource.CurrentDevice)
                        {
                            CallabexUdpDeviceContainer container;
                            if (CallabexUdpDeviceContainer.TryCreateContainer(udpDevice, out container))
                            {
                                CallabexDiscoveryManager.ClearDiscoveredDeviceCache(DataSource.AppDataDir);
                                CallabexDiscoveryManager.SetAndSaveDiscoveredDevice(container, DataSource.AppDataDir);
                            }
                        }
                    }
                }, progressDialog.ProgressDialog.CancellationToken.Token);

                progressDialog.ShowDialog(restartDevice);
            }
            base.Finish();
        }

        protected override void Forward()
        {
            // A failed calibration never advances here; it falls through to Back and repeats mat
            // positioning for the same device.
            if (DataSource.CurrentDeviceCalibrationSuccessful)
            {
                // Passing false saves only the device's own calibration; group index data is
                // written only by Finish.
                int result = SendCalibrationFileToDevice(false);
                if (result != CadShotEngineSuccess)
                {
                    UniformMessageBox.ShowError(WizardWindow, Resources.CalibrationErrorUpdatingDeviceInfo);
                    return;
                }

                DataSource.CurrentDeviceCalibrationSuccessful = false;  // reset in case the user uses back to rerun the current device
                DataSource.GoToNextDevice();
                NavigateToScreen(new MatPositioningScreen(DataSource));
            }
            else
            {
                Back();
            }
        }

        public override ImageSource PromptIcon
        {
            get
            {
                // Chooses the 32x32 Info image after success and the Error image otherwise.
                return (ImageSource)(BindImageExtension.Get(DataSource.CurrentDeviceCalibrationSuccessful ? "Info" : "Error", 32, 32, null));
            }
        }

        /// <summary>
        /// Returns CadShotEngineSuccess or CadShotEngineErrorUpdatingInfo. With no devices it
        /// returns success without opening a dialog. The task lambda writes result, and the method
        /// returns whatever result holds once ShowDialog returns.
        /// </summary>
        private int SendCalibrationFileToDevice(bool finish)
        {
            if (!DataSource.HasDevices)
                return CadShotEngineSuccess;

            int result = CadShotEngineSuccess;
            var progressDialog = ProgressDialog.Create(WizardWindow, Resources.SavingCalibrationSettings);
            progressDialog.ProgressDialog.CancellationToken = new CancellationTokenSource();
            var cancelToken = progressDialog.ProgressDialog.CancellationToken.Token;
            var sendCalFiles = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // first save the device specific calibration settings
                if (!DataSource.SaveCalibrationDataToDevice(cancelToken))
                    result = CadShotEngineErrorUpdatingInfo;
                // A cancel after the first save skips the group step, and result keeps whatever
                // the first save produced.
                if (cancelToken.IsCancellationRequested)
                    return;

                if (finish)
                {
                    bool allSent = true;
                    if (DataSource.HasMultipleDevices)
                    {
                        // save group index info
                        var allIPs = DataSource.Devices.Select(p => IPAddress.Parse(p.Device.IpAddressStr)).ToList();
                        foreach (var device in DataSource.Devices)
                        {
                            // &= does not short-circuit, so all three writes run for a device even
                            // after one of them fails; the loop then stops before the next device.
                            // Example: if device 1's index write fails, its address list is still
                            // written, and device 2 gets no writes.
                            allSent &= device.Device.SaveBoolToDevice("is-stacked-vertically", DataSource.DevicesStackedVertically, cancelToken);

                            // device locations
                            allSent &= device.Device.SaveIntToDevice("index", device.Index, cancelToken);
                            allSent &= device.Device.SaveAddressesToDevice("GroupedVisionDevices", allIPs, cancelToken);
                            if (!allSent)
                                break;
                        }
                    }
                    else
                        allSent &= DataSource.CurrentDevice.Device.SaveIntToDevice("index", 0, cancelToken);  // remove group index info

                    if (!allSent)
                        result = CadShotEngineErrorUpdatingInfo;
                }
            }, cancelToken);

            progressDialog.ShowDialog(sendCalFiles);
            return result;
        }
    }
}
