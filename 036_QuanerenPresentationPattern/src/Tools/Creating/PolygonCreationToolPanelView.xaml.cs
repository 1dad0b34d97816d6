/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
  using System.Windows.Controls;
  public partial class PolygonCreationToolPanelView : UserControl
  {
    public PolygonCreationToolPanelView()
    {
      InitializeComponent();
    }
  }
}
