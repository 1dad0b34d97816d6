using System;
using System.IO;
using Quaneren.Presentation.Core.AutoSave;
using Xunit;

namespace Quaneren.Tests.PresentationCore
{
    public class AutoSaveTests
    {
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

        [Fact]
        public void AnAutosaveNameGivesBackTheProjectName()
        {
            Assert.Equal("Shirt front.project", AutoSave.FileNameWithoutAutoSaveSuffix("Shirt front 2024-02-29 13-05-59.project"));

            // A timestamp that is no real date and time is part of the name.
            Assert.Equal("Shirt 2024-02-30 13-05-59.project", AutoSave.FileNameWithoutAutoSaveSuffix("Shirt 2024-02-30 13-05-59.project"));
            Assert.Equal("Shirt.project", AutoSave.FileNameWithoutAutoSaveSuffix("Shirt.project"));
        }

        [Fact]
        public void OnlyFilesDirectlyInTheAutosaveFolderCountAsAutosaves()
        {
            var folder = Path.Combine(Path.GetTempPath(), "AutoSaves");
            AutoSave.InitializeAutoSave(new Settings { AutoSaveFolder = folder });

            Assert.True(AutoSave.FileNameIsInAutoSaveFolder(Path.Combine(folder, "Shirt 2024-02-29 13-05-59.project")));
            Assert.True(AutoSave.FileNameIsInAutoSaveFolder(Path.Combine(folder.ToUpperInvariant(), "Shirt.project")));
            Assert.False(AutoSave.FileNameIsInAutoSaveFolder(Path.Combine(folder, "Old", "Shirt.project")));
            Assert.False(AutoSave.FileNameIsInAutoSaveFolder("Shirt.project"));
        }
    }
}
