/*
 * Code-behind for the rectangle tool's settings panel; its constructor only loads the layout
 * defined in the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Rectangle
{
    /// <summary>
    /// Interaction logic for ToolSettingsView.xaml
    /// </summary>
    public partial class ToolSettingsView : UserControl
    {
        #region Public Constructors

        public ToolSettingsView()
        {
            InitializeComponent();
        }

        #endregion Public Constructors
    }
}
