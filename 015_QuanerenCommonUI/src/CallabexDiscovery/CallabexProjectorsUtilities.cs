/*
 * Powers Callabex projectors on and off behind progress dialogs. StartupSavedProjector picks a
 * cached device and activates it directly when it is already powered on. Otherwise it passes the
 * device to StartupProjector, which finds and activates the device on a background task. When that
 * fails, StartupProjector either shows the device status or, when an app data folder is given,
 * prompts through CallabexDiscoveryUiUtilities.PromptForDevice. ShutdownProjector first tries by
 * IP address, then through a found controller. The toggle methods route to these.
 * CreateProgressDialog supplies a fallback owner window and a new cancellation source.
 */
using Quaneren.Common.UI.Progress;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Resources = Quaneren.Common.UI.Properties.Resources;

namespace Quaneren.Common.UI.CallabexDiscovery
{
    public static class CallabexProjectorsUtilities
    {
        public static IProjectorController StartupSavedProjector(Window ownerWindow, string appDataDir, bool startUiImmediately, string configFileName = null)
        {
            IProjectorController device = null;
            ICallabexUdpDevice container;
            // A discovered device that is not an IProjectorController becomes null through the
            // cast, which leads to the prompt further down.
            if (CallabexDiscoveryManager.HasDiscoveredDevice(appDataDir, out container, configFileName))
            {
                device = container as IProjectorController;
            }
            else
            {
                ICallabexUdpDevice undiscoveredDevice;
                if (CallabexDiscoveryManager.HasUndiscoveredDevice(appDataDir, out undiscoveredDevice, configFileName))
                {
                    // An undiscovered device skips the powered-on shortcut and goes straight to
                    // the startup path, where it is discovered.
                    return StartupProjector(ownerWindow, undiscoveredDevice as IProjectorController, startUiImmediately, appDataDir, configFileName);
                }
            }

            // A projector that is already on needs no progress dialog. The instance the manager
            // holds for that address is shown the splash image and activated.
            if (device != null && ProjectorManager.IsPoweredOn(device.IpAddressStr))
            {
                device = ProjectorManager.GetProjectorFromIpAddress(device.IpAddressStr);
                device.SetProjectorImageToSplash();
                ProjectorManager.ActivateProjector(device);
                return device;
            }

            if (device == null)
            {
                device = CallabexDiscoveryUiUtilities.PromptForDevice(ownerWindow, CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector, appDataDir, configFileName) as IProjectorController;
                if (device == null)
                {
                    return null;
                }
            }

            return StartupProjector(ownerWindow, device, startUiImmediately, appDataDir, configFileName);
        }

        public static IProjectorController StartupProjector(Window ownerWindow, string projectorIp, bool startUiImmediately, string appDataDir = null, string configFileName = null)
        {
            IProjectorController discoveredProjector = null;

            // Only a projector that is already powered on is looked up. Otherwise null is passed
            // on, which makes the startup task discover it by address.
            if (ProjectorManager.IsPoweredOn(projectorIp))
            {
                discoveredProjector = ProjectorManager.GetProjectorFromIpAddress(projectorIp);
            }

            return StartupProjector(ownerWindow, discoveredProjector, startUiImmediately, appDataDir, configFileName, projectorIp);
        }

        public static IProjectorController StartupProjector(Window ownerWindow, IProjectorController discoveredDevice, bool startUiImmediately, string appDataDir = null, string configFileName = null, string projectorIp = null)
        {
            if (discoveredDevice != null)
            {
                projectorIp = discoveredDevice.IpAddressStr;
            }

            // The caller's device is kept for the error message, because discoveredDevice is
            // overwritten with the outcome below.
            IProjectorController lastDiscoveredDevice = discoveredDevice;

            try
            {
                // Fifteen seconds is both the dialog duration and the starting point for the pause
                // after activation.
                int waitSeconds = 15;

                ProgressWindow progressWindow = CreateProgressDialog(ref ownerWindow, Resources.TurningProjectorOn, waitSeconds);
                var progressDialog = progressWindow.ProgressDialog;
                CancellationToken cancellationToken = progressDialog.CancellationToken.Token;
                var device = lastDiscoveredDevice;
                var progressTask = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        CallabexDiscoveryHelpers.StartCommandGroup();

                        if ((device == null) || (!device.DeviceHasBeenFound))
                        {
                            device = ProjectorController.DiscoverProjector(appDataDir, projectorIp, configFileName, cancellationToken);
                            if ((device == null) || progressDialog.CancellationToken.IsCancellationRequested)
                            {
                                return;
                            }
                        }

                        // When the UI should appear immediately and the projector is not yet on,
                        // the task pauses 13 seconds (15 − 2) after activating. In every other
                        // case it does not pause.
                        if (startUiImmediately && device.QueryPowerState() != ProjectorController.ProjectorStateType.ProjectorOn)
                        {
                            // Subtract some time if the projector wasn't ready to show the GUI, and is thus partially on already.
                            waitSeconds -= 2;
                        }
                        else
                        {
                            waitSeconds = 0;
                        }

                        ProjectorManager.ActivateProjector(device, cancellationToken);

                        if (waitSeconds != 0)
                        {
                            // The pause ends early if the dialog is cancelled.
                            cancellationToken.WaitHandle.WaitOne(TimeSpan.FromSeconds(waitSeconds));
                        }
                    }
                    finally
                    {
                        CallabexDiscoveryHelpers.EndCommandGroup();
                    }
                }, cancellationToken);

