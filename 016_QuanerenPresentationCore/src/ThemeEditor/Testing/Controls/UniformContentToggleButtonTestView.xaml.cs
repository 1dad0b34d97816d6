/*
 * Code-behind for a test view whose constructor does nothing beyond loading its XAML via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing.Controls
{
    public partial class UniformContentToggleButtonTestView : UserControl
    {
        public UniformContentToggleButtonTestView()
        {
            this.InitializeComponent();
        }
    }
}
