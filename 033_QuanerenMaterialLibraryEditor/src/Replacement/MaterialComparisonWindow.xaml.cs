/*
 * Code-behind that only loads the XAML-defined comparison window layout.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.MaterialLibrary.Editor.Replacement
{
public partial class MaterialComparisonWindow : UniformWindow
{
public MaterialComparisonWindow()
{
InitializeComponent();
}
}
}
