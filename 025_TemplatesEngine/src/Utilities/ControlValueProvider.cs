using System;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;

namespace Templates.Engine.Utilities
{
    /// <summary>
    /// Measures the value a control has on the current geometry, so controls can be refreshed
    /// after a pattern is regenerated.
    /// </summary>
    internal static class ControlValueProvider
    {
        /// <summary>
        /// Horizontal and vertical extenders measure along their axis, distance extenders straight
        /// from start to end.
        /// </summary>
        public static double GetExtenderValue(TemplatePoint start, TemplatePoint end, ControlPositionerType type)
        {
            switch (type)
            {
                case ControlPositionerType.Horizontal:
                    return Math.Abs(end.X - start.X);
                case ControlPositionerType.Vertical:
                    return Math.Abs(end.Y - start.Y);
                case ControlPositionerType.Distance:
                    return start.DistanceTo(end);
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// The angle at the centre point between the two adjacent points, in degrees.
        /// </summary>
        public static double GetAngleConstraintValue(TemplatePoint adjacentPoint1, TemplatePoint center, TemplatePoint adjacentPoint2)
        {
            return CallabexMath.ToDegrees(EngineUtilities.FindAngleBetweenPoints(adjacentPoint1, center, adjacentPoint2));
        }

        /// <summary>
        /// A radius adjuster measures the radius (for an ellipse the axis its placement names), a
        /// point adjuster the length of its entity.
        /// </summary>
        public static double GetAdjusterValue(Entity entity, ControlPositionerType type, AdjusterPlacement placement)
        {
            switch (type)
            {
                case ControlPositionerType.Radius:
                    switch (entity)
                    {
                        case ArcEntity arc:
                            return arc.Radius;
                        case CircleEntity circle:
                            return circle.Radius;
                        case EllipseEntity ellipse:
                            return placement == AdjusterPlacement.Primary ? ellipse.A : ellipse.B;
                        default:
                            throw new ArgumentException("Radius adjusters measure only arcs, circles and ellipses.", nameof(entity));
                    }
                case ControlPositionerType.Point:
                    return ((ContinuousEntity)entity).GetArcLength();
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
