/*
 * Wraps an Arc2d as a curved entity, so CurvedEntity derives the path, handles, splitting and
 * bounds from the arc. The entity adds a closed test and takes its centre from the arc itself.
 */
using System;
using System.ComponentModel;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>A circular arc (or a whole circle when built from a Circle2d).</summary>
    [Serializable]
    public class ArcEntity : CurvedEntity
    {
        private Arc2d _arc;

        public ArcEntity(Arc2d arc)
        {
            // Stored without copying, so the caller's arc and this entity share one object.
            _arc = arc;
        }

        public ArcEntity(ArcEntity ent)
            : base(ent)
        {
            _arc = (Arc2d)ent._arc.Clone();
        }

        [Browsable(false)]
        public Arc2d Arc
        {
            get { return _arc; }
        }

        public override Curve2d Curve
        {
            get { return _arc; }
        }

        public override bool IsClosed
        {
            // True only when the stored arc is a Circle2d; a plain arc is open.
            get { return _arc is Circle2d; }
        }

        public override Point2d Center
        {
            get { return _arc.Center; }
        }

        public override Entity Clone()
        {
            return new ArcEntity(this);
        }
    }
}
