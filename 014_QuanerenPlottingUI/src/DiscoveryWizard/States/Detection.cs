/*
 * Runs plotter discovery when the page is activated and lets the user pick one of the results.
 * DetectPlotters starts a TCP/IP search and a Callabex discovery search at the same time, and both
 * share one cancellation token. Each ConnectionInfo found is added to Plotters on the UI thread as
 * it arrives. The chosen entry is written straight through to the state manager, and Next or
 * SelectAndAdvance then moves on to QueryMachine. The cancel/retry command either cancels the
 * running search or starts a fresh one, and leaving the page cancels any search still running.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Quaneren.Plotting.Channels;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.UI.DiscoveryWizard.States;
using Quaneren.Plotting.UI.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;

namespace Quaneren.Plotting.UI.DiscoveryWizard.States {
    public class Detection : State {
        public ObservableCollection<ConnectionInfo> Plotters { get; } = new ObservableCollection<ConnectionInfo>();

        public Detection(IStateManager stateManager)
            : base(stateManager) {
        }

        /// <summary>
        /// Both searches of one run share this source. It is replaced after every run and on
        /// deactivation, so the next run starts with a token that has not been cancelled.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();

        /// <summary>
        /// The current token is cancelled first so any search still using it stops, and only then
        /// is a new source installed for the next run.
        /// </summary>
        private void ResetCancellationTokenSource() {
            this._cts.Cancel();
            this._cts = new CancellationTokenSource();
        }

        private async void DetectPlotters() {
            // Setting the selection to null also clears the state manager's SelectedConnectionInfo
            // through the setter, so a pick from an earlier search does not carry over.
            this.Plotters.Clear();
            this.SelectedPlotter = null;
            this.IsSearching = true;

            // Both searches run concurrently. Results from either one are posted to the UI thread
            // before they are added to the bound Plotters collection.
            var tasks = new[]{
                PlotterFactory.FindTcpIpConnectionsAsync(_cts.Token, new Progress<ConnectionInfo>(i => {DispatcherHelper.CheckBeginInvokeOnUI(() => {
                    Plotters.Add(i);
                });})),
                CallabexDiscoveryDetection.FindPlotterConnectionsAsync(_cts.Token, new Progress<ConnectionInfo>(i => {DispatcherHelper.CheckBeginInvokeOnUI(() => {
                    Plotters.Add(i);
                });}))
            };

            // Both searches must finish before the token is replaced and searching is marked as
            // over.
            await Task.WhenAll(tasks);
            this.ResetCancellationTokenSource();
            this.IsSearching = false;
        }

        public override void Activate()
        {
            base.Activate();
            this.DetectPlotters();
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Cancels any search that is still running, so its results stop arriving after the
            // user has left the page.
            this.ResetCancellationTokenSource();
        }

        private ConnectionInfo _selectedPlotter;
        public ConnectionInfo SelectedPlotter {
            get {
                return this._selectedPlotter;
            }
            set {
                // Writing the pick to the state manager here is how the later states learn which
                // connection was chosen. NextCommand is refreshed because it is enabled only while
                // a plotter is selected.
                this.Set(() => this.SelectedPlotter, ref this._selectedPlotter, value);
                this.NextCommand.RaiseCanExecuteChanged();

                this.StateManager.SelectedConnectionInfo = value;
            }
        }

        private bool _isSearching;

        public bool IsSearching {
            get {
                return this._isSearching;
            }
            set {
                this.Set(() => this.IsSearching, ref this._isSearching, value);
                // CancelRetry branches on this flag, so its command state is refreshed whenever
                // the flag changes.
                this.CancelRetryCommand.RaiseCanExecuteChanged();
            }
        }

        public override string Title { get { return Resources.DiscoveryWizardDetectionStateTitle; } }
        public override bool CanBack { get { return true; } }
        public override bool CanNext { get { return true; } }

        private void Back() {
            this.StateManager.GoToState<Start>();
        }


        public override RelayCommand BackCommand {
            get {
                return this._backCommand
                    ?? (this._backCommand = new RelayCommand(this.Back));
            }
        }

        private void Next() {
            this.StateManager.GoToState<QueryMachine>();
        }

        private bool HasSelectedPlotter() {
            return this.SelectedPlotter != null;
        }

        public override RelayCommand NextCommand {
            get {
                return this._nextCommand
                    ?? (this._nextCommand = new RelayCommand(this.Next, this.HasSelectedPlotter));
            }
        }

        private void CancelRetry() {
            // While a search runs, this acts as Cancel: the running DetectPlotters gets past its
            // await, resets the token and clears IsSearching. Otherwise it acts as Retry, using a
            // fresh token.
            if (this.IsSearching) {
                this._cts.Cancel();
            }
            else {
                this.ResetCancellationTokenSource();
                this.DetectPlotters();
            }
        }

        public RelayCommand CancelRetryCommand
        {
            get {
                return this._cancelRetryCommand
                    ?? (this._cancelRetryCommand = new RelayCommand(this.CancelRetry));
            }
        }

        private void ManualConfigure() {
            this.StateManager.GoToState<ManualTcpIp>();
        }

        public RelayCommand ManualConfigureCommand
        {
            get {
                return this._manualConfigureCommand
                    ?? (this._manualConfigureCommand = new RelayCommand(this.ManualConfigure));
            }
        }

        public RelayCommand SelectAndAdvanceCommand
        {
            get {
                return this._selectAndAdvanceCommand
                    ?? (this._selectAndAdvanceCommand = new RelayCommand(this.SelectAndAdvance, this.HasSelectedPlotter));
            }
        }

        private void SelectAndAdvance() {
            this.Next();
        }


        private RelayCommand _backCommand;
        private RelayCommand _nextCommand;
        private RelayCommand _cancelRetryCommand;
        private RelayCommand _manualConfigureCommand;
        private RelayCommand _selectAndAdvanceCommand;
    }
}
