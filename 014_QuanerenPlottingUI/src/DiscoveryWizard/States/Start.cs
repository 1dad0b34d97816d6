/*
 * Implements the wizard's opening state, offering two paths: automatic network detection or manual
 * TCP/IP entry. Each command is created on first access and only asks the state manager to switch
 * to the matching state; no data is held or passed along here.
 */
using Quaneren.Plotting.UI.DiscoveryWizard;
using Quaneren.Plotting.UI.Properties;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Plotting.UI.DiscoveryWizard.States
{
  public class Start : State
  {
    private RelayCommand _discoverNetworkPlotter;
    private RelayCommand _manualTcpIpCommand;

    public Start(IStateManager stateManager) : base(stateManager)
    {
    }

    public override string Title
    {
      get { return Quaneren.Plotting.UI.Properties.Resources.DiscoveryWizardStartStateTitle; }
    }

    private void DiscoverNetworkPlotter()
    {
      // Detection is entered with no parameters; anything it needs comes from the shared state
      // manager.
      StateManager.GoToState<Detection>();
    }

    /// <summary>
    /// Gets a command to detect the network plotter.
    /// </summary>
    public RelayCommand DiscoverNetworkPlotterCommand
    {
      // Created once on first access and reused, so the bound button always sees the same command.
      get { return _discoverNetworkPlotter ?? (_discoverNetworkPlotter = new RelayCommand(DiscoverNetworkPlotter)); }
    }

    private void ManualTcpIp()
    {
      StateManager.GoToState<ManualTcpIp>();
    }

    /// <summary>
    /// Gets a command to go to the manual TCP/IP entry.
    /// </summary>
    public RelayCommand ManualTcpIpCommand
    {
      get { return _manualTcpIpCommand ?? (_manualTcpIpCommand = new RelayCommand(ManualTcpIp)); }
    }
  }
}
