/*
 * Gives a text entity's visual a single center handle. Moving that handle translates the drawn
 * path through its render transform and leaves the entity untouched. The snapping rule reports
 * every handle of the visual as impractical.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.PatternEditing;

namespace Quaneren.Presentation.Core.GeometryBuilders.Texts
{
    internal sealed partial class TextHandleBuilder : GeometryHandleBuilder, IGeometryHandleBuilder
    {
        private readonly IToolHost _host;
        private readonly TextEntity _entity;

        public TextHandleBuilder(IToolHost host, EntityVisual visual)
            : base(visual)
        {
            _host = host;
            _entity = (TextEntity)visual.Entity;
        }

        private void MutateCenter(GeometryHandle handle, Point2d point)
        {
            // The delta must be taken before SetPosition moves the handle, or it would be zero.
            // For example, a handle at (2,3) moved to (5,7) gives a (3,4) translation. The new
            // transform replaces any earlier one.
            Point2d delta = point - handle.Point;

            Visual.Path.RenderTransform = new MatrixTransform(1.0, 0.0, 0.0, 1.0, delta.X, delta.Y);
            handle.SetPosition(point);
        }

        public IEnumerable<GeometryHandle> Make()
        {
            yield return BuildCenterHandle();
        }
    }

    public class TextHandleSnappingRule : GeometryHandleSnappingRule
    {
        public TextHandleSnappingRule(EntityVisual visual)
            : base(visual)
        {
        }

        public override IEnumerable<GeometryHandle> GetImpracticalHandles(GeometryHandle handle)
        {
            return Visual.Handles;
        }
    }
}
