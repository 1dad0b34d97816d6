using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Plotting.UI.DiscoveryWizard.States
{
  /// <summary>
  /// Interaction logic for DetectionView.xaml
  /// </summary>
  public partial class DetectionView : UserControl
  {
    /// <summary>
    /// View showing detection progress and the retry or configure choices.
    /// </summary>
    public DetectionView()
    {
      InitializeComponent();
    }
  }
}
