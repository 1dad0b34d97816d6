/*
 * Represents one table of copies laid out on a material, together with flaws held in a separate
 * collection. It derives a used length from the copies' furthest X and an efficiency from their
 * area. Moving the selected copies is handed to NestHelpers, along with the material bounds, the
 * spacing settings, any per-copy spacing map and every flaw and copy. The nested slice types
 * present polygon pieces as point sequences. SubPoly walks a range of a source polygon with
 * wrap-around, ConnectionPoly is a single line, and ClosedSlicePoly is a whole polygon. SlicePart
 * pairs one of these with two flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Mathematics;

namespace Quaneren.Core
{
    public class Table
    {
        private Material _owner;
        private string _strName;
        private CopyCollection _copies = new CopyCollection();
        private CopyCollection _flaws = new CopyCollection();
        /// <summary>
        /// Stays null until a per-copy spacing is first added and returns to null on clear. The
        /// map, or null, is passed straight to NestArguments by the overloads without a map.
        /// </summary>
        private Dictionary<Copy, double> _specificSpacing = null;
        /// <summary>
        /// Static, so one value is shared by every table; it only feeds the stretch in the
        /// bMaxLength overload.
        /// </summary>
        private static double _totalLength = 140;

        public Table(Material owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Carries over the name and clones of the copies only. Flaws, the per-copy spacing map and
        /// NameChanged subscribers are not copied.
        /// </summary>
        public Table Clone(Material owner)
        {
            Table table = new Table(owner);
            table.Name = Name;
            foreach (Copy copy in Copies)
            {
                table.Copies.Add(copy.Clone());
            }
            return table;
        }

        public Material Owner
        {
            get { return _owner; }
        }

        public CopyCollection Copies
        {
            get { return _copies; }
            private set { _copies = value; }
        }

        public CopyCollection Flaws
        {
            get { return _flaws; }
            private set { _flaws = value; }
        }

        public IEnumerable<Copy> AllNestItems
        {
            get
            {
                // Yields every flaw before every copy.
                foreach (Copy flaw in Flaws)
                    yield return flaw;
                foreach (Copy copy in Copies)
                    yield return copy;
            }
        }

        public float Efficiency
        {
            get
            {
                // The guard avoids division by zero. Otherwise, for example, copy area 50 on
                // length 20 and width 10 gives 0.25. Flaws are not counted.
                if (Length == 0 || Width == 0)
                    return 0;
                else
                {
                    double area = 0;
                    foreach (Copy copy in _copies)
                        area += copy.Area;
                    return (float)(area / (Length * Width));
                }
            }
        }

        public double Length
        {
            // Measured to the copies' largest X rather than as max minus min, so any gap before
            // the first copy counts toward the length.
            get { return _copies.MinMax.Max.X; }
        }

        public double Width
        {
            get { return _owner.Width; }
        }

        public static double TotalLength
        {
            get { return _totalLength; }
            set { _totalLength = value; }
        }

        public string Name
        {
            get { return _strName; }
            set
            {
                // Raises NameChanged only on an actual change, including the first set from null.
                if (_strName != value)
                {
                    _strName = value;
                    OnNameChanged(EventArgs.Empty);
                }
            }
        }

        public event EventHandler NameChanged;

        protected void OnNameChanged(EventArgs e)
        {
            // Copying to a local keeps the check and the call on the same delegate even if a
            // handler unsubscribes in between.
            EventHandler handler = NameChanged;
            if (handler != null)
                handler(this, e);
        }

        public void AddSpecificInterCopySpacing(Copy copy, double spacing)
        {
            if (_specificSpacing == null)
                _specificSpacing = new Dictionary<Copy, double>();
            // Setting a copy that already has an entry overwrites its spacing.
            _specificSpacing[copy] = spacing;
        }

        public void ClearSpecificInterCopySpacing()
        {
            _specificSpacing = null;
        }

        public void RemoveSpecificInterCopySpacing(Copy copy)
        {
            // Does nothing when no map exists or the copy has no entry.
            if (_specificSpacing != null && _specificSpacing.ContainsKey(copy))
                _specificSpacing.Remove(copy);
        }

        public void NestSelection(Point2d v, bool testForCollision, bool bMaxLength)
        {
            NestSelection(v, testForCollision, bMaxLength, _specificSpacing);
        }

        public void NestSelection(Point2d v, bool testForCollision, bool bMaxLength, IDictionary<Copy, double> specificSpacing)
        {
            // Stretches v beyond both the sheet width and TotalLength. For example, v = (1, 0)
            // with width 100 and TotalLength 140 becomes (280, 0).
            if (bMaxLength)
                NestSelection(v * 2 * Math.Max(Width, TotalLength), testForCollision, specificSpacing);
            else
                NestSelection(v, testForCollision, specificSpacing);
        }

        public void NestSelection(Point2d v, bool testForCollision)
        {
            NestSelection(v, testForCollision, _specificSpacing);
        }

        public void NestSelection(Point2d v, bool testForCollision, IDictionary<Copy, double> specificSpacing)
        {
            // Passes the selected copies together with all flaws and copies, the bounds built with
            // the static edge spacing, and the global and per-copy spacing. Material.NestAsGroup
            // then picks which helper moves them.
            NestArguments args = new NestArguments(Copies.Selected, AllNestItems, NestHelpers.MaterialBounds(Owner, Material.MaterialEdgeSpacing), Material.InterCopySpacing, specificSpacing);
            if (Material.NestAsGroup)
                NestHelpers.NestDependent(args, v, testForCollision);
            else
                NestHelpers.NestIndependent(args, v, testForCollision);
        }

        public bool KeepWithinMaterial(MinMax mm, out Point2d v)
        {
            return NestHelpers.KeepWithinMaterial(NestHelpers.MaterialBounds(Owner, Material.MaterialEdgeSpacing), mm, out v);
        }

        public override string ToString()
        {
            return Name;
        }

        private static SubPoly MinYAtStart(SubPoly poly)
        {
            // Orients the piece so its Start has the smaller Y. On a tie it is left as is.
            if (poly.Start.Y > poly.End.Y)
                return poly.GetReverse();
            else
                return poly;
        }

        public static IEnumerable<SubPoly> YCovers(IEnumerable<SubPoly> polys)
        {
            // Collects every poly whose closed Y interval lies inside another's, then returns the
            // rest. Two polys with identical Y intervals each contain the other, so both are
            // dropped.
            IEnumerable<SubPoly> covered = (from a in polys
                                            from b in polys
                                            where a != b && b.MinMax.ClosedIntervalY.Contains(a.MinMax.ClosedIntervalY)
                                            select a).Distinct();
            return polys.Where(p => !covered.Contains(p));
        }

        public abstract class SlicePoly : IEnumerable<Point2d>
        {
            public abstract IEnumerator<Point2d> GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        public class ConnectionPoly : SlicePoly
        {
            private Line2d _line;

            public ConnectionPoly(Poly2d polyA, Poly2d polyB, Point2d a, Point2d b)
                : this(polyA, polyB, new Line2d(a, b))
            {
            }

            public ConnectionPoly(Poly2d polyA, Poly2d polyB, Line2d line)
            {
                _line = line;
                SourceA = polyA;
                SourceB = polyB;
            }

            public Poly2d SourceA { get; private set; }

            public Poly2d SourceB { get; private set; }

            /// <summary>
            /// Yields just the two line endpoints.
            /// </summary>
            public override IEnumerator<Point2d> GetEnumerator()
            {
                yield return _line.A;
                yield return _line.B;
            }
        }

        public class SubPoly : SlicePoly
        {
            private MinMax _mm;
            private bool _bReverse = false;

            public SubPoly(Poly2d source, int startIndex, int endIndex, Point2d start, Point2d end)
                : this(source, startIndex, endIndex, start, end, false)
            {
            }

            private SubPoly(Poly2d source, int startIndex, int endIndex, Point2d start, Point2d end, bool reverse)
            {
                Source = source;
                StartIndex = startIndex;
                EndIndex = endIndex;
                Start = start;
                End = end;
                _bReverse = reverse;
                // The upper bound allows an index equal to Source.Count, which the modulo in
                // GetEnumerator wraps to 0. An empty source is always rejected.
                if (Source.Count == 0 || Math.Min(startIndex, endIndex) < 0 || Math.Max(startIndex, endIndex) > Source.Count)
                    throw new ArgumentOutOfRangeException();
            }

            public MinMax MinMax
            {
                get
                {
                    // Computed once and cached. The builder is seeded with Start and End and then
                    // given every enumerated point, which also includes them.
                    if (_mm == null)
                    {
                        MinMaxBuilder builder = new MinMaxBuilder(new Point2d[] { Start, End });
                        builder.Include(this);
                        _mm = builder.MinMax;
                    }
                    return _mm;
                }
            }

            public Point2d Start { get; private set; }

            public Point2d End { get; private set; }

            public int StartIndex { get; private set; }

            public int EndIndex { get; private set; }

            public Poly2d Source { get; private set; }

            public override IEnumerator<Point2d> GetEnumerator()
            {
                yield return Start;
                int count = Source.Count;
                // n counts the source points between the ends, with wrap-around. For example, with
                // count 10, start 8 and end 2, n = −6 + 10 = 4, so the walk yields Start, P8, P9,
                // P0, P1, End. When start equals end, n is 0 and only Start and End are yielded.
                int n = _bReverse ? StartIndex - EndIndex : EndIndex - StartIndex;
                if (n < 0)
                    n += count;
                for (int k = 0; k < n; k++)
                {
                    // Reversed walks step downward from StartIndex − 1. Reversing the example
                    // above (start 2, end 8) gives i = 1, 0, −1, −2, which yields End, P1, P0, P9,
                    // P8, Start, the exact reverse.
                    int i = _bReverse ? StartIndex - 1 - k : StartIndex + k;
                    // The double modulo maps negative indices from reverse walks into range, for
                    // example −1 to 9 when count is 10.
                    yield return Source[((i % count) + count) % count];
                }
                yield return End;
            }

            public SubPoly GetReverse()
            {
                // Swaps both the indices and the end points and flips the direction, so the result
                // enumerates the same points backwards.
                return new SubPoly(Source, EndIndex, StartIndex, End, Start, !_bReverse);
            }

            public static SubPoly Closed(Poly2d poly)
            {
                // Between poly.Start and poly.End this yields source points 0 through Count − 2. A
                // one-point poly has start equal to end, so it yields none.
                return new SubPoly(poly, 0, poly.Count - 1, poly.Start, poly.End);
            }
        }

        public class ClosedSlicePoly : SlicePoly
        {
            public ClosedSlicePoly(Poly2d source)
            {
                Source = source;
            }

            public Poly2d Source { get; private set; }

            public override IEnumerator<Point2d> GetEnumerator()
            {
                // Yields the source's points directly, with no added start or end.
                return Source.Points.GetEnumerator();
            }
        }

        public class SlicePart
        {
            public SlicePart(SlicePoly poly, bool closed, bool sliceLine)
            {
                this.SlicePoly = poly;
                Closed = closed;
                SliceLine = sliceLine;
            }

            public SlicePoly SlicePoly { get; private set; }

            public bool Closed { get; private set; }

            public bool SliceLine { get; private set; }
        }
    }
}
