/*
 * Code-behind for a user control whose layout is defined in its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.PatternEditing;

public partial class GridControlBar : UserControl
{
    public GridControlBar()
    {
        InitializeComponent();
    }
}
