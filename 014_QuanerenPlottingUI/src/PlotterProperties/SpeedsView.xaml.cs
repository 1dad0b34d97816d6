using System.Windows.Controls;

namespace Quaneren.Plotting.UI.PlotterProperties
{
    /// <summary>
    /// Interaction logic for SpeedsView.xaml
    /// </summary>
    public partial class SpeedsView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the view has no code of its own.
        /// </summary>
        public SpeedsView() {
            InitializeComponent();
        }
    }
}
