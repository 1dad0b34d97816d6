/*
 * Code-behind for the progress bar test view; the constructor only loads the matching XAML
 * content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformProgressBarTestView.xaml
/// </summary>
public partial class UniformProgressBarTestView : UserControl
{
    public UniformProgressBarTestView()
    {
        InitializeComponent();
    }
}
