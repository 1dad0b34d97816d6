/*
 * Markup-only user control: the constructor builds it from XAML and adds nothing.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Printing
{
    public partial class NestPageHeaderView : UserControl
    {
        public NestPageHeaderView()
        {
            InitializeComponent();
        }
    }
}
