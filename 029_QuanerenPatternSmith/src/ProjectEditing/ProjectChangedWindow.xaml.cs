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
  }
}
