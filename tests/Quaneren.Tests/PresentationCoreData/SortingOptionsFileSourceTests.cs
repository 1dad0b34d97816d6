/*
 * Runs SortingOptionsFileSource against a fresh temporary folder. Options written by one instance
 * come back field by field, as a new object, from another instance. With no file, the shared
 * DefaultSortingOptions instance is returned and written out. With an unreadable file, the same
 * defaults are returned and the broken file is deleted.
 */
using System.IO;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Presentation.Core.Data;
using Xunit;

namespace Quaneren.Tests.PresentationCoreData
{
    [Collection(SettingsManagerCollection.Name)]
    public class SortingOptionsFileSourceTests : SettingsFolder
    {
        [Fact]
        public void UpdatedOptionsAreReadBackFromTheFile()
        {
            var written = new SortingOptions(35.0, ElementOptimization.EnforceDirection, CycleOptimization.Optimize, MarkSortOrder.MarkFirstEachPattern,
                removeCommonLines: true, commonLineTolerence: 0.02);
            new SortingOptionsFileSource(Folder).Update(written);

            SortingOptions read = new SortingOptionsFileSource(Folder).GetOptions();

            // NotSame shows the options were deserialized from the file rather than handed back
            // from memory.
            Assert.NotSame(written, read);
            Assert.Equal(35.0, read.ColumnWidth);
            Assert.Equal(ElementOptimization.EnforceDirection, read.ElementOptimization);
            Assert.Equal(CycleOptimization.Optimize, read.CycleOptimization);
            Assert.Equal(MarkSortOrder.MarkFirstEachPattern, read.MarkingOrder);
            Assert.True(read.RemoveCommonLines);
            Assert.Equal(0.02, read.CommonLineTolerence);
        }

        [Fact]
        public void WithoutAFileTheDefaultsAreWritten()
        {
            SortingOptions options = new SortingOptionsFileSource(Folder).GetOptions();

            // Assert.Same, so the static default object itself is returned, not a copy read from
            // disk.
            Assert.Same(SortingOptionsFileSource.DefaultSortingOptions, options);
            Assert.True(File.Exists(PathOf(SortingOptionsFileSource.FileName)));
        }

        [Fact]
        public void AnUnreadableFileGivesTheDefaultsAndIsDeleted()
        {
            WriteUnreadable(SortingOptionsFileSource.FileName);

            SortingOptions options = new SortingOptionsFileSource(Folder).GetOptions();

            Assert.Same(SortingOptionsFileSource.DefaultSortingOptions, options);
            // Unlike the missing-file case, the defaults are not written back after the bad file
            // is deleted.
            Assert.False(File.Exists(PathOf(SortingOptionsFileSource.FileName)));
        }
    }
}
