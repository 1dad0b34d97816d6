/*
 * Code-behind for a WPF user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Line
{
    public partial class LinePropertiesView : UserControl
    {
        public LinePropertiesView() { InitializeComponent(); }
    }
}
