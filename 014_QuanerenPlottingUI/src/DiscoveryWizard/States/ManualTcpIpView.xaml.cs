using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Plotting.UI.DiscoveryWizard.States
{
  /// <summary>
  /// Interaction logic for ManualTcpIpView.xaml
  /// </summary>
  public partial class ManualTcpIpView : UserControl
  {
    /// <summary>
    /// View for entering and verifying a TCP/IP address.
    /// </summary>
    public ManualTcpIpView()
    {
      InitializeComponent();
    }
  }
}
