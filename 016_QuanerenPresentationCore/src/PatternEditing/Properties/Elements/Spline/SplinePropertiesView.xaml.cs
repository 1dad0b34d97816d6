/*
 * Code-behind for the spline properties view; the constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Spline
{
  public partial class SplinePropertiesView : UserControl
  {
    public SplinePropertiesView() {
      this.InitializeComponent();
    }
  }
}
