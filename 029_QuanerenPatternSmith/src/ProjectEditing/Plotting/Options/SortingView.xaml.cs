/*
 * Code-behind for the horizontal/vertical sorting view; it only loads its XAML.
 */
using Quaneren.Core.Plotting.Sorting;
using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Plotting.Options
{
  public partial class HorizVertSorting
  {
    public HorizVertSorting()
    {
      InitializeComponent();
    }
  }
}
