using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformExpanderTestView.xaml
/// </summary>
public partial class UniformExpanderTestView : UserControl
{
    /// <summary>
    /// Builds the expanders declared in the XAML for theme previewing.
    /// </summary>
    public UniformExpanderTestView()
    {
        InitializeComponent();
    }
}
