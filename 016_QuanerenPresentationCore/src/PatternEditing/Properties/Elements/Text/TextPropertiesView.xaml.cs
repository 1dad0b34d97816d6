namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Text
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for TextPropertiesView.xaml.
  /// </summary>
  public partial class TextPropertiesView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TextPropertiesView"/> class.
    /// </summary>
    public TextPropertiesView()
    {
      // Loads the markup; this view declares no content of its own.
      this.InitializeComponent();
    }
  }
}
