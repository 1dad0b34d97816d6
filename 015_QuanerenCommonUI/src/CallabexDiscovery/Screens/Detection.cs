/*
 * Runs a network search for the host's device type and copies each device it finds onto the UI
 * thread into Devices, where the view lists it. Showing the screen or running DetectCommand starts
 * a search through Detect. Every search gets its own cancellation source, and _cancellationToken
 * holds the newest one. Hiding the screen, going forward and Cleanup all cancel it, so results
 * from an older search are dropped. Forward stores the chosen device on the host and picks the
 * next screen from what that device supports.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Common.UI.Properties;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core;

namespace Quaneren.Common.UI.CallabexDiscovery.Screens
{
    /// <summary>
    /// The wizard's first screen: searches the network for the host's kind of CALLABEX device and
    /// lists what answers. Going on with a device opens its health (FinishDetection) when its
    /// address is reachable, else its IP configuration.
    /// </summary>
    public class Detection : Discovery
    {
        /// <summary>
        /// Only passed on to the FinishDetection or IpConfig screen that Forward opens.
        /// </summary>
        private readonly bool _allowDhcpUse;
        /// <summary>
        /// The newest search's source; callbacks compare their own source with it to tell whether
        /// their search is still current.
        /// </summary>
        private CancellationTokenSource _cancellationToken;
        private object _view;
        private bool _isDetecting;
        private DetectedDeviceContext _selectedDevice;
        private RelayCommand _detectCommand;

        public Detection(ICallabexDiscoveryHost host, bool allowDhcpUse = false)
            : base(host)
        {
            _allowDhcpUse = allowDhcpUse;
            // The first selector wraps a found device in a context tied to the wizard window; the
            // second maps a context back to its device.
            Devices = new CallabexNetworkSearchResults<DetectedDeviceContext>(d => new DetectedDeviceContext(d, WizardWindow), c => c.Device);
            // Forward's state is queried again when the multi-selection changes, not only when
            // SelectedDevice does.
            SelectedDevices.CollectionChanged += (sender, args) =>
            {
                RaisePropertyChanged(() => NavigateForwardEnabled);
                ForwardCommand.RaiseCanExecuteChanged();
            };
        }

        public override object View => _view ?? (_view = new DetectionView { DataContext = this });

        public override string Header => CallabexDiscoveryHost.DeviceType;

        public override bool CanNavigateBack => false;

        public override bool CanNavigateForward => true;

        public override bool CanFinish => false;

        public CallabexNetworkSearchResults<DetectedDeviceContext> Devices { get; }

        public DetectedDeviceContext SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                Set(() => SelectedDevice, ref _selectedDevice, value);
                RaisePropertyChanged(() => NavigateForwardEnabled);
                ForwardCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Every device chosen in the list; screens that allow several (CanMultiSelect) read this
        /// rather than SelectedDevice. The view keeps it in step with the list's selection.
        /// </summary>
        public ObservableCollection<DetectedDeviceContext> SelectedDevices { get; } = new ObservableCollection<DetectedDeviceContext>();

        public bool IsDetecting
        {
            get => _isDetecting;
            private set
            {
                Set(() => IsDetecting, ref _isDetecting, value);
                // DetectCommand's CanExecute reads IsDetecting, so the command is disabled while a
                // search runs.
                DetectCommand.RaiseCanExecuteChanged();
            }
        }

        public override bool NavigateForwardEnabled => SelectedDevice != null;

        public RelayCommand DetectCommand => _detectCommand ?? (_detectCommand = new RelayCommand(Detect, () => !IsDetecting));

        /// <summary>
        /// Each search starts from an empty list; devices are added as they answer.
        /// </summary>
        private void Detect()
        {
            // The local copy is captured by the callbacks below, so they stay tied to this search
            // even after _cancellationToken is replaced.
            _cancellationToken?.Cancel();
            var cancellationToken = new CancellationTokenSource();
            _cancellationToken = cancellationToken;

            // Old selections are cleared with the list so that no selection points at a device
            // from an earlier search.
            SelectedDevice = null;
            SelectedDevices.Clear();
            Devices.Clear();
            IsDetecting = true;

            // Captured here so that additions reported by the search can be sent back to this
            // dispatcher's thread.
            var dispatcher = Application.Current.Dispatcher;
            // An intermediate list of raw devices whose Add events are forwarded one by one to
            // Devices.
            var results = new CallabexNetworkSearchResults<CallabexUdpDevice>(d => d, d => d);
            results.Devices.CollectionChanged += (sender, args) =>
            {
                if (args.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                {
                    return;
                }

                foreach (CallabexUdpDevice device in args.NewItems)
                {
                    dispatcher.BeginInvoke((Action)(() =>
                    {
                        // Checked when the queued work runs, not when it is queued: if Detect
                        // restarts first, this search's source is already cancelled and the device
                        // stays out of the new list.
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            Devices.Add(device);
                        }
                    }));
                }
            };

            CallabexDiscoveryHelpers.FindCallabexDevicesAsync(CallabexDiscoveryHost.CallabexDiscoveryDeviceType, results, cancellationToken.Token)
                .ContinueWith(task => dispatcher.BeginInvoke((Action)(() =>
                {
                    // Only the current search clears IsDetecting. Example: a cancelled search that
                    // finishes after a restart would otherwise mark the new search as done.
                    if (_cancellationToken == cancellationToken)
                    {
                        IsDetecting = false;
                    }
                })));
        }

        public override void OnScreenShown(bool newScreen)
        {
            base.OnScreenShown(newScreen);
            // Each showing of the screen starts a fresh search and empties the list.
            Detect();
        }

        public override void OnScreenHidden()
        {
            CancelSearch();
            base.OnScreenHidden();
        }

        /// <summary>
        /// Stops a running search; devices found so far stay listed.
        /// </summary>
        protected void CancelSearch()
        {
            _cancellationToken?.Cancel();
            // Cleared at once; the cancelled search's continuation does nothing here once a newer
            // search has replaced it.
            IsDetecting = false;
        }

        /// <summary>
        /// Goes on with the chosen device as the wizard context does with a starting device.
        /// </summary>
        protected override void Forward()
        {
            if (SelectedDevice == null)
            {
                return;
            }

            // The search stops before leaving; the device goes on the host so the next screens can
            // read it.
            _cancellationToken?.Cancel();
            var device = SelectedDevice.Device;
            CallabexDiscoveryHost.SelectedDevice = device;

            // A reachable address goes to the health screen; otherwise a device that speaks the
            // discovery protocol gets IP configuration; otherwise an error names its category.
            if (device.IsIpAddressVisible())
            {
                NavigateToScreen(new FinishDetection(CallabexDiscoveryHost, true, CallabexDiscoveryHost.IsPartOfAnotherWizard, _allowDhcpUse));
            }
            else if (device.SupportsCallabexDiscoveryProtocol)
            {
                NavigateToScreen(new IpConfig(CallabexDiscoveryHost, SelectedDevice, true, false, null, _allowDhcpUse));
            }
            else
            {
                UniformMessageBox.ShowError(WizardWindow, string.Format(Resources.CallabexDiscoveryNotSuppprtedError, device.DeviceCategoryName));
            }
        }

        public override void Cleanup()
        {
            // Stops a running search when the screen is discarded.
            _cancellationToken?.Cancel();
            base.Cleanup();
        }
    }
}
