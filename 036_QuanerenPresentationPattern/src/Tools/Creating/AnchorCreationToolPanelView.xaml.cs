/*
 * Code-behind for the anchor creation panel; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using Quaneren.Presentation.Core.Controls;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Interaction logic for AnchorCreationToolPanelView.xaml
    /// </summary>
    public partial class AnchorCreationToolPanelView : UserControl
    {
        public AnchorCreationToolPanelView()
        {
            InitializeComponent();
        }
    }
}
