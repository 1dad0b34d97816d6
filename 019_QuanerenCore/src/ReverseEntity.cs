/*
 * Presents a wrapped ContinuousEntity as if it were traversed from end to start, without copying
 * or changing it. Start and end values swap, direction vectors swap and are negated, and
 * direction-free values such as length, bounds, center, seam flag and hit testing pass straight
 * through. Every mutating member, and Handles, throws InvalidOperationException. Clone instead
 * returns a reversed copy of the wrapped entity, which is an ordinary editable entity rather than
 * another ReverseEntity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Mathematics;

namespace Quaneren.Core {
    public class ReverseEntity : ContinuousEntity {
        /// <summary>
        /// Held by reference, so later changes to the wrapped entity show through this view.
        /// </summary>
        ContinuousEntity _entity;

        public ReverseEntity(ContinuousEntity entity) {
            _entity = entity;
        }

        public override Point2d Start {
            get { return _entity.End; }
        }

        public override Point2d End {
            get { return _entity.Start; }
        }

        public override double ArcLength {
            get { return _entity.ArcLength; }
        }

        public override Point2d EndVector {
            // The reversed path ends where the original starts, heading the opposite way, hence
            // the negation.
            get { return -_entity.StartVector; }
        }

        public override Point2d StartVector {
            get { return -_entity.EndVector; }
        }

        public override Point2d PointAtDistance(double d) {
            // Distance is measured from the other end: for a length of 10 and d = 3, this returns
            // the original's point at 7.
            return _entity.PointAtDistance(this._entity.ArcLength - d);
        }

        public override void Reverse() {
            throw new InvalidOperationException("Mutation not allowed on ReverseEntity.");
        }

        public override void SplitX(double x, EntityCollection entsLeft, EntityCollection entsRight) {
            throw new InvalidOperationException("Mutation not allowed on ReverseEntity.");
        }

        public override IEnumerable<Point2d> GetPoly(double tolerance) {
            // The two sampling methods swap roles, so the wrapped entity decides how to produce
            // its points backwards.
            return _entity.GetReversePoly(tolerance);
        }

        public override IEnumerable<Point2d> GetReversePoly(double tolerance) {
            return _entity.GetPoly(tolerance);
        }

        protected override Entity CreateSeamEntity() {
            // A reversed clone is used so the wrapped entity is not mutated, and the seam follows
            // the reversed direction.
            var e = _entity.Clone() as ContinuousEntity;
            e.Reverse();
            return e.SeamEntity;
        }

        public override Handle[] Handles {
            get { throw new InvalidOperationException("Mutation not allowed on ReverseEntity."); }
        }

        public override bool HitTest(Point2d pt, double radius) {
            return _entity.HitTest(pt, radius);
        }

        public override MinMax MinMax {
            get { return _entity.MinMax; }
        }

        public override Entity Clone() {
            var e = _entity.Clone() as ContinuousEntity;
            e.Reverse();
            return e;
        }

        public override Point2d Center {
            get { return _entity.Center; }
        }

        public override bool HasSeam {
            get { return _entity.HasSeam; }
            set { throw new InvalidOperationException("Mutation not allowed on ReverseEntity."); }
        }

        public override SeamStyle StartSeamStyle {
            get { return _entity.EndSeamStyle; }
            set { throw new InvalidOperationException("Mutation not allowed on ReverseEntity."); }
        }

        public override SeamStyle EndSeamStyle {
            get { return _entity.StartSeamStyle; }
            set { throw new InvalidOperationException("Mutation not allowed on ReverseEntity."); }
        }

        public override double SeamWidth {
            get { return _entity.SeamWidth; }
            set { throw new InvalidOperationException("Mutation not allowed on ReverseEntity."); }
        }
    }
}
