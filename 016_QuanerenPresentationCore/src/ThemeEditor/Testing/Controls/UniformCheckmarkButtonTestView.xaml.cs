/*
 * Code-behind for a test view whose constructor only loads its XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls
{
    public partial class UniformCheckmarkButtonTestView : UserControl
    {
        public UniformCheckmarkButtonTestView()
        {
            this.InitializeComponent();
        }
    }
}
