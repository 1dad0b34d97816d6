/*
 * Code-behind for the point tool's options panel; its constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating;

/// <summary>Interaction logic for PointCreationToolPanelView.xaml</summary>
public partial class PointCreationToolPanelView : UserControl
{
    public PointCreationToolPanelView()
    {
        this.InitializeComponent();
    }
}
