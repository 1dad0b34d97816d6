using System.Windows.Controls;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Breakpoints
{
  /// <summary>
  /// Interaction logic for TransitionsView.xaml
  /// </summary>
  public partial class TransitionsView : UserControl
  {
    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="TransitionsView"/> class.
    /// </summary>
    public TransitionsView()
    {
      // Loads the control's XAML layout.
      InitializeComponent();
    }
    #endregion
  }
}
