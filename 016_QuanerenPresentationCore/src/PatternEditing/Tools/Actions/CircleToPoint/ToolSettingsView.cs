/*
 * Code-behind for a WPF user control whose constructor only loads the layout generated from its
 * markup.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.CircleToPoint
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for ToolSettingsView.xaml
  /// </summary>
  public partial class ToolSettingsView : UserControl
  {
    public ToolSettingsView()
    {
        this.InitializeComponent();
    }
  }
}
