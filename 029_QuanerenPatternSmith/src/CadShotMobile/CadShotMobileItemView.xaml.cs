/*
 * Code-behind that only loads the XAML layout for showing one CadShot item.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.CadShotMobile
{
    /// <summary>
    /// Interaction logic for CadShotMobileItemView.xaml
    /// </summary>
    public partial class CadShotMobileItemView : UserControl
    {
        public CadShotMobileItemView()
        {
            InitializeComponent();
        }
    }
}
