using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformPanelTestView.xaml
/// </summary>
public partial class UniformPanelTestView : UserControl
{
    /// <summary>
    /// Builds the panels declared in the XAML for theme previewing.
    /// </summary>
    public UniformPanelTestView()
    {
        InitializeComponent();
    }
}
