/*
 * Joins several continuous entities into one read-only path. The directed ends, built on a stack,
 * are flattened once into a cached polyline in which each shared joint is kept once. The ends,
 * vectors, length, bounds and splitting are all read from that polyline. When the path is closed,
 * its start point is appended so that it returns to where it began. Reverse throws, so the order
 * of the entities stays as built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>
    /// A path through several continuous entities joined end to end. Each directed entity is the
    /// end at which the path leaves that entity, so the entity is walked from its other end to it.
    /// </summary>
    internal class EntityPath : ContinuousEntity
    {
        private List<DirectedEntity> _path = new List<DirectedEntity>();
        [NonSerialized] private Poly2d _polyCache;

        protected EntityPath()
        {
        }

        /// <summary>The path as built on a stack: the first pushed end is walked first.</summary>
        public EntityPath(Stack<DirectedEntity> path)
        {
            // A stack enumerates the last-pushed item first, so reversing puts the first pushed
            // end at the head: pushes A, B, C enumerate as C, B, A, and reversing gives A, B, C.
            _path = path.Reverse().ToList();
        }

        private EntityPath(EntityPath path)
            : base(path)
        {
            // A new list, so the clone's list and the original's are separate.
            _path = new List<DirectedEntity>(path._path);
        }

        public IEnumerable<DirectedEntity> Entities
        {
            get { return _path; }
        }

        private Poly2d Poly
        {
            get
            {
                // Built once, at tolerance Vals.tolInterpolate, whatever tolerance a caller later
                // passes to GetPoly.
                if (_polyCache == null)
                {
                    Poly2d poly = new Poly2d();
                    foreach (DirectedEntity de in _path)
                    {
                        foreach (Point2d pt in de.GetDirectedPoly(Vals.tolInterpolate))
                        {
                            // The joint shared with the entity before is kept once.
                            if (poly.Count == 0 || poly.End != pt)
                                poly.Add(pt);
                        }
                    }
                    _polyCache = poly;
                }
                return _polyCache;
            }
        }

        public override IEnumerable<Point2d> GetPoly(double tolerance)
        {
            Poly2d poly = Poly;
            // The start is appended only when there are at least two points and the last is not
            // already the start; for example, closed P0, P1, P2 yields P0, P1, P2, P0.
            if (IsClosed && poly.Count > 1 && poly.Start != poly.End)
                return poly.Concat(new[] { poly.Start });
            return poly;
        }

        public override Point2d Start
        {
            get { return Poly.Start; }
        }

        public override Point2d End
        {
            // A closed path ends where it starts, matching the point that GetPoly appends.
            get { return IsClosed ? Poly.Start : Poly.End; }
        }

        public override Point2d StartVector
        {
            get { return Poly.StartLine.V.Unit(); }
        }

        public override Point2d EndVector
        {
            get { return Poly.EndLine.V.Unit(); }
        }

        public override double ArcLength
        {
            // Measured along GetPoly's points, so a closed path includes the segment back to its
            // start.
            get { return new Poly2d(GetPoly(0)).ArcLength; }
        }

        public override Point2d PointAtDistance(double d)
        {
            return new Poly2d(GetPoly(0)).PointAtDistance(d);
        }

        public override void Reverse()
        {
            throw new InvalidOperationException("Mutation not allowed on EntityPath.");
        }

        public override void SplitX(double x, EntityCollection entsLeft, EntityCollection entsRight)
        {
            // The pieces added to the collections come from a PolyEntity of the points, not from
            // the joined entities.
            new PolyEntity(GetPoly(0)).SplitX(x, entsLeft, entsRight);
        }

        public override Handle[] Handles
        {
            // Empty, so the path offers nothing to grab and drag.
            get { return new Handle[0]; }
        }

        public override Entity Clone()
        {
            return new EntityPath(this);
        }

        public override MinMax MinMax
        {
            get { return Poly.MinMax; }
        }
    }
}
