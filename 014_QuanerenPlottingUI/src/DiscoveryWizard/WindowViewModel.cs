/*
 * Acts as the state manager and navigation context for the discovery wizard. It holds one instance
 * of each page type and the data the pages share, such as the selected connection, queried machine
 * info, controller settings and mount points. GoToState deactivates the current page, activates
 * the new one and only then makes it Content, so during Activate CurrentState still names the page
 * being left. The window's Back and Next forward to the current page's commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core;
using Quaneren.Plotting.Connections;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.UI.DiscoveryWizard.States;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Plotting.UI.DiscoveryWizard
{
    public class WindowViewModel : ObservableObject, IStateManager, INavigationContext
    {
        private readonly ReadOnlyDictionary<Type, State> _states;
        private State _lastState;
        private State _startState;
        private State _content;
        private RelayCommand _cancelCommand;

        public WindowViewModel(IPresentationUnitSettings settingsSource, MachineVersionList versionList) {
            VersionList = versionList;
            SettingsSource = settingsSource;
            // Each page is created once, so fields a page sets persist across visits.
            _states = new ReadOnlyDictionary<Type, State>(new Dictionary<Type, State> {
                {
                    typeof(Start), new Start(this)
                }, {
                    typeof(Detection), new Detection(this)
                }, {
                    typeof(QueryMachine), new QueryMachine(this)
                }, {
                    typeof(UnknownNetworkPlotter), new UnknownNetworkPlotter(this)
                }, {
                    typeof(FinishNetwork), new FinishNetwork(this)
                }, {
                    typeof(Manual), new Manual(this)
                }, {
                    typeof(ManualTcpIp), new ManualTcpIp(this)
                }
            });
            // Makes Start the first Content, so Content, BackCommand and NextCommand are non-null
            // after construction.
            GoToState<Start>();
        }

        public void GoToState(Type type) {
            // A type not in the dictionary falls back to Start.
            var state = _states.ContainsKey(type) ? _states[type] : _states[typeof(Start)];

            _lastState = _content;
            if (_lastState != null) {
                _lastState.Deactivate();
                // _startState records the first page entered from Start, which is the path chosen
                // there. Going from Start to Start leaves it unchanged.
                if (_lastState.GetType() == typeof(Start) && state.GetType() != typeof(Start)) {
                    _startState = state;
                }
            }
            // Activate runs before Content changes, which lets a page inspect CurrentState to
            // learn where navigation came from.
            state.Activate();
            Content = state;
        }

        public void GoToState<T>() {
            GoToState(typeof(T));
        }

        public void GoToLastState() {
            GoToState(LastState);
        }

        /// <summary>
        /// Before the first navigation, or when nothing is recorded, these report Start.
        /// </summary>
        public Type CurrentState => _content == null ? typeof(Start) : _content.GetType();
        public Type LastState => _lastState == null ? typeof(Start) : _lastState.GetType();
        public Type StartState => _startState == null ? typeof(Start) : _startState.GetType();

        public IPresentationUnitSettings SettingsSource { get; }

        /// <summary>
        /// Deactivates the visible page before the base cleanup.
        /// </summary>
        public override void Cleanup() {
            _content?.Deactivate();
            base.Cleanup();
        }

        public State Content {
            get => _content;
            set => Set(() => Content, ref _content, value);
        }
        public ConnectionInfo SelectedConnectionInfo { get; set; }

        public QueryMachineInfoResult MachineInfo { get; set; }

        public QueryControllerSettingsResult ControllerSettings { get; set; }

        public MachineVersionList VersionList { get; set; }

        public Plotter SelectedPlotter { get; set; }

        public string OriginalName { get; set; }

        public List<MountPoint> MountPoints { get; set; }

        public System.Windows.Window DiscoveryWindow { get; set; }

        /// <summary>
        /// Clears the selected plotter and connection without navigating.
        /// </summary>
        private void Cancel() {
            SelectedPlotter = null;
            SelectedConnectionInfo = null;
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, false));
        /// <summary>
        /// Reads the current page's command each time it is accessed.
        /// </summary>
        public RelayCommand BackCommand => Content.BackCommand;
        public RelayCommand NextCommand => Content.NextCommand;
    }
}
