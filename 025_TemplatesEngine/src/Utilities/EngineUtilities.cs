using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Templates.Engine.Controls;
using Templates.Engine.Exceptions;
using Templates.Engine.Extensions;
using Templates.Engine.Positioners;
using Templates.Engine.Properties;
using Templates.Engine.Variables;
using ValueType = Templates.Engine.Variables.ValueType;

namespace Templates.Engine.Utilities
{
    public static class EngineUtilities
    {
        /// <summary>
        /// Normalises to the range (1e-05, 2π + 1e-05]. Zero and near-zero inputs map to 2π, not 0.
        /// Each loop shifts by one full turn at a time, so huge inputs take many iterations.
        /// </summary>
        public static double ZeroToTwoPi(double radians)
        {
            while (radians - 2.0d * Math.PI > 1e-05) radians -= 2.0d * Math.PI;
            while (radians < 1e-05) radians += 2.0d * Math.PI;

            return radians;
        }

        public static double FindThirdTriangleSide(double sideB, double sideC, double angleA)
        {
            // Degrees are compared exactly against 180. That lets a straight angle return b + c
            // directly instead of relying on cos rounding.
            if (Math.Abs(angleA - 180) < double.Epsilon) return sideB + sideC;

            // Law of cosines, with angleA in degrees. Example: b = 3, c = 4, A = 90 gives 5.
            return Math.Sqrt(Math.Pow(sideB, 2) + Math.Pow(sideC, 2) - 2 * sideB * sideC * Math.Cos(angleA.ToRadians()));
        }

