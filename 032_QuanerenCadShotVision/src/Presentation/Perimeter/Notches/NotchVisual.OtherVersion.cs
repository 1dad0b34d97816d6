/*
 * Draws a notch of a continuous entity as three shapes at the notch's position on that entity: a
 * square handle, an outer ellipse sized from the notch's width and depth, and an inner ellipse at
 * 0.3 of those radii. The constructor builds the three render descriptions through the static
 * builder and adds them. All three use the perimeter-confirmation rendering group and the
 * notch-handle z order.
 */
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.CadShotVision.Properties;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using SharpDX.Direct2D1;
using Point = System.Windows.Point;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using SharpDX;

namespace Quaneren.CadShotVision.Presentation.Perimeter.Notches
{
    public sealed class NotchVisual : CadShotVisual
    {
        private const int NotchHandleEdgeCount = 10;

        public NotchVisual(

            NotchElement element,
            ContinuousEntity parentEntity, 
            ICadShotEditor editor,
            Matrix3x2 transform,
            bool isVisible = true,
            RenderDescriptionLoadOption loadOption = RenderDescriptionLoadOption.AddToCanvas) : base(element, editor, transform, isVisible, loadOption)
        {
            // The builder is static and takes the base class's Brushes, so it runs only after the
            // base constructor has set the visual up.
            this.AddRenderDescriptions(BuildRenderDescriptions(element, parentEntity, Brushes, transform));
        }

        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Circle;

        //Required for indexing in the Perimeter selector.
        public NotchElement NotchElement => (NotchElement) Element;

        /// <summary>
        /// Scales both radii of the outer ellipse to get the inner one; radii 8 and 3 give 2.4 and
        /// 0.9.
        /// </summary>
        private const float InnerCircleScaleFactor = 0.3f;

        private static RenderDescription[] BuildRenderDescriptions(

            NotchElement element,
            ContinuousEntity parentEntity,
            EditorBrushes brushes, 
            Matrix3x2 transform)
        {
            var fillColor = GetNotchColor(element.Notch);
            // Location, rotation, width and depth all come from where the parent entity places
            // this notch.
            var position = parentEntity.GetPosition(element.Notch);

            // handle
            var rectangle = new RectangleElement(
                center: position.Location,
                rotation: position.Rotation,
                width: NotchElement.HandleSize,
                height: NotchElement.HandleSize,
                transform: transform,
                fill: brushes.User[fillColor],
                flags: BasicElementFlags.None);

            // outer circle
            var ellipseRadiusX = position.Depth == 0 ? 3 : (float)(position.Width - NotchElement.HandleSize / 2);
            // A zero depth gives a 3 by 3 ellipse. Otherwise X is the notch width less half the
            // handle size (width 10 and handle 4 give 8), and Y is the depth only for triangle
            // notches, else 3.
            var ellipseRadiusY = element.Notch.Style == Style.Triangle && position.Depth > 0 ? (float)position.Depth : 3;
            var circle = new EllipseElement(new Ellipse(position.Location.ToVector2(), ellipseRadiusX, ellipseRadiusY),
                transform,
                brushes.User[fillColor],
                BasicElementFlags.None);

            // inner circle
            var innerCircle = new EllipseElement(new Ellipse(position.Location.ToVector2(), (float)(ellipseRadiusX * InnerCircleScaleFactor), (float)(ellipseRadiusY * InnerCircleScaleFactor)), transform, brushes.User[fillColor], BasicElementFlags.None);

            // Only the inner ellipse carries an alternate element: a bypass element compared
            // greater-than against the HighResolutionZoomThreshold setting.
            return new[]
            {
                // rectangular handle
                new RenderDescription(rectangle) {RenderingGroup = CadShotEditorMode.PerimeterConfirmation, ZOrder = CadShotRenderingZOrders.NotchHandle},
                // circular outline
                new RenderDescription(circle) {RenderingGroup = CadShotEditorMode.PerimeterConfirmation, ZOrder = CadShotRenderingZOrders.NotchHandle},
                // circular filled
                new RenderDescription(innerCircle, new[]
                {
                    new AlternateElement(
                        new BypassElement(),
                        Settings.Settings.Default.HighResolutionZoomThreshold,
                        LogicComparison.GreaterThan)
                })
                {
                    RenderingGroup = CadShotEditorMode.PerimeterConfirmation,
                    ZOrder = CadShotRenderingZOrders.NotchHandle
                }
            };
        }
    }
}
