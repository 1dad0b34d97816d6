/*
 * Code-behind for the radio button test view; the constructor only loads the matching XAML
 * content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformRadioButtonTestView.xaml
/// </summary>
public partial class UniformRadioButtonTestView : UserControl
{
    public UniformRadioButtonTestView()
    {
        InitializeComponent();
    }
}
