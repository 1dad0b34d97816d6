/*
 * Code-behind for a user control whose constructor just loads XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Swatches
{
    public partial class ColorSwatchPresetView : UserControl
    {
        public ColorSwatchPresetView()
        {
            InitializeComponent();
        }
    }
}
