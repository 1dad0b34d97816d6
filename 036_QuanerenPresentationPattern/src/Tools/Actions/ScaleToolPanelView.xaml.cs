/*
 * WPF user control whose only code loads its XAML layout.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public partial class ScaleToolPanelView : UserControl
    {
        public ScaleToolPanelView()
        {
            // Creates the XAML-declared elements.
            this.InitializeComponent();
        }
    }
}