        public static double FindAngleFromSides(double sideA, double sideB, double sideC)
        {
            // Returns radians. The ratio is clamped to [-1, 1] so rounding cannot push it outside.
            // A zero side gives 0/0, and that NaN is reported as 0.
            var angle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, (Math.Pow(sideB, 2) + Math.Pow(sideC, 2) - Math.Pow(sideA, 2)) / (2 * sideB * sideC))));

            if (double.IsNaN(angle)) return 0.0;
            // Acos never exceeds π, so this guard cannot trigger.
            if (angle > Math.PI) return Math.PI;

            return angle;
        }

        public static double FindAngleBetweenPoints(Point2d a, Point2d b, Point2d c)
        {
            // Collinear points on a shared horizontal or vertical line are answered directly: 0
            // when b is outside a and c, π when b is between them. Other cases, such as b
            // coinciding with an end, fall through to the side-length formula.
            if (Math.Abs(a.Y - b.Y) < 1e-05 && Math.Abs(b.Y - c.Y) < 1e-05)
            {
                if (b.X < a.X && b.X < c.X || b.X > a.X && b.X > c.X) return 0.0;
                if (a.X < b.X && b.X < c.X || c.X < b.X && b.X < a.X) return Math.PI;
            }
            else if (Math.Abs(a.X - b.X) < 1e-05 && Math.Abs(b.X - c.X) < 1e-05)
            {
                if (b.Y < a.Y && b.Y < c.Y || b.Y > a.Y && b.Y > c.Y) return 0.0;
                if (a.Y < b.Y && b.Y < c.Y || c.Y < b.Y && b.Y < a.Y) return Math.PI;
            }

            var sideA = b.DistanceTo(c);
            var sideB = a.DistanceTo(c);
            var sideC = a.DistanceTo(b);

            // The argument order makes this the angle at vertex b, opposite the a-c side, returned
            // in radians within [0, π].
            return FindAngleFromSides(sideB, sideC, sideA);
        }

        internal static double GetPositionerValue(VariableCollection patternVars, Positioner positioner)
        {
            if (!string.IsNullOrEmpty(positioner.VariableName))
            {
                return patternVars.GetVariableValueByName(positioner.VariableName);
            }

            return positioner.Value;
        }

        public static double GetControlValue(VariableCollection patternVars, Control control)
        {
            if (!string.IsNullOrEmpty(control.VariableName))
            {
                return patternVars.GetVariableValueByName(control.VariableName);
            }

            return control.Value;
        }

        /// <summary>
        /// Returns false for Tangent and Duplicate, which carry no value type of their own.
        /// valueType is still set to Length so that the out parameter is assigned.
        /// </summary>
        public static bool TryGetValueType(ControlPositionerType type, out ValueType valueType)
        {
            switch (type)
            {
                case ControlPositionerType.Angle:
                    valueType = ValueType.Angle;
                    return true;
                case ControlPositionerType.Horizontal:
                case ControlPositionerType.Vertical:
                case ControlPositionerType.Distance:
                case ControlPositionerType.Radius:
                case ControlPositionerType.Fillet:
                case ControlPositionerType.Point:
                case ControlPositionerType.Tool:
                    valueType = ValueType.Length;
                    return true;
                case ControlPositionerType.Text:
                    valueType = ValueType.Text;
                    return true;
                case ControlPositionerType.Measure:
                    valueType = ValueType.Measured;
                    return true;
                case ControlPositionerType.Scale:
                    valueType = ValueType.Constant;
                    return true;
                case ControlPositionerType.Tangent:
                case ControlPositionerType.Duplicate:
                    valueType = ValueType.Length;
                    return false;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Left/Right and Up/Down only describe Horizontal and Vertical controls. Equal coordinates
        /// give Right or Up.
        /// </summary>
        public static ControlDirection GetControlDirection(Point2d start, Point2d end, ControlPositionerType type)
        {
            switch (type)
            {
                case ControlPositionerType.Horizontal:
                    return start.X > end.X ? ControlDirection.Left : ControlDirection.Right;
                case ControlPositionerType.Vertical:
                    return start.Y > end.Y ? ControlDirection.Down : ControlDirection.Up;
                default:
                    return ControlDirection.Undetermined;
            }
        }

        public static ControlDirection GetOppositeDirection(ControlDirection direction)
        {
            switch (direction)
            {
                case ControlDirection.Left:
                    return ControlDirection.Right;
                case ControlDirection.Right:
                    return ControlDirection.Left;
                case ControlDirection.Up:
                    return ControlDirection.Down;
                case ControlDirection.Down:
                    return ControlDirection.Up;
                case ControlDirection.Undetermined:
                    return ControlDirection.Undetermined;
                default:
                    throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }
        }

        /// <summary>
        /// Given the old and new start and end points of a line, returns the angular difference between the two
        /// lines, using the horizontal axis.
        /// </summary>
        /// <param name="oldStart">The start of the original line.</param>
        /// <param name="oldEnd">The end of the original line.</param>
        /// <param name="newStart">The start of the modified line.</param>
        /// <param name="newEnd">The end of the modified line.</param>
        /// <returns>A double indicating the angular difference in radians.</returns>
        public static double GetNetAngleChange(Point2d oldStart, Point2d oldEnd, Point2d newStart, Point2d newEnd)
        {
            double oldLineAngle;
            if (Math.Abs(oldStart.Y - oldEnd.Y) < double.Epsilon)
            {
                // This is a horizontal line.
                oldLineAngle = oldStart.X > oldEnd.X ? Math.PI : 0.0;
            }
            else
            {
                // The angle between the line and the +X direction at oldStart, only in the range 0
                // to π. The sign is restored below.
                oldLineAngle = FindAngleBetweenPoints(oldEnd, oldStart, new Point2d(oldStart.X + 1, oldStart.Y));
            }

            double newLineAngle;
            if (Math.Abs(newStart.Y - newEnd.Y) < double.Epsilon)
            {
                // This is a horizontal line.
                newLineAngle = newStart.X > newEnd.X ? Math.PI : 0.0;
            }
            else
            {
                newLineAngle = FindAngleBetweenPoints(newEnd, newStart, new Point2d(newStart.X + 1, newStart.Y));
            }

            // Lines pointing downward (start above end) are mapped to 2π minus the angle, giving a
            // full 0 to 2π heading. The result is not normalised and can range from -2π to 2π.
            if (oldStart.Y > oldEnd.Y)
            {
                oldLineAngle = (2 * Math.PI) - oldLineAngle;
            }
            if (newStart.Y > newEnd.Y)
            {
                newLineAngle = (2 * Math.PI) - newLineAngle;
            }

            return newLineAngle - oldLineAngle;
        }

        public static Point2d GetPositionFromVerticalAndHorizontal(double vertical, double horizontal, TemplatePoint verticalStartPoint, TemplatePoint horizontalStartPoint, bool isVerticalUp, bool isHorizontalRight)
        {
            var x = isHorizontalRight ? horizontalStartPoint.X + horizontal : horizontalStartPoint.X - horizontal;
            var y = isVerticalUp ? verticalStartPoint.Y + vertical : verticalStartPoint.Y - vertical;

            return new Point2d(x, y);
        }

        /// <summary>
        /// Returns the position which satisfies the requested horizontal and distance constraint, and is closest to
        /// the current position if <paramref name="useCloser"/> is <b>true</b>, or otherwise is furthest from the
        /// current position if <paramref name="useCloser"/> is <b>false</b>.
        /// </summary>
        /// <param name="currentPoint">The current position of the point to be placed.</param>
        /// <param name="horizontal">The horizontal from <paramref name="horizontalStartPoint"/> to the point to be placed.</param>
        /// <param name="distance">The distance from <paramref name="distanceStartPoint"/> to the point to be placed.</param>
        /// <param name="horizontalStartPoint">The reference point of the horizontal constraint to the point to be placed.</param>
        /// <param name="distanceStartPoint">The reference point of the distance constraint to the point to be placed.</param>
        /// <param name="isHorizontalRight">
        /// If <b>true</b>, teh point is placed horizontal to the right of <paramref name="horizontalStartPoint"/>,
        /// otherwise it is placed horizontally to the left.</param>
        /// <param name="useCloser">
        /// If <b>true</b>, uses the position closest to the current position that satisfies the distance constraint
        /// indicated by <paramref name="distance"/>, otherwise uses the position furthest from the current position.
        /// </param>
        /// <returns>The closest position that satisfies the horizontal and distance constraints.</returns>
        public static Point2d GetPositionFromHorizontalAndDistance(TemplatePoint currentPoint, double horizontal, double distance, TemplatePoint horizontalStartPoint, TemplatePoint distanceStartPoint, bool isHorizontalRight, bool useCloser)
        {
            // Both candidates share the same x and differ only in y. useCloser = false still
            // returns Closer when Closer already equals the current point.
            var dcr = GetPositionFromHorizontalAndDistance(currentPoint, horizontal, distance, horizontalStartPoint, distanceStartPoint, isHorizontalRight);

            if (useCloser) return dcr.Closer;
            // If the point already sits on one solution, keep it there rather than jumping to the
            // mirror solution.
            if (dcr.Closer == currentPoint) return dcr.Closer;

            return dcr.Further;
        }

        /// <summary>
        /// Returns both positions which satisfies the requested horizontal and distance constraint.
        /// The closer position is allocated to the <see cref="DistanceComputationResult.Closer"/> property,
        /// and the further position is allocated to the <see cref="DistanceComputationResult.Further"/> property.
        /// </summary>
        /// <param name="currentPoint">The current position of the point to be placed.</param>
        /// <param name="horizontal">The horizontal from <paramref name="horizontalStartPoint"/> to the point to be placed.</param>
        /// <param name="distance">The distance from <paramref name="distanceStartPoint"/> to the point to be placed.</param>
        /// <param name="horizontalStartPoint">The reference point of the horizontal constraint to the point to be placed.</param>
        /// <param name="distanceStartPoint">The reference point of the distance constraint to the point to be placed.</param>
        /// <param name="isHorizontalRight">
        /// If <b>true</b>, teh point is placed horizontal to the right of <paramref name="horizontalStartPoint"/>,
        /// otherwise it is placed horizontally to the left.</param>
        /// <returns>Both positions that satisfy the horizontal and distance constraints.</returns>
        public static DistanceComputationResult GetPositionFromHorizontalAndDistance(TemplatePoint currentPoint, double horizontal, double distance, TemplatePoint horizontalStartPoint, TemplatePoint distanceStartPoint, bool isHorizontalRight)
        {
            // The feasibility checks use absolute values and the x-gap between the two start
            // points. The column gap |x - distanceStartPoint.X| is also checked against |distance|,
            // because x depends on the sign of horizontal and isHorizontalRight.
            var distanceToHorizontal = Math.Abs(distanceStartPoint.X - horizontalStartPoint.X);
            var absHorizontal = Math.Abs(horizontal);
            var absDistance = Math.Abs(distance);
            if (distanceToHorizontal + absDistance < absHorizontal)
            {
                throw new PositionerComputationException(Resources.PositionerErrorHorizontalTooBigForDistance, currentPoint);
            }

            if (absDistance + absHorizontal < distanceToHorizontal)
            {
                throw new PositionerComputationException(Resources.PositionerErrorHorizontalTooSmall, currentPoint);
            }

            var x = isHorizontalRight ? horizontalStartPoint.X + horizontal : horizontalStartPoint.X - horizontal;
            if (Math.Abs(x - distanceStartPoint.X) > absDistance)
            {
                throw new PositionerComputationException(Resources.PositionerErrorHorizontalTooBigForDistance, currentPoint);
            }
            // Vertical offset from the distance circle's centre at column x. Example: distance 5
            // and x-gap 3 give sqrt = 4, so y = centre ± 4.
            var sqrt = Math.Sqrt(Math.Pow(distance, 2) - Math.Pow(x - distanceStartPoint.X, 2));

            var y1 = distanceStartPoint.Y + sqrt;
            var y2 = distanceStartPoint.Y - sqrt;

            // A tie goes to y2.
            if (Math.Abs(currentPoint.Y - y1) < Math.Abs(currentPoint.Y - y2))
            {
                // y1 is closer to current pos
                return new DistanceComputationResult(new Point2d(x, y1), new Point2d(x, y2));
            }

            return new DistanceComputationResult(new Point2d(x, y2), new Point2d(x, y1));
        }

        /// <summary>
        /// Returns the position which satisfies the requested vertical and distance constraint, and is closest to
        /// the current position if <paramref name="useCloser" /> is <b>true</b>, or otherwise is furthest from the
        /// current position if <paramref name="useCloser" /> is <b>false</b>.
        /// </summary>
        /// <param name="currentPoint">The current position of the point to be placed.</param>
        /// <param name="vertical">The vertical from <paramref name="verticalStartPoint" /> to the point to be placed.</param>
        /// <param name="distance">The distance from <paramref name="distanceStartPoint" /> to the point to be placed.</param>
        /// <param name="verticalStartPoint">The reference point of the vertical constraint to the point to be placed.</param>
        /// <param name="distanceStartPoint">The reference point of the distance constraint to the point to be placed.</param>
        /// <param name="isVerticalUp">
        /// If <b>true</b>, teh point is placed vertical up of <paramref name="verticalStartPoint" />,
        /// otherwise it is placed vertically down.</param>
        /// <param name="useCloser">
        /// If <b>true</b>, uses the position closest to the current position that satisfies the distance constraint
        /// indicated by <paramref name="distance" />, otherwise uses the position furthest from the current position.
        /// </param>
        /// <returns>The closest position that satisfies the vertical and distance constraints.</returns>
        public static Point2d GetPositionFromVerticalAndDistance(TemplatePoint currentPoint, double vertical, double distance, TemplatePoint verticalStartPoint, TemplatePoint distanceStartPoint, bool isVerticalUp, bool useCloser)
        {
            var dcr = GetPositionFromVerticalAndDistance(currentPoint, vertical, distance, verticalStartPoint, distanceStartPoint, isVerticalUp);

            if (useCloser) return dcr.Closer;
            if (dcr.Closer == currentPoint) return dcr.Closer;

            return dcr.Further;
        }

        /// <summary>
        /// Returns both positions which satisfies the requested vertical and distance constraint.
        /// The closer position is allocated to the <see cref="DistanceComputationResult.Closer"/> property,
        /// and the further position is allocated to the <see cref="DistanceComputationResult.Further"/> property.
        /// </summary>
        /// <param name="currentPoint">The current position of the point to be placed.</param>
        /// <param name="vertical">The vertical from <paramref name="verticalStartPoint" /> to the point to be placed.</param>
        /// <param name="distance">The distance from <paramref name="distanceStartPoint" /> to the point to be placed.</param>
        /// <param name="verticalStartPoint">The reference point of the vertical constraint to the point to be placed.</param>
        /// <param name="distanceStartPoint">The reference point of the distance constraint to the point to be placed.</param>
        /// <param name="isVerticalUp">
        /// If <b>true</b>, teh point is placed vertical up of <paramref name="verticalStartPoint" />,
        /// otherwise it is placed vertically down.</param>
        /// <returns>Both positions that satisfy the vertical and distance constraints.</returns>
        public static DistanceComputationResult GetPositionFromVerticalAndDistance(TemplatePoint currentPoint, double vertical, double distance, TemplatePoint verticalStartPoint, TemplatePoint distanceStartPoint, bool isVerticalUp)
        {
            // Mirror of the horizontal-and-distance case with the axes swapped: the checks compare
            // y-gaps and the candidates share the same y.
            var distanceToVertical = Math.Abs(distanceStartPoint.Y - verticalStartPoint.Y);
            var absVertical = Math.Abs(vertical);
            var absDistance = Math.Abs(distance);
            if (distanceToVertical + absDistance < absVertical)
            {
                throw new PositionerComputationException(Resources.PositionerErrorVerticalTooBigForDistance, currentPoint);
            }

            if (absDistance + absVertical < distanceToVertical)
            {
                throw new PositionerComputationException(Resources.PositionerErrorVerticalTooSmall, currentPoint);
            }

            var y = isVerticalUp ? verticalStartPoint.Y + vertical : verticalStartPoint.Y - vertical;
            if (Math.Abs(y - distanceStartPoint.Y) > absDistance)
            {
                throw new PositionerComputationException(Resources.PositionerErrorVerticalTooBigForDistance, currentPoint);
            }
            // Horizontal offset from the distance circle's centre at row y. Example: distance 5
            // and y-gap 4 give sqrt = 3.
            var sqrt = Math.Sqrt(Math.Pow(distance, 2) - Math.Pow(y - distanceStartPoint.Y, 2));

            var x1 = distanceStartPoint.X + sqrt;
            var x2 = distanceStartPoint.X - sqrt;

            if (Math.Abs(currentPoint.X - x1) < Math.Abs(currentPoint.X - x2))
            {
                return new DistanceComputationResult(new Point2d(x1, y), new Point2d(x2, y));
            }
            return new DistanceComputationResult(new Point2d(x2, y), new Point2d(x1, y));
        }

        /// <summary>
        /// Returns the position which satisfies the requested distances constraints, and is closest to
        /// the current position if <paramref name="useCloser" /> is <b>true</b>, or otherwise is furthest from the
        /// current position if <paramref name="useCloser" /> is <b>false</b>.
        /// </summary>
        /// <param name="currentPoint">The current position of the point to be placed.</param>
        /// <param name="distance1">The distance from <paramref name="distanceStartPoint1" /> to the point to be placed.</param>
        /// <param name="distance2">The distance from <paramref name="distanceStartPoint2" /> to the point to be placed.</param>
        /// <param name="distanceStartPoint1">The reference point of the distance constraint to the point to be placed.</param>
        /// <param name="distanceStartPoint2">The reference point of the distance constraint to the point to be placed.</param>
        /// <param name="useCloser">
        /// If <b>true</b>, uses the position closest to the current position that satisfies the distance constraint
        /// indicated by <paramref name="distance1" />, otherwise uses the position furthest from the current position.
        /// </param>
        /// <returns>The closest position that satisfies the dual distance constraints.</returns>
        public static Point2d GetPositionFromDistanceAndDistance(TemplatePoint currentPoint, double distance1,
            double distance2, TemplatePoint distanceStartPoint1, TemplatePoint distanceStartPoint2,
            bool useCloser)
        {
            var dcr = ComputePositionsFromDistanceAndDistance(currentPoint, distance1, distance2, distanceStartPoint1, distanceStartPoint2);

            if (useCloser) return dcr.Closer;
            if (dcr.Closer == currentPoint) return dcr.Closer;

            return dcr.Further;
        }

        /// <summary>
        /// Intersects the circle of radius distance1 around distanceStartPoint1 with the circle of
        /// radius distance2 around distanceStartPoint2. Closer/Further are ordered by straight-line
        /// distance to currentPoint. Coincident start points with equal distances make
        /// distanceBetweenPoints zero, and the divisions below then produce non-finite values.
        /// </summary>
        public static DistanceComputationResult ComputePositionsFromDistanceAndDistance(TemplatePoint currentPoint, double distance1, double distance2, Point2d distanceStartPoint1, Point2d distanceStartPoint2)
        {
            // Ensure the distances aren't too large.
            var distanceBetweenPoints = distanceStartPoint1.DistanceTo(distanceStartPoint2);
            // Unreachable when the start points are further apart than the two distances combined.
            // Both distances are taken as absolute values here, but the squared terms below ignore
            // their sign anyway.
            if (distanceBetweenPoints > Math.Abs(distance1) + Math.Abs(distance2))
            {
                throw new PositionerComputationException(Resources.PositionerErrorDistancesTooSmall, currentPoint);
            }

            var minDistance = Math.Abs(distance1 - distance2);
            // When the start-point separation equals |d1 - d2|, the circles touch internally at
            // one point. The general formula is skipped because rounding could make val negative
            // or produce two nearly equal points.
            var equalWithinTol = Math.Abs(distanceBetweenPoints - minDistance) < 1e-05;
            if (distanceBetweenPoints < minDistance && !equalWithinTol)
            {
                throw new PositionerComputationException(Resources.PositionerErrorDistancesTooLarge, currentPoint);
            }

            if (equalWithinTol)
            {
                // Tangent case: the single point lies on the line through both start points,
                // distance1 from the first. If the start points coincide, Unit() gets a zero
                // vector.
                var unit = (distanceStartPoint2 - distanceStartPoint1).Unit();
                var pt = distance2 > distance1 ? distanceStartPoint1 + unit * -distance1 : distanceStartPoint1 + unit * distance1;
                return new DistanceComputationResult(pt, pt);
            }

            //https://math.stackexchange.com/questions/1016207/find-third-point-in-triangle-knowing-distance-of-two-sides-and-another-point
            var distance1Sq = Math.Pow(distance1, 2);
            // Foot of the perpendicular from the two circle intersections onto the line between
            // the start points, measured from distanceStartPoint1 along that line: a = (d1² - d2²
            // + L²) / (2L). Example: d1 = 5, d2 = 5, L = 6 gives a = 3.
            var a = (distance1Sq - Math.Pow(distance2, 2) + Math.Pow(distanceBetweenPoints, 2)) / (2 * distanceBetweenPoints);
            var b = distanceStartPoint1 + a * (distanceStartPoint2 - distanceStartPoint1) / distanceBetweenPoints;
            // Squared half-chord height (d1² - a²). In the 5/5/6 example this is 25 - 9 = 16, so
            // height = 4 and the points lie 4 either side of the midpoint.
            var val = distance1Sq - Math.Pow(a, 2);

            double height;
            // Rounding can leave val slightly negative when the circles only just touch, so values
            // within 1e-05 of zero count as a single tangent point. Anything more negative means
            // the circles do not meet.
            if (val < 0)
            {
                if (Math.Abs(val) < 1e-05)
                {
                    // between tolerance
                    height = 0.0;
                }
                else
                {
                    throw new PositionerComputationException(Resources.PositionerErrorNegativeDistance, currentPoint);
                }
            }
            else height = Math.Sqrt(val);

            // (c, d) is the height scaled along the unit direction between the start points.
            // Swapping and negating it gives the perpendicular offset, so point1 and point2 are
            // mirror images across that line.
            var c = height * (distanceStartPoint2.X - distanceStartPoint1.X) / distanceBetweenPoints;
            var d = height * (distanceStartPoint2.Y - distanceStartPoint1.Y) / distanceBetweenPoints;

            var point1 = new Point2d(b.X + d, b.Y - c);
            var point2 = new Point2d(b.X - d, b.Y + c);

            var dist1 = currentPoint.Point.DistanceTo(point1);
            var dist2 = currentPoint.Point.DistanceTo(point2);
            if (dist1 < dist2) return new DistanceComputationResult(point1, point2);
            return new DistanceComputationResult(point2, point1);
        }

        /// <summary>
        /// The test works on slopes, with steep-negative, steep-positive and near-flat branches. A
        /// near-flat line decides by Y alone, based on its direction. useLineDirection only changes
        /// the result when the point's X lies between the line's endpoints.
        /// </summary>
        public static bool PointLeftOfLine(Point2d point, Point2d lineStart, Point2d lineEnd, bool useLineDirection = false)
        {
            var slope = lineStart.SlopeBetween(lineEnd);
            if (slope < -1e-05)
            {
                if (lineEnd.X < lineStart.X)
                {
                    if (point.X < lineEnd.X) return true;
                    if (point.X > lineStart.X) return false;
                    return lineEnd.SlopeBetween(point) < slope;
                }

                if (point.X > lineEnd.X) return false;
                if (point.X < lineStart.X) return true;

                var pointSlope = lineStart.SlopeBetween(point);
                return useLineDirection ? pointSlope > slope : pointSlope < slope;
            }

            if (slope > 1e-05)
            {
                if (lineEnd.X < lineStart.X)
                {
                    if (point.X < lineEnd.X) return true;
                    if (point.X > lineStart.X) return false;
                    var pointSlope = lineEnd.SlopeBetween(point);
                    return useLineDirection ? pointSlope < slope : pointSlope > slope;
                }

                if (point.X > lineEnd.X) return false;
                if (point.X < lineStart.X) return true;

                return lineStart.SlopeBetween(point) > slope;
            }

            // Slopes within ±1e-05, including vertical lines if SlopeBetween yields a small value
            // for them, land here.
            if (lineStart.X < lineEnd.X) return point.Y > lineStart.Y;
            return point.Y < lineStart.Y;
        }

        public static double ConvertValue(double value, ValueType type, LengthConverter converter, UnitConversion conversion = UnitConversion.FromNative)
        {
            // early return if it cannot convert (text values) or converter.Units are the native inches
            if (!type.CanConvert() || converter.Units == LengthUnits.Inches) return value;
            return conversion == UnitConversion.FromNative ? converter.FromNative(value) : converter.ToNative(value);
        }

        public static bool VariableTypeMismatch(string tokenVarName, ValueType type, VariableCollection variables)
        {
            if (variables.TryGetVariableByName(tokenVarName, out var v))
            {
                return !v.Type.CanBeUsedBy(type);
            }

            return false;
        }

        /// <summary>
        /// Non-integer n multiplies n, n - 1, … while above 1. For example, 3.5 gives 3.5 × 2.5 ×
        /// 1.5. n ≤ 1 returns 1.
        /// </summary>
        public static double Factorial(double n)
        {
            var factorial = 1.0;
            for (; n > 1.0; n--)
            {
                factorial *= n;
            }

            return factorial;
        }

        public static double InternalAngle(double sides, bool degrees)
        {
            // Fewer than three sides is not a polygon, so 0 is returned.
            if (sides < 3)
            {
                return 0.0;
            }

            // Example: 6 sides gives 4 × 180 / 6 = 120 degrees.
            var angle = (sides - 2) * 180.0 / sides;
            if (!degrees) angle = angle.ToRadians();

            return angle;
        }

        /// <summary>
        /// The vertical fraction is measured from the top, so the top edge gives 0 and the bottom
        /// edge gives 1. A zero width or height divides to a non-finite value.
        /// </summary>
        public static float GetMouseFraction(bool isVertical, double mouseX, double mouseY, RectangularBounds bounds)
        {
            if (!isVertical)
            {
                if (mouseX < bounds.Min.X) return 0;
                if (mouseX > bounds.Max.X) return 1;

                return (float) ((mouseX - bounds.Min.X) / bounds.Width);
            }

            if (mouseY < bounds.Min.Y) return 1;
            if (mouseY > bounds.Max.Y) return 0;

            return (float) ((bounds.Max.Y - mouseY) / bounds.Height);
        }

        /// <summary>
        /// Depth-first collection of the variable plus everything that depends on it, directly or
        /// transitively. The Contains check stops dependency cycles from recursing forever. The
        /// variable itself is added even if it is already present, so the list can hold duplicates.
        /// </summary>
        public static List<Variable> GetAffectedVariables(this Variable variable, IReadOnlyCollection<Variable> variables, List<Variable> affectedVars)
        {
            affectedVars.Add(variable);
            foreach (var v in variables)
            {
                if (Variable.CheckDependency(variable.Name, v) && !affectedVars.Contains(v))
                {
                    GetAffectedVariables(v, variables, affectedVars);
                }
            }

            return affectedVars;
        }

        public static List<Variable> GetAffectedVariables(this IEnumerable<Variable> variables, IReadOnlyCollection<Variable> existingVariables)
        {
            var affectedVars = new List<Variable>();
            foreach (var v in variables)
            {
                GetAffectedVariables(v, existingVariables, affectedVars);
            }

            return affectedVars;
        }

        public static VariableNameValidityResult CheckVariableName(this string name, VariableCollection vars)
        {
            if (string.IsNullOrWhiteSpace(name)) return VariableNameValidityResult.Empty;
            // Only the first character must be a token start. Later characters may use the wider
            // valid set.
            if (!name[0].IsStartOfToken()) return VariableNameValidityResult.NumericFirstChar;

            for (var i = 1; i < name.Length; i++)
            {
                if (!name[i].IsValidTokenCharacter()) return VariableNameValidityResult.InvalidCharacter;
            }

            // Reserved words and existing names are both matched case-insensitively, so "Width"
            // clashes with "width".
            if (Constants.ReservedWords.Contains(name, StringComparison.OrdinalIgnoreCase))
                return VariableNameValidityResult.ReservedWord;

            if (vars.ContainsVariableInsensitive(name)) return VariableNameValidityResult.NameExists;

            return VariableNameValidityResult.Valid;
        }

        public static Point2d GetEntityPoint(Entity entity, EntityPointRelationship relationship, int pointIndex)
        {
            switch (relationship)
            {
                case EntityPointRelationship.InsertionPoint:
                    if (entity is DiscreteEntity discEntity)
                    {
                        return discEntity.Center;
                    }

                    if (entity is ArcEntity arcEntity)
                    {
                        return arcEntity.Center;
                    }

                    if (entity is PolyEntity polyEntity && polyEntity.IsClosed)
                    {
                        return polyEntity.GetBounds().Center;
                    }

                    if (entity is RectangleEntity rect)
                    {
                        return rect.GetBounds().Center;
                    }

                    if (entity is CircleEntity circle)
                    {
                        return circle.Center;
                    }

                    if (entity is EllipseEntity ellipse)
                    {
                        return ellipse.Center;
                    }

                    throw new ArgumentException("Insertion point entities must be discrete, a closed polyline/rectangle, or certain conics only.");

                case EntityPointRelationship.StartPoint:
                    if (entity is ContinuousEntity continuousEntity)
                    {
                        return continuousEntity.Start;
                    }

                    throw new ArgumentException("Start point entities must be continuous.");

                case EntityPointRelationship.EndPoint:
                    if (entity is ContinuousEntity continuousEntity2)
                    {
                        return continuousEntity2.End;
                    }

                    throw new ArgumentException("End point entities must be continuous.");

                case EntityPointRelationship.None:
                    throw new ArgumentException("Entity relationship cannot be none.");

                case EntityPointRelationship.InteriorPoint:
                    if (entity is PolyEntity pEntity)
                    {
                        // pointIndex is used unchecked. An out-of-range index throws from the
                        // indexer.
                        return pEntity.Geometry[pointIndex];
                    }

                    if (entity is RectangleEntity rEntity)
                    {
                        return rEntity.AsPoly.Geometry[pointIndex];
                    }

                    if(entity is SplineEntity spline)
                    {
                        // Control points are copied to a list on every call just to index them.
                        return spline.ControlPoints.ToList()[pointIndex];
                    }

                    throw new ArgumentException("Interior point entities must be either polylines, rectangles, or splines.");

                default:
                    throw new ArgumentOutOfRangeException(nameof(relationship), relationship, null);
            }
        }

        public static void GetChordLine(Point2d[] points, Point2d centerPoint, out Line2d chord,
            out Point2d orthogonalVector)
        {
            // Builds the chord from the first to the last point and finds the unit normal from the
            // centre to the chord. If the ray fails to hit, the normal is rotated to try the other
            // side. If neither ray hits, First() throws.
            chord = new Line2d(points[0], points.Last());
            var cordSlope = points.Last() - points[0];
            cordSlope = cordSlope.Rotate(0, 1);
            var orth = cordSlope.Unit();
            var intersections = chord
                .Intersection(new Line2d(centerPoint, centerPoint + orth * 1000))
                .ToList();
            if (!intersections.Any())
            {
                orth = orth.Rotate(-1, 0);
                intersections = chord.Intersection(new Line2d(centerPoint,
                        centerPoint + orth * 1000))
                    .ToList();
            }

            var intersection = intersections.First();
            // A centre lying on the chord gives no direction from the difference, so the unit
            // normal is kept. Otherwise the returned vector runs from the hit point back towards
            // the centre and is not unit length.
            if (intersection.IsWithinCircle(centerPoint, tolerance: 1e-05))
            {
                orthogonalVector = orth;
                return;
            }

            orthogonalVector = centerPoint - intersection;
        }

        public static bool TryGetVariableNameFromTextEntity(string entityText, out string varName)
        {
            // Only text wrapped as "<name>" is treated as a variable reference. "<>" yields an
            // empty name, which CheckVariableName later rejects.
            if (string.IsNullOrEmpty(entityText) || entityText[0] != '<' || entityText[entityText.Length - 1] != '>')
            {
                varName = null;
                return false;
            }

            varName = entityText.Substring(1, entityText.Length - 2);
            return true;
        }

        public static List<Variable> CreateTextVariables(this IEnumerable<TemplatePattern> patterns, VariableCollection variables)
        {
            var varsToCreate = new List<Variable>();

            foreach (var p in patterns)
            {
                var textEntities = p.ModifiableTextEntities.ToList();
                for (var i = 0; i < textEntities.Count; i++)
                {
                    var ent = textEntities[i];

                    if (TryGetVariableNameFromTextEntity(ent.Text, out var varName)
                        && CheckVariableName(varName, new VariableCollection()) == VariableNameValidityResult.Valid
                        && !variables.ContainsVariableInsensitive(varName)
                        && !varsToCreate.Any(v => v.Name.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // New text variables start empty and in the native inches, which convert nothing.
                        varsToCreate.Add(new Variable(varName, "", null, ValueType.Text, LengthUnits.Inches, false));
                    }
                }
            }

            return varsToCreate;
        }

        /// <summary>
        /// Four-point dimension-handle outline: start, a corner pair offset perpendicular to the
        /// measured axis, then end. The offset is applied from whichever endpoint lies further
        /// along +X (vertical) or +Y (horizontal). offsetPoint is always the corner beside that
        /// endpoint, so its position in the list changes.
        /// </summary>
        public static Poly2d GetTwoPointControlPoints(
            Point2d start, Point2d end, double offset, bool isVertical, out Point2d offsetPoint)
        {
            if (isVertical)
            {
                if (start.X >= end.X)
                {
                    offsetPoint = new Point2d(start.X + offset, start.Y);
                    var mid = new Point2d(offsetPoint.X, end.Y);
                    return new Poly2d(new[]
                    {
                        start,
                        offsetPoint,
                        mid,
                        end
                    });
                }

                offsetPoint = new Point2d(end.X + offset, end.Y);
                var mid1 = new Point2d(offsetPoint.X, start.Y);
                return new Poly2d(new[]
                {
                    start,
                    mid1,
                    offsetPoint,
                    end
                });
            }

            if (start.Y >= end.Y)
            {
                offsetPoint = new Point2d(start.X, start.Y + offset);
                var mid = new Point2d(end.X, offsetPoint.Y);
                return new Poly2d(new[]
                {
                    start,
                    offsetPoint,
                    mid,
                    end
                });
            }

            offsetPoint = new Point2d(end.X, end.Y + offset);
            var mid2 = new Point2d(start.X, offsetPoint.Y);
            return new Poly2d(new[]
            {
                start,
                mid2,
                offsetPoint,
                end
            });
        }
    }
}
