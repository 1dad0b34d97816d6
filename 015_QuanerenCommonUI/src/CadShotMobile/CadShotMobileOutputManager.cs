/*
 * Finds the folder CadShot Mobile writes its output to and signals listeners when its XML settings
 * file changes. Legacy installs read an INI entry instead. Otherwise GetOutputDirectory reads the
 * OutputDirectory element, and falls back to the common documents folder when the file, root or
 * element is missing or anything throws. The first read that reaches the element starts a watcher.
 * The watcher's Changed handler raises the static OutputDirectoryChanged event, so subscribers can
 * call GetOutputDirectory again.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Serialization;

namespace Quaneren.Common.UI.CadShotMobile
{
    public static class CadShotMobileOutputManager
    {
        /// <summary>
        /// Null until a non-legacy read reaches the OutputDirectory element.
        /// </summary>
        private static FileSystemWatcher _cadShotSettingsFileWatcher;

        private static class CadShotMobileIniFileUtility
        {
            private static IniFile IniFile => new IniFile(CadShotMobileConstants.CadShotIniFilePath);
            private const string IniSectionName = "PatternSmith";
            private const string OutputDirectoryEntryName = "OutputDir";

            public static string OutputDirectory
            {
                get
                {
                    var outputDirectory = IniFile.Read(OutputDirectoryEntryName, IniSectionName);
                    // An absent or empty entry falls back to the common documents folder.
                    if (string.IsNullOrEmpty(outputDirectory))
                    {
                        outputDirectory = CadShotMobileConstants.CadShotCommonDocumentsPath;
                    }

                    return outputDirectory;
                }
            }
        }

        public static string GetOutputDirectory()
        {
            // This branch returns before the watcher code, so a legacy read never starts one.
            if (CadShotMobileServerUtility.IsLegacyVersion())
            {
                return CadShotMobileIniFileUtility.OutputDirectory;
            }

            var errors = new AtomicErrorRecord();
            var defaultOutputDirectory = CadShotMobileConstants.CadShotCommonDocumentsPath;

            try
            {
                var document = XDocument.Load(CadShotMobileConstants.CadShotMobile2SettingsPath);

                if (document.Root == null)
                {
                    return defaultOutputDirectory;
                }

                var outputDirectoryElement = document.Root.Element("OutputDirectory");
                if (outputDirectoryElement == null)
                {
                    return defaultOutputDirectory;
                }

                var outputDirectory = AtomicReader.ReadAsString(outputDirectoryElement.Value, () => defaultOutputDirectory, errors);

                // If the watcher constructor throws, for example because the data folder does not
                // exist, the catch returns the default and the field stays null, so the next call
                // tries again.
                if (_cadShotSettingsFileWatcher == null)
                {
                    SetupSettingsFileWatcher();
                }

                return outputDirectory;
            }
            catch
            {
                return defaultOutputDirectory;
            }
        }

        private static void SetupSettingsFileWatcher()
        {
            _cadShotSettingsFileWatcher = new FileSystemWatcher(CadShotMobileConstants.CadShotMobileV2DataPath)
            {
                Filter = Path.GetFileName(CadShotMobileConstants.CadShotMobile2SettingsPath),
                EnableRaisingEvents = true
            };

            _cadShotSettingsFileWatcher.Changed += CadShotSettingsFileWatcher_Changed;
            _cadShotSettingsFileWatcher.Error += CadShotSettingsFileWatcher_Error;
        }

        static void CadShotSettingsFileWatcher_Error(object sender, ErrorEventArgs e)
        {
            if (_cadShotSettingsFileWatcher == null)
            {
                return;
            }

            // Raising stays off after an error; only the Changed handler turns it back on.
            _cadShotSettingsFileWatcher.EnableRaisingEvents = false;
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        static void CadShotSettingsFileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // Runs on a thread-pool thread, so subscribers are called off the UI thread; changes
            // made while they run are not reported.
            _cadShotSettingsFileWatcher.EnableRaisingEvents = false;
            OutputDirectoryChanged?.Invoke(null, EventArgs.Empty);
            _cadShotSettingsFileWatcher.EnableRaisingEvents = true;
        }

        public static event EventHandler OutputDirectoryChanged;
    }
}
