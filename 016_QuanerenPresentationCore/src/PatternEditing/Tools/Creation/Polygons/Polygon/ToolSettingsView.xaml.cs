/*
 * Code-behind for the polygon tool's settings view; the constructor only loads the paired XAML
 * through InitializeComponent.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Polygon
{
    /// <summary>
    /// Interaction logic for ToolSettingsView.xaml
    /// </summary>
    public partial class ToolSettingsView
    {
        #region Constructors

        public ToolSettingsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
