/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public partial class EllipseCreationToolPanelView : UserControl
    {
        public EllipseCreationToolPanelView()
        {
            InitializeComponent();
        }
    }
}
