using System.Windows.Controls;

namespace Quaneren.Plotting.UI.PlotterProperties
{
    /// <summary>
    /// Interaction logic for TableView.xaml
    /// </summary>
    public partial class TableView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the view has no code of its own.
        /// </summary>
        public TableView() {
            InitializeComponent();
        }
    }
}
