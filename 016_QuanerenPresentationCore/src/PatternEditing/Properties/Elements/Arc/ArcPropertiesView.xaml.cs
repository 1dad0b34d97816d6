namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Arc
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for ArcPropertiesView.xaml.
  /// </summary>
  public partial class ArcPropertiesView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ArcPropertiesView"/> class.
    /// </summary>
    public ArcPropertiesView()
    {
      // Loads the markup; this view declares no content of its own.
      this.InitializeComponent();
    }
  }
}
