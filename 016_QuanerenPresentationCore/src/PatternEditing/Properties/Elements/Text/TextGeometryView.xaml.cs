namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Text
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for TextGeometryView.xaml.
  /// </summary>
  public partial class TextGeometryView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TextGeometryView"/> class.
    /// </summary>
    public TextGeometryView()
    {
      // Loads the markup, which holds only an empty private panel named _sharedGroupPanel.
      this.InitializeComponent();
    }
  }
}
