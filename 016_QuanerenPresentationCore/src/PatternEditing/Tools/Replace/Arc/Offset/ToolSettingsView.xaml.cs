/*
 * Code-behind for the Arc Offset tool settings view; its constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Offset {
    /// <summary>
    /// ToolSettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class ToolSettingsView : UserControl {
        public ToolSettingsView() {
            InitializeComponent();
        }
    }
}
