using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Barcode
{
  /// <summary>
  /// Supplies the user interface for creating barcodes.
  /// </summary>
  public partial class ToolPanelView : UserControl
  {
    #region Constructors

    /// <summary>
    /// Panel bound to the tool; TextTextBox is focused when creation starts.
    /// </summary>
    public ToolPanelView()
    {
      InitializeComponent();
    }

    #endregion
  }
}
