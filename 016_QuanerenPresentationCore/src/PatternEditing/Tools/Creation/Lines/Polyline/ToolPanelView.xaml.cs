/*
 * Code-behind for the polyline tool's panel view, whose XTextBox and YTextBox the tool reads; the
 * constructor only loads the XAML content.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Lines.Polyline {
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
