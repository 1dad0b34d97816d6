/*
 * Code-behind for the polyline tool's options panel; its constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating;

/// <summary>Interaction logic for PolyCreationToolPanelView.xaml</summary>
public partial class PolyCreationToolPanelView : UserControl
{
    public PolyCreationToolPanelView()
    {
        this.InitializeComponent();
    }
}
