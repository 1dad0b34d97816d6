using System.Windows.Controls;

namespace Quaneren.Presentation.Core.AutomaticCleanup.SimpleOptimize
{
  /// <summary>
  /// Interaction logic for SimpleOptimizeView.xaml
  /// </summary>
  public partial class SimpleOptimizeView : UserControl
  {
    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="SimpleOptimizeView"/> class.
    /// </summary>
    public SimpleOptimizeView()
    {
      // Loads the control's XAML layout.
      InitializeComponent();
    }
    #endregion
  }
}
