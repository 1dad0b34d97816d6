using System;
using System.Linq;
using Quaneren.Core.Geometry;

namespace Plugin.Revolver.Geometry
{
	/// <summary>
	/// Parametric cubic spline through the profile points, with x and y each a function of the
	/// accumulated chord length t.
	/// </summary>
	internal class RevolverSpline
    {
        /// <summary>
        /// The spline is defined in terms of points, x(t), y(t)
        /// </summary>
        /// <param name="poly">the contour points</param>
        /// <param name="closed">true if the contour is a closed loop</param>
        public RevolverSpline(Poly2d poly, bool closed)
        {
            _values = poly;
            // Reads element 0 before the emptiness check, so an empty poly fails here before that
            // check is reached.
            var prevPoint = _values[0];
            var lastIndex = _values.Count - 1;

            // get the t parameter at each point
            if (_values.Count <= 0)
                return;

            _tValues = new double[_values.Count];
            _tValues[0] = 0;
            for (var index = 1; index < _values.Count; index++)
            {
                // t is the cumulative chord length; for points (0,0), (3,4), (3,10), t is 0, 5,
                // 11.
                _tValues[index] = _tValues[index - 1] + prevPoint.DistanceTo(_values[index]);
                prevPoint = _values[index];
            }

            _xpp = new double[_values.Count];
            _ypp = new double[_values.Count];
            // First pass uses natural end conditions; the closed pass below needs these second
            // derivatives to estimate the end slope.
            GenerateCoefficients(isX: true, closed: false, fpp: _xpp, fp: 0);
            GenerateCoefficients(isX: false, closed: false, fpp: _ypp, fp: 0);

            // A repeated first or last point gives a zero interval, which would divide by zero in
            // the slope estimate, so the natural coefficients are kept.
            if ((_tValues[1] - _tValues[0] == 0) ||
                (_tValues[lastIndex] - _tValues[lastIndex - 1] == 0))
                return;

            // compute the first derivative
            if (closed)
            {
                lastIndex = _values.Count - 1; // index to the last element of the vector
                var firstDeltaP = _values[1] - _values[0];
                var lastDeltaP = _values[lastIndex] - _values[lastIndex - 1];
                var firstDerivX = (firstDeltaP.X / (_tValues[1] - _tValues[0])) - (((_tValues[1] - _tValues[0]) * _xpp[0]) / 2);
                var lastDerivX = (lastDeltaP.X / (_tValues[lastIndex] - _tValues[lastIndex - 1])) + (((_tValues[lastIndex] - _tValues[lastIndex - 1]) * _xpp[lastIndex]) / 2);

                // The end slopes from both ends are averaged into one derivative, so a closed loop
                // meets itself smoothly.
                GenerateCoefficients(isX: true, closed: true, fpp: _xpp, fp: (firstDerivX + lastDerivX) / 2);

                var firstDerivY = (firstDeltaP.Y / (_tValues[1] - _tValues[0])) - (((_tValues[1] - _tValues[0]) * _ypp[0]) / 2);
                var lastDerivY = (lastDeltaP.Y / (_tValues[lastIndex] - _tValues[lastIndex - 1])) + (((_tValues[lastIndex] - _tValues[lastIndex - 1]) * _ypp[lastIndex]) / 2);

                GenerateCoefficients(isX: false, closed: true, fpp: _ypp, fp: (firstDerivY + lastDerivY) / 2);
            }
        }

