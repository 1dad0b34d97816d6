/*
 * Code-behind for the single-notch tool's panel view; its constructor only loads the XAML layout
 * through InitializeComponent.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Interaction logic for SingleNotchCreationToolPanelView.xaml
    /// </summary>
    public partial class SingleNotchCreationToolPanelView
    {
        public SingleNotchCreationToolPanelView()
        {
            InitializeComponent();
        }
    }
}
