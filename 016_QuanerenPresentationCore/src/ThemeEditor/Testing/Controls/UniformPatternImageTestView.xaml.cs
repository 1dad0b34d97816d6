/*
 * Code-behind for the pattern image test view; the constructor only loads the matching XAML
 * content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformPatternImageTestView.xaml
/// </summary>
public partial class UniformPatternImageTestView : UserControl
{
    public UniformPatternImageTestView()
    {
        InitializeComponent();
    }
}
