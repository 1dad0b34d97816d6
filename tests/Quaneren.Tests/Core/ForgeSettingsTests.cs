/*
 * Round-trips ForgeSettings through a project zip archive and through the ForgeSettingsXml
 * builders directly. The archive tests write with WriteToArchive in Update mode on a MemoryStream,
 * then reopen the same stream read-only. They check that every value comes back, or that an
 * archive without the settings gives null. The XML tests check that unparsable or absent values
 * fall back to class defaults and are logged in an AtomicErrorRecord. They also check that an
 * unknown version is read by the newest reader and logged once.
 */
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using Quaneren.Core.Nesting;
using Quaneren.Core.Serialization;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class ForgeSettingsTests
    {
        [Fact]
        public void SettingsWrittenToAProjectArchiveAreReadBack()
        {
            // ShowMultiPlyConfirmation is not set here, yet it reads back true, so that value
            // comes from the constructor or the property default.
            var settings = new ForgeSettings(true, true, 3, true, true, 4, MultiPlyNestingOption.Exact)
            {
                MultiPlyNestWidth = 12.5,
                ShowMultiPlyCompletion = false
            };

            using (var stream = new MemoryStream())
            {
                // Leaving the stream open matters because ZipArchive in Update mode writes the
                // archive when disposed. The MemoryStream must then outlive this archive for the
                // read below.
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Update, true))
                {
                    ForgeSettings.WriteToArchive(archive, settings, true);
                }

                using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    var read = ForgeSettings.ReadFromArchive(archive);

                    Assert.True(read.EnablePlacementGroups);
                    Assert.True(read.EnableGroupMixing);
                    Assert.Equal(3, read.GroupMixCount);
                    Assert.True(read.AllowVerticalFlip);
                    Assert.True(read.EnableMultiPlyNesting);
                    Assert.Equal(4, read.MaximumPlies);
                    Assert.Equal(MultiPlyNestingOption.Exact, read.MultiPlyNestingType);
                    Assert.Equal(12.5, read.MultiPlyNestWidth);
                    Assert.True(read.ShowMultiPlyConfirmation);
                    Assert.False(read.ShowMultiPlyCompletion);
                }
            }
        }

        [Fact]
        public void ArchiveWithoutSettingsGivesNull()
        {
            using (var stream = new MemoryStream())
            {
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Update, true))
                {
                    // An unrelated entry makes the archive a valid zip, but one without the
                    // settings entry that ReadFromArchive looks for.
                    archive.CreateEntry("other");
                }

                using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    Assert.Null(ForgeSettings.ReadFromArchive(archive));
                }
            }
        }

        [Fact]
        public void UnreadableAndMissingValuesFallBackToDefaultsAndAreRecorded()
        {
            // GroupMixCount holds text that is not a number, and ShowMultiPlyConfirmation is
            // absent. AllowVerticalFlip is valid and must still be read despite the errors around
            // it.
            var element = XElement.Parse("<NestFab2Settings Version=\"1\"><GroupMixCount>many</GroupMixCount><AllowVerticalFlip>true</AllowVerticalFlip></NestFab2Settings>");
            var record = new AtomicErrorRecord();

            // The factory supplies the object the reader fills. Values that are missing or
            // unreadable leave the defaults that ForgeSettings gave it.
            var read = ForgeSettingsXml.ObjectBuilder.BuildObject(element, 1, () => new ForgeSettings(), record);

            Assert.Equal(ForgeSettings.GroupMixCountDefault, read.GroupMixCount);
            Assert.True(read.AllowVerticalFlip);
            Assert.Equal(ForgeSettings.ShowMultiPlyConfirmationDefault, read.ShowMultiPlyConfirmation);
            // Each logged error names either the offending text or the missing element.
            Assert.Contains(record.Errors, e => e.Contains("many"));
            Assert.Contains(record.Errors, e => e.Contains("ShowMultiPlyConfirmation"));
        }

        [Fact]
        public void UnknownVersionIsReadWithTheNewestReader()
        {
            // Asking the writer for version 9 still produces a version 1 element, the newest the
            // writer emits.
            var written = ForgeSettingsXml.ElementBuilder.BuildElement(ForgeSettingsXml.Constants.Root, new ForgeSettings { MaximumPlies = 6 }, 9);
            var record = new AtomicErrorRecord();

            // Reading as version 9 falls back to the newest reader, still recovers MaximumPlies,
            // and records exactly one error.
            var read = ForgeSettingsXml.ObjectBuilder.BuildObject(written, 9, () => new ForgeSettings(), record);

            Assert.Equal("1", written.Attribute(ForgeSettingsXml.Constants.Version).Value);
            Assert.Equal(6, read.MaximumPlies);
            Assert.Single(record.Errors);
        }
    }
}
