/*
 * Tests PsxmlDom in both directions: BuildDom turns a Project into an XmlDocument in the psxml
 * namespace, and BuildProject reads such a document back into a Project. WriteXml writes the
 * document out only when PskRights allows saving. CadShotProject supplies one pattern with two
 * stitched polylines on layers 0 and 1 and a plotted line on layer 2; the write, round-trip and
 * rights tests all share it. Names binds the prefix p so XPath queries can reach the namespaced
 * elements. Hand-written XML strings cover the remaining read cases: a perimeter derived from
 * lines, and repeated pattern ids together with a full-turn arc.
 */
extern alias OldCadShot;

using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml;
using OldCadShot::Quaneren.Core;
using OldCadShot::Quaneren.Mathematics;
using OldCadShot::Quaneren.Psxml;
using Xunit;
using Point2d = Quaneren.Core.Geometry.Point2d;
using Line2d = Quaneren.Core.Geometry.Line2d;

namespace Quaneren.Tests.OldCadShot
{
    public class PsxmlTests
    {
        /// <summary>
        /// Every XPath query and every hand-written document uses this namespace; elements in any
        /// other namespace would not match the p: queries.
        /// </summary>
        private const string Ns = "http://vendor.example/psxml";

        /// <summary>A pattern as CadShot returns it: a found outline and a hole, both stitched polylines.</summary>
        private static Project CadShotProject()
        {
            Pattern pattern = new Pattern { Name = "Piece" };
            PolyEntity outline = new PolyEntity(new[] { new Point2d(0, 0), new Point2d(4, 0), new Point2d(4, 2), new Point2d(0, 2), new Point2d(0, 0) });
            outline.PlotType = PlotType.Stitches;
            outline.Layer = 0;
            // The hole is a closed triangle inside the outline, put on layer 1 so the written
            // layer attribute can tell it apart from the outline.
            PolyEntity hole = new PolyEntity(new[] { new Point2d(1, 0.5), new Point2d(1.5, 0.5), new Point2d(1.5, 1), new Point2d(1, 0.5) });
            hole.PlotType = PlotType.Stitches;
            hole.Layer = 1;
            pattern.Entities.Add(outline);
            pattern.Entities.Add(hole);
            pattern.Entities.Add(new LineEntity(new Line2d(new Point2d(2, 1), new Point2d(3, 1))) { PlotType = PlotType.Plot, Layer = 2 });
            // MakePerimBox is called once all entities are in place. The position is set after it
            // and is checked again after reading back.
            pattern.MakePerimBox();
            pattern.Position = new Point2d(10.5, 20);

            Project project = new Project();
            project.Patterns.Add(pattern);
            return project;
        }

        private static XmlNamespaceManager Names(XmlDocument doc)
        {
            XmlNamespaceManager names = new XmlNamespaceManager(doc.NameTable);
            // In XPath an unprefixed step matches only elements in no namespace, so the prefix has
            // to be bound here.
            names.AddNamespace("p", Ns);
            return names;
        }

        [Fact]
        public void CadShotPatternsAreWrittenAsPsxml()
        {
            XmlDocument doc = new XmlDocument();
            new PsxmlDom(doc).BuildDom(CadShotProject(), false, true, 0);

            XmlNamespaceManager p = Names(doc);
            XmlElement pattern = (XmlElement)doc.SelectSingleNode("/p:project/p:pattern", p);
            Assert.NotNull(pattern);
            XmlNodeList polys = pattern.SelectNodes("p:poly", p);
            // Only the two polylines are written as poly elements; the line entity gets its own
            // line element.
            Assert.Equal(2, polys.Count);
            XmlElement outline = (XmlElement)polys[0];
            Assert.Equal("stitches", ((XmlElement)outline.SelectSingleNode("p:e", p)).GetAttribute("pt"));
            // Vertices are written as space-separated x,y pairs in the d attribute of va, with the
            // closing point included.
            Assert.Equal("0,0 4,0 4,2 0,2 0,0", ((XmlElement)outline.SelectSingleNode("p:va", p)).GetAttribute("d"));
            Assert.Equal("1", ((XmlElement)polys[1].SelectSingleNode("p:e", p)).GetAttribute("layer"));
            XmlElement line = (XmlElement)pattern.SelectSingleNode("p:line", p);
            Assert.Equal("2,1 3,1", ((XmlElement)line.SelectSingleNode("p:va", p)).GetAttribute("d"));
        }

