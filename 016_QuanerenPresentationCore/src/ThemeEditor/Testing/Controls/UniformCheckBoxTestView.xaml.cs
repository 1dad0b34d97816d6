using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformCheckBoxTestView.xaml
/// </summary>
public partial class UniformCheckBoxTestView : UserControl
{
    /// <summary>
    /// Builds the check boxes declared in the XAML for theme previewing.
    /// </summary>
    public UniformCheckBoxTestView()
    {
        InitializeComponent();
    }
}
