/*
 * Code-behind for a WPF user control whose layout lives in its XAML; the constructor just loads
 * that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.EvenlySpaced
{
    public partial class ToolPanelView : UserControl
    {
        public ToolPanelView()
        {
            InitializeComponent();
        }
    }
}
