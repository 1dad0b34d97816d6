/*
 * A user control defined by its XAML; the code-behind just initializes it.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Printing
{
    public partial class PatternsPageFooterView : UserControl
    {
        public PatternsPageFooterView()
        {
            InitializeComponent();
        }
    }
}
