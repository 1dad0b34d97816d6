using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Workflow.Data.Configuration;
using Xunit;

namespace Quaneren.Tests.Workflow
{
    public class FileNamingTests
    {
        /// <summary>
        /// The file-name tags of config.xml: a repeated kind is dropped, the missing kinds are
        /// added switched off after the given ones, and the element written for them reads back
        /// with order, switches and date format.
        /// </summary>
        [Fact]
        public void FileNameTagsWrittenToConfigXmlAreReadBack()
        {
            var naming = new FileNaming(new List<FileTag>
            {
                new DateTag(true, DateFormat.YearMonthDay),
                new OrderTag(true),
                new DateTag(true, DateFormat.MonthDay),
            });

            var fileName = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                new XDocument(new XElement(ConfigXmlConstants.Root,
                    FileNamingXmlBuilder.BuildElement(ConfigXmlConstants.V0001.OutputFileNaming, naming, ConfigXmlConstants.CurrentVersion))).Save(fileName);

                var element = XDocument.Load(fileName).Root.Element(ConfigXmlConstants.V0001.OutputFileNaming);
                var loaded = FileNamingXmlReader.BuildObject(element, ConfigXmlConstants.CurrentVersion, null, new AtomicErrorRecord());

                var tags = loaded.FileTags;
                Assert.Equal(new[] { typeof(DateTag), typeof(OrderTag), typeof(MaterialNameTag), typeof(MaterialIdTag) }, tags.Select(t => t.GetType()));
                Assert.Equal(new[] { true, true, false, false }, tags.Select(t => t.Enabled));
                Assert.Equal(DateFormat.YearMonthDay, ((DateTag)tags[0]).Format);
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
