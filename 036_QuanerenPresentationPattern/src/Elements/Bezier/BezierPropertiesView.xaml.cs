using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
  /// <summary>
  /// Interaction logic for BezierPropertiesView.xaml
  /// </summary>
  public partial class BezierPropertiesView : UserControl
  {
    /// <summary>
    /// The view is an empty UserControl.
    /// </summary>
    public BezierPropertiesView()
    {
      InitializeComponent();
    }
  }
}
