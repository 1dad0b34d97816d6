/*
 * Code-behind for the custom plot data window; it only loads the window's XAML.
 */
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Plotting.CustomData
{
  public partial class CustomPlotDataWindow : UniformWindow
  {
    public CustomPlotDataWindow()
    {
      InitializeComponent();
    }
  }
}
