/*
 * Export settings for a project with nothing of its own to configure. It reads the
 * application-wide settings, shows no settings panel, and throws if its settings source is set.
 */
using Quaneren.Conversion.ExportNest;
using Quaneren.Presentation.Core.Data;
using System;
using Quaneren.Conversion.Properties;

namespace Quaneren.PatternSmith.FileSystem
{
    public class ProjectExportSettings : IExportNestFileSettings, ISettingsSource
    {
        public IPresentationSettingsSource SettingsSource
        {
            get => AppSettings.Default;
            set => throw new NotSupportedException("There are no project export settings to be serialized so this class is a placeholder.  This should never be set.");
        }

        public string ExportTitle => Resources.ProjectExportOptions;

        public bool ShowSettings => false;
    }
}
