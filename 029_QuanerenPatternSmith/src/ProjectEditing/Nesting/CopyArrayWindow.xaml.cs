/*
 * Code-behind for the copy-array window; it only loads the XAML-defined layout through
 * InitializeComponent.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Controls;
using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Nesting
{
  public partial class CopyArrayWindow : UniformWindow
  {
    public CopyArrayWindow()
    {
      InitializeComponent();
    }
  }
}
