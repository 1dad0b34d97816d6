namespace Quaneren.Conversion.Dxf
{
  using Quaneren.Presentation.Core.Controls;

  public partial class DxfLoadOptionsWindow : UniformWindow
  {
    public DxfLoadOptionsWindow()
    {
      // This loads the window's XAML, which must happen before any of its elements are used.
      InitializeComponent();
    }
  }
}
