/*
 * Code-behind for the WPF panel that shows the expander tool's properties and its advance button.
 * The constructor loads the XAML markup.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Plugin.Templates.UI.Tools.Creation.Expanders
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
