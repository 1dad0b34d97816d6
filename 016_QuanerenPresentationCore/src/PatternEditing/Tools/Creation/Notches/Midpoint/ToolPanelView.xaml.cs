namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.Midpoint
{
  using System.Windows;
  using System.Windows.Controls;


  /// <summary>
  /// Interaction logic for ToolPanelView.xaml
  /// </summary>
  public partial class ToolPanelView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ToolPanelView"/> class.
    /// </summary>
    public ToolPanelView()
    {
      InitializeComponent();
    }


    /// <summary>
    /// Empty handler; nothing in the markup shown refers to it.
    /// </summary>
    private void HeaderView_Loaded( object sender, RoutedEventArgs e )
    {
    }
  }
}
