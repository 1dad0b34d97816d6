/*
 * Code-behind for the rectangle element view; the constructor only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Rectangle
{
  public partial class RectangleElementView : UserControl
  {
    public RectangleElementView()
    {
      this.InitializeComponent();
    }
  }
}
