using System.Windows.Controls;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Breakpoints
{
  /// <summary>
  /// Interaction logic for BreakpointDomainsView.xaml
  /// </summary>
  public partial class BreakpointDomainsView : UserControl
  {
    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="BreakpointDomainsView"/> class.
    /// </summary>
    public BreakpointDomainsView()
    {
      // Loads the control's XAML layout; it has no further code.
      InitializeComponent();
    }
    #endregion
  }
}
