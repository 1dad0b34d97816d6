using System.Windows.Controls;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Breakpoints
{
  /// <summary>
  /// Interaction logic for HardCornersView.xaml
  /// </summary>
  public partial class HardCornersView : UserControl
  {
    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="HardCornersView"/> class.
    /// </summary>
    public HardCornersView()
    {
      // Loads the control's XAML layout.
      InitializeComponent();
    }
    #endregion
  }
}
