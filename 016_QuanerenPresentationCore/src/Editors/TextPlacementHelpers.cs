/*
 * Computes how far, and in which direction, to shift a text rectangle in view space. The shift
 * points against the given vector, and its length is padding plus a share of the rectangle's
 * half-diagonal minus its height. That share is interpolated from the vector's angle.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using System;

namespace Quaneren.Presentation.Core.Editors
{
    public class TextPlacementHelpers
    {
        /// <summary>
        /// Linear ramp that is 1 at 0, π and 2π and 0 at π/2 and 3π/2; for example 3π/4 gives 0.5.
        /// Angles outside [0, 2π], and NaN, fall through to 1.
        /// </summary>
        private static double GetInterpolationFraction(double angle)
        {
            if (angle >= 0 && angle < Math.PI / 2)
            {
                return 1 - angle / (Math.PI / 2);
            }
            if (angle >= Math.PI / 2 && angle < Math.PI)
            {
                return (angle - Math.PI / 2) / (Math.PI / 2);
            }
            if (angle >= Math.PI && angle < 3 * Math.PI / 2.0)
            {
                return 1 - (angle - Math.PI) / (Math.PI / 2);
            }
            if (angle >= 3 * Math.PI / 2 && angle <= 2 * Math.PI)
            {
                return (angle - 3 * Math.PI / 2) / (Math.PI / 2);
            }
            return 1;
        }
        private static double GetVectorMagnitude(double angle, double smallRadius, double largeRadius)
        {
            var unitOffset = GetInterpolationFraction(angle);
            return unitOffset * (largeRadius - smallRadius);
        }
        public static Vector2 GetViewSpaceDisplacementVector(RectangleF rectangle, Point2d vector, double padding)
        {
            var width = rectangle.Height;
            // For an 8×2 rectangle this is √68/2 ≈ 4.123, so the span is about 2.123. At angle 0
            // with padding 1 the shift is 3.123, while at π/2 it is the padding alone.
            var length = Math.Sqrt(rectangle.Width * rectangle.Width + rectangle.Height * rectangle.Height) / 2.0;
            var magnitude = GetVectorMagnitude(vector.Angle.ConstrainAngle(true), width, length);
            return -VectorExtensions.ToVector2(vector.Unit() * (magnitude + padding));
        }
    }
}
