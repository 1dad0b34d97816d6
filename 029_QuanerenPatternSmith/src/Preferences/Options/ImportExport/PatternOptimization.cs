/*
 * Backs the import optimization page. It lists a row for each extension in the built-in defaults,
 * showing the configuration assigned to it, grouped by kind of file, and it offers a default
 * configuration picker. The constructor merges saved per-extension choices with the defaults into
 * FileExtensionAssignmentItem rows that share one list of choices, headed by a "do nothing" entry.
 * The view reads a grouped collection view that is built on first use. SaveOptionContent writes
 * the default choice and one entry per row back to the settings.
 */
namespace Quaneren.PatternSmith.Preferences.Options.ImportExport
{
    using Quaneren.Core;
    using Quaneren.Core.IO;
    using Quaneren.Core.PatternOptimizationEngine;
    using Quaneren.PatternSmith.Composition;
    using Quaneren.Presentation.Core.AutomaticCleanup.Configurations;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Data;
    using Unity;

    public class PatternOptimization : OptionItemContext
    {
        private readonly AutomaticReplacementConfigurationsSettings _settings;

        private ICollectionView _fileExtensionAssignmentsView;
        private AutomaticReplacementConfiguration _selectedDefaultConfiguration;

        public PatternOptimization()
        {
            _settings = ApplicationContainer.Default.Resolve<AutomaticReplacementConfigurationsSettings>();

            // The "do nothing" entry is put first. The same read-only list goes to every row, so
            // all rows choose among the same item instances.
            var configurations =
                new[]
                {
                    new PatternOptimizationConfigurationItem(PatternOptimizationSpecialOption.DoNothing)
                }.Concat(_settings.Configurations.Select(c => new PatternOptimizationConfigurationItem(c))).ToList().AsReadOnly();

            var defaultFileExtensionConfigurations = FileUtilities.GetDefaultFileExtensionOptimizationConfigurations().ToList().AsReadOnly();
            var fileExtensionAssignments = new List<FileExtensionAssignmentItem>();

            foreach (var configurationPair in AppSettings.Default.FileExtensionOptimizationConfigurations)
            {
                // Saved entries for extensions that have no default are skipped, because
                // FileExtensionAssignmentItem would throw on them.
                if (defaultFileExtensionConfigurations.Any(k => configurationPair.Key == k.FileExtension))
                {
                    fileExtensionAssignments.Add(new FileExtensionAssignmentItem(configurationPair.Key, configurationPair.Value, configurations, defaultFileExtensionConfigurations));
                }
            }

            foreach (var defaultConfiguration in defaultFileExtensionConfigurations)
            {
                // Defaults without a saved entry get a row using the default's own configuration
                // name. This places saved rows first, in settings order, followed by the remaining
                // defaults.
                if (!fileExtensionAssignments.Any(c => c.FileExtension == defaultConfiguration.FileExtension))
                {
                    fileExtensionAssignments.Add(new FileExtensionAssignmentItem(
                        defaultConfiguration.FileExtension,
                        defaultConfiguration.ConfigurationName,
                        configurations,
                        defaultFileExtensionConfigurations));
                }
            }

            FileExtensionAssignments = fileExtensionAssignments.AsReadOnly();
            // Held in a field and written back to the settings only in SaveOptionContent.
            _selectedDefaultConfiguration = _settings.CurrentConfiguration;
        }

        public override string Header => Properties.Resources.ImportOptimization;

        public ReadOnlyCollection<FileExtensionAssignmentItem> FileExtensionAssignments { get; }

        /// <summary>
        /// Maps a group header name to an image key: both Quaneren groups use "ps8" and third-party
        /// files use "File". A name that is no group throws inside GetGroupFromName.
        /// </summary>
        private static string GetImageFromGroupName(string groupName)
        {
            var group = FileExtensionAssignmentItem.GetGroupFromName(groupName);

            switch (group)
            {
                case FileExtensionOptimizationGroup.Quaneren:
                case FileExtensionOptimizationGroup.LegacyQuaneren:
                    return "ps8";
                case FileExtensionOptimizationGroup.Other:
                    return "File";
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        private ICollectionView GetFileExtensionAssignmentsView()
        {
            if (FileExtensionAssignments == null)
                return null;

            // GetDefaultView returns the shared default view for this collection. The check below
            // keeps repeated calls from adding the grouping twice.
            var view = CollectionViewSource.GetDefaultView(FileExtensionAssignments);

            if (view.CanGroup)
            {
                if (!view.GroupDescriptions.Any(d => d is FileExtensionPropertyGroupDescription))
                {
                    view.GroupDescriptions.Add(new FileExtensionPropertyGroupDescription(
                        nameof(FileExtensionAssignmentItem.GroupName),
                        GetImageFromGroupName));
                }
            }

            return view;
        }

        /// <summary>
        /// Built on first read and cached in the field.
        /// </summary>
        public ICollectionView FileExtensionAssignmentsView => _fileExtensionAssignmentsView ?? (_fileExtensionAssignmentsView = GetFileExtensionAssignmentsView());

        /// <summary>
        /// The default picker lists the settings' configurations directly, unlike the rows, which
        /// use wrapped items plus the "do nothing" entry.
        /// </summary>
        public IEnumerable<AutomaticReplacementConfiguration> Configurations => _settings.Configurations;

        public AutomaticReplacementConfiguration SelectedDefaultConfiguration
        {
            get { return _selectedDefaultConfiguration; }
            set { Set(() => SelectedDefaultConfiguration, ref _selectedDefaultConfiguration, value); }
        }

        public override bool CallSaveOptionContent => true;

        public override void SaveOptionContent()
        {
            // Reassigns the setting only when the selection does not already refer to the current
            // configuration.
            if (!_settings.CurrentConfiguration.References(_selectedDefaultConfiguration))
            {
                _settings.CurrentConfiguration = _selectedDefaultConfiguration;
            }

            foreach (var assignment in FileExtensionAssignments)
            {
                // A null selection, such as a saved name with no match, is stored the same way as
                // the "do nothing" entry. Both become an empty value, which
                // FileExtensionAssignmentItem reads back as "do nothing".
                var isDefaultConfiguration = assignment.SelectedConfiguration == null ||
                                             assignment.SelectedConfiguration.SpecialOption.Equals(PatternOptimizationSpecialOption.DoNothing);

                // Every row is written, including rows that came only from the defaults, so after
                // saving each default extension has its own stored entry.
                AppSettings.Default.FileExtensionOptimizationConfigurations[assignment.FileExtension] = isDefaultConfiguration
                    ? ""
                    : assignment.SelectedConfiguration.Name;
            }
        }
    }
}
