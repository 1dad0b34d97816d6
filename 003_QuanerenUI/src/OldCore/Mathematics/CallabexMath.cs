using System;
using System.Collections.Generic;

namespace Quaneren.Mathematics
{
    /// <summary>Closed-form roots and curvature for the old curves.</summary>
    public static class CallabexMath
    {
        /// <summary>Real roots of c0 + c1 t + c2 t^2 (coefficients lowest power first).</summary>
        public static double[] QuadradicFormula(double c0, double c1, double c2)
        {
            if (Math.Abs(c2) < Vals.PerfectMatch)
            {
                if (Math.Abs(c1) < Vals.PerfectMatch)
                    return new double[0];
                return new double[] { -c0 / c1 };
            }
            double disc = c1 * c1 - 4 * c2 * c0;
            if (disc < 0)
                return new double[0];
            if (disc == 0)
                return new double[] { -c1 / (2 * c2) };
            double root = Math.Sqrt(disc);
            return new double[] { (-c1 + root) / (2 * c2), (-c1 - root) / (2 * c2) };
        }

        /// <summary>Real roots of a t^3 + b t^2 + c t + d (coefficients highest power first).</summary>
        public static double[] CubicFormula(double a, double b, double c, double d)
        {
            if (Math.Abs(a) < Vals.PerfectMatch)
                return QuadradicFormula(d, c, b);

            // Depressed cubic x^3 + p x + q with t = x - b / 3a.
            double bn = b / a, cn = c / a, dn = d / a;
            double p = cn - bn * bn / 3;
            double q = 2 * bn * bn * bn / 27 - bn * cn / 3 + dn;
            double shift = -bn / 3;
            double disc = q * q / 4 + p * p * p / 27;

            List<double> roots = new List<double>();
            if (disc > Vals.PerfectMatch)
            {
                double s = Math.Sqrt(disc);
                roots.Add(Cbrt(-q / 2 + s) + Cbrt(-q / 2 - s) + shift);
            }
            else if (disc < -Vals.PerfectMatch)
            {
                double r = Math.Sqrt(-p / 3);
                double phi = Math.Acos(Math.Max(-1, Math.Min(1, -q / (2 * r * r * r))));
                for (int k = 0; k < 3; k++)
                    roots.Add(2 * r * Math.Cos((phi + 2 * Math.PI * k) / 3) + shift);
            }
            else
            {
                double u = Cbrt(-q / 2);
                roots.Add(2 * u + shift);
                roots.Add(-u + shift);
            }
            return roots.ToArray();
        }

        /// <summary>
        /// Curvature at t of the cubic c[0] t^3 + c[1] t^2 + c[2] t + c[3]: the cross product of the
        /// first and second derivatives over the cube of the speed.
        /// </summary>
        public static RoCValue CubicCurvaturePair(double t, Point2d[] c)
        {
            Point2d d1 = 3 * t * t * c[0] + 2 * t * c[1] + c[2];
            Point2d d2 = 6 * t * c[0] + 2 * c[1];
            double speed = d1.Abs();
            return new RoCValue(d1.Cross(d2), speed * speed * speed);
        }

        private static double Cbrt(double x)
        {
            return x < 0 ? -Math.Pow(-x, 1.0 / 3) : Math.Pow(x, 1.0 / 3);
        }
    }
}
