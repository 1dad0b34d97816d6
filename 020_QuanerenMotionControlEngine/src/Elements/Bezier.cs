/*
 * Models a cubic Bezier path element from four control points and supplies the geometry other code
 * needs from it: points, unit tangents, curvature, inflection parameters, arc length and splitting
 * into smaller Bezier elements. Arc length integrates the speed |B'(t)| with Gauss-Legendre
 * quadrature over the static abscissa and weight tables. The full length is cached in a nullable
 * field that clones carry along. Tangents and splitting both go through the de Casteljau routine
 * Subdivide, and Split feeds filtered parameters into SplitCore, which cuts the curve piece by
 * piece while rescaling each global t into the remaining curve. The planning overrides of Element
 * throw NotSupportedException, apart from Radius.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Quaneren.MotionControl.Engine.Utilities;

namespace Quaneren.MotionControl.Engine.Elements
{
    public class Bezier : Element
    {
        /// <summary>
        /// The control points are readonly and set only in the constructor, so every derived value,
        /// including the cached arc length, stays valid for the object's lifetime.
        /// </summary>
        private readonly Point _start;
        private readonly Point _startHandle;
        private readonly Point _endHandle;
        private readonly Point _end;
        /// <summary>
        /// Null until GetArcLength first runs. Only the t = 1 length is cached; ArcLengthAtT
        /// recomputes on every call.
        /// </summary>
        private double? _arcLength;

        public Bezier(Point start, Point startHandle, Point endHandle, Point end, int toolIndex, double nextElementAngleChange) : base(toolIndex, nextElementAngleChange)
        {
            _start = start;
            _startHandle = startHandle;
            _endHandle = endHandle;
            _end = end;
        }

        /// <summary>
        /// Yields the points in curve order: start, start handle, end handle, end. InflectionPoints
        /// indexes the transformed list by this order.
        /// </summary>
        private IEnumerable<Point> ControlPoints
        {
            get
            {
                yield return _start;
                yield return _startHandle;
                yield return _endHandle;
                yield return _end;
            }
        }
        public Point Start => _start;
        public Point StartHandle => _startHandle;
        public Point EndHandle => _endHandle;
        public Point End => _end;

        /// <summary>
        /// Gets the length of the arc. Approximates result using a Gaussian quadrature
        /// </summary>
        public double GetArcLength()
        {
            // The null-coalescing assignment runs the quadrature once and stores it, so later
            // calls only read the field.
            return (_arcLength ?? (_arcLength = GaussQuadratureLengthAtT(1))).Value;
        }
        
        /// <summary>
        /// Get the length of the arc at a parameterized value 0-1
        /// </summary>
        public double ArcLengthAtT(double t)
        {
            // Each call runs the full quadrature over [0, t]. t is not clamped to [0,1] here.
            return GaussQuadratureLengthAtT(t);
        }
        
        /// <summary>
        /// Maps each abscissa x in [-1,1] onto [0,t] with currT = z·x + z, where z = t/2, so -1
        /// lands on 0 and +1 on t. It sums weight times speed at those points and scales by the
        /// half-width z. For t = 0, z is 0 and the length is 0.
        /// </summary>
        private double GaussQuadratureLengthAtT(double t)
        {
            var sum = 0d;
            var z = 0.5 * t;
            for (var i = 0; i < LegendreGaussAbscissas.Length; i++)
            {
                var currT = z * LegendreGaussAbscissas[i] + z;
                var derivative = FirstDerivativeAtT(currT);
                sum += LegendreGaussWeights[i] * derivative.Length;
            }

            return z * sum;
        }

        private Point FirstDerivativeAtT(double t)
        {
            var x = FirstDerivativeForWeights(t, _start.X, _startHandle.X, _endHandle.X, _end.X);
            var y = FirstDerivativeForWeights(t, _start.Y, _startHandle.Y, _endHandle.Y, _end.Y);
            return new Point(x, y);
        }

        /// <summary>
        /// Derivative of one coordinate of the cubic in Bernstein form: 3(1-t)²(w1-w0) +
        /// 6(1-t)t(w2-w1) + 3t²(w3-w2). At t = 0 it reduces to 3(w1-w0), so a handle lying on its
        /// endpoint gives zero speed there.
        /// </summary>
        private static double FirstDerivativeForWeights(double innerT, double w0, double w1, double w2, double w3)
        {
            var a = 3 * (w1 - w0);
            var b = 3 * (w2 - w1);
            var c = 3 * (w3 - w2);
            return (1 - innerT) * (1 - innerT) * a + 2 * (1 - innerT) * innerT * b + innerT * innerT * c;
        }

        /// <summary>
        /// Gets the point on the curve at the parameterized value t in the range [0,1]
        /// </summary>
        public Point AtT(double t)
        {
            return AtT(_start, _startHandle, _endHandle, _end, t);
        }
        
        /// <summary>
        /// Parameters at or past either end return that endpoint exactly, so no t outside [0,1]
        /// extrapolates the curve.
        /// </summary>
        private static Point AtT(Point start, Point startHandle, Point endHandle, Point end, double t)
        {
            if (t >= 1)
            {
                return end;
            }
            if (t <= 0)
            {
                return start;
            }
            
            // Power-basis coefficients of the cubic, evaluated below in Horner form. At t = 0.5
            // the result works out to (start + 3·startHandle + 3·endHandle + end) / 8.
            var s1 = -start + 3 * (startHandle - endHandle) + end;
            var s2 = 3 * start - 6 * startHandle + 3 * endHandle;
            var s3 = 3 * (startHandle - start);
            var s4 = start;
            
            return ((s1 * t + s2) * t + s3) * t + s4;
        }
        
        /// <summary>
        /// Gets the tangent vector at any point along the curve
        /// </summary>
        public Point TangentAtT(double t)
        {
            return TangentAtT(_start, _startHandle, _endHandle, _end, t);
        }

        /// <summary>
        /// Gets the tangent vector at any point along this bezier
        /// </summary>
        public static Point TangentAtT(Point start, Point startHandle, Point endHandle, Point end, double t)
        {            
            //Handle the trivial cases
            if (t <= 0.000001)
            {
                // A start handle on the start point makes the derivative there zero, which gives
                // no direction. The chord to the point at t = 0.000001 is used instead.
                if (start.IsWithinRadius(startHandle, 0.000001))
                {
                    return (AtT(start, startHandle, endHandle, end, 0.000001) - start).Unit();
                }

                // Otherwise the curve leaves the start along the start handle direction.
                return (startHandle - start).Unit();
            }
            
            if (t >= 0.999999)
            {
                // Mirror of the start case: a handle on the end point gives zero derivative, so
                // the chord from t = 0.999999 to the end is used.
                if (end.IsWithinRadius(endHandle, 0.000001))
                {
                    return (end - AtT(start, startHandle, endHandle, end, 0.999999)).Unit();
                }

                return (end - endHandle).Unit();
            }
            
            //Grab parameters for each of our nested Beziers
            Subdivide(start, startHandle, endHandle, end, t, out var _, out var p1, out var p2, out var _);
            
            // De Casteljau puts the split point on the segment between the first piece's end
            // handle and the second piece's start handle, and that segment is tangent to the curve
            // there.
            return (p2 - p1).Unit();
        }


        /// <summary>
        /// Returns parameters where x'y'' - y'x'' is zero. The control points are translated by
        /// minus the start and rotated by minus the chord angle, so the start sits at the origin
        /// and drops out of the terms. The condition then becomes a quadratic in t built from the
        /// cross products below.
        /// </summary>
        public IEnumerable<double> InflectionPoints()
        {
            var transform = new Transform2d();
            transform.Translate(-_start);
            transform.Rotate(-(_end - _start).Angle);

            var points = transform.Transform(ControlPoints).ToList(); //This might not be allocation free

            // Products of the aligned handle and end coordinates. The three quadratic coefficients
            // below are built only from these four values.
            var p1X = points[2].X * points[1].Y;
            var p2X = points[3].X * points[1].Y;
            var p1Y = points[1].X * points[2].Y;
            var p2Y = points[3].X * points[2].Y;

            // Roots are rounded to five decimals and sorted, then only those strictly inside (0,1)
            // are kept, so endpoints are dropped. The Where filter is lazy and runs when the
            // caller enumerates the result.
            var solutions = Utilities.Utilities.QuadraticFormula(18 * (-3 * p1X + 2 * p2X + 3 * p1Y - p2Y),
                18 * (3 * p1X - p2X - 3 * p1Y), 18 * (p1Y - p1X))
                .Select(t => Math.Round(t, 5))
                .ToList();
            solutions.Sort();
            return solutions.Where(t => t > 0 && t < 1);
        }

        /// <summary>
        /// Compute the curvature at a given <see cref="T:t"/>
        /// </summary>
        public double Curvature(double t)
        {
            var tSquared = t * t;
            var tMinusOne = 1 - t;
            var tMinusOneSquared = tMinusOne * tMinusOne;
            // q1..q3 are the control points of the derivative curve. q12 is B'(t), and q23 is
            // B''(t), built from q21 and q22, the derivative's own difference points.
            var q1 = 3 * (_startHandle - _start);
            var q2 = 3 * (_endHandle - _startHandle);
            var q3 = 3 * (_end - _endHandle);
            var q12 = tMinusOneSquared * q1 + 2 * (tMinusOne) * t * q2 + tSquared * q3;
            var q21 = 2 * (q2 - q1);
            var q22 = 2 * (q3 - q2);
            var q23 = (tMinusOne) * q21 + t * q22;

            // Curvature is |x'y'' - y'x''| / |B'|³. The absolute value drops the turning
            // direction, and a straight curve gives 0.
            var xyz = Math.Abs(q12.X * q23.Y - q12.Y * q23.X);
            var length = Math.Pow(q12.X * q12.X + q12.Y * q12.Y, 1.5);
            // Zero speed, as at an end whose handle sits on it, would divide by zero, so infinite
            // curvature is returned.
            if (Math.Abs(length) < double.Epsilon)
            {
                return double.PositiveInfinity;
            }

            return xyz / length;
        }

        /// <summary>
        /// Radius of curvature at a given <see cref="t"/>
        /// </summary>
        public double RadiusOfCurvature(double t)
        {
            // Under floating-point division, infinite curvature gives radius 0, and zero curvature
            // (straight) gives positive infinity.
            return 1 / Curvature(t);
        }

        /// <summary>
        /// Split this Bezier into n distinct parts where n = tValues.Length + 1
        /// </summary>
        public List<Bezier> Split(double[] tValues, out List<double> safeVals)
        {
            var newBeziers = new List<Bezier>();
            safeVals = new List<double>();
            
            // An empty array yields one clone and leaves safeVals empty.
            if (tValues.Length == 0)
            {
                newBeziers.Add(Clone()); //If we didn't have to split, just return us
                return newBeziers;
            }

            // Sorts the caller's array in place.
            Array.Sort(tValues); //Sort the t-values

            //Split beziers at each t-value in order

            //First need to make sure that our t-values are all unique and in the interval [0,1)
            var lastValue = 0d;
            // A value is kept only if it differs by at least 0.000001 from the last kept value.
            // lastValue starts at 0, so values at 0 are dropped, and the first value at or above
            // 0.999999 ends the scan. Example: [0.7, 0.3, 0.3, 1.0] sorts to [0.3, 0.3, 0.7, 1.0]
            // and keeps 0.3 and 0.7.
            foreach (var t in tValues)
            {
                if (Math.Abs(t - lastValue) < 0.000001)
                {
                    continue;
                }

                if (t >= 0.999999)
                {
                    break;
                }

                safeVals.Add(t);
                lastValue = t;
            }

            // If filtering removed every value, the curve is returned whole as a clone.
            if (safeVals.Count == 0)
            {
                newBeziers.Add(Clone()); //If we didn't have to split, just return us
                return newBeziers;
            }

            // Appending 1 makes SplitCore emit the last piece, running from the final cut to the
            // end, and the caller's safeVals includes this 1. The example becomes [0.3, 0.7, 1],
            // which gives three Beziers.
            safeVals.Add(1);
            
            newBeziers.AddRange(SplitCore(safeVals));

            return newBeziers;
        }

        /// <summary>
        /// Cuts at ascending global parameters. After each cut the remainder covers [divided, 1] of
        /// the original curve, so each global t is rescaled into the remainder's own 0..1 range
        /// before subdividing.
        /// </summary>
        private List<Bezier> SplitCore(IEnumerable<double> tvals)
        {
            var parts = new List<Bezier>();

            var remainder = Clone();
            var divided = 0d;
            
            foreach (var t in tvals)
            {
                var currentStart = remainder._start;
                // Example: after the cut at 0.3, the global 0.7 becomes (0.7 - 0.3) / (1 - 0.3) ≈
                // 0.571 on the remainder. For t = 1 this gives 1, and Subdivide returns the
                // remainder unchanged as the last piece.
                var t2 = (t - divided) / (1 - divided);
                var newEnd = Subdivide(remainder._start, remainder._startHandle, remainder._endHandle, remainder._end,
                    t2, out var c1, out var c2, out var c3, out var c4);
                
                // Interior joins get an angle change of 0. Only the piece ending at t >= 1 carries
                // this curve's NextElementAngleChange, and every piece keeps the tool index.
                parts.Add(new Bezier(currentStart, c1, c2, newEnd, ToolIndex, t >= 1 ? NextElementAngleChange : 0));
                // The remainder always ends at the original end point.
                remainder = new Bezier(newEnd, c3, c4, _end, ToolIndex, NextElementAngleChange);
                divided = t;
            }

            return parts;
        }
        
        /// <summary>
        /// Takes in the 4 points that make up a Bezier curve as well as a value <see cref="t"/> in the range [0,1]
        /// </summary>
        private static Point Subdivide(Point start, Point startHandle, Point endHandle, Point end, double t,
            out Point firstStartHandle, out Point firstEndHandle, out Point nextStartHandle, out Point nextEndHandle)
        {
            //Handle the trivial cases up front
            if (t <= 0.000001)
            {
                // Near t = 0 the first piece collapses onto the start point and the second piece
                // is the whole curve.
                firstStartHandle = start;
                firstEndHandle = start;
                nextEndHandle = endHandle;
                nextStartHandle = startHandle;
                return start;
            }

            if (t >= 0.999999)
            {
                // Near t = 1 the first piece is the whole curve and the second collapses onto the
                // end point.
                firstStartHandle = startHandle;
                firstEndHandle = endHandle;
                nextEndHandle = end;
                nextStartHandle = end;
                return end;
            }
            
            //34
            var g = startHandle.PointAtFraction(endHandle, t);
            // De Casteljau steps at fraction t: g sits between the two handles, and each later
            // point is taken between points of the previous level. The last interpolation gives
            // the curve point shared by both pieces.
            firstStartHandle = start.PointAtFraction(startHandle, t);

            //123
            firstEndHandle = firstStartHandle.PointAtFraction(g, t);

            //234
            nextEndHandle = endHandle.PointAtFraction(end, t); //234
            
            nextStartHandle = g.PointAtFraction(nextEndHandle, t); //34-234
            
            // Returns the split point. The handles go out through the parameters: the first two
            // belong to the piece before t and the last two to the piece after it.
            return firstEndHandle.PointAtFraction(nextStartHandle, t);
        }

        /// <summary>
        /// The cached arc length is copied too and stays correct, because the control points are
        /// identical.
        /// </summary>
        private Bezier Clone()
        {
            return new Bezier(_start, _startHandle, _endHandle, _end, ToolIndex, NextElementAngleChange)
            {
                _arcLength = _arcLength
            };
        }

        #region Overrides

        public override double GetLength(ConsumerType type)
        {
            throw new NotSupportedException();
        }

        public override double Radius => 0;

        public override ConsumerType[] SupportedTypes => throw new NotSupportedException();

        internal override ThetaChange ThetaChangeType => throw new NotSupportedException();

        public override Point GetTangentVector(ConsumerType type, double displacement)
        {
            throw new NotSupportedException();
        }

        public override bool CanTangentElementBeCombined(Element element)
        {
            throw new NotSupportedException();
        }

        protected override double GetMaximumExitVelocity(ToolProfile tool)
        {
            throw new NotSupportedException();
        }

        protected override double GetMaximumEntryVelocity(MotionSettings settings, MotionConsumer consumer, Dictionary<ConsumerType, double> endVelocities)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Statics

        /// <summary>
        /// Paired index by index with LegendreGaussAbscissas. GaussQuadratureLengthAtT reads both
        /// arrays with the same i, so they must keep the same length and order.
        /// </summary>
        private static readonly double[] LegendreGaussWeights = new[]
        {
            0.0486909570091397,
            0.0486909570091397, 0.0485754674415034, 0.0485754674415034, 0.048344762234803,
            0.048344762234803, 0.0479993885964583, 0.0479993885964583, 0.0475401657148303,
            0.0475401657148303, 0.04696818281621, 0.04696818281621, 0.0462847965813144,
            0.0462847965813144, 0.0454916279274181, 0.0454916279274181, 0.0445905581637566,
            0.0445905581637566,
            0.0435837245293235, 0.0435837245293235, 0.0424735151236536, 0.0424735151236536,
            0.0412625632426235, 0.0412625632426235, 0.0399537411327203, 0.0399537411327203, 0.0385501531786156,
            0.0385501531786156, 0.03705512854024, 0.03705512854024, 0.0354722132568824,
            0.0354722132568824,
            0.0338051618371416, 0.0338051618371416, 0.0320579283548516, 0.0320579283548516, 0.0302346570724025,
            0.0302346570724025, 0.0283396726142595, 0.0283396726142595, 0.0263774697150547,
            0.0263774697150547,
            0.0243527025687109, 0.0243527025687109, 0.0222701738083833, 0.0222701738083833, 0.0201348231535302,
            0.0201348231535302, 0.0179517157756973, 0.0179517157756973, 0.0157260304760247,
            0.0157260304760247,
            0.0134630478967186, 0.0134630478967186, 0.0111681394601311, 0.0111681394601311, 0.0088467598263639,
            0.0088467598263639, 0.0065044579689784, 0.0065044579689784, 0.0041470332605625,
            0.0041470332605625,
            0.0017832807216964, 0.0017832807216964,
        };

        /// <summary>
        /// Abscissas on [-1,1] stored as ± pairs, which GaussQuadratureLengthAtT maps onto [0,t].
        /// </summary>
        private static readonly double[] LegendreGaussAbscissas = new[]
        {
            -0.0243502926634244,
            0.0243502926634244, -0.072993121787799, 0.072993121787799, -0.1214628192961206,
            0.1214628192961206, -0.1696444204239928, 0.1696444204239928,
            -0.2174236437400071, 0.2174236437400071, -0.2646871622087674, 0.2646871622087674, -0.311322871990211,
            0.311322871990211, -0.3572201583376681, 0.3572201583376681,
            -0.4022701579639916, 0.4022701579639916, -0.4463660172534641, 0.4463660172534641, -0.489403145707053,
            0.489403145707053, -0.5312794640198946, 0.5312794640198946,
            -0.571895646202634, 0.571895646202634, -0.6111553551723933, 0.6111553551723933, -0.6489654712546573,
            0.6489654712546573, -0.6852363130542333, 0.6852363130542333,
            -0.7198818501716109, 0.7198818501716109, -0.7528199072605319, 0.7528199072605319, -0.7839723589433414,
            0.7839723589433414, -0.8132653151227975, 0.8132653151227975,
            -0.8406292962525803, 0.8406292962525803, -0.8659993981540928, 0.8659993981540928, -0.8893154459951141,
            0.8893154459951141, -0.9105221370785028, 0.9105221370785028,
            -0.9295691721319396, 0.9295691721319396, -0.9464113748584028, 0.9464113748584028, -0.9610087996520538,
            0.9610087996520538, -0.973326827789911, 0.973326827789911,
            -0.983336253884626, 0.983336253884626, -0.9910133714767443, 0.9910133714767443, -0.9963401167719553,
            0.9963401167719553, -0.9993050417357722, 0.9993050417357722,
        };
        
        #endregion
    }
    
    #region BezierPoint

    /// <summary>
    /// Immutable pairing of a point with the parameter value T it belongs to.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    internal sealed class BezierPoint
    {
        public BezierPoint(Point point, double t)
        {
            this.Point = point;
            this.T = t;
        }

        public Point Point { get; }

        public double T { get; }
    }

    #endregion
}
