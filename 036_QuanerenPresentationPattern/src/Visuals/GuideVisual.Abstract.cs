/*
 * An abstract base for guide shapes that are drawn on the editor canvas and act as interactive
 * snap points. The constructor stores the render descriptions and adds them to the canvas, and
 * Cleanup removes that same collection, so the two calls form a pair. Subclasses supply
 * GenerateEntities, which builds line and circle entities on the shared static layer, seam and
 * empty collections. The intersection methods then test those entities against another entity or
 * against another guide's entities.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using GalaSoft.MvvmLight.Messaging;
using SharpDX;
using Point2d = Quaneren.Core.Geometry.Point2d;
using Vector2 = SharpDX.Vector2;

namespace Quaneren.Presentation.Pattern.Visuals
{
    public abstract class GuideVisual : InterfaceWrapper, IInteractivePoint
    {
        protected GuideVisual(IEditor editor, GuideVisualProperty property, Point2d position, IEnumerable<RenderDescription> renderDescriptions)
            : base(editor)
        {
            Property = property;
            this.Position = position;
            // The descriptions are copied into a list, so the input is enumerated once and Cleanup
            // removes exactly what was added, even if the caller's sequence changes later.
            _renderDescriptions = renderDescriptions.ToList().AsReadOnly();
            Canvas.AddRenderDescriptions(_renderDescriptions);
        }

        public override void Cleanup()
        {
            Canvas.RemoveRenderDescriptions(_renderDescriptions, true);
        }

        public double PositionTValue { get; } = -1;
        public int PointIndex { get; } = -1;
        public string PointLabel { get; } = "";
        public abstract IEnumerable<ContinuousEntity> GenerateEntities();
        public bool CanSnap { get; } = true;

        private readonly ReadOnlyCollection<RenderDescription> _renderDescriptions;

        public EntityVisualBuilder ParentVisual { get; }
        public Enum Property { get; }
        public Point2d Position { get; }
        public bool HasPositionTValue { get { return false;} }
        public int Priority { get; }
        public Cursor Cursor { get; }
        public IEnumerable<RenderDescription> RenderDescriptions { get { return _renderDescriptions; } }
        public IEnumerable<RenderDescription> HoverDetectableRenderDescriptions
        {
            get
            {
                // Nothing is yielded, so none of this guide's descriptions are offered for hover
                // detection.
                yield break;
            }
        }

        public bool IsVisible
        {
            // This is true if any description is visible; for example, with two descriptions and
            // one hidden it returns true. The setter applies the value to all of them.
            get { return RenderDescriptions.Any(d => d.IsVisible); }
            set { RenderDescriptions.ForEach(d => d.IsVisible = value); }
        }

        public Vector2 ViewSpaceDisplacement { get { return Vector2.Zero; } }

        protected LineEntity MakeLineEntity(float x1, float y1, float x2, float y2, Transform2d transform = null)
        {
            // Both endpoints are view-space coordinates, and the viewer converts them to canvas
            // points before the line is built. Any transform is applied afterwards, so it acts in
            // canvas space.
            var result = new LineEntity(FakeLayer,
                FakeSecondaryLayers,
                new Line2d(Editor.Canvas.Viewer.GetCanvasPoint(new Vector2(x1, y1)).ToPoint2d(), Editor.Canvas.Viewer.GetCanvasPoint(new Vector2(x2, y2)).ToPoint2d()),
                FakeSeam,
                FakeDynamicEntities);
            if (transform != null)
                result.Transform(transform);
            return result;
        }

        protected CircleEntity MakeCircleEntity(Point2d position, double radius)
        {
            // Unlike MakeLineEntity, the position is used as given, with no view-to-canvas
            // conversion.
            return new CircleEntity(FakeLayer,
                FakeSecondaryLayers, new Circle2d(position, radius, CircularDirection.Counterclockwise),
                FakeSeam,
                FakeDynamicEntities);
        }

        public virtual IEnumerable<Point2d> GetIntersections(ContinuousEntity entity)
        {
            // This returns the points where the given entity meets each generated entity, joined
            // into one sequence.
            return GenerateEntities().SelectMany(e => entity.GetIntersectionPoints(e));
        }

        public virtual IEnumerable<Point2d> GetIntersections(GuideVisual guide)
        {
            // Both lists are materialized because the cross join enumerates the second list once
            // for each entity in the first. Two entities against three gives six pairs, and every
            // point from each pair is returned, duplicates included.
            var entities = GenerateEntities().ToList();
            var entities2 = guide.GenerateEntities().ToList();
            return entities.SelectMany(e1 => entities2, (e1, e2) => new { e1, e2 }).SelectMany(a => a.e1.GetIntersectionPoints(a.e2), (a, p) => p);
        }

        protected static readonly Layer FakeLayer = new Layer();

        protected static readonly ReadOnlyCollection<Layer> FakeSecondaryLayers =
            new ReadOnlyCollection<Layer>(new List<Layer>());

        /// <summary>
        /// All guides share this seam, which sits on its own new Layer rather than on FakeLayer.
        /// </summary>
        protected static readonly Seam FakeSeam = new Seam(new Layer(), 1, SeamStyle.Extend);

        protected static readonly ReadOnlyCollection<DynamicEntity> FakeDynamicEntities =
            new ReadOnlyCollection<DynamicEntity>(new List<DynamicEntity>());
    }
}
