/*
 * Code-behind for a ribbon whose content is defined in its XAML.
 */
using ActiproSoftware.Windows.Controls.Ribbon;

namespace Quaneren.PatternSmith.PatternEditing;

public partial class EditorRibbon : Ribbon
{
    public EditorRibbon()
    {
        InitializeComponent();
    }
}
