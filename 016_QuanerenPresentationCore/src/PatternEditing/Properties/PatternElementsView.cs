namespace Quaneren.Presentation.Core.PatternEditing.Properties
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for PatternElementsView.xaml
  /// </summary>
  public partial class PatternElementsView : UserControl
  {
    public PatternElementsView()
    {
        this.InitializeComponent();
    }
  }
}
