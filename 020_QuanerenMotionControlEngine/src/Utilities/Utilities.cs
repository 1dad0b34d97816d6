/*
 * Shared helpers for the motion engine: a global sequential element ID counter, a 2D homogeneous
 * transform that composes translations and rotations, and static kinematics functions. The
 * velocity-limit methods take a tool's linear or theta cap, an acceleration scaled down for short
 * elements, and two radius-based caps, and return the smallest. The other methods are
 * constant-acceleration formulas, an angle-wrap test, a quadratic solver and a per-key minimum for
 * consumer dictionaries.
 */
using Quaneren.MotionControl.Engine.Elements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.MotionControl.Engine.Utilities
{
    public static class ElementIdProvider
    {
        /// <summary>
        /// Process-wide counter shared by every caller; the first GetId after start or Reset
        /// returns 1.
        /// </summary>
        private static uint _current;

        public static uint GetId()
        {
            return ++_current;
        }

        public static void Reset()
        {
            _current = 0;
        }
    }

    /// <summary>
    /// Holds one accumulated 3x3 homogeneous matrix. Each Translate or Rotate builds its operation
    /// on a fresh identity, then left-multiplies it onto the accumulated matrix, so the newest
    /// operation acts last on points. Example: Translate(v) then Rotate(a) maps p to the rotation
    /// of p + v.
    /// </summary>
    internal class Transform2d
    {
        private double[,] _matrix = new double[3, 3];

        /// <summary>
        /// Keeps the accumulated matrix while a new operation is built in _matrix; PreMultiply pops
        /// it back.
        /// </summary>
        private readonly Stack<double[,]> _stack = new Stack<double[,]>();

        public Transform2d()
        {
            LoadI();
        }

        public void Translate(Point v)
        {
            PushTranslate(v);
            PreMultiply();
        }

        public void Rotate(double a)
        {
            PushRotate(a);
            PreMultiply();
        }

        public IEnumerable<Point> Transform(IEnumerable<Point> pts)
        {
            foreach (var p in pts)
                yield return Transform(p);
        }

        public Point Transform(Point pt)
        {
            // Homogeneous coordinate. Translation and rotation both keep the bottom row 0, 0, 1,
            // so w stays 1 for matrices built by this class.
            double w = _matrix[2, 0] * pt.X + _matrix[2, 1] * pt.Y + _matrix[2, 2];
            return
                new Point(_matrix[0, 0] * pt.X + _matrix[0, 1] * pt.Y + _matrix[0, 2],
                    _matrix[1, 0] * pt.X + _matrix[1, 1] * pt.Y + _matrix[1, 2])
                /w / w;
        }

        private void PushTranslate(Point v)
        {
            PushI();
            _matrix[0, 2] = v.X;
            _matrix[1, 2] = v.Y;
        }

        private void PushRotate(double a)
        {
            PushI();
            _matrix[0, 0] = Math.Cos(a);
            _matrix[0, 1] = -Math.Sin(a);
            _matrix[1, 0] = Math.Sin(a);
            _matrix[1, 1] = Math.Cos(a);
        }

        private void PreMultiply()
        {
            // After Pop, a is the operation just built and _matrix is the restored accumulated
            // matrix; temp becomes a × accumulated.
            double[,] temp = NewMatrix;
            double[,] a = Pop();
            for (int i = 0; i < 3; ++i)
            {
                for (int j = 0; j < 3; j++)
                {
                    double quick = 0;
                    for (int k = 0; k < 3; ++k)
                    {
                        quick += a[j, k] * _matrix[k, i];
                    }
                    temp[j, i] = quick;
                }
            }
            _matrix = CopyOf(temp);
        }

        /// <summary>
        /// Returns a copy of the current matrix and restores the previous one. If the stack is
        /// empty it resets to identity instead.
        /// </summary>
        private double[,] Pop()
        {
            double[,] result = CopyOf(_matrix);
            if (_stack.Count == 0)
            {
                LoadI();
                return result;
            }
            _matrix = _stack.Pop();
            return result;
        }

        private static double[,] CopyOf(double[,] tm)
        {
            return (double[,])tm.Clone();
        }

        private static double[,] NewMatrix => new double[3, 3];

        private void PushI()
        {
            // The old array is pushed by reference; LoadI allocates a new array, so building the
            // next operation cannot overwrite the pushed matrix.
            _stack.Push(_matrix);
            LoadI();
        }

        private void LoadI()
        {
            _matrix = NewMatrix;
            for (int i = 0; i < 3; ++i)
            {
                for (int j = 0; j < 3; ++j)
                {
                    _matrix[j, i] = j == i ? 1 : 0;
                }
            }
        }
    }

    public static class Utilities
    {
        /// <summary>
        /// Highest speed at which an element can be entered. The cap comes from braking with
        /// length-scaled deceleration to endVelocity within the element. Example: end 0,
        /// deceleration 1000 µm/s², length 500 gives √(2·1000·500) = 1000. The tool's max velocity
        /// and the radius caps also apply, and the out value reports the radius cap alone.
        /// </summary>
        public static double GetMaxLinearEntryVelocity(ToolProfile tool, double elementLength, double elementRadius,
            double endVelocity, out double radiusLimitedMaxVelocity)
        {
            double accel = GetLengthLimitedAcceleration(tool, tool.MaxDeceleration, elementLength);
            double endMaxVel = GetAccelerationEndVelocity(endVelocity, accel, elementLength);

            // Uses the larger of acceleration and deceleration, scaled for length, as the
            // centripetal limit.
            double accelLimitedMaxThetaVelocity = GetLengthLimitedAcceleration(tool,
                Math.Max(tool.MaxAcceleration, tool.MaxDeceleration), elementLength);
            radiusLimitedMaxVelocity = Math.Min(
                ClampMaxVelocityFromCentripetalAccelerationLimit(elementRadius, accelLimitedMaxThetaVelocity),
                tool.SupportsTheta
                    ? ClampMaxVelocityFromThetaVelocityLimit(elementRadius, tool.MaxThetaVelocity)
                    : double.PositiveInfinity);

            return Min(tool.MaxVelocity, endMaxVel, radiusLimitedMaxVelocity);
        }

        /// <summary>
        /// Unlike GetMaxLinearEntryVelocity, there is no braking term. The centripetal and
        /// theta-velocity radius caps are applied whichever descriptor is given.
        /// </summary>
        public static double GetMaximumVelocity(ToolProfile tool, MotionDescriptor descriptor, double elementRadius, double elementLength, AccelerationType type)
        {
            double maxAcceleration = GetMaxAcceleration(tool, descriptor, type);
            double accelLimitedMaxThetaVelocity = GetLengthLimitedAcceleration(tool, maxAcceleration, elementLength);
            double radiusLimitedMaxVelocity = tool.SupportsTheta
                ? ClampMaxVelocityFromThetaVelocityLimit(elementRadius, tool.MaxThetaVelocity)
                : double.PositiveInfinity;

            return Math.Min(GetMaxVelocity(tool, descriptor),
                Math.Min(
                    ClampMaxVelocityFromCentripetalAccelerationLimit(elementRadius, accelLimitedMaxThetaVelocity),
                    radiusLimitedMaxVelocity));
        }

        private static double GetMaxVelocity(ToolProfile tool, MotionDescriptor descriptor)
        {
            switch (descriptor)
            {
                case MotionDescriptor.Theta:
                    return tool.MaxThetaVelocity;
                case MotionDescriptor.Linear:
                    return tool.MaxVelocity;
                default:
                    throw new ArgumentOutOfRangeException(nameof(descriptor), descriptor, null);
            }
        }

        internal static double GetMaxAcceleration(ToolProfile tool, MotionDescriptor descriptor, AccelerationType type)
        {
            switch (descriptor)
            {
                case MotionDescriptor.Theta:
                    switch (type)
                    {
                        case AccelerationType.Acceleration:
                            return tool.MaxThetaAcceleration;
                        case AccelerationType.Deceleration:
                            return tool.MaxThetaDeceleration;
                        case AccelerationType.Both:
                            return Math.Max(tool.MaxThetaAcceleration, tool.MaxThetaDeceleration);
                        default:
                            throw new ArgumentOutOfRangeException(nameof(type), type, null);
                    }
                case MotionDescriptor.Linear:
                    switch (type)
                    {
                        case AccelerationType.Acceleration:
                            return tool.MaxAcceleration;
                        case AccelerationType.Deceleration:
                            return tool.MaxDeceleration;
                        case AccelerationType.Both:
                            return Math.Max(tool.MaxAcceleration, tool.MaxDeceleration);
                        default:
                            throw new ArgumentOutOfRangeException(nameof(type), type, null);
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(descriptor), descriptor, null);
            }
        }

        /// <summary>
        /// Scales acceleration by a factor linearly interpolated from the parallel fraction tables
        /// when the element is not longer than the threshold. Both tables need at least two
        /// entries. Example: threshold 1000, length fractions [0, 0.5, 1], acceleration fractions
        /// [0.2, 0.6, 1], length 250: endIndex 1, ratio 0.2 + 250·0.4/500 = 0.4.
        /// </summary>
        public static double GetLengthLimitedAcceleration(ToolProfile tool, double acceleration, double elementLength)
        {
            if (elementLength > tool.ReducedAccelerationElementLength)
                return acceleration;
            // If no breakpoint covers the length, the first segment is used and its line is
            // extrapolated.
            int endIndex = 1;
            for (int i = 1; i < tool.AccelerationElementLengthFractions.Length; ++i)
            {
                if (elementLength <= tool.AccelerationElementLengthFractions[i] * tool.ReducedAccelerationElementLength)
                {
                    endIndex = i;
                    break;
                }
            }
            int startIndex = endIndex - 1;
            double startLengthRatio = tool.AccelerationElementLengthFractions[startIndex] * tool.ReducedAccelerationElementLength;
            double startAccelRatio = tool.AccelerationFractions[startIndex];

            double endLengthRatio = tool.AccelerationElementLengthFractions[endIndex] * tool.ReducedAccelerationElementLength;
            double endAccelRatio = tool.AccelerationFractions[endIndex];

            double lengthRatio = startAccelRatio + (elementLength - startLengthRatio) * (endAccelRatio - startAccelRatio) / (endLengthRatio - startLengthRatio);
            return acceleration * lengthRatio;
        }

        private static double ClampMaxVelocityFromCentripetalAccelerationLimit(double elementRadius, double acceleration)
        {
            // From centripetal acceleration a = v²/r, the highest speed is √(r·a).
            return Math.Sqrt(elementRadius * acceleration);
        }

        private static double ClampMaxVelocityFromThetaVelocityLimit(double elementRadius, double maxThetaVelocity)
        {
            // Tangential speed = radius × angular speed, after converting revolutions per second
            // to radians per second.
            return elementRadius * ToRadians(maxThetaVelocity);
        }

        private static double Min(params double[] vals)
        {
            // Returns double.MaxValue when called with no values; a NaN entry is never selected
            // because its comparisons are false.
            double res = double.MaxValue;
            for (int i = 0; i < vals.Length; ++i)
            {
                if (vals[i] < res)
                    res = vals[i];
            }
            return res;
        }

        public static double GetAccelerationEndVelocity(double initialVelocity, double acceleration, double distance)
        {
            // Gives NaN when deceleration would stop the motion before the distance is covered.
            return Math.Sqrt((initialVelocity * initialVelocity) + (2 * acceleration * distance));
        }

        public static double GetAccelerationEndVelocityFromTime(double initialVelocity, double acceleration, double time)
        {
            return initialVelocity + acceleration * time;
        }

        public static double GetAccelerationDistance(double initialVelocity, double acceleration, double time)
        {
            return initialVelocity * time + (0.5 * acceleration * time * time);
        }

        public static double GetAccelerationDistanceFromVelocity(double initialVelocity, double endVelocity, double acceleration)
        {
            // Absolute difference, so the same positive acceleration serves speeding up and
            // slowing down; the same applies to the two methods below.
            return Math.Abs((endVelocity * endVelocity) - (initialVelocity * initialVelocity)) / (2 * acceleration);
        }

        public static double GetAccelerationTime(double initialVelocity, double endVelocity, double acceleration)
        {
            return Math.Abs(endVelocity - initialVelocity) / acceleration;
        }

        public static double GetAcceleration(double initialVelocity, double endVelocity, double distance)
        {
            return Math.Abs((endVelocity * endVelocity) - (initialVelocity * initialVelocity)) / (2 * distance);
        }

        /// <summary>
        /// Check whether an angle change is within the tangent tolerance of 0.0028.
        /// </summary>
        public static bool IsWithinTangentTolerance(double nextElementAngleChange)
        {
            return Math.Abs(nextElementAngleChange) <= .0028;
        }

        /// <summary>
        /// Keys come only from a, and each must also exist in b or the lookup throws; keys found
        /// only in b are dropped.
        /// </summary>
        public static Dictionary<ConsumerType, double> Minimize(Dictionary<ConsumerType, double> a, Dictionary<ConsumerType, double> b)
        {
            var result = new Dictionary<ConsumerType, double>();
            foreach (var key in a.Keys)
            {
                result[key] = Math.Min(a[key], b[key]);
            }
            return result;
        }

        public static double ToRevs(this double radians) => radians / (2 * Math.PI);

        public static double ToRadians(this double revs) => revs * 2 * Math.PI;

        /// <summary>
        /// Gets the real roots of an equation of the form Ax^2 + Bx + C = 0
        /// </summary>
        public static double[] QuadraticFormula(double A, double B, double C)
        {
            // Near-zero A falls back to the linear Bx + C = 0. If B is also near zero, a near-zero
            // C returns the single root 0, otherwise no roots.
            if (Math.Abs(A) < 1E-9)
            {
                if (Math.Abs(B) < 1E-9)
                {
                    if(Math.Abs(C) < 1E-9) //infinite roots, or doesn't matter. just return 0
                        return new double[1];
                    return new double[0];
                }
                return new[] { -C / B };
            }
            double descriminant = B * B - 4 * A * C;
            if (descriminant < 0)
                return new double[0];
            // A zero discriminant yields the same root twice. The + root comes first, which is the
            // larger root when A > 0.
            return new[] { (-B + Math.Sqrt(descriminant)) / (2 * A), (-B - Math.Sqrt(descriminant)) / (2 * A) };
        }

        /// <summary>
        /// True when the two angles have opposite signs and their magnitudes sum past π, meaning
        /// the short way between them crosses ±π. Example: 3 and -3 sum to 6 &gt; π, so true; 0.5
        /// and -0.5 give false. Zero counts as non-positive.
        /// </summary>
        public static bool AngleWraps(double val1, double val2)
        {
            System.Diagnostics.Debug.Assert(Math.Abs(val1) <= 2 * Math.PI && Math.Abs(val2) <= 2 * Math.PI);
            var val1Positive = val1 > 0;
            var val2Positive = val2 > 0;

            return (val1Positive != val2Positive) && (Math.Abs(val1) + Math.Abs(val2)) > Math.PI;
        }

        public enum AccelerationType
        {
            Acceleration,
            Deceleration,
            /// <summary>
            /// Both selects the larger of the acceleration and deceleration limits.
            /// </summary>
            Both
        }
    }
}
