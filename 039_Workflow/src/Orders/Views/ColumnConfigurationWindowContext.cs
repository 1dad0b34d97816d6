/*
 * View model for choosing a column configuration for one order file. It keeps the full path and
 * derives a display file name. It offers the config's configurations read-only, and raises change
 * notification for the selection through the base Set helper.
 */
namespace Workflow.Orders.Views
{
    using Quaneren.Core;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Workflow.Data.Configuration;

    [Obfuscation(Exclude = true)]
    public class ColumnConfigurationWindowContext : ObservableObject
    {
        private ColumnConfiguration _selectedColumnConfiguration;

        public ColumnConfigurationWindowContext(string orderFile, Config config)
        {
            OrderFile = orderFile;
            // For example, "C:\orders\a.xml" gives "a.xml".
            OrderFileName = new FileInfo(orderFile).Name;
            ColumnConfigurations = config.ColumnConfigurations.AsReadOnly();
        }

        public string OrderFile { get; }
        public string OrderFileName { get; }
        public ReadOnlyCollection<ColumnConfiguration> ColumnConfigurations { get; }

        public ColumnConfiguration SelectedColumnConfiguration
        {
            // The first read selects the first configuration by default. With an empty list this
            // stays null, and each read tries again.
            get => _selectedColumnConfiguration ?? (_selectedColumnConfiguration = ColumnConfigurations.FirstOrDefault());
            set => Set(() => SelectedColumnConfiguration, ref _selectedColumnConfiguration, value);
        }
    }
}
