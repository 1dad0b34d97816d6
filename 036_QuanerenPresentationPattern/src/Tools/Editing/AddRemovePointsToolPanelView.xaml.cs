/*
 * Code-behind for a WPF user control whose constructor only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    /// <summary>
    /// Interaction logic for AddRemovePointsToolPanelView.xaml
    /// </summary>
    public partial class AddRemovePointsToolPanelView : UserControl
    {
        public AddRemovePointsToolPanelView()
        {
            InitializeComponent();
        }
    }
}
