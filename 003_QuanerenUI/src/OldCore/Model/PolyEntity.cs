/*
 * Wraps a Poly2d as a drawable, editable path, and IsClosed decides whether the last point joins
 * back to the first. Length, point-at-distance and splitting all work on the point list from
 * GetPoly, so a closed shape's joining segment counts in each. Handles gives one drag handle per
 * vertex, cached until InvalidateGeometry clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>A polyline entity; when IsClosed its last point joins back to the first.</summary>
    [Serializable]
    public class PolyEntity : ContinuousEntity
    {
        private Poly2d _poly;
        [NonSerialized] private Handle[] _handles;

        public PolyEntity()
            : this(new Point2d[0])
        {
        }

        public PolyEntity(IEnumerable<Point2d> points)
        {
            _poly = new Poly2d(points);
        }

        public PolyEntity(PolyEntity ent)
            : base(ent)
        {
            // Copies the points so the clone and the source can be edited separately.
            _poly = new Poly2d(ent._poly);
            IsClosed = ent.IsClosed;
        }

        [Browsable(false)]
        public Poly2d Poly
        {
            get { return _poly; }
            set
            {
                _poly = value;
                InvalidateGeometry();
            }
        }

        public override Entity Clone()
        {
            return new PolyEntity(this);
        }

        public override Point2d Start
        {
            get { return _poly.Start; }
        }

        public override Point2d End
        {
            // A closed poly ends where it starts, whether or not the last stored point repeats the
            // first.
            get { return IsClosed ? _poly.Start : _poly.End; }
        }

        public override Point2d StartVector
        {
            get { return _poly.StartLine.V.Unit(); }
        }

        public override Point2d EndVector
        {
            get { return _poly.EndLine.V.Unit(); }
        }

        public override double ArcLength
        {
            get { return new Poly2d(GetPoly(0)).ArcLength; }
        }

        public override Point2d PointAtDistance(double d)
        {
            return new Poly2d(GetPoly(0)).PointAtDistance(d);
        }

        public override void Reverse()
        {
            _poly = new Poly2d(_poly.Reverse);
            InvalidateGeometry();
        }

        /// <summary>The points, with the first repeated at the end when the poly is closed and open-ended.</summary>
        public override IEnumerable<Point2d> GetPoly(double tolerance)
        {
            foreach (Point2d pt in _poly)
                yield return pt;
            // Count > 1 keeps a single point from being doubled, and the Start != End test avoids
            // a second copy when the stored points already close. Example: (0,0),(1,0),(1,1)
            // closed yields those three points, then (0,0).
            if (IsClosed && _poly.Count > 1 && _poly.Start != _poly.End)
                yield return _poly.Start;
        }

        public override bool Transform(ITransform2d tm)
        {
            _poly = new Poly2d(tm.Transform(_poly));
            return base.Transform(tm);
        }

        public override MinMax MinMax
        {
            get { return _poly.MinMax; }
        }

        public override void SplitX(double x, EntityCollection entsLeft, EntityCollection entsRight)
        {
            var left = new List<Poly2d>();
            var right = new List<Poly2d>();
            // The pieces come back as new PolyEntities carrying Name, PlotType, Layer and Align.
            // IsClosed is not set on them.
            new Poly2d(GetPoly(0)).SplitX(x, left, right);
            foreach (var p in left)
                entsLeft.Add(new PolyEntity(p) { Name = Name, PlotType = PlotType, Layer = Layer, Align = Align });
            foreach (var p in right)
                entsRight.Add(new PolyEntity(p) { Name = Name, PlotType = PlotType, Layer = Layer, Align = Align });
        }

        public override Handle[] Handles
        {
            get
            {
                if (_handles == null)
                {
                    _handles = new Handle[_poly.Count];
                    for (int i = 0; i < _poly.Count; i++)
                    {
                        // n holds this pass's index, so each lambda keeps its own vertex instead
                        // of sharing the loop variable.
                        int n = i;
                        // Dragging writes the vertex in place, makes the Poly2d drop its cached
                        // values and clears the handles, so the handles are rebuilt on the next
                        // read.
                        _handles[i] = new DelagateHandle(() => _poly[n],
                            pt => { _poly[n] = pt; _poly.Invalidate(); InvalidateGeometry(); return true; });
                        // The first vertex is the start, the last is the end, and the rest are
                        // through points. A single-point poly gets only a Start handle.
                        _handles[i].Style = i == 0 ? HandleStyle.Start : i == _poly.Count - 1 ? HandleStyle.End : HandleStyle.Through;
                    }
                }
                return _handles;
            }
        }

        public override void InvalidateGeometry()
        {
            _handles = null;
            base.InvalidateGeometry();
        }
    }
}
