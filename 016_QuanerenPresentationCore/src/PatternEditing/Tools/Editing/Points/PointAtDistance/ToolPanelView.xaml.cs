/*
 * Code-behind for the point-at-distance tool panel; the constructor only loads the XAML-defined
 * content, so layout and bindings live in the markup.
 */
using System.Windows;
using System.Windows.Controls;

using Quaneren.Presentation.Core.Controls;

using GalaSoft.MvvmLight;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Points.PointAtDistance
{
  /// <summary>
  /// Interaction logic for ToolPanelView.
  /// </summary>
  public partial class ToolPanelView : UserControl
  {
    #region Constructors

    public ToolPanelView()
    {
      InitializeComponent();
    }
    #endregion
  }
}
