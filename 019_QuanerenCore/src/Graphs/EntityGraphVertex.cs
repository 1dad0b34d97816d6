using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using System.Text;

namespace Quaneren.Core.Graphs
{
    /// <summary>
    /// Vertices of entity graph.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class EntityGraphVertex
    {
        /// <summary>Matche list.</summary>
        private readonly List<DirectedEntity> _matches = new List<DirectedEntity>();
        /// <summary>
        /// The list is created on first use through Rejects and dropped again by ClearRejects.
        /// </summary>
        private List<DirectedEntity> _rejects;
        private readonly Guid _id = Guid.Empty;

        /// <summary>Initializes a new instance of the <see cref="EntityGraphVertex"/> class.
        /// <param name="dent">Directed entity.</param></summary>
        public EntityGraphVertex(DirectedEntity dent)
        {
            // A vertex always starts with one match, so it is never empty.
            this._matches.Add(dent);
            this._id = Guid.NewGuid();
        }

        /// <summary>
        /// Gets the ID of the current object.
        /// </summary>
        public Guid Id => _id;

        /// <summary>
        /// Gets the matches.
        /// </summary>
        public IList<DirectedEntity> Matches => this._matches;

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var match in this._matches)
            {
                if (sb.Length == 0)
                {
                    sb.Append(match);
                }
                else
                {
                    sb.Append(", " + match);
                }
            }

            return sb.ToString();
        }

        /// <summary>Matches.</summary>
        /// <param name="directedEntity">Directed entity.</param>
        /// <param name="tolerance">Tolerance.</param>
        public bool Match(DirectedEntity directedEntity, double tolerance)
        {
            foreach (var match in this._matches)
            {
                // Ends of the same entity never match each other, so an entity cannot close a loop
                // on itself at one vertex.
                if (!ReferenceEquals(match.Entity, directedEntity.Entity))
                {
                    // If the points match (ie: entities touch)
                    if (match.Point.IsWithinCircle(directedEntity.Point, tolerance))
                    {
                        // Add new entity if its longer than what's already in match
                        // This ensures direction goes more toward startPoint
                        if (directedEntity.OtherEnd.Point.DistanceTo(match.Point) > directedEntity.Point.DistanceTo(match.Point))
                        {
                            // The match is added only when its far end lies farther away than the
                            // touching end, which skips entities that would fold back over this
                            // vertex.
                            this._matches.Add(directedEntity);
                            // Refactor runs after each add, so stray matches are cleared once
                            // three or more ends meet here.
                            this.Refactor();
                            return true;
                        }
                    }
                }
            }

            // False means the directed entity touched no other entity's end at this vertex within
            // the tolerance.
            return false;
        }

        private IEnumerable<Point2d> Points => _matches.Select(dent => dent.Point);

        /// <summary>
        /// For each set of match points, recalc a center point.  If a match point is outside some
        /// small tolerance, kick it out and lets see what happens next.  This works nice in the
        /// green turkey scenario for PP whatever the hell it is, but it could potentially ruin
        /// designs since rejected matches could have a visual effect on the design.  You're only
        /// concern is subsequent seam placement.
        /// </summary>
        public void Refactor()
        {
            // With fewer than three points the average gives no outlier to reject.
            if (this._matches.Count < 3)
            {
                return;
            }

            var plotLocation = Point2d.Average(Points);
            var center = Points.OrderBy(p => p.DistanceTo(plotLocation)).First();
            foreach (var match in this._matches)
            {
                // A match more than 0.011 from the match point nearest the average of all match
                // points is moved to Rejects; for example, points at 0, 0, and 0.05 average to
                // about 0.0167, so the third one is rejected.
                if (match.Point.DistanceTo(center) > 0.011)
                {
                    this.Rejects.Add(match);
                }
            }

            // Removal happens in a second loop because changing _matches inside the first loop
            // would break its enumeration; rejects kept from earlier calls are also removed again.
            foreach (var reject in this.Rejects)
            {
                this._matches.Remove(reject);
            }
        }

        /// <summary>
        /// Gets a collection of rejects
        /// </summary>
        public ICollection<DirectedEntity> Rejects => _rejects ?? (_rejects = new List<DirectedEntity>());

        /// <summary>
        /// Clears all rejects
        /// </summary>
        public void ClearRejects()
        {
            // Setting the field to null lets the next use of Rejects start a new empty list.
            _rejects = null;
        }
    }
}
