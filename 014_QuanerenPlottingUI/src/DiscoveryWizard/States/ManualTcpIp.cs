/*
 * Lets the user enter a plotter's name, type and IPv4 address by hand, test that address, and
 * build a TCP/IP connection for the QueryMachine step. Activate pre-fills the fields from the
 * state manager's current connection. Verify pings the address and, when there is a reply, queries
 * the machine. It fills an empty name or type from the answer and shows the text returned by
 * GetMessageFromCompletedConnectionTest. The port stays -1 until a probe or an existing connection
 * sets it. Next resolves it the same way TestConnection does, using 9023 with a serial number when
 * a Callabex table controller answers and 23 otherwise, and picks the connection kind from that
 * port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Plotting.Connections;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.UI.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Presentation.Core;

namespace Quaneren.Plotting.UI.DiscoveryWizard.States {
    public class ManualTcpIp : State {
        /// <summary>
        /// Matches four dotted decimal octets, each from 0 to 255. IsAddress applies further checks
        /// on the octets.
        /// </summary>
        private static readonly Regex Ip4Expression = new Regex(@"\b(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\b");
        private string _name;
        private string _type;
        /// <summary>
        /// Default value of the address field. It passes IsAddress, so Verify is available as soon
        /// as the page opens.
        /// </summary>
        private string _address = "192.168.1.1";
        /// <summary>
        /// -1 means "port not known yet"; TestConnection and Next then probe for a Callabex table
        /// controller to choose 9023 or 23.
        /// </summary>
        private int _port = -1;
        /// <summary>
        /// Set only by a Callabex probe. A non-empty value makes Next build a Kinematix connection.
        /// </summary>
        private string _kinematixSerialNumber;

        public ManualTcpIp(IStateManager stateManager)
            : base(stateManager) {
        }

        public override void Activate() {
            var connectionInfo = this.StateManager.SelectedConnectionInfo;

            if (connectionInfo != null) {
                this.Name = connectionInfo.Name;
                // An Unknown type leaves the field empty, so the user or Verify has to supply it.
                if (connectionInfo.PlotterType != QuanerenPlotterType.Unknown)
                    this.Type = connectionInfo.PlotterTypeName;

                var tcpEndpoint = connectionInfo.ChannelInfo as TcpIPChannelInfo;
                if (tcpEndpoint != null) {
                    this.Address = tcpEndpoint.Address;
                    // The port is assigned after Address because the Address setter resets the
                    // port to -1 whenever the address changes.
                    this._port = tcpEndpoint.Port;
                }
            }
        }

        public override string Title { get { return Resources.ConfigureTcpIpPlotterHeader; } }
        public override bool CanBack { get { return true; } }
        public override bool CanNext { get { return true; } }

        public string Name {
            get {
                return this._name;
            }
            set {
                this.Set(() => this.Name, ref this._name, value);
                this.NextCommand.RaiseCanExecuteChanged();
            }
        }

        public IEnumerable<string> Types {
            get {
                return QuanerenPlotterTypeSupport.GetSupportedPlotterNames();
            }
        }

        public string Type {
            get {
                return this._type;
            }
            set {
                this.Set(() => this.Type, ref this._type, value);
                this.NextCommand.RaiseCanExecuteChanged();
            }
        }

        public string Address {
            get {
                return this._address;
            }
            set {
                // Only a real change resets the port, so entering the same address again keeps a
                // port that was already probed. A new address has to be probed again by Verify or
                // Next.
                if (this._address != value) {
                    this._port = -1;
                    this.Set(() => this.Address, ref this._address, value);
                    this.NextCommand.RaiseCanExecuteChanged();
                    this.RaisePropertyChanged(() => this.InvalidAddress);
                }
            }
        }

        public static bool IsAddress(string address) {
            if (string.IsNullOrWhiteSpace(address)) {
                return false;
            }
            var match = Ip4Expression.Match(address);
            if (!match.Success) {
                return false;
            }
            // The octets are compared as text against the input split on dots.
            var addresses = address.Split('.');
            return addresses[0] != "127"
                   && addresses[3] != "0"
                   && addresses[3] != "255";
        }

        public bool InvalidAddress {
            get {
                return !IsAddress(this.Address);
            }
        }

        private bool HasName() {
            return !string.IsNullOrWhiteSpace(this.Name);
        }

        /// <summary>
        /// Pings the address and queries the machine on the given port only when the ping succeeds.
        /// onCompleted receives the query task, the port used, any Kinematix serial number and the
        /// ping result. On a failed or cancelled ping it is called at once with a null task, the
        /// port unchanged and no serial number.
        /// </summary>
        public static void TestConnection(string address, int tcpPort, Action<QueryMachineInfoTask, int, string, PingCompletedEventArgs> onCompleted) {
            Ping pingSender = new Ping();

            // Create a buffer of 32 bytes of data to be transmitted.
            byte[] buffer = Encoding.ASCII.GetBytes("Quaneren Discovery Wizard Ping");
            // TTL of 64, with the don't-fragment flag set.
            PingOptions pingOptions = new PingOptions(64, true);

            System.Threading.AutoResetEvent waiter = new System.Threading.AutoResetEvent(false);
            pingSender.PingCompleted += (s, e) => {
                if (e.Cancelled || e.Reply == null || e.Reply.Status != IPStatus.Success) {
                    // No machine query is made when the host did not answer the ping.
                    onCompleted?.Invoke(null, tcpPort, null, e);
                    return;
                }

                string kinematixSerialNumber = null;
                // An unknown port is resolved inside the ping callback, so the Callabex probe only
                // runs for hosts that answered the ping.
                if (tcpPort == -1) {
                    var callabex = CallabexDiscoveryHelpers.FindCallabexDevice<CallabexTableController>(address, CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexTableController);

                    if (callabex != null) {
                        kinematixSerialNumber = callabex.SerialNumber;
                        tcpPort = 9023;
                    }
                    else {
                        tcpPort = 23;
                    }
                }
                // Tool offsets are not requested, because only the machine information is needed
                // to check the connection.
                var task = QueryMachineInfoTask.Create(new TcpIPChannelInfo(address, tcpPort), queryToolOffsets: false);
                if (onCompleted != null) {
                    // onCompleted runs after the query task finishes and receives its result
                    // together with the port that was actually used.
                    task.ContinueWith(t => onCompleted(t.Result, tcpPort, kinematixSerialNumber, e));
                }
            };

            // Sends the ping asynchronously with a 12000 ms timeout; the handler above does all
            // the further work.
            pingSender.SendAsync(address, 12000, buffer, pingOptions, waiter);
        }



        /// <summary>
        /// Turns a finished test into a message. Cancellation, an error and a missing reply are
        /// checked before the reply status. A successful ping still reports a query exception or
        /// unsupported machine info, and with no query task at all it counts as success.
        /// </summary>
        public static string GetMessageFromCompletedConnectionTest(QueryMachineInfoTask q, PingCompletedEventArgs e) {
            if (e.Cancelled) {
                return Resources.VerificationWasCanceled;
            }

            if (e.Error != null) {
                return string.Format(Resources.VerificationError, e.Error);
            }

            if (e.Reply == null) {
                return Resources.VerificationInternalError;
            }

            switch (e.Reply.Status) {
                case IPStatus.Success:
                    if (q != null) {
                        if (q.OperationException != null) {
                            return q.OperationException.Message;
                        }

                        if (q.QueryResult == null || !q.QueryResult.IsQueryMachineSupported) {
                            return Resources.SuccesButMachineInfoNotSupported;
                        }
                    }

                    return Resources.VerificationSuccess;

                case IPStatus.DestinationNetworkUnreachable:
                    return Resources.DestinationNetworkUnreachable;

                case IPStatus.DestinationHostUnreachable:
                    return Resources.DestinationHostUnreachable;

                case IPStatus.DestinationProtocolUnreachable:
                    return Resources.DestinationProtocolUnreachable;

                case IPStatus.DestinationPortUnreachable:
                    return Resources.DestinationPortUnreachable;

                case IPStatus.NoResources:
                    return Resources.NoResources;

                case IPStatus.BadOption:
                    return Resources.BadOption;

                case IPStatus.HardwareError:
                    return Resources.HardwareError;

                case IPStatus.PacketTooBig:
                    return Resources.PacketTooBig;

                case IPStatus.TimedOut:
                    return Resources.TimedOut;

                case IPStatus.BadRoute:
                    return Resources.BadRoute;

                case IPStatus.TtlExpired:
                    return Resources.TtlExpired;

                case IPStatus.TtlReassemblyTimeExceeded:
                    return Resources.TtlReassemblyTimeExceeded;

                case IPStatus.ParameterProblem:
                    return Resources.ParameterProblem;

                case IPStatus.SourceQuench:
                    return Resources.SourceQuench;

                case IPStatus.BadDestination:
                    return Resources.BadDestination;

                case IPStatus.DestinationUnreachable:
                    return Resources.DestinationUnreachable;

                case IPStatus.TimeExceeded:
                    return Resources.TimeExceeded;

                case IPStatus.BadHeader:
                    return Resources.BadHeader;

                case IPStatus.UnrecognizedNextHeader:
                    return Resources.UnrecognizedNextHeader;

                case IPStatus.IcmpError:
                    return Resources.IcmpError;

                case IPStatus.DestinationScopeMismatch:
                    return Resources.DestinationScopeMismatch;

                case IPStatus.Unknown:
                default:
                    return Resources.UnknownError;
            }
        }

        private bool _isVerifying;

        public bool IsVerifying {
            get {
                return this._isVerifying;
            }
            set {
                // Verify is disabled while a test runs, and Next and Back also check this flag.
                this.Set(() => this.IsVerifying, ref this._isVerifying, value);
                this.VerifyCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Runs the test off the calling thread. IsVerifying stays set until the result message has
        /// been shown.
        /// </summary>
        private void Verify() {
            this.IsVerifying = true;
            Task.Factory.StartNew(() => {
                TestConnection(this._address, this._port, (q, p, kmxSn, e) => {
                    // The probed port and serial number are kept only when both the ping and the
                    // machine query succeeded. A failed test leaves the port as it was, for Next
                    // to resolve.
                    if (e.Reply != null && e.Reply.Status == IPStatus.Success && q != null && q.OperationException == null) {
                        this._port = p;
                        this._kinematixSerialNumber = kmxSn;
                    }

                    if (q != null && q.QueryResult != null) {
                        // Answers from the machine only fill fields the user left empty, so text
                        // already entered is not overwritten.
                        if (!this.HasName()) {
                            this.Name = q.QueryResult.ProductName;
                        }

                        // Here HasSelectedPlotter means that a type has already been entered.
                        if (!this.HasSelectedPlotter()) {
                            var type = QuanerenPlotterType.Unknown;
                            // The product name is tried first; the reported PlotterType is the
                            // fallback when the name maps to Unknown.
                            if (!string.IsNullOrEmpty(q.QueryResult.ProductName)) {
                                type = QuanerenPlotterTypeSupport.GetPlotterTypeFromString(q.QueryResult.ProductName);
                            }
                            if (type == QuanerenPlotterType.Unknown) {
                                type = q.QueryResult.PlotterType;
                            }
                            this.Type = QuanerenPlotterTypeSupport.GetName(type);
                        }
                    }

                    // The message is shown for every outcome, success or failure, before verifying
                    // ends.
                    UniformMessageBox.ShowInformation(this.StateManager.DiscoveryWindow, GetMessageFromCompletedConnectionTest(q, e));
                    this.IsVerifying = false;
                });
            });
        }

        private bool CanVerify() {
            return !this.InvalidAddress && !this._isVerifying;
        }

        private RelayCommand _verifyCommand;

        
        public RelayCommand VerifyCommand {
            get {
                return this._verifyCommand
                    ?? (this._verifyCommand = new RelayCommand(this.Verify, this.CanVerify));
            }
        }

        private void VerifyKeyDown(KeyEventArgs e) {
            // Pressing Return starts the same test as the Verify button, under the same
            // conditions.
            if (e.Key != Key.Return || !this.CanVerify()) {
                return;
            }

            this.Verify();
        }

        private RelayCommand<KeyEventArgs> _verifyKeyDownCommand;

        public RelayCommand<KeyEventArgs> VerifyKeyDownCommand {
            get {
                return this._verifyKeyDownCommand
                    ?? (this._verifyKeyDownCommand = new RelayCommand<KeyEventArgs>(this.VerifyKeyDown));
            }
        }

        private void Next() {
            QuanerenController quanerenController;

            // A port of -1 means no test or existing connection has set it, so the Callabex probe
            // is repeated here. Otherwise port 9023 is taken as a Kinematix controller, and any
            // other port, such as 23, as not Kinematix.
            if (this._port == -1) {
                var callabex = CallabexDiscoveryHelpers.FindCallabexDevice<CallabexTableController>(this._address, CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexTableController);

                if (callabex != null) {
                    this._port = 9023;
                    this._kinematixSerialNumber = callabex.SerialNumber;
                    quanerenController = QuanerenController.Kinematix;
                }
                else {
                    this._port = 23;
                    quanerenController = QuanerenController.NotKinematix;
                }
            }
            else if (this._port == 9023) {
                quanerenController = QuanerenController.Kinematix;
            }
            else {
                quanerenController = QuanerenController.NotKinematix;
            }

            // The type name chosen in the list is mapped back to its enum value.
            var plotterType = QuanerenPlotterTypeSupport.GetPlotterTypeFromString(this.Type);
            var channelInfo = new TcpIPChannelInfo(this._address, this._port);

            // A serial number is only set by a Callabex probe, so its presence chooses the
            // Kinematix setup.
            this.StateManager.SelectedConnectionInfo = string.IsNullOrEmpty(this._kinematixSerialNumber)
                ? ConnectionInfo.BuildFromManualSetup(this.Name, channelInfo, plotterType, quanerenController)
                : ConnectionInfo.BuildFromManualKinematixPlotterSetup(this.Name, this._kinematixSerialNumber, channelInfo, plotterType);

            this.StateManager.GoToState<QueryMachine>();
        }

        private bool HasSelectedPlotter() {
            return !string.IsNullOrWhiteSpace(this.Type);
        }

        private bool CanGoFinish() {
            // Next needs a valid address, a name, a type, and no test in progress.
            return !this.InvalidAddress && this.HasName() && this.HasSelectedPlotter() && !this.IsVerifying;
        }

        public override RelayCommand NextCommand {
            get {
                return this._nextCommand
                    ?? (this._nextCommand = new RelayCommand(this.Next, this.CanGoFinish));
            }
        }

        private void Back() {
            this.StateManager.GoToState<Start>();
        }

        private bool CanGoBack() {
            // Leaving is blocked while a test runs, because the test's callback still writes to
            // this page's fields.
            return !this.IsVerifying;
        }

        public override RelayCommand BackCommand {
            get {
                return this._backCommand
                    ?? (this._backCommand = new RelayCommand(this.Back, this.CanGoBack));
            }
        }

        private RelayCommand _backCommand;

        private RelayCommand _nextCommand;
    }
}
