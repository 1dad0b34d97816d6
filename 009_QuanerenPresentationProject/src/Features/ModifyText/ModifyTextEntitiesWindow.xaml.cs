using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Project.Features.ModifyText
{
  public partial class ModifyTextEntitiesWindow : UniformWindow
  {
    public ModifyTextEntitiesWindow()
    {
      // Loads the layout from the XAML, which holds only the shared group panel.
      InitializeComponent();
    }
  }
}
