// Stand-in for the Forge nesting engine CNS (no registry serves it): the placing itself. Each copy of a
// part is placed by the bounds of its rotated outline, left-most then lowest first, on the sheets in
// priority order, keeping the gaps, staying off defects and off zones of a poorer quality than the
// part needs, inside a polygon sheet's contour, and on the stripes a part is held to. Several orders
// of the copies are tried; each better result is reported as an intermediate solution.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Engine = Quaneren.Nesting.Forge.CNS;

namespace CNS
{
    internal struct Pt
    {
        public readonly double X;
        public readonly double Y;

        public Pt(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Pt Rotate(double degrees)
        {
            double radians = degrees * Math.PI / 180;
            double cos = Math.Cos(radians);
            double sin = Math.Sin(radians);
            return new Pt(X * cos - Y * sin, X * sin + Y * cos);
        }
    }

    internal struct Box
    {
        public readonly double MinX;
        public readonly double MinY;
        public readonly double MaxX;
        public readonly double MaxY;

        public Box(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        public double Width => MaxX - MinX;

        public double Height => MaxY - MinY;

        public static Box Of(IEnumerable<Pt> points)
        {
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (Pt p in points)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }

            return new Box(minX, minY, maxX, maxY);
        }

        /// <summary>True when the two boxes come closer than the clearance (touching is allowed).</summary>
        public bool Overlaps(Box other, double clearance)
        {
            const double eps = 1e-9;
            return MinX < other.MaxX + clearance - eps && MaxX > other.MinX - clearance + eps &&
                   MinY < other.MaxY + clearance - eps && MaxY > other.MinY - clearance + eps;
        }
    }

    /// <summary>A part's reference point must land on offset + k * repeat along one axis.</summary>
    internal sealed class Strip
    {
        public readonly Pt Reference;
        public readonly double Offset;
        public readonly double Repeat;

        public Strip(Pt reference, double offset, double repeat)
        {
            Reference = reference;
            Offset = offset;
            Repeat = repeat;
        }
    }

    internal sealed class Placed
    {
        public Engine.Part Part;
        public double X;
        public double Y;
        public double Angle;
        public double Right;
    }

    internal sealed class Placement
    {
        private const double Eps = 1e-9;

        private sealed class Orientation
        {
            public double Angle;
            public Box Bounds;
            public Pt? StripXReference;
            public Pt? StripYReference;
        }

        private sealed class Item
        {
            public Engine.Part Part;
            public int Index;
            public int Quota;
            public int? Quality;
            public Strip StripX;
            public Strip StripY;
            public List<Orientation> Orientations;
        }

        private struct Obstacle
        {
            public Box Box;
            public double Clearance;
        }

        private readonly List<Item> _items = new List<Item>();
        private readonly List<Engine.Sheet> _sheets;
        private readonly double _gap;

        /// <summary>Takes a copy of what the order holds, so the order may change or go afterwards.</summary>
        public Placement(Engine.Order order)
        {
            _gap = order.InterpartGap;
            foreach (Engine.Part part in order.Parts.Where(p => p.Quota > 0))
            {
                _items.Add(new Item
                {
                    Part = part,
                    Index = _items.Count,
                    Quota = part.Quota,
                    Quality = part.Qualities.Count > 0 ? part.Qualities.Min() : (int?)null,
                    StripX = part.StripX,
                    StripY = part.StripY,
                    Orientations = GetAngles(part).Select(a => Orient(part, a)).ToList(),
                });
            }

            // OrderBy is stable: sheets of equal priority keep the order they were added in.
            _sheets = order.Sheets.Where(s => s.Multiplicity > 0).OrderBy(s => s.Priority).ToList();
        }

