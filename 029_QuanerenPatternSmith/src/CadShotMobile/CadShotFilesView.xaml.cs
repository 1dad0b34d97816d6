using System.Windows.Controls;

namespace Quaneren.PatternSmith.CadShotMobile
{
  /// <summary>
  /// Interaction logic for CadShotFilesView.xaml
  /// </summary>
  public partial class CadShotFilesView : UserControl
  {
    public CadShotFilesView()
    {
      InitializeComponent();
    }
  }
}
