/*
 * Code-behind for the seam properties view; the constructor only loads the view's markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Seam
{
    /// <summary>
    /// Interaction logic for SeamPropertiesView.xaml
    /// </summary>
    public partial class SeamPropertiesView : UserControl
    {
        public SeamPropertiesView()
        {
            InitializeComponent();
        }
    }
}
