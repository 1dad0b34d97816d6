/*
 * Wizard screen model for editing a discovered device's name, IPv4 address, subnet, gateway and
 * DHCP mode, and for writing them to the device. SetValuesFromDevice loads the fields from a
 * device, and the text and DHCP setters refresh the Next command and, for address fields, the
 * matching Invalid* flag. An update runs its user-facing checks on the UI thread in
 * UpdateCallabexDevice, then BackgroundUpdate runs on a task under a modal progress dialog and
 * reports through a shared BackgroundUpdateData. Back, Forward and Finish pass through
 * TryNavigateAway to apply or discard pending edits, and a device shutdown or a null restarted
 * device returns to discovery.
 */
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Net;
using System.Threading;
using Quaneren.Common.UI.WizardFramework;
using System.Windows;
using System.Windows.Input;
using Quaneren.Common.UI.Progress;
using Quaneren.Common.UI.Properties;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using System.Linq.Expressions;

namespace Quaneren.Common.UI.CallabexDiscovery.Screens
{
	/// <summary>
	/// Viewmodel for the device network configuration screen.
	/// </summary>
	public sealed class IpConfig : Discovery
	{
        #region Background Data Object

        /// <summary>
        /// Destaination object for background updates.
        /// </summary>
        private class BackgroundUpdateData
        {
            #region Public Properties and Member Variables

            /// <summary>
            /// Starts as the device being updated; BackgroundUpdate replaces it with the device
            /// returned after the reboot, which may be null, and UpdateCallabexDevice reads it once
            /// the dialog closes.
            /// </summary>
            public CallabexUdpDevice CallabexDevice;
            /// <summary>
            /// Success is also set true when the run is cancelled, so cancellation shows an
            /// information box rather than an error.
            /// </summary>
            public bool Success;
            public string Message;
            /// <summary>
            /// Handed to the progress dialog as well, so cancelling there is seen by the task's
            /// checks between steps.
            /// </summary>
            public readonly CancellationTokenSource CancelToken = new CancellationTokenSource();

            #endregion Public Properties and Member Variables
        }

        #endregion Background Data Object

        #region Member Variables

        private string _name;
		private string _address;
		private string _subnet;
		private string _gateway;
        private bool _useGatewayOverride;
        private bool _useDhcp;
        /// <summary>
        /// When false, Next stays disabled however valid the fields are.
        /// </summary>
        private readonly bool _canNavigateForward;
        /// <summary>
        /// Lets the DHCP option be shown and edited even for a device that is not already using
        /// DHCP.
        /// </summary>
        private readonly bool _allowDhcpUse;
        private bool _isUpdating;
        /// <summary>
        /// When set, these replace the default navigation to FinishDetection and back to the
        /// Detection screen.
        /// </summary>
        private readonly EventHandler _navigateForwardOverrideEvent;
        private readonly EventHandler _navigateToDiscoveryOverrideEvent;

        private RelayCommand _updateCommand;
        private RelayCommand<KeyEventArgs> _verifyKeyDownCommand;