        public Engine.Solution Run(CancellationToken token, DateTime deadline, Action<Engine.Solution> intermediate)
        {
            List<Func<Item, double>> keys = new List<Func<Item, double>>
            {
                i => -i.Orientations[0].Bounds.Width * i.Orientations[0].Bounds.Height,
                i => -Math.Max(i.Orientations[0].Bounds.Width, i.Orientations[0].Bounds.Height),
                i => -i.Orientations[0].Bounds.Height,
                i => i.Index,
            };

            Engine.Solution best = null;
            double[] bestScore = null;
            foreach (Func<Item, double> key in keys)
            {
                if (token.IsCancellationRequested || DateTime.UtcNow > deadline)
                {
                    break;
                }

                List<Item> copies = _items.OrderBy(key).ThenBy(i => i.Index)
                                          .SelectMany(i => Enumerable.Repeat(i, i.Quota)).ToList();
                Engine.Solution solution = Layout(copies, token, deadline);
                double[] score = Score(solution);
                if (bestScore == null || Better(score, bestScore))
                {
                    best = solution;
                    bestScore = score;
                    if (!token.IsCancellationRequested)
                    {
                        intermediate(best);
                    }
                }
            }

            return best ?? new Engine.Solution();
        }

        private Engine.Solution Layout(List<Item> copies, CancellationToken token, DateTime deadline)
        {
            Engine.Solution solution = new Engine.Solution();
            List<Item> remaining = new List<Item>(copies);
            foreach (Engine.Sheet sheet in _sheets)
            {
                for (int n = 0; n < sheet.Multiplicity && remaining.Count > 0; n++)
                {
                    Engine.Nesting nesting = Fill(sheet, remaining, token, deadline);
                    if (nesting.Parts.Count == 0)
                    {
                        // Another sheet of this kind would stay empty as well.
                        break;
                    }

                    Engine.Nesting last = solution.Nestings.LastOrDefault();
                    if (last != null && SameLayout(last, nesting))
                    {
                        last.Multiplicity++;
                    }
                    else
                    {
                        solution.Nestings.Add(nesting);
                    }
                }

                if (remaining.Count == 0 || token.IsCancellationRequested || DateTime.UtcNow > deadline)
                {
                    break;
                }
            }

            return solution;
        }

        private Engine.Nesting Fill(Engine.Sheet sheet, List<Item> remaining, CancellationToken token, DateTime deadline)
        {
            Engine.Nesting nesting = new Engine.Nesting { Sheet = sheet };
            Box bounds = sheet.Bounds;
            Box usable = new Box(bounds.MinX + sheet.GapLeft, bounds.MinY + sheet.GapBottom,
                                 bounds.MaxX - sheet.GapRight, bounds.MaxY - sheet.GapTop);
            List<Obstacle> obstacles = sheet.Defects.Select(d => new Obstacle { Box = d, Clearance = sheet.DefectGap }).ToList();
            HashSet<Item> failed = new HashSet<Item>();

            for (int i = 0; i < remaining.Count;)
            {
                if (token.IsCancellationRequested || DateTime.UtcNow > deadline)
                {
                    break;
                }

                Item item = remaining[i];
                if (failed.Contains(item))
                {
                    i++;
                    continue;
                }

                List<Obstacle> blocking = obstacles;
                if (item.Quality.HasValue)
                {
                    blocking = obstacles.Concat(sheet.QualityZones.Where(z => z.Item1 > item.Quality.Value)
                                                                  .Select(z => new Obstacle { Box = z.Item2 })).ToList();
                }

                if (TryPlace(item, sheet, usable, blocking, out Orientation orientation, out double x, out double y))
                {
                    nesting.Parts.Add(new Placed
                    {
                        Part = item.Part,
                        X = x - orientation.Bounds.MinX,
                        Y = y - orientation.Bounds.MinY,
                        Angle = orientation.Angle,
                        Right = x + orientation.Bounds.Width,
                    });
                    obstacles.Add(new Obstacle
                    {
                        Box = new Box(x, y, x + orientation.Bounds.Width, y + orientation.Bounds.Height),
                        Clearance = _gap,
                    });
                    remaining.RemoveAt(i);
                }
                else
                {
                    failed.Add(item);
                    i++;
                }
            }

            return nesting;
        }

