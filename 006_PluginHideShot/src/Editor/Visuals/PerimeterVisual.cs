/*
 * Draws a PerimeterElement's points as one stroked outline with the Perimeter brush and z-order,
 * offset by the element's location; the visual is never hit-testable. The second constructor
 * builds the same outline and copies only the visual state of the visual it replaces.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;

namespace Plugin.HideShot.Editor.Visuals
{
    public sealed class PerimeterVisual : ElementVisual
    {
        public PerimeterVisual(PerimeterElement element, IEditor editor)
            : base(element, editor, editor, Matrix3x2.Identity, true)
        {
            AddRenderDescription(
                BuildPerimeterDescription(editor, element.Location, element.Points));

            IsHitTestable = false;
        }

        public PerimeterVisual(PerimeterElement element, ElementVisual visual, IEditor editor)
            : base(element, editor, editor, Matrix3x2.Identity, true)
        {
            AddRenderDescription(
                BuildPerimeterDescription(editor, element.Location, element.Points));

            // setting SelectionStateRenderOption.DoNotRender will cause the visual to
            //   update, but no explicit Canvas.Render() is required because we'll
            //   hide it right away anyway
            SetVisualState(visual.State, SelectionStateRenderOption.DoNotRender);
            IsHitTestable = false;
        }

        private static RenderDescription BuildPerimeterDescription(
            IEditor editor,
            Point2d location,
            System.Collections.Generic.IReadOnlyList<Point2d> points)
        {
            // The outline is translated by the location: points (0, 0) and (5, 0) with location
            // (100, 20) draw from (100, 20) to (105, 20).
            var transform = Matrix3x2.Translation((float)location.X, (float)location.Y);

            // The points are wrapped in a PolyEntity on the default layer, with no extra layers,
            // an empty seam and no dynamic entities, so that GeometryBuilders.Get, which works on
            // entities, can build the geometry.
            var polyEntity = new PolyEntity(
                Layer.DefaultLayer,
                new System.Collections.ObjectModel.ReadOnlyCollection<Layer>(new System.Collections.Generic.List<Layer>()),
                points,
                Seam.EmptySeam,
                new System.Collections.ObjectModel.ReadOnlyCollection<DynamicEntity>(new System.Collections.Generic.List<DynamicEntity>()),
                null);

            // An empty ToolMap is passed, and the transform is applied inside the built geometry.
            var geometry = GeometryBuilders.Get(
                polyEntity,
                new ToolMap(),
                transform);

            var brush = ((BrushMap<object>)editor.Brushes.Common)[HideBrush.Perimeter];

            // The outline is stroked at width 1 with the unscaled option.
            return new RenderDescription(
                new GeometryElement(
                    geometry,
                    brush,
                    BasicElementFlags.None,
                    GeometryDrawMethod.Stroked,
                    1,
                    GeometryStrokeWidthOptions.UseStrokeWidthFromElement))
            {
                ZOrder = HidePerimeterRenderingZOrders.Perimeter
            };
        }

        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Rectangle;
    }
}