        #endregion Member Variables

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public IpConfig(ICallabexDiscoveryHost callabexDiscoveryHost, DetectedDeviceContext selectedDevice, bool canNavigateForward, bool canBeFinished = false, bool? isCallabexUser = null, bool allowDhcpUse = false, EventHandler navigateForwardOverrideEvent = null, EventHandler navigateToDiscoveryOverrideEvent = null)
            : base(callabexDiscoveryHost)
        {
            // The host must already have a selected device; the selectedDevice argument is the
            // context this screen edits.
            if (callabexDiscoveryHost.SelectedDevice == null)
            {
                throw new ArgumentException("The selected device cannot be null");
            }
            SelectedDevice = selectedDevice;
            // Finish is only offered on a screen that cannot go forward, and Cancel is offered
            // exactly when Finish is not. Example: canBeFinished true and canNavigateForward true
            // gives CanFinish false and CanCancel true.
            CanFinish = canBeFinished && !canNavigateForward;
            CanCancel = !CanFinish;
            _canNavigateForward = canNavigateForward;
            _navigateForwardOverrideEvent = navigateForwardOverrideEvent;
            _navigateToDiscoveryOverrideEvent = navigateToDiscoveryOverrideEvent;
            _allowDhcpUse = allowDhcpUse;

            // Depends only on the device capability; when false, UseDhcpOrNonEditable reports true
            // even in static mode.
            CanEditIpAddress = SelectedDevice.Device.SupportsChangeIP;
            if (!isCallabexUser.HasValue)
            {
                isCallabexUser = CallabexDiscoveryWizard.IsQuanerenUser;
            }
            // Renaming needs a Quaneren user, IP change support and command 0xAE0003 on the
            // device; when isCallabexUser is null the wizard-wide flag decides.
            CanEditName = isCallabexUser.Value && SelectedDevice.Device.SupportsChangeIP && SelectedDevice.Device.IsCommandSupported(0xAE0003);

            // Loads every field, including the name and the DHCP flags, from the current device.
            SetValuesFromDevice(SelectedDevice.Device, true);
        }

        #endregion Constructor

        #region Public Properties

        public DetectedDeviceContext SelectedDevice { get; }

        private object _view;
        /// <summary>
        /// The view.
        /// </summary>
        public override object View
        {
            get { return _view ?? (_view = new IpConfigView { DataContext = this }); }
        }
        /// <summary>
        /// Back is blocked while an update is running.
        /// </summary>
        public override bool CanNavigateBack => base.CanNavigateBack && !IsUpdating;
        public override bool CanNavigateForward => CanGoForward();

        public override bool CanFinish { get; }
        public override bool CanCancel { get; }
        public override bool FinishEnabled => CanBeFinished();

        #endregion Public Properties

        #region Discovery Eventing

        public override void OnScreenShown(bool newScreen)
        {
            // Device events are subscribed only while the screen is visible, so a hidden screen
            // does not react to shutdowns or restarts.
            RegisterDeviceEvents(true);
            base.OnScreenShown(newScreen);
        }

        public override void OnScreenHidden()
        {
            RegisterDeviceEvents(false);
            base.OnScreenHidden();
        }

        #endregion Screen Eventing

        #region Device Eventing

        private void RegisterDeviceEvents(bool register)
        {
            if (register)
            {
                SelectedDevice.DeviceShutDown += Device_DeviceShutDown;
                SelectedDevice.DeviceRestarted += Device_DeviceRestarted;
            }
            else
            {
                SelectedDevice.DeviceShutDown -= Device_DeviceShutDown;
                SelectedDevice.DeviceRestarted -= Device_DeviceRestarted;
            }
        }

        /// <summary>
        /// Called when the selected device is shut down.
        /// </summary>
        private void Device_DeviceShutDown(object sender, EventArgs e)
        {
            GoBackToDiscovery();
        }

        /// <summary>
        /// A restart that yields a null device sends the user back to discovery; otherwise all
        /// fields reload from the restarted device.
        /// </summary>
        private void Device_DeviceRestarted(object sender, CallabexUdpDevice foundDevice)
        {
            if (foundDevice == null)
            {
                GoBackToDiscovery();
                return;
            }
            SetValuesFromDevice(foundDevice, true);
        }

