/*
 * User control with no code beyond its constructor, which builds the control from its XAML markup.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Preferences.Options.Project
{
    public partial class GeneralView : UserControl
    {
        /****************************************************************************/
        public GeneralView()
        {
            InitializeComponent();
        }
    }
}
