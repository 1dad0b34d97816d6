/*
 * Builds the drag handles for a font entity's visual. Make yields a corner handle at each corner
 * of the entity's bounds, then the base builder's center handle. Corner handles are drawn as
 * rectangles through the tool host and use a cross cursor. The snapping rule reports all of the
 * visual's handles as impractical.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.PatternEditing;

namespace Quaneren.Presentation.Core.GeometryBuilders.Texts
{
    internal sealed partial class FontHandleBuilder : GeometryHandleBuilder, IGeometryHandleBuilder
    {
        private readonly IToolHost _host;
        private readonly FontEntity _entity;

        public FontHandleBuilder(IToolHost host, EntityVisual visual)
            : base(visual)
        {
            _host = host;
            _entity = (FontEntity)visual.Entity;
        }

        private void MutateCenter(GeometryHandle handle, Point2d point)
        {
            // Do nothing
        }

        /// <summary>
        /// All four corners get the Corner property and index -1; only the point, and the shapes
        /// placed at it, differ.
        /// </summary>
        private GeometryHandle BuildCornerHandle(Point2d point)
        {
            return new GeometryHandle(
                    Visual,
                    FontHandleProperty.Corner,
                    GeometryPointType.Point,
                    -1,
                    point,
                    MakeRectangleShape(GeometryHandle.DefaultSize, point, _host, "EndHandleFillBrush", "EndHandleStrokeBrush"),
                    MakeRectangleCursorShape(point, System.Windows.Input.Cursors.Cross));
        }

        /// <summary>
        /// As an iterator this runs lazily, so the bounds are read when enumeration starts, not
        /// when Make is called. For bounds (0,0)-(10,5) it yields (0,0), (10,0), (10,5), (0,5),
        /// then the center.
        /// </summary>
        public IEnumerable<GeometryHandle> Make()
        {
            Point2d min = _entity.GetBounds().Min;
            Point2d max = _entity.GetBounds().Max;

            yield return BuildCornerHandle(min);
            yield return BuildCornerHandle(new Point2d(max.X, min.Y));
            yield return BuildCornerHandle(max);
            yield return BuildCornerHandle(new Point2d(min.X, max.Y));
            yield return BuildCenterHandle();
        }
    }

    public class FontHandleSnappingRule : GeometryHandleSnappingRule
    {
        public FontHandleSnappingRule(EntityVisual visual)
            : base(visual)
        {
        }

        /// <summary>
        /// Returns every handle of the visual, whichever handle is passed in.
        /// </summary>
        public override IEnumerable<GeometryHandle> GetImpracticalHandles(GeometryHandle handle)
        {
            return Visual.Handles;
        }
    }
}
