using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using ents = Quaneren.Core.Entities;
using quaneren = Quaneren;
using quanerenEntities = Quaneren.Core.Entities;
using quanerenPPatternRenderingZOrders = Quaneren.Presentation.Core.Editors;
using quanerenPRenderingBuilders = Quaneren.Presentation.Core.Rendering.Builders;
using quanerenPElements = Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Elements;
using sys = System;
using System.Runtime.CompilerServices;
using sharpdx = SharpDX;
using sharpdx2d = SharpDX.Direct2D1;
using Vector2 = SharpDX.Vector2;

namespace Quaneren.Presentation.Pattern
{
    /// <summary>
    /// A <see cref="RenderDescription"/> <see cref="IVisualBuilder"/> for a snap point.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SnapPoint : IInteractivePoint
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SnapPoint"/> class.
        /// </summary>
        /// <param name="parentVisual">The parent <see cref="VisualBuilder"/> the point is associated with.</param>
        /// <param name="position">The view space <see cref="Point2d"/> position of the point.</param>
        /// <param name="cursor">The <see cref="System.Windows.Input.Cursor"/> to show over the point.</param>
        /// <param name="renderDescription">The <see cref="RenderDescription"/>.</param>
        /// <param name="positionTValue">The T value at position if a line else -1.</param>
        /// <param name="property">The property the point is associated with if any.</param>
        /// <param name="label">A point label.</param>
        /// <param name="viewSpaceDisplacement">The view space displacement of the point.</param>
        public SnapPoint(EntityVisualBuilder parentVisual, Point2d position, Cursor cursor, RenderDescription renderDescription, double? positionTValue = null, Enum property = null, string label = null,
            Vector2? viewSpaceDisplacement = null)
        {
            ParentVisual = parentVisual;
            Position = position;
            Cursor = cursor ?? System.Windows.Input.Cursors.Arrow;
            // A missing description throws NullReferenceException rather than
            // ArgumentNullException, so callers must handle that type.
            RenderDescription = renderDescription ?? throw new NullReferenceException(nameof(renderDescription));
            // -1 stands for "no T value"; HasPositionTValue is true only when the value lies in
            // [0, 1].
            PositionTValue = positionTValue ?? -1;
            Property = property ?? SnapPointProperty.Point;
            PointLabel = label;
            ViewSpaceDisplacement = viewSpaceDisplacement ?? Vector2.Zero;
        }

        /// <summary>
        /// Gets the parent <see cref="EntityVisualBuilder"/>.
        /// </summary>
        public EntityVisualBuilder ParentVisual { get; }

        /// <summary>
        /// Gets the <see cref="Enum"/> of the property associated with the point.
        /// </summary>
        public Enum Property { get; }

        /// <summary>
        /// Gets the view space <see cref="Point2d"/> position of the point.
        /// </summary>
        public Point2d Position { get; }

        /// <summary>
        /// Gets the T value at <see cref="Position"/> if a line else -1.
        /// </summary>
        public double PositionTValue { get; }

        /// <summary>
        /// Gets whether the <see cref="PositionTValue"/> has a value.
        /// </summary>
        public bool HasPositionTValue => this.PositionTValue >= 0 && this.PositionTValue <= 1;

        /// <summary>
        /// Gets the point priority used for hit testing; zero is the highest priority.
        /// </summary>
        public int Priority => 0;

        /// <summary>
        /// Gets the point index if any.
        /// </summary>
        public int PointIndex => -1;

        /// <summary>
        /// Gets a point label.
        /// </summary>
        public string PointLabel { get; }

        /// <summary>
        /// Gets whether the point can be snapped to.
        /// </summary>
        public bool CanSnap => true;

        /// <summary>
        /// Gets the <see cref="System.Windows.Input.Cursor"/>.
        /// </summary>
        public Cursor Cursor { get; }

        /// <summary>
        /// Gets the <see cref="RenderDescription"/>.
        /// </summary>
        public RenderDescription RenderDescription { get; }

        /// <summary>
        /// Gets the <see cref="RenderDescription"/> objects.
        /// </summary>
        public IEnumerable<RenderDescription> RenderDescriptions
        {
            get
            {
                yield return this.RenderDescription;
            }
        }

        /// <summary>
        /// Gets the <see cref="RenderDescription"/> objects that hover detection should use.
        /// </summary>
        public IEnumerable<RenderDescription> HoverDetectableRenderDescriptions
        {
            get
            {
                yield return this.RenderDescription;
            }
        }

        /// <summary>
        /// Gets whether the <see cref="RenderDescription.IsVisible"/> state of the <see cref="RenderDescriptions" />items is true.
        /// </summary>
        public bool IsVisible
        {
            get => this.RenderDescriptions.Any(d => d.IsVisible);
            // The setter applies to every description, but the getter is true if any one of them
            // is visible.
            set => this.RenderDescriptions.ForEach(d => d.IsVisible = value);
        }

