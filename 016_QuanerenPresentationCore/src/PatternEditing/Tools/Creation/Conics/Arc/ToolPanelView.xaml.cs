/*
 * Code-behind for an arc tool panel whose only behavior is loading its XAML-defined layout when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Conics.Arc
{
    /// <summary>
    /// Interaction logic for ToolPanelView.xaml
    /// </summary>
    public partial class ToolPanelView : UserControl
    {
        public ToolPanelView()
        {
            InitializeComponent();
        }
    }
}
