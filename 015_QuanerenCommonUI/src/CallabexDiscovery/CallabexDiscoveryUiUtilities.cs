/*
 * Resolves a Callabex device for a caller and uses dialogs when it must. GetDiscoveredDevice first
 * looks in the cached sources in a fixed order: discovered, then undiscovered, then saved. It
 * drops a device whose type flags do not match and prompts when nothing is left. It then repeats a
 * health check followed by a prompt until a device is healthy or the user cancels. PromptForDevice
 * runs the discovery wizard and either saves the chosen device or clears the cache.
 * CheckDevicesHealth finds the device and queries its health on a background task. A progress
 * dialog appears only when the task runs longer than 1.5 seconds.
 */
using Quaneren.Common.UI.Progress;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Resources = Quaneren.Common.UI.Properties.Resources;

namespace Quaneren.Common.UI.CallabexDiscovery
{
    public static class CallabexDiscoveryUiUtilities
    {
        /// <summary>
        /// Get discovered device
        /// </summary>
        /// <param name="ownerWindow">Parent window</param>
        /// <param name="discoveryDeviceType">Type</param>
        /// <param name="configFileName">App file name</param>
        public static ICallabexUdpDevice GetDiscoveredDevice(Window ownerWindow, CallabexDiscoveryConstants.DiscoveryDeviceType discoveryDeviceType,
                                                        string appDataDir, string configFileName = null, bool isPartOfAnotherWizard = false)
        {
            ICallabexUdpDevice device = null;

            ICallabexUdpDevice container;
            // A discovered device is used as is, even when it is a container. Undiscovered and
            // saved containers are replaced by their LeadDevice.
            if (CallabexDiscoveryManager.HasDiscoveredDevice(appDataDir, out container, configFileName))
            {
                device = container;
            }
            else
            {
                ICallabexUdpDevice undiscoveredDevice;
                if (CallabexDiscoveryManager.HasUndiscoveredDevice(appDataDir, out undiscoveredDevice, configFileName))
                {
                    device = undiscoveredDevice;
                    if (device is CallabexUdpDeviceContainer)
                    {
                        device = ((CallabexUdpDeviceContainer)device).LeadDevice;
                    }
                }
                else
                {
                    device = CallabexDiscoveryManager.LoadSavedDevice(appDataDir, configFileName);
                    if (device is CallabexUdpDeviceContainer)
                    {
                        device = ((CallabexUdpDeviceContainer)device).LeadDevice;
                    }
                }
            }

            // SearchType is compared as flags, so a device is kept when it shares at least one
            // flag with the requested type.
            if (device != null && (device.SearchType & discoveryDeviceType) == 0)
            {
                device = null;
            }

            if (device == null)
            {
                device = PromptForDevice(ownerWindow, discoveryDeviceType, appDataDir, configFileName, null, true, isPartOfAnotherWizard);
                if (device == null)
                {
                    return null;
                }
            }

            // In each pass, a status of 0 returns the device. uint.MaxValue means unreachable, and
            // the wizard then starts by discovering. Any other value means unhealthy, and the
            // wizard starts from the current device without discovering. Cancelling either message
            // box returns null.
            do
            {
                // The device is kept here because CheckDevicesHealth can replace it through ref,
                // for example with a container. The error message names the device as it was
                // before the check.
                ICallabexUdpDevice lastStartingDevice = device;

                uint healthStatus;
                // The check returns false only when the user cancelled its progress dialog. That
                // ends the whole lookup with null.
                if (!CheckDevicesHealth(ownerWindow, ref device, out healthStatus, appDataDir, configFileName))
                {
                    return null;
                }

                if (healthStatus == 0)
                {
                    return device;
                }

                bool startByDiscoveringDevice;
                if (healthStatus == uint.MaxValue)
                {
                    if (UniformMessageBox.ShowError(ownerWindow, String.Format(Resources.UnableToConnectToCallabexDevice, lastStartingDevice), MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    {
                        return null;
                    }
                    startByDiscoveringDevice = true;
                }
                else
                {
                    if (UniformMessageBox.ShowError(ownerWindow, String.Format(Resources.CallabexDeviceIsUnhealthy, lastStartingDevice), MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    {
                        return null;
                    }
                    startByDiscoveringDevice = false;
                }

                device = PromptForDevice(ownerWindow, discoveryDeviceType, appDataDir, configFileName, device, startByDiscoveringDevice, isPartOfAnotherWizard);
            }
            while (device != null);

            // This line is reached only when the wizard returned no device.
            return null;
        }

        public static ICallabexUdpDevice PromptForDevice(Window ownerWindow, CallabexDiscoveryConstants.DiscoveryDeviceType discoveryDeviceType,
                                                    string appDataDir, string configFileName = null,
                                                    ICallabexUdpDevice startingDevice = null, bool startByDiscoveringDevice = true, bool isPartOfAnotherWizard = false)
        {
            ICallabexUdpDevice device;
            // When the wizard reports true, a null device clears the cached discovery and a
            // non-null device is saved. When it reports false, the out value is returned without
            // touching the cache.
            if (CallabexDiscoveryWizard.PromptForDevice(out device, ownerWindow, discoveryDeviceType, startByDiscoveringDevice, startingDevice, isPartOfAnotherWizard))
            {
                if (device == null)
                {
                    CallabexDiscoveryManager.ClearDiscoveredDeviceCache(appDataDir, configFileName);
                }
                else
                {
                    CallabexDiscoveryManager.SetAndSaveDiscoveredDevice(device, appDataDir, configFileName);
                }
            }
            return device;
        }

        private static bool CheckDevicesHealth(Window ownerWindow, ref ICallabexUdpDevice startingDevice, out uint returnedHealthStatus, string appDataDir, string configFileName = null)
        {
            // The default status of uint.MaxValue, meaning unreachable, is kept when the task has
            // not finished or an exception is thrown.
            returnedHealthStatus = uint.MaxValue;

            try
            {
                // The progress dialog is set for 8.5 seconds.
                ProgressWindow progressWindow = ProgressDialog.Create(ownerWindow, String.Format(Resources.ConnectingTo, startingDevice), TimeSpan.FromMilliseconds(8500));
                var progressDialog = progressWindow.ProgressDialog;
                progressDialog.CancellationToken = new CancellationTokenSource();
                CancellationToken cancelToken = progressDialog.CancellationToken.Token;
                // The lambda works on this local copy, because a ref parameter cannot be captured.
                // The copy is written back through ref after the task.
                var device = startingDevice;
                var progressTask = Task<uint>.Factory.StartNew(() =>
                {
                    try
                    {
                        CallabexDiscoveryHelpers.StartCommandGroup();

                        // A device that has not been found yet is searched for, wrapped in a
                        // container when one can be built, and written to the discovered-device
                        // cache before any health query.
                        if (!device.DeviceHasBeenFound)
                        {
                            var foundDevice = device as CallabexUdpDevice;
                            foundDevice = CallabexDiscoveryHelpers.FindCallabexDevice<CallabexUdpDevice>(foundDevice, cancelToken);
                            if (foundDevice == null || cancelToken.IsCancellationRequested)
                            {
                                return uint.MaxValue;
                            }

                            CallabexUdpDeviceContainer deviceContainer;
                            bool containerReturned = CallabexUdpDeviceContainer.TryCreateContainer(foundDevice, out deviceContainer, cancelToken);
                            if (cancelToken.IsCancellationRequested)
                            {
                                return uint.MaxValue;
                            }

                            if (containerReturned)
                            {
                                device = deviceContainer;
                            }
                            else
                            {
                                device = foundDevice;
                            }

                            CallabexDiscoveryManager.SetDiscoveredDeviceCache(device, appDataDir, configFileName);

                            // A container counts as unreachable while any of its member devices is
                            // still missing.
                            if (containerReturned && !deviceContainer.AllDevicesHaveBeenFound)
                            {
                                return uint.MaxValue;
                            }
                        }

                        // A device whose flags contain nothing except CallabexProjector is
                        // reported healthy without a query.
                        if ((device.SearchType & ~CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector) == 0)
                        {
                            // No need to query health status if this device by itself does not have any health status issues.
                            return 0;
                        }

                        // A cached status of 0 is trusted. Any other cached value is queried
                        // again.
                        uint healthStatus = device.CachedHealthStatus;
                        if (healthStatus != 0)
                        {
                            healthStatus = device.QueryDeviceHealthStatus(cancelToken);
                        }

                        if ((healthStatus == 0) || (healthStatus == uint.MaxValue))
                        {
                            return healthStatus;
                        }

                        if (cancelToken.IsCancellationRequested)
                        {
                            return uint.MaxValue;
                        }

                        // The mask clears the bits set in 0xE0 and keeps the rest. For example,
                        // 0xE5 becomes 0x05, and 0xE0 alone becomes 0, which the caller treats as
                        // healthy.
                        const uint deviceIssuesMask = ~0xE0u;

                        healthStatus &= deviceIssuesMask;

                        return healthStatus;
                    }
                    finally
                    {
                        // The finally block closes the command group opened above on every return
                        // path and on exceptions.
                        CallabexDiscoveryHelpers.EndCommandGroup();
                    }
                }, cancelToken);

                // The task gets 1.5 seconds first. The dialog is shown only if the task is still
                // running and an initialized owner window exists. Otherwise there is no further
                // wait, and an unfinished task leaves the status at uint.MaxValue.
                if ((!progressTask.Wait(1500)) && (!progressTask.IsCompleted) && (ownerWindow != null) && ownerWindow.IsInitialized)
                {
                    progressWindow.ShowDialog(progressTask);
                }

                if (progressDialog.CancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                if (progressTask.IsCompleted)
                {
                    // Result is read only once the task has completed, so this never blocks.
                    returnedHealthStatus = progressTask.Result;
                }

                startingDevice = device;
            }
            catch
            {
                // A faulted task or any other exception counts as unreachable. The method still
                // returns true so that the caller offers the wizard.
                returnedHealthStatus = uint.MaxValue;
            }
            return true;
        }
    }
}
