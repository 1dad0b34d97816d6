using System.IO;
using System.Text;
using System.Xml;
using Quaneren.Conversion.Pan;
using Quaneren.Conversion.Properties;
using Xunit;

namespace Quaneren.Tests.Conversion
{
    /// <summary>
    /// A hand-made PAN file and its XML file read by the PAN importer: the file names its sections
    /// only, so the reading stops short of the patterns.
    /// </summary>
    public class PanImportTests
    {
        [Fact]
        public void SectionsBecomeMaterialsAndWhatIsLeftOutIsReported()
        {
            var pan = "<HEAD> Sofa\r\n" +
                      "<MTRL>    SEAT\r\n" +
                      "<MTRL>    BACK      2.0\r\n" +
                      "<XYZW> 12\r\n" +
                      "<MTRL>    SEAT\r\n" +
                      "<ENDS>\r\n" +
                      "<MTRL>    AFTER\r\n";
            var xml = new XmlDocument();
            xml.LoadXml("<PAN Name='  Sofa   3 seater '><Section NAME='SEAT'/><section name='ARM'/><Cushion/></PAN>");
            var importer = new PanImporter(null, xml);

            importer.Read(new MemoryStream(Encoding.ASCII.GetBytes(pan)), "sofa.pan");

            Assert.Equal("Sofa 3 seater", importer.DocumentName);
            Assert.Equal(new[] { "SEAT", "BACK" }, importer.MaterialNames);
            Assert.Equal(new[]
            {
                string.Format(Resources.UnknownCommandInPanFile, "XYZW", "12"),
                string.Format(Resources.PanSectionNameNotFound, "ARM"),
                string.Format(Resources.PanUnknownElementType, "cushion"),
            }, importer.Warnings);
        }
    }
}
