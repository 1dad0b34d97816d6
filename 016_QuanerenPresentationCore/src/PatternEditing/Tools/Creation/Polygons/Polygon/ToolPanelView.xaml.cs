/*
 * Code-behind for the polygon tool's panel view; the constructor only loads the paired XAML
 * through InitializeComponent.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Polygon
{
    /// <summary>
    /// Interaction logic for ToolPanelView.xaml
    /// </summary>
    public partial class ToolPanelView
    {
        #region Constructors

        public ToolPanelView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
