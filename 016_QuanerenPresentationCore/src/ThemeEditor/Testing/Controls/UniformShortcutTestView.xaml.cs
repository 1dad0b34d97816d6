/*
 * Code-behind for the shortcut test view; the constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls
{
    public partial class UniformShortcutTestView : UserControl
    {
        public UniformShortcutTestView()
        {
            InitializeComponent();
        }
    }
}
