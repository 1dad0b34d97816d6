/*
 * Code-behind for a test view of the action bar; only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
public partial class UniformActionBarTestView : UserControl
{
    public UniformActionBarTestView()
    {
        InitializeComponent();
    }
}
