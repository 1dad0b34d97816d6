/*
 * Loads the XAML-defined content of this user control and holds no other logic.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
    public partial class BrushResourceView : UserControl
    {
        public BrushResourceView()
        {
            InitializeComponent();
        }
    }
}
