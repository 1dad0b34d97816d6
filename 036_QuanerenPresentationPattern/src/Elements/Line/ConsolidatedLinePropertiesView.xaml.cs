/*
 * Code-behind for the WPF view; its constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Line
{
  public partial class ConsolidatedLinePropertiesView : UserControl
  {
    public ConsolidatedLinePropertiesView()
    {
      InitializeComponent();
    }
  }
}
