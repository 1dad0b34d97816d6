/*
 * Code-behind for the circle tool panel; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating;

public partial class CircleCreationToolPanelView : UserControl
{
    public CircleCreationToolPanelView()
    {
        InitializeComponent();
    }
}
