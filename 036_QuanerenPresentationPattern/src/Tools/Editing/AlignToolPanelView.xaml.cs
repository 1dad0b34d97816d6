/*
 * Code-behind for a WPF user control whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public partial class AlignToolPanelView : UserControl
    {
        public AlignToolPanelView()
        {
            InitializeComponent();
        }
    }
}
