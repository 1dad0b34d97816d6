/*
 * Code-behind for the element search view; it only loads the view's XAML layout.
 */
namespace Quaneren.Presentation.Pattern.Tools.Searching
{
    using System.Windows.Controls;

    public partial class SearchElementsView : UserControl
    {
        public SearchElementsView()
        {
            InitializeComponent();
        }
    }
}
