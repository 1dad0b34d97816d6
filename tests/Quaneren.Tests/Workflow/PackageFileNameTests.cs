using System;
using System.Collections.Generic;
using System.IO;
using Workflow.Data.Configuration;
using Workflow.ProductPackaging.Interfaces;
using Xunit;

namespace Quaneren.Tests.Workflow
{
    public class PackageFileNameTests
    {
        /// <summary>
        /// What a packaged material tree gives the file-name tags (PackageMaterialTree draws
        /// pattern images through WPF and can't load under Mono).
        /// </summary>
        private class PackagedTree : IFileName
        {
            public string MaterialId => "CAN/01";
            public string MaterialName => "Canvas";
            public IEnumerable<string> OrderNumbers() => new[] { "B7", "A3", "B7" };
        }

        /// <summary>
        /// A material tree's project archive is named in the destination folder from the enabled
        /// tags in their order (illegal characters dropped, order numbers sorted without
        /// repeats), and numbered when the name is taken there.
        /// </summary>
        [Fact]
        public void ProjectArchiveIsNamedFromTheTagsInTheDestinationFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "destination-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var tags = new FileNaming(new List<FileTag> { new OrderTag(true), new MaterialIdTag(true), new MaterialNameTag(true), new DateTag(false, DateFormat.MonthDay) });

                var first = global::Workflow.Utilities.Utilities.GetUniqueFileName(folder, tags, new PackagedTree(), out var firstChanged, out var firstName);
                File.WriteAllText(first, "");
                var second = global::Workflow.Utilities.Utilities.GetUniqueFileName(folder, tags, new PackagedTree(), out var secondChanged, out var secondName);

                Assert.Equal("A3+B7-CAN01-Canvas.project", firstName);
                Assert.Equal(Path.Combine(folder, firstName), first);
                Assert.False(firstChanged);
                Assert.Equal("A3+B7-CAN01-Canvas(1).project", secondName);
                Assert.Equal(Path.Combine(folder, secondName), second);
                Assert.True(secondChanged);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
