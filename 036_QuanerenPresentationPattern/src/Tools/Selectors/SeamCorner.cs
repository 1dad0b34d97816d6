/*
 * Finds where two continuous entities meet, records the meeting point and which ends touch, and
 * compares such corners by position. GetCorner tests endpoint pairs against a 0.011 tolerance and
 * returns a SeamCorner, or null when no pair is close enough. SeamCornerComparer treats two
 * corners as equal when their positions lie within that same tolerance, so a set or Distinct over
 * corners keeps one per spot.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Pattern.Tools.Selectors
{
    public class SeamCorner
    {
        public SeamCorner(ContinuousEntity entity1, ContinuousEntity entity2, Point2d position, JoinStyle joinStyle)
        {
            Entity1 = entity1 ?? throw new ArgumentNullException(nameof(entity1));
            Entity2 = entity2 ?? throw new ArgumentNullException(nameof(entity2));
            Position = position;
            JoinStyle = joinStyle;
        }

        public ContinuousEntity Entity1 { get; }

        public ContinuousEntity Entity2 { get; }

        public Point2d Position { get; }

        public JoinStyle JoinStyle { get; }

        /// <summary>
        /// Pairs are tried in a fixed order and the first match wins: if entity1 both starts where
        /// entity2 ends and ends where entity2 starts, the result is StartToEnd at entity1.Start.
        /// Position is always taken from entity1's endpoint. Neither entity is null-checked here,
        /// so both must be non-null.
        /// </summary>
        public static SeamCorner GetCorner(ContinuousEntity entity1, ContinuousEntity entity2)
        {
            if (entity1.Start.IsWithinCircle(entity2.End, 0.011))
            {
                return new SeamCorner(entity1, entity2, entity1.Start, JoinStyle.StartToEnd);
            }
            if (entity1.End.IsWithinCircle(entity2.Start, 0.011))
            {
                return new SeamCorner(entity1, entity2, entity1.End, JoinStyle.EndToStart);
            }
            if (entity1.Start.IsWithinCircle(entity2.Start, 0.011))
            {
                return new SeamCorner(entity1, entity2, entity1.Start, JoinStyle.StartToStart);
            }
            if (entity1.End.IsWithinCircle(entity2.End, 0.011))
            {
                return new SeamCorner(entity1, entity2, entity1.End, JoinStyle.EndToEnd);
            }
            return null;
        }
    }

    public class SeamCornerComparer : IEqualityComparer<SeamCorner>
    {
        public bool Equals(SeamCorner x, SeamCorner y)
        {
            // The same reference, including both being null, counts as equal before the null test.
            if ((object)x == (object)y)
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.Position.IsWithinCircle(y.Position, 0.011);
        }

        public int GetHashCode(SeamCorner obj)
        {
            // Near-equal positions can fall either side of any rounding grid, so every corner
            // shares one hash and Equals alone decides.
            return 0;
        }
    }
}
