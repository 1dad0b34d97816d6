/*
 * Round-trips geometry through the Gerber and CMD writers and readers, and parses short
 * hand-written CMD text, checking which layer and shape each entity comes back as. Each test gets
 * its own temporary folder: the constructor creates it and Dispose removes it with its contents,
 * and xUnit builds a fresh instance for each test. The first test builds a project with one
 * pattern nested once, writes it both ways and reads each file back. The other tests feed short
 * files or lines straight to an importer or converter. Helpers build points, wrap CMD lines into a
 * stream, and turn entities into point strings that don't depend on order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using Quaneren.Conversion;
using Quaneren.Conversion.Cmd;
using Quaneren.Conversion.Gbr;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Xunit;
using Copy = Quaneren.Core.Nesting.Pattern.Copy;
using Position = Quaneren.Core.Entities.Notches.Position;

namespace Quaneren.Tests.Conversion
{
    /// <summary>
    /// A made nest exported as the nest export command writes it (Gerber) and as the pattern
    /// export writes it (CMD), then imported again by the importers.
    /// </summary>
    public class GerberCmdTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps repeated or parallel runs from sharing files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "gbr-" + Guid.NewGuid().ToString("N"));

        public GerberCmdTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes the exported .gbr and .cmd files.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void NestWithDrillNotchCreaseAndInkjetReadsBackFromGerberAndCmd()
        {
            var inkjetLayer = new Layer("Inkjet");
            // The copy constructor leaves the shared default map untouched; the crease layer and a
            // new inkjet layer are then mapped to their tools.
            var toolMap = new Dictionary<Layer, ToolReference>(Project.DefaultToolReferenceMap)
            {
                { Project.DefaultCreaseLayer, Project.DefaultCreaseToolReference },
                { inkjetLayer, new ToolReference(ProcessType.Inkjet, 0) },
            };
            var none = Project.DefaultSecondaryLayers;
            // The asserts below expect this slit back as a cut from 2,0 to 2,0.25 relative to the
            // square's corner: 0.25 deep, at 2 along the first edge.
            var notch = new Notch(Project.DefaultNotchLayer, Style.Slit, new PositiveDouble(0.25), NonnegativeDouble.Zero, new Position(2));
            // A closed 4 by 4 square carrying the notch, a drill point at 1,1, a crease line at y
            // 2 and an inkjet line at y 3, so each process lands in its own place and can be told
            // apart after import.
            var pattern = new Pattern(new Entity[]
            {
                new PolyEntity(Project.DefaultCutLayer, none, new[] { P(0, 0), P(4, 0), P(4, 4), P(0, 4), P(0, 0) }, null,
                    new List<DynamicEntity> { notch }.AsReadOnly()),
                new PointEntity(Project.DefaultDrillLayer, none, P(1, 1), 0, new NonnegativeDouble(0.25)),
                new LineEntity(Project.DefaultCreaseLayer, none, P(1, 2), P(3, 2)),
                new LineEntity(inkjetLayer, none, P(1, 3), P(3, 3)),
            }, PerimeterType.Derived, Point2d.Zero, 0, "Piece");
            var template = Library.GetDefaultMaterialTemplate();
            var roll = new RollInstance(template, new PositiveDouble(140));
            // The copy sits at 10,10 on the roll, so the reads below subtract the square's corner
            // instead of comparing absolute coordinates.
            var nest = new Nest(roll, new[] { new Copy(pattern, P(10, 10)) });
            var project = new PresentationProject(new[] { pattern }, new MaterialCollection(new[] { template }, new[] { roll }), new List<Nest> { nest },
                new ReadOnlyDictionary<Layer, ToolReference>(toolMap), Project.SavedState.NotPersisted);
            // The same tools serve the Gerber export and, through ImportLayers, the mapping of
            // imported tools back to layers.
            var tools = new ToolCollection { new MarkingTool(), new InkjetTool(), new CuttingTool("Knife"), new NotchTool(), new CreasingTool(), new DrillTool() };
            var importLayers = new ImportLayers(tools);
            var templates = new[] { template };

            string gbr = Path.Combine(_folder, "nest.gbr");
            Exporter.WriteGerberFile(gbr, project, nest, new GerberOptions(), tools, PriorityListFileSource.DefaultPriorityList);
            Pattern fromGerber;
            using (var stream = File.OpenRead(gbr))
                fromGerber = Importer.BuildFromGerber(gbr, stream, importLayers, new GerberOptions(), 140, templates).Patterns.Single();

            // The knife comes back on the cut layer (square, crease, notch slit), the pen on the
            // plot layer (inkjet line) and the drill hit as a drill point, each noted by its points
            // relative to the square's corner.
            var origin = fromGerber.Entities.OfType<PolyEntity>().SelectMany(e => e.Points).Aggregate((a, b) => new Point2d(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y)));
            // Describe drops repeats and sorts, so the square's five written corners compare as
            // the four distinct points "0,0 0,4 4,0 4,4", whatever order or direction they came
            // in.
            Assert.Equal(new[] { "0,0 0,4 4,0 4,4", "1,2 3,2", "2,0 2,0.25" }, Describe<PolyEntity>(fromGerber, Project.DefaultCutLayer, origin, e => e.Points));
            Assert.Equal(new[] { "1,3 3,3" }, Describe<PolyEntity>(fromGerber, Project.DefaultPlotLayer, origin, e => e.Points));
            Assert.Equal(new[] { "1,1" }, Describe<PointEntity>(fromGerber, Project.DefaultDrillLayer, origin, e => new[] { e.Center }));

            string cmd = Path.Combine(_folder, "nest.cmd");
            // The CMD export takes the patterns and not the nest, so the copy's 10,10 placement
            // plays no part here.
            Exporter.WriteCmd(cmd, project, new[] { pattern }, new CmdExportOptions());
            Pattern fromCmd;
            using (var stream = File.OpenRead(cmd))
                fromCmd = Importer.BuildFromCmd(cmd, stream, importLayers, new CmdImportOptions(), 140, templates).Patterns.Single();

            // The notch punch is read back as a notch on the square, the drill hit as a drill point.
            var edge = fromCmd.Entities.OfType<ContinuousEntity>().Single(e => e.Layer == Project.DefaultCutLayer);
            // The notch is found among the edge's DynamicEntities and not as a separate entity,
            // which shows the punch was reattached to the square.
            Assert.Single(edge.DynamicEntities.OfType<Notch>());
            Assert.Single(fromCmd.Entities.OfType<PointEntity>(), p => p.Layer == Project.DefaultDrillLayer);
        }

        [Fact]
        public void GerberPatternReadsBackWhenTheFileEndsWithoutTheEndOfTableCode()
        {
            // A square cut as pattern N1 by a file that stops without M0.
            string gbr = Path.Combine(_folder, "open.gbr");
            // Values 0 and 400 trace one closed square, and the text ends right after the last
            // block.
            File.WriteAllText(gbr, "N1*X0Y0*M14*X400Y0*X400Y400*X0Y400*X0Y0*M15*\n");
            var templates = new[] { Library.GetDefaultMaterialTemplate() };
            var importLayers = new ImportLayers(new ToolCollection { new MarkingTool(), new CuttingTool("Knife"), new DrillTool() });

            Pattern pattern;
            using (var stream = File.OpenRead(gbr))
                pattern = Importer.BuildFromGerber(gbr, stream, importLayers, new GerberOptions(), 140, templates).Patterns.Single();

            // A single entity, on the cut layer: the square survives although the file never
            // closes its table.
            Assert.Equal(Project.DefaultCutLayer, Assert.Single(pattern.Entities).Layer);
        }

        [Fact]
        public void CmdCircleAfterAMaterialCommandStaysAWholeCircle()
        {
            // MTRL moves the origin; the circle's second line holds its angles, 0 to 360, which
            // are no position and do not move with it.
            var pattern = ImportCmd("<MTRL>    M1",
                "<CIRC>        10.000    10.000",
                "   <CUTME>     0.000   360.000     2.540");

            var circle = Assert.IsType<CircleEntity>(Assert.Single(pattern.Entities));
            // The third value 2.540 comes back as radius 1, and in the next test 10.160 gives
            // length 4, so both read file lengths divided by 2.54. Angles 0 and 360 left unmoved
            // give a whole circle.
            Assert.Equal(1, circle.Radius, 6);
        }

        [Fact]
        public void CmdSegmentOfTwoLinesKeepsItsEndPointWhenTheLayerFollowsIt()
        {
            var pattern = ImportCmd("<SEGP>         0.000     0.000",
                "              10.160     0.000 <CUTME>");

            var line = Assert.IsType<LineEntity>(Assert.Single(pattern.Entities));
            // The two points are 10.160 apart, which is 4 after dividing by 2.54; length 4 proves
            // the second point was read although the layer token follows it on the same line.
            Assert.Equal(4, line.A.DistanceTo(line.B), 6);
        }

        [Fact]
        public void CmdPointOnALayerWithoutAToolIsDrawnWithThePen()
        {
            var point = new PointEntity(new Layer("Unmapped"), Project.DefaultSecondaryLayers, P(1, 1), 0, new NonnegativeDouble(0.25));

            // Looks up the PointEntity converter by type and calls it with a zero origin and an
            // empty ToolReferenceMap, so the point's layer has no tool.
            string cmd = new EntityToCmdConversionFunctions().ConversionDictionary[typeof(PointEntity)](point, Point2d.Zero, 0, new ToolReferenceMap(), new CmdExportOptions());

            Assert.Contains("<PENME>", cmd);
        }

        private static Pattern ImportCmd(params string[] lines)
        {
            // Lines are joined with CRLF and get a final CRLF so the last line ends like the
            // others; ASCII keeps one byte per character.
            using (var stream = new MemoryStream(Encoding.ASCII.GetBytes(string.Join("\r\n", lines) + "\r\n")))
                return new CmdImporter().BuildPatterns(stream, "test.cmd", new CmdImportOptions()).Single();
        }

        private static Point2d P(double x, double y) => new Point2d(x, y);

        /// <summary>
        /// Keeps only entities of type T on the given layer. Each point is shifted by origin,
        /// rounded to two decimals, de-duplicated and sorted, and the per-entity strings are then
        /// sorted, so entity order, direction and repeated closing points don't affect the result.
        /// </summary>
        private static IEnumerable<string> Describe<T>(Pattern pattern, Layer layer, Point2d origin, Func<T, IEnumerable<Point2d>> points) where T : Entity =>
            pattern.Entities.OfType<T>().Where(e => e.Layer == layer)
                .Select(e => string.Join(" ", points(e).Select(p => Math.Round(p.X - origin.X, 2) + "," + Math.Round(p.Y - origin.Y, 2)).Distinct().OrderBy(p => p)))
                .OrderBy(l => l);
    }
}
