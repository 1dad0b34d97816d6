/*
 * Implements a wizard state whose only choices are the manual TCP/IP entry or going back. It keeps
 * no data of its own; its commands are created on first access and simply ask the state manager to
 * navigate.
 */
using Quaneren.Plotting.Connections;
using Quaneren.Plotting.UI.DiscoveryWizard;
using Quaneren.Plotting.UI.Properties;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Plotting.UI.DiscoveryWizard.States
{
  public class Manual : State
  {
    private RelayCommand _manualTcpIpCommand;
    private RelayCommand _backCommand;

    public Manual(IStateManager stateManager) : base(stateManager)
    {
    }

    public override string Title
    {
      get { return Quaneren.Plotting.UI.Properties.Resources.DiscoveryWizardManualStateTitle; }
    }

    public override bool CanBack
    {
      get { return true; }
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
      // Created on first access and then reused, so every binding gets the same command instance.
      get { return _manualTcpIpCommand ?? (_manualTcpIpCommand = new RelayCommand(ManualTcpIp)); }
    }

    private void Back()
    {
      // Returns to whichever state the manager recorded as the last one, not to a fixed state.
      StateManager.GoToLastState();
    }

    public override RelayCommand BackCommand
    {
      get { return _backCommand ?? (_backCommand = new RelayCommand(Back)); }
    }
  }
}
