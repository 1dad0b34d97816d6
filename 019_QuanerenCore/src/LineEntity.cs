/*
 * Models a straight segment whose whole geometry lives in one Line2d value. The A and B setters
 * rebuild that value with the other end kept, and every derived member (bounds, length, direction,
 * sampling, hit testing) reads from it. UserA and UserB convert between the current display units
 * and the inches that A and B hold. Editing handles are built on first use and cached, and each
 * one calls InvalidateGeometry after it moves an end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Quaneren.Mathematics;

namespace Quaneren.Core {
    [Serializable]
    public class LineEntity : ContinuousEntity {
        Line2d _line = Line2d.Zero;
        /// <summary>
        /// Not serialized, so after deserialization it is null and Handles rebuilds it on the next
        /// read.
        /// </summary>
        [NonSerialized] private Handle[] _handles = null;


        public LineEntity() {

        }


        public LineEntity(Line2d line) {
            this.Line = line;
        }

        public LineEntity(LineEntity ent)
            : base(ent) {
            this.Line = ent.Line;
        }

        public override bool IsClosed {
            get { return false; }
        }

        public override Entity Clone() {
            return new LineEntity(this);
        }

        public override void Reverse() {
            // Line2d.Reverse returns a new value, so it must be stored back into the field.
            _line = _line.Reverse();
        }

        public override bool Transform(ITransform2d tm) {
            this.Line = tm.Transform(this.Line);
            // The segment is transformed first, then the base class runs and its result is
            // returned.
            return base.Transform(tm);
        }

        [Browsable(false)]
        public Line2d Line {
            get { return _line; }

            set { _line = value; }
        }

        [TypeConverter(typeof(Point2dConverter))]
        [DisplayName("A")]
        [Category("Data")]
        public Point2d UserA {
            get { return Units.Current.FromInches(this.A); }
            set { this.A = Units.Current.ToInches(value); }
        }

        [TypeConverter(typeof(Point2dConverter))]
        [Category("Data")]
        [DisplayName("B")]
        public Point2d UserB {
            get { return Units.Current.FromInches(this.B); }
            set { this.B = Units.Current.ToInches(value); }
        }

        [Browsable(false)]
        [NamedVar("p1")]
        [NamedVar("A")]
        public Point2d A {
            get { return _line.A; }
            set {
                // Pairs the new start with the current B, so only the start moves.
                _line = new Line2d(value, this.B);
            }
        }

        [NamedVar("p2")]
        [Browsable(false)]
        [NamedVar("B")]
        public Point2d B {
            get { return _line.B; }
            set {
                _line = new Line2d(this.A, value);
            }
        }

        /// <summary>
        /// Tolerance is ignored because a straight segment is fully described by its two end
        /// points.
        /// </summary>
        public override IEnumerable<Point2d> GetPoly(double tolerance) {
            yield return A;
            yield return B;
        }

        public override Handle[] Handles {
            get {
                // The lambdas capture this entity, so the cached array stays tied to it. A clone
                // made through the copy constructor starts with a null field and builds its own
                // handles.
                if(_handles == null) {
                    _handles = new Handle[] {
                        new DelagateHandle(
                            new GetHandleLocation(()=>{ return A; }),
                            new SetHandleLocation(pt=>{ A=pt; InvalidateGeometry(); return true; })),
                        new DelagateHandle(
                            new GetHandleLocation(()=>{ return B; }),
                            new SetHandleLocation(pt=>{ B=pt; InvalidateGeometry(); return true; }))
                    };

                    _handles[0].Style = HandleStyle.Start;
                    _handles[1].Style = HandleStyle.End;
                }
                return _handles;
            }
        }

        public override MinMax MinMax {
            get { return _line.MinMax; }
        }

        public override Point2d End {
            get { return B; }
        }

        public override Point2d Start {
            get { return A; }
        }

        public override Point2d StartVector {
            get { return this._line.V.Unit(); }
        }

        public override Point2d EndVector {
            // A line's direction is constant, so the end direction equals the start direction.
            get { return StartVector; }
        }

        public override double ArcLength {
            get { return _line.Abs(); }
        }

        public override Point2d PointAtDistance(double d) {
            // A zero-length segment would divide by zero here, so End is returned instead.
            // Otherwise, for a length of 10 and d = 4, the fraction passed on is 0.4. Values of d
            // outside 0..length are passed through unchanged.
            if(this.ArcLength == 0) return this.End;
            return _line.PointAtFraction(d / this.ArcLength);
        }

        public override void SplitX(double x, EntityCollection entsLeft, EntityCollection entsRight) {
            // The split at x is handed to LineCurve2d. Each piece on either side becomes a clone
            // of this entity, keeping what the copy constructor copies, with its ends replaced by
            // the piece's ends.
            LineCurve2d curve = new LineCurve2d(_line);
            var left = new List<Curve2d>();
            var right = new List<Curve2d>();

            curve.SplitX(x, left, right);
            foreach(var c in left) {
                var ent = this.Clone() as LineEntity;
                var cc = c as LineCurve2d;
                ent.A = cc.A;
                ent.B = cc.B;

                entsLeft.Add(ent);
            }

            foreach(var c in right) {
                var ent = this.Clone() as LineEntity;
                var cc = c as LineCurve2d;
                ent.A = cc.A;
                ent.B = cc.B;

                entsRight.Add(ent);
            }

        }

        public override bool HitTest(Point2d pt, double radius) {
            // The comparison is strict, so a point exactly at distance radius does not hit.
            return this.Line.DistanceTo(pt) < radius;
        }

        protected override Entity CreateSeamEntity() {
            // The seam is a new line built by Expand from the segment and SeamWidth. This entity's
            // own segment is left unchanged.
            return new LineEntity(this._line.Expand(this.SeamWidth, false, false));
        }
    }
}
