using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformNestImageTestView.xaml
/// </summary>
public partial class UniformNestImageTestView : UserControl
{
    /// <summary>
    /// Loads the XAML-defined nest image so its theming can be previewed here.
    /// </summary>
    public UniformNestImageTestView()
    {
        InitializeComponent();
    }
}
