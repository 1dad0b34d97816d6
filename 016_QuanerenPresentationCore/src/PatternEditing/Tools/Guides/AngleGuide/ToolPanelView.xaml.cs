using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.AngleGuide
{
  /// <summary>
  /// Interaction logic for ToolPanelView.xaml
  /// </summary>
  public partial class ToolPanelView
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ToolPanelView"/> class.
    /// </summary>
    public ToolPanelView()
    {
      // Loads the XAML markup; no other work is done here.
      InitializeComponent();
    }
  }
}
