/*
 * Test view code-behind; the constructor only calls InitializeComponent to build the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls
{
    public partial class UniformContentPopupTestView : UserControl
    {
        public UniformContentPopupTestView()
        {
            this.InitializeComponent();
        }
    }
}