        /// <summary>The left-most, then lowest, free position over all of the item's orientations.</summary>
        private bool TryPlace(Item item, Engine.Sheet sheet, Box usable, List<Obstacle> obstacles,
                              out Orientation chosen, out double chosenX, out double chosenY)
        {
            chosen = null;
            chosenX = chosenY = 0;

            List<double> xs = new List<double> { usable.MinX };
            List<double> ys = new List<double> { usable.MinY };
            foreach (Obstacle o in obstacles)
            {
                xs.Add(o.Box.MaxX + o.Clearance);
                ys.Add(o.Box.MaxY + o.Clearance);
            }

            if (sheet.Contour != null)
            {
                // Along a contour the free corners are not at the obstacles' edges alone.
                const int steps = 64;
                for (int k = 1; k < steps; k++)
                {
                    xs.Add(usable.MinX + usable.Width * k / steps);
                    ys.Add(usable.MinY + usable.Height * k / steps);
                }
            }

            xs = xs.Distinct().OrderBy(v => v).ToList();
            ys = ys.Distinct().OrderBy(v => v).ToList();

            foreach (Orientation orientation in item.Orientations)
            {
                double width = orientation.Bounds.Width;
                double height = orientation.Bounds.Height;
                bool found = false;
                foreach (double x0 in xs)
                {
                    if (x0 + width > usable.MaxX + Eps || (chosen != null && x0 > chosenX + Eps))
                    {
                        break;
                    }

                    double? x = Align(x0, item.StripX, orientation.StripXReference, orientation.Bounds.MinX);
                    if (!x.HasValue || x.Value + width > usable.MaxX + Eps)
                    {
                        continue;
                    }

                    foreach (double y0 in ys)
                    {
                        double? y = Align(y0, item.StripY, orientation.StripYReference, orientation.Bounds.MinY);
                        if (!y.HasValue)
                        {
                            continue;
                        }

                        if (y.Value + height > usable.MaxY + Eps)
                        {
                            break;
                        }

                        Box box = new Box(x.Value, y.Value, x.Value + width, y.Value + height);
                        if (Fits(box, sheet, usable, obstacles))
                        {
                            if (chosen == null || box.MinX < chosenX - Eps ||
                                (Math.Abs(box.MinX - chosenX) <= Eps && box.MinY < chosenY - Eps))
                            {
                                chosen = orientation;
                                chosenX = box.MinX;
                                chosenY = box.MinY;
                            }

                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }
            }

            return chosen != null;
        }

        /// <summary>
        /// Moves a lower corner position up to the next one that puts the reference point on a
        /// stripe; null when a stripe with no repeat lies behind the position.
        /// </summary>
        private static double? Align(double position, Strip strip, Pt? reference, double boundsMin)
        {
            if (strip == null || !reference.HasValue)
            {
                return position;
            }

            double referenceOffset = reference.Value.X - boundsMin;
            double target = position + referenceOffset;
            double aligned;
            if (strip.Repeat > Eps)
            {
                aligned = strip.Offset + Math.Ceiling((target - strip.Offset) / strip.Repeat - Eps) * strip.Repeat;
            }
            else
            {
                aligned = strip.Offset;
                if (aligned < target - Eps)
                {
                    return null;
                }
            }

            return aligned - referenceOffset;
        }

        private static bool Fits(Box box, Engine.Sheet sheet, Box usable, List<Obstacle> obstacles)
        {
            if (box.MinX < usable.MinX - Eps || box.MinY < usable.MinY - Eps ||
                box.MaxX > usable.MaxX + Eps || box.MaxY > usable.MaxY + Eps)
            {
                return false;
            }

            foreach (Obstacle o in obstacles)
            {
                if (box.Overlaps(o.Box, o.Clearance))
                {
                    return false;
                }
            }

            if (sheet.Contour != null)
            {
                double g = sheet.GapContour;
                return InsidePolygon(new Box(box.MinX - g, box.MinY - g, box.MaxX + g, box.MaxY + g), sheet.Contour);
            }

            return true;
        }

        /// <summary>True when the box lies inside the polygon: its corners inside, no edge through it.</summary>
        private static bool InsidePolygon(Box box, Pt[] polygon)
        {
            Pt[] corners =
            {
                new Pt(box.MinX, box.MinY), new Pt(box.MaxX, box.MinY),
                new Pt(box.MaxX, box.MaxY), new Pt(box.MinX, box.MaxY),
            };
            if (!corners.All(c => Contains(polygon, c)))
            {
                return false;
            }

            Box inner = new Box(box.MinX + Eps, box.MinY + Eps, box.MaxX - Eps, box.MaxY - Eps);
            for (int i = 0; i < polygon.Length; i++)
            {
                if (Crosses(polygon[i], polygon[(i + 1) % polygon.Length], inner))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool Contains(Pt[] polygon, Pt p)
        {
            bool inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                Pt a = polygon[i];
                Pt b = polygon[j];
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }

            return inside;
        }

        /// <summary>Clips the segment a-b to the box (Liang-Barsky); true if a piece lies inside it.</summary>
        private static bool Crosses(Pt a, Pt b, Box box)
        {
            double t0 = 0, t1 = 1;
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { a.X - box.MinX, box.MaxX - a.X, a.Y - box.MinY, box.MaxY - a.Y };
            for (int i = 0; i < 4; i++)
            {
                if (Math.Abs(p[i]) < 1e-15)
                {
                    if (q[i] < 0)
                    {
                        return false;
                    }
                }
                else
                {
                    double t = q[i] / p[i];
                    if (p[i] < 0)
                    {
                        t0 = Math.Max(t0, t);
                    }
                    else
                    {
                        t1 = Math.Min(t1, t);
                    }

                    if (t0 > t1)
                    {
                        return false;
                    }
                }
            }

            return t1 - t0 > 1e-12;
        }

        private static IEnumerable<double> GetAngles(Engine.Part part)
        {
            List<double> angles = new List<double>();
            if (part.SpecificRanges.Count > 0)
            {
                angles.AddRange(part.SpecificRanges.Select(r => Normalize((r[0] + r[1]) / 2)));
            }
            else if (!part.AuthorizationsSet || !part.Rotate || part.Step >= 360 - Eps)
            {
                angles.Add(0);
            }
            else
            {
                // Free rotation is tried at quarter turns; a fine step at most 24 of its multiples.
                double step = part.Step <= Eps ? 90 : part.Step;
                int count = (int)Math.Ceiling(360 / step - Eps);
                int stride = Math.Max(1, (int)Math.Ceiling(count / 24.0));
                for (int k = 0; k < count; k += stride)
                {
                    angles.Add(Normalize(k * step));
                }
            }

            return angles.Distinct();
        }

        private static double Normalize(double degrees)
        {
            degrees %= 360;
            return degrees < 0 ? degrees + 360 : degrees;
        }

        private static Orientation Orient(Engine.Part part, double angle)
        {
            return new Orientation
            {
                Angle = angle,
                Bounds = Box.Of(part.Contour.Select(p => p.Rotate(angle))),
                StripXReference = part.StripX?.Reference.Rotate(angle),
                StripYReference = part.StripY == null ? (Pt?)null : Swap(part.StripY.Reference.Rotate(angle)),
            };
        }

        // Align works on X; the Y reference is stored with its axes swapped so the same code serves.
        private static Pt Swap(Pt p) => new Pt(p.Y, p.X);

        private static bool SameLayout(Engine.Nesting a, Engine.Nesting b)
        {
            return a.Sheet == b.Sheet && a.Parts.Count == b.Parts.Count &&
                   a.Parts.Zip(b.Parts, (p, q) => p.Part == q.Part && p.X == q.X && p.Y == q.Y && p.Angle == q.Angle).All(s => s);
        }

        /// <summary>More copies placed, then less sheet area used, then shorter used lengths.</summary>
        private static double[] Score(Engine.Solution solution)
        {
            double placed = 0, area = 0, length = 0;
            foreach (Engine.Nesting nesting in solution.Nestings)
            {
                Box bounds = nesting.Sheet.Bounds;
                placed += nesting.Parts.Count * nesting.Multiplicity;
                area += bounds.Width * bounds.Height * nesting.Multiplicity;
                length += nesting.Parts.Select(p => p.Right).DefaultIfEmpty(bounds.MinX).Max() * nesting.Multiplicity;
            }

            return new[] { -placed, area, length };
        }

        private static bool Better(double[] score, double[] than)
        {
            for (int i = 0; i < score.Length; i++)
            {
                if (score[i] < than[i] - Eps)
                {
                    return true;
                }

                if (score[i] > than[i] + Eps)
                {
                    return false;
                }
            }

            return false;
        }
    }
}
