using System.Windows.Controls;

namespace Workflow.Orders.History
{
    /// <summary>
    /// The history tab: order logs by date, their orders, products, materials and the files those
    /// went into.
    /// </summary>
    public partial class HistoryView : UserControl
    {
        public HistoryView()
        {
            InitializeComponent();
        }
    }
}
