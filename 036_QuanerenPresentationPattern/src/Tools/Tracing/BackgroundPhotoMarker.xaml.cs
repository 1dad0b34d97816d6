/*
 * Code-behind for the background photo marker; the constructor loads its markup through
 * InitializeComponent.
 */
namespace Quaneren.Presentation.Pattern.Tools.Tracing
{
  public partial class BackgroundPhotoMarker
  {
    public BackgroundPhotoMarker()
    {
      InitializeComponent();
    }
  }
}
