/*
 * Code-behind for the RectangleCreationToolPanelView user control; the constructor only loads its
 * XAML content via InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Interaction logic for RectangleCreationToolPanelView.xaml
    /// </summary>
    public partial class RectangleCreationToolPanelView : UserControl
    {
        public RectangleCreationToolPanelView()
        {
            InitializeComponent();
        }
    }
}
