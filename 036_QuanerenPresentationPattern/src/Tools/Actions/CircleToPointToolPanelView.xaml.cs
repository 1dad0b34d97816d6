/*
 * WPF user control with no logic beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    public partial class CircleToPointToolPanelView : UserControl
    {
        public CircleToPointToolPanelView()
        {
            // Builds the XAML-declared elements.
            this.InitializeComponent();
        }
    }
}
