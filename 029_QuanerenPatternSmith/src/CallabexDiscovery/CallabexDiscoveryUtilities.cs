/*
 * Static helpers that find the table's vision system and its projectors, and take calibrated
 * pictures with it. Lookups first try the device already discovered and saved under the
 * application data path, then the one recorded but not yet discovered. When neither is available,
 * the discovery UI prompts the user. One lock, PictureLock, serializes picture taking and lets
 * other code wait for a capture in progress. Projector startup reads the selected plotter from the
 * container's PlotterManager and runs on a pool task, so the caller returns before the projectors
 * are activated.
 */
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Logging;
using Quaneren.Common.UI.CallabexDiscovery;
using System.Threading.Tasks;
using Quaneren.PatternSmith.Composition;
using Quaneren.Presentation.Core;
using System.Windows;
using Quaneren.PatternSmith.Plotting;
using Quaneren.Vision;
using Unity;

namespace Quaneren.PatternSmith.CallabexDiscovery
{
    /// <summary>
    /// A high-level API for interacting with devices on the Quaneren Visioning System.
    /// </summary>
    public static class CallabexDiscoveryUtilities
    {
        /// <summary>
        /// Held for the whole of CaptureUndistortedImage and shared only with
        /// BlockUntilDoneTakingPicture.
        /// </summary>
        static readonly object PictureLock = new object();

        public static void BlockUntilDoneTakingPicture()
        {
            // Taking and releasing the lock at once returns as soon as no capture holds it.
            // Monitor locks are reentrant, so a call from the thread that is itself capturing does
            // not wait.
            lock (PictureLock) {}
        }

        public static bool HasVisionSystemDevice()
        {
            ICallabexUdpDevice visionSystem;
            // The discovered device is tried first; the second lookup runs only if the first
            // fails, and its out value is the one that remains.
            return CallabexDiscoveryManager.HasDiscoveredDevice(ApplicationContainer.ApplicationDataPath, out visionSystem)
                || CallabexDiscoveryManager.HasUndiscoveredDevice(ApplicationContainer.ApplicationDataPath, out visionSystem);
        }

        public static string GetVisionSystemIpAddressAsStr()
        {
            ICallabexUdpDevice visionSystem;
            if (CallabexDiscoveryManager.HasDiscoveredDevice(ApplicationContainer.ApplicationDataPath, out visionSystem)
                || CallabexDiscoveryManager.HasUndiscoveredDevice(ApplicationContainer.ApplicationDataPath, out visionSystem))
            {
                return visionSystem.IpAddressStr;
            }

            // Reached when neither a discovered nor an undiscovered device is known.
            return string.Empty;
        }

        public static IVisionSystemDevice GetDiscoveredVisionSystem(Window ownerWindow)
        {
            // The as cast gives null when no device is returned or the one returned is not a
            // vision system.
            return CallabexDiscoveryUiUtilities.GetDiscoveredDevice(ownerWindow,
                                                       CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision,
                                                       ApplicationContainer.ApplicationDataPath) as IVisionSystemDevice;
        }

        /// <summary>
        /// Takes a picture of the table with the discovered vision system (asking for one when
        /// none is known) and writes it, corrected by the calibration, to fileName. With
        /// useExistingImage the image already at fileName stands in for the camera. Pictures are
        /// taken one at a time (see BlockUntilDoneTakingPicture).
        /// </summary>
        public static bool CaptureUndistortedImage(Window ownerWindow, string fileName, out IVisionSystemDevice device, bool useExistingImage = false)
        {
            lock (PictureLock)
            {
                // No camera is touched and device stays null; the result only says whether the
                // file is already there.
                if (useExistingImage)
                {
                    device = null;
                    return System.IO.File.Exists(fileName);
                }

                // A prompt appears only when no discovered vision system is available; a cancelled
                // prompt yields null and the capture reports false.
                device = GetDiscoveredVisionSystem(ownerWindow) ?? PromptForVisionSystem(ownerWindow);
                if (device == null)
                    return false;

                return VisionSystemUtility.TryTakeUndistortedPicture(ownerWindow, device, fileName, VisionSystemConstants.CalibrationFolder, null, PictureType.NormalPicture);
            }
        }