        /// <summary>
        /// Form the tridiagonal LHS matrix for the second-derivative
        /// spline coefficients. The lhs and rhs matrices are solved by using the
        /// TDMA (Tri-Diagonal Matrix Algorithm), also known as the <i>Thomas Algorithm</i>.
        /// </summary>
        /// <param name="isX">if true, the generated coefficients are for the x axis</param>
        /// <param name="closed">true if the shape of the profile is a closed loop</param>
        /// <param name="fpp">vector of second-derivative coefficients</param>
        /// <param name="fp">estimated derivative at the first and last points. Meaningful only if closed is true.</param>
        private void GenerateCoefficients(bool isX, bool closed, double[] fpp, double fp)
        {
            var d = new double[_values.Count];

            // the TDMA solution is divided into a forward sweep, and a reverse sweep.
            // The first step is to set up the values for the first point
            if (closed)
            {
                // Seeds the sweep for a clamped start where the first derivative equals fp.
                fpp[0] = -0.5;
                double firstDeltaP;
                if (isX)
                    firstDeltaP = _values[1].X - _values[0].X;
                else
                    firstDeltaP = _values[1].Y - _values[0].Y;
                d[0] = ((3 / (_tValues[1] - _tValues[0])) * ((firstDeltaP / (_tValues[1] - _tValues[0])) - fp));
            }
            else
            {
                // Natural spline: zero second derivative at the start.
                fpp[0] = d[0] = 0; // assume zero second derivative at the end points.
            }

            var secondLastIndex = _values.Count - 2;
            var lastIndex = _values.Count - 1;
            double deltaP;
            if (isX)
                deltaP = _values[1].X - _values[0].X;
            else
                deltaP = _values[1].Y - _values[0].Y;

            // From this point on, do a forward sweep to the last point
            for (var index = 1; index <= secondLastIndex; index++)
            {
                var h1 = _tValues[index] - _tValues[index - 1];
                var h2 = _tValues[index + 1] - _tValues[index - 1];
                var h3 = _tValues[index + 1] - _tValues[index];
                var c = h1 / h2;
                var b = (c * fpp[index - 1]) + 2.0;
                fpp[index] = (c - 1.0) / b;
                var prevDeltaP = deltaP;
                if (isX)
                    deltaP = _values[index + 1].X - _values[index].X;
                else
                    deltaP = _values[index + 1].Y - _values[index].Y;
                // Coincident points give a zero interval; the difference term is zeroed so no
                // division by zero occurs.
                if ((h3 == 0.0) || (h1 == 0.0))
                    d[index] = 0;
                else
                    d[index] = ((deltaP / h3) - (prevDeltaP / h1));
                d[index] = ((6.0 * d[index] / h2) - (c * d[index - 1])) / b;
            }

            // finally start the reverse sweep. 
            if (closed)
            {
                // Clamped end condition: the last segment slope is matched to the same fp as the
                // start.
                var b = ((3/(_tValues[lastIndex] - _tValues[secondLastIndex])) * (fp - (deltaP / (_tValues[lastIndex] - _tValues[secondLastIndex]))));
                fpp[lastIndex] = (b - (0.5 * d[secondLastIndex])) / ((0.5 * fpp[secondLastIndex]) + 1.0);
            }
            else
            {
                fpp[lastIndex] = 0;
            }

            // The back substitution turns the forward sweep factors stored in fpp into the final
            // second derivatives.
            for (var index = secondLastIndex; index >= 0; index--)
            {
                fpp[index] = fpp[index] * fpp[index + 1] + d[index];
            }
        }

        /// <summary>
        /// Returns dy/dx at point k plus an offset dt along its interval; the last point uses the
        /// end of the preceding interval.
        /// </summary>
        public double Derivative(int k, double dt)
        {
            int i, j;
            if (k < _values.Count - 1)
            {
                i = k;
                j = k + 1;
            }
            else
            {
                // end point
                i = k - 1;
                j = k;
            }

            var h = _tValues[j] - _tValues[i];
            // A zero length interval returns slope 0 instead of dividing by zero.
            if (Math.Abs(h) < Double.Epsilon )
                return 0;

            double dt1, dt2;
            if (k < _values.Count - 1)
            {
                dt2 = dt / h;
                dt1 = 1 - dt2;
            }
            else
            {
                dt2 = 1;
                dt1 = 0;
            }

            var c1 = dt1 * dt1 * h / 2;
            var c2 = dt2 * dt2 * h / 2;
            var pkpy = (_values[j].Y - _values[i].Y) / h - c1*_ypp[i] + c2 * _ypp[j];
            var pkpx = (_values[j].X - _values[i].X) / h - c1 * _xpp[i] + c2 * _xpp[j];
            // A vertical tangent, where dx/dt is 0, yields infinity or NaN.
            return pkpy / pkpx;
        }

        //=============================================================================
        // private data

        private readonly Poly2d _values;           // control points 
        private readonly double[] _tValues;        // the 't' parameter 
        private readonly double[] _xpp;            // second derivative coefficients for d^2x/dt^2
        private readonly double[] _ypp;            // second derivative coefficients for d^2y/dt^2
    }
}
