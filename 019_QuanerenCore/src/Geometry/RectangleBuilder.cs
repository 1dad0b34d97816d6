using Quaneren.Core.Entities;
using System.Collections.Generic;
using System.Diagnostics;

namespace Quaneren.Core.Geometry
{
    /// <summary>
    /// Uses the builder pattern to create a rectangle from points.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public sealed class RectangleBuilder : IRectangularBoundsProvider
    {
        /// <summary>
        /// Synthesized minimum points of the rectangle.
        /// </summary>
        private Point2d _ptMin;

        /// <summary>
        /// Synthesized maximum points of the rectangle.
        /// </summary>
        private Point2d _ptMax;

        /// <summary>
        /// True if the first point has been added to the builder.
        /// </summary>
        private bool _bFirstPoint;

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleBuilder"/> class.
        /// </summary>
        public RectangleBuilder()
        {
            // Until a point is added, the bounds are the zero rectangle at the origin.
            _ptMin = new Point2d(0, 0);
            _ptMax = new Point2d(0, 0);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleBuilder"/> class with an initial point.
        /// </summary>
        /// <param name="pt">An initial point to set the rectangle bounds.</param>
        public RectangleBuilder(Point2d pt)
        {
            // The other constructors skip the zero initialization; the first Include overwrites
            // both points anyway, and with no points they keep the default values.
            Include(pt);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleBuilder"/> class with an initial points.
        /// </summary>
        /// <param name="args">An initial point to set the rectangle bounds.</param>
        public RectangleBuilder(params Point2d[] args)
        {
            Include(args);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleBuilder"/> class with an initial points.
        /// </summary>
        /// <param name="pts">An initial point to set the rectangle bounds.</param>
        public RectangleBuilder(IEnumerable<Point2d> pts)
        {
            Include(pts);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleBuilder"/> class with an initial points.
        /// </summary>
        /// <param name="mm">An initial point to set the rectangle bounds.</param>
        public RectangleBuilder(IRectangularBoundsProvider mm)
        {
            // The bounds object is enumerated as points, so its corners widen this rectangle.
            Include((IEnumerable<Point2d>)mm.GetBounds());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleBuilder"/> class with an initial points.
        /// </summary>
        /// <param name="pts">An initial point to set the rectangle bounds.</param>
        public RectangleBuilder(IEnumerable<Pattern> pts)
        {
            Include(pts);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleBuilder"/> class with an initial points.
        /// </summary>
        /// <param name="pts">An initial point to set the rectangle bounds.</param>
        public RectangleBuilder(IEnumerable<Nesting.Pattern.Copy> pts)
        {
            Include(pts);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleBuilder"/> class with an initial points.
        /// </summary>
        /// <param name="pts">An initial point to set the rectangle bounds.</param>
        public RectangleBuilder(IEnumerable<Entity> pts)
        {
            Include(pts);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleBuilder"/> class with an initial points.
        /// </summary>
        /// <param name="pts">An initial point to set the rectangle bounds.</param>
        public RectangleBuilder(IEnumerable<IRectangularBoundsProvider> pts)
        {
            Include(pts);
        }

        /// <summary>
        /// Includes a point in the definition of the bounding rectangle.
        /// </summary>
        /// <param name="pt">The point to be tested.</param>
        public void Include(Point2d pt)
        {
            // The first point sets both corners so that the zero default is never part of the
            // bounds. Otherwise every rectangle would stretch to include the origin.
            if (!_bFirstPoint)
            {
                _ptMin = pt;
                _ptMax = pt;
                _bFirstPoint = true;
                return;
            }

            // Minimize and Maximize are applied to each point in turn, so the order of inclusion
            // does not change the result.
            _ptMin = _ptMin.Minimize(pt);
            _ptMax = _ptMax.Maximize(pt);
        }

        /// <summary>
        /// Includes a set of points in the definition of the bounding rectangle.
        /// </summary>
        /// <param name="args">The points to be tested.</param>
        public void Include(params Point2d[] args)
        {
            foreach (Point2d pt in args)
            {
                Include(pt);
            }
        }

        /// <summary>
        /// Includes a set of points in the definition of the bounding rectangle.
        /// </summary>
        /// <param name="pts">The points to be tested.</param>
        public void Include(IEnumerable<Point2d> pts)
        {
            foreach (Point2d pt in pts)
            {
                Include(pt);
            }
        }

        /// <summary>
        /// Includes a set of points in the definition of the bounding rectangle.
        /// </summary>
        /// <param name="mm">The min/max bounding box to be tested.</param>
        public void Include(IRectangularBoundsProvider mm)
        {
            Include((IEnumerable<Point2d>)mm.GetBounds());
        }

        /// <summary>
        /// Includes a set of points in the definition of the bounding rectangle.
        /// </summary>
        /// <param name="pts">The min/max bounding box to be tested.</param>
        public void Include(IEnumerable<Pattern> pts)
        {
            foreach (Pattern p in pts)
            {
                // The cast selects the IRectangularBoundsProvider overload rather than the
                // enumerable one.
                Include((IRectangularBoundsProvider)p);
            }
        }

        /// <summary>
        /// Includes a set of points in the definition of the bounding rectangle.
        /// </summary>
        /// <param name="pts">The min/max bounding box to be tested.</param>
        public void Include(IEnumerable<Nesting.Pattern.Copy> pts)
        {
            foreach (Nesting.Pattern.Copy p in pts)
            {
                Include((IRectangularBoundsProvider)p);
            }
        }

        /// <summary>
        /// Includes a set of points in the definition of the bounding rectangle.
        /// </summary>
        /// <param name="pts">The min/max bounding box to be tested.</param>
        public void Include(IEnumerable<Entity> pts)
        {
            foreach (Entity p in pts)
            {
                Include((IRectangularBoundsProvider)p);
            }
        }

        /// <summary>
        /// Includes a set of points in the definition of the bounding rectangle.
        /// </summary>
        /// <param name="pts">The min/max bounding box to be tested.</param>
        public void Include(IEnumerable<IRectangularBoundsProvider> pts)
        {
            foreach (IRectangularBoundsProvider p in pts)
            {
                Include(p);
            }
        }

        /// <summary>
        /// Converts the rect to a debuggable string.
        /// </summary>
        /// <returns>The string value of this class instance.</returns>
        public override string ToString()
        {
            return _bFirstPoint ? string.Format("{0} {1}", _ptMin, _ptMax) : "Waiting for first point.";
        }

        #region Implementation of IRectangularBoundsProvider

        /// <summary>
        /// Returns a rectangular bounds instance containing the min/max 
        /// points added to this builder instance.
        /// </summary>
        /// <returns>A rectangle containing minimum and maximum points, or a zero sized rectangle if no points have been added to the builder.</returns>
        public RectangularBounds GetBounds()
        {
            // With no points included, this is the zero rectangle at the origin, which cannot be
            // told apart from a real single point at (0,0).
            return new RectangularBounds(_ptMin, _ptMax);
        }

        #endregion Implementation of IRectangularBoundsProvider
    }
}
