/*
 * Code-behind for the arc sweep tool panel, whose constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{

    public partial class ArcSweepCreationToolPanelView : UserControl
    {
        public ArcSweepCreationToolPanelView()
        {
            InitializeComponent();
        }
    }
}
