namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Arc
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for ArcGeometryView.xaml.
  /// </summary>
  public partial class ArcGeometryView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ArcGeometryView"/> class.
    /// </summary>
    public ArcGeometryView()
    {
      // Loads the markup, which holds only an empty private panel named _sharedGroupPanel.
      this.InitializeComponent();
    }
  }
}
