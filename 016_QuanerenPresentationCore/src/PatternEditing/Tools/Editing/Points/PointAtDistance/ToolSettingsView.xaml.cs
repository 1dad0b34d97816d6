/*
 * Code-behind for the point-at-distance settings view; its constructor just loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Points.PointAtDistance
{
  /// <summary>
  /// Interaction logic for ToolSettingsView.
  /// </summary>
  public partial class ToolSettingsView : UserControl
  {
    #region Constructors

    public ToolSettingsView()
    {
      InitializeComponent();
    }
    #endregion
  }
}
