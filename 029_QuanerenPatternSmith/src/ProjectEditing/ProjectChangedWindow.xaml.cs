using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.ProjectEditing
{
  /// <summary>
  /// Interaction logic for ProjectChangedWindow.xaml
  /// </summary>
  public partial class ProjectChangedWindow : UniformWindow
  {
    /// <summary>
    /// Window for ProjectChangedDialog; all behaviour lives in that data context.
    /// </summary>
    public ProjectChangedWindow()
    {
      InitializeComponent();
    }

    /// <summary>
    /// A choice closes the window with a true result; its bound command records the action.
    /// </summary>
    private void Choice_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
    }
  }
}
