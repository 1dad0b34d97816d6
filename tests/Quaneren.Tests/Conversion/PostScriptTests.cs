/*
 * Tests the PostScript scanner, interpreter and importer. Scanner tests pull objects one at a time
 * and compare their printed forms. Interpreter tests run programs through a PostScriptContext
 * whose PathGraphics records every device-space path call as text, so each assert is the exact
 * call sequence the program must produce. Importer tests put an EPS in a memory stream and import
 * it under a temporary file name that only places the log. They then delete the log written beside
 * it and check the resulting arcs, bounds or layers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quaneren.Conversion.PostScript;
using Quaneren.Conversion.PostScript.Graphics;
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Conversion.PostScript.Procedures;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Xunit;

namespace Quaneren.Tests.Conversion
{
    /// <summary>
    /// The PostScript scanner and interpreter, which draws here into graphics that note the
    /// device-space path calls it receives, and the importer, whose graphics (Core4Graphics) build
    /// Core entities; their layers load under Mono with the PresentationCore stand-in beside the tests.
    /// </summary>
    public class PostScriptTests
    {
        private static List<PostScriptObject> Scan(string source)
        {
            // Scanning needs no context; GetNextObject returns null at the end of input, which
            // ends the loop.
            var scanner = new PostScriptScanner(null, new StringReader(source));
            var objects = new List<PostScriptObject>();
            PostScriptObject obj;
            while ((obj = scanner.GetNextObject()) != null)
            {
                objects.Add(obj);
            }
            return objects;
        }

        [Fact]
        public void PathProgramScansIntoNumbersNamesProceduresAndStrings()
        {
            // Covers a comment line, a literal name, a procedure, a real with an exponent, a radix
            // integer, a string with nested and escaped parentheses and an octal escape, a hex
            // string and an ASCII85 string.
            var objects = Scan("%!PS-Adobe-3.0 EPSF-3.0\n/m {moveto} bind def\n" +
                               "newpath 0 0 m 100.5 -2e1 lineto 16#1F 0 rlineto closepath\n" +
                               "(a (nested) \\(string\\)\\101) <48 49 7> <~87cURDZ~> stroke");

            // -2e1 prints as -20 and 16#1F as 31; the three strings are expected as their decoded
            // text in parentheses, and the procedure as its commands in braces, through Describe.
            Assert.Equal(new[] { "/m", "{moveto}", "bind", "def", "newpath", "0", "0", "m", "100.5", "-20", "lineto", "31", "0", "rlineto",
                "closepath", "(a (nested) (string)A)", "(HIp)", "(Hello)", "stroke" }, objects.Select(Describe));
            // Index 11 is the 16#1F token, which must stay an integer and not become a real.
            Assert.IsType<PostScriptInteger>(objects[11]);
            // /m is a literal name, while bind, read without a slash, is executable.
            Assert.False(((PostScriptName)objects[0]).IsExecutable);
            Assert.True(((PostScriptName)objects[2]).IsExecutable);
        }

        [Fact]
        public void UnterminatedProcedureIsAnError()
        {
            var scanner = new PostScriptScanner(null, new StringReader("{ 0 0 moveto"));

            // An open brace with no matching close fails once the input runs out.
            var e = Assert.Throws<PostScriptParseException>(() => scanner.GetNextObject());
            Assert.Equal("EOF!", e.Message);
        }

        [Fact]
        public void PathsAreDrawnThroughTheMatrixAsPostScriptComposesIt()
        {
            // Each interpreter test gets fresh graphics and an empty list of start-up scripts.
            var graphics = new PathGraphics();
            var context = new PostScriptContext(graphics, new List<string>());

            // The scanner gets the context and no reader, since Load takes the program text itself
            // and runs it.
            bool loaded = new PostScriptScanner(context, null).Load(new StringReader(
                "/box { newpath 0 0 moveto 72 0 rlineto 0 36 rlineto -72 0 rlineto closepath stroke } def\n" +
                "gsave 10 20 translate 2 2 scale box grestore 1 1 moveto 3 4 lineto\n" +
                "gsave [1 0 0 -1 0 100] concat 90 rotate 10 0 moveto grestore"));

            Assert.True(loaded);
            // Under translate 10 20 and scale 2 2, the 72 by 36 box becomes 144 by 72, from 10,20
            // to 154,92. grestore restores the identity, so 1,1 and 3,4 pass unchanged. rotate
            // applies before the earlier concat, so 10,0 turns to 0,10 and then flips to 0,100-10
            // = 0,90.
            Assert.Equal(new[]
            {
                "newpath", "moveto 10,20", "lineto 154,20", "lineto 154,92", "lineto 10,92", "closepath", "stroke",
                "moveto 1,1", "lineto 3,4", "moveto 0,90"
            }, graphics.Calls);
        }

        [Fact]
        public void SetmatrixMakesACopyOfItsOperandTheCurrentMatrix()
        {
            var graphics = new PathGraphics();
            var context = new PostScriptContext(graphics, new List<string>());

            bool loaded = new PostScriptScanner(context, null).Load(new StringReader(
                "/m matrix currentmatrix def [2 0 0 2 10 20] setmatrix 1 1 moveto m setmatrix 5 0 translate m setmatrix 1 1 lineto"));

            Assert.True(loaded);
            // m holds the identity, and [2 0 0 2 10 20] maps 1,1 to 12,22. translate then changes
            // the current matrix, and the final m setmatrix still gives 1,1, which holds only if
            // setmatrix copied m instead of sharing it.
            Assert.Equal(new[] { "moveto 12,22", "lineto 1,1" }, graphics.Calls);
        }

        [Fact]
        public void TrigonometryTakesAndGivesAnglesInDegrees()
        {
            var graphics = new PathGraphics();
            var context = new PostScriptContext(graphics, new List<string>());

            bool loaded = new PostScriptScanner(context, null).Load(new StringReader(
                "0 0 moveto 60 cos 100 mul 30 sin 100 mul lineto 1 1 atan -1 0 atan lineto"));

            Assert.True(loaded);
            // 60 cos and 30 sin are both 0.5, and times 100 give 50,50; atan takes numerator then
            // denominator and answers from 0 to 360, so 1 1 atan is 45 and -1 0 atan is 270.
            Assert.Equal(new[] { "moveto 0,0", "lineto 50,50", "lineto 45,270" }, graphics.Calls);
        }

        [Fact]
        public void ForLoopWhoseStepPointsAwayFromTheLimitRunsNoTimes()
        {
            var graphics = new PathGraphics();
            var context = new PostScriptContext(graphics, new List<string>());

            bool loaded = new PostScriptScanner(context, null).Load(new StringReader(
                "0 0 moveto 0 -1 10 { 0 lineto } for 10 1 0 { 0 lineto } for 5 5 lineto"));

            Assert.True(loaded);
            // 0 -1 10 steps down toward a higher limit and 10 1 0 steps up toward a lower one, so
            // neither body runs and no lineto to x 0 appears.
            Assert.Equal(new[] { "moveto 0,0", "lineto 5,5" }, graphics.Calls);
        }

        [Fact]
        public void RcheckReportsStringsReadableWhetherReadOnlyOrNot()
        {
            var graphics = new PathGraphics();
            var context = new PostScriptContext(graphics, new List<string>());

            bool loaded = new PostScriptScanner(context, null).Load(new StringReader(
                "(abc) rcheck { 1 1 moveto } if (abc) readonly rcheck { 2 2 moveto } if"));

            Assert.True(loaded);
            // Both ifs run, so rcheck pushes true for a plain string and for one made readonly.
            Assert.Equal(new[] { "moveto 1,1", "moveto 2,2" }, graphics.Calls);
        }

        /// <summary>
        /// An Illustrator EPS body that names the Illustrator procsets instead of including them, run
        /// by the importer's interpreter with the start-up scripts shipped beside the DLL.
        /// </summary>
        [Fact]
        public void IllustratorOperatorsDrawThroughTheStartUpScripts()
        {
            // Where PostScriptImporter looks for them.
            string folder = Path.GetDirectoryName(typeof(PostScriptImporter).Assembly.Location);
            var graphics = new PathGraphics();
            // The paths point at the start-up scripts beside the importer's assembly, which
            // provide the procset that the program only names.
            var context = new PostScriptContext(graphics, new List<string>
            {
                Path.Combine(folder, "PostScript\\AIinit.ps"),
                Path.Combine(folder, "PostScript\\systeminit.ps")
            });

            bool loaded = new PostScriptScanner(context, null).Load(new StringReader(
                "%%IncludeResource: procset Adobe_Illustrator_AI5 1.3 0\n" +
                "Adobe_Illustrator_AI5 /initialize get exec\n" +
                "1 XR 0 0 0 1 k 1 w 0 j 0 J 4 M [] 0 d 0 D 0 O 0 R 0 A\n" +
                "0 0 m 72 0 L 72 72 l 36 100 0 72 v 0 36 0 0 y f\n" +
                "Adobe_Illustrator_AI5 /terminate get exec\n"));

            Assert.True(loaded);
            // v takes its first control point from the current point, 72,72, and y repeats its end
            // point 0,0 as the second control point; the expected calls show f closing the path
            // before fill.
            Assert.Equal(new[]
            {
                "moveto 0,0", "lineto 72,0", "lineto 72,72", "curveto 72,72 36,100 0,72", "curveto 0,36 0,0 0,0", "closepath", "fill", "newpath"
            }, graphics.Calls);
        }

        /// <summary>
        /// An EPS path with arcs, imported by the importer into Core arcs (radius in inches, start and
        /// sweep in degrees): a quarter arc drawn each way (arc counterclockwise, arcn clockwise), the
        /// same under a mirroring matrix, where both run the other way round in device space, and
        /// whole circles, closed either way round, also as a hole in a square.
        /// </summary>
        [Theory]
        [InlineData("72 0 moveto 0 0 72 0 90 arc closepath stroke newpath 0 72 moveto 0 0 72 90 0 arcn", "1 0 90|1 90 -90")]
        [InlineData("0 400 translate 1 -1 scale 144 72 moveto 72 72 72 0 90 arc closepath stroke newpath 72 144 moveto 72 72 72 90 0 arcn", "1 0 -90|1 -90 90")]
        [InlineData("336 300 moveto 300 300 36 0 360 arc closepath stroke newpath 250 200 moveto 200 200 50 360 0 arcn", "0.5 0 360 closed|0.694444 0 -360 closed")]
        [InlineData("0 0 moveto 400 0 lineto 400 400 lineto 0 400 lineto closepath 250 200 moveto 200 200 50 0 360 arc", "0.694444 0 360 closed")]
        public void ArcsImportWithTheSweepAskedFor(string path, string arcs)
        {
            // The file is never created; its name only places the log, which the importer writes
            // beside it as .txt and which is deleted below.
            string file = Path.Combine(Path.GetTempPath(), "arc-" + System.Guid.NewGuid().ToString("N") + ".eps");
            // The test path is wrapped in an EPS header, a leading newpath and a trailing
            // closepath stroke.
            var eps = new MemoryStream(System.Text.Encoding.ASCII.GetBytes("%!PS-Adobe-3.0 EPSF-3.0\nnewpath " + path + " closepath stroke\n"));

            var pattern = new PostScriptImporter().ImportPostScript(file, eps);
            File.Delete(Path.ChangeExtension(file, ".txt"));

            // Radii are in inches at 72 points each, so 72 gives 1, 36 gives 0.5 and 50 gives
            // 0.694444. Angles are turned from radians into degrees and rounded to six places. In
            // the mirrored case the y flip turns the counterclockwise quarter arc from 0 into
            // sweep -90.
            Assert.Equal(arcs, string.Join("|", pattern.Entities.OfType<ArcEntity>().Select(a => System.Math.Round(a.Radius, 6) + " " +
                System.Math.Round(a.StartAngle * 180 / System.Math.PI, 6) + " " + System.Math.Round(a.SweepAngle * 180 / System.Math.PI, 6) + (a.IsClosed ? " closed" : ""))));
        }

        /// <summary>
        /// Device space is user space here; each call is noted with its points.
        /// </summary>
        private class PathGraphics : PostScriptGraphics
        {
            /// <summary>
            /// Each call is stored as its name and rounded points, in the order received.
            /// </summary>
            public readonly List<string> Calls = new List<string>();

            public override PostScriptMatrix DefaultMatrix => new PostScriptMatrix();

            public override PostScriptGraphicsState CurrentState
            {
                // Each read wraps the current matrix in a new state.
                get => new PostScriptGraphicsState(CurrentMatrix);
                // Setting copies the state's transform into the current matrix in place instead of
                // replacing the matrix object.
                set => CurrentMatrix.Set(value.Transform);
            }

            public override void Reset() => CurrentMatrix = null;
            /// <summary>
            /// Assigning CurrentPoint inside the call leaves the current point at the device point
            /// just drawn to.
            /// </summary>
            public override void MoveToD(Point2d pt) => Note("moveto", CurrentPoint = pt);
            public override void LineToD(Point2d pt) => Note("lineto", CurrentPoint = pt);
            public override void CurveToD(Point2d pt1, Point2d pt2, Point2d pt3) => Note("curveto", pt1, pt2, CurrentPoint = pt3);
            /// <summary>
            /// Arc calls note only their centre, not radius or angles.
            /// </summary>
            public override void ArcD(Point2d pt, double r, double ts, double te) => Note("arc", pt);
            public override void EllipseArcD(Point2d pt, Point2d pts, Point2d pte) => Note("ellipse", pt);
            public override void ArcNd(Point2d pt, double r, double ts, double te) => Note("arcn", pt);
            public override void EllipseArcNd(Point2d pt, Point2d pts, Point2d pte) => Note("ellipsen", pt);
            public override void NewPath() => Calls.Add("newpath");
            public override void ClosePath() => Calls.Add("closepath");
            public override void Stroke() => Calls.Add("stroke");
            public override void Fill() => Calls.Add("fill");

            /// <summary>
            /// Rounding to six places hides floating error from cos, sin and rotate, so results
            /// such as 0,90 and 50,50 compare exactly.
            /// </summary>
            private void Note(string name, params Point2d[] points) =>
                Calls.Add(name + " " + string.Join(" ", System.Array.ConvertAll(points, pt => System.Math.Round(pt.X, 6) + "," + System.Math.Round(pt.Y, 6))));
        }

        private static string Describe(PostScriptObject obj)
        {
            switch (obj)
            {
                case PostScriptPushProcedure push:
                    // The cast expects a pushed procedure's value to be a
                    // PostScriptDefineProcedure; nested procedures are described recursively.
                    return "{" + string.Join(" ", ((PostScriptDefineProcedure)push.Value).Commands.Select(Describe)) + "}";
                default:
                    return obj.ToString();
            }
        }

        /// <summary>
        /// The import log of a file in a folder whose name has a dot goes beside the file, named
        /// after it.
        /// </summary>
        [Fact]
        public void ImportLogGoesBesideTheFileWhenItsFolderNameHasADot()
        {
            // The .d suffix puts a dot in the folder name while the file name keeps its own .eps
            // extension.
            string folder = Path.Combine(Path.GetTempPath(), "ps-" + System.Guid.NewGuid().ToString("N") + ".d");
            Directory.CreateDirectory(folder);
            try
            {
                var eps = new MemoryStream(System.Text.Encoding.ASCII.GetBytes("%!PS-Adobe-3.0 EPSF-3.0\nnewpath 0 0 moveto 72 0 lineto 72 72 lineto closepath stroke\n"));

                new PostScriptImporter().ImportPostScript(Path.Combine(folder, "shape.eps"), eps);

                // The log sits in that same folder as shape.txt, named after shape.eps.
                Assert.True(File.Exists(Path.Combine(folder, "shape.txt")));
            }
            finally
            {
                // The finally block removes the folder and the log even when the assert fails.
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// An importer used for a second file gives only that file's paths.
        /// </summary>
        [Fact]
        public void SecondImportWithTheSameImporterHoldsOnlyTheSecondFilesPaths()
        {
            string file = Path.Combine(Path.GetTempPath(), "two-" + System.Guid.NewGuid().ToString("N") + ".eps");
            var importer = new PostScriptImporter();
            importer.ImportPostScript(file, new MemoryStream(System.Text.Encoding.ASCII.GetBytes("%!PS-Adobe-3.0 EPSF-3.0\n" +
                "newpath 0 0 moveto 144 0 lineto 144 144 lineto 0 144 lineto closepath stroke\n")));

            // The first file's square is 144 points, or 2 inches, wide; this triangle is 72
            // points, or 1 inch.
            var pattern = importer.ImportPostScript(file, new MemoryStream(System.Text.Encoding.ASCII.GetBytes("%!PS-Adobe-3.0 EPSF-3.0\n" +
                "newpath 0 0 moveto 72 0 lineto 72 72 lineto closepath stroke\n")));
            File.Delete(Path.ChangeExtension(file, ".txt"));

            var bounds = pattern.Entities.GetBounds();
            // A width of 1 inch shows that none of the first file's 2-inch square was carried over
            // into this pattern.
            Assert.Equal(1, bounds.Max.X - bounds.Min.X, 6);
        }

        #region Clipping

        /// <summary>
        /// A clip path closed before clip, as is usual, imports on the reference layer; the path
        /// stroked after it stays on the plot layer. Each closed path is a polyline and its
        /// closing line.
        /// </summary>
        [Fact]
        public void ClosedClipPathImportsOnTheReferenceLayer()
        {
            string file = Path.Combine(Path.GetTempPath(), "clip-" + System.Guid.NewGuid().ToString("N") + ".eps");
            var eps = new MemoryStream(System.Text.Encoding.ASCII.GetBytes("%!PS-Adobe-3.0 EPSF-3.0\n" +
                "newpath 0 0 moveto 144 0 lineto 144 144 lineto 0 144 lineto closepath clip\n" +
                "newpath 36 36 moveto 108 36 lineto 108 108 lineto closepath stroke\n"));

            var pattern = new PostScriptImporter().ImportPostScript(file, eps);
            File.Delete(Path.ChangeExtension(file, ".txt"));

            // Each closed path gives a polyline and its closing line, so two entities per layer:
            // the clipping square on the reference layer and the stroked triangle on the plot
            // layer.
            Assert.Equal(2, pattern.Entities.Count(e => e.Layer == Quaneren.Core.Project.DefaultReferenceLayer));
            Assert.Equal(2, pattern.Entities.Count(e => e.Layer == Quaneren.Core.Project.DefaultPlotLayer));
        }

        #endregion
    }
}
