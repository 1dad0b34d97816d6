using Quaneren.Presentation.Core.Controls;

namespace Plugin.Templates.UI.Tools.Variables.Functions;

/// <summary>
/// Interaction logic for VariableFunctionWindow.xaml
/// </summary>
public partial class VariableFunctionWindow : UniformWindow
{
    /// <summary>
    /// Loads the XAML; the search box sends its text to SearchCommand on every change.
    /// </summary>
    public VariableFunctionWindow()
    {
        InitializeComponent();
    }
}
