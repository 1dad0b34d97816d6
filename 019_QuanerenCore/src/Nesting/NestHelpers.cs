using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Geometry.Clipping;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Nesting
{
    /// <summary>
    /// Moves copies within a nest: a move is cut short where a copy's nesting perimeter would come
    /// closer than the spacing to an obstruction, or would leave the table bounds. A blocked move
    /// slides along the edge that blocks it.
    /// </summary>
    public static class NestHelpers
    {
        /// <summary>
        /// The move a copy (or group) can make and the slips along the edges that stopped it.
        /// </summary>
        private sealed class NestResult
        {
            public static readonly NestResult Overlapped = new NestResult(Point2d.Zero);

            public NestResult(Point2d possible, IEnumerable<Point2d> slips = null)
            {
                Possible = possible;
                Slips = (slips ?? Enumerable.Empty<Point2d>()).Where(s => !IsVectorZero(s)).Distinct().ToArray();
            }

            public Point2d Possible { get; }

            public Point2d[] Slips { get; }

            public bool IsZero => IsVectorZero(Possible);

            public bool IsSlipZero => Slips.Length == 0;

            private static bool IsVectorZero(Point2d v) => v.AbsSquared() < 1e-12;
        }

        #region Areas and tests

        /// <summary>
        /// The parts of the perimeter's bounds that lie outside the perimeter, such as the corners
        /// around a hide. A null perimeter has none.
        /// </summary>
        public static IEnumerable<IPerimeterProvider> InvertPerimeter(this Poly2d perimeter)
        {
            if (perimeter == null || perimeter.Count < 3)
                yield break;

            var clipper = new PolygonClipper();
            clipper.AddPath(new PolygonPath(new RectangularBounds(perimeter.Points).AsPoly.Points), PolyType.Subject, true);
            clipper.AddPath(new PolygonPath(perimeter.Points), PolyType.Clip, true);
            if (!clipper.Execute(ClipType.Difference, PolyFillType.NonZero, PolyFillType.NonZero, out var solution))
                yield break;

            foreach (var node in solution.AllPolys.Where(n => !n.IsOpen && !n.IsHoleNode() && n.Polygon.Count > 2))
            {
                var points = node.Polygon.Select(p => p.ToPoint2d()).ToList();
                points.Add(points[0]);
                yield return new PerimeterArea(new Poly2d(points));
            }
        }

        /// <summary>
        /// Whether the two outlines share some area; outlines that only touch do not overlap.
        /// </summary>
        private static bool Overlap(Poly2d a, Poly2d b)
        {
            if (!a.GetBounds().Intersects(b.GetBounds()))
                return false;

            var clipper = new PolygonClipper();
            clipper.AddPath(new PolygonPath(a.Points), PolyType.Subject, true);
            clipper.AddPath(new PolygonPath(b.Points), PolyType.Clip, true);
            if (!clipper.Execute(ClipType.Intersection, PolyFillType.NonZero, PolyFillType.NonZero, out var solution))
                return false;

            return solution.AllPolys.Where(n => !n.IsOpen && n.Polygon.Count > 2)
                .Any(n => Math.Abs(new Poly2d(n.Polygon.Select(p => p.ToPoint2d()).ToList()).GetArea()) > 1e-6);
        }

        /// <summary>
        /// Whether the obstruction holds back the copy: its filter (when it has one) decides, and a
        /// copy never obstructs itself.
        /// </summary>
        private static bool Obstructs(Obstruction obstruction, Copy copy)
        {
            if (obstruction.Perimeter is Copy obstructingCopy && obstructingCopy.Id == copy.Id)
                return false;

            return obstruction.Filter == null || obstruction.Filter(copy);
        }

        /// <summary>
        /// The copies of others that overlap any of the copies (a copy is not compared with itself).
        /// </summary>
        public static List<Copy> GetOverlappingCopies(IEnumerable<Copy> copies, IEnumerable<Copy> others)
        {
            var copyList = copies.ToList();
            return others.Where(other => copyList.Any(copy => copy.Id != other.Id && Overlap(copy.GetNestingPerimeter(), other.GetNestingPerimeter()))).ToList();
        }

        /// <summary>
        /// The copies of the arguments that overlap another of them or an obstruction that holds
        /// them back.
        /// </summary>
        public static List<Copy> GetOverlappingCopies(NestingArguments arguments)
        {
            var result = new List<Copy>();
            foreach (var copy in arguments.Copies)
            {
                var perimeter = copy.GetNestingPerimeter();
                if (arguments.Copies.Any(other => other.Id != copy.Id && Overlap(perimeter, other.GetNestingPerimeter())) ||
                    arguments.Obstructions.Any(o => Obstructs(o, copy) && Overlap(perimeter, o.Perimeter.GetNestingPerimeter())))
                {
                    result.Add(copy);
                }
            }

            return result;
        }

        /// <summary>
        /// The copies of the arguments that are not fully within the table bounds or, on a hide, not
        /// fully inside the hide's perimeter (the arguments' one, else the nest's).
        /// </summary>
        public static IEnumerable<Copy> GetOutOfBounds(this Nest nest, NestingArguments arguments)
        {
            var tableBounds = arguments.TableBounds.Inflate(new Point2d(1e-6, 1e-6));
            var nestPerimeter = arguments.NestPerimeter ?? nest.HidePerimeter;

            foreach (var copy in arguments.Copies)
            {
                var perimeter = copy.GetNestingPerimeter();
                if (!tableBounds.Contains(new RectangularBounds(perimeter.Points)) ||
                    (nestPerimeter != null && perimeter.Points.Any(p => !nestPerimeter.InPolygon(p, 0, 1e-6, true))))
                {
                    yield return copy;
                }
            }
        }

        #endregion

        #region Keeping within bounds

        /// <summary>
        /// The vector that brings the box inside the bounds; a box larger than the bounds is aligned
        /// with their minimum. False when the box does not fit.
        /// </summary>
        private static bool KeepWithinMaterial(RectangularBounds bounds, RectangularBounds box, out Point2d v)
        {
            var widthTooSmall = box.Width > bounds.Width;
            var heightTooSmall = box.Height > bounds.Height;

            double x = 0;
            double y = 0;
            if (heightTooSmall)
                y = bounds.Min.Y - box.Min.Y;
            else if (box.Max.Y > bounds.Max.Y)
                y = bounds.Max.Y - box.Max.Y;
            else if (box.Min.Y < bounds.Min.Y)
                y = bounds.Min.Y - box.Min.Y;

            if (widthTooSmall)
                x = bounds.Min.X - box.Min.X;
            else if (box.Max.X > bounds.Max.X)
                x = bounds.Max.X - box.Max.X;
            else if (box.Min.X < bounds.Min.X)
                x = bounds.Min.X - box.Min.X;

            v = new Point2d(x, y);
            return !widthTooSmall && !heightTooSmall;
        }

        /// <summary>
        /// The copy moved the least distance that puts it inside the material bounds.
        /// </summary>
        public static Copy CopyConstrainedToMaterialBounds(RectangularBounds materialBounds, Copy copy)
        {
            KeepWithinMaterial(materialBounds, copy.GetBounds(), out var v);
            return v.AbsSquared() < 1e-24 ? copy : copy.WithLocation(copy.Location + v);
        }

        /// <summary>
        /// The move shortened, axis by axis, so that the box stays inside the bounds.
        /// </summary>
        private static Point2d NestToMaterial(RectangularBounds bounds, RectangularBounds box, Point2d v)
        {
            double x = v.X;
            double y = v.Y;
            if (box.Max.X + x > bounds.Max.X)
                x = bounds.Max.X - box.Max.X;
            if (box.Min.X + x < bounds.Min.X)
                x = bounds.Min.X - box.Min.X;
            if (box.Max.Y + y > bounds.Max.Y)
                y = bounds.Max.Y - box.Max.Y;
            if (box.Min.Y + y < bounds.Min.Y)
                y = bounds.Min.Y - box.Min.Y;
            return new Point2d(x, y);
        }

        #endregion

        #region Nesting

        /// <summary>
        /// Moves the copies by the displacement as far as the table bounds and, when nestling, the
        /// obstructions allow, and returns each copy with its moved copy. With nestInPlace the copies
        /// move together by one shared vector, keeping their layout (as when dragging); otherwise
        /// each copy moves on its own. Obstructions with the Nestle condition only count when
        /// nestling; ignoreMaterialGrading leaves out the obstructions that filter by grade.
        /// lockCopyHorizontalGridToMaterialPattern is taken for the callers' form and not used here.
        /// </summary>
        public static ReadOnlyDictionary<Copy, Copy> NestCopies(NestingArguments arguments, Point2d displacement, bool nestle = true,
            bool nestInPlace = false, bool ignoreMaterialGrading = false, bool lockCopyHorizontalGridToMaterialPattern = false)
        {
            var obstructions = arguments.Obstructions
                .Where(o => (nestle || o.Condition == ObstructionCondition.Always) && !(ignoreMaterialGrading && o.Filter != null))
                .ToList();

            var result = new Dictionary<Copy, Copy>();
            if (nestInPlace)
            {
                var offset = NestDependent(arguments, obstructions, displacement);
                foreach (var copy in arguments.Copies)
                    result[copy] = MovedCopy(copy, offset);
            }
            else
            {
                foreach (var copy in arguments.Copies)
                    result[copy] = MovedCopy(copy, NestIndependent(arguments, obstructions, copy, displacement));
            }

            return new ReadOnlyDictionary<Copy, Copy>(result);
        }

        private static Copy MovedCopy(Copy copy, Point2d offset)
        {
            return offset.AbsSquared() < 1e-24 ? copy : copy.WithLocation(copy.Location + offset);
        }

        /// <summary>
        /// The group's move: the shortest one any copy allows; when that stops short, each slip is
        /// tried in turn from there until one moves without being stopped again.
        /// </summary>
        private static Point2d NestDependent(NestingArguments arguments, List<Obstruction> obstructions, Point2d v)
        {
            var first = NestDependentCore(arguments, obstructions, Point2d.Zero, v);
            var offset = first.Possible;
            foreach (var slip in first.Slips)
            {
                var slipped = NestDependentCore(arguments, obstructions, offset, slip);
                offset += slipped.Possible;
                if (slipped.IsSlipZero)
                    break;
            }

            return offset;
        }

        private static NestResult NestDependentCore(NestingArguments arguments, List<Obstruction> obstructions, Point2d offset, Point2d v)
        {
            var copies = arguments.Copies.Select(c => MovedCopy(c, offset)).ToList();
            if (copies.Count == 0)
                return new NestResult(Point2d.Zero);

            var groupBounds = new RectangularBounds(copies.Select(c => c.GetBounds()));
            var nest = new NestResult(NestToMaterial(arguments.TableBounds, groupBounds, v));
            if (nest.IsZero)
                return nest;

            var moving = new HashSet<Guid>(copies.Select(c => c.Id));
            foreach (var copy in copies)
            {
                var copyNest = new NestResult(nest.Possible);
                foreach (var obstruction in obstructions)
                {
                    // The copies of the group move together, so they never block each other.
                    if (obstruction.Perimeter is Copy obstructingCopy && moving.Contains(obstructingCopy.Id))
                        continue;
                    if (!Obstructs(obstruction, copy))
                        continue;

                    var limited = NestPerimeters(copy.GetNestingPerimeter(), obstruction.Perimeter.GetNestingPerimeter(), copyNest.Possible, arguments.GetSpacing(obstruction));
                    if (limited != null)
                        copyNest = limited;
                }

                // The shortest move of any copy is the group's move.
                if (copyNest.Possible.AbsSquared() < nest.Possible.AbsSquared() || copyNest.Slips.Length > 0 && nest.Slips.Length == 0 && copyNest.Possible == nest.Possible)
                {
                    nest = copyNest;
                    if (nest.IsZero && nest.IsSlipZero)
                        return nest;
                }
            }

            return nest;
        }

        /// <summary>
        /// One copy's move, shortened against the obstructions; when it stops short the first slip
        /// is tried from there once.
        /// </summary>
        private static Point2d NestIndependent(NestingArguments arguments, List<Obstruction> obstructions, Copy copy, Point2d v)
        {
            var first = NestIndependentCore(arguments, obstructions, copy, v);
            var offset = first.Possible;
            if (!first.IsSlipZero)
                offset += NestIndependentCore(arguments, obstructions, MovedCopy(copy, offset), first.Slips[0]).Possible;
            return offset;
        }

        private static NestResult NestIndependentCore(NestingArguments arguments, List<Obstruction> obstructions, Copy copy, Point2d v)
        {
            var nest = new NestResult(NestToMaterial(arguments.TableBounds, copy.GetBounds(), v));
            if (nest.IsZero)
                return nest;

            var perimeter = copy.GetNestingPerimeter();
            foreach (var obstruction in obstructions)
            {
                if (!Obstructs(obstruction, copy))
                    continue;

                var limited = NestPerimeters(perimeter, obstruction.Perimeter.GetNestingPerimeter(), nest.Possible, arguments.GetSpacing(obstruction));
                if (limited != null)
                    nest = limited;
            }

            return nest;
        }

        /// <summary>
        /// How far the moving outline can travel along v before it comes within the spacing of the
        /// fixed one. Null when nothing is in the way. The result's slips are the move projected on
        /// the blocking edges; more than one blocking edge at the same distance leaves no move.
        /// </summary>
        private static NestResult NestPerimeters(Poly2d moving, Poly2d fixedPerimeter, Point2d v, double spacing)
        {
            double vabs = v.Abs();
            if (vabs < 1e-6)
                return new NestResult(Point2d.Zero);

            // In the turned frame the move runs along +X.
            double angle = v.Angle;
            var rot = new Transform2d();
            rot.Rotate(-angle);

            var movingSegments = GetClosedSegments(rot, moving);
            var fixedSegments = GetClosedSegments(rot, fixedPerimeter);

            double distance = vabs;
            var blocking = new List<Line2d>();
            foreach (var lnA in movingSegments)
            {
                foreach (var lnB in fixedSegments)
                {
                    if (!SegmentsInteract(lnA, lnB, spacing))
                        continue;

                    var move = SegmentMoveDistance(lnA, lnB, spacing);
                    if (move < distance || (move == distance && blocking.Count > 0))
                    {
                        if (move != distance)
                            blocking.Clear();
                        distance = move;
                        if (!blocking.Contains(lnB))
                            blocking.Add(lnB);
                    }
                }
            }

            if (distance >= double.MaxValue)
                return NestResult.Overlapped;

            if (blocking.Count == 0)
                return null;

            var slips = new List<Point2d>();
            foreach (var ln in blocking)
            {
                var unit = ln.V.Unit().Rotate(angle);
                slips.Add(unit * v.Dot(unit));
            }

            var possible = blocking.Count == 1 ? v * (distance / vabs) : Point2d.Zero;
            return new NestResult(possible, slips);
        }

        /// <summary>
        /// The outline's edges, the closing one included, in the turned frame.
        /// </summary>
        private static List<Line2d> GetClosedSegments(Transform2d rot, Poly2d perimeter)
        {
            if (perimeter == null || perimeter.Count < 2)
                return new List<Line2d>();

            return new Poly2d(rot.Transform(perimeter.Points), true).PolygonSegments.ToList();
        }

        /// <summary>
        /// Whether segment A lies within the spacing of B's extent across the move (Y in the turned
        /// frame).
        /// </summary>
        private static bool SegmentsInteract(Line2d lnA, Line2d lnB, double spacing)
        {
            double low = Math.Min(lnB.A.Y, lnB.B.Y) - spacing;
            double high = Math.Max(lnB.A.Y, lnB.B.Y) + spacing;

            bool Inside(double y) => y > low && y < high;

            return Inside(lnA.A.Y) || Inside(lnA.B.Y) || (lnA.A.Y <= low && lnA.B.Y >= high) || (lnA.B.Y <= low && lnA.A.Y >= high);
        }

        /// <summary>
        /// The shortest distance A can move along +X before one of its ends' spacing circles or its
        /// offset side meets B; double.MaxValue when none does.
        /// </summary>
        private static double SegmentMoveDistance(Line2d lnA, Line2d lnB, double spacing)
        {
            var lengths = new List<double>();
            AddLineLength(lengths, SegmentDistanceToCircle(lnB, lnA.A, spacing));
            AddLineLength(lengths, SegmentDistanceToCircle(lnB, lnA.B, spacing));
            AddLineLength(lengths, SegmentDistanceToLine(OffsetLine(lnA, spacing), lnB));

            return lengths.Count == 0 ? double.MaxValue : lengths.Min();
        }

        private static void AddLineLength(List<double> lengths, Line2d? ln)
        {
            if (ln == null)
                return;

            // A span that runs backwards means the pieces already touch.
            lengths.Add(ln.Value.A.X > ln.Value.B.X ? 0 : ln.Value.Length);
        }

        /// <summary>
        /// The side of the segment pushed out by the spacing towards +X.
        /// </summary>
        private static Line2d OffsetLine(Line2d ln, double spacing)
        {
            var unit = ln.V.Unit();
            var normal = new Point2d(-unit.Y, unit.X) * spacing;
            if (normal.X < 0)
                normal = -normal;
            return ln + normal;
        }

        /// <summary>
        /// Angle of the segment's perpendicular, signed to point towards +X.
        /// </summary>
        private static double CircleNestIntersectLine(Line2d ln)
        {
            return ln.V.Y < 0 ? Math.Atan2(ln.V.X, -ln.V.Y) : Math.Atan2(-ln.V.X, ln.V.Y);
        }

        /// <summary>
        /// The horizontal span from the circle of radius r about the center to the line, or null
        /// when the line is not ahead of the circle.
        /// </summary>
        private static Line2d? SegmentDistanceToCircle(Line2d line, Point2d center, double r)
        {
            var lnn = line - center;
            var thetaPerp = CircleNestIntersectLine(lnn);
            var posx = r * Math.Cos(thetaPerp);
            var intersx = new Point2d(posx, r * Math.Sin(thetaPerp));
            double d;

            if (Math.Abs(lnn.V.Y) < 1e-12)
            {
                var p = lnn.A.X < lnn.B.X ? lnn.A : lnn.B;
                var inSqrt = r * r - p.Y * p.Y;
                if (inSqrt < 0)
                    return null;
                posx = Math.Sqrt(inSqrt);
                intersx = new Point2d(posx, p.Y);
                d = p.X - posx;
            }
            else
            {
                var interspar = (r * Math.Sin(thetaPerp) - lnn.A.Y) / lnn.V.Y;
                if (interspar < 0 || interspar > 1)
                {
                    // The perpendicular touch lies off the segment, so the nearer end is used.
                    var end = interspar < 0 ? lnn.A : lnn.B;
                    var inSqrt = r * r - end.Y * end.Y;
                    if (inSqrt < 0)
                        return null;
                    posx = Math.Sqrt(inSqrt);
                    intersx = new Point2d(posx, end.Y);
                    d = end.X - posx;
                }
                else
                {
                    d = lnn.V.X * interspar + lnn.A.X - posx;
                }
            }

            if (d < -1e-11)
                return null;
            if (d < 0)
                return new Line2d(center.X + intersx.X, center.Y + intersx.Y, center.X + intersx.X, center.Y + intersx.Y);

            return new Line2d(center.X + intersx.X, center.Y + intersx.Y, center.X + intersx.X + d, center.Y + intersx.Y);
        }

        /// <summary>
        /// The horizontal span from segment A to segment B where they share a height, or null when
        /// B is not ahead of A.
        /// </summary>
        private static Line2d? SegmentDistanceToLine(Line2d lnA, Line2d lnB)
        {
            if (lnA.A.Y > lnA.B.Y)
                lnA = lnA.Reverse();
            if (lnB.A.Y > lnB.B.Y)
                lnB = lnB.Reverse();

            if (lnB.B.Y < lnA.A.Y || lnB.A.Y > lnA.B.Y)
                return null;

            double dcap, dcapb;
            Point2d pcap, pcapb;
            if (lnA.A.Y > lnB.A.Y)
            {
                dcap = SegmentIntersectHorizontal(lnB, lnA.A.Y) - lnA.A.X;
                pcap = lnA.A;
            }
            else
            {
                double x = SegmentIntersectHorizontal(lnA, lnB.A.Y);
                dcap = lnB.A.X - x;
                pcap = new Point2d(x, lnB.A.Y);
            }

            if (lnA.B.Y < lnB.B.Y)
            {
                dcapb = SegmentIntersectHorizontal(lnB, lnA.B.Y) - lnA.B.X;
                pcapb = lnA.B;
            }
            else
            {
                double x = SegmentIntersectHorizontal(lnA, lnB.B.Y);
                dcapb = lnB.B.X - x;
                pcapb = new Point2d(x, lnB.B.Y);
            }

            // The end with the smaller gap is where contact comes first.
            var seg = dcap > dcapb
                ? new Line2d(pcapb, new Point2d(pcapb.X + dcapb, pcapb.Y))
                : new Line2d(pcap, new Point2d(pcap.X + dcap, pcap.Y));

            if (seg.A.X - seg.B.X > 1e-5)
                return null;
            if (seg.A.X - seg.B.X > 0)
                return new Line2d(seg.B, seg.B);

            return seg;
        }

        private static double SegmentIntersectHorizontal(Line2d ln, double y)
        {
            if (ln.V.Y == 0)
                return ln.A.X;

            return ln.V.X * ((y - ln.A.Y) / ln.V.Y) + ln.A.X;
        }

        #endregion
    }
}
