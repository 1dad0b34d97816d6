using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.AngleGuide
{
  /// <summary>
  /// Interaction logic for ToolSettingsView.xaml
  /// </summary>
  public partial class ToolSettingsView
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ToolSettingsView"/> class.
    /// </summary>
    public ToolSettingsView()
    {
      // Loads the XAML markup; no other work is done here.
      InitializeComponent();
    }
  }
}
