using System.Windows.Controls;

namespace Quaneren.CadShotVision.Debugging
{
  /// <summary>
  /// Interaction logic for DebugRibbonView.xaml
  /// </summary>
  public partial class DebugRibbonView : UserControl
  {
    /// <summary>
    /// This view has no code beyond the generated initialization.
    /// </summary>
    public DebugRibbonView()
    {
      this.InitializeComponent();
    }
  }
}
