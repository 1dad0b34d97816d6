/*
 * Test view code-behind whose only work is loading its XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls
{
    public partial class UniformIconButtonTestView : UserControl
    {
        public UniformIconButtonTestView()
        {
            this.InitializeComponent();
        }
    }
}
