/*
 * Code-behind for the text tool panel; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating;

public partial class TextCreationToolPanelView : UserControl
{
    public TextCreationToolPanelView()
    {
        InitializeComponent();
    }
}
