/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor
{
    public partial class ThemeEditorView : UserControl
    {
        public ThemeEditorView()
        {
            InitializeComponent();
        }
    }
}