        public Vector2 ViewSpaceDisplacement { get; }
    }

    /// <summary>
    /// Snap point builder.
    /// </summary>
    public static class SnapPointBuilder
    {
        /// <summary>
        /// The <see cref="SnapPointBuilderMethod"/> dictionary indexed by <see cref="Type"/> of the <see cref="Entity"/> that supports it.
        /// </summary>
        public static Dictionary<Type, SnapPointBuilderMethod> Builders = new Dictionary<Type, SnapPointBuilderMethod>
        {
            { typeof(ents.ArcEntity), quaneren.Presentation.Pattern.Elements.Arc.ArcSnapPointBuilder.Build },
            { typeof(ents.BarcodeEntity), quaneren.Presentation.Pattern.Elements.Barcode.BarcodeSnapPointBuilder.Build },
            { typeof(ents.BezierEntity), quaneren.Presentation.Pattern.Elements.Bezier.BezierSnapPointBuilder.Build },
            { typeof(ents.BezierGroupEntity), quaneren.Presentation.Pattern.Elements.BezierGroup.BezierGroupSnapPointBuilder.Build },
            { typeof(ents.CircleEntity), quaneren.Presentation.Pattern.Elements.Circle.CircleSnapPointBuilder.Build },
            { typeof(ents.EllipseEntity), quaneren.Presentation.Pattern.Elements.Ellipse.EllipseSnapPointBuilder.Build },
            { typeof(ents.FontEntity), quaneren.Presentation.Pattern.Elements.Font.FontSnapPointBuilder.Build },
            { typeof(ents.LineEntity), quaneren.Presentation.Pattern.Elements.Line.LineSnapPointBuilder.Build },
            { typeof(ents.PointEntity), quaneren.Presentation.Pattern.Elements.Point.PointSnapPointBuilder.Build },
            { typeof(ents.PolyEntity), quaneren.Presentation.Pattern.Elements.Poly.PolySnapPointBuilder.Build },
            { typeof(ents.RectangleEntity), quaneren.Presentation.Pattern.Elements.Rectangle.RectangleSnapPointBuilder.Build },
            { typeof(ents.SplineEntity), quaneren.Presentation.Pattern.Elements.Spline.SplineSnapPointBuilder.Build },
            { typeof(ents.TextEntity), quaneren.Presentation.Pattern.Elements.Text.TextSnapPointBuilder.Build },
        };


        /// <summary>
        /// Builds a <see cref="RenderDescription"/> for the specified `element` instance.
        /// </summary>
        /// <param name="element">The <see cref="RenderElement"/>.</param>
        /// <param name="antialiasMode">The <see cref="sharpdx2d.AntialiasMode"/>.</param>
        /// <param name="isVisible">Indicates whether or not the geometry point is visible.</param>
        /// <returns>A <see cref="RenderDescription"/> for `element`.</returns>
        private static quanerenPElements.RenderDescription BuildSnapPointRenderDescription(quanerenPElements.RenderElement element, sharpdx2d.AntialiasMode antialiasMode = sharpdx2d.AntialiasMode.PerPrimitive, bool isVisible = false)
        {
            // The fresh Guid gives each description its own identity, so the renderer can find it
            // again.
            return new RenderDescription(element, null)
            {
                RenderingGroup = Core.Editors.PatternRenderingGroups.SnapPoints,
                ZOrder = quanerenPPatternRenderingZOrders.PatternRenderingZOrders.SnapPoint,
                AntialiasMode = antialiasMode,
                IsVisible = isVisible,
                InstanceId = Guid.NewGuid() // unique identifier so we can get this one from the renderer
            };
        }

        /// <summary>
        /// The shared cached geometry is moved to the point by translation, so every snap point has
        /// the same shape. It is drawn aliased with a fixed 1-unit stroke.
        /// </summary>
        public static RenderDescription BuildSnapPoint(Core.IPatternEditor editor, Vector2 point, int brush)
        {
            var transform = sharpdx.Matrix3x2.Translation(point);
            var transformed = new sharpdx2d.TransformedGeometry(Core.Rendering.ResourceManager.Direct2DFactory, editor.SnapPointGeometryCache, transform);
            var geometry = new Core.Rendering.Elements.GeometryElement(transformed, brush, Core.Rendering.Elements.BasicElementFlags.None, Core.Rendering.Elements.GeometryDrawMethod.Stroked, 1f, Core.Rendering.GeometryStrokeWidthOptions.UseStrokeWidthFromView);
            return BuildSnapPointRenderDescription(geometry, sharpdx2d.AntialiasMode.Aliased);
        }

        private static GeometryPoint GetOtherGeometryPoint(GeometryPoint geometryPoint)
        {
            // Only lines and polys have an "other" point, and only for the Start and End point
            // types; anything else returns null.
            if (geometryPoint.ParentVisual.Entity is quanerenEntities.LineEntity)
            {
                switch (geometryPoint.PointType)
                {
                    case GeometryPointType.Start:
                        return geometryPoint.ParentVisual.GetGeometryPoint(GeometryPointType.End);

                    case GeometryPointType.End:
                        return geometryPoint.ParentVisual.GetGeometryPoint(GeometryPointType.Start);
                }
            }

            if (geometryPoint.ParentVisual.Entity is quanerenEntities.PolyEntity)
            {
                switch (geometryPoint.PointType)
                {
                    case GeometryPointType.Start:
                        // Poly start and end points pair with their neighbour, which assumes
                        // GeometryPoints is ordered along the poly and holds at least two points.
                        return geometryPoint.ParentVisual.GeometryPoints.ElementAt(1);

                    case GeometryPointType.End:
                        return geometryPoint.ParentVisual.GeometryPoints.ElementAt(geometryPoint.ParentVisual.GeometryPoints.Count - 2);
                }
            }

            return null; // not supported
        }

        /// <summary>
        /// Builds a collection of <see cref="SnapPoint"/> objects for a specified <see cref="GeometryPoint"/> taking geometric constraints into account if any.
        /// </summary>
        /// <param name="editor">The <see cref="IEditor"/>.</param>
        /// <param name="position1">The source <see cref="Point2d"/>.</param>
        /// <param name="position2">The other <see cref="Point2d"/>.</param>
        /// <param name="pointType">The <see cref="GeometryPointType"/>.</param>
        /// <param name="delta">The delta angle in radians.</param>
        /// <returns>A collection of <see cref="SnapPoint"/> objects.</returns>
        public static IEnumerable<SnapPoint> BuildSnapPoints(IEditor editor, Point2d position1, Point2d position2, GeometryPointType pointType, double delta)
        {
            // Every snap point lies on a circle around position1 whose radius is the current
            // segment length.
            double length = (position1 - position2).Abs();
            Cursor cursor = editor.GetCursor("SnapFound");

            // Angles run from 0 up to, but not including, 2π. For example a delta of π/2 gives 4
            // points at 0, π/2, π and 3π/2. The delta must be positive, otherwise the loop never
            // ends.
            for (double angle = 0; angle < System.Math.PI * 2; angle += delta)
            {
                var position = position1 + new Point2d(length, 0).Rotate(angle);
                // The marker is the opposite end's glyph: dragging the End point shows Start
                // glyphs, and the other way round.
                var renderDescription = (pointType == GeometryPointType.End
                    ? GeometryPointBuilder.BuildStartGeometryPoint(editor, position, editor.Brushes.Common[Core.Editors.PatternBrush.SnapPoint], true)
                    : GeometryPointBuilder.BuildEndGeometryPoint(editor, position, editor.Brushes.Common[Core.Editors.PatternBrush.SnapPoint], editor.Brushes.Common[Core.Editors.PatternBrush.DisplayLine], true));

                // The label is the angle in the current units, rounded to 2 places; for example
                // π/4 in degrees gives "45°".
                var angleValue = System.Math.Round(Core.Converters.AngleUnitsConverter.CurrentConverter.FromNative(angle), 2).ToString("G");
                var units = Core.Converters.AngleUnitsConverter.CurrentConverter.Units == Quaneren.Core.AngleUnits.Degrees ? "°" : "r";

                // These points have no parent visual and are made visible at once.
                yield return new SnapPoint(null, position, cursor, renderDescription, label: $"{angleValue}{units}") { IsVisible = true };
            }
        }

        /// <summary>
        /// Builds a collection of <see cref="SnapPoint"/> objects for a specified <see cref="GeometryPoint"/> taking geometric constraints into account if any.
        /// </summary>
        /// <param name="editor">The <see cref="IEditor"/>.</param>
        /// <param name="geometryPoint">The source <see cref="GeometryPoint"/>.</param>
        /// <param name="delta">The delta angle in radians.</param>
        /// <returns>A collection of <see cref="SnapPoint"/> objects.</returns>
        public static IEnumerable<SnapPoint> BuildSnapPoints(IEditor editor, GeometryPoint geometryPoint, double delta)
        {
            // GetOtherGeometryPoint returns null for entities other than lines and polys, and for
            // other point types, so this call then throws on other.Position.
            var other = GetOtherGeometryPoint(geometryPoint);
            return BuildSnapPoints(editor, other.Position, geometryPoint.Position, geometryPoint.PointType, delta);
        }


        /// <summary>
        /// Builds a collection of <see cref="SnapPoint"/> objects for the specifiec entity.
        /// </summary>
        /// <param name="visualBuilder">The visual builder for the source entity.</param>
        /// <returns>A collection of <see cref="SnapPoint"/> objects.</returns>
        public static IEnumerable<SnapPoint> Build(EntityVisualBuilder visualBuilder)
        {
            var type = visualBuilder.Entity.GetType();
            // Every entity type must be in Builders. The lookup is by exact type, so subclasses of
            // a listed type are not matched.
            if (!Builders.ContainsKey(type))
                throw new NotSupportedException("Entity type not supported for building snap points for.");

            return Builders[type].Invoke(visualBuilder);
        }
    }
}
