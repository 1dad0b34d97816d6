/*
 * Code-behind for the drag indicator test view; the constructor only loads the matching XAML
 * content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformDragIndicatorTestView.xaml
/// </summary>
public partial class UniformDragIndicatorTestView : UserControl
{
    public UniformDragIndicatorTestView()
    {
        InitializeComponent();
    }
}
