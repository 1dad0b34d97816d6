/*
 * Code-behind for the nesting options view; it only loads the XAML layout via InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Preferences.Options.Project
{
    public partial class NestingView : UserControl
    {
        /****************************************************************************/
        public NestingView()
        {
            InitializeComponent();
        }
    }
}
