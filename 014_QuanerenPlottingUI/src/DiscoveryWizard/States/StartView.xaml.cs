using System.Windows;
using System.Windows.Controls;
using Quaneren.Common.UI;

namespace Quaneren.Plotting.UI.DiscoveryWizard.States
{
  /// <summary>
  /// Interaction logic for StartView.xaml
  /// </summary>
  public partial class StartView : UserControl
  {
    /// <summary>
    /// View holding the discover and manual address buttons.
    /// </summary>
    public StartView()
    {
      InitializeComponent();
    }
  }
}
