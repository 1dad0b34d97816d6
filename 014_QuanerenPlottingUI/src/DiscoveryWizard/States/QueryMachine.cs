/*
 * Drives the wizard page that queries the selected connection for machine information and, when
 * the machine reports a Callabex controller, chains a second query for controller settings.
 * Activate starts the first task. Its continuation runs on the UI synchronization context and then
 * does one of three things: starts the settings task, moves forward through NextCommand, or
 * reports an error and goes back. Next reads both task results, stores them on the shared state
 * manager and picks the final page from the plotter type. IsLoading gates Back and Next, so every
 * continuation clears it before executing either command.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Plotting.Connections;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.UI.Properties;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Plotting.UI.DiscoveryWizard.States
{
    /// <summary>
    /// Reads machine info and, for a Callabex controller, controller settings, then chooses the
    /// next page from the results.
    /// </summary>
    public class QueryMachine : State
    {
        /// <summary>
        /// Kept after completion so Next and Cancel can read its result object, and reassigned on
        /// each forward activation.
        /// </summary>
        private Task<QueryMachineInfoTask> _machineInfoTask;
        /// <summary>
        /// Stays null unless the machine is a Callabex controller. Next treats a non-null task as
        /// meaning settings must be present.
        /// </summary>
        private Task<QueryControllerSettingsTask> _querySettingsTask;
        /// <summary>
        /// The page that was current when this one was entered going forward, and the page Back
        /// returns to.
        /// </summary>
        private System.Type _backState;
        private bool _isLoading;
        private RelayCommand _backCommand;
        private RelayCommand _nextCommand;
        private RelayCommand _cancelCommand;
        private int _queryProgressMax;
        private int _queryProgress;
        public override string Title { get; } = Resources.LoadingPlotterInformation;

        public QueryMachine(IStateManager stateManager) : base(stateManager) {
        }

        public int QueryProgressMax {
            get => _queryProgressMax;
            set {
                if (Set(() => QueryProgressMax, ref _queryProgressMax, value)) {
                    RaisePropertyChanged (() => SurpassedMaxQuery);
                }
            }
        }

        public int QueryProgress {
            get => _queryProgress;
            set {
                if (Set(() => QueryProgress, ref _queryProgress, value)) {
                    RaisePropertyChanged (() => SurpassedMaxQuery);
                }
            }
        }

        /// <summary>
        /// Both progress setters raise a change for this value. For example, with a max of 5 events
        /// it becomes true once event 5 is reported, and it is already true when the max is 0.
        /// </summary>
        public bool SurpassedMaxQuery => QueryProgress >= QueryProgressMax;

        public override void Activate() {
            base.Activate();
            // Activate runs before the state manager swaps Content, so CurrentState is still the
            // page being left. Arriving from either result page means Back was pressed there, so
            // the query is skipped and navigation continues back to the recorded _backState.
            if (StateManager.CurrentState == typeof(FinishNetwork) || StateManager.CurrentState == typeof(UnknownNetworkPlotter)) {
                IsLoading = false;
                // Deferred through the dispatcher so the GoToState call that activated this page
                // finishes setting Content before Back starts another navigation.
                Dispatcher.CurrentDispatcher.BeginInvoke(((Action)(Back)));
                return;
            }
            QueryProgressMax = QueryMachineInfoTask.GetNumberOfEvents(StateManager.SelectedConnectionInfo.ChannelInfo, true);
            _backState = StateManager.CurrentState;
            // Cleared so that Next does not pick up a settings result from an earlier Callabex run
            // for a machine that is not one.
            _querySettingsTask = null;
            _machineInfoTask = QueryMachineInfoTask.Create(StateManager.SelectedConnectionInfo.ChannelInfo, true, QueryInfoEvent);
            // Continuing on the UI synchronization context lets the handler show message boxes and
            // change bound properties. Activate therefore has to run on the UI thread, where that
            // context exists.
            _machineInfoTask.ContinueWith(MachineInfoCompleted, TaskScheduler.FromCurrentSynchronizationContext());
            // Disables Back and Next until a continuation clears it.
            IsLoading = true;
        }

        /// <summary>
        /// Raised by the query task with the number of the event just reached, and drives
        /// QueryProgress.
        /// </summary>
        private void QueryInfoEvent(object sender, EventArgs<int> eventNumber) {
            QueryProgress = eventNumber.Value;
        }

        /// <summary>
        /// Checks in a fixed order: an operation exception, then a missing or cancelled result,
        /// then an empty result. Each path clears IsLoading first because an MvvmLight RelayCommand
        /// runs its action only when CanExecute, here IsNotLoading, returns true.
        /// </summary>
        private void MachineInfoCompleted(Task<QueryMachineInfoTask> task) {
            var result = task.Result;
            if (result?.OperationException != null) {
                IsLoading = false;
                // show errors
                UniformMessageBox.ShowError(StateManager.DiscoveryWindow, result.OperationException.Message, MessageBoxButton.OK, null);
                BackCommand.Execute(null);
                return;
            }

            if (result == null || result.CancelToken.IsCancellationRequested) {
                IsLoading = false;
                BackCommand.Execute(null);
                return;
            }
            var query = result.QueryResult;
            if (!result.AnyQueryResults || query == null) {
                IsLoading = false;
                // show error message saying the request failed.
                UniformMessageBox.ShowError(StateManager.DiscoveryWindow, string.Format(Resources.QueryControllerSettingsFailed, "QUERY_MACHINE_INFO"), MessageBoxButton.OK, null);
                BackCommand.Execute(null);
                return;
            }

            // continue with the rest of the actions to setup the plotter connection
            if (query.IsCallabexController) {
                // IsLoading stays true while this second query runs, so Back and Next remain
                // disabled until QuerySettingsCompleted.
                _querySettingsTask = QueryControllerSettingsTask.Create(StateManager.SelectedConnectionInfo.ChannelInfo);
                _querySettingsTask.ContinueWith(QuerySettingsCompleted, TaskScheduler.FromCurrentSynchronizationContext());
            } else {
                IsLoading = false;
                NextCommand.Execute(null);
            }
        }

        private void QuerySettingsCompleted(Task<QueryControllerSettingsTask> task) {
            // Cleared up front so whichever command runs next is allowed to execute.
            IsLoading = false;
            var result = task.Result;
            if (result?.OperationException != null) {
                // show errors
                UniformMessageBox.ShowError(StateManager.DiscoveryWindow, result.OperationException.Message, MessageBoxButton.OK, null);
                BackCommand.Execute(null);
                return;
            }

            if (result == null || result.CancelToken.IsCancellationRequested) {
                BackCommand.Execute(null);
                return;
            }

            if (result.AnyQueryResults && result.QueryResult != null) {
            } else {
                IsLoading = false;
                // else show error message saying the request failed.
                UniformMessageBox.ShowError(StateManager.DiscoveryWindow, string.Format(Resources.QueryControllerSettingsFailed, "QUERY_CONTROLLER_SETTINGS"), MessageBoxButton.OK, null);
                BackCommand.Execute(null);
                return;
            }

            // Reached only when the settings query returned a result.
            NextCommand.Execute(null);
        }

        public bool IsLoading {
            get => _isLoading;
            set {
                Set(() => IsLoading, ref _isLoading, value);
                // Only the change to not loading notifies the cancel command.
                if (!_isLoading) {
                    CancelCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private bool IsNotLoading() {
            return !IsLoading; 
        }

        public override bool CanBack => true;

        /// <summary>
        /// Clears both query results before leaving so pages reached by Back do not see data from
        /// this query. Going through the application dispatcher also makes the navigation happen
        /// after the current handler returns.
        /// </summary>
        private void Back() {
            Application.Current.Dispatcher?.BeginInvoke((Action)(() => {
                StateManager.MachineInfo = null;
                StateManager.ControllerSettings = null;
                StateManager.GoToState(_backState);
            }));
        }

        public override RelayCommand BackCommand => _backCommand ?? (_backCommand = new RelayCommand(Back, IsNotLoading, false));
        public override bool CanNext => true;

        /// <summary>
        /// Validates the stored machine info in order (missing result, required PatternSmith
        /// upgrade, required firmware update) and returns to the previous page on the first
        /// failure. It calls Back directly, so these exits do not depend on CanExecute.
        /// </summary>
        private void Next() {
            StateManager.MachineInfo = null;
            StateManager.ControllerSettings = null;
            // get the matched state
            var plotterType = StateManager.SelectedConnectionInfo.PlotterType;

            if (_machineInfoTask != null) {
                var result = _machineInfoTask.Result.QueryResult;
                if (result == null) {
                    UniformMessageBox.ShowError(StateManager.DiscoveryWindow, Resources.NoMountPointsErrorMessage, MessageBoxButton.OK, null);
                    Back();
                    return;
                }
                if (result.PatternSmithUpgradeIsRequired) {
                    UniformMessageBox.ShowError(StateManager.DiscoveryWindow, Resources.PatternSmithTooOldForPlotter, MessageBoxButton.OK, null);
                    Back();
                    return;
                }
                if (result.FirmwareUpdateIsRequired) {
                    UniformMessageBox.ShowError(StateManager.DiscoveryWindow, Resources.FirmwareNoLongerSupported, MessageBoxButton.OK, null);
                    Back();
                    return;
                }
                StateManager.MachineInfo = result;
                
                plotterType = result.PlotterType;

                // Mount points are dropped for a non-Callabex machine that reports extra tech tool
                // offsets. For a Callabex controller they are dropped below once settings are
                // read.
                if (!result.IsCallabexController && result.HasExtraTechToolOffsets) {
                    StateManager.MountPoints = null;
                }
            }

            if (_querySettingsTask != null) {
                StateManager.ControllerSettings = _querySettingsTask.Result.QueryResult;
                if (StateManager.ControllerSettings == null) {
                    UniformMessageBox.ShowError(StateManager.DiscoveryWindow, string.Format(Resources.QueryControllerSettingsFailed, "QUERY_CONTROLLER_SETTINGS"), MessageBoxButton.OK, null);
                    Back();
                    return;
                }
                StateManager.MountPoints = null;
            }

            // An Unknown type, whether from the machine or from the connection when no query ran,
            // sends the wizard to UnknownNetworkPlotter; any other type goes to FinishNetwork.
            if (plotterType == QuanerenPlotterType.Unknown) {
                StateManager.GoToState<UnknownNetworkPlotter>();
            } else {
                StateManager.GoToState<FinishNetwork>();
            }
        }

        public override RelayCommand NextCommand => _nextCommand ?? (_nextCommand = new RelayCommand(Next, IsNotLoading, false));

        /// <summary>
        /// Requests cancellation on each query that was started. The completion handlers then see
        /// IsCancellationRequested and go back.
        /// </summary>
        private void Cancel() {
            _machineInfoTask?.Result.CancelToken.Cancel();
            _querySettingsTask?.Result.CancelToken.Cancel();
        }

        /// <summary>
        /// Built without a CanExecute predicate, so it stays enabled even while loading.
        /// </summary>
        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, false));
    }
}
