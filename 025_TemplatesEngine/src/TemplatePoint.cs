/*
 * Represents a 2D point in a template with a Guid identity, ids of connected points and path
 * counterparts, entity maps that link it to points in other templates, and a positioner set that
 * limits its remaining freedom. With returns a new point with the same id, sharing the
 * connected-point and path-counterpart lists and any collections it does not replace. Clone builds
 * new lists and passes the entity maps and positioners to their collections' constructors. Data
 * contract serialization carries only the point, the id and the entity maps, so OnDeserialized
 * fills in the rest.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Templates.Engine.Positioners;

namespace Templates.Engine
{
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class TemplatePoint
    {
        [DataMember(Name = "Point")] private readonly Point2d _point;

        [DataMember(Name = "Id")] private readonly Guid _id;

        /// <summary>
        ///     Entity map contains references to points in other templates
        /// </summary>
        [DataMember(Name = "EntityMaps")] private readonly EntityMapCollection _entityMaps;

        /// <summary>
        /// Not a data member, so it is null after data contract deserialization until
        /// OnDeserialized runs.
        /// </summary>
        private List<Guid> _pathCounterparts;

        /// <summary>
        ///     Positioner set for a certain point.
        /// </summary>
        private PositionerSet _positioners;

        private List<Guid> _connectedPoints;
        private readonly bool _isTransient;

        /// <summary>
        ///     ctor
        /// </summary>
        public TemplatePoint(Point2d point, Guid? id = null, List<Guid> connectedPoints = null,
            List<Guid> pathCounterparts = null, EntityMapCollection entityMaps = null, PositionerSet positioners = null, bool isTransient = false)
        {
            _point = point;
            // A missing id gets a fresh Guid, while With and Clone pass the existing id through so
            // identity survives copies.
            _id = id ?? Guid.NewGuid();
            _connectedPoints = connectedPoints ?? new List<Guid>();
            _pathCounterparts = pathCounterparts ?? new List<Guid>();
            _entityMaps = entityMaps ?? new EntityMapCollection();
            _positioners = positioners ?? new PositionerSet();
            _isTransient = isTransient;
        }

        /// <summary>
        /// The new point shares ConnectedPoints and PathCounterparts with this one, so adding to
        /// either list on one point shows on both.
        /// </summary>
        public TemplatePoint With(Point2d? point = null,EntityMapCollection entityMaps = null, PositionerSet positioners = null)
        {
            return new TemplatePoint(
                point ?? Point,
                Id,
                ConnectedPoints,
                PathCounterparts,
                entityMaps ?? EntityMaps,
                positioners ?? Positioners,
                IsTransient
            );
        }

        public TemplatePoint Clone()
        {
            return new TemplatePoint(
                _point,
                _id,
                new List<Guid>(_connectedPoints),
                new List<Guid>(_pathCounterparts),
                new EntityMapCollection(_entityMaps),
                new PositionerSet(_positioners),
                _isTransient
                );
        }

        /// <summary>
        /// DataContractSerializer does not run the constructor, so fields without DataMember arrive
        /// null; _isTransient stays false.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext ctx)
        {
            // for backwards compatibility 
            if (_positioners == null)
                _positioners = new PositionerSet();

            if (_pathCounterparts == null)
                _pathCounterparts = new List<Guid>();

            if (_connectedPoints == null)
                _connectedPoints = new List<Guid>();
        }

        public EntityMapCollection EntityMaps => _entityMaps;
        public Point2d Point => _point;
        public double X => _point.X;
        public double Y => _point.Y;
        public Guid Id => _id;

        public List<Guid> ConnectedPoints => _connectedPoints;

        public bool IsTransient => _isTransient;
        public List<Guid> PathCounterparts => _pathCounterparts;
        /// <summary>
        /// Only non-path positioners count here, e.g. one gives 1 and two give 0; three or more go
        /// negative.
        /// </summary>
        public int FreedomRemaining => 2 - _positioners.NonPathCount;
        public bool HasFreedomRemaining => FreedomRemaining > 0;
        /// <summary>
        /// Counts every positioner, path ones included, so two of any kind leave no path freedom.
        /// </summary>
        public bool HasPathFreedomRemaining => 2 - _positioners.Count > 0;

        public PositionerSet Positioners => _positioners;

        public bool IsPointAdjacent(TemplatePoint point)
        {
            // Adjacency is checked by id against this point's own list only, so it holds one way
            // unless the other point lists this one too.
            return _connectedPoints.Contains(point.Id);
        }

        public static implicit operator Point2d(TemplatePoint p) => p.Point;

        public static Point2d operator -(TemplatePoint p1, TemplatePoint p2) => p1.Point - p2.Point;

        public double DistanceTo(TemplatePoint point)
        {
            return Point.DistanceTo(point.Point);
        }

        public bool IsWithinCircle(Point2d point, double tolerance)
        {
            return Point.IsWithinCircle(point, tolerance);
        }
    }
}
