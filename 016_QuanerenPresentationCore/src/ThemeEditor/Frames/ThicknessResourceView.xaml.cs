/*
 * Code-behind for a user control whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Frames
{
    public partial class ThicknessResourceView : UserControl
    {
        public ThicknessResourceView()
        {
            InitializeComponent();
        }
    }
}
