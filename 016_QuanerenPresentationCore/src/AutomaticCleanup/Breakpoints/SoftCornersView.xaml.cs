using System.Windows.Controls;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Breakpoints
{
  /// <summary>
  /// Interaction logic for SoftCornersView.xaml
  /// </summary>
  public partial class SoftCornersView : UserControl
  {
    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="SoftCornersView"/> class.
    /// </summary>
    public SoftCornersView()
    {
      // Loads the control's XAML layout.
      InitializeComponent();
    }
    #endregion
  }
}
