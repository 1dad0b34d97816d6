/*
 * Code-behind of the optimization progress window; the constructor only loads its markup-defined
 * content.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.AutomaticCleanup;

/// <summary>
/// Interaction logic for EntityOptimizationProcessWindow.xaml
/// </summary>
public partial class EntityOptimizationProcessWindow : UniformWindow
{
    public EntityOptimizationProcessWindow()
    {
        InitializeComponent();
    }
}
