/*
 * User control whose code-behind does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Printing
{
    public partial class PatternsPageHeaderView : UserControl
    {
        public PatternsPageHeaderView()
        {
            InitializeComponent();
        }
    }
}
