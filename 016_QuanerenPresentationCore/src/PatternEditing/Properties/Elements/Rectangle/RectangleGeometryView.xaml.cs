/*
 * Code-behind for the rectangle geometry view; its constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Rectangle
{
  public partial class RectangleGeometryView : UserControl
  {
    public RectangleGeometryView()
    {
      this.InitializeComponent();
    }
  }
}
