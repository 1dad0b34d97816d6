/*
 * Code-behind for the combined point properties view; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Point
{
    public partial class ConsolidatedPointPropertiesView : UserControl
    {
        public ConsolidatedPointPropertiesView()
        {
            InitializeComponent();
        }
    }
}
