using System.Windows.Controls;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Configurations
{
  /// <summary>
  /// Interaction logic for ConfigurationItem.xaml
  /// </summary>
  public partial class ConfigurationItem : UserControl
  {
    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationItem"/> class.
    /// </summary>
    public ConfigurationItem()
    {
      // Loads the control's XAML layout; named elements are not available until this has run.
      InitializeComponent();
    }
    #endregion
  }
}
