/*
 * Serves as the base for mouse-driven editing tools. The host passes raw pixel events to the Core
 * methods, which move the current point into the last point, convert the pixel position to model
 * coordinates through the host transform, optionally snap it, and then call the tool's own
 * handler. Subclasses override MouseDown, MouseMove and MouseUp and read DownPoint, CurrentPoint,
 * LastPoint and MoveVector, which hold meaningful values only after a Core method has run.
 * Snapping uses a pixel radius converted to model units and the snap points a subclass supplies.
 */
using System.Drawing;
using System.Windows.Forms;
using Quaneren.Mathematics;
using System.Collections.Generic;

namespace Quaneren.UI
{
    public abstract class Tool
    {
        /// <summary>
        /// Each pair holds a pixel position and its model-space counterpart. After snapping, the
        /// model point can differ from a plain transform of the pixel point.
        /// </summary>
        Point   _mptDown;   Point2d _ptDown;
        Point   _mptCur;    Point2d _ptCur;
        Point   _mptLast;   Point2d _ptLast;
        int     _pixelSnapDistance = 20;
        IToolHost _host;

        protected Tool(IToolHost view)
        {
            _host = view;
        }

        #region Points
        public Point DownMousePoint { get { return _mptDown; } }
        public Point2d DownPoint { get { return _ptDown; } }
        public Point CurrentMousePoint { get { return _mptCur; } }
        public Point2d CurrentPoint { get { return _ptCur; } }
        protected virtual Point2d ActivePoint { get { return LastPoint;  } }

        /// <summary>
        /// This replaces only the model current point; the pixel position stays as reported by the
        /// mouse.
        /// </summary>
        public void SetSnapPoint(Point2d pt)
        {
            _ptCur = pt;
        }

        public Point LastMousePoint { get { return _mptLast; } }
        public Point2d LastPoint { get { return _ptLast; } }
        public Point2d MoveVector { get { return this.CurrentPoint - this.LastPoint; } }
        #endregion

        #region Host
        public IToolHost Host { get { return _host;  } }
        public Document Document { get { return _host.Document; } }
        #endregion

        public void SetCurrent(Point pt)
        {
            // The previous current point becomes the last point before the new one is stored, so
            // MoveVector spans exactly one event. For example, moving to model (2,0) and then
            // (5,1) gives a MoveVector of (3,1).
            this._ptLast = _ptCur;
            this._mptLast = _mptCur;
            this._mptCur = pt;
            this._ptCur = _host.Transform.GdiTransform(pt);
        }

        public abstract void MouseDown(MouseButtons button);
        public abstract void MouseMove(MouseButtons button);
        public abstract void MouseUp(MouseButtons button);

        public bool Capture
        {
            get { return _host.Capture; }
            set { _host.Capture = value; }
        }

        protected virtual bool UserSnapRequested
        {
            get { return false; }
        }

        public int SnapDistancePixels
        {
            get { return _pixelSnapDistance; }
            set { _pixelSnapDistance = value; }
        }

        public double SnapDistance
        {
            // The pixel radius is converted to model units by transforming two points
            // SnapDistancePixels apart. With the default 20 pixels and a transform that maps each
            // pixel to 0.5 units, this gives 10.
            get
            {
                Point2d pt1 = Host.Transform.GdiTransform(new Point(0, 0));
                Point2d pt2 = Host.Transform.GdiTransform(new Point(SnapDistancePixels, 0));
                return pt1.DistanceTo(pt2);
            }
        }

        double SnapDistanceSquared
        {
            get
            {
                Point2d pt1 = Host.Transform.GdiTransform(new Point(0, 0));
                Point2d pt2 = Host.Transform.GdiTransform(new Point(SnapDistancePixels, 0));
                return pt1.DistanceToSquared(pt2);
            }
        }

        public virtual IEnumerable<SnapPoint> SnapPoints
        { 
            get
            {
                yield break;
            }
        }

        protected virtual void AdjustToSnapPoint()
        {
            Point2d ptThis = this.ActivePoint;
            SnapPoint snapPointBest = null;
            // The best distance starts at the threshold, so a snap point is kept only if it lies
            // strictly inside the radius. This guarantees snapPointBest is non-null whenever the
            // check below passes.
            double distanceBest = this.SnapDistanceSquared;
            double distance;
            foreach (SnapPoint snapPoint in SnapPoints)
            {
                distance = this.CurrentPoint.DistanceToSquared(snapPoint.Location);
                if (distance < distanceBest)
                {
                    snapPointBest = snapPoint;
                    distanceBest = distance;
                }
            }
            if (distanceBest < this.SnapDistanceSquared)
            {
                this._ptCur = snapPointBest.Location;
                Host.Cursor = snapPointBest.Cursor;
            }
            else Host.Cursor = EditorCursors.SnapSearch;
        }


        public void MouseDownCore(MouseButtons button, Point pt)
        {
            this.SetCurrent(pt);
            // The pixel down point is captured before snapping and the model down point after it,
            // so DownPoint holds the snapped location.
            _mptDown = this.CurrentMousePoint;
            if (UserSnapRequested) AdjustToSnapPoint();
            _ptDown = this.CurrentPoint;
            MouseDown(button);
        }

        public void MouseMoveCore(MouseButtons button, Point pt)
        {
            this.SetCurrent(pt);
            if (UserSnapRequested) AdjustToSnapPoint();
            MouseMove(button);
        }

        public void MouseUpCore(MouseButtons button, Point pt)
        {
            this.SetCurrent(pt);
            if (UserSnapRequested) AdjustToSnapPoint();
            MouseUp(button);
        }

        public void MouseDoubleClickCore(MouseButtons button, Point pt)
        {
            this.SetCurrent(pt);
            if (UserSnapRequested) AdjustToSnapPoint();
            this.MouseDoubleClick(button);
        }


        public virtual void MouseDoubleClick(MouseButtons button)
        {
        }


        public virtual void KeyDown(KeyEventArgs e)
        {
        }

        public virtual void KeyUp(KeyEventArgs e)
        {
        }

        public virtual void KeyPress(KeyPressEventArgs e)
        {
        }


        #region Settings
        /// <summary>
        /// By default a tool has no settings, and assignments to this property are ignored.
        /// </summary>
        public virtual ToolSettings Settings
        {
            get { return null;  }
            set { }
        }
        #endregion
    }
}
