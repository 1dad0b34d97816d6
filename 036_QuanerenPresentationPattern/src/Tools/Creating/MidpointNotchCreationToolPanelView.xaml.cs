/*
 * Code-behind for the midpoint notch tool's panel, which only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public partial class MidpointNotchCreationToolPanelView : UserControl
    {        
        public MidpointNotchCreationToolPanelView()
        {
            InitializeComponent();
        }
    }
}
