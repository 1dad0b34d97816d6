using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
  /// <summary>
  /// Interaction logic for BezierGeometryView.xaml
  /// </summary>
  partial class BezierGeometryView
  {
    /// <summary>
    /// The XAML holds only an empty StackPanel; the content is built elsewhere.
    /// </summary>
    public BezierGeometryView()
    {
      InitializeComponent();
    }
  }

}
