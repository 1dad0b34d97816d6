using System.Collections.Generic;
using System.IO;
using Quaneren.Conversion.PostScript;
using Quaneren.Conversion.PostScript.Graphics;
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Core.Geometry;
using Xunit;

namespace Quaneren.Tests.Conversion
{
    /// <summary>
    /// An Illustrator EPS body that names the Illustrator procsets instead of including them, run
    /// by the importer's interpreter with the start-up scripts shipped beside the DLL. The
    /// importer's own graphics build Core entities (not under Mono), so the path calls are noted.
    /// </summary>
    public class IllustratorEpsTests
    {
        [Fact]
        public void IllustratorOperatorsDrawThroughTheStartUpScripts()
        {
            // Where PostScriptImporter looks for them.
            string folder = Path.GetDirectoryName(typeof(PostScriptImporter).Assembly.Location);
            var graphics = new PathGraphics();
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
            Assert.Equal(new[]
            {
                "moveto 0,0", "lineto 72,0", "lineto 72,72", "curveto 72,72 36,100 0,72", "curveto 0,36 0,0 0,0", "closepath", "fill"
            }, graphics.Calls);
        }

        /// <summary>
        /// Device space is user space here; each call is noted with its points.
        /// </summary>
        private class PathGraphics : PostScriptGraphics
        {
            public readonly List<string> Calls = new List<string>();

            public override PostScriptMatrix DefaultMatrix => new PostScriptMatrix();

            public override PostScriptGraphicsState CurrentState
            {
                get => new PostScriptGraphicsState(CurrentMatrix);
                set => CurrentMatrix.Set(value.Transform);
            }

            public override void Reset() => CurrentMatrix = null;
            public override void MoveToD(Point2d pt) => Note("moveto", CurrentPoint = pt);
            public override void LineToD(Point2d pt) => Note("lineto", CurrentPoint = pt);
            public override void CurveToD(Point2d pt1, Point2d pt2, Point2d pt3) => Note("curveto", pt1, pt2, CurrentPoint = pt3);
            public override void ArcD(Point2d pt, double r, double ts, double te) => Note("arc", pt);
            public override void EllipseArcD(Point2d pt, Point2d pts, Point2d pte) => Note("ellipse", pt);
            public override void ArcNd(Point2d pt, double r, double ts, double te) => Note("arcn", pt);
            public override void EllipseArcNd(Point2d pt, Point2d pts, Point2d pte) => Note("ellipsen", pt);
            public override void ClosePath() => Calls.Add("closepath");
            public override void Fill() => Calls.Add("fill");

            private void Note(string name, params Point2d[] points) =>
                Calls.Add(name + " " + string.Join(" ", System.Array.ConvertAll(points, pt => System.Math.Round(pt.X, 6) + "," + System.Math.Round(pt.Y, 6))));
        }
    }
}
