/*
 * Draws a target marker at each preview point on a Direct2D canvas: four radial strokes plus two
 * stroked circles, all at one z-order just above snap points. Create first removes whatever this
 * visual drew before, then builds descriptions for every point, keeps them in _renderDescriptions
 * and hands the whole list to the canvas. Cleanup removes that same list, so the list records what
 * this visual currently has on the canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static Quaneren.Core.Extensions;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Editors;

using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Pattern.Visuals
{
    public class TargetVisual
    {
        //---------- Public Methods ----------
        public TargetVisual(Canvas canvas, float iconSize, float strokeWidth, int brush)
        {
            // Every drawing call goes through Canvas, so a null canvas is rejected at
            // construction.
            Canvas = canvas ?? throw new ArgumentNullException();

            IconSize = iconSize;
            StrokeWidth = strokeWidth;
            Brush = brush;
        }

        public void Cleanup()
        {
            // Skips the canvas call when nothing has been drawn yet, as on the first Create.
            if (!_renderDescriptions.Any())
            {
                return;
            }

            Canvas.RemoveRenderDescriptions(_renderDescriptions, true);
            // Cleared after removal so that a second Cleanup, or the next Create, doesn't try to
            // remove the same descriptions again.
            _renderDescriptions.Clear();
        }

        //---------- Public Properties ----------
        public Canvas Canvas { get; }
        public float IconSize { get; }
        public float StrokeWidth { get; }
        public int Brush { get; }

        public int CrossCount { get { return 4; } }
        public float StartAngle { get { return 0; } }
        /// <summary>
        /// The strokes reach 4 units either side of the outer circle. With IconSize 10 each runs
        /// from radius 6 to 14 and crosses the circle drawn at radius 10.
        /// </summary>
        public float InnerRadius { get { return IconSize - 4; } }
        public float OuterRadius { get { return IconSize + 4; } }

        public AntialiasMode AntialiasMode { get { return AntialiasMode.PerPrimitive; } }

        //---------- Non-Public Methods ----------
        private IEnumerable<RenderDescription> BuildRadialRenderDescriptions(Vector2 position, float rotation)
        {
            // With four crosses the step is π/2, so starting from angle 0 the strokes point at 0,
            // 90, 180 and 270 degrees.
            var step = 2 * Math.PI / CrossCount;

            for (int i = 0; i < CrossCount; i++)
            {
                var angle = StartAngle + i * step;
                var start = new Vector2((float)Math.Cos(angle) * InnerRadius, (float)Math.Sin(angle) * InnerRadius);
                var end = new Vector2((float)Math.Cos(angle) * OuterRadius, (float)Math.Sin(angle) * OuterRadius);

                // The line is built around the origin, then rotated by the negated point rotation
                // and moved to the point. Matrix3x2 products apply left to right, so the rotation
                // happens before the translation.
                var geometry = new TransformedGeometry(ResourceManager.Direct2DFactory, LineBuilder.Make(start, end, 0), Matrix3x2.Rotation(-rotation) * Matrix3x2.Translation(position));
                var element = new GeometryElement(geometry, Brush, BasicElementFlags.Scaled, GeometryDrawMethod.Stroked, StrokeWidth, GeometryStrokeWidthOptions.UseStrokeWidthFromElement);

                yield return new RenderDescription(element)
                {
                    AntialiasMode = AntialiasMode,
                    Flags = RenderDescriptionFlags.NormalRenderInBitmapRendering,
                    ZOrder = PatternRenderingZOrders.SnapPoint + 1
                };
            }
        }

        private IEnumerable<RenderDescription> BuildRenderDescriptions(Vector2 position, float rotation)
        {
            foreach (var renderDescription in BuildRadialRenderDescriptions(position, rotation))
            {
                yield return renderDescription;
            }

            // Build the first circle of the target into a render element.
            var innerElement = new EllipseElement(new Ellipse(new Vector2(0, 0), 1, 1), Matrix3x2.Translation(position), Brush, -1, BasicElementFlags.Scaled, GeometryDrawMethod.Stroked, StrokeWidth, true);
            // Radius 1 makes this a small center ring. Circles are only translated, since rotating
            // them would change nothing.
            var innerDescription = new RenderDescription(innerElement)
            {
                AntialiasMode = AntialiasMode.PerPrimitive,
                Flags = RenderDescriptionFlags.NormalRenderInBitmapRendering,
                ZOrder = PatternRenderingZOrders.SnapPoint + 1
            };

            yield return innerDescription;

            // Build the second circle of the target into a render element.
            var outerElement = new EllipseElement(new Ellipse(new Vector2(0, 0), IconSize, IconSize), Matrix3x2.Translation(position), Brush, -1, BasicElementFlags.Scaled, GeometryDrawMethod.Stroked, StrokeWidth, true);
            // The outer ring sits at IconSize, midway along the radial strokes.
            var outerDescription = new RenderDescription(outerElement)
            {
                AntialiasMode = AntialiasMode.PerPrimitive,
                Flags = RenderDescriptionFlags.NormalRenderInBitmapRendering,
                ZOrder = PatternRenderingZOrders.SnapPoint + 1
            };

            yield return outerDescription;
        }

        /// <summary>
        /// Replaces every earlier marker. An empty points sequence leaves the canvas clear and
        /// passes an empty list on.
        /// </summary>
        public void Create(IEnumerable<PreviewPoint> points)
        {
            Cleanup();

            foreach (var previewPoint in points)
            {
                var position = previewPoint.Position.ToVector2();
                var rotation = (float)previewPoint.Rotation;
                // AddRange runs the lazy iterators now, so all geometries for this point are
                // created here.
                _renderDescriptions.AddRange(BuildRenderDescriptions(position, rotation));
            }

            // Adds the whole batch at once, and Cleanup later removes the same list.
            Canvas.AddRenderDescriptions(_renderDescriptions);
        }

        //---------- Fields ----------
        private readonly List<RenderDescription> _renderDescriptions = new List<RenderDescription>();
    }
}
