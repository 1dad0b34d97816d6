/*
 * Code-behind for the scroll bar test view; the constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls
{
    public partial class UniformScrollBarTestView : UserControl
    {
        public UniformScrollBarTestView()
        {
            InitializeComponent();
        }
    }
}
