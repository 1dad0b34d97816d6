/*
 * Code-behind for the recuts options view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Plotting.Options
{
  public partial class Recuts
  {
    public Recuts()
    {
      InitializeComponent();
    }
  }
}
