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

    /// <summary>
    /// The OK button closes the dialog with a true result; Cancel closes it through IsCancel.
    /// </summary>
    private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      DialogResult = true;
    }
  }
}
