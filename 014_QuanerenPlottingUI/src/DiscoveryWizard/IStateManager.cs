using System;
using System.Collections.Generic;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Plotting.UI.DiscoveryWizard
{
    /// <summary>
    /// The wizard host as its states see it: navigation between states and the data they hand on
    /// to each other and to the discovery dialog.
    /// </summary>
    public interface IStateManager
    {
        void GoToState(Type type);

        void GoToState<T>();

        void GoToLastState();

        Type CurrentState { get; }

        Type LastState { get; }

        Type StartState { get; }

        IPresentationUnitSettings SettingsSource { get; }

        ConnectionInfo SelectedConnectionInfo { get; set; }

        QueryMachineInfoResult MachineInfo { get; set; }

        QueryControllerSettingsResult ControllerSettings { get; set; }

        MachineVersionList VersionList { get; set; }

        Plotter SelectedPlotter { get; set; }

        string OriginalName { get; set; }

        List<MountPoint> MountPoints { get; set; }

        System.Windows.Window DiscoveryWindow { get; set; }

        void Cleanup();
    }
}
