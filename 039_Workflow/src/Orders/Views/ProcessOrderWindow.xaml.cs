/*
 * Code-behind for the order processing window that only loads its XAML.
 */
using Quaneren.Presentation.Core.Controls;

namespace Workflow.Orders.Views
{
    public partial class ProcessOrderWindow : UniformWindow
    {
        public ProcessOrderWindow()
        {
            InitializeComponent();
        }
    }
}
