namespace Quaneren.Presentation.Core.PatternEditing.Properties
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for CommonProperties.xaml
  /// </summary>
  public partial class CommonProperties : UserControl
  {
    public CommonProperties()
    {
        this.InitializeComponent();
    }
  }
}
