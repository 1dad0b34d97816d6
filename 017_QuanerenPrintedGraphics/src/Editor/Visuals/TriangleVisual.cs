using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging;
using Quaneren.PrintedGraphics.Editor.Elements;
using SharpDX;

namespace Quaneren.PrintedGraphics.Editor.Visuals
{
    public sealed class TriangleVisual : ElementVisual
    {
        #region Constructors

        public TriangleVisual(TriangleElement element, IPrintedGraphicsEditor editor)
            : base(element, editor, editor, Matrix3x2.Identity, true)
        {
            // Without this we won't have the correct bounds initially because we don't render when constructing
            AddRenderDescriptions(BuildDescriptions(editor, element.Points));
            IsHitTestable = false;
        }

        public TriangleVisual(TriangleElement element, ElementVisual visual, IPrintedGraphicsEditor editor)
            : base(element, editor, editor, Matrix3x2.Identity, true)
        {
            AddRenderDescriptions(BuildDescriptions(editor, element.Points));

            // It's OK to do this here because the new AddRenderDescriptions doesn't trigger an
            // editor.Canvas.Render() call
            IsSelected = visual.IsSelected;
            SetVisualState(visual.State, SelectionStateRenderOption.DoNotRender);
            SetVisibility(visual.IsVisible);

            IsHitTestable = false;
        }

        #endregion

        /// <summary>
        /// The points are drawn as one open polyline on the Perimeter layer; whether it closes into
        /// a triangle depends on the points supplied.
        /// </summary>
        private static IEnumerable<RenderDescription> BuildDescriptions(IPrintedGraphicsEditor editor, 
            IReadOnlyList<Point2d> points)
        {
            var ret = editor.Brushes.Common[GraphicsBrush.Triangles];
            var path = new RenderDescription(new GeometryElement(
                            PolylineBuilder.Make(points), ret))
            {
                ZOrder = GraphicsRenderingZOrders.Perimeter,
            };
            yield return path;
        }

        #region Overrides

        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Rectangle;


        /// <summary>

        /// Brushes are taken from the editor's brush table by name, so no element has an index of its own.

        /// </summary>

        public override int GetBrushIndex<T>(T element) => -1;
        public override RectangularBounds GetHitTestableBounds() => new RectangularBounds();

        #endregion
    }
}
