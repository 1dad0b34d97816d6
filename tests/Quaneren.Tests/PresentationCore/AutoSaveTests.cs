/*
 * Tests the static AutoSave helpers. The first strips the timestamp suffix from an autosave name.
 * The second tells whether a path lies directly in the configured autosave folder. The third
 * checks that the purge keeps a fresh autosave whose name was made under a culture with a
 * non-Gregorian calendar. AutoSave is static, so each test that needs a folder calls
 * InitializeAutoSave first with its own Settings.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Quaneren.Presentation.Core.AutoSave;
using Quaneren.Presentation.Core.Documents;
using Xunit;

namespace Quaneren.Tests.PresentationCore
{
    public class AutoSaveTests
    {
        /// <summary>
        /// Stub settings: autosave is on, the folder is settable, and the fixed numbers are passed
        /// as they stand. The two events are never raised.
        /// </summary>
        private class Settings : IAutoSaveSettings
        {
            public bool EnableAutoSave { get; set; } = true;
            public double AutoSaveInterval => 5;
            public string AutoSaveFolder { get; set; }
            public int AutoSaveFilesToKeep => 5;
            public DateTime AutoSaveLastPurgeDate { get; set; }
            public int AutoSaveOldestToKeep => 7;
            public event EventHandler AutoSaveIntervalChanged;
            public event EventHandler AutoSaveFolderChanged;
        }

        /// <summary>
        /// A minimal Document that only carries a file name, so GetAutoSaveFileName has something
        /// to name.
        /// </summary>
        private class Shirt : Document
        {
            public Shirt(string fileName) : base(fileName) { }
            public override string ImageName => "";
            public override bool CanSave() => true;
            public override string Description => "";
            protected override void OnActivated() { }
            public override void ActivateProperties() { }
        }

        [Fact]
        public void AnAutosaveNameGivesBackTheProjectName()
        {
            // The " yyyy-MM-dd HH-mm-ss" part before the extension is removed. 2024-02-29 is a
            // real leap day, so it counts as a timestamp.
            Assert.Equal("Shirt front.project", AutoSave.FileNameWithoutAutoSaveSuffix("Shirt front 2024-02-29 13-05-59.project"));

            // A timestamp that is no real date and time is part of the name.
            Assert.Equal("Shirt 2024-02-30 13-05-59.project", AutoSave.FileNameWithoutAutoSaveSuffix("Shirt 2024-02-30 13-05-59.project"));
            // A name with no timestamp comes back unchanged.
            Assert.Equal("Shirt.project", AutoSave.FileNameWithoutAutoSaveSuffix("Shirt.project"));
        }

        [Fact]
        public void OnlyFilesDirectlyInTheAutosaveFolderCountAsAutosaves()
        {
            var folder = Path.Combine(Path.GetTempPath(), "AutoSaves");
            // The default folder under the temp path is used only as a string here; it does not
            // have to exist.
            AutoSave.InitializeAutoSave(new Settings { AutoSaveFolder = folder });

            Assert.True(AutoSave.FileNameIsInAutoSaveFolder(Path.Combine(folder, "Shirt 2024-02-29 13-05-59.project")));
            // Differences in the case of the folder part do not matter.
            Assert.True(AutoSave.FileNameIsInAutoSaveFolder(Path.Combine(folder.ToUpperInvariant(), "Shirt.project")));
            // A file in a subfolder of the autosave folder does not count.
            Assert.False(AutoSave.FileNameIsInAutoSaveFolder(Path.Combine(folder, "Old", "Shirt.project")));
            // A bare file name with no folder does not count.
            Assert.False(AutoSave.FileNameIsInAutoSaveFolder("Shirt.project"));
        }

        [Fact]
        public void AnAutosaveMadeUnderAHijriCultureSurvivesThePurge()
        {
            var folder = Path.Combine(Path.GetTempPath(), "AutoSaves " + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // DateTime.MinValue is the earliest possible last-purge date.
            AutoSave.InitializeAutoSave(new Settings { AutoSaveFolder = folder, AutoSaveLastPurgeDate = DateTime.MinValue });
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The default calendar of ar-SA is Hijri-based. If the timestamp were written
                // under it but read as Gregorian, the file could look very old or fail to parse,
                // and the purge could delete it.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("ar-SA");
                // GetAutoSaveFileName is private and static, so it is reached by reflection. It
                // builds the full autosave path under the current culture.
                var name = (string)typeof(AutoSave).GetMethod("GetAutoSaveFileName", BindingFlags.NonPublic | BindingFlags.Static)
                                                   .Invoke(null, new object[] { new Shirt("Shirt.project") });
                File.WriteAllText(name, "");

                // The timer callback is called directly, with null state, so the test does not
                // wait for the timer.
                AutoSave.PurgeTimerCallback(null);

                Assert.True(File.Exists(name));
            }
            finally
            {
                // The thread culture is restored and the folder deleted even if an assert fails,
                // so later tests on this thread do not run under ar-SA.
                Thread.CurrentThread.CurrentCulture = culture;
                Directory.Delete(folder, true);
            }
        }
    }
}
