using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Project.Features.ModifyText
{
  public partial class ModifyTextEntitiesWindow : UniformWindow
  {
    public ModifyTextEntitiesWindow()
    {
      // Loads the layout from the XAML: the filters and the new values in the shared group panel.
      InitializeComponent();
    }

    /// <summary>
    /// Accept closes the dialog with a true result; the accept command then applies the entered
    /// values to the items before ShowDialog returns.
    /// </summary>
    private void AcceptButton_OnClick(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
    }
  }
}
