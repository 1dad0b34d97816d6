/*
 * Code-behind whose constructor only loads this action bar's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor
{
    public partial class ThemeEditorActionBarView : UserControl
    {
        public ThemeEditorActionBarView()
        {
            this.InitializeComponent();
        }
    }
}
