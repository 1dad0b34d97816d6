/*
 * Loads the XAML-defined content of this user control; no other logic lives here.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
    public partial class RadialGradientBrushPickerView : UserControl
    {
        public RadialGradientBrushPickerView()
        {
            InitializeComponent();
        }
    }
}
