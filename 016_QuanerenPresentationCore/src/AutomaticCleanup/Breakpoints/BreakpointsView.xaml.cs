using System.Windows.Controls;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Breakpoints
{
  /// <summary>
  /// Interaction logic for BreakpointsView.xaml
  /// </summary>
  public partial class BreakpointsView : UserControl
  {
    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="BreakpointsView"/> class.
    /// </summary>
    public BreakpointsView()
    {
      // Loads the control's XAML layout.
      InitializeComponent();
    }
    #endregion
  }
}
