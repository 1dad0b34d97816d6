/*
 * Code-behind of a user control that adds nothing beyond loading its XAML markup.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Preferences.Options
{
    public partial class MaterialLibraryView : UserControl
    {
        /****************************************************************************/
        public MaterialLibraryView()
        {
            InitializeComponent();
        }
    }
}
