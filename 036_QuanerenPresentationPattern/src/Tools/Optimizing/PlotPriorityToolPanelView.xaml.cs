/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Optimizing
{
    /// <summary>
    /// Interaction logic for PlotPriorityToolPanelView.xaml
    /// </summary>
    public partial class PlotPriorityToolPanelView : UserControl
    {
        public PlotPriorityToolPanelView()
        {
            InitializeComponent();
        }
    }
}
