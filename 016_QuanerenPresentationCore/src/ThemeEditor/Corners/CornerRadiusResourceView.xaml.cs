/*
 * Code-behind for a user control that only loads its XAML content through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Corners
{
    public partial class CornerRadiusResourceView : UserControl
    {
        public CornerRadiusResourceView()
        {
            InitializeComponent();
        }
    }
}
