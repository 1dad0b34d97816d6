/*
 * Opens the column configuration window modally, centered on the main window. It either starts an
 * empty configuration for adding or loads an existing one for editing. Both paths build a dialog
 * context and go through the same Show routine. The caller gets a configuration back only when the
 * user confirms.
 */
using Workflow.Data.Configuration;
using System.Windows;

namespace Workflow.Preferences.ColumnConfiguration
{
    internal static class ColumnConfigurationDialog
    {
        public static Data.Configuration.ColumnConfiguration ShowAdd()
        {
            var context = new ColumnConfigurationDialogContext();
            return Show(context);
        }

        public static Data.Configuration.ColumnConfiguration ShowEdit(Data.Configuration.ColumnConfiguration columnConfig)
        {
            var context =  new ColumnConfigurationDialogContext(columnConfig);
            return Show(context);
        }

        static Data.Configuration.ColumnConfiguration Show(ColumnConfigurationDialogContext context)
        {
            var window = new ColumnConfigurationWindow
            {
                DataContext = context,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            var result = window.ShowDialog();
            // ShowDialog returns a nullable bool. Cancel and closing the window both yield null
            // here, and only an explicit true produces ToImmutable of the working configuration.
            return result == true ? context.ColumnConfiguration.ToImmutable() : null;
        }
    }
}
