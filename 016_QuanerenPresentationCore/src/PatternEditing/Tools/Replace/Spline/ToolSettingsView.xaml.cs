/*
 * Code-behind for the spline tool settings view; the constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Spline
{
    /// <summary>
    /// Interaction logic for ToolSettingsView.xaml
    /// </summary>
    public partial class ToolSettingsView : UserControl
    {
        #region Constructors

        public ToolSettingsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
