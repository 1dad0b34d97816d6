using System.Windows.Controls;

namespace Quaneren.Plotting.UI.PlotterProperties
{
    /// <summary>
    /// Interaction logic for ConnectionView.xaml
    /// </summary>
    public partial class ConnectionView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the view has no code of its own.
        /// </summary>
        public ConnectionView() {
            InitializeComponent();
        }
    }
}
