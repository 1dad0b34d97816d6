/*
 * Defines guide markers: WPF shapes tied to a model point that can be shown, hidden, recoloured
 * and later restored to the brushes they had at construction. Each guide also builds temporary
 * geometry entities on demand through MakeEntities, and GetIntersections uses them to find where
 * the guide crosses a drawing entity or another guide. AngleGuideVisual yields four long rays from
 * its point, rotated by its angle. DistanceGuideVisual yields a single circle. Entities are
 * rebuilt on every query from the host's current view, so results follow the current zoom and
 * scroll.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.PatternEditing;

namespace Quaneren.Presentation.Core.VisualModel
{
    public class AngleGuideVisual : GuideVisual
    {
        public AngleGuideVisual(Point2d point, double angle, params Shape[] shapes)
            : base(point, shapes)
        {
            Angle = angle;
        }

        /// <summary>
        /// The rays are laid out in view space. They go left, right, up and down from the point,
        /// starting one pixel past the marker's half-width plus tolerance and running one
        /// view-diagonal further. MakeLineEntity then converts them to canvas coordinates and
        /// applies the rotation.
        /// </summary>
        public override IEnumerable<ContinuousEntity> MakeEntities(IToolHost host)
        {
            var position = host.CanvasManager.GetViewPosition(Point);
            var halfSize = Size.Width / 2 + GeometryHandle.Tolerance;
            // The view diagonal: an 800 by 600 view gives 1000. Rays of this length reach past
            // every edge of the view.
            var maximumLength = Math.Sqrt(host.ViewSize.Width * host.ViewSize.Width + host.ViewSize.Height * host.ViewSize.Height);

            // Translate by minus Point, rotate, then translate by Point. Applied in this order,
            // the rays turn about Point itself.
            var tm = new Transform2d();
            tm.Translate(-Point);
            tm.Rotate(Angle);
            tm.Translate(Point);

            yield return MakeLineEntity(host, position.X - halfSize - 1, position.Y, position.X - halfSize - 1 - maximumLength, position.Y, tm);
            yield return MakeLineEntity(host, position.X + halfSize + 1, position.Y, position.X + halfSize + 1 + maximumLength, position.Y, tm);
            yield return MakeLineEntity(host, position.X, position.Y - halfSize - 1, position.X, position.Y - halfSize - 1 - maximumLength, tm);
            yield return MakeLineEntity(host, position.X, position.Y + halfSize + 1, position.X, position.Y + halfSize + 1 + maximumLength, tm);
        }

        public double Angle { get; private set; }
    }

    public class DistanceGuideVisual : GuideVisual
    {
        public DistanceGuideVisual(Point2d point, double radius, params Shape[] shapes)
            : base(point, shapes)
        {
            Radius = radius;
        }

        public override IEnumerable<ContinuousEntity> MakeEntities(IToolHost host)
        {
            // The point and radius are already in model terms, so no view conversion is needed,
            // unlike the angle rays.
            yield return MakeCircleEntity(Point, Radius);
        }

        public double Radius { get; private set; }
    }

    public abstract class GuideVisual : IVisualHandle
    {
        #region Fields (4)

        /// <summary>
        /// Shared static layer, seam and empty collections. Every entity built for intersection
        /// tests receives these instead of new objects.
        /// </summary>
        protected static readonly Layer DudLayer = new Layer();
        protected static readonly ReadOnlyCollection<Layer> DudSecondaryLayers = new ReadOnlyCollection<Layer>(new List<Layer>());
        protected static readonly Seam DudSeam = new Seam(new Layer(), 1.0, SeamStyle.Extend);
        protected static readonly DynamicEntity[] DudDynamicEntities = new DynamicEntity[0];

        public static readonly Size DefaultSize = new Size(6, 6);

        #endregion Fields

        #region Constructors (1)

        protected GuideVisual(Point2d point, params Shape[] shapes)
        {
            Point = point;
            // ToList copies the array, so later changes to the caller's array do not alter Shapes.
            Shapes = shapes.ToList().AsReadOnly();
            Size = new Size(6, 6);
            
            // Records each shape's brushes so that RestoreFill and RestoreStroke can return to
            // them. Passing the same shape twice makes Dictionary.Add throw an ArgumentException.
            foreach (var s in shapes)
            {
                _fills.Add(s, s.Fill);
                _strokes.Add(s, s.Stroke);
            }
        }

        #endregion Constructors

        #region Properties (5)

        /// <summary>
        /// Every guide reports GuideHandleProperty.Point here, whatever its subclass.
        /// </summary>
        public Enum Property
        {
            get { return GuideHandleProperty.Point; }
        }

        public Point2d Point { get; protected set; }

        public ReadOnlyCollection<Shape> Shapes { get; protected set; }

        /// <summary>
        /// AngleGuideVisual reads the width of this value to decide how far from the point its rays
        /// begin.
        /// </summary>
        public Size Size { get; set; }

        public bool CanSnap { get { return true; } }

        public bool CanBreak { get { return false; } }

        public virtual object Metadata { get; set; }

        #endregion Properties

        #region Methods (8)
        #region Show/Hiding

        public virtual void Show()
        {
            foreach (var s in Shapes) { s.Visibility = Visibility.Visible; }
        }

        public virtual void Show(bool isShowing)
        {
            if (isShowing) { Show(); }
            else { Hide(); }
        }

        public virtual void Hide()
        {
            foreach (var s in Shapes) { s.Visibility = Visibility.Collapsed; }
        }

        #endregion Show/Hiding

        public abstract IEnumerable<ContinuousEntity> MakeEntities(IToolHost host);

        #region Appearance Management

        private readonly Dictionary<Shape, Brush> _fills = new Dictionary<Shape, Brush>();
        private readonly Dictionary<Shape, Brush> _strokes = new Dictionary<Shape, Brush>();

        public virtual void SetFill(Brush fill)
        {
            foreach (var s in Shapes) { s.Fill = fill; }
        }

        public virtual void SetStroke(Brush stroke)
        {
            foreach (var s in Shapes) { s.Stroke = stroke; }
        }

        public virtual void RestoreFill()
        {
            // The lookup relies on the constructor's dictionaries. If a subclass assigns Shapes
            // that were not in the constructor's array, those shapes throw a KeyNotFoundException
            // here.
            foreach (var s in Shapes) { s.Fill = _fills[s]; }
        }

        public virtual void RestoreStroke()
        {
            foreach (var s in Shapes) { s.Stroke = _strokes[s]; }
        }
        #endregion Appearance Management

        /// <summary>
        /// The endpoints arrive in view pixels and are converted to canvas positions through
        /// CanvasManager.GetPosition. The optional transform is applied afterwards, in canvas
        /// space.
        /// </summary>
        protected LineEntity MakeLineEntity(IToolHost host, double x1, double y1, double x2, double y2, Transform2d transform = null)
        {
            var entity = new LineEntity(DudLayer, DudSecondaryLayers, new Line2d(host.CanvasManager.GetPosition(new Point(x1, y1)), host.CanvasManager.GetPosition(new Point(x2, y2))), DudSeam, DudDynamicEntities.ToList().AsReadOnly());
            if (transform != null)
            {
                entity.Transform(transform);
            }
            return entity;
        }

        protected CircleEntity MakeCircleEntity(Point2d position, double radius)
        {
            return new CircleEntity(DudLayer, DudSecondaryLayers, new Circle2d(position, radius), DudSeam, DudDynamicEntities.ToList().AsReadOnly());
        }

        public virtual IEnumerable<Point2d> GetIntersections(IToolHost host, ContinuousEntity entity)
        {
            // The result is lazy: MakeEntities and the host's view state are read only when the
            // sequence is enumerated, and again on every enumeration.
            return MakeEntities(host).SelectMany(e => entity.GetIntersectionPoints(e));
        }

        public virtual IEnumerable<Point2d> GetIntersections(IToolHost host, GuideVisual guide)
        {
            // Both sides are materialised once, so every pairing reuses the same entities. Two
            // angle guides give 4 x 4 = 16 pairs; an angle guide with a distance guide gives 4.
            var entities1 = MakeEntities(host).ToArray();
            var entities2 = guide.MakeEntities(host).ToArray();

            return entities1.SelectMany(e1 => entities2, (e1, e2) => new { e1, e2 })
                .SelectMany(a => a.e1.GetIntersectionPoints(a.e2), (a, p) => p);
        }

        #endregion Methods

        #region IVisualHandle Members


        public EntityVisual Visual
        {
            // Guides have no backing EntityVisual, so this is always null.
            get { return null; }
        }

        #endregion
    }
}
