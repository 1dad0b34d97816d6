using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformButtonTestView.xaml
/// </summary>
public partial class UniformButtonTestView : UserControl
{
    /// <summary>
    /// Builds the buttons declared in the XAML for theme previewing.
    /// </summary>
    public UniformButtonTestView()
    {
        InitializeComponent();
    }
}
