/*
 * Checks both directions of the file exchange with NestFab through XmlSerializer. A job built with
 * the MyNestingData helpers is serialized to a string and inspected with LINQ to XML, and a result
 * document held in a string is deserialized into MyNestingResult and read through its typed
 * properties. The first test also fixes the order the job API needs: parts and sheets are added
 * first, then FinalizeJob is called, and only what existed at that call appears in the output.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Quaneren.Nesting.NestFab.Serialization;
using Xunit;

namespace Quaneren.Tests.Nesting
{
    /// <summary>
    /// The files exchanged with NestFab: the job written to NestJob.xml and the result read back
    /// from NestResult.xml, both through XmlSerializer as AutoNestingNestFab does.
    /// </summary>
    public class NestFabExchangeTests
    {
        [Fact]
        public void JobHoldsClustersSheetsAndObstructionsOnlyOnceFinalized()
        {
            var job = new MyNestingData { Version = "1.0", ID = "VendorID" };
            job.Settings.SetMaxTime(120);
            // Quantity 5 is the value checked later as the Cluster's Quantity attribute; the other
            // numeric arguments are not inspected here.
            var cluster = job.NewCluster("p1", "p1", 5, 0, 0, 90);
            // These two segments run out and back, and both are expected as Line children of the
            // part's External element.
            cluster.Part.External.AddLine(0, 0, 10, 0);
            cluster.Part.External.AddLine(10, 0, 0, 0);
            var sheet = job.NewSheet("Nest 1", 0, 0, 1);
            sheet.External.AddLine(0, 0, 100, 0);
            // The obstruction is expected under the sheet's Internal element, with its coordinates
            // written as the X1, Y1, X2 and Y2 attributes.
            sheet.NewObstruction().AddLine(1, 2, 3, 4);
            job.FinalizeJob();
            // Anything added after FinalizeJob is not written.
            job.NewSheet("Late", 0, 0, 2);

            // The job is serialized to text and parsed back so the test can check the element and
            // attribute names the file must carry, not the object state.
            var writer = new StringWriter();
            new XmlSerializer(typeof(MyNestingData)).Serialize(writer, job);
            var root = XDocument.Parse(writer.ToString()).Root;

            Assert.Equal("MyNestingData", root.Name.LocalName);
            Assert.Equal("120", (string)root.Element("Settings").Attribute("NestingTimeMaxSeconds"));
            var part = root.Element("Parts").Elements("Cluster").Single();
            Assert.Equal("5", (string)part.Attribute("Quantity"));
            Assert.Equal(2, part.Element("Part").Element("External").Elements("Line").Count());
            var sheets = root.Element("Sheets").Elements("Sheet").ToList();
            // Only the sheet added before FinalizeJob is written; the sheet named Late is absent.
            Assert.Equal(new[] { "Nest 1" }, sheets.Select(s => (string)s.Attribute("Name")));
            var obstruction = sheets[0].Element("Internal").Element("Line");
            Assert.Equal(new[] { "1", "2", "3", "4" }, new[] { "X1", "Y1", "X2", "Y2" }.Select(a => (string)obstruction.Attribute(a)));
        }

        [Fact]
        public void ResultFileGivesSheetsWithTheirPlacements()
        {
            // The counts and Util are attributes of NestResult, but PartsUnplaced is the only one
            // checked.
            const string file =
                "<MyNestingResult><NestResult SheetsNested=\"1\" PartsNested=\"2\" PartsUnplaced=\"1\" Util=\"71.5\">" +
                "<NestedSheets><Sheet Name=\"Nest 1\">" +
                "<Placement Name=\"a\" X=\"1.5\" Y=\"2\" Angle=\"90\" Mirrored=\"N\" />" +
                "<Placement Name=\"b\" X=\"3\" Y=\"4\" Angle=\"0\" Mirrored=\"N\" />" +
                "</Sheet></NestedSheets>" +
                "<UnplacedParts><Unplaced Name=\"c\" /></UnplacedParts>" +
                "</NestResult></MyNestingResult>";

            var result = (MyNestingResult)new XmlSerializer(typeof(MyNestingResult)).Deserialize(new StringReader(file));

            Assert.Equal(1, result.NestResult.PartsUnplaced);
            // Placements keep their document order, so index 0 is the one named a.
            var placements = result.NestResult.NestedSheets.Single().Placement;
            Assert.Equal(new[] { "a", "b" }, placements.Select(p => p.Name));
            Assert.Equal(1.5, placements[0].X);
            Assert.Equal(90, placements[0].Angle);
            Assert.Equal("c", result.NestResult.UnplacedParts.Single().Name);
        }
    }
}
