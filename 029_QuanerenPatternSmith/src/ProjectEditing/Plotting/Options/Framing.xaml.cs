/*
 * Code-behind for the framing options view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Plotting.Options
{
  public partial class Framing
  {
    public Framing()
    {
      InitializeComponent();
    }
  }
}
