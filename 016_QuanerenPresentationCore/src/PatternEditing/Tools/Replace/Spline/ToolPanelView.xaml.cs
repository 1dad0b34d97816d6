/*
 * Code-behind for the spline replace tool panel; it hands focus back to the host view when the
 * mouse leaves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Spline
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



        private void View_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Tool tool = DataContext as Tool;
            // FocusView is queued on the dispatcher rather than called inline, so it runs after
            // this event; a DataContext that is not a Tool does nothing.
            if (tool != null) Dispatcher.BeginInvoke((System.Action)tool.Host.FocusView, DispatcherPriority.Normal);
        }
    }
}
