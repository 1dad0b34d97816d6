/*
 * Code-behind for the Arc Offset tool panel; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows.Controls;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Offset {
    /// <summary>
    /// ToolPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class ToolPanelView : UserControl {
        public ToolPanelView() {
            InitializeComponent();
        }
    }
}
