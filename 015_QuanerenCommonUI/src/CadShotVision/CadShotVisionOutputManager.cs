/*
 * Reads CadShot Vision's configured output folder from its XML settings file and reports when that
 * file changes. GetOutputDirectory returns the value of the OutputDirectory element. It returns
 * the common documents folder instead when the file, root or element is missing or anything
 * throws. The first read that reaches the element starts a watcher on the data folder, whose
 * Changed handler raises the static OutputDirectoryChanged event so subscribers can read the
 * folder again.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Serialization;

namespace Quaneren.Common.UI.CadShotVision
{
    public static class CadShotVisionOutputManager
    {
        /// <summary>
        /// Null until a read reaches the OutputDirectory element; a failed construction leaves it
        /// null, so the next call retries.
        /// </summary>
        private static FileSystemWatcher _cadShotSettingsFileWatcher;

        public static string GetOutputDirectory()
        {
            var errors = new AtomicErrorRecord();
            var defaultOutputDirectory = CadShotVisionConstants.CadShotCommonDocumentsPath;

            try
            {
                var document = XDocument.Load(CadShotVisionConstants.CadShotSettingsPath);

                if (document.Root == null)
                {
                    return defaultOutputDirectory;
                }

                var outputDirectoryElement = document.Root.Element(CadShotVisionConstants.CadShotOutputDirectorySettingName);
                if (outputDirectoryElement == null)
                {
                    return defaultOutputDirectory;
                }

                var outputDirectory = AtomicReader.ReadAsString(outputDirectoryElement.Value, () => defaultOutputDirectory, errors);

                // A watcher constructor that throws, for example when the data folder does not
                // exist, sends control to the catch, which returns the default.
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
            _cadShotSettingsFileWatcher = new FileSystemWatcher(CadShotVisionConstants.CadShotDataPath)
            {
                Filter = Path.GetFileName(CadShotVisionConstants.CadShotSettingsPath),
                EnableRaisingEvents = true
            };

            _cadShotSettingsFileWatcher.Changed += CadShotSettingsFileWatcher_Changed;
            _cadShotSettingsFileWatcher.Error += CadShotSettingsFileWatcher_Error;
        }

        /// <summary>
        /// After an error the watcher stops raising events and the debugger breaks if one is
        /// attached; only the Changed handler sets raising back on.
        /// </summary>
        static void CadShotSettingsFileWatcher_Error(object sender, ErrorEventArgs e)
        {
            if (_cadShotSettingsFileWatcher == null)
            {
                return;
            }

            _cadShotSettingsFileWatcher.EnableRaisingEvents = false;
            if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// Runs on a thread-pool thread; raising is off while subscribers run, so changes during
        /// that time go unreported.
        /// </summary>
        static void CadShotSettingsFileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            _cadShotSettingsFileWatcher.EnableRaisingEvents = false;
            OutputDirectoryChanged?.Invoke(null, EventArgs.Empty);
            _cadShotSettingsFileWatcher.EnableRaisingEvents = true;
        }
        
        public static event EventHandler OutputDirectoryChanged;
    }
}
