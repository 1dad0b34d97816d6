/*
 * Code-behind for the control test window; the constructor only loads its XAML.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing
{
    public partial class ControlWindow : UniformWindow
    {
        public ControlWindow()
        {
            InitializeComponent();
        }
    }
}
