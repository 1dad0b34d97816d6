/*
 * Code-behind for a window whose constructor only loads its XAML content.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor
{
    public partial class ThemeEditorWindow : UniformWindow
    {
        public ThemeEditorWindow()
        {
            InitializeComponent();
        }
    }
}
