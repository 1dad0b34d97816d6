/*
 * Code-behind for the seam tool panel view; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors.Seam
{
    #region Using Directives

    using System.Windows.Controls;

    #endregion

    /// <summary>
    /// Interaction logic for ToolPanelView.xaml
    /// </summary>
    public partial class ToolPanelView : UserControl
    {
        #region Construction
        
        public ToolPanelView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
