/*
 * Code-behind for a user control whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Swatches
{
    public partial class ColorSwatchPresetsView : UserControl
    {
        public ColorSwatchPresetsView()
        {
            InitializeComponent();
        }
    }
}
