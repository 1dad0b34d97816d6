/*
 * Only loads this control's XAML content, through InitializeComponent in the constructor.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing
{
    public partial class ControlView : UserControl
    {
        public ControlView()
        {
            this.InitializeComponent();
        }
    }
}
