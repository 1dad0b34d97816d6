/*
 * Code-behind for a XAML view; its constructor only loads the markup.
 */
namespace Quaneren.Nesting
{
  //
  // AutoNestingStatisticsView class:
  //

  public partial class AutoNestingStatisticsView
  {
    //
    // Constructors:
    //

    public AutoNestingStatisticsView()
    {
      InitializeComponent();
    }
  }
}
