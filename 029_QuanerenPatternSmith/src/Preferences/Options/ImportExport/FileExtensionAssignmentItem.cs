/*
 * One row of the import optimization list: a file extension, the localized name of its group, and
 * the optimization configuration chosen for it from a list shared by all rows. The group comes
 * from the built-in default entry for the extension. GetGroupFromName reverses the name mapping,
 * so grouping code can work from the name alone.
 */
namespace Quaneren.PatternSmith.Preferences.Options.ImportExport
{
    using Quaneren.Core;
    using Quaneren.Core.IO;
    using Quaneren.Presentation.Core.FileSystem;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Properties;

    public class FileExtensionAssignmentItem : IContextWithBindImage
    {
        public FileExtensionAssignmentItem(
            string fileExtension,
            string configurationName,
            ReadOnlyCollection<PatternOptimizationConfigurationItem> configurations,
            ReadOnlyCollection<FileExtensionOptimizationConfiguration> defaultFileExtensionConfigurations)
        {
            // First throws when the extension has no default entry, so callers may only pass
            // extensions that appear among the defaults.
            var defaultConfiguration = defaultFileExtensionConfigurations.First(i => i.FileExtension == fileExtension);
            GroupName = GetGroupName(defaultConfiguration.Group);
            FileExtension = fileExtension;
            Configurations = configurations;
            // A null or blank saved name selects the "do nothing" entry. Otherwise the first entry
            // with that name is chosen, or null if none matches.
            SelectedConfiguration = string.IsNullOrWhiteSpace(configurationName)
                                    ? configurations.FirstOrDefault(c => c.SpecialOption == PatternOptimizationSpecialOption.DoNothing)
                                    : configurations.FirstOrDefault(c => c.Name == configurationName);
        }

        private static string GetGroupName(FileExtensionOptimizationGroup group)
        {
            switch (group)
            {
                case FileExtensionOptimizationGroup.Quaneren:
                    return Resources.QuanerenFiles;
                case FileExtensionOptimizationGroup.LegacyQuaneren:
                    return Resources.LegacyQuanerenFiles;
                case FileExtensionOptimizationGroup.Other:
                    return Resources.ThirdPartyFiles;
                default:
                    // Only the three known groups have a display name; any other value throws.
                    throw new ArgumentOutOfRangeException(nameof(group), group, null);
            }
        }

        /// <summary>
        /// Compares against the same resource strings GetGroupName returns, so a round trip gives
        /// back the original group. Any other text throws. A null name throws
        /// NullReferenceException at the first Equals.
        /// </summary>
        public static FileExtensionOptimizationGroup GetGroupFromName(string groupName)
        {
            if (groupName.Equals(Resources.QuanerenFiles))
            {
                return FileExtensionOptimizationGroup.Quaneren;
            }

            if (groupName.Equals(Resources.LegacyQuanerenFiles))
            {
                return FileExtensionOptimizationGroup.LegacyQuaneren;
            }

            if (groupName.Equals(Resources.ThirdPartyFiles))
            {
                return FileExtensionOptimizationGroup.Other;
            }

            throw new ArgumentOutOfRangeException(nameof(groupName), groupName, null);
        }

        public string GroupName { get; }
        public string FileExtension { get; }
        public ReadOnlyCollection<PatternOptimizationConfigurationItem> Configurations { get; }
        /// <summary>
        /// Settable so the view can change the choice; PatternOptimization reads it back when
        /// saving.
        /// </summary>
        public PatternOptimizationConfigurationItem SelectedConfiguration { get; set; }
        
        /// <summary>
        /// Icon key for this extension at the 16 by 16 size given below.
        /// </summary>
        public string ImageName => FileIcons.GetFileImageName(FileExtension, 16, "File");

        public int ImageWidth => 16;

        public int ImageHeight => 16;
    }
}
