using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Presentation.Pattern
{
    /// <summary>
    /// How an entity meets a closed area.
    /// </summary>
    public enum CollisionType
    {
        None,
        Inside,
        Crossing
    }

    /// <summary>
    /// Tells whether an entity meets a closed area such as the marquee polygon: crossing its
    /// outline or lying wholly inside it.
    /// </summary>
    public sealed class GeometryIntersection
    {
        private static readonly PositiveDouble Tolerance = new PositiveDouble(0.001);

        public static GeometryIntersection Provider { get; } = new GeometryIntersection();

        public CollisionType GetCollisionType(PolyEntity area, Entity entity)
        {
            var areaPoly = area.GetPoly(Tolerance);

            if (!(entity is ContinuousEntity continuous))
            {
                // Points, texts and the like are judged by their bounds.
                var bounds = entity.GetBounds();
                if (areaPoly.InPolygon(bounds))
                {
                    return CollisionType.Inside;
                }

                return area.GetBounds().Intersects(bounds) ? CollisionType.Crossing : CollisionType.None;
            }

            var poly = continuous.GetPoly(Tolerance);
            if (poly.Count == 0)
            {
                return CollisionType.None;
            }

            if (poly.Intersects(areaPoly))
            {
                return CollisionType.Crossing;
            }

            return areaPoly.InPolygon(poly[0]) ? CollisionType.Inside : CollisionType.None;
        }
    }
}
