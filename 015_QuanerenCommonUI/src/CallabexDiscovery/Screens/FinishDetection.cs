/*
 * Shows the final wizard screen for a selected Callabex device. When shown, it turns the selection
 * into one or more device contexts and queries the device's health on a background task, then
 * fills Devices and StatusItems on the UI thread. The stored health value drives Header,
 * ValidScreenState, FinishEnabled and the finish command. While the screen is visible it listens
 * for device restart, shutdown and configuration requests, which can send the user back to
 * Detection or on to IpConfig. Finish and Back cancel any pending background query through the
 * shared cancellation source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ActiproSoftware.Windows.Extensions;
using Quaneren.Common.UI.Properties;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Common.UI.CallabexDiscovery.Screens
{
    public class FinishDetection : Discovery
    {
        #region Fields
        /// <summary>
        /// When true, the screen offers forward navigation instead of Finish, and CanFinish is
        /// false.
        /// </summary>
        private readonly bool _isPartOfAnotherWizard;
        private readonly bool _allowDhcpUse;
        /// <summary>
        /// Source for the background query started by OnScreenShown; it is reset to null when that
        /// query ends, unless a newer query has replaced it.
        /// </summary>
        private CancellationTokenSource _cancellationToken;
        private object _view;
        private bool _isQueryingHealth;
        private RelayCommand _refreshCommand;
        /// <summary>
        /// Serializes reads and writes of _isQueryingHealth.
        /// </summary>
        private readonly object _queryLock = new object();
        #endregion

        #region Constructors
        public FinishDetection(ICallabexDiscoveryHost host, bool allowBackButton, bool isPartOfAnotherWizard,
            bool allowDhcpUse = false)
            : base(host)
        {
            // A null selection is rejected up front because OnScreenShown and Header use
            // SelectedDevice without checking it.
            if (host.SelectedDevice == null)
            {
                throw new ArgumentException("The selected device cannot be null");
            }
            
            CanNavigateBack = allowBackButton;
            _isPartOfAnotherWizard = isPartOfAnotherWizard;
            _allowDhcpUse = allowDhcpUse;
        }
        #endregion
        #region Lifecycle
        public override void OnScreenShown(bool newScreen)
        {
            if(!newScreen)
            {
                RaisePropertyChanged();
            }

            // Marks the query as running, so Header shows the querying text and ValidScreenState
            // reads true until DisplayDeviceHealthStatus clears the flag.
            IsQueryingHealth = true;

            // Keeps a local copy so the task checks and clears its own source even if a later show
            // replaces _cancellationToken.
            var cancellationTokenSource = _cancellationToken = new CancellationTokenSource();

            Task.Factory.StartNew(() =>
            {
                // GetDevices may wrap a single device in a container, so the host's selection is
                // replaced with what it returns before health is queried.
                var devices = GetDevices(CallabexDiscoveryHost.SelectedDevice, out var newDevice);
                CallabexDiscoveryHost.SelectedDevice = newDevice;
                var newHealthStatus =
                    CallabexDiscoveryHost.SelectedDevice.QueryDeviceHealthStatus(cancellationTokenSource.Token);

                var wasCancelled = cancellationTokenSource.Token.IsCancellationRequested;
                // Clears the shared field only if it still holds this run's source, so a newer
                // run's source is left in place.
                Interlocked.CompareExchange(ref _cancellationToken, null, cancellationTokenSource);
                // A cancelled run, after Finish or Back, discards its results and leaves the lists
                // untouched.
                if (!wasCancelled)
                {
                    // Collections bound to the view are changed on the UI thread; if there is no
                    // dispatcher, nothing is applied.
                    Application.Current.Dispatcher?.BeginInvoke((Action)(() =>
                    {
                        // Replaces the device list with the freshly built contexts and then hooks
                        // their events.
                        Devices.Clear();
                        Devices.AddRange(devices);
                        RegisterAllDeviceEvents(true);
                        DisplayDeviceHealthStatus(newHealthStatus);
                        RaisePropertyChanged(() => FirstDevice);
                        RaisePropertyChanged(() => HasMultipleDevices);
                        RaisePropertyChanged(() => DevicePropertiesHeading);
                    }));
                }
            });
            
            base.OnScreenShown(newScreen);
        }

        

        public override void OnScreenHidden()
        {
            // Unhooks device events so restarts or shutdowns no longer trigger navigation while
            // the screen is hidden.
            RegisterAllDeviceEvents(false);
            base.OnScreenHidden();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Created on first access with this screen as its data context, then reused.
        /// </summary>
        public override object View => _view ?? (_view = new FinishDetectionView() { DataContext = this });


        public override string Header
        {
            get
            {
                // Reading Header also updates ValidScreenState: true when healthy, false when
                // unhealthy, and unchanged while a query runs.
                if (IsQueryingHealth) return Resources.QueryingHealthStatus;
                var deviceCategoryName = CallabexDiscoveryHost.SelectedDevice.DeviceCategoryName;
                if (IsDeviceHealthy())
                {
                    ValidScreenState = true;
                    return string.Format(Resources.DeviceAvailableForUse, deviceCategoryName);
                }

                ValidScreenState = false;
                return string.Format(Resources.DeviceIsUnhealthy, deviceCategoryName);
            }
        }

        public DetectedDeviceContext FirstDevice
        {
            // Null until devices have been loaded.
            get => Devices.Any() ? Devices[0] : (DetectedDeviceContext)null;
        }
        public ObservableCollection<DetectedDeviceContext> Devices { get; } = new ObservableCollection<DetectedDeviceContext>();

        public bool HasMultipleDevices => Devices.Count > 1;

        public ObservableCollection<HealthStatusItem> StatusItems { get; } = new ObservableCollection<HealthStatusItem>();

        public string DevicePropertiesHeading
        {
            get
            {
                // With several devices the section is titled as a device list; with one it shows
                // IP settings.
                return HasMultipleDevices ? Resources.Devices : Resources.IpSettingsTitle;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the user can navigate to the previous screen in some workflow.
        /// </summary>
        /// <value><c>true</c> if the user can navigate to the previous screen; otherwise, <c>false</c>.</value>
        public override bool CanNavigateBack { get; }

        public override bool CanFinish
        {
            get => !_isPartOfAnotherWizard;
        }


        public override bool CanNavigateNext
        {
            get => false;
        }

        public override bool CanNavigateForward
        {
            // Inside another wizard, Forward takes the place of Finish, and Forward simply calls
            // Finish.
            get => _isPartOfAnotherWizard;
        }

        public override bool FinishEnabled
        {
            // If going back isn't allowed, Finish stays enabled even for an unhealthy device;
            // otherwise it needs a healthy result, so it is false until a status of 0 arrives.
            get => !CanNavigateBack || IsDeviceHealthy();
        }

        public override bool CanCancel => CanNavigateBack;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FinishDetection"/> is querying health.
        /// </summary>
        /// <value><c>true</c> if querying; otherwise, <c>false</c>.</value>
        public bool IsQueryingHealth
        {
            get
            {
                lock (_queryLock)
                {
                    return _isQueryingHealth;
                }
            }
            set
            {
                lock (_queryLock)
                {
                    // Each change of the flag also notifies Header and ValidScreenState, since
                    // both read it.
                    Set(() => IsQueryingHealth, ref _isQueryingHealth, value);
                    RaisePropertyChanged(() => Header);
                    RaisePropertyChanged(() => ValidScreenState);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current screen is in a valid state, such that the user can proceed to the next in the wizard workflow.
        /// </summary>
        /// <value><c>true</c> if the screen is in a valid state; otherwise, <c>false</c>.</value>
        /// <remarks>The validity of this should be set by the implementing screen to indicate that data has been entered or is present such that the user can proceed.</remarks>
        public override bool ValidScreenState
        {
            // Reports valid while a query runs, so the screen isn't blocked before any result
            // exists.
            get => IsQueryingHealth || base.ValidScreenState;
            set => base.ValidScreenState = value;
        }

        #endregion
        #region Methods
        protected override void Finish()
        {
            // Cancels a background query still in flight so its results aren't applied after
            // closing.
            _cancellationToken?.Cancel();
            OnCloseRequested(true);
        }
        protected override void Back()
        {
            _cancellationToken?.Cancel();
            base.Back();
        }

        public override bool NavigateForwardEnabled
        {
            get => FinishEnabled;
        }

        protected override void Forward()
        {
            Finish();
        }

        public bool IsDeviceHealthy()
        {
            // Healthy needs a status of exactly 0 and no unhealthy item, so the initial
            // uint.MaxValue counts as unhealthy.
            return _healthStatus == 0 && !StatusItems.Any(s => s.Unhealthy);
        }

        private void RefreshHealthStatus()
        {
            QueryDeviceHealthStatus();
        }

        private bool CanRefreshHealthStatus()
        {
            // Refresh is allowed only for a selected device that supports the discovery protocol.
            return CallabexDiscoveryHost.SelectedDevice != null && CallabexDiscoveryHost.SelectedDevice.SupportsCallabexDiscoveryProtocol;
        }

        public RelayCommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new RelayCommand(RefreshHealthStatus, CanRefreshHealthStatus));

        /// <summary>
        /// Queries the device for its device health property status.
        /// </summary>
        private async void QueryDeviceHealthStatus()
        {
            // The flag is set and the items cleared first. After the short delay the continuation
            // resumes on the captured context and queries the status synchronously, without a
            // cancellation token.
            IsQueryingHealth = true;
            StatusItems.Clear();
            await Task.Delay(50);
            var healthStatus = CallabexDiscoveryHost.SelectedDevice.QueryDeviceHealthStatus();
            DisplayDeviceHealthStatus(healthStatus);
        }

        /// <summary>
        /// The lock object used for displaying the health status.
        /// </summary>
        private readonly object _displayingHeathStatusLock = new object();
        /// <summary>
        /// Last displayed status value; it starts at uint.MaxValue so the device counts as
        /// unhealthy until a real result arrives.
        /// </summary>
        private uint _healthStatus = uint.MaxValue;

        /// <summary>
        /// Displays the device health status.
        /// </summary>
        /// <param name="newHealthStatus">New health status.</param>
        private void DisplayDeviceHealthStatus(uint newHealthStatus)
        {
            lock (_displayingHeathStatusLock)
            {
                var previousHealthStatus = _healthStatus;
                _healthStatus = newHealthStatus;
                // The item list is rebuilt from scratch on every call.
                StatusItems.Clear();
                if (CallabexDiscoveryHost.SelectedDevice == null)
                {
                    // Without a selected device, a single unhealthy error item is shown, which
                    // keeps IsDeviceHealthy false.
                    StatusItems.Add(new HealthStatusItem(Core.Properties.Resources.ErrorQueryingHealthStatus, true));
                }
                else
                {
                    // Each lookup entry becomes one item: the key is its name and the value marks
                    // it unhealthy.
                    foreach (var nameAndHealthStatus in CallabexDiscoveryHost.SelectedDevice.BuildHealthStatusLookup(newHealthStatus))
                    {
                        StatusItems.Add(new HealthStatusItem(nameAndHealthStatus.Key, nameAndHealthStatus.Value));
                    }
                }
                IsQueryingHealth = false;
                // Header, FinishEnabled and the finish command are refreshed only on a change; for
                // example, a first result of 0 differs from uint.MaxValue and triggers them, while
                // a repeated 0 does not.
                if (previousHealthStatus != newHealthStatus)
                {
                    RaisePropertyChanged(() => Header);
                    RaisePropertyChanged(() => FinishEnabled);
                    FinishCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private void RegisterAllDeviceEvents(bool register)
        {
            foreach (var device in Devices)
            {
                RegisterDeviceEvents(device, register);
            }
        }

        /// <summary>
        /// Adding and removing use the same handlers, so a later call with false detaches exactly
        /// what true attached.
        /// </summary>
        private void RegisterDeviceEvents(DetectedDeviceContext device, bool register)
        {
            if (register)
            {
                device.ConfigurationRequested += Device_ConfigurationRequested;
                device.DeviceShutDown += Device_DeviceShutDown;
                device.DeviceRestarted += Device_DeviceRestarted;
            }
            else
            {
                device.ConfigurationRequested -= Device_ConfigurationRequested;
                device.DeviceShutDown -= Device_DeviceShutDown;
                device.DeviceRestarted -= Device_DeviceRestarted;
            }
        }

        private void Device_DeviceRestarted(object sender, CallabexUdpDevice e)
        {
            var device = (DetectedDeviceContext) sender;
            // A restart with no device, or with an address that isn't visible, clears the
            // selection and returns to the Detection screen.
            if (e == null || !e.IsIpAddressVisible())
            {
                // if it restarted without an IP address or with link-local.
                CallabexDiscoveryHost.SelectedDevice = null;
                NavigateToScreenOfType(typeof(Detection));
                return;
            }

            // Events from a context no longer in the list are ignored.
            var index = Devices.IndexOf(device);
            if (index < 0)
            {
                return;
            }

            // The old context is unhooked and replaced at the same index by a context for the
            // restarted device, which keeps the list order.
            RegisterDeviceEvents(device, false);
            Devices.RemoveAt(index);
            var newDevice = new DetectedDeviceContext(e, WizardWindow);
            RegisterDeviceEvents(newDevice, true);
            Devices.Insert(index, newDevice);
            // With one device, the restarted instance becomes the selection; with several, the
            // instance inside the selected container is swapped instead.
            if (Devices.Count == 1)
            {
                CallabexDiscoveryHost.SelectedDevice = e;
            }
            else if (CallabexDiscoveryHost.SelectedDevice is ICallabexUdpDeviceContainer deviceContainer)
            {
                deviceContainer.ReplaceDeviceInstance(e);
            }

        }

        private void Device_DeviceShutDown(object sender, EventArgs e)
        {
            // Any shutdown drops the selection and goes back to Detection.
            CallabexDiscoveryHost.SelectedDevice = null;
            NavigateToScreenOfType(typeof(Detection));
        }

        private void Device_ConfigurationRequested(object sender, EventArgs e)
        {
            var context = (DetectedDeviceContext)sender;
            // Opens IP configuration for the context that raised the request and passes along
            // whether DHCP may be offered.
            NavigateToScreen(new IpConfig(CallabexDiscoveryHost, context, false, false, null, _allowDhcpUse));
        }

        /// <summary>
        /// Normalizes the selection: a plain device becomes a container when TryCreateContainer
        /// succeeds and otherwise a single context, while an existing container yields one context
        /// per contained device; newDevice returns what the host should hold as its selection.
        /// </summary>
        private IReadOnlyCollection<DetectedDeviceContext> GetDevices(ICallabexUdpDevice device, out ICallabexUdpDevice newDevice)
        {
            if (device is CallabexUdpDevice callabexDevice)
            {
                if(CallabexUdpDeviceContainer.TryCreateContainer(callabexDevice, out var container))
                {
                    newDevice = container;
                    return container.GetDevices().Select(d => new DetectedDeviceContext(d, WizardWindow)).ToList();
                }
                else
                {
                    newDevice = callabexDevice;
                    return new[] { new DetectedDeviceContext(callabexDevice, WizardWindow) };
                }
            }
            else if(device is ICallabexUdpDeviceContainer callabexContainer)
            {
                newDevice = callabexContainer;
                return callabexContainer.GetDevices().Select(d => new DetectedDeviceContext(d, WizardWindow)).ToList();
            }
            else
            {
                // Any other device type breaks into an attached debugger and yields an empty list
                // with a null selection.
                System.Diagnostics.Debugger.Break();
                newDevice = null;
                return new DetectedDeviceContext[0];
            }
        }
        #endregion
    }
}
