/*
 * Window for the post-plot choices; clicking an option button sets DialogResult to true, which
 * closes it as accepted.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.Plotting.Recuts
{
    public partial class PostPlotWindow : UniformWindow
    {
        public PostPlotWindow()
        {
            InitializeComponent();
        }

        private void OptionButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
