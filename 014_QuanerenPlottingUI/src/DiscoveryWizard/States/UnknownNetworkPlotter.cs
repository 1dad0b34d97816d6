/*
 * Asks for a name and a plotter type for a network connection whose type was not determined, then
 * passes the completed connection on to FinishNetwork. Activate takes the connection from the
 * state manager and pre-fills both fields. Next writes back a connection carrying the entered name
 * and type. Next is enabled only when both fields are filled.
 */
using System.Collections.Generic;
using Quaneren.Plotting.Connections;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.UI.Properties;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Plotting.UI.DiscoveryWizard.States {
    public class UnknownNetworkPlotter : State {
        private string _name;
        private string _type;
        public UnknownNetworkPlotter(IStateManager stateManager)
            : base(stateManager) {
        }

        public override void Activate() {
            // Next builds its result from this stored connection rather than reading the state
            // manager again.
            this.SelectedConnectionInfo = this.StateManager.SelectedConnectionInfo;
            this.RaisePropertyChanged(() => this.SelectedConnectionInfo);
            this.Name = this.SelectedConnectionInfo.Name;

            // Coming back from FinishNetwork keeps the type already chosen. A wizard that started
            // at Detection clears the type so the user has to pick one, and any other start keeps
            // the stored type name.
            if (this.StateManager.LastState.Name.Equals("FinishNetwork")) {
                this.Type = this.SelectedConnectionInfo.PlotterTypeName;
            }
            else if (this.StateManager.StartState.Name.Equals("Detection")) {
                this.Type = null;
            }
            else {
                this.Type = this.SelectedConnectionInfo.PlotterTypeName;
            }
        }

        public string Name {
            get {
                return this._name;
            }
            set {
                this.Set(() => this.Name, ref this._name, value);
                // Next is refreshed because whether it is enabled depends on the name.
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
            }
        }

        public ConnectionInfo SelectedConnectionInfo { get; private set; }

        public override string Title { get { return Resources.UnknownNetworkPlotterTitle; } }
        public override bool CanBack { get { return true; } }
        public override bool CanNext { get { return true; } }

        private void Back()
        {
            // QueryMachine, entered from here, goes straight back to the page that started the
            // query: Detection or the manual address page.
            this.StateManager.GoToState<QueryMachine>();
        }

        public override RelayCommand BackCommand {
            get {
                return this._backCommand
                    ?? (this._backCommand = new RelayCommand(this.Back));
            }
        }

        private void Next() {
            var plotterType = QuanerenPlotterTypeSupport.GetPlotterTypeFromString(this.Type);
            // With applies the entered name and the mapped type, and the result replaces the state
            // manager's connection so FinishNetwork can read it.
            this.StateManager.SelectedConnectionInfo = this.SelectedConnectionInfo.With(this.Name, plotterType: plotterType);
            this.StateManager.GoToState<FinishNetwork>();
        }

        private bool HasName() {
            return !string.IsNullOrWhiteSpace(this.Name);
        }

        private bool HasSelectedPlotter() {
            return !string.IsNullOrWhiteSpace(this.Type);
        }

        /// <summary>
        /// Both a type and a non-blank name are required before Next is enabled.
        /// </summary>
        private bool HasReqiredFields() {
            return this.HasSelectedPlotter() && this.HasName();
        }

        public override RelayCommand NextCommand
        {
            get {
                return this._nextCommand
                    ?? (this._nextCommand = new RelayCommand(this.Next, this.HasReqiredFields));
            }
        }

        private RelayCommand _backCommand;
        private RelayCommand _nextCommand;
    }
}
