using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Barcode
{
  /// <summary>
  /// The view used for obtaining the settings for the barcode creation tool.
  /// </summary>
  public partial class ToolSettingsView : UserControl
  {
    #region Constructors

    /// <summary>
    /// This view only holds the shared settings panel and adds no controls of its own.
    /// </summary>
    public ToolSettingsView()
    {
      InitializeComponent();
    }

    #endregion
  }
}
