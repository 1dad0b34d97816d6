/*
 * Code-behind for a settings user control; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.PolarArray
{
    public partial class ToolSettingsView : UserControl
    {
        #region Constructor

        public ToolSettingsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
