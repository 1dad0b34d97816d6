/*
 * Turns pattern entities into geometry-point render descriptions. Build picks a per-kind builder
 * from the entity's runtime type and hands it one properties object made from the visual builder
 * and the visibility flag. The public helpers each make one marker: filled or stroked circles for
 * start, end, mid and handle points, odd-sized squares for centers, filled squares or circles for
 * selection, a dashed display line and a text label. All of them except the display line go
 * through one private factory that sets the rendering group and the default z-order.
 * EntityVisualSourceDictionary groups visuals by source entity and then by entity, and can replace
 * whole source groups, list their render descriptions and dispose them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Elements.Arc;
using Quaneren.Presentation.Pattern.Elements.Barcode;
using Quaneren.Presentation.Pattern.Elements.Bezier;
using Quaneren.Presentation.Pattern.Elements.BezierGroup;
using Quaneren.Presentation.Pattern.Elements.Circle;
using Quaneren.Presentation.Pattern.Elements.Ellipse;
using Quaneren.Presentation.Pattern.Elements.Font;
using Quaneren.Presentation.Pattern.Elements.Line;
using Quaneren.Presentation.Pattern.Elements.Point;
using Quaneren.Presentation.Pattern.Elements.Poly;
using Quaneren.Presentation.Pattern.Elements.Rectangle;
using Quaneren.Presentation.Pattern.Elements.Spline;
using Quaneren.Presentation.Pattern.Elements.Text;
using AntialiasMode = SharpDX.Direct2D1.AntialiasMode;
using Ellipse = SharpDX.Direct2D1.Ellipse;
using RectangleF = SharpDX.RectangleF;

namespace Quaneren.Presentation.Pattern
{
    public static class GeometryPointBuilder
    {
        /// <summary>
        /// Cases are tested from top to bottom. If one listed entity type derived from another
        /// listed type, the branch that comes first would take it.
        /// </summary>
        public static IEnumerable<GeometryPoint> Build(EntityVisualBuilder visualBuilder, bool isVisible)
        {
            var properties = new GeometryPointBuildProperties(visualBuilder, isVisible);
            var entity = visualBuilder.Entity;

            switch (entity)
            {
                case ArcEntity arcEntity:
                    return ArcGeometryPointBuilder.Build(properties, arcEntity);

                case BarcodeEntity barcodeEntity:
                    return BarcodeGeometryPointBuilder.Build(properties, barcodeEntity);

                case BezierEntity bezierEntity:
                    return BezierGeometryPointBuilder.Build(properties, bezierEntity);

                case BezierGroupEntity bezierGroupEntity:
                    return BezierGroupGeometryPointBuilder.Build(properties, bezierGroupEntity);

                case CircleEntity circleEntity:
                    return CircleGeometryPointBuilder.Build(properties, circleEntity);

                case EllipseEntity ellipseEntity:
                    return EllipseGeometryPointBuilder.Build(properties, ellipseEntity);

                case FontEntity fontEntity:
                    return FontGeometryPointBuilder.Build(properties, fontEntity);

                case LineEntity lineEntity:
                    return LineGeometryPointBuilder.Build(properties, lineEntity);

                case PointEntity pointEntity:
                    return PointGeometryPointBuilder.Build(properties, pointEntity);

                case PolyEntity polyEntity:
                    return PolyGeometryPointBuilder.Build(properties, polyEntity);

                case RectangleEntity rectangleEntity:
                    return RectangleGeometryPointBuilder.Build(properties, rectangleEntity);

                case SplineEntity splineEntity:
                    return SplineGeometryPointBuilder.Build(properties, splineEntity);

                case TextEntity textEntity:
                    return TextGeometryPointBuilder.Build(properties, textEntity);
            }

            // This throws for any entity type not listed above. It also throws when Entity is
            // null, because null matches no type pattern.
            throw new ArgumentOutOfRangeException(nameof(visualBuilder.Entity), "Entity type not supported to build geometry points.");
        }

        /// <summary>
        /// With the defaults, the element is antialiased per primitive and gets the GeometryPoint
        /// z-order. IsVisible defaults to false, so a caller that wants the element shown must pass
        /// true.
        /// </summary>
        private static RenderDescription BuildGeometryPointRenderDescription(RenderElement element,
            AntialiasMode antialiasMode = AntialiasMode.PerPrimitive,
            int? zOrder = null,
            bool isVisible = false)
        {
            return new RenderDescription(element)
            {
                AntialiasMode = antialiasMode,
                RenderingGroup = PatternRenderingGroups.GeometryPoints,
                ZOrder = zOrder ?? PatternRenderingZOrders.GeometryPoint,
                IsVisible = isVisible
            };
        }

        /// <summary>
        /// The square is centred on the origin, so size 5 gives (-2.5, -2.5, 5, 5). Its real
        /// position comes from the translation matrix that goes with it.
        /// </summary>
        private static RectangleF GetRectangle(float size) => new RectangleF(-size / 2, -size / 2, size, size);

        /// <summary>
        /// The circle is centred on the origin with equal radii. Callers move it into place with a
        /// translation matrix.
        /// </summary>
        private static Ellipse GetEllipse(float radius) => new Ellipse(SharpDX.Vector2.Zero, radius, radius);

        /// <summary>
        /// GeometryPointSize is used as the radius, so the circle is twice that size across. The
        /// circle is moved onto the point by a translation, and any view-space displacement is
        /// passed through unchanged.
        /// </summary>
        private static EllipseElement BuildEllipseElement(IPatternEditor editor, Point2d point, int brush,
            int backgroundBrush, GeometryDrawMethod geometryDrawMethod, SharpDX.Vector2? viewSpaceDisplacement = null)
        {
            return new EllipseElement(
                GetEllipse(editor.GeometryPointSize),
                SharpDX.Matrix3x2.Translation(point.ToVector2()),
                brush: brush,
                backgroundBrush: backgroundBrush,
                drawMethod: geometryDrawMethod,
                viewSpaceDisplacement: viewSpaceDisplacement);
        }

        /// <summary>
        /// This is a filled circle at the StartGeometryPoint z-order, so start markers can be
        /// layered apart from end and mid markers.
        /// </summary>
        public static RenderDescription BuildStartGeometryPoint(IPatternEditor editor, Point2d point, int brush,
            bool isVisible)
        {
            return BuildGeometryPointRenderDescription(
                BuildEllipseElement(editor, point, brush, -1, GeometryDrawMethod.Filled),
                zOrder: PatternRenderingZOrders.StartGeometryPoint,
                isVisible: isVisible);
        }

        /// <summary>
        /// This is a stroked circle with a background brush, at the EndGeometryPoint z-order.
        /// </summary>
        public static RenderDescription BuildEndGeometryPoint(IPatternEditor editor, Point2d point, int brush,
            int backgroundBrush,
            bool isVisible)
        {
            return BuildGeometryPointRenderDescription(
                BuildEllipseElement(editor, point, brush, backgroundBrush, GeometryDrawMethod.Stroked),
                zOrder: PatternRenderingZOrders.EndGeometryPoint, isVisible: isVisible);
        }

        /// <summary>
        /// This is a stroked circle at the ordinary GeometryPoint z-order. It is the only circle
        /// marker that takes a view-space displacement.
        /// </summary>
        public static RenderDescription BuildMidGeometryPoint(IPatternEditor editor, Point2d point, int brush,
            int backgroundBrush,
            bool isVisible, SharpDX.Vector2? viewSpaceDisplacement = null)
        {
            return BuildGeometryPointRenderDescription(
                BuildEllipseElement(editor, point, brush, backgroundBrush, GeometryDrawMethod.Stroked,
                    viewSpaceDisplacement),
                zOrder: PatternRenderingZOrders.GeometryPoint, isVisible: isVisible);
        }

        public static RenderDescription BuildCenterGeometryPoint(IPatternEditor editor, Point2d point, int brush,
            int backgroundBrush,
            bool isVisible,
            float? sizeOverride = null)
        {
            // Without an override the side is floor(size × 1.5). For GeometryPointSize 4 that
            // gives 6, which the next line raises to 7; size 5 gives floor(7.5) = 7, which stays
            // 7. An override also goes through the odd check, so 10 becomes 11. A fractional value
            // such as 6.5 has a remainder of 0.5 and is left as it is.
            var size = sizeOverride ?? (float) Math.Floor(editor.GeometryPointSize * 1.5f);
            if (size % 2 == 0) size += 1; // Ensure size is odd for symmetry

            // The square is drawn stroked and without antialiasing.
            var rectangle = GetRectangle(size);

            return BuildGeometryPointRenderDescription(
                new RectangleElement(
                    rectangle,
                    SharpDX.Matrix3x2.Translation(point.ToVector2()),
                    brush: brush,
                    backgroundBrush: backgroundBrush,
                    drawMethod: GeometryDrawMethod.Stroked), AntialiasMode.Aliased, PatternRenderingZOrders.GeometryPoint,
                isVisible);
        }

        public static RenderDescription BuildLargerCenterGeometryPoint(IPatternEditor editor, Point2d point, int brush,
            int backgroundBrush, bool isVisible, float? sizeOverride = null)
        {
            // For a whole-number GeometryPointSize n, floor(2n) is always even, so the next line
            // always turns it into 2n + 1. For example, 4 gives 8 and then 9.
            var size = sizeOverride ?? (float) Math.Floor(editor.GeometryPointSize * 2);
            if (size % 2 == 0) size += 1; // Ensure size is odd for symmetry
            var rectangle = GetRectangle(size);

            return BuildGeometryPointRenderDescription(
                new RectangleElement(
                    rectangle,
                    SharpDX.Matrix3x2.Translation(point.ToVector2()),
                    brush: brush,
                    backgroundBrush: backgroundBrush,
                    drawMethod: GeometryDrawMethod.Stroked), AntialiasMode.Aliased, PatternRenderingZOrders.GeometryPoint,
                isVisible);
        }

        /// <summary>
        /// The line is a dashed, one-unit stroke whose width comes from the view. It builds its
        /// RenderDescription directly, but uses the same rendering group as the markers with the
        /// DisplayLine z-order.
        /// </summary>
        public static RenderDescription BuildDisplayLine(IPatternEditor editor, Point2d point1, Point2d point2,
            int brush,
            bool isVisible)
        {
            var geometry = LineBuilder.Make(point1, point2, 0);

            var properties = new SharpDX.Direct2D1.StrokeStyleProperties
            {
                DashStyle = SharpDX.Direct2D1.DashStyle.Custom,
                StartCap = SharpDX.Direct2D1.CapStyle.Square,
                EndCap = SharpDX.Direct2D1.CapStyle.Square,
                DashCap = SharpDX.Direct2D1.CapStyle.Square
            };

            // Array for dash pattern (dash, gap, dash, gap, ...).
            var dashes = new[] {2f, 1f};

            // A new StrokeStyle is created on every call from the shared Direct2D factory. A
            // custom dash style needs the dash array passed here.
            var strokeStyle = new SharpDX.Direct2D1.StrokeStyle(ResourceManager.Direct2DFactory, properties, dashes);

            var renderDescription = new RenderDescription(
                new GeometryElement(
                    geometry: geometry,
                    brush: brush,
                    flags: BasicElementFlags.None,
                    drawMethod: GeometryDrawMethod.Stroked,
                    strokeWidth: 1,
                    strokeWidthOptions: GeometryStrokeWidthOptions.UseStrokeWidthFromView, strokeStyle: strokeStyle)
            )
            {
                RenderingGroup = PatternRenderingGroups.GeometryPoints,
                ZOrder = PatternRenderingZOrders.DisplayLine,
                AntialiasMode = AntialiasMode.PerPrimitive,
                IsVisible = isVisible
            };

            return renderDescription;
        }

        /// <summary>
        /// This is drawn filled like a start marker, but it keeps the factory's default
        /// GeometryPoint z-order.
        /// </summary>
        public static RenderDescription BuildHandleGeometryPoint(IPatternEditor editor, Point2d point, int brush,
            bool isVisible)
        {
            return BuildGeometryPointRenderDescription(
                BuildEllipseElement(editor, point, brush, -1, GeometryDrawMethod.Filled),
                isVisible: isVisible);
        }

        /// <summary>
        /// The side is 2 × GeometryPointSelectionSize + 1, so a size of 3 gives a 7-unit filled
        /// square. It is drawn without antialiasing at the PointSelection z-order. Unlike the
        /// factory, isVisible defaults to true here.
        /// </summary>
        public static RenderDescription BuildGeometryPointSelectionRectangle(IPatternEditor editor,
            Point2d point, int brush, int backgroundBrush, bool isVisible = true)
        {
            return BuildGeometryPointRenderDescription(
                new RectangleElement(
                    GetRectangle(editor.GeometryPointSelectionSize * 2 + 1),
                    SharpDX.Matrix3x2.Translation(point.ToVector2()),
                    brush: brush,
                    backgroundBrush: backgroundBrush,
                    drawMethod: GeometryDrawMethod.Filled), AntialiasMode.Aliased,
                zOrder: PatternRenderingZOrders.PointSelection,
                isVisible: isVisible);
        }

        /// <summary>
        /// The side is 2 × GeometryPointSelectionSize with no +1, so a size of 3 gives 6. Otherwise
        /// it matches the method above.
        /// </summary>
        public static RenderDescription BuildLargerGeometryPointSelectionRectangle(IPatternEditor editor,
            Point2d point, int brush, int backgroundBrush, bool isVisible = true)
        {
            return BuildGeometryPointRenderDescription(
                new RectangleElement(
                    GetRectangle(editor.GeometryPointSelectionSize * 2),
                    SharpDX.Matrix3x2.Translation(point.ToVector2()),
                    brush: brush,
                    backgroundBrush: backgroundBrush,
                    drawMethod: GeometryDrawMethod.Filled), AntialiasMode.Aliased,
                zOrder: PatternRenderingZOrders.PointSelection,
                isVisible: isVisible);
        }

        /// <summary>
        /// GeometryPointSelectionSize is the radius, so the filled circle is twice that size
        /// across. It is antialiased, unlike the selection squares.
        /// </summary>
        public static RenderDescription BuildGeometryPointSelectionEllipse(IPatternEditor editor,
            Point2d point, int brush, int backgroundBrush, bool isVisible = true)
        {
            return BuildGeometryPointRenderDescription(
                new EllipseElement(GetEllipse(editor.GeometryPointSelectionSize),
                    SharpDX.Matrix3x2.Translation(point.ToVector2()),
                    brush: brush,
                    backgroundBrush: backgroundBrush,
                    drawMethod: GeometryDrawMethod.Filled,
                    viewSpaceDisplacement: null), AntialiasMode.PerPrimitive,
                zOrder: PatternRenderingZOrders.PointSelection,
                isVisible: isVisible);
        }

        /// <summary>
        /// The label uses the editor's default font family and size. It sits bottom-centre on the
        /// point, moved by the given view-space displacement. It is always visible and uses the
        /// default GeometryPoint z-order.
        /// </summary>
        public static RenderDescription BuildGeometryPointSelectionText(IPatternEditor editor, Point2d point,
            SharpDX.Vector2 viewSpaceDisplacement, string text, int brush)
        {
            return BuildGeometryPointRenderDescription(
                new TextElement(
                    editor.Canvas,
                    SharpDX.Matrix3x2.Translation(point.ToVector2()),
                    text,
                    editor.DefaultFontFamily,
                    editor.DefaultFontSize,
                    brush,
                    viewSpaceDisplacement: viewSpaceDisplacement,
                    verticalAlignment: TextElementVerticalAlignment.Bottom,
                    horizontalAlignment: TextElementHorizontalAlignment.Center), AntialiasMode.PerPrimitive,
                isVisible: true);
        }
    }

    /// <summary>
    /// The outer key is a visual's Source and the inner key is the visual's own Entity.
    /// </summary>
    public class EntityVisualSourceDictionary : Dictionary<Entity, Dictionary<Entity, EntityVisual>>
    {
        public EntityVisualSourceDictionary()
        {
        }

        /// <summary>
        /// If two visuals share the same Source and Entity pair, Dictionary.Add throws an
        /// ArgumentException.
        /// </summary>
        public EntityVisualSourceDictionary(IEnumerable<EntityVisual> visuals)
        {
            foreach (var visual in visuals)
                if (ContainsKey(visual.Source))
                    this[visual.Source].Add(visual.Entity, visual);
                else
                    Add(visual.Source, new Dictionary<Entity, EntityVisual> {{visual.Entity, visual}});
        }

        public EntityVisualSourceReadOnlyDictionary ToReadOnly()
        {
            // ToDictionary copies only the outer map. The inner dictionaries are the same objects,
            // so changes made to them here show up in the read-only view.
            return new EntityVisualSourceReadOnlyDictionary(this.ToDictionary(p => p.Key, p => p.Value));
        }

        /// <summary>
        /// First it removes every listed source group, then it adds each group from visuals by
        /// reference. Add throws if a key in visuals is still present because it was not in
        /// sourceEntities. Groups that are removed here are not disposed.
        /// </summary>
        public void Replace(IEnumerable<Entity> sourceEntities, EntityVisualSourceDictionary visuals)
        {
            foreach (var sourceEntity in sourceEntities)
                if (ContainsKey(sourceEntity))
                    Remove(sourceEntity);

            foreach (var visual in visuals) Add(visual.Key, visual.Value);
        }

        /// <summary>
        /// This is a lazy LINQ query, so it is re-evaluated against the current contents each time
        /// it is enumerated.
        /// </summary>
        public IEnumerable<RenderDescription> AllRenderDescriptions =>
            this.SelectMany(i => i.Value.SelectMany(p => p.Value.RenderDescriptions));

        /// <summary>
        /// Every visual in every group is disposed before the outer map is emptied. The inner
        /// dictionaries are not cleared themselves.
        /// </summary>
        public void Dispose()
        {
            foreach (var visual in this.SelectMany(i => i.Value)) visual.Value.Dispose();

            Clear();
        }
    }
}
