/*
 * Creates notch points and the render descriptions that draw them. Build goes through the notches
 * among a continuous entity's dynamic entities. For each one it makes a filled square marker
 * centred on the notch's location, then wraps it in a NotchPoint. The rectangle, selection
 * rectangle and label helpers all pass through GetRenderDescription, which puts them in the
 * notch-point rendering group.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;

namespace Quaneren.Presentation.Pattern
{
    public static class NotchPointBuilder
    {
        [NotNull, ItemNotNull]
        public static IEnumerable<NotchPoint> Build([NotNull] EntityVisualBuilder visualBuilder, bool isVisible)
        {
            // An entity that is not continuous yields nothing rather than throwing, unlike the
            // NotchPoint constructor.
            if (!(visualBuilder.Entity is ContinuousEntity entity))
                yield break;

            IEnumerable<Notch> notches = entity.DynamicEntities.OfType<Notch>();
            // Both brush indices are looked up once and shared by every notch marker.
            int brush = visualBuilder.Editor.Brushes.Common[PatternBrush.NotchPoint];
            int backgroundBrush = visualBuilder.Editor.Brushes.Common[PatternBrush.Background];
            foreach (Notch notch in notches)
            {
                Point2d point = entity.GetPosition(notch).Location;
                float pointSize = visualBuilder.Editor.GeometryPointSize;
                RenderDescription renderDescription = BuildRectangle(point.ToVector2(), pointSize, brush, backgroundBrush, isVisible);
                yield return new NotchPoint(visualBuilder, notch, renderDescription);
            }
        }

        /// <summary>
        /// Shared settings for every builder here: the notch-point group, the notch-point z-order
        /// unless one is given, and hidden unless isVisible is passed.
        /// </summary>
        [NotNull]
        private static RenderDescription GetRenderDescription(
            [NotNull] RenderElement element,
            AntialiasMode antialiasMode = AntialiasMode.PerPrimitive,
            bool isVisible = false,
            int? zOrder = null)
        {
            var result = new RenderDescription(element)
            {
                RenderingGroup = PatternRenderingGroups.NotchPoints,
                ZOrder = zOrder ?? PatternRenderingZOrders.NotchPoint,
                AntialiasMode = antialiasMode,
                IsVisible = isVisible
            };

            return result;

        }

        [NotNull]
        public static RenderDescription BuildRectangle(Vector2 point, float pointSize, int brush, int backgroundBrush, bool isVisible)
        {
            // A square of side 2 × pointSize centred on point. For example, point (10, 10) with
            // size 3 gives a rectangle at (7, 7) with width and height 6.
            var element = new RectangleElement(new RectangleF(point.X - pointSize, point.Y - pointSize, pointSize * 2, pointSize * 2), Matrix3x2.Identity, brush, backgroundBrush);
            return GetRenderDescription(element, AntialiasMode.Aliased, isVisible);
        }

        [NotNull]
        public static RenderDescription BuildSelectionRectangle(Vector2 point, float pointSize, int brush, int backgroundBrush)
        {
            // The same square, but drawn stroked, always visible and at the point-selection
            // z-order so it is drawn over the marker.
            var element = new RectangleElement(new RectangleF(point.X - pointSize, point.Y - pointSize, pointSize * 2, pointSize * 2), Matrix3x2.Identity, brush, backgroundBrush, drawMethod: GeometryDrawMethod.Stroked);
            return GetRenderDescription(element, AntialiasMode.Aliased, true, PatternRenderingZOrders.PointSelection);
        }

        [NotNull]
        public static RenderDescription BuildLabel([NotNull] IDpiScaleProvider dpiScaleProvider, Vector2 point, Vector2 viewSpaceDisplacement, string text, string fontFamily, float fontSize, int brush)
        {
            // The text is placed by a translation to point, with the view-space displacement
            // handed to the element; it is always visible and uses per-primitive antialiasing.
            var element = new TextElement(dpiScaleProvider, Matrix3x2.Translation(point), text,
                fontFamily,
                fontSize,
                brush,
                viewSpaceDisplacement: viewSpaceDisplacement);
            return GetRenderDescription(element, isVisible: true);
        }
    }
}
