/*
 * Renders a quality zone element as a visual that is not hit-testable. It is made of two geometry
 * passes built from the zone's perimeter polyline: a fill in the translucent variant of the grade
 * color and an outline in the grade color itself, both at the quality-zone z-order. The second
 * constructor also copies another visual's selection state without rendering it, so the new visual
 * can replace an existing one. The perimeter type is reported as complex.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging;

namespace Plugin.HideShot.Editor.Visuals
{
    public sealed class QualityZoneVisual : ElementVisual
    {
        public QualityZoneVisual(QualityZoneElement element, IEditor editor) :
            base(element, editor, editor, SharpDX.Matrix3x2.Identity, true)
        {
            AddRenderDescriptions(BuildPerimeterDescriptions(editor, element));

            // Zones are excluded from hit testing so they are never picked by pointer queries.
            IsHitTestable = false;
        }

        public QualityZoneVisual(QualityZoneElement element, ElementVisual visual, IEditor editor) :

            base(element, editor, editor, SharpDX.Matrix3x2.Identity, true)
        {
            AddRenderDescriptions(BuildPerimeterDescriptions(editor, element));
            // Takes the other visual's state without rendering, so the replacement draws as the old
            // one did.
            SetVisualState(visual.State, SelectionStateRenderOption.DoNotRender);

            IsHitTestable = false;
        }

        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Complex;

        private static IEnumerable<RenderDescription> BuildPerimeterDescriptions(IEditor editor, QualityZoneElement zone)
        {
            // One geometry instance is shared by the fill and the outline description.
            var geometry = PolylineBuilder.Make(zone.Perimeter);
            // The fill pass uses width 1 with the element-scaled width option, while the outline
            // pass below uses width 2 taken from the element without scaling.
            yield return new RenderDescription(
                new GeometryElement(
                    geometry,
                    editor.Brushes.User[zone.Grade.Color.MakeTranslucentColor()],
                    BasicElementFlags.None,
                    GeometryDrawMethod.Filled,
                    1, GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled))
            {
                ZOrder = HidePerimeterRenderingZOrders.QualityZones
            };

            yield return new RenderDescription(
                new GeometryElement(
                    geometry,
                    editor.Brushes.User[zone.Grade.Color.Color],
                    BasicElementFlags.None,
                    GeometryDrawMethod.Stroked,
                    2, GeometryStrokeWidthOptions.UseStrokeWidthFromElement))
            {
                ZOrder = HidePerimeterRenderingZOrders.QualityZones
            };
        }
    }
}
