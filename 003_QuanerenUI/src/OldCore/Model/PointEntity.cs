/*
 * Stores a marked point as an origin and a vector whose length and direction set the marker's
 * size. The drawing, bounds, hit test and drag handles are all derived from these two values.
 * Setting Origin or Vector calls InvalidateGeometry, which drops the cached handles so the next
 * Handles read rebuilds them.
 */
using System;
using System.ComponentModel;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>
    /// A marked point: Origin, a Vector giving its size and direction, and an optional text. It is
    /// drawn as a cross the size of the vector.
    /// </summary>
    [Serializable]
    public class PointEntity : Entity
    {
        /// <summary>
        /// Half the length of each arm of the marker. The constructors without a vector use
        /// (DefaultSize, 0), which points along +x.
        /// </summary>
        public static double DefaultSize
        {
            get { return .25; }
        }

        private Point2d _origin;
        private Point2d _vector;
        private string _text;
        [NonSerialized] private Handle[] _handles;

        public PointEntity(Point2d origin)
            : this(origin, null)
        {
        }

        public PointEntity(Point2d origin, string text)
            : this(origin, new Point2d(DefaultSize, 0), text)
        {
        }

        public PointEntity(Point2d origin, Point2d vector, string text)
        {
            _origin = origin;
            _vector = vector;
            _text = text;
        }

        public PointEntity(PointEntity ent)
            : base(ent)
        {
            _origin = ent._origin;
            _vector = ent._vector;
            _text = ent._text;
        }

        [Browsable(false)]
        public Point2d Origin
        {
            get { return _origin; }
            set
            {
                _origin = value;
                InvalidateGeometry();
            }
        }

        [Browsable(false)]
        public Point2d Vector
        {
            get { return _vector; }
            set
            {
                _vector = value;
                InvalidateGeometry();
            }
        }

        [Category("Data")]
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public override Point2d Center
        {
            get { return _origin; }
        }

        /// <summary>The marker: two lines crossing at the origin, each twice the vector long.</summary>
        [Browsable(false)]
        public EntityCollection Entities
        {
            get
            {
                // perp is the vector turned a quarter turn. Example: origin (1, 1) and vector
                // (0.25, 0) give perp (0, 0.25), and so the lines (0.75, 1)-(1.25, 1) and (1,
                // 0.75)-(1, 1.25).
                Point2d perp = new Point2d(-_vector.Y, _vector.X);
                EntityCollection ents = new EntityCollection();
                ents.Add(new LineEntity(new Line2d(_origin - _vector, _origin + _vector)) { PlotType = PlotType });
                ents.Add(new LineEntity(new Line2d(_origin - perp, _origin + perp)) { PlotType = PlotType });
                return ents;
            }
        }

        public override MinMax MinMax
        {
            get
            {
                // A square of half-side |vector| around the origin holds both arms in any
                // direction, because every arm end lies |vector| from the origin.
                double r = _vector.Abs();
                return new MinMax(_origin - new Point2d(r, r), _origin + new Point2d(r, r));
            }
        }

        public override Handle[] Handles
        {
            get
            {
                if (_handles == null)
                {
                    // The first handle drags the origin. The second sits at the vector's tip, and
                    // dragging it sets Vector to the tip minus the origin, which changes both size
                    // and direction while the origin stays put.
                    _handles = new Handle[]
                    {
                        new DelagateHandle(() => Origin, pt => { Origin = pt; return true; }),
                        new DelagateHandle(() => Origin + Vector, pt => { Vector = pt - Origin; return true; })
                    };
                    _handles[0].Style = HandleStyle.Start;
                    _handles[1].Style = HandleStyle.End;
                }
                return _handles;
            }
        }

        public override Entity Clone()
        {
            return new PointEntity(this);
        }

        public override bool HitTest(Point2d pt, double radius)
        {
            // A point hits anywhere within the marker's reach, or within radius when that is
            // larger, so points between the arms count too.
            return pt.DistanceTo(_origin) <= Math.Max(radius, _vector.Abs());
        }

        public override bool Transform(ITransform2d tm)
        {
            // Passing origin and vector as one line lets the transform turn and scale the vector
            // as well as move the origin. Transforming the origin alone would leave the size
            // unchanged.
            Line2d line = tm.Transform(Line2d.FromVector(_origin, _vector));
            _origin = line.A;
            _vector = line.V;
            return base.Transform(tm);
        }

        public override void InvalidateGeometry()
        {
            _handles = null;
            base.InvalidateGeometry();
        }
    }
}
