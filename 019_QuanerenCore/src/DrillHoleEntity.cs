/*
 * Models a drill hole as an origin plus a vector whose length is the radius, clamped between
 * MinimumRadius and MaximumRadius (1/64 and 1). Changes go through the Origin and Vector setters,
 * which skip unchanged values, invalidate geometry and raise events, so the cached bounding box is
 * dropped. Two lazily built handles move the origin and the vector tip. Transform maps both
 * through a Line2d.
 */
using System;
using Quaneren.Mathematics;

namespace Quaneren.Core
{
    public class DrillHoleEntity : Entity 
    {
        #region Constructors

        public DrillHoleEntity()
        {
            // The non-copying constructors chain here, so holes start as cut entities with radius
            // 0.25 pointing along +X before their own values apply.
            PlotType = PlotType.Cut;
            Vector = new Point2d(DrillHoleEntity.DefaultRadius, 0);
        }

        public DrillHoleEntity(Point2d pt)
            : this()
        {
            // Writes the field directly, so no OriginChanged event fires and no geometry is
            // invalidated during construction.
            _pt = pt;
        }

        public DrillHoleEntity(Point2d pt, double radius)
            : this()
        {
            _pt = pt;
            Vector = new Point2d(radius, 0);
        }

        public DrillHoleEntity(Point2d pt, Point2d vector)
            : this()
        {
            _pt = pt;
            Vector = vector;
        }

        public DrillHoleEntity(DrillHoleEntity ent)
            : base(ent)
        {
            _pt = ent._pt;
            Vector = ent.Vector;
        }

        public DrillHoleEntity(PointEntity ent)
            : base(ent)
        {
            _pt = ent.Origin;
            // The Vector setter ignores a zero vector from the point entity, which leaves _v at
            // its default; other lengths are clamped.
            Vector = ent.Vector;
        }

        #endregion
        #region Constants

        public static double DefaultRadius
        {
            get { return .25; }
        }

        public static double MinimumRadius
        {
            get { return 1d / 64; }
        }

        public static double MaximumRadius
        {
            get { return 1; }
        }

        #endregion

        #region Variables

        Point2d _pt;
        Point2d _v;
        /// <summary>
        /// Not serialized, so after deserialization it is null and Handles rebuilds it on first
        /// use.
        /// </summary>
        [NonSerialized]
        Handle[] _handles = null;
        MinMax _mmCache = null;

        #endregion

        #region Attributes

        public Point2d Origin
        {
            get { return _pt; }
            set
            {
                if (_pt != value)
                {
                    _pt = value;
                    OnOriginChanged(EventArgs.Empty);
                }
            }
        }

        public event EventHandler OriginChanged;
        protected void OnOriginChanged(EventArgs e)
        {
            InvalidateGeometry();
            if (OriginChanged != null) OriginChanged(this, e);
        }

        public Point2d Vector
        {
            get { return _v; }
            set
            {
                // A zero vector has no direction, so it is ignored and the previous vector stays.
                if (value.IsZero) return;

                // Out-of-range lengths are clamped with the direction kept: (2, 0) becomes (1, 0)
                // and (0.01, 0) becomes (1/64, 0).
                double abs = value.Abs();
                if (abs < MinimumRadius) value = value.Unit() * MinimumRadius;
                if (abs > MaximumRadius) value = value.Unit() * MaximumRadius;

                if (_v != value)
                {
                    _v = value;
                    // A vector change invalidates geometry, so a cached MinMax picks up the new
                    // radius.
                    InvalidateGeometry();
                    OnVectorChanged(EventArgs.Empty);
                }
            }
        }

        public event EventHandler VectorChanged;
        protected void OnVectorChanged(EventArgs e)
        {
            if (VectorChanged != null) VectorChanged(this, e);
        }

        public double Radius
        {
            get { return Vector.Abs(); }
        }

        public override void InvalidateGeometry()
        {
            _mmCache = null;
            base.InvalidateGeometry();
        }

        public override Handle[] Handles
        {
            get
            {
                if (_handles == null)
                {
                    _handles = new Handle[2];
                    _handles[0] = new DelagateHandle(() => { return Origin; }, pt => { Origin = pt; return true; });
                    _handles[0].Style = HandleStyle.Start;
                    // Dragging the end handle sets Vector to the pointer minus Origin, so the
                    // radius and direction follow the pointer within the clamp.
                    _handles[1] = new DelagateHandle(() => { return Origin + Vector; }, pt => { Vector = pt - Origin; return true; });
                    _handles[1].Style = HandleStyle.End;
                }

                return _handles;
            }
        }
  
        public override bool HitTest(Point2d pt, double radius)
        {
            // A point counts as a hit either near the center or within radius of the
            // circumference. For example, with Radius 0.25 and tolerance 0.05, distance 0.28 hits
            // but 0.15 misses.
            if (pt.DistanceTo(Origin) <= radius) return true;
            
            Point2d v = pt - Origin;
            
            double abs = v.Abs();

            Interval<double> I = Interval<double>.Closed(Radius - radius, Radius + radius);
            return I.Contains(abs);
        }

        public override MinMax MinMax
        {
            get
            {
                if (_mmCache == null)
                {
                    // The box is the square of side 2·Radius centered on Origin, kept until
                    // InvalidateGeometry clears it.
                    Point2d pt0 = new Point2d(Radius, Radius);
                    _mmCache = new MinMax(new Point2d[] { Origin + pt0, Origin - pt0 });
                }

                return _mmCache;
            }
        }

        #endregion

        #region Operations

        public override Entity Clone()
        {
            return new DrillHoleEntity(this);
        }

        public override bool Transform(ITransform2d tm)
        {
            // Origin and Vector travel together as a Line2d so the transform moves, turns and
            // scales the vector with the origin. Both results pass through the setters, so events
            // fire and the new radius is clamped.
            Line2d line = new Line2d(Origin, Vector);

            line = tm.Transform(line);

            Origin = line.A;
            Vector = line.V;

            return true;
        }
  
        #endregion
    }
}
