/*
 * Code-behind for the line tool's panel view; its only logic is a constructor that loads the
 * XAML-defined content through InitializeComponent.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Lines.Line {
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for ToolPanelView.xaml
  /// </summary>
  public partial class ToolPanelView : UserControl {
  #region Constructors

#pragma warning disable IDE1006
    public  ToolPanelView() => InitializeComponent();       
#pragma warning restore IDE1006
  #endregion Constructors
  }
}
