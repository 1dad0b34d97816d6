using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Plotting.UI.DiscoveryWizard.States
{
  /// <summary>
  /// Interaction logic for FinishNetworkView.xaml
  /// </summary>
  public partial class FinishNetworkView : UserControl
  {
    /// <summary>
    /// View for the name, plotter type and tool offsets of the finish state.
    /// </summary>
    public FinishNetworkView()
    {
      InitializeComponent();
    }
  }
}
