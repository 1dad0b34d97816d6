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
        /// A tree whose material name and order numbers the test chooses.
        /// </summary>
        private class NamedTree : IFileName
        {
            private readonly string[] _orders;
            public NamedTree(string materialName, params string[] orders) { MaterialName = materialName; _orders = orders; }
            public string MaterialId => "CAN/01";
            public string MaterialName { get; }
            public IEnumerable<string> OrderNumbers() => _orders;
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

        /// <summary>
        /// A name too long for the folder is cut to fit; packaging it a second time into the same
        /// folder must give a new, numbered name rather than the cut name already written there.
        /// </summary>
        [Fact]
        public void TooLongArchiveNameIsNumberedWhenItsCutNameIsTaken()
        {
            var folder = Path.Combine(Path.GetTempPath(), "destination-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var tags = new FileNaming(new List<FileTag> { new MaterialNameTag(true) });
                var tree = new NamedTree(new string('m', 300));

                var first = global::Workflow.Utilities.Utilities.GetUniqueFileName(folder, tags, tree, out _, out _);
                File.WriteAllText(first, "");
                var second = global::Workflow.Utilities.Utilities.GetUniqueFileName(folder, tags, tree, out var secondChanged, out _);

                Assert.NotEqual(first, second);
                Assert.False(File.Exists(second));
                Assert.True(secondChanged);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// With the order tag on and no order numbers, the tag's own name stands in for them.
        /// </summary>
        [Fact]
        public void OrderTagWithoutOrderNumbersFallsBackToTheTagName()
        {
            var folder = Path.GetTempPath();
            var orderTag = new OrderTag(true);
            var tags = new FileNaming(new List<FileTag> { orderTag, new MaterialIdTag(true) });

            global::Workflow.Utilities.Utilities.GetUniqueFileName(folder, tags, new NamedTree("Canvas"), out _, out var name);

            Assert.StartsWith(orderTag.Name + "-CAN01", name);
        }
    }
}
