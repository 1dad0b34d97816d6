/*
 * Code-behind for the triangle tool's panel view; its constructor only loads the XAML layout
 * through InitializeComponent.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Interaction logic for TriangleCreationToolPanelView.xaml
    /// </summary>
    public partial class TriangleCreationToolPanelView
    {
        public TriangleCreationToolPanelView()
        {
            InitializeComponent();
        }
    }
}
