/*
 * Wraps an Entity with a name and plot seams, which start as an empty string and null. The
 * geometric members work only for continuous entities; for any other entity they return
 * Point2d.InvalidPoint or NaN instead of throwing.
 */
using System.Collections.Generic;
using System.Diagnostics;

using Quaneren.Core.Geometry;
using Quaneren.Core.Entities;

namespace Quaneren.Conversion.Pan {
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class PanEntity {
        public Entity _entity;
        public string _name;

        public List<Seam> _plotSeams;

        public PanEntity(Entity entity) {
            _entity = entity;
            _name = string.Empty;
            _plotSeams = null;
        }

        public Point2d Start => _entity is ContinuousEntity entity ? entity.Start : Point2d.InvalidPoint;

        public Point2d End => _entity is ContinuousEntity entity ? entity.End : Point2d.InvalidPoint;

        public double Length => _entity is ContinuousEntity entity ? entity.GetArcLength() : double.NaN;

        public Point2d PointAtDistance(double distance) {
            if (_entity is ContinuousEntity entity) return entity.GetPointAtDistance(distance);
            return Point2d.InvalidPoint;
        }
    }
}
