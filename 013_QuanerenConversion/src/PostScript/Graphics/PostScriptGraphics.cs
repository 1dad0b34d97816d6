/*
 * Base class for a PostScript drawing target that turns user-space path operators into
 * device-space calls. Absolute, relative, rectangle and arc operators map their points through
 * CurrentMatrix and pass the results to abstract D and Nd methods that a subclass implements.
 * CurrentMatrix is built lazily from the subclass's DefaultMatrix. Relative operators add
 * transformed offsets to CurrentPoint, which holds a device-space position. Paint, clip and most
 * setters have empty virtual bodies here, while the color space name and component array are
 * stored in this class.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Conversion.PostScript.Graphics
{
    public abstract class PostScriptGraphics
    {
        private List<Point2d> _boundingPoints;
        private PostScriptMatrix _matrix;
        private Point2d _currentPoint = Point2d.Zero;
		public Point2d CurrentPoint { get => _currentPoint; set => _currentPoint = value; }

        /// <summary>
        /// The getter returns the stored list itself, while the setter copies the given sequence
        /// into a new list, so later changes to the caller's collection are not seen.
        /// </summary>
        public IEnumerable<Point2d> BoundingPoints { get => _boundingPoints;
            set => _boundingPoints = new List<Point2d>(value); }

        /// <summary>
        /// Each bounding point is mapped through the current matrix on every read. BoundingPoints
        /// must have been set first, because Select on the initial null list throws.
        /// </summary>
        public RectangularBounds PatternBounds { get => new RectangularBounds(BoundingPoints.Select(p => { return Transform(p); })); }

		/// <summary>
		/// The bounds are computed once before the loop. The points are tested as given, without
		/// transforming them, so callers pass device-space points. An empty sequence returns true.
		/// </summary>
		public bool PointsAreValid(IEnumerable<Point2d> points)
		{
            var bounds = PatternBounds;
            foreach (var point in points)
            {
                if (!bounds.Contains(point))
                {
                    return false;
                }
            }
			return true;
		}

        public bool PointIsValid(Point2d point, RectangularBounds bounds)
		{
            return bounds.Contains(point);
		}

        public abstract void Reset();
		public PostScriptMatrix CurrentMatrix
        {
            get
            {
                // The first read after construction, or after null was assigned, creates a matrix
                // and copies DefaultMatrix into it.
                if (_matrix == null)
                {
                    _matrix = new PostScriptMatrix();
                    _matrix.Set(DefaultMatrix);
                }
                return _matrix;
            }
            set => _matrix = value;
        }
        public abstract PostScriptGraphicsState CurrentState { get; set; }

        public abstract PostScriptMatrix DefaultMatrix { get; }

        public virtual Point2d Transform(Point2d pt)
        {
            return CurrentMatrix.Transform.Transform(pt);
        }

        public virtual Point2d[] Transform(Point2d[] pts)
        {
            return CurrentMatrix.Transform.Transform(pts);
        }

        public abstract void MoveToD(Point2d pt);
        public abstract void LineToD(Point2d pt);
        public abstract void CurveToD(Point2d pt1, Point2d pt2, Point2d pt3);
        public abstract void ArcD(Point2d pt, double r, double ts, double te);
        public abstract void EllipseArcD(Point2d pt, Point2d pts, Point2d pte);
        public abstract void ArcNd(Point2d pt, double r, double ts, double te);
        public abstract void EllipseArcNd(Point2d pt, Point2d pts, Point2d pte);

        private void DoArc(Point2d pt, double r, double ts, double te, bool bNeg)
        {
            // The sweep asked for in user space: arc runs counterclockwise from ts to te, arcn
            // clockwise, and a difference of 360 degrees or more is a whole circle. A mirroring
            // matrix reverses the direction in device space.
            double sweep = bNeg ? ts - te : te - ts;
            // A difference of 400 degrees becomes 360, which is 2π. Values below 360 go through
            // ConstrainAngle first, and the result is converted to radians.
            sweep = ((sweep >= 360 ? 360 : sweep.ConstrainAngle(false)) * Math.PI) / 180f;
            // A negative determinant means the matrix mirrors. For example, a scale of (1, -1) has
            // determinant -1, so arc is drawn clockwise in device space and arcn counterclockwise.
            bNeg ^= CurrentMatrix.Transform.Determinate() < 0;
            ts = (ts * Math.PI) / 180f;
            te = (te * Math.PI) / 180f;
            // The centre and the points at the start and end angles are mapped to device space.
            // Their distances from the mapped centre show whether the circle stayed a circle.
            Point2d b0 = Transform(pt);
            Point2d b1 = Transform(pt + new Point2d(Math.Cos(ts), Math.Sin(ts), r));
            Point2d b2 = Transform(pt + new Point2d(Math.Cos(te), Math.Sin(te), r));
            double r1 = b0.DistanceTo(b1);
            double r2 = b0.DistanceTo(b2);
            // Non-uniform scaling makes the two distances differ. If x is scaled by 2 and y by 1,
            // the 0 degree point ends up twice as far from the centre as the 90 degree point, so
            // the elliptical methods are used. These receive only the centre and the two
            // endpoints, not the sweep.
            if (Math.Abs(r1 - r2) > 0.0001)
            {
                if (bNeg)
                    EllipseArcNd(b0, b1, b2);
                else
                    EllipseArcD(b0, b1, b2);
            }
            else
            {
                Point2d v1 = b1 - b0;
                // The start angle is recomputed in device space, in radians, because rotation or
                // mirroring in the matrix moves it.
                ts = Math.Atan2(v1.Y, v1.X);
                // The end angle is the device start angle plus the sweep, or minus it for a
                // clockwise arc, in radians.
                if (bNeg)
                    ArcNd(b0, r1, ts, ts - sweep);
                else
                    ArcD(b0, r1, ts, ts + sweep);
            }
        }

        public virtual void Arc(Point2d pt, double r, double ts, double te)
        {
            DoArc(pt, r, ts, te, false);
        }

        public virtual void ArcN(Point2d pt, double r, double ts, double te)
        {
            DoArc(pt, r, ts, te, true);
        }

        public virtual void ArcT(double r, Point2d pt1, Point2d pt2)
        {
        }

        public virtual void MoveTo(Point2d pt)
        {
            MoveToD(Transform(pt));
        }

        public virtual void LineTo(Point2d pt)
        {
            LineToD(Transform(pt));
        }

        public virtual void CurveTo(Point2d pt1, Point2d pt2, Point2d pt3)
        {
            CurveToD(Transform(pt1), Transform(pt2), Transform(pt3));
        }

        /// <summary>
        /// Only the offset is transformed (without the matrix's translation); it is then added to
        /// the current point, which is already in device space.
        /// </summary>
        public virtual void RMoveTo(Point2d pt)
        {
            MoveToD(TransformOffset(pt) + CurrentPoint);
        }

        public virtual void RLineTo(Point2d pt)
        {
            LineToD(TransformOffset(pt) + CurrentPoint);
        }

        public virtual void RCurveTo(Point2d pt1, Point2d pt2, Point2d pt3)
        {
            CurveToD(TransformOffset(pt1) + CurrentPoint, TransformOffset(pt2) + CurrentPoint, TransformOffset(pt3) + CurrentPoint);
        }

        /// <summary>
        /// Subtracting the transformed origin removes the matrix's translation. With a translation
        /// of (100, 50) and a scale of 2, the offset (3, 0) maps to (106, 50) minus (100, 50),
        /// which is (6, 0).
        /// </summary>
        private Point2d TransformOffset(Point2d offset)
        {
            return Transform(offset) - Transform(Point2d.Zero);
        }

        /// <summary>
        /// Relative steps start from CurrentPoint, which this class changes only through its
        /// setter. The rectangle's sides chain correctly only if the MoveToD and LineToD overrides
        /// update CurrentPoint.
        /// </summary>
        public virtual void Rect(Point2d pt, double w, double h)
        {
            NewPath();
            MoveTo(pt);
            RLineTo(new Point2d(w, 0));
            RLineTo(new Point2d(0, h));
            RLineTo(new Point2d(-w, 0));
            ClosePath();
        }

        public virtual void FillRect(Point2d pt, double w, double h)
        {
            // The state is read before building the path and assigned back after painting.
            PostScriptGraphicsState oldState = CurrentState;
            Rect(pt, w, h);
            Fill();
            CurrentState = oldState;
        }

        public virtual void StrokeRect(Point2d pt, double w, double h)
        {
            PostScriptGraphicsState oldState = CurrentState;
            Rect(pt, w, h);
            Stroke();
            CurrentState = oldState;
        }

        public virtual void FillRect(Point2d pt, double w, double h, PostScriptMatrix m)
        {
            PostScriptGraphicsState oldState = CurrentState;
            Rect(pt, w, h);
            // The path points were already transformed before m is combined into the current
            // matrix. Because of this, m affects only what Fill reads from the matrix afterwards.
            CurrentMatrix.Transform.PushMatrix(m.Transform.Data);
            CurrentMatrix.Transform.PostMultiply();
            Fill();
            CurrentState = oldState;
        }

        public virtual void StrokeRect(Point2d pt, double w, double h, PostScriptMatrix m)
        {
            PostScriptGraphicsState oldState = CurrentState;
            Rect(pt, w, h);
            CurrentMatrix.Transform.PushMatrix(m.Transform.Data);
            CurrentMatrix.Transform.PostMultiply();
            Stroke();
            CurrentState = oldState;
        }

        public virtual void NewPath()
        {
        }

        public virtual void ClosePath()
        {
        }

        public virtual void ReversePath()
        {
        }

        public virtual void Stroke()
        {
        }

        public virtual void Fill()
        {
        }

        public virtual void ShowPage()
        {
        }

        public virtual void Clip()
        {
        }

        public virtual void ClipPath()
        {
        }

        public virtual void SetRGBColor(double r, double g, double b)
        {
        }

        public virtual void SetCMYKColor(double c, double m, double y, double k)
        {
        }

        public virtual void SetGray(double v)
        {
        }

        public virtual void SetColorSpace(string strName, int n)
        {
            // A component count of zero or less is rejected before anything changes.
            if (n <= 0)
                throw new PostScriptParseException("Invalid Color Space");
            // For example, ("DeviceCMYK", 4) gives four components, each set to 0.
            _color = new double[n];
            for (var i = 0; i < n; i++)
                _color[i] = 0;
            _strColorSpaceName = strName;
        }

        private string _strColorSpaceName = "DeviceGray";

        public string ColorSpaceName => _strColorSpaceName;

        private double[] _color = new double[3];

        public virtual double[] CurrentColor { get => _color; set => _color = value; }

        public virtual void SetLineWidth(double d)
        {
        }

        public virtual void SetMiterLimit(double d)
        {
        }

        public virtual void SetFlat(double d)
        {
        }
    }
}