                // With startUiImmediately set, the task is always waited on, through the dialog or
                // a blocking Wait. Without it, the task gets one second and then the same choice.
                // A task that finishes within that second skips both.
                if (startUiImmediately || (!progressTask.Wait(TimeSpan.FromSeconds(1))))
                {
                    if ((!progressTask.IsCompleted) && (ownerWindow != null) && ownerWindow.IsInitialized)
                    {
                        progressWindow.ShowDialog(progressTask);
                    }
                    else
                    {
                        progressTask.Wait();
                    }
                }

                // A cancelled start still reaches the failure handling below with a null device. A
                // device that was not found is passed on as the starting point for the wizard.
                if (cancellationToken.IsCancellationRequested)
                {
                    discoveredDevice = null;
                }
                else if ((device != null) && device.DeviceHasBeenFound)
                {
                    return device;
                }
                else
                {
                    discoveredDevice = device;
                }
            }
            catch
            {
            }

            // Without an app data folder, the device status is shown and the result is returned
            // without prompting. After an exception, that result is the caller's original device.
            if (String.IsNullOrEmpty(appDataDir))
            {
                CallabexDiscoveryWizard.ShowDeviceStatus(ownerWindow, projectorIp, CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector);
            }
            else
            {
                // The confirmation appears only when a device was passed in. Choosing Cancel
                // returns null.
                if ((lastDiscoveredDevice != null) && UniformMessageBox.ShowError(ownerWindow, String.Format(Resources.UnableToConnectToCallabexDevice, lastDiscoveredDevice), MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                {
                    return null;
                }

                // The wizard opens on the failed device instead of starting a new discovery.
                discoveredDevice = CallabexDiscoveryUiUtilities.PromptForDevice(ownerWindow, CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector, appDataDir, configFileName, discoveredDevice, startByDiscoveringDevice: false) as IProjectorController;
            }
            return discoveredDevice;
        }

        public static void ShutdownProjector(Window ownerWindow, IProjectorController discoveredProjector, bool startUiImmediately, string projectorIp = null)
        {
            try
            {
                if (discoveredProjector != null)
                {
                    projectorIp = discoveredProjector.IpAddressStr;
                }

                // The dialog is set for two seconds.
                ProgressWindow progressWindow = CreateProgressDialog(ref ownerWindow, Resources.TurningProjectorOff, 2);
                var progressDialog = progressWindow.ProgressDialog;
                var cancellationToken = progressDialog.CancellationToken.Token;
                var progressTask = Task.Factory.StartNew(() =>
                {
                    // Shutting down by address is tried first. Only when it fails is a controller
                    // discovered, without saved settings, and shut down directly.
                    if (ProjectorManager.ShutDownProjector(projectorIp, cancellationToken))
                    {
                        return;
                    }

                    if (discoveredProjector == null)
                    {
                        discoveredProjector = ProjectorController.DiscoverProjector(null, projectorIp, null, cancellationToken);
                    }

                    if (discoveredProjector != null)
                    {
                        ProjectorManager.ShutDownProjector(discoveredProjector, cancellationToken);
                    }
                }, cancellationToken);

                // Unlike startup, there is no blocking wait here. Without an owner window, the
                // method can return while the shutdown task is still running.
                if (startUiImmediately || (!progressTask.Wait(1000)))
                {
                    if ((!progressTask.IsCompleted) && (ownerWindow != null) && ownerWindow.IsInitialized)
                    {
                        progressWindow.ShowDialog(progressTask);
                    }
                }
            }
            catch
            {
            }
        }

        public static void ShutdownProjector(Window ownerWindow, string projectorIp, bool startUiImmediately)
        {
            ShutdownProjector(ownerWindow, null, startUiImmediately, projectorIp);
        }

        public static void ToggleSavedProjectorPower(Window ownerWindow, string appDataDir, bool turnProjectorOn)
        {
            IProjectorController device = null;
            ICallabexUdpDevice container;
            // No config file name is passed, so the default saved device is used. A cached device
            // that is not a projector is ignored.
            if (CallabexDiscoveryManager.HasDiscoveredDevice(appDataDir, out container))
            {
                device = container as IProjectorController;
            }
            else
            {
                ICallabexUdpDevice undiscoveredDevice;
                if (CallabexDiscoveryManager.HasUndiscoveredDevice(appDataDir, out undiscoveredDevice))
                {
                    device = undiscoveredDevice as IProjectorController;
                }
            }

            if (device == null)
            {
                return;
            }

            if (turnProjectorOn)
            {
                // A saved device starts with the UI shown immediately and with the app data
                // folder, so a failure leads to the wizard.
                StartupProjector(ownerWindow, device, true, appDataDir);
            }
            else
            {
                ShutdownProjector(ownerWindow, device, true);
            }
        }

        public static void ToggleProjectorPower(Window ownerWindow, string projectorIp, bool turnProjectorOn)
        {
            // A null or empty address does nothing.
            if (String.IsNullOrEmpty(projectorIp))
            {
                return;
            }

            if (turnProjectorOn)
            {
                StartupProjector(ownerWindow, projectorIp, true);
            }
            else
            {
                ShutdownProjector(ownerWindow, projectorIp, true);
            }
        }

        private static ProgressWindow CreateProgressDialog(ref Window ownerWindow, string progressHeading, int progressSeconds)
        {
            if (ownerWindow == null)
            {
                // When no owner is given, the currently active window is used. The owner stays
                // null when no window is active, and the callers then skip the dialog. The new
                // owner is returned to the caller through ref.
                ownerWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            }

            // The heading resource is a format string. It is filled with the projector controller
            // name from the core resources.
            ProgressWindow progressWindow = ProgressDialog.Create(ownerWindow, String.Format(progressHeading, Core.Properties.Resources.ProjectorControllerName), TimeSpan.FromSeconds(progressSeconds));
            progressWindow.ProgressDialog.CancellationToken = new CancellationTokenSource();
            return progressWindow;
        }

    }
}
