/*
 * User control whose constructor only loads its XAML; content and bindings live there.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Printing
{
    public partial class NestPageFooterView : UserControl
    {
        public NestPageFooterView()
        {
            InitializeComponent();
        }
    }
}
