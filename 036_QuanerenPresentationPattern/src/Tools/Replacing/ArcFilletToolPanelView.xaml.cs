/*
 * Code-behind for the arc fillet panel view; the constructor loads its markup through
 * InitializeComponent.
 */
namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
  public partial class ArcFilletToolPanelView
  {
    public ArcFilletToolPanelView()
    {
      InitializeComponent();
    }
  }
}
