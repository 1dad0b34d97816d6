using System.IO;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Presentation.Core.Data;
using Xunit;

namespace Quaneren.Tests.PresentationCoreData
{
    /// <summary>
    /// Writing a priority list looks up the list item types in every Quaneren assembly, which under
    /// Mono meets types with WPF fields; only the path that reads no list runs here, without a tool
    /// source (tools hold WPF colours).
    /// </summary>
    [Collection(SettingsManagerCollection.Name)]
    public class PriorityListFileSourceTests : SettingsFolder
    {
        [Fact]
        public void AnUnreadableFileGivesTheDefaultListAndIsDeleted()
        {
            WriteUnreadable(PriorityListFileSource.FileName);

            PriorityListContainer read = new PriorityListFileSource(Folder, null).GetPriorityList();

            Assert.Equal(PriorityListFileSource.DefaultPriorityList.Contents, read.Contents);
            Assert.False(File.Exists(PathOf(PriorityListFileSource.FileName)));
        }
    }
}
