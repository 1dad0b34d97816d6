/*
 * Draws a perimeter point: corner points as filled and stroked 6 by 6 squares, other points as
 * filled circles of radius 3. In removal, a corner point's square is filled red instead, and other
 * points keep their normal fill and get a red stroked ring drawn over it. BuildRenderDescriptions
 * is static and public, so callers can build descriptions with the removing flag set. Hit-testing
 * uses a square around the transformed location whose size in that space depends on the viewer's
 * scale factor.
 */
using System.Collections.Generic;
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using SharpDX;
using SharpDX.Direct2D1;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace Quaneren.CadShotVision.Presentation.Perimeter.Points
{
    public sealed class PerimeterPointVisual : CadShotVisual
    {
        /// <summary>
        /// Used only when BuildRenderDescriptions is called with removing set.
        /// </summary>
        private static readonly Color RemoveFillColor = Colors.Red;

        protected override float ActiveStrokeThickness => 5f;

        public PerimeterPointVisual(

            PerimeterPointElement element,
            ICadShotEditor editor,
            Matrix3x2 transform,
            bool isVisible = true,
            RenderDescriptionLoadOption loadOption = RenderDescriptionLoadOption.AddToCanvas) : base(element, editor, transform, isVisible, loadOption)
        {
            // The first constructor always builds the normal, non-removing descriptions.
            this.AddRenderDescriptions(BuildRenderDescriptions(element, editor.Brushes, transform));

            //Only the corner distance measurements are considered perimeters. The internal ones are obstacles.
            PerimeterType = element.IsCornerElement ? ElementPerimeterType.Circle : ElementPerimeterType.Circle;
        }

        //Used for when locations get updated and it's stupid to make another group just to keep an updated respresentation around.
        //Requires a visual that contains the correct IRenderDescription ids etc.
        public PerimeterPointVisual(

            PerimeterPointElement element,
            ICadShotEditor editor,
            ElementVisual visual,
            bool isVisible = true) : base(element, editor, null, visual, Matrix3x2.Translation(element.Location.ToVector2()), isVisible)
        {
        }

        public override bool InHitTestableMode(CadShotEditorMode mode) => mode == CadShotEditorMode.PerimeterConfirmation;

        public override ElementPerimeterType PerimeterType { get; }

        /// <summary>
        /// Yields one description for a corner point, and one or two for any other point, depending
        /// on removing. Every description uses the PerimeterConfirmation rendering group and the
        /// same bypass alternate.
        /// </summary>
        public static IEnumerable<RenderDescription> BuildRenderDescriptions(

            PerimeterPointElement element,
            EditorBrushes brushes,
            Matrix3x2 transform,
            bool removing = false)
        {
            var fill = GetDefaultPerimeterColor();
            var elementLocation = element.Location.ToVector2();

            if (element.IsCornerElement)
            {
                // The square is centred on the point with a half-size of 3. Example: location
                // (5,5) gives a square from (2,2) to (8,8). In removal only the brush changes, to
                // red.
                yield return new RenderDescription(
                    new RectangleElement(
                        new RectangleF(elementLocation.X -3, elementLocation.Y - 3, 6, 6),
                        transform,
                        removing ? brushes.User[RemoveFillColor] : brushes.User[fill],
                        -1, BasicElementFlags.None,
                        GeometryDrawMethod.FilledAndStroked),
                    new[]
                    {
                        //Bypasses the point if the mode is not appropriate.
                        new AlternateElement(new BypassElement(),
                            10,
                            LogicComparison.GreaterThan)
                    })
                {
                    RenderingGroup = CadShotEditorMode.PerimeterConfirmation,
                    ZOrder = CadShotRenderingZOrders.PerimeterCorner
                };
            }
            else
            {
                // Non-corner points always get the default fill, even while removing, and use a
                // different z-order from corner squares.
                yield return new RenderDescription(
                    new EllipseElement(new Ellipse(elementLocation, PerimeterPointElement.Radius, PerimeterPointElement.Radius),
                        transform,
                        brushes.User[fill],
                        -1, BasicElementFlags.None,
                        GeometryDrawMethod.Filled),
                    new[]
                    {
                        //Bypasses the point if the mode is not appropriate.
                        new AlternateElement(new BypassElement(),
                            10,
                            LogicComparison.GreaterThan)
                    })
                {
                    RenderingGroup = CadShotEditorMode.PerimeterConfirmation,
                    ZOrder = CadShotRenderingZOrders.PerimeterElement
                };

                // In removal a red outline is added over the fill at the same position and
                // z-order.
                if (removing)
                {
                    yield return new RenderDescription(
                        new EllipseElement(new Ellipse(elementLocation, PerimeterPointElement.Radius, PerimeterPointElement.Radius),
                            transform,
                            brushes.User[RemoveFillColor],
                            -1, BasicElementFlags.None,
                            GeometryDrawMethod.Stroked),
                        new[]
                        {
                            //Bypasses the point if the mode is not appropriate.
                            new AlternateElement(new BypassElement(),
                                10,
                                LogicComparison.GreaterThan)
                        })
                    {
                        RenderingGroup = CadShotEditorMode.PerimeterConfirmation,
                        ZOrder = CadShotRenderingZOrders.PerimeterElement
                    };
                }
            }
        }

        /// <summary>
        /// The half-width is 6 divided by the viewer's scale factor. Example: with a scale factor
        /// of 2 the half-width is 3, giving a 6 by 6 square around the transformed point.
        /// </summary>
        public override RectangularBounds GetHitTestableBounds()
        {
            var maxDistance = 6d / Editor.Canvas.Viewer.ScaleFactor;

            // The element location is mapped through this visual's transform, so the bounds are in
            // that transform's output space and not in pattern-relative coordinates.
            var point = Matrix3x2.TransformPoint(Transform, Element.Location.ToVector2());

            return new RectangularBounds(new []{new Point2d(point.X - maxDistance, point.Y - maxDistance),
                    new Point2d(point.X + maxDistance, point.Y + maxDistance)
                });
        }
    }
}
