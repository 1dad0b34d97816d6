/*
 * Code-behind for the ribbon button test view; the constructor only loads the matching XAML
 * content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformRibbonButtonTestView.xaml
/// </summary>
public partial class UniformRibbonButtonTestView : UserControl
{
    public UniformRibbonButtonTestView()
    {
        InitializeComponent();
    }
}
