/*
 * Wraps a BezierGroup2d built from the given points as a curved entity, and CurvedEntity supplies
 * the path, handles and splitting from that group. Copies clone the group, so an original and its
 * copy can be edited independently.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>A chain of cubic Beziers given as a start point and three points per segment.</summary>
    [Serializable]
    public class BezierEntity : CurvedEntity
    {
        private BezierGroup2d _bezier;

        public BezierEntity(IEnumerable<Point2d> points)
        {
            _bezier = new BezierGroup2d(points);
        }

        public BezierEntity(BezierEntity ent)
            : base(ent)
        {
            _bezier = (BezierGroup2d)ent._bezier.Clone();
            // A copy keeps the source's closed state as well as its curve.
            IsClosed = ent.IsClosed;
        }

        [Browsable(false)]
        public BezierGroup2d Bezier
        {
            get { return _bezier; }
        }

        public override Curve2d Curve
        {
            get { return _bezier; }
        }

        public override Entity Clone()
        {
            return new BezierEntity(this);
        }
    }
}
