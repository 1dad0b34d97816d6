using Quaneren.Presentation.Core;

using Workflow.Data.Configuration;

namespace Workflow.Orders.Views
{
    public static class ColumnConfigurationDialog
    {
        /// <summary>
        /// Displays the <see cref="ColumnConfigurationWindow"/>.
        /// </summary>
        /// <param name="orderFile">Indicates the order path to be listed in the window.</param>
        /// <param name="config">The configuration that supplies the available column configurations.</param>
        /// <returns>The selected <see cref="ColumnConfiguration"/> object, or null if the window is canceled.</returns>
        public static ColumnConfiguration ShowDialog(string orderFile, Config config)
        {
            var viewModel = new ColumnConfigurationWindowContext(orderFile, config);
            var window = new ColumnConfigurationWindow();

            window.DataContext = viewModel;
            // Owning the main window keeps this dialog above it while open.
            window.Owner = System.Windows.Application.Current.MainWindow;

            bool? result = window.ShowDialog();

            // The dialog returns false or null when closed without accepting, and then the result
            // is null. Only true yields the selection.
            return result.GetValueOrDefault() ? viewModel.SelectedColumnConfiguration : null;
        }
    }
}