        /// <summary>
        /// Copies the device's network settings into the bound properties, or blanks them when
        /// callabexDevice is null, which is how DHCP mode clears the static fields. setDhcp true
        /// also resets the name and the DHCP capability flags; the UseDhcp setter passes false so
        /// the call does not write UseDhcp back from inside its own setter.
        /// </summary>
        private void SetValuesFromDevice(CallabexUdpDevice callabexDevice, bool setDhcp)
        {
            if (callabexDevice == null)
            {
                Address = "";
                Subnet = "";
                Gateway = "";
                UseGatewayOverride = false;
                if (setDhcp)
                {
                    Name = "";
                    UseDhcp = false;
                    SupportsDhcp = _allowDhcpUse;
                    CanEditDhcp = false;
                }
            }
            else
            {
                Address = callabexDevice.IpAddressStr;
                Subnet = callabexDevice.SubnetMaskStr;
                UseGatewayOverride = !callabexDevice.IsGatewayAddressTheDefault;
                // Assigning UseGatewayOverride above already set Gateway from
                // SelectedDevice.Device; this line overwrites it with the gateway of the device
                // passed in, which can differ after a restart.
                Gateway = UseGatewayOverride ? callabexDevice.GatewayStr : "";
                if (setDhcp)
                {
                    Name = callabexDevice.SerialNumber;
                    // Assigning UseDhcp runs its setter, which reloads or blanks the address
                    // fields again; with DHCP on, the address, subnet and gateway just loaded end
                    // up empty.
                    UseDhcp = callabexDevice.UsingDHCP && callabexDevice.SupportsDHCP;
                    // Example: a device that supports DHCP but is not using it, with _allowDhcpUse
                    // false, gives UseDhcp false, SupportsDhcp false and CanEditDhcp false, so
                    // DHCP cannot be switched on.
                    SupportsDhcp = (_allowDhcpUse || UseDhcp) && callabexDevice.SupportsDHCP;
                    CanEditDhcp = (_allowDhcpUse || callabexDevice.UsingDHCP) && callabexDevice.SupportsDHCP && callabexDevice.SupportsChangeIP;
                }
            }
            RaisePropertyChanged();
        }

        #endregion Device Eventing

        public override string Header => Resources.ConfigureNetworkSettingsTitle;

        public string CallabexDiscoveryNotSupportedError => string.Format(Resources.CallabexDiscoveryNotSuppprtedError, SelectedDevice.Device.DeviceCategoryName);

        public string Name
		{
			get { return _name; }
			set
			{
                Set(() => Name, ref _name, value);
                // The name takes part in CanBeFinished, so Next is re-evaluated.
                NextCommand.RaiseCanExecuteChanged();
            }
		}

		public bool CanEditName { get; }
		public bool CanEditIpAddress { get; set; }
		public bool CanEditDhcp { get; set; }
        public bool SupportsDhcp { get; set; }

        public bool UseDhcpOrNonEditable => this.UseDhcp || !CanEditIpAddress;

		public bool UseDhcp
		{
			get { return _useDhcp; }
			set
			{
				Set(() => UseDhcp, ref _useDhcp, value);

                // Turning DHCP on blanks the static fields; turning it off restores them from the
                // selected device. The name and the DHCP flags are left as they are.
                SetValuesFromDevice(value ? null : SelectedDevice.Device, false);
                NextCommand.RaiseCanExecuteChanged();
			}
		}

		public string Address
		{
			get { return _address; }
			set
			{
                Set(() => Address, ref _address, value);
                NextCommand.RaiseCanExecuteChanged();
                // InvalidAddress is computed, so its change has to be raised by hand; Subnet and
                // Gateway do the same for their flags.
                RaisePropertyChanged(() => InvalidAddress);
			}
		}

		public string Subnet
		{
			get { return _subnet; }
			set
			{
                Set(() => Subnet, ref _subnet, value);
                NextCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => InvalidSubnet);
            }
		}

