/*
 * Code-behind for the grid splitter test view; the constructor only loads the matching XAML
 * content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformGridSplitterTestView.xaml
/// </summary>
public partial class UniformGridSplitterTestView : UserControl
{
    public UniformGridSplitterTestView()
    {
        InitializeComponent();
    }
}
