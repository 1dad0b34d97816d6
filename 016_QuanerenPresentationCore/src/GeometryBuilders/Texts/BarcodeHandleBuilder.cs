/*
 * Supplies the drag handle for a barcode visual. During a drag, the center mutation moves the
 * whole path by a render transform equal to the offset from the handle's stored point, and it
 * moves the handle to the dragged point, all without rebuilding the path geometry.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel;
using System.Collections.Generic;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.GeometryBuilders.Texts
{
    internal sealed partial class BarcodeHandleBuilder : GeometryHandleBuilder, IGeometryHandleBuilder
    {
        private readonly IToolHost _host;
        private readonly BarcodeEntity _entity;

        public BarcodeHandleBuilder(IToolHost host, EntityVisual visual) : base(visual)
        {
            _host = host;
            _entity = (BarcodeEntity)visual.Entity;
        }

        private void MutateCenter(GeometryHandle handle, Point2d point)
        {
            var v = point - handle.Point;
            Visual.Path.RenderTransform = new MatrixTransform(1.0, 0.0, 0.0, 1.0, v.X, v.Y);
            handle.SetPosition(point);
        }

        public IEnumerable<GeometryHandle> Make()
        {
            yield return BuildCenterHandle();
        }
    }
}
