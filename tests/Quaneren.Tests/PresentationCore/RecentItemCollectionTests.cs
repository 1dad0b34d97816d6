/*
 * Saves a recent item collection with a maximum of 150 to a temporary file and reads it back,
 * keeping the maximum and all 120 items.
 */
using System.IO;
using Quaneren.Presentation.Core.FileSystem;
using Xunit;

namespace Quaneren.Tests.PresentationCore
{
    public class RecentItemCollectionTests
    {
        [Fact]
        public void ASavedListKeepsItsMaximumCount()
        {
            var file = Path.GetTempFileName();
            var recent = new RecentItemCollection(150);
            for (var i = 0; i < 120; i++)
                recent.Add(new RecentItem("File", "Shirt " + i + ".project", "C:\\Patterns", false));

            Assert.True(recent.Serialize(file));
            var loaded = RecentItemCollection.Deserialize(file);
            // The file is deleted before the asserts, so a failing check leaves none behind.
            File.Delete(file);

            Assert.Equal(150, loaded.MaximumCount);
            Assert.Equal(120, loaded.Count);
        }
    }
}