        public static IVisionSystemDevice PromptForVisionSystem(Window ownerWindow)
        {
            var visionSystem = CallabexDiscoveryUiUtilities.PromptForDevice(ownerWindow,
                                                            CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision,
                                                            ApplicationContainer.ApplicationDataPath,
                                                            startingDevice: null) as IVisionSystemDevice;

            // Cancelling the prompt returns before any calibration backup or projector work.
            if (null == visionSystem) return null;

            // Backup the new calibration file.
            VisionCalibrationManager.BackupCalibrationFiles(VisionSystemConstants.CalibrationFolder);

            // The projector steps run only when the settings ask for the projector to be on when
            // taking pictures, and only for a device that has a projector which is currently off.
            if (AppSettings.Default.ProjectorSettings.TurnOnProjectorWhenTakingPicture)
            {
                if (visionSystem.HasProjector() && !ProjectorManager.IsPoweredOn(visionSystem.IpAddressStr))
                {
                    // If the projector is not on, we force our user to turn it on when switching to the vision system.
                    var projectorController = CallabexProjectorsUtilities.StartupSavedProjector(ownerWindow,
                                                                                           ApplicationContainer.
                                                                                               ApplicationDataPath, true);
                    // If the active projector is a new projector, we want to swap the devices.
                    if (CallabexDiscoveryInfo.DevicesNeedsSaving(visionSystem, projectorController))
                    {
                        // The projector controller replaces the saved discovered device and
                        // becomes the result; if it is not an IVisionSystemDevice, the cast makes
                        // the method return null.
                        CallabexDiscoveryManager.SetAndSaveDiscoveredDevice(projectorController,
                                                                       ApplicationContainer.ApplicationDataPath);

                        visionSystem = projectorController as IVisionSystemDevice;
                    }
                }
            }

            return visionSystem;
        }

        public static bool HasProjectorDevice()
        {
            // True only when a plotter is selected and it supports a pickup projector.
            var plotter = ApplicationContainer.Default.Resolve<PlotterManager>().Plotter;
            return (plotter != null && plotter.IsPickupProjectorSupported);
        }

        public static void StartupConnectedProjectors()
        {
            // The backup runs on the calling thread, before the background task starts.
            VisionCalibrationManager.BackupCalibrationFiles(VisionSystemConstants.CalibrationFolder);

            // Read here, so the task works with the plotter selected at call time even if the
            // selection changes later.
            var plotter = ApplicationContainer.Default.Resolve<PlotterManager>().Plotter;

            Task.Run
            (
                () => 
                {
                try
                {
                    // The pool thread runs at lower priority while it talks to projectors; the
                    // finally block restores Normal because the thread goes back to the pool
                    // afterwards.
                    System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.BelowNormal;
                        ICallabexUdpDevice visionSystem;
                        // Only the undiscovered vision system is checked here, and only when the
                        // projector-on-picture setting is enabled.
                        if (AppSettings.Default.ProjectorSettings.TurnOnProjectorWhenTakingPicture && CallabexDiscoveryManager.HasUndiscoveredDevice(ApplicationContainer.ApplicationDataPath,
                            out visionSystem) && visionSystem.HasProjector())
                        {
                            ActivateProjectorTask(ApplicationContainer.ApplicationDataPath, visionSystem.IpAddressStr);
                        }

                        if (plotter != null && plotter.IsPickupProjectorEnabled)
                        {
                            // A null data directory is passed for the plotter's pickup projector,
                            // unlike the vision system's projector above.
                            ActivateProjectorTask(null, plotter.MachineInfo.ProjectorIpAddress);
                        }
                    }
                    finally
                    {
                        System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Normal;
                    }
                }
            );
        }

        private static void ActivateProjectorTask(string appDataDir, string newProjectorIp)
        {
            // An empty address is skipped, and so is a projector that is already active, so a
            // second call for an active address does nothing.
            if (!string.IsNullOrEmpty(newProjectorIp) && !ProjectorManager.IsActive(newProjectorIp))
            {
                ProjectorManager.ActivateProjector(ProjectorController.DiscoverProjector(appDataDir, newProjectorIp));
            }
        }
    }
}
