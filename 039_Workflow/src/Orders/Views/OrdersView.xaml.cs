using System.Windows.Controls;

namespace Workflow.Orders.Views
{
    /// <summary>
    /// The orders tab: open order files, their lines and the properties of the selected line.
    /// </summary>
    public partial class OrdersView : UserControl
    {
        public OrdersView()
        {
            InitializeComponent();
        }
    }
}
