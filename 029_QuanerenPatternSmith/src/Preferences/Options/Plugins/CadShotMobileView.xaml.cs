/*
 * Code-behind that only loads the CadShot mobile options layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Preferences.Options.Plugins
{
    /// <summary>
    /// Interaction logic for CadShotMobileView.xaml
    /// </summary>
    public partial class CadShotMobileView : UserControl
    {
        public CadShotMobileView()
        {
            InitializeComponent();
        }
    }
}
