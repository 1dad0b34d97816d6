/*
 * Implements the path members of ContinuousEntity by forwarding to the Curve2d each subclass
 * supplies, and exposes that curve's control points as editable handles. Each change made here
 * through Reverse, Transform or a handle ends in InvalidateGeometry, which drops the cached
 * handles and, through the base, the seam. Splitting turns the curve's pieces into polyline
 * entities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>A continuous entity whose path is a curve; its handles are the curve's control points.</summary>
    [Serializable]
    public abstract class CurvedEntity : ContinuousEntity
    {
        /// <summary>
        /// Built on the first read of Handles and dropped by InvalidateGeometry; not serialized.
        /// </summary>
        [NonSerialized] private Handle[] _handles;

        protected CurvedEntity()
        {
        }

        protected CurvedEntity(CurvedEntity ent)
            : base(ent)
        {
        }

        [Browsable(false)]
        public abstract Curve2d Curve { get; }

        public override Point2d Start
        {
            get { return Curve.Start; }
        }

        public override Point2d End
        {
            get { return Curve.End; }
        }

        public override Point2d StartVector
        {
            get { return Curve.TangentAtT(0); }
        }

        public override Point2d EndVector
        {
            get { return Curve.TangentAtT(1); }
        }

        public override double ArcLength
        {
            get { return Curve.ArcLength; }
        }

        public override Point2d PointAtDistance(double d)
        {
            // Turns the distance into a parameter with the curve's TAtDistance, then evaluates the
            // curve at that parameter.
            return Curve.AtT(Curve.TAtDistance(d));
        }

        public override void Reverse()
        {
            Curve.Reverse();
            InvalidateGeometry();
        }

        public override IEnumerable<Point2d> GetPoly(double tolerance)
        {
            return Curve.GetInterpolatedCurve(tolerance);
        }

        public override bool Transform(ITransform2d tm)
        {
            // Passes on the curve's own report of whether the transform was exact.
            bool exact = Curve.Transform(tm);
            InvalidateGeometry();
            return exact;
        }

        public override MinMax MinMax
        {
            get { return Curve.MinMax; }
        }

        public override bool HitTest(Point2d pt, double radius)
        {
            return Curve.DistanceTo(pt) < radius;
        }

        public override void SplitX(double x, EntityCollection entsLeft, EntityCollection entsRight)
        {
            var left = new List<Curve2d>();
            var right = new List<Curve2d>();
            // The curve assigns each piece to a side by where its parameter midpoint lies relative
            // to x.
            Curve.SplitX(x, left, right);
            foreach (var c in left)
                entsLeft.Add(FromPiece(c));
            foreach (var c in right)
                entsRight.Add(FromPiece(c));
        }

        /// <summary>A piece of the curve as a polyline entity with this entity's attributes.</summary>
        private Entity FromPiece(Curve2d piece)
        {
            // Each piece becomes a polyline at the default tolerance and carries this entity's
            // attributes, but not its curve type.
            var ent = new PolyEntity(piece.GetInterpolatedCurve(Vals.tolInterpolate));
            ent.CopyEntityAttributesFrom(this);
            return ent;
        }

        public override Handle[] Handles
        {
            get
            {
                if (_handles == null)
                {
                    // Curve is read once, so every handle built in this pass works on the same
                    // curve object.
                    Curve2d curve = Curve;
                    int count = curve.GetControlPointCount();
                    _handles = new Handle[count];
                    for (int i = 0; i < count; i++)
                    {
                        // Each pass gets its own copy of i, because otherwise all the lambdas
                        // would share the one loop variable and see its final value.
                        int n = i;
                        // The setter moves the control point and then calls InvalidateGeometry,
                        // which clears _handles, so the next read of Handles builds a fresh set.
                        _handles[i] = new DelagateHandle(() => curve.GetControlPoint(n),
                            pt => { curve.SetControlPoint(n, pt); InvalidateGeometry(); return true; });
                        // The first point is Start, the last is End and the rest are Control; a
                        // curve with a single point gets Start.
                        _handles[i].Style = i == 0 ? HandleStyle.Start : i == count - 1 ? HandleStyle.End : HandleStyle.Control;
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
