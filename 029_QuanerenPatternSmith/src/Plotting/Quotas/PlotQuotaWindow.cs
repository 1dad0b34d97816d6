/*
 * Dialog window for the plot count; the OK button closes it by setting DialogResult to true.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.Plotting.Quotas
{
    public partial class PlotQuotaWindow : UniformWindow
    {
        public PlotQuotaWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
