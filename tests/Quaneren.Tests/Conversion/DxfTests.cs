/*
 * Each test writes or builds a small DXF file in a per-instance temporary folder, reads it back
 * with DxfReader, and checks what the importer's helpers make of it: native points, plane
 * transforms, arcs, text centres, or AAMA patterns and notches. xUnit creates a new instance for
 * every test, so the constructor gives each test an empty folder and Dispose deletes it with its
 * contents. Hand-written files are lists of group codes and values joined by Write, and Native
 * rounds coordinates so that computed doubles can be compared as exact arrays.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Quaneren.Conversion;
using Quaneren.Conversion.Dxf;
using Quaneren.Conversion.Dxf.Aama;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using WW.Cad.IO;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Math;
using Xunit;
using DxfUtilities = Quaneren.Conversion.Dxf.Utilities;

namespace Quaneren.Tests.Conversion
{
    /// <summary>
    /// DXF files as the importer and exporter meet them: written and read through the WW.Cad
    /// stand-in, and turned into native points and transforms by the importer's own helpers.
    /// </summary>
    public class DxfTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form makes each instance's folder unique, so tests running in parallel
        /// never share files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dxf-" + Guid.NewGuid().ToString("N"));

        public DxfTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ExportedModelReadsBackIntoNativePoints()
        {
            // Built the way DxfExport builds a pattern: a block of entities and an insert of it.
            var model = new DxfModel(DxfVersion.Dxf27);
            // Millimetres here are what turn 254 into 10 and 25.4 into 1 in the last assertions,
            // which expect native lengths in inches.
            model.Header.InsUnits = DrawingUnits.Millimeters;
            var block = new DxfBlock("PATTERN1");
            block.Entities.Add(new DxfLine(new Point2D(0, 0), new Point2D(254, 0)) { Layer = new DxfLayer("CUT1") });
            model.Blocks.Add(block);
            // The insert's rotation is in degrees, and the read-back check expects 90 again to six
            // places.
            model.Entities.Add(new DxfInsert(block, new Point3D(new Point2D(25.4, 50.8), 0)) { Rotation = 90 });
            string path = Path.Combine(_folder, "export.dxf");
            DxfWriter.Write(path, model, false);

            DxfModel read;
            using (var stream = File.OpenRead(path))
                read = new DxfReader(stream) { ThrowExceptionOnInvalidGroupCode = false }.Read();

            var insert = read.Entities.OfType<DxfInsert>().Single();
            var line = (DxfLine)insert.Block.Entities.Single();
            Assert.Equal("PATTERN1", insert.Block.Name);
            Assert.Equal("CUT1", line.Layer.Name);
            Assert.Equal(90, insert.Rotation, 6);
            // 25.4 mm and 50.8 mm become 1 and 2 native units, and the line's far end at 254 mm
            // becomes 10.
            Assert.Equal(new[] { 1.0, 2.0 }, Native(DxfUtilities.ToPoint(insert.InsertionPoint, LengthUnits.Millimeters)));
            Assert.Equal(new[] { 10.0, 0.0 }, Native(DxfUtilities.ToPoint(line.End, LengthUnits.Millimeters)));
        }

        [Fact]
        public void ArcWithReversedExtrusionMirrorsAboutTheYAxis()
        {
            // An arc drawn from its object coordinate system with extrusion (0, 0, -1): centre
            // (10, 5) there is (-10, 5) in the world.
            string path = Write("arc.dxf",
                "0", "SECTION", "2", "ENTITIES",
                "0", "ARC", "8", "0", "10", "10", "20", "5", "30", "0", "40", "2", "50", "0", "51", "90",
                "210", "0", "220", "0", "230", "-1",
                "0", "ENDSEC", "0", "EOF");

            DxfArc arc;
            using (var stream = File.OpenRead(path))
                arc = new DxfReader(stream).Read().Entities.OfType<DxfArc>().Single();

            // For extrusion (0, 0, -1), the arbitrary axis rule gives an object X axis of (-1, 0,
            // 0), so the plane transform negates X and (10, 5) maps to (-10, 5).
            var transform = DxfUtilities.Transform2dFromTransform4d(arc.Transform);
            var center = transform.Transform(DxfUtilities.ToPoint(arc.Center, LengthUnits.Inches));
            Assert.Equal(-10, center.X, 9);
            Assert.Equal(5, center.Y, 9);
        }

        [Fact]
        public void AamaFileIsToldFromAPlainDxfByItsUnitsAndAuthorTexts()
        {
            string aama = Write("aama.dxf",
                "0", "SECTION", "2", "ENTITIES",
                "0", "TEXT", "8", "1", "10", "0", "20", "0", "40", "1", "1", "AUTHOR: Quaneren",
                "0", "TEXT", "8", "1", "10", "0", "20", "1", "40", "1", "1", "UNITS: ENGLISH",
                "0", "ENDSEC", "0", "EOF");
            string plain = Write("plain.dxf",
                "0", "SECTION", "2", "ENTITIES",
                "0", "TEXT", "8", "1", "10", "0", "20", "1", "40", "1", "1", "UNITS: ENGLISH",
                "0", "ENDSEC", "0", "EOF");

            // The plain file has the same UNITS text without the AUTHOR text, so a UNITS line
            // alone is not enough to count as AAMA.
            Assert.True(Importer.IsAamaFile(aama));
            Assert.False(Importer.IsAamaFile(plain));
        }

        [Fact]
        public void MirroredPolylineKeepsItsArcOnTheMirroredSide()
        {
            // A 2D polyline with extrusion (0, 0, -1): a half circle from (0, 0) to (2, 0) through
            // (1, -1) in its object coordinate system is one from (0, 0) to (-2, 0) through
            // (-1, -1) in the world.
            string path = Write("polyline.dxf",
                "0", "SECTION", "2", "ENTITIES",
                "0", "POLYLINE", "8", "0", "66", "1", "10", "0", "20", "0", "30", "0", "70", "0",
                "210", "0", "220", "0", "230", "-1",
                "0", "VERTEX", "8", "0", "10", "0", "20", "0", "30", "0", "42", "1",
                "0", "VERTEX", "8", "0", "10", "2", "20", "0", "30", "0",
                "0", "SEQEND",
                "0", "ENDSEC", "0", "EOF");

            DxfPolyline2D polyline;
            using (var stream = File.OpenRead(path))
                polyline = new DxfReader(stream).Read().Entities.OfType<DxfPolyline2D>().Single();

            var entities = new EntityCollection();
            // The single vertex pair with a bulge must come out as one ArcEntity, with its middle
            // moved to the world side by the same mirror as the arc test.
            ToEntityConversionFunctions.ConvertPolyline(polyline, LengthUnits.Inches, entities, Project.DefaultCutLayer);
            var arc = Assert.IsType<ArcEntity>(Assert.Single(entities));
            Assert.Equal(new[] { -1.0, -1.0 }, Native(arc.Middle));
        }

        [Fact]
        public void RotatedMultilineTextIsCentredOnItsRotatedBox()
        {
            // A text 10 wide and 2 high attached at its bottom left corner to (0, 0) and turned a
            // quarter turn has its centre at (-1, 5).
            string path = Write("mtext.dxf",
                "0", "SECTION", "2", "ENTITIES",
                "0", "MTEXT", "8", "0", "10", "0", "20", "0", "30", "0", "40", "1", "42", "10", "43", "2",
                "50", "90", "71", "7", "1", "Front",
                "0", "ENDSEC", "0", "EOF");

            DxfMText text;
            using (var stream = File.OpenRead(path))
                text = new DxfReader(stream).Read().Entities.OfType<DxfMText>().Single();

            // The angle is passed separately in radians, π/2 matching the 90 degrees of group 50.
            var center = ToEntityConversionFunctions.FindCenterOfRotatedText(text.InsertionPoint, text.TextBounds, Math.PI / 2, LengthUnits.Inches);
            Assert.Equal(new[] { -1.0, 5.0 }, Native(center));
        }

        [Fact]
        public void AamaLooseLineIsReadInTheUnitsOfTheFile()
        {
            // The file says inches (in a comment, as text needs fonts); the caller's options say
            // millimetres.
            string path = Write("units.dxf",
                "999", "UNITS: ENGLISH",
                "0", "SECTION", "2", "ENTITIES",
                "0", "LINE", "8", "1", "10", "0", "20", "0", "30", "0", "11", "10", "21", "0", "31", "0",
                "0", "ENDSEC", "0", "EOF");
            var importLayers = new ImportLayers(new ToolCollection { new MarkingTool(), new CuttingTool("Knife"), new DrillTool() });

            // If the options' millimetres were used, the 10-unit line would shrink to about 0.394
            // inches. A length of 10 shows the file's inches win.
            var pattern = AamaImport.BuildPatterns(path, new DxfLoadOptions { Units = LengthUnits.Millimeters, ShowImportOptionsDialog = false }, importLayers).Single();

            var line = Assert.Single(pattern.Entities.OfType<LineEntity>());
            Assert.Equal(10, line.A.DistanceTo(line.B), 6);
        }

        [Fact]
        public void AamaNotchWithNegativeZIsCutInsideTheOutlineAsDeepAsZ()
        {
            // A square piece on the boundary layer with a notch point on its bottom edge whose Z
            // is -0.25.
            string path = Write("notch.dxf",
                "999", "UNITS: ENGLISH",
                "0", "SECTION", "2", "BLOCKS",
                "0", "BLOCK", "8", "1", "2", "P1", "70", "0", "10", "0", "20", "0", "30", "0",
                "0", "LWPOLYLINE", "8", "1", "90", "4", "70", "1",
                "10", "0", "20", "0", "10", "10", "20", "0", "10", "10", "20", "10", "10", "0", "20", "10",
                "0", "POINT", "8", "4", "10", "5", "20", "0", "30", "-0.25",
                "0", "ENDBLK",
                "0", "ENDSEC",
                "0", "SECTION", "2", "ENTITIES",
                "0", "INSERT", "8", "1", "2", "P1", "10", "0", "20", "0", "30", "0",
                "0", "ENDSEC", "0", "EOF");
            var importLayers = new ImportLayers(new ToolCollection { new MarkingTool(), new CuttingTool("Knife"), new DrillTool() });

            var pattern = AamaImport.BuildPatterns(path, new DxfLoadOptions { Units = LengthUnits.Inches, ShowImportOptionsDialog = false }, importLayers).Single();

            // The notch is looked for among the dynamic entities of the continuous outline, so the
            // point must have been attached to the piece's boundary rather than kept as a loose
            // entity.
            var notch = Assert.Single(pattern.Entities.OfType<ContinuousEntity>().SelectMany(e => e.DynamicEntities).OfType<Quaneren.Core.Entities.Notches.Notch>());
            Assert.Equal(Quaneren.Core.Entities.Notches.Side.Internal, notch.Position.Side);
            // The depth is the size of the negative Z, and the negative sign is what places the
            // cut on the internal side.
            Assert.Equal(0.25, notch.Depth, 6);
        }

        private string Write(string name, params string[] lines)
        {
            string path = Path.Combine(_folder, name);
            // The trailing newline ends the final EOF value on its own line, just as every other
            // value is ended.
            File.WriteAllText(path, string.Join("\n", lines) + "\n", Encoding.ASCII);
            return path;
        }

        private static double[] Native(Quaneren.Core.Geometry.Point2d point)
        {
            // Rounding to nine places lets sums such as 0.9999999999999998 compare equal to 1 in
            // the exact array comparisons.
            return new[] { Math.Round(point.X, 9), Math.Round(point.Y, 9) };
        }
    }
}
