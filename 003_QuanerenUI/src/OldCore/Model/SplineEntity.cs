/*
 * Holds a Spline2d built from the given points and exposes it as the Curve that CurvedEntity works
 * from. IsClosed is set at construction to match the closed flag passed to the spline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>A smooth curve through its points (an interpolating spline).</summary>
    [Serializable]
    public class SplineEntity : CurvedEntity
    {
        private Spline2d _spline;

        public SplineEntity(IEnumerable<Point2d> points, bool closed)
        {
            _spline = new Spline2d(points, closed);
            IsClosed = closed;
        }

        public SplineEntity(SplineEntity ent)
            : base(ent)
        {
            // Clones the spline so the copy does not share it with the source.
            _spline = (Spline2d)ent._spline.Clone();
            IsClosed = ent.IsClosed;
        }

        public override Curve2d Curve
        {
            get { return _spline; }
        }

        /// <summary>The points the spline passes through.</summary>
        [Browsable(false)]
        public IEnumerable<Point2d> SplineControlPoints
        {
            get { return _spline.ControlPoints; }
        }

        public override Entity Clone()
        {
            return new SplineEntity(this);
        }
    }
}
