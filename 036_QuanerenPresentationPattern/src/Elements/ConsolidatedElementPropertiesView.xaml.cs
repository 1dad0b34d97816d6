/*
 * Code-behind for the consolidated element properties view; its constructor only loads the
 * XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements
{
  /// <summary>
  /// Interaction logic for ConsolidatedElementPropertiesView.xaml
  /// </summary>
  public partial class ConsolidatedElementPropertiesView : UserControl
  {


    public ConsolidatedElementPropertiesView()
    {
      InitializeComponent();
    }


  }
}