		public string Gateway
        {
			get { return _gateway; }
			set
			{
                Set(() => Gateway, ref _gateway, value);
                NextCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => InvalidGateway);
            }
		}

		public bool UseGatewayOverride
		{
			get { return _useGatewayOverride; }
			set
			{
                Set(() => UseGatewayOverride, ref _useGatewayOverride, value);

                // Checking the override prefills the device's current gateway; unchecking it
                // clears Gateway, which makes InvalidGateway false.
                if (_useGatewayOverride && SelectedDevice != null)
				{
                    Gateway = SelectedDevice.Device.GatewayStr;
				}
				else
				{
                    Gateway = "";
				}
			}
		}

		public bool InvalidAddress => !UseDhcp && !NetworkUtilities.IsValidIpAddress(Address);
		public bool InvalidSubnet => !UseDhcp && !NetworkUtilities.IsValidSubnetMask(Subnet);
		/// <summary>
		/// Address and subnet are only validated in static mode, while a non-empty gateway is
		/// checked in both modes and an empty one is never flagged.
		/// </summary>
		public bool InvalidGateway => string.IsNullOrEmpty(Gateway) ? false : !NetworkUtilities.IsValidGatewayIp(Gateway, false);

		private bool HasName()
		{
			return !string.IsNullOrWhiteSpace(Name);
		}

		public bool IsUpdating
		{
			get { return _isUpdating; }
			set
			{
				// The guard keeps the extra notifications and command refreshes from firing when
				// the value does not change.
				if (_isUpdating != value)
				{
	                Set(() => IsUpdating, ref _isUpdating, value);
		            RaisePropertyChanged(() => BackEnabled);
		            BackCommand.RaiseCanExecuteChanged();
		            UpdateCommand.RaiseCanExecuteChanged();
				}
			}
		}

		/// <summary>
		/// Compares the edited fields with SelectedDevice.Device using ordinal, case-sensitive
		/// comparison. In DHCP mode only an editable name change or switching DHCP on counts, so
		/// gateway edits are ignored there. In static mode leaving DHCP, any name, address or
		/// subnet difference, or a differing gateway with the override on counts; with the override
		/// off the gateway is never compared.
		/// </summary>
		public bool AnyChanges()
		{
            CallabexUdpDevice device = SelectedDevice.Device;
			if (device == null)
				return false;

			if (CanEditName)
            {
                if (!device.SerialNumber.Equals(Name, StringComparison.Ordinal))
                {
                    return true;
                }
            }

            if (UseDhcp)
			{
				return (!device.UsingDHCP);
			}

			return (device.UsingDHCP
					|| !device.SerialNumber.Equals(Name, StringComparison.Ordinal)
					|| !Address.Equals(device.IpAddressStr, StringComparison.Ordinal)
					|| !Subnet.Equals(device.SubnetMaskStr, StringComparison.Ordinal)
					|| (UseGatewayOverride && !Gateway.Equals(device.GatewayStr, StringComparison.Ordinal)));
        }

		/// <summary>
		/// Runs on a worker task and reports only through the data object, reading the bound
		/// properties directly. Steps run in order: name change, network change, then reboot and
		/// verification, with cancellation checked between them. Any failed step leaves Success
		/// false and sets an error message.
		/// </summary>
		private void BackgroundUpdate(object d)
		{
            BackgroundUpdateData data = (BackgroundUpdateData)d;
			CallabexUdpDevice device = data.CallabexDevice;

			try
			{
				//set serial number
				bool setSerialNumber = false;
				// The name is sent first; if that fails, the method returns before any network
				// setting is sent.
				if (!data.CancelToken.IsCancellationRequested && !device.SerialNumber.Equals(Name, StringComparison.Ordinal))
				{
					setSerialNumber = true;
					if (!device.ChangeDeviceName(Name, data.CancelToken.Token))
					{
						data.Message = Resources.ErrorSettingSerialNumber;
						return;
					}
				}

				//set Ip Address and/or dhcp settings
				bool connectionRestartRequired = false;
                if (!data.CancelToken.IsCancellationRequested)
                {
                    if (UseDhcp)
                    {
                        // In DHCP mode a changed gateway override is sent with the DHCP request;
                        // without it, DHCP is requested only when the device is not already using
                        // it.
                        if (UseGatewayOverride && !Gateway.Equals(device.GatewayStr, StringComparison.Ordinal))
                        {
                            connectionRestartRequired = true;
                            device.UseDhcpRequest(Gateway);
                        }
                        else if (device.UsingDHCP != UseDhcp)
                        {
                            connectionRestartRequired = true;
                            device.UseDhcpRequest((IPAddress)null);
                        }
                    }
                    else if (device.UsingDHCP
                        || !Address.Equals(device.IpAddressStr, StringComparison.Ordinal)
                        || !Subnet.Equals(device.SubnetMaskStr, StringComparison.Ordinal)
                        || (UseGatewayOverride && !Gateway.Equals(device.GatewayStr, StringComparison.Ordinal)))
                    {
                        connectionRestartRequired = true;
                        // With the override off, null is sent as the gateway.
                        string gatewayStr = UseGatewayOverride ? Gateway : null;
                        device.ChangeIPv4Request(Address, Subnet, gatewayStr);
                    }
                }

				//restart the device
				if (!data.CancelToken.IsCancellationRequested && (setSerialNumber || connectionRestartRequired))
				{
					// A name-only change still reboots; the flag passed tells whether network
					// settings changed. The returned device replaces the stored one and is used
					// for verification.
					data.CallabexDevice = CallabexDiscoveryManager.RestartDeviceAndWaitForReboot(device, connectionRestartRequired, data.CancelToken.Token);
					if (!data.CancelToken.IsCancellationRequested)
					{
						// A null device after reboot is reported as a network-config failure, and
						// UpdateCallabexDevice then sends the user back to discovery.
						if (data.CallabexDevice == null)
						{
							data.Message = Resources.ErrorSettingNetworkConfig;
							return;
						}
						if (setSerialNumber)
						{
							if (!data.CallabexDevice.SerialNumber.Equals(Name, StringComparison.Ordinal))
							{
								data.Message = Resources.ErrorSettingSerialNumber;
								return;
							}
						}
						if (connectionRestartRequired)
						{
	                        // Verification re-reads the rebooted device: DHCP state and any
	                        // overridden gateway must match, and in static mode the address and
	                        // subnet must match too.
	                        if (data.CallabexDevice.UsingDHCP != UseDhcp || (UseGatewayOverride && !Gateway.Equals(data.CallabexDevice.GatewayStr, StringComparison.Ordinal)))
	                        {
	                            data.Message = Resources.ErrorSettingNetworkConfig;
	                            return;
	                        }
	                        else if (!UseDhcp)
							{
	                            if (!Address.Equals(data.CallabexDevice.IpAddressStr, StringComparison.Ordinal) || !Subnet.Equals(data.CallabexDevice.SubnetMaskStr, StringComparison.Ordinal))
	                            {
	                                data.Message = Resources.ErrorSettingNetworkConfig;
	                                return;
	                            }
							}
						}
					}
				}

				// Reached when every attempted step was verified, when nothing needed changing, or
				// when cancellation was requested. The message reflects what was attempted: for
				// example, name and network both changed gives the combined success text.
				data.Success = true;
				if (data.CancelToken.IsCancellationRequested)
				{
					data.Message = string.Format(Resources.DeviceUpdateCancelled, device.DeviceCategoryName);
				}
				else if (setSerialNumber & connectionRestartRequired)
				{
					data.Message = Resources.DeviceNetworkConfigSerialNumberSucess;
				}
				else if (setSerialNumber)
				{
					data.Message = Resources.DeviceSerialNumberSucess;
				}
				else
				{
					data.Message = Resources.DeviceNetworkConfigSucess;
				}
			}
			catch (OperationCanceledException)
			{
				// A cancellation thrown from inside a device call is reported the same way as one
				// found by polling.
				data.Success = true;
				data.Message = string.Format(Resources.DeviceUpdateCancelled, device.DeviceCategoryName);
			}
		}

		/// <summary>
		/// Runs on the UI thread: validates and confirms with the user, runs BackgroundUpdate under
		/// a modal progress dialog, then syncs the host and the fields with the resulting device.
		/// Returns false if the user declines a warning, a check fails or the update reports
		/// failure. forceToDiscoveryScreen is set only when no device came back. IsUpdating stays
		/// true for the whole call and is cleared in finally, even on early return.
		/// </summary>
		private bool UpdateCallabexDevice(out bool forceToDiscoveryScreen)
		{
			forceToDiscoveryScreen = false;
			IsUpdating = true;
			try
			{
                CallabexUdpDevice device = SelectedDevice.Device;
                // Discovery info of the device before the change, passed to the container together
                // with the new device afterwards.
                CallabexDiscoveryInfo oldInfo = device.CreateDiscoveryInfo()[0];
				if (UseDhcp)
				{
                    // In DHCP mode the gateway is checked against the device's current address and
                    // subnet, since no static address is entered.
                    if (UseGatewayOverride && !Gateway.Equals(device.GatewayStr, StringComparison.Ordinal) && !NetworkUtilities.IsGatewayAddressVisible(device.IpAddress, device.SubnetMask, Gateway))
					{
                        if (UniformMessageBox.ShowWarning(WizardWindow, string.Format(Resources.DeviceGatewayNotVisibleWarning, device.DeviceCategoryName), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                        {
                            return false;
                        }
					}
				}
				else
				{
					// An address in the 169.254. range is refused outright on devices where
					// Has169_254BrickingBug reports true.
					if (Address.StartsWith("169.254."))
					{
						if (device.Has169_254BrickingBug())
						{
							UniformMessageBox.ShowError(WizardWindow, Resources.Has169BrickingBug);
							return false;
						}
					}

					if (!Address.Equals(device.IpAddressStr, StringComparison.Ordinal)
						|| !Subnet.Equals(device.SubnetMaskStr, StringComparison.Ordinal)
						|| device.UsingDHCP)
					{
						// Only checked when the address, subnet or DHCP state changes. An address
						// already used by another MAC aborts; an address not visible from this
						// computer needs confirmation.
						NetworkUtilities.IpVisibleStatus visibleStatus = NetworkUtilities.IsIpAddressVisible(Address, Subnet);
						if (visibleStatus == NetworkUtilities.IpVisibleStatus.SameIpDiffMacAddress)
						{
							UniformMessageBox.ShowError(WizardWindow, Resources.ComputerAndDeviceIPConflictError);
							return false;
						}
						if (visibleStatus != NetworkUtilities.IpVisibleStatus.IpIsVisible)
						{
                            if (UniformMessageBox.ShowWarning(WizardWindow, string.Format(Resources.MakingIpNotVisibleWarning, device.DeviceCategoryName), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                            {
                                return false;
                            }
						}
					}

                    if (UseGatewayOverride && !Gateway.Equals(device.GatewayStr, StringComparison.Ordinal) && !NetworkUtilities.IsGatewayAddressVisible(Address, Subnet, Gateway))
                    {
                        if (UniformMessageBox.ShowWarning(WizardWindow, string.Format(Resources.DeviceGatewayNotVisibleWarning, device.DeviceCategoryName), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                        {
                            return false;
                        }
                    }
				}

				var progressWindow = ProgressDialog.Create(WizardWindow, Resources.DeviceUpdateAndRestartTitle, TimeSpan.FromMilliseconds(40000));
                var bgData = new BackgroundUpdateData();
				// The token is shared with the dialog before the task starts, so cancelling from
				// the dialog reaches the task's checks.
				progressWindow.ProgressDialog.CancellationToken = bgData.CancelToken;
                bgData.CallabexDevice = device;
				// The same token is given to StartNew, so a cancel requested before the task
				// starts stops BackgroundUpdate from running at all.
				Task task = Task.Factory.StartNew(BackgroundUpdate, bgData, bgData.CancelToken.Token);
				progressWindow.ShowDialog(task);

				// A null device means none came back after the reboot, so the caller returns to
				// discovery.
				if (bgData.CallabexDevice == null)
				{
					forceToDiscoveryScreen = true;
				}
                else
                {
                    //update the device container
                    if (CallabexDiscoveryHost.SelectedDevice is ICallabexUdpDeviceContainer container)
                    {
                        // A container host updates its own entry from the old discovery info;
                        // otherwise both the host and the context switch to the new device object.
                        container.UpdateChangedDevice(oldInfo, bgData.CallabexDevice);
                    }
                    else
                    {
                        CallabexDiscoveryHost.SelectedDevice = bgData.CallabexDevice;
                        SelectedDevice.UpdateChangedDevice(bgData.CallabexDevice);
                    }
                    // Fields reload from the rebooted device's own reported values.
                    SetValuesFromDevice(bgData.CallabexDevice, true);
				}

				if (bgData.Success)
				{
					UniformMessageBox.ShowInformation(WizardWindow, bgData.Message);
				}
				else
				{
					UniformMessageBox.ShowError(WizardWindow, bgData.Message);
				}
				return bgData.Success;
			}
			finally
			{
				IsUpdating = false;
			}
		}

        /// <summary>
        /// Requires at least one change and no running update; in static mode the address, subnet
        /// and gateway must also be valid. In DHCP mode the gateway is not validated here.
        /// </summary>
        private bool CanUpdate()
        {
			if (UseDhcp)
				return AnyChanges() && !_isUpdating;
            return AnyChanges() && !InvalidAddress && !InvalidSubnet && !InvalidGateway && !_isUpdating;
		}

        /// <summary>
        /// Gets the command to handle updating the network information.
        /// </summary>
        public RelayCommand UpdateCommand
        {
            get
            {
                return _updateCommand
                    ?? (_updateCommand = new RelayCommand(
                    RequestCallabexDeviceUpdate,
                    CanUpdate));
            }
        }

        /// <summary>
        /// Request the CALLABEX device to be updated.
        /// </summary>
        private void RequestCallabexDeviceUpdate()
        {
            // Returns to discovery only when the update failed because no device came back;
            // refusals and failed checks keep the user on this screen.
            if (!UpdateCallabexDevice(out bool forceToDiscoveryScreen) && forceToDiscoveryScreen)
				GoBackToDiscovery();
        }

        private void VerifyKeyDown(KeyEventArgs e)
		{
			// Enter runs the same update as the Update command, but only when that command could
			// execute.
			if (e.Key != Key.Return
				|| !CanUpdate())
			{
				return;
			}

			RequestCallabexDeviceUpdate();
		}

        /// <summary>
        /// Gets the command to handle verifying when the enter key is pressed.
        /// </summary>
        public RelayCommand<KeyEventArgs> VerifyKeyDownCommand
        {
            get { return _verifyKeyDownCommand ?? (_verifyKeyDownCommand = new RelayCommand<KeyEventArgs>(VerifyKeyDown)); }
        }
        
        /// <summary>
        /// Decides whether leaving is allowed while edits are pending. Valid edits get a
        /// Yes/No/Cancel prompt: Yes applies them and stays if that fails (unless no device came
        /// back), No leaves without applying, Cancel stays. Edits that cannot be applied only allow
        /// discarding them or staying.
        /// </summary>
        private bool TryNavigateAway()
        {
            bool canNavigateAway = true;
            if (AnyChanges())
            {
                if (CanUpdate())
                {
                    MessageBoxResult result = UniformMessageBox.ShowConfirmation(WizardWindow, Resources.DeviceApplyIpChangesWarning, MessageBoxButton.YesNoCancel);
                    canNavigateAway = (result != MessageBoxResult.Cancel);
                    if (result == MessageBoxResult.Yes)
                    {
                        if (!UpdateCallabexDevice(out bool forceToDiscoveryScreen))
                        {
                            if (forceToDiscoveryScreen)
                            {
                                GoBackToDiscovery();
                            }
                            else
                            {
                                canNavigateAway = false;
                            }
                        }
                    }
                }
                else
                {
                    if (UniformMessageBox.ShowConfirmation(WizardWindow, Resources.ChangesMadeToIpLeaveWarning, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                        canNavigateAway = false;
                }
            }
            return canNavigateAway;
        }

        /// <summary>
        /// Checks the device's current settings rather than the edited fields. An address clash is
        /// an error, an address not visible from this computer needs confirmation only for devices
        /// with a web server, and a gateway that is not visible needs confirmation only in static
        /// mode.
        /// </summary>
        private bool IsValidIpAndSubnet()
        {
            CallabexUdpDevice device = SelectedDevice.Device;
            //verify no potential network conflict against current network setting (even if in DHCP mode)
            NetworkUtilities.IpVisibleStatus visibleStatus = NetworkUtilities.IsIpAddressVisible(device.IpAddress, device.SubnetMask);
            if (visibleStatus == NetworkUtilities.IpVisibleStatus.SameIpDiffMacAddress)
            {
                UniformMessageBox.ShowError(WizardWindow, Resources.ComputerAndDeviceIPConflictError);
                return false;
            }

            if (device.SupportsWebServer && visibleStatus != NetworkUtilities.IpVisibleStatus.IpIsVisible
                && UniformMessageBox.ShowConfirmation(WizardWindow, string.Format(Resources.NotOnVisibleSubnetWarning, device.DeviceCategoryName), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return false;
            }
            if (!device.UsingDHCP
                && NetworkUtilities.IsGatewayAddressVisible(device.IpAddress, device.SubnetMask, device.GatewayAddress) == false
                && UniformMessageBox.ShowConfirmation(WizardWindow, string.Format(Resources.DeviceGatewayNotVisibleWarning, device.DeviceCategoryName), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return false;
            }
            return true;
        }

        protected override void Forward()
        {
            // Pending edits are handled first so the device check below sees the applied settings;
            // the override event, if given, replaces navigation to FinishDetection.
            if (TryNavigateAway() && IsValidIpAndSubnet())
            {
                if (_navigateForwardOverrideEvent != null)
                {
                    _navigateForwardOverrideEvent.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    NavigateToScreen(new FinishDetection(CallabexDiscoveryHost, true, CallabexDiscoveryHost.IsPartOfAnotherWizard, _allowDhcpUse));
                }  
            }
        }

        private bool CanGoForward()
        {
            // Next requires the constructor flag plus the same conditions as Finish.
            if (!_canNavigateForward)
            {
                return false;
            }
            return CanBeFinished();
        }

        protected override void Finish()
        {
            if (TryNavigateAway() && IsValidIpAndSubnet())
                base.Finish();
        }

        private bool CanBeFinished()
        {
            // Finishing needs a non-blank name and no running update; in static mode the address,
            // subnet and gateway must also be valid. Edits need not be applied yet, because Finish
            // goes through TryNavigateAway.
            if (UseDhcp)
                return HasName() && !_isUpdating;
            return !InvalidAddress && !InvalidSubnet && !InvalidGateway && HasName() && !_isUpdating;
        }

        protected override void Back()
        {
            if (TryNavigateAway())
                base.Back();
        }

        private void GoBackToDiscovery()
        {
            if (_navigateToDiscoveryOverrideEvent != null)
            {
                _navigateToDiscoveryOverrideEvent.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // Without an override, the host's selected device is cleared before the Detection
                // screen is shown.
                CallabexDiscoveryHost.SelectedDevice = null;
                NavigateToScreenOfType(typeof(Detection));
            }
        }
    }
}
