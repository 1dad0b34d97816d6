using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls;
/// <summary>
/// Interaction logic for UniformTextboxTestView.xaml
/// </summary>
public partial class UniformTextboxTestView : UserControl
{
    /// <summary>
    /// Builds the controls declared in the XAML so the theme editor can preview them.
    /// </summary>
    public UniformTextboxTestView()
    {
        InitializeComponent();
    }
}
