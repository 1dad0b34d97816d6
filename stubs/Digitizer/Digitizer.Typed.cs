// Stand-in for the old CadShot's native Digitizer (no registry serves it): the members Quaneren.CadShot
// calls with Quaneren's own types (Quaneren.Mathematics Point2d, Poly2d, MinMax; CallabexColor), over
// the work done in Digitizer.cs, and the Operations it runs on a worker.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Mathematics;

namespace Quaneren.CadShot.Core
{
    public partial class Digitizer
    {
        /// <summary>The colour of the bare table that outline searches tell pieces from.</summary>
        public CallabexColor TableColor
        {
            get => new CallabexColor(TableColorRgb[0], TableColorRgb[1], TableColorRgb[2]);
            set => SetTableColor(value.R, value.G, value.B);
        }

        /// <summary>The colour of the pieces that outline searches look for.</summary>
        public CallabexColor PatternColor
        {
            get => new CallabexColor(PatternColorRgb[0], PatternColorRgb[1], PatternColorRgb[2]);
            set => SetPatternColor(value.R, value.G, value.B);
        }

        /// <summary>Takes the table colour as the average of the image inside the box (pixels).</summary>
        public void SampleTableColor(MinMax area)
        {
            byte[] c = Sample(area.Min.X, area.Min.Y, area.Max.X, area.Max.Y);
            SetTableColor(c[0], c[1], c[2]);
        }

        /// <summary>Takes the pattern colour as the average of the image inside the box (pixels).</summary>
        public void SamplePatternColor(MinMax area)
        {
            byte[] c = Sample(area.Min.X, area.Min.Y, area.Max.X, area.Max.Y);
            SetPatternColor(c[0], c[1], c[2]);
        }

        /// <summary>Finds the calibration circles between two opposite corners of the chart (pixels).</summary>
        public void Calibrate(Point2d first, Point2d second)
        {
            Calibrate(first.X, first.Y, second.X, second.Y);
        }

        /// <summary>Image pixel to table position, measured from the table centre.</summary>
        public Point2d ToTable(Point2d pixel)
        {
            ToTable(pixel.X, pixel.Y, out double x, out double y);
            return new Point2d(x, y);
        }

        /// <summary>Table position, measured from the table centre, to image pixel.</summary>
        public Point2d FromTable(Point2d table)
        {
            FromTable(table.X, table.Y, out double x, out double y);
            return new Point2d(x, y);
        }
    }

    /// <summary>Outline searches and the steps that turn their pixel outlines into table outlines.</summary>
    public static class Operations
    {
        /// <summary>The outline (image pixels) of the piece at, or first right of, the point.</summary>
        public static Poly2d[] FindEdges(Digitizer digitizer, Point2d searchStart)
        {
            return ToPolys(digitizer.FindEdge(searchStart.X, searchStart.Y));
        }

        /// <summary>The outline (image pixels) of the hole at the point.</summary>
        public static Poly2d[] FindHoles(Digitizer digitizer, Point2d searchStart)
        {
            return ToPolys(digitizer.FindHole(searchStart.X, searchStart.Y));
        }

        /// <summary>Image-pixel outlines to table outlines measured from the table's corner; null if cancelled.</summary>
        public static Poly2d[] DeskewAsync(Poly2d[] polys, Digitizer digitizer, BackgroundWorker worker)
        {
            return Each(polys, worker, poly => new Poly2d(poly.Select(p =>
            {
                digitizer.ToTable(p.X, p.Y, out double x, out double y);
                return new Point2d(x + digitizer.TableCenterX, y + digitizer.TableCenterY);
            }).ToList()));
        }

        /// <summary>
        /// Drops the points that stray less than the tolerance from the line through their
        /// neighbours (Douglas-Peucker); null if cancelled.
        /// </summary>
        public static Poly2d[] ThinAsync(Poly2d[] polys, double tolerance, BackgroundWorker worker)
        {
            return Each(polys, worker, poly =>
            {
                List<Point2d> points = poly.ToList();
                if (points.Count < 4)
                {
                    return new Poly2d(points);
                }

                // A closed outline is split at the point farthest from its first point.
                int far = Enumerable.Range(1, points.Count - 1)
                                    .OrderByDescending(i => Distance(points[0], points[i])).First();
                List<Point2d> result = new List<Point2d>();
                Simplify(points, 0, far, tolerance, result);
                Simplify(points.Skip(far).Concat(points.Take(1)).ToList(), 0, points.Count - far, tolerance, result);
                return new Poly2d(result);
            });
        }

        /// <summary>Multiplies every coordinate by the factors; null if cancelled.</summary>
        public static Poly2d[] ScaleAsync(Poly2d[] polys, double scaleX, double scaleY, BackgroundWorker worker)
        {
            return Each(polys, worker, poly => new Poly2d(poly.Select(p => new Point2d(p.X * scaleX, p.Y * scaleY)).ToList()));
        }

        private static Poly2d[] ToPolys(List<double[]> outline)
        {
            return outline.Count == 0
                ? new Poly2d[0]
                : new[] { new Poly2d(outline.Select(p => new Point2d(p[0], p[1])).ToList()) };
        }

        private static Poly2d[] Each(Poly2d[] polys, BackgroundWorker worker, Func<Poly2d, Poly2d> step)
        {
            if (polys == null)
            {
                return null;
            }

            Poly2d[] result = new Poly2d[polys.Length];
            for (int i = 0; i < polys.Length; i++)
            {
                if (worker != null && worker.CancellationPending)
                {
                    return null;
                }

                result[i] = step(polys[i]);
                if (worker != null && worker.WorkerReportsProgress)
                {
                    worker.ReportProgress((i + 1) * 100 / polys.Length);
                }
            }

            return result;
        }

        /// <summary>Adds points[from .. to - 1] that the tolerance keeps; points[to] is left to the next run.</summary>
        private static void Simplify(List<Point2d> points, int from, int to, double tolerance, List<Point2d> result)
        {
            result.Add(points[from]);
            Keep(points, from, to, tolerance, result);
        }

        private static void Keep(List<Point2d> points, int from, int to, double tolerance, List<Point2d> result)
        {
            int index = -1;
            double worst = tolerance;
            for (int i = from + 1; i < to; i++)
            {
                double d = DistanceToLine(points[i], points[from], points[to]);
                if (d > worst)
                {
                    worst = d;
                    index = i;
                }
            }

            if (index < 0)
            {
                return;
            }

            Keep(points, from, index, tolerance, result);
            result.Add(points[index]);
            Keep(points, index, to, tolerance, result);
        }

        private static double Distance(Point2d a, Point2d b)
        {
            return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }

        private static double DistanceToLine(Point2d p, Point2d a, Point2d b)
        {
            double length = Distance(a, b);
            if (length < 1e-12)
            {
                return Distance(p, a);
            }

            return Math.Abs((b.X - a.X) * (a.Y - p.Y) - (a.X - p.X) * (b.Y - a.Y)) / length;
        }
    }
}
