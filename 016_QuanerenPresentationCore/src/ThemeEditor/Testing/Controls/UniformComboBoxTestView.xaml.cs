using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformComboBoxTestView.xaml
/// </summary>
public partial class UniformComboBoxTestView : UserControl
{
    /// <summary>
    /// Builds the combo boxes declared in the XAML for theme previewing.
    /// </summary>
    public UniformComboBoxTestView()
    {
        InitializeComponent();
    }
}