        [Fact]
        public void WrittenPatternsReadBackTheSame()
        {
            XmlDocument doc = new XmlDocument();
            new PsxmlDom(doc).BuildDom(CadShotProject(), false, true, 0);

            Project read = new Project();
            // A second PsxmlDom on the same document does the reading, so the round trip passes
            // through the XML alone.
            new PsxmlDom(doc).BuildProject(read);

            Pattern pattern = read.Patterns.Single();
            Assert.Equal("Piece", pattern.Name);
            Assert.Equal(new Point2d(10.5, 20), pattern.Position);
            PolyEntity[] polys = pattern.Entities.OfType<PolyEntity>().ToArray();
            Assert.Equal(2, polys.Length);
            Assert.All(polys, e => Assert.Equal(PlotType.Stitches, e.PlotType));
            Assert.Equal(new[] { 0, 1 }, polys.Select(e => e.Layer).ToArray());
            Assert.Equal(new[] { new Point2d(0, 0), new Point2d(4, 0), new Point2d(4, 2), new Point2d(0, 2), new Point2d(0, 0) }, polys[0].Poly.ToArray());
            LineEntity line = pattern.Entities.OfType<LineEntity>().Single();
            Assert.Equal(new Point2d(3, 1), line.B);
            // The outline is 4 by 2, so the area checked is 8, with the hole left out of it.
            Assert.Equal(8, pattern.Area, 6);
        }

        [Fact]
        public void DerivedPerimeterIsTheOutlineTheEntitiesClose()
        {
            // A triangle drawn as three lines, marked as having a derived perimeter, and a loose
            // line inside it.
            string xml =
                "<project xmlns=\"" + Ns + "\" version=\"1.0\"><pattern n=\"p0\"><st d=\"Tri\" n=\"name\" />" +
                "<attrib><perim /></attrib>" +
                "<line><va d=\"0,0 6,0\" /></line><line><va d=\"6,0 0,3\" /></line><line><va d=\"0,3 0,0\" /></line>" +
                "<line><va d=\"1,1 2,1\" /></line></pattern></project>";
            // The three lines chain end to end into a closed triangle with legs 6 and 3, giving an
            // area of 6 × 3 / 2 = 9; the loose line is not part of that outline.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            Project read = new Project();
            new PsxmlDom(doc).BuildProject(read);

            Pattern pattern = read.Patterns.Single();
            // The empty perim element under attrib is what marks the perimeter as derived.
            Assert.True(pattern.IsDerivedPerim);
            Assert.Equal(9, pattern.Area, 6);
            Assert.True(pattern.IsValidPerim);
        }

        [Fact]
        public void RepeatedPatternIdsAndAFullClockwiseSweepAreRead()
        {
            // Two patterns under one id, the second holding an arc that sweeps a full turn
            // clockwise.
            string xml =
                "<project xmlns=\"" + Ns + "\" version=\"1.0\">" +
                "<pattern n=\"p0\"><st d=\"A\" n=\"name\" /><line><va d=\"0,0 6,0\" /></line></pattern>" +
                "<pattern n=\"p0\"><st d=\"B\" n=\"name\" /><arc><v d=\"5,5\" /><s d=\"2\" n=\"r\" /><s d=\"-6.283185307179586\" n=\"swt\" /></arc></pattern>" +
                "</project>";
            // Both patterns share the id p0, and both must be read in document order.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            Project read = new Project();
            new PsxmlDom(doc).BuildProject(read);

            Assert.Equal(new[] { "A", "B" }, read.Patterns.Select(p => p.Name).ToArray());
            ArcEntity arc = read.Patterns[1].Entities.OfType<ArcEntity>().Single();
            // A sweep of -2π, one full clockwise turn, is expected to come back as a Circle2d
            // rather than an open arc.
            Assert.IsType<Circle2d>(arc.Arc);
            Assert.Equal(2, arc.Arc.Radius, 9);
        }

        [Fact]
        public void WritingIsRefusedWithoutSaveRights()
        {
            // No licence file and no binder that verifies one: only opening read-only is allowed.
            PskRights.Initialize(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "CadShotv20.psk"), null, null);
            // The psk path points into a new folder named by a fresh Guid, so no licence file
            // exists there, and with null binders the save right is denied.
            Assert.False(PskRights.Current.IsKeyAllowed(PskRights.SaveOperation, Guid.Empty));

            // BuildDom is not gated by the rights; the refusal comes only at WriteXml.
            PsxmlDom dom = new PsxmlDom();
            dom.BuildDom(CadShotProject(), false, true, 0);
            using (MemoryStream stream = new MemoryStream())
            {
                Assert.Throws<SecurityException>(() => dom.WriteXml(stream));
                // Nothing may be written to the stream before the exception is thrown.
                Assert.Equal(0, stream.Length);
            }
        }
    }
}
