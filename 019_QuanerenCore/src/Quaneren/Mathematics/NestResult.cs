/*
 * Carries the outcome of a nesting attempt: the movement that proved possible, plus any other slip
 * directions that were suggested. The two shared results, Overlapped and Zero, are compared by
 * reference, so IsOverlapped holds only for that one instance.
 */
using System.Linq;
using System.Collections.Generic;

namespace Quaneren.Mathematics
{
    public sealed class NestResult
    {
        #region statstics
        static NestResult _overlapped = new NestResult();
        static NestResult _zero = new NestResult();

        public static NestResult Overlapped { get { return _overlapped; } }
        public static NestResult Zero { get { return _zero; } }

        #endregion

        private NestResult() { }
        public NestResult(Point2d possible)
        {
            _possible = possible;
        }
        public NestResult(Point2d possible, IEnumerable<Point2d> slips)
        {
            _possible = possible;
            // Zero-length slips are dropped and duplicates removed, so IsSlipZero means no usable
            // other direction remains.
            _slips = slips.Where(s => !IsVectorZero(s)).Distinct().ToArray();
        }

        Point2d _possible;
        Point2d[] _slips = new Point2d[0];

        /// <summary>
        /// The closest distance to input vector v found
        /// </summary>
        public Point2d Possible { get { return _possible; } }
        /// <summary>
        /// The alternative vector results suggested,
        /// none of them have been found yet (so only limited values)
        /// </summary>
        public IEnumerable<Point2d> Slips { get { return _slips; } }

        public bool IsOverlapped { get { return this == Overlapped; } }
        public bool IsZero { get { return this == Zero || IsVectorZero(Possible); } }
        public bool IsSlipZero { get { return _slips.Length == 0; } }

        private static bool IsVectorZero(Point2d v)
        {
            // A squared length below 1e-12 means a length below 1e-6, which counts as no movement.
            return v.AbsSquared() < 1e-12;
        }
    }
}
