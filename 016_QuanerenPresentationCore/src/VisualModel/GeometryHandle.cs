/*
 * Holds one control point of an entity visual: its model Point, the WPF Shape drawn for it, an
 * optional cursor shape and display line, and callbacks that reshape the visual or build an entity
 * from a point. The constructor records the shape's fill, stroke, their bindings and its cursor,
 * so the Restore methods can undo SetFill, SetStroke and SetCursor. The static HitTest methods map
 * each Point to view coordinates through CanvasManager and test the pointer against a box or a
 * circle widened by the shared Tolerance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel.Handles;

namespace Quaneren.Presentation.Core.VisualModel
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class GeometryHandle : IVisualHandle
    {
        /// <summary>
        /// Shared by every handle and added on each side of the hit area, in the view units
        /// produced by CanvasManager.GetViewPosition; setting Tolerance changes it for all handles
        /// at once, and NormalGuideVisual reads it too.
        /// </summary>
        private static double _tolerance = 6f;
        public static readonly Size DefaultSize = new Size(7, 7);

        protected Action<GeometryHandle, Point2d> VisualMutator;
        protected readonly Func<Point2d, Entity> EntityCreator;

        private ReadOnlyCollection<GeometryHandle> _attachedHandles;
        private readonly EntityVisual _visual;

        /// <summary>
        /// Visual may be null, as several handle subclasses pass it; property and shape must not be
        /// null, since shape's brushes, bindings and cursor are read here. Size always starts at
        /// DefaultSize for subclasses to replace, and a non-null cursor on cursorShape wins over
        /// shape's.
        /// </summary>
        public GeometryHandle(EntityVisual visual, Enum property, GeometryPointType pointType, int pointIndex, Point2d point, Shape shape, Shape cursorShape, Shape displayLine = null, Action<GeometryHandle, Point2d> visualMutator = null, Func<Point2d, Entity> entityCreator = null, bool canSnap = true, bool canBreak = false)
        {
            if (property == null)
            {
                throw new NullReferenceException("Geometry handle property can not be null!");
            }

            _visual = visual;
            Property = property;
            PointType = pointType;
            PointIndex = pointIndex;
            Point = point;
            Shape = shape;
            Size = DefaultSize;
            CursorShape = cursorShape;
            DisplayLine = displayLine;
            Fill = shape.Fill;
            Stroke = shape.Stroke;
            // GetBindingExpression gives null when the property is not bound; a non-null
            // expression lets RestoreFill and RestoreStroke bind again instead of assigning the
            // recorded brush.
            FillExpression = shape.GetBindingExpression(Shape.FillProperty);
            StrokeExpression = shape.GetBindingExpression(Shape.StrokeProperty);
            Cursor = cursorShape?.Cursor ?? shape.Cursor;
            VisualMutator = visualMutator;
            EntityCreator = entityCreator;
            CanSnap = canSnap;
            CanBreak = canBreak;
        }

        public void AttachHandles(IEnumerable<GeometryHandle> handles)
        {
            // The sequence is copied into a new list, so later changes to the caller's collection
            // do not reach the attached handles.
            _attachedHandles = handles.ToList().AsReadOnly();
        }

        public void ClearAttachedHandles()
        {
            _attachedHandles = null;
        }

        public ReadOnlyCollection<GeometryHandle> AttachedHandles
        {
            get { return _attachedHandles; }
        }

        /// <summary>
        /// Attached handles run first, each with the same point and each passing it on to its own
        /// attached handles; only then does this handle's own mutator, if any, get the point.
        /// </summary>
        public void InvokeVisualMutator(Point2d point)
        {
            if (_attachedHandles != null)
            {
                foreach (var attachedHandle in _attachedHandles)
                {
                    attachedHandle.InvokeVisualMutator(point);
                }
            }

            VisualMutator?.Invoke(this, point);
        }

        public Entity InvokeEntityCreator(Point2d point)
        {
            return EntityCreator?.Invoke(point);
        }

        /// <summary>
        /// relativePoint is the bottom-left corner, so the box starts Height above it; a 7 by 7
        /// handle centred at view (100, 50) spans 96.5 to 103.5 by 46.5 to 53.5, and after Inflate
        /// by 6 spans 90.5 to 109.5 by 40.5 to 59.5.
        /// </summary>
        private static bool IsHandleInRectangularBounds(Point point, Point relativePoint, Size size)
        {
            Rect bounds = new Rect(new Point(relativePoint.X, relativePoint.Y - size.Height), size);
            bounds.Inflate(_tolerance, _tolerance);
            return bounds.Contains(point);
        }

        private static bool IsHandleInCircularBounds(Point point, Point relativePoint, double radius)
        {
            // Adding the radius to X and subtracting it from Y turns the corner back into the
            // centre; for the 7-wide handle at (100, 50) the radius is 3.5 and the pointer hits
            // within 9.5 of the centre.
            Vector v = new Vector(Math.Abs(relativePoint.X + radius - point.X), Math.Abs(relativePoint.Y - radius - point.Y));
            return v.Length <= radius + _tolerance;
        }

        /// <summary>
        /// Results are produced lazily as the caller enumerates, and every handle in range is
        /// returned in visual order, not just the nearest.
        /// </summary>
        public static IEnumerable<GeometryHandle> HitTest(CanvasManager canvasManager, Point point, IList<EntityVisual> boundingVisuals)
        {
            // Only handles of selected visuals count, and PreviewHandle instances, BreakHandle
            // included since it derives from PreviewHandle, are left out.
            IEnumerable<GeometryHandle> handles = boundingVisuals.Where(v => v.IsSelected).SelectMany(v => v.Handles.Where(PreviewHandle.IsNot));

            foreach (GeometryHandle handle in handles)
            {
                Point relativePoint = canvasManager.GetViewPosition(handle.Point);
                // Moves from the handle's centre to its bottom-left corner, the form both bound
                // tests expect.
                Point handlePoint = new Point(relativePoint.X - handle.Size.Width / 2, relativePoint.Y + handle.Size.Height / 2);

                // Ellipse shapes use a circle of half the width, so their Height is ignored; every
                // other shape uses the inflated box.
                if (handle.Shape is Ellipse
                    ? IsHandleInCircularBounds(point, handlePoint, handle.Size.Width / 2)
                    : IsHandleInRectangularBounds(point, handlePoint, handle.Size))
                {
                    yield return handle;
                }
            }
        }

        /// <summary>
        /// The same test over any given handles, without selection or preview filtering; the query
        /// is deferred until enumerated.
        /// </summary>
        public static IEnumerable<GeometryHandle> HitTest(CanvasManager canvasManager, Point point, IEnumerable<GeometryHandle> handles)
        {
            return from handle in handles
                let viewPosition = canvasManager.GetViewPosition(handle.Point)
                let handlePoint = new Point(viewPosition.X - handle.Size.Width / 2, viewPosition.Y + handle.Size.Height / 2)
                let inBounds = handle.Shape is Ellipse ? IsHandleInCircularBounds(point, handlePoint, handle.Size.Width / 2) : IsHandleInRectangularBounds(point, handlePoint, handle.Size)
                where inBounds
                select handle;
        }

        public EntityVisual Visual
        {
            get { return _visual; }
        }

        public Enum Property { get; private set; }

        public Shape Shape { get; private set; }

        public Shape CursorShape { get; private set; }

        public GeometryPointType PointType { get; private set; }

        public int PointIndex { get; private set; }

        public Point2d Point { get; protected set; }

        public Shape DisplayLine { get; private set; }

        public bool CanSnap { get; private set; }

        public bool CanBreak { get; private set; }

        public Size Size { get; set; }

        public Brush Fill { get; private set; }

        public BindingExpression FillExpression { get; private set; }

        public Brush Stroke { get; private set; }

        public BindingExpression StrokeExpression { get; private set; }

        public Cursor Cursor { get; private set; }

        public static double Tolerance
        {
            get { return _tolerance; }
            set { _tolerance = value; }
        }

        /// <summary>
        /// The same vector is added to the model Point and applied to Shape and CursorShape through
        /// CanvasManager.Translate; DisplayLine is not moved.
        /// </summary>
        public void Translate(Vector v)
        {
            Point += new Point2d(v.X, v.Y);
            CanvasManager.Translate(Shape, v);

            if (CursorShape != null)
            {
                CanvasManager.Translate(CursorShape, v);
            }
        }

        /// <summary>
        /// Keeps the scale, rotation and shear of an existing MatrixTransform and replaces only its
        /// offset; a null or other kind of transform becomes identity plus the offset.
        /// </summary>
        private static MatrixTransform CloneMatrixWithOffset(Transform transform, Point2d offset)
        {
            MatrixTransform transformMatrix = transform as MatrixTransform;

            if (transformMatrix != null)
            {
                return new MatrixTransform(transformMatrix.Matrix.M11, transformMatrix.Matrix.M12,
                                           transformMatrix.Matrix.M21, transformMatrix.Matrix.M22, offset.X, offset.Y);
            }

            return new MatrixTransform(1, 0, 0, 1, offset.X, offset.Y);
        }

        /// <summary>
        /// Places both shapes absolutely through their render transforms; unlike Translate it
        /// leaves Point as it was.
        /// </summary>
        public void SetPosition(Point2d point)
        {
            Shape.RenderTransform = CloneMatrixWithOffset(Shape.RenderTransform, point);

            if (CursorShape != null)
            {
                CursorShape.RenderTransform = CloneMatrixWithOffset(CursorShape.RenderTransform, point);
            }
        }

        /// <summary>
        /// Hidden, unlike Collapsed, keeps the shapes' layout space; Shape, CursorShape and
        /// DisplayLine always change together.
        /// </summary>
        private void ChangeVisibility(Visibility visibility)
        {
            Shape.Visibility = visibility;

            if (CursorShape != null)
            {
                CursorShape.Visibility = visibility;
            }

            if (DisplayLine != null)
            {
                DisplayLine.Visibility = visibility;
            }
        }

        public void Hide()
        {
            ChangeVisibility(Visibility.Hidden);
        }

        public void Show()
        {
            ChangeVisibility(Visibility.Visible);
        }

        public void Show(bool isShowing)
        {
            if (isShowing)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// Assigning a local brush replaces any binding on Fill; RestoreFill brings back the
        /// recorded binding or brush.
        /// </summary>
        public virtual void SetFill(Brush fill)
        {
            Shape.Fill = fill;
        }

        public virtual void SetStroke(Brush stroke)
        {
            Shape.Stroke = stroke;
        }

        /// <summary>
        /// Rebinds with the binding recorded at construction when there was one, otherwise sets the
        /// brush recorded then; RestoreStroke does the same for Stroke.
        /// </summary>
        public void RestoreFill()
        {
            if (FillExpression != null)
            {
                Shape.SetBinding(Shape.FillProperty, FillExpression.ParentBinding);
            }
            else
            {
                Shape.Fill = Fill;
            }
        }

        public void RestoreStroke()
        {
            if (StrokeExpression != null)
            {
                Shape.SetBinding(Shape.StrokeProperty, StrokeExpression.ParentBinding);
            }
            else
            {
                Shape.Stroke = Stroke;
            }
        }

        public void RestoreCursor()
        {
            Shape.Cursor = Cursor;

            if (CursorShape != null)
            {
                CursorShape.Cursor = Cursor;
            }
        }

        public void SetCursor(Cursor cursor)
        {
            Shape.Cursor = cursor;

            if (CursorShape != null)
            {
                CursorShape.Cursor = cursor;
            }
        }

        public virtual object Metadata { get; set; }
    }
}
