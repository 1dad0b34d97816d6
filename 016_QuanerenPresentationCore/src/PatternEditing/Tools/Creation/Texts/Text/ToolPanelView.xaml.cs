/*
 * Code-behind for the text creation tool's panel view; its only logic is the constructor, which
 * loads the layout declared in the paired XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Text
{
    /// <summary>
    /// Interaction logic for ToolPanelView.xaml.
    /// </summary>
    public partial class ToolPanelView : UserControl
    {
        #region Constructors

        public ToolPanelView()
        {
            InitializeComponent();
        }

        #endregion

    }
}
