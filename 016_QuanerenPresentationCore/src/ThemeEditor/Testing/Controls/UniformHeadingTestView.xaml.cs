using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformHeadingTestView.xaml
/// </summary>
public partial class UniformHeadingTestView : UserControl
{
    /// <summary>
    /// Builds the headings declared in the XAML for theme previewing.
    /// </summary>
    public UniformHeadingTestView()
    {
        InitializeComponent();
    }
}
