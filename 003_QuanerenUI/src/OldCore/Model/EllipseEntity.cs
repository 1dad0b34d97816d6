/*
 * Wraps an Ellipse2d as a curved entity, and CurvedEntity provides the path and handles from it.
 * Copies clone the ellipse, and the centre is the ellipse's own centre rather than the midpoint
 * along the path.
 */
using System;
using System.ComponentModel;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>An elliptical arc.</summary>
    [Serializable]
    public class EllipseEntity : CurvedEntity
    {
        private Ellipse2d _ellipse;

        public EllipseEntity(Ellipse2d ellipse)
        {
            // Stored without copying, so the caller's ellipse and this entity share one object.
            _ellipse = ellipse;
        }

        public EllipseEntity(EllipseEntity ent)
            : base(ent)
        {
            _ellipse = (Ellipse2d)ent._ellipse.Clone();
        }

        [Browsable(false)]
        public Ellipse2d Ellipse
        {
            get { return _ellipse; }
        }

        public override Curve2d Curve
        {
            get { return _ellipse; }
        }

        public override Point2d Center
        {
            get { return _ellipse.Center; }
        }

        public override Entity Clone()
        {
            return new EllipseEntity(this);
        }
    }
}
