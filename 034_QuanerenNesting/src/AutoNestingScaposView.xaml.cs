/*
 * Code-behind for a XAML view; its constructor only loads the markup.
 */
namespace Quaneren.Nesting
{
  //
  // AutoNestingScaposView class:
  //

  public partial class AutoNestingScaposView
  {
    //
    // Constructors:
    //

    public AutoNestingScaposView()
    {
      InitializeComponent();
    }
  }
}
